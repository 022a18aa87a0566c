using NowhereProphet.Travel;

namespace NowhereProphet.Save
{
    public class TravelSaveGame : SaveGame<TravelData>
    {
        public TravelSaveGame()
        {
            name = "travelData";
        }

        // After the load the routes hold UIDs: connect them to the loaded nodes and roads.
        protected override void Deserialize()
        {
            base.Deserialize();
            Data.CurrentRoute.RelinkNodes();
        }
    }
}
