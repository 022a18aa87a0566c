using JsonFx.Json;
using NowhereProphet.Travel;

namespace NowhereProphet.Save
{
    public class TravelSaveGame : ISaveGame
    {
        public TravelSaveGame()
        {
            name = "travelData";
        }

        protected override void Deserialize()
        {
            saveObject = JsonReader.Deserialize<TravelData>(decrypted);
        }
    }
}
