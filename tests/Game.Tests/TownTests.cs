/*
 * Drives a GameHost through scripted text commands (call, tap, click, show, wait, drag) and checks
 * the text it prints back for building, moving, selling, obstacles, the hall, the island and the
 * castle. Start seeds the saved prefs before anything else runs. Build supplies the three
 * placement steps. Values pulls the printed call results, and After cuts the output into one chunk
 * per command. Each test owns a fresh host inside a using block. Some tests send a second Run to
 * the same host and check what the first batch left behind.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 3, 4, 5, 6, 14: build, move, sell, obstacles, the hall, the island, the bridge and the clans' castle.</summary>
    public class TownTests
    {
        /// <summary>
        /// Eighteen building ids, built in this order so that Kinds[i] goes onto Slot(i+1):
        /// FireHabitat onto Slot1, BattleStatue onto Slot18.
        /// </summary>
        static readonly string[] Kinds = { "FireHabitat", "WaterHabitat", "Farm", "BreedingCave", "Park", "GemsExtractor", "SpellFactory",
            "SupplyDropPlatform", "TrainingCamp", "ResearchFacility", "Path", "Pine", "Fountain", "Rose", "DragonStatue", "FlowersBush",
            "VendingMachine", "BattleStatue" };

        /// <summary>After the tutorial, at that hall level, with that many coins more than the starting 28310.</summary>
        static void Start(GameHost game, int level, int moreCoins = 0)
        {
            // Level is set before money is added and saved in the same batch. With the default
            // moreCoins of 0, AddMoney leaves the starting amount unchanged.
            game.Run("call PlayerPrefs.SetInt FirstTime 1", "call PlayerPrefs.SetInt Level " + level,
                "call Money.MoneyManager.AddMoney " + moreCoins, "call Money.MoneyManager.SaveMoney");
        }

        static string[] Build(string id, string slot)
        {
            // Makes a preview of the building, taps the slot to put it there, then confirms. The
            // result is an array so tests can Concat several builds.
            return new[] { "call BuildingPlacement.InstantiateBuilding " + id, "tap " + slot, "click BuildCanvas/ConfirmButton" };
        }

        /// <summary>The values that "call" printed ("= x"), in order.</summary>
        static string[] Values(string output)
        {
            // Multiline lets ^ and $ match at each line. Trim drops stray whitespace, so a line "=
            // 28260" gives "28260".
            return Regex.Matches(output, "^= (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value.Trim()).ToArray();
        }

        /// <summary>What the n-th (from 0) run of that command printed.</summary>
        static string After(string output, string command, int n = 0)
        {
            // Each chunk after a split on "\n> " begins with the echoed command. Appending "\n"
            // keeps "show Slot1" from matching "show Slot10" or "show Slot12". ElementAt throws if
            // the command ran fewer than n+1 times.
            return output.Split("\n> ").Where(s => s.StartsWith(command + "\n")).ElementAt(n);
        }

        [Fact]
        public void AShopBuildingTakesItsPriceShowsScaffoldingAndIsFinishedByTimeOrGems()
        {
            using (var game = new GameHost())
            {
                Start(game, 2);
                // The farm's confirm is clicked twice; the second click hits a hidden button and
                // prints an error. The extractor and the park are previewed without tapping a
                // slot. The park preview is cancelled before the money is read.
                string output = game.Run(new[] { "wait 3", "click ShopButton", "click BuildingsTab", "click BuyFarm", "show ShopCanvas", "tap Slot2",
                    "click BuildCanvas/ConfirmButton", "click BuildCanvas/ConfirmButton", "call PlayerPrefs.GetInt Money", "show Slot2", "wait 61", "show Slot2",
                    "call BuildingPlacement.InstantiateBuilding GemsExtractor", "click BuildCanvas/ConfirmButton", "tap GemsExtractor(Clone)",
                    "show RemainingTimeCanvas", "click RemainingTimeCanvas/SpeedUpButton", "wait 0.1", "show Slot1",
                    "call Money.MoneyManager.GetCustomMoney Gems", "call BuildingPlacement.InstantiateBuilding Park",
                    "click BuildCanvas/CancelButton", "call PlayerPrefs.GetInt Money", "show Park(Clone)" });
                // Money drops from 28310 to 28260 for the farm. The middle value is the gem count
                // after the speed-up. Then 28260 falls to 23260 for the extractor, with nothing
                // taken for the cancelled park.
                Assert.Equal(new[] { "28260", "116", "23260" }, Values(output));   // a hidden confirm is not pressed again
                Assert.Contains("ShopCanvas (inactive)", output);                     // closed while the preview waits
                Assert.Contains("error: BuildCanvas/ConfirmButton is not shown", output);
                // The first show of Slot2, taken right after placing, finds Scaffolding under the
                // farm. The second show, after 61 seconds, finds none.
                Assert.Contains("Farm(Clone)\n    Scaffolding", After(output, "show Slot2"));
                Assert.DoesNotContain("Scaffolding", After(output, "show Slot2", 1));
                Assert.Contains("Remaining Time: 0h 2m", After(output, "show RemainingTimeCanvas"));
                // The chunk stops at the next prompt, so this exact match means Slot1 holds the
                // extractor with no scaffolding once the speed-up is done.
                Assert.Equal("show Slot1\nSlot1\n  GemsExtractor(Clone)", After(output, "show Slot1"));
                Assert.Contains("no object Park(Clone)", output);
            }
        }

        [Fact]
        public void EveryKindOfShopBuildingIsBackOnItsSlotAfterARestart()
        {
            using (var game = new GameHost())
            {
                // Level 4 and 100000 extra coins let every kind pass the level and money checks.
                Start(game, 4, 100000);
                var commands = new List<string>();
                for (int i = 0; i < Kinds.Length; i++) commands.AddRange(Build(Kinds[i], "Slot" + (i + 1)));
                game.Run(commands.ToArray());
                string output = game.Run(Enumerable.Range(1, Kinds.Length).Select(i => "show Slot" + i).ToArray());
                for (int i = 0; i < Kinds.Length; i++)
                    Assert.Contains("Slot" + (i + 1) + "\n  " + Kinds[i] + "(Clone)", After(output, "show Slot" + (i + 1)));
                Assert.DoesNotContain("Exception", output);
            }
        }

        [Fact]
        public void ABuildingIsRefusedWithoutTheLevelBeyondItsLimitOrWithoutMoney()
        {
            using (var game = new GameHost())
            {
                Start(game, 1);
                // Three refusals in turn, each followed by a FloatingText show: GemsExtractor at
                // level 1, a second VendingMachine after one was built, and a Farm with only 10
                // coins.
                string output = game.Run(new[] { "call BuildingPlacement.InstantiateBuilding GemsExtractor", "show FloatingText" }
                    .Concat(Build("VendingMachine", "Slot1"))
                    .Concat(new[] { "call BuildingPlacement.InstantiateBuilding VendingMachine", "show FloatingText",
                        "call Money.MoneyManager.SetMoney 10", "call BuildingPlacement.InstantiateBuilding Farm", "show FloatingText",
                        "show BuildCanvas" }).ToArray());
                Assert.Contains("Building not unlocked", After(output, "show FloatingText"));
                Assert.Contains("Limit reached!", After(output, "show FloatingText", 1));
                Assert.Contains("Not enough coins", After(output, "show FloatingText", 2));
                // After a refusal the build preview stays closed.
                Assert.Contains("BuildCanvas (inactive)", output);
            }
        }

        [Fact]
        public void AMovedBuildingLandsWhereItIsShownAfterAnotherMoveWasReturned()
        {
            using (var game = new GameHost())
            {
                Start(game, 1);
                // Path moves from Slot1 to Slot5 and is placed. A second move of Path toward Slot6
                // is returned. Then Pine moves from Slot2 to Slot7, which checks that the returned
                // move left no stale target behind.
                string output = game.Run(Build("Path", "Slot1").Concat(Build("Pine", "Slot2")).Concat(new[] { "wait 1",
                    "click HUDCanvas/MoveButton", "tap Path(Clone)", "tap Slot5", "click MoveCanvas/PlaceButton", "show Slot5",
                    "click HUDCanvas/MoveButton", "tap Path(Clone)", "tap Slot6", "click MoveCanvas/ReturnButton",
                    "click HUDCanvas/MoveButton", "tap Pine(Clone)", "tap Slot7", "click MoveCanvas/PlaceButton" }).ToArray());
                Assert.Contains("Slot5\n  Path(Clone)", After(output, "show Slot5"));
                output = game.Run("show Slot1", "show Slot2", "show Slot5", "show Slot6", "show Slot7");
                // Two slot names, each followed at once by the next prompt, mean Slot1 and Slot2
                // have no children.
                Assert.Contains("Slot1\n> show Slot2\nSlot2\n> ", output);
                Assert.Contains("Slot5\n  Path(Clone)", output);
                Assert.Contains("Slot6\n> ", output);
                Assert.Contains("Slot7\n  Pine(Clone)", output);
            }
        }

        [Fact]
        public void SellingPaysTheBuildingBackAndARemovedObstacleStaysGone()
        {
            using (var game = new GameHost())
            {
                Start(game, 1);
                // Money is read after building the fountain, after selling it and after removing
                // Obstacle_1. With 10 coins, removing Obstacle_2 is refused.
                string output = game.Run(Build("Fountain", "Slot1").Concat(new[] { "wait 1", "call PlayerPrefs.GetInt Money",
                    "tap Fountain(Clone)", "click PathCanvas/SellButton", "show SellCanvas", "click SellCanvas/ConfirmButton",
                    "call PlayerPrefs.GetInt Money", "wait 0.5", "show Slot1", "tap Obstacle_1", "wait 1", "show ObstacleCanvas", "click RemoveButton",
                    "call PlayerPrefs.GetInt Money", "call Money.MoneyManager.SetMoney 10", "tap Obstacle_2", "click RemoveButton",
                    "show FloatingText", "call Money.MoneyManager.AddMoney 28000" }).ToArray());
                // 28310 falls to 28210 for the fountain, the sale brings it back to 28260, and the
                // obstacle's removal costs 500, giving 27760.
                Assert.Equal(new[] { "28210", "28260", "27760" }, Values(output));
                Assert.Contains("WarningDragonsText (inactive)", output);
                Assert.Contains("Slot1\n> ", output);
                Assert.Contains("Remove 500", output);
                // ObstacleCanvas is shown, not inactive, one second after its obstacle is tapped.
                Assert.DoesNotContain("ObstacleCanvas (inactive)", output);
                Assert.Contains("Not enough coins", output);
                // Slot21 is empty because Obstacle_1 was removed. Slot22 keeps Obstacle_2 because
                // its removal failed.
                output = game.Run("show Slot21", "show Slot22");
                Assert.Contains("Slot21\n> ", output);
                Assert.Contains("Slot22\n  Obstacle_2", output);
            }
        }

        [Fact]
        public void AHabitatIsNotSoldWhileOneOfItsDragonsBreeds()
        {
            using (var game = new GameHost())
            {
                Start(game, 1);
                var commands = new List<string>();
                // No slot is tapped, so each building is placed where its preview appears. The
                // 130-second wait lets construction end before dragons are added.
                foreach (var id in new[] { "FireHabitat", "WaterHabitat", "BreedingCave", "Park" })
                    commands.AddRange(new[] { "call BuildingPlacement.InstantiateBuilding " + id, "click BuildCanvas/ConfirmButton" });
                commands.Add("wait 130");
                foreach (var id in new[] { "FireDragon", "WaterDragon" })
                    commands.AddRange(new[] { "call DragonsPlacement.InstaniateDragon " + id, "tap " + id.Replace("Dragon", "Habitat") + "(Clone)" });
                // Both dragons are dragged into the breeding cave's parent slots and bred. Then a
                // sale of the fire habitat, which holds one of the breeding dragons, is attempted.
                commands.AddRange(new[] { "call DragonsPlacement.StopDragon", "tap BreedingCave(Clone)",
                    "drag Content/BreedingSlot(Clone)/Dragon ParentSlot1", "drag Content/BreedingSlot(Clone)/Dragon ParentSlot2",
                    "click BreedButton", "wait 1", "tap FireHabitat(Clone)", "click HabitatCanvas/SellButton", "show SellCanvas",
                    "click SellCanvas/ConfirmButton", "show FloatingText", "wait 0.1", "show FireHabitat(Clone)" });
                string output = game.Run(commands.ToArray());
                // Without "(inactive)", the warning about dragons is visible on the sell dialog.
                Assert.Contains("WarningDragonsText: ", After(output, "show SellCanvas"));
                Assert.Contains("There is a dragon breeding", After(output, "show FloatingText"));
                // The habitat still exists after the confirmed sale.
                Assert.DoesNotContain("no object", After(output, "show FireHabitat(Clone)"));
            }
        }

        [Fact]
        public void UpgradingTheHallRaisesTheLevelUnlocksBuildingsAndSpellsUpToTheLastLevel()
        {
            using (var game = new GameHost())
            {
                Start(game, 1);
                // The upgrade costs 1000, so money goes from 28310 to 27310 and the level from 1
                // to 2. At level 2 the GemsExtractor preview opens.
                string output = game.Run("tap Hall", "show HallCanvas/CostText", "click HallCanvas/UpgradeButton", "call PlayerPrefs.GetInt Level",
                    "call PlayerPrefs.GetInt Money", "call BuildingPlacement.InstantiateBuilding GemsExtractor", "show BuildCanvas");
                Assert.Contains("Cost: 1000", output);
                Assert.Equal(new[] { "2", "27310" }, Values(output));
                Assert.Contains("BuildCanvas\n", After(output, "show BuildCanvas"));
                // At level 2 the fire spell's black cover is active. An upgrade with 10 coins
                // fails, and an upgrade with 28000 coins reaches level 3 and hides the cover. The
                // batch ends by setting the level to 4.
                output = game.Run("show HUDCanvas/LevelText", "show FireSpell/Black", "call Money.MoneyManager.SetMoney 10", "tap Hall",
                    "click HallCanvas/UpgradeButton", "show FloatingText", "call Money.MoneyManager.SetMoney 28000", "tap Hall",
                    "click HallCanvas/UpgradeButton", "call PlayerPrefs.GetInt Level", "show HUDCanvas/LevelText", "show FireSpell/Black",
                    "call PlayerPrefs.SetInt Level 4");
                Assert.Contains("LevelText: \"2\"", After(output, "show HUDCanvas/LevelText"));
                Assert.Contains("Not enough coins", output);
                // Level is the only call in this batch that prints a value.
                Assert.Equal(new[] { "3" }, Values(output));
                Assert.Contains("LevelText: \"3\"", After(output, "show HUDCanvas/LevelText", 1));
                Assert.DoesNotContain("(inactive)", After(output, "show FireSpell/Black"));
                Assert.Contains("Black (inactive)", After(output, "show FireSpell/Black", 1));
                // At level 4 tapping the hall reports the maximum and leaves HallCanvas closed.
                output = game.Run("tap Hall", "show FloatingText", "show HallCanvas");
                Assert.Contains("Maximum level reached", output);
                Assert.Contains("HallCanvas (inactive)", output);
            }
        }

        [Fact]
        public void TheIslandWithItsBridgeAndTheRebuiltCastleHoldAfterARestart()
        {
            using (var game = new GameHost())
            {
                Start(game, 1);
                // The first purchase fails at 28310 coins. After adding 100000 coins the island
                // costs 75000, leaving 53310, and rebuilding the castle ruin costs 10000, leaving
                // 43310. A path is then built on IslandSlot2.
                string output = game.Run("tap IslandSlot1", "click BuyIslandCanvas/BuyButton", "show FloatingText",
                    "call Money.MoneyManager.AddMoney 100000", "tap IslandSlot1", "show BuyIslandCanvas", "click BuyIslandCanvas/BuyButton",
                    "call PlayerPrefs.GetInt Money", "wait 1.5", "show BridgeRock", "wait 2", "show BridgeBuilder(Clone)",
                    "tap DragonsUnionCastle_Ruin", "click RebuildCastleCanvas/RebuildButton", "call PlayerPrefs.GetInt Money",
                    "call BuildingPlacement.InstantiateBuilding Path", "tap IslandSlot2", "click BuildCanvas/ConfirmButton");
                Assert.Contains("Not enough coins", output);
                Assert.Contains("BuyIslandCanvas\n", After(output, "show BuyIslandCanvas"));
                Assert.Equal(new[] { "53310", "43310" }, Values(output));
                Assert.Contains("Chunk15 (inactive)", output);
                // 3.5 seconds after the purchase the bridge's builder is gone.
                Assert.Contains("no object BridgeBuilder(Clone)", output);
                // A later batch checks that the island's three tiles are present with the path on
                // IslandSlot2, BridgeRock is gone, and the rebuilt castle sits in CastleSlot.
                output = game.Run("show Terrain_2/Tiles", "show BridgeRock", "show CastleSlot");
                Assert.Contains("Tiles\n  IslandSlot1\n  IslandSlot2\n    Path(Clone)\n  IslandSlot3\n", output);
                Assert.Contains("no object BridgeRock", output);
                Assert.Contains("CastleSlot\n  DragonsUnionCastle\n", output);
            }
        }
    }
}
