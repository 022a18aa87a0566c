/*
 * Saves and loads ConvoyData under the file name set in Config.
 */
using NowhereProphet.Convoy;

namespace NowhereProphet.Save
{
    public class ConvoySaveGame : SaveGame<ConvoyData>
    {
        public ConvoySaveGame()
        {
            name = Config.convoyDataSaveName;
        }
    }
}
