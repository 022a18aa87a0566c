using NowhereProphet.Travel;

namespace NowhereProphet.Save
{
    public class JourneySaveGame : SaveGame<Journey>
    {
        public JourneySaveGame()
        {
            name = "journeyData";
        }
    }
}
