/*
 * Exposes the Normal difficulty as a constant.
 */
namespace NowhereProphet
{
    public static class DifficultyLevel
    {
        public const Difficulty Normal = Difficulty.Normal;
    }
}
