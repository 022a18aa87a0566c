using NowhereProphet.Travel;

namespace NowhereProphet.Save
{
    public class TravelSaveGame : SaveGame<TravelData>
    {
        public TravelSaveGame()
        {
            name = "travelData";
        }
    }
}
