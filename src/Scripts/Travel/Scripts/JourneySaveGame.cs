using JsonFx.Json;
using NowhereProphet.Travel;

namespace NowhereProphet.Save
{
    public class JourneySaveGame : ISaveGame
    {
        public JourneySaveGame()
        {
            name = "journeyData";
        }

        protected override void Deserialize()
        {
            saveObject = JsonReader.Deserialize<Journey>(decrypted);
        }
    }
}
