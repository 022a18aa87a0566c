using JsonFx.Json;
using NowhereProphet.GameEvents;

namespace NowhereProphet.Save
{
    public class EventSaveGame : ISaveGame
    {
        public EventSaveGame()
        {
            name = "eventData";
        }

        protected override void Deserialize()
        {
            saveObject = JsonReader.Deserialize<GameEventControllerData>(decrypted);
        }
    }
}
