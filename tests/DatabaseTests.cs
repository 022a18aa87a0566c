/*
 * Checks the game's ScriptableObject databases, as DatabaseFactory serves them, against the assets
 * shipped in Resources. Each test asks the factory for a database type with GetForGame, sometimes
 * with a string argument, and compares names and counts of what comes back, including assets
 * reached through links that loading resolves. The base class clears the factory's cached instance
 * before each test, so each test loads the databases afresh.
 */
using System.Linq;
using Nortevik.ScriptableObjectDatabase;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy;
using NowhereProphet.Travel;
using UnityEngine;
using Xunit;

namespace NowhereProphet.Tests
{
    public class DatabaseTests : EngineTestBase
    {
        [Fact]
        public void DefaultLoadoutsComeWithTheirReferencesResolved()
        {
            // The default class loadout; its leader's class, equipment, deck and cargo are reached
            // through links that must already be resolved.
            var cls = DatabaseFactory.Instance.GetForGame<LoadoutClassDatabase>().GetDefault();
            Assert.Equal("CLASS_WANDERER", cls.unlockID);
            Assert.Equal("Wanderer", cls.leader.opsClass.name);
            Assert.Equal("Rusty_Blade", cls.leader.startingEquipment.Single().name);
            Assert.Equal(7, cls.leader.startingDeck.Length);
            // The deck's last card must load as a CardAddBuff, whose own buff link then resolves
            // to its path.
            var rally = Assert.IsType<CardAddBuff>(cls.leader.startingDeck.Last());
            Assert.Equal("Buffs/Emboldened", rally.buff.path);
            Assert.Equal("Padded_Coat", cls.DefinedCargo.Single().item.name);

            var convoy = DatabaseFactory.Instance.GetForGame<LoadoutConvoyDatabase>(string.Empty).GetDefault();
            Assert.Equal("CONVOY_PILGRIMS", convoy.unlockID);
            Assert.Equal(8, convoy.GetFollowerCards().Length);
            // Every follower card link must resolve; an asset that fails to load shows as a null
            // entry.
            Assert.All(convoy.GetFollowerCards(), c => Assert.NotNull(c));
            Assert.Equal("Pilgrim", convoy.GetFollowerCards()[0].name);
            Assert.Equal("Luxury_Trinket", convoy.DefinedCargo[0].valuableData.name);
            // Asking with and without the string argument must give the same loadout object for
            // the same unlock ID.
            Assert.Same(convoy, DatabaseFactory.Instance.GetForGame<LoadoutConvoyDatabase>().GetByUnlockID("CONVOY_PILGRIMS"));
        }

        [Fact]
        public void UnknownIdsGiveNull()
        {
            // An unknown unlock ID, an unknown uuid and an index with no journey all give null.
            Assert.Null(DatabaseFactory.Instance.GetForGame<LoadoutClassDatabase>().GetByUnlockID("CLASS_NOBODY"));
            Assert.Null(DatabaseFactory.Instance.GetForGame<LocationDatabase>().GetByUuid("Nowhere"));
            Assert.Null(DatabaseFactory.Instance.GetForGame<JourneyDatabase>().GetByIndex(5));
        }

        [Fact]
        public void TheOtherDatabasesAnswerWithTheShippedAssets()
        {
            Assert.Equal("PRIMITIVE", DatabaseFactory.Instance.GetForGame<FactionDatabase>(string.Empty).GetFactionData(Faction.Beast).combatMusic.ToString());
            Assert.Equal("Pilgrimage", DatabaseFactory.Instance.GetForGame<JourneyDatabase>().GetByIndex(0).name);
            var grid = DatabaseFactory.Instance.GetForGame<GridSetupDatabase>().GetRandomGridSetup(Faction.Beast, TerrainType.Savannah, 1);
            Assert.Equal("Boulder", grid.obstacles.Single().name);
            var shops = DatabaseFactory.Instance.GetForGame<LocationDatabase>(string.Empty).GetAllLocations(LocationType.Shop);
            Assert.Equal("Market", shops.Single().name);
            var beasts = DatabaseFactory.Instance.GetForGame<ValuableDatabase>(string.Empty).GetRandomValuable(Faction.Beast, Rarity.Common);
            Assert.Equal("Followers_Beast", beasts.name);
        }

        [Fact]
        public void AssetLinksLoadTheirAssetByNameOrPath()
        {
            // An AssetLink loads by assetName, and a name with no asset leaves Asset null.
            Assert.Equal("Market", new AssetLink<LocationData> { assetName = "Market" }.Asset.name);
            Assert.Null(new AssetLink<LocationData> { assetName = "Nowhere" }.Asset);

            var link = new CardAssetLink { assetPath = "Cards/LeaderCard/Rally" };
            Assert.Equal("Buffs/Emboldened", ((CardAddBuff)link.Asset).buff.path);
            // Two links to the same path return the same instance, so card assets are shared, not
            // loaded twice.
            Assert.Same(link.Asset, new CardAssetLink { assetPath = "Cards/LeaderCard/Rally" }.Asset);
            Assert.Null(new BuffAssetLink { assetPath = "Buffs/Nothing" }.Asset);
        }
    }
}
