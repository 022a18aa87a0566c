using NowhereProphet.Travel;

namespace NowhereProphet.Save
{
    public class JourneySaveGame : SaveGame<Journey>
    {
        public JourneySaveGame()
        {
            name = "journeyData";
        }

        // After the load the routes hold UIDs: connect them to the loaded nodes and roads.
        protected override void Deserialize()
        {
            base.Deserialize();
            foreach (Route route in Data.routes)
                route.RelinkNodes();
        }
    }
}
