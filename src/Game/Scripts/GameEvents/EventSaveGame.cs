/*
 * Save entry named "eventData" holding the event controller's state.
 */
using NowhereProphet.GameEvents;

namespace NowhereProphet.Save
{
    public class EventSaveGame : SaveGame<GameEventControllerData>
    {
        public EventSaveGame()
        {
            name = "eventData";
        }
    }
}
