using JsonFx.Json;
using NowhereProphet.Convoy;

namespace NowhereProphet.Save
{
    public class ConvoySaveGame : ISaveGame
    {
        public ConvoySaveGame()
        {
            name = Config.convoyDataSaveName;
        }

        protected override void Deserialize()
        {
            saveObject = JsonReader.Deserialize<ConvoyData>(decrypted);
        }
    }
}
