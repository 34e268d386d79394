/*
 * Drives the game host through scripted command lists and checks its printed output for dragon
 * placement, earnings, breeding, selling and requests, the dragopedia, the golden tree and the gem
 * exchange. Each test owns a GameHost, whose Run starts a fresh host process per call on the same
 * data folder, so state carries from one Run to the next only through what the game stores there.
 * Town builds a post-tutorial town, Values pulls the "= x" results of call commands out of the
 * output in order, and Away rewrites the save file so every stored DateTime lies further in the
 * past, as if the game had been closed that long.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 7-13: buy and place dragons, earnings, breeding, selling and requests, dragopedia, golden tree, exchange.</summary>
    public class DragonTests
    {
        /// <summary>After the tutorial: the buildings built (and finished), then the dragons bought into their habitats.</summary>
        static string Town(GameHost game, string[] buildings, params string[] dragons)
        {
            // Runs as its own process before the building commands, so the finished tutorial and
            // the level are already stored when the town loads; the level is 2 when GemsExtractor
            // is in the list, otherwise 1.
            game.Run("call TutorialManager.FinishedTutorial", "call PlayerPrefs.SetInt Level " + (buildings.Contains("GemsExtractor") ? 2 : 1));
            var commands = new List<string>();
            // Each building id becomes a place-then-confirm pair of commands.
            foreach (var id in buildings) commands.AddRange(new[] { "call BuildingPlacement.InstantiateBuilding " + id, "click BuildCanvas/ConfirmButton" });
            // One wait after all buildings, so every one has finished building before any dragon
            // is placed.
            commands.Add("wait 130");
            // The habitat is derived from the dragon id, e.g. FireDragon taps FireHabitat(Clone);
            // two FireDragons therefore both go to the one FireHabitat.
            foreach (var id in dragons) commands.AddRange(new[] { "call DragonsPlacement.InstaniateDragon " + id, "tap " + id.Replace("Dragon", "Habitat") + "(Clone)" });
            // Added even when no dragons are given.
            commands.Add("call DragonsPlacement.StopDragon");
            // Everything after the first call runs in one process, and its output is returned for
            // callers that check it for exceptions.
            return game.Run(commands.ToArray());
        }

        /// <summary>
        /// Two parent habitats, the cave that breeds them and the park where hatchlings go, as the
        /// breeding tests need.
        /// </summary>
        static readonly string[] Breeding = { "FireHabitat", "WaterHabitat", "BreedingCave", "Park" };
        /// <summary>
        /// Opens the cave, drags the same slot path once into each parent slot, then breeds.
        /// </summary>
        static readonly string[] Breed = { "tap BreedingCave(Clone)", "drag Content/BreedingSlot(Clone)/Dragon ParentSlot1",
            "drag Content/BreedingSlot(Clone)/Dragon ParentSlot2", "click BreedButton" };

        /// <summary>The values that "call" printed ("= x"), in order.</summary>
        static string[] Values(string output)
        {
            // Multiline lets ^ and $ match at each line; Trim drops a trailing carriage return, so
            // a printed line "= 1000\r" yields "1000".
            return Regex.Matches(output, "^= (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value.Trim()).ToArray();
        }

        /// <summary>Time away: every saved time of SaveGame.dat moved back.</summary>
        static void Away(GameHost game, TimeSpan time)
        {
#pragma warning disable SYSLIB0011
            // The save is read whole and written back in place between Run calls, when no host
            // process holds the file.
            var formatter = new BinaryFormatter();
            object data;
            using (var file = File.OpenRead(game.SavePath)) data = formatter.Deserialize(file);
            // A reference-equality set, so an object reached along two paths is shifted once
            // whatever its Equals does.
            Shift(data, time, new HashSet<object>(ReferenceEqualityComparer.Instance));
            // File.Create truncates, so the shifted graph fully replaces the old content.
            using (var file = File.Create(game.SavePath)) formatter.Serialize(file, data);
#pragma warning restore SYSLIB0011
        }

        /// <summary>
        /// Walks the deserialized graph depth first, moving DateTime fields back by time.
        /// </summary>
        static void Shift(object value, TimeSpan time, HashSet<object> seen)
        {
            // Strings and primitives hold no fields to shift; an object already in seen returns at
            // once, which ends cycles and keeps a shared object from being moved twice.
            if (value == null || value is string || value.GetType().IsPrimitive || !seen.Add(value)) return;
            // Collections are entered through their items only, not through their own fields.
            if (value is IEnumerable items)
            {
                foreach (var item in items) Shift(item, time, seen);
                return;
            }
            // Public and private instance fields alike, so private timestamps are reached too.
            foreach (var field in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // A stamp of 12:00 shifted by two hours becomes 10:00, so on load the game counts
                // two more hours elapsed; non-DateTime value-type fields are left untouched.
                if (field.FieldType == typeof(DateTime)) field.SetValue(value, (DateTime)field.GetValue(value) - time);
                else if (!field.FieldType.IsValueType) Shift(field.GetValue(value), time, seen);
            }
        }

        /// <summary>
        /// Buys a FireDragon into a built FireHabitat and reads Money before and after, the count
        /// stored under "Fire Dragon", and the habitat's space line.
        /// </summary>
        [Fact]
        public void ABoughtDragonGoesIntoItsHabitatForItsCoins()
        {
            using (var game = new GameHost())
            {
                Town(game, new[] { "FireHabitat" });
                // The key is quoted because the name holds a space.
                string output = game.Run("call PlayerPrefs.GetInt Money", "call DragonsPlacement.InstaniateDragon FireDragon", "tap FireHabitat(Clone)",
                    "call DragonsPlacement.StopDragon", "call PlayerPrefs.GetInt Money", "call PlayerPrefs.GetInt \"Fire Dragon\"",
                    "tap FireHabitat(Clone)", "show HabitatCanvas/SpaceText");

                var values = Values(output);
                // values[0] is Money before the purchase and values[1] after it, so the dragon
                // costs 100.
                Assert.Equal(100, int.Parse(values[0]) - int.Parse(values[1]));
                // values[2] is the count stored under "Fire Dragon".
                Assert.Equal("1", values[2]);
                // One dragon in a habitat of three spaces.
                Assert.Contains("Space: 1 / 3", output);
                // A separate Run, so the dragon is shown again after the host restarts and reloads
                // the town.
                Assert.Contains("FireDragon(Clone)", game.Run("show FireHabitat(Clone)"));

                // Given for the day's request from its habitat menu: its button keeps no Move button.
                output = game.Run("tap FireHabitat(Clone)", "wait 0.1", "click Dragons/Dragon0", "click SellDragonCanvas/ConfirmButton", "wait 0.5",
                    "show Dragons/Dragon0");
                // The trade is logged as an analytics event naming the dragon.
                Assert.Contains("[Analytics] dragonTrade {Dragon: =Fire Dragon}", output);
                Assert.Contains("MoveButton (inactive)", output);
            }
        }

        /// <summary>
        /// Each refusal is triggered in turn in one process: SteamDragon at level 1, FireHabitat
        /// still building, 10 coins, FireDragon onto WaterHabitat, then four taps onto a finished
        /// FireHabitat of three spaces.
        /// </summary>
        [Fact]
        public void PlacingIsRefusedWhenLockedOrWithoutCoinsOrOnAWrongUnfinishedOrFullHabitat()
        {
            using (var game = new GameHost())
            {
                Town(game, new[] { "WaterHabitat" });
                // The wait of 65 lets the new FireHabitat finish before the four taps.
                string output = game.Run("call DragonsPlacement.InstaniateDragon SteamDragon", "show Canvas/FloatingText",
                    "call BuildingPlacement.InstantiateBuilding FireHabitat", "click BuildCanvas/ConfirmButton",
                    "call DragonsPlacement.InstaniateDragon FireDragon", "tap FireHabitat(Clone)", "show Canvas/FloatingText",
                    "call Money.MoneyManager.SetMoney 10", "tap FireHabitat(Clone)", "show Canvas/FloatingText",
                    "call Money.MoneyManager.SetMoney 1000", "tap WaterHabitat(Clone)", "show Canvas/FloatingText",
                    "wait 65", "tap FireHabitat(Clone)", "tap FireHabitat(Clone)", "tap FireHabitat(Clone)", "tap FireHabitat(Clone)",
                    "show Canvas/FloatingText", "show FireHabitat(Clone)", "show WaterHabitat(Clone)");

                Assert.Contains("FloatingText: \"Dragon not unlocked\"", output);
                Assert.Contains("FloatingText: \"Habitat is building\"", output);
                Assert.Contains("FloatingText: \"Not enough coins\"", output);
                Assert.Contains("FloatingText: \"Wrong habitat\"", output);
                Assert.Contains("FloatingText: \"No more space available\"", output);
                // Three matches, all of them dragons shown under FireHabitat: the fourth tap and
                // the refused placements added none.
                Assert.Equal(3, Regex.Matches(output, "FireDragon\\(Clone\\)").Count);
            }
        }

        /// <summary>
        /// Checks earnings in game time, then the same buildings after two hours moved back in the
        /// save, and that one tap on each collects.
        /// </summary>
        [Fact]
        public void HabitatsFarmsAndExtractorsFillWithGameAndAwayTimeAndATapCollects()
        {
            using (var game = new GameHost())
            {
                Town(game, new[] { "FireHabitat", "Farm", "GemsExtractor" }, "FireDragon");
                // The 30000 pays for the farm upgrade; money is then set to 100 and saved, so the
                // extractor upgrade is refused and 100 is the base of the later total.
                string output = game.Run("wait 60", "tap FireHabitat(Clone)", "show HabitatCanvas/CurrentMoney",
                    "call Money.MoneyManager.AddMoney 30000", "tap Farm(Clone)", "click FarmCanvas/UpgradeButton", "show FarmCanvas/MoneyPerMinuteText",
                    "call Money.MoneyManager.SetMoney 100", "call Money.MoneyManager.SaveMoney", "tap GemsExtractor(Clone)", "click GemsExtractorCanvas/UpgradeButton", "show Canvas/FloatingText");
                Assert.Matches("CurrentMoney: \"Current Coins: [5-9]\"", output);   // a minute at 6 a minute, and the seconds between the starts
                // From the refused extractor upgrade at 100 coins.
                Assert.Contains("FloatingText: \"Not enough coins\"", output);

                // Moves every saved time back two hours while no host runs.
                Away(game, TimeSpan.FromHours(2));
                // The first shows look for a pickup above each building; the taps collect, and
                // after a second the totals are read.
                output = game.Run("wait 1", "show FireHabitat(Clone)", "show Farm(Clone)", "show GemsExtractor(Clone)",
                    "tap FireHabitat(Clone)", "tap Farm(Clone)", "tap GemsExtractor(Clone)", "wait 1",
                    "call PlayerPrefs.GetInt Money", "call PlayerPrefs.GetInt Gems", "show FireHabitat(Clone)", "tap Farm(Clone)", "show FarmCanvas");
                // One coin or gem pickup per building, three in all.
                Assert.Equal(3, Regex.Matches(output, "TownCoin\\(Clone\\)|TownGem\\(Clone\\)").Count);
                var values = Values(output);
                // The 720 fits 120 minutes at the fire habitat's 6 coins a minute, added to the
                // 100 base along with 200.
                Assert.Equal(100 + 200 + 720, int.Parse(values[0]));
                // 117 is the starting gem count, the same one the exchange test's 107 after
                // spending 10 implies.
                Assert.Equal(117 + 9, int.Parse(values[1]));
                // The farm upgrade's rate of 24 a minute survives the restart.
                Assert.Contains("MoneyPerMinuteText: \"Coins/Minute: 24\"", output);
                // The habitat's stored coins are emptied by the collecting tap.
                Assert.Contains("CurrentMoney: \"Current Coins: 0\"", output);
            }
        }

        [Fact]
        public void TwoDragonsBreedAnEggThatHatchesGrowsAndMovesToAHabitat()
        {
            using (var game = new GameHost())
            {
                // Town's output must hold no exception text.
                Assert.DoesNotContain("Exception:", Town(game, Breeding, "FireDragon", "WaterDragon"));
                // After breeding, the cave lists both parents and one minute remains; the wait of
                // 120 lets the egg finish.
                string output = game.Run(Breed.Concat(new[] { "wait 1", "show BreedingCave(Clone)", "tap BreedingCave(Clone)",
                    "show BreedingCanvas/RemainingTime", "click BreedingCanvas/CloseButton", "wait 120" }).ToArray());
                Assert.Contains("RemainingTime: \"Remaining Time: 0 h 1 m\"", output);
                // Both parents are nested under the cave while it breeds.
                Assert.Contains("  FireDragon(Clone)\n  WaterDragon(Clone)", output.Replace("\r", ""));

                // Hatches the egg into the park, opens the first park place, closes it, opens it
                // again to speed the growing up, then moves the grown dragon to WaterHabitat.
                output = game.Run("show BreedingCave(Clone)", "tap BreedingCave(Clone)", "click HatchEggCanvas/HatchButton", "show Park(Clone)",
                    "show FireHabitat(Clone)", "tap Park(Clone)", "wait 0.1", "click Place0", "click GrowParkCanvas/CloseButton", "click Place0",
                    "click GrowParkCanvas/SpeedUpButton", "wait 1", "tap Park(Clone)", "wait 0.1", "click Place0", "tap WaterHabitat(Clone)",
                    "show WaterHabitat(Clone)");
                // Fire and Water parents give a SteamEgg.
                Assert.Contains("SteamEgg(Clone)", output);
                Assert.Contains("Park(Clone)\n  SteamDragon(Clone)", output.Replace("\r", ""));
                Assert.Contains("FireHabitat(Clone)\n  FireDragon(Clone)", output.Replace("\r", ""));
                // The steam dragon joins the water dragon, and each parent is back in its own
                // habitat.
                Assert.Contains("WaterHabitat(Clone)\n  WaterDragon(Clone)\n  SteamDragon(Clone)", output.Replace("\r", ""));

                // A new process, so the gem count and the moved dragon are read back from saved
                // data.
                output = game.Run("call Money.MoneyManager.GetCustomMoney Gems", "show WaterHabitat(Clone)");
                // 116 is one gem below the 117 start.
                Assert.Equal("116", Values(output)[0]);
                Assert.Contains("SteamDragon(Clone)", output);
            }
        }

        /// <summary>
        /// The cave is placed on BananaSlot by tapping the slot before confirming, then breeding
        /// and hatching run across separate processes.
        /// </summary>
        [Fact]
        public void ABreedingAndItsEggSurviveARestartAndACaveOnTheBananaSlotCanLayTheBananaEgg()
        {
            using (var game = new GameHost())
            {
                // Stored in its own process before the town is built.
                game.Run("call TutorialManager.FinishedTutorial");
                // The wait of 65 finishes all four buildings before dragons are placed.
                game.Run("call BuildingPlacement.InstantiateBuilding BreedingCave", "tap BananaSlot", "click BuildCanvas/ConfirmButton",
                    "call BuildingPlacement.InstantiateBuilding FireHabitat", "click BuildCanvas/ConfirmButton",
                    "call BuildingPlacement.InstantiateBuilding WaterHabitat", "click BuildCanvas/ConfirmButton",
                    "call BuildingPlacement.InstantiateBuilding Park", "click BuildCanvas/ConfirmButton", "wait 65",
                    "call DragonsPlacement.InstaniateDragon FireDragon", "tap FireHabitat(Clone)", "call DragonsPlacement.InstaniateDragon WaterDragon",
                    "tap WaterHabitat(Clone)", "call DragonsPlacement.StopDragon");
                game.Run(Breed);
                // Both parents show nested under BananaSlot, Water one level below Fire.
                Assert.Contains("  FireDragon(Clone)\n    WaterDragon(Clone)", game.Run("wait 1", "show BananaSlot").Replace("\r", ""));

                // Seeding Unity's random generator just before the speed-up fixes which egg comes
                // out; with seed 9 it is the BananaEgg.
                string output = game.Run("tap BreedingCave(Clone)", "call Random.InitState 9", "click BreedingCanvas/SpeedUpButton", "show BananaSlot");
                Assert.Contains("BananaEgg(Clone)", output);
                // No plain Banana child line is left under the slot.
                Assert.DoesNotContain("  Banana\n", output.Replace("\r", ""));

                // After another restart the egg is still there and hatches a BananaDragon into the
                // park.
                output = game.Run("wait 1", "show BananaSlot", "tap BreedingCave(Clone)", "click HatchEggCanvas/HatchButton", "show Park(Clone)", "show FireHabitat(Clone)");
                Assert.Contains("BananaEgg(Clone)", output);
                Assert.Contains("Park(Clone)\n  BananaDragon(Clone)", output.Replace("\r", ""));
                Assert.Contains("FireHabitat(Clone)\n  FireDragon(Clone)", output.Replace("\r", ""));
            }
        }

        /// <summary>
        /// Three dragons go through the selling canvas: the first is given for the day's request,
        /// the second sold for coins, the third given or sold, then the gift is claimed.
        /// </summary>
        [Fact]
        public void DragonsAreSoldOrGivenForTheDailyRequestsAndTheGiftPays()
        {
            using (var game = new GameHost())
            {
                Town(game, new[] { "FireHabitat", "WaterHabitat" }, "FireDragon", "FireDragon", "WaterDragon");
                string sell = "click DragonSellingCanvas/Scroll/Viewport/Content/SellingDragon(Clone)";
                // Values come out as money after the first, money after the second, gems before
                // and after the gift, then money after it.
                string output = game.Run("wait 3", "click SellDragonsButton", sell, "show SellDragonCanvas/Text",
                    "click SellDragonCanvas/ConfirmButton", "wait 0.5", "call PlayerPrefs.GetInt Money", sell, "show SellDragonCanvas/Text",
                    "click SellDragonCanvas/ConfirmButton", "wait 0.5", "call PlayerPrefs.GetInt Money", sell,
                    "click SellDragonCanvas/ConfirmButton", "wait 0.5", "show DragonSellingCanvas/RequestCompleted",
                    "call PlayerPrefs.GetInt Gems", "click GiftButton", "call PlayerPrefs.GetInt Gems", "call PlayerPrefs.GetInt Money",
                    "show DragonSellingCanvas/NoRequest", "show FireHabitat(Clone)", "show WaterHabitat(Clone)");

                Assert.Contains("Confirm giving\nFire Dragon as\na special request?", output.Replace("\r", ""));
                Assert.Contains("Confirm selling\nFire Dragon for 66?", output.Replace("\r", ""));
                var values = Values(output).Select(int.Parse).ToArray();
                // The second dragon sells for 66 coins.
                Assert.Equal(66, values[1] - values[0]);
                Assert.Contains("RequestCompleted\n", output.Replace("\r", ""));
                // The gift pays in gems or in coins, either suffices.
                Assert.True(values[3] > values[2] || values[4] > values[1]);
                Assert.Contains("No more special\nrequest for today", output.Replace("\r", ""));
                // FireHabitat is followed directly by the next command's echo, and WaterHabitat by
                // an empty line, so all three dragons have left.
                Assert.Contains("FireHabitat(Clone)\n> show WaterHabitat(Clone)\nWaterHabitat(Clone)\n", output.Replace("\r", ""));
            }
        }

        /// <summary>
        /// At level 3, seeding the random generator before opening the selling canvas fixes which
        /// dragons the two requests name.
        /// </summary>
        [Fact]
        public void TheRequestsCanNameEveryDragonOfTheLevel()
        {
            using (var game = new GameHost())
            {
                game.Run("call TutorialManager.FinishedTutorial", "call PlayerPrefs.SetInt Level 3");
                string output = game.Run("call BuildingPlacement.InstantiateBuilding FireHabitat", "click BuildCanvas/ConfirmButton", "wait 130",
                    "call DragonsPlacement.InstaniateDragon FireDragon", "tap FireHabitat(Clone)", "call DragonsPlacement.StopDragon",
                    "call Random.InitState 4", "click SellDragonsButton", "call PlayerPrefs.GetString FirstRequest", "call PlayerPrefs.GetString SecondRequest",
                    "call PlayerPrefs.SetString LastRequest 2020-01-01", "click DragonSellingCanvas/Scroll/Viewport/Content/SellingDragon(Clone)",
                    "call PlayerPrefs.GetString SecondRequest", "show SellDragonCanvas");

                // Seed 4 draws SteamDragon then WaterDragon; the third value is SecondRequest
                // reread after LastRequest was set to a past day, now FireDragon.
                Assert.Equal(new[] { "SteamDragon", "WaterDragon", "FireDragon" }, Values(output));
                // A day later in the same session, the new requests are the ones asked for.
                Assert.Contains("Confirm giving\nFire Dragon", output.Replace("\r", ""));
            }
        }

        /// <summary>
        /// With one FireDragon owned, the dragopedia counts found types overall and per element and
        /// describes the dragon.
        /// </summary>
        [Fact]
        public void TheDragopediaCountsTypesListsATypeAndShowsADragon()
        {
            using (var game = new GameHost())
            {
                Town(game, new[] { "FireHabitat" }, "FireDragon");
                string output = game.Run("wait 3", "click DragopediaButton", "show DragopediaCanvas", "click DragopediaCanvas/FireType",
                    "show DragopediaCanvas/Content", "click DragopediaCanvas/Content/DragopediaDragon", "show DragonInformationCanvas");

                // One of eight dragons found.
                Assert.Contains("Title: \"Dragopedia <size=17>1/8</size>\"", output);
                Assert.Contains("FireType\n    Count: \"1/2\"", output.Replace("\r", ""));
                // No legendary dragon found among four.
                Assert.Contains("LegendaryType\n    Count: \"0/4\"", output.Replace("\r", ""));
                Assert.Contains("Text: \"Fire Dragon\"", output);
                // Undiscovered entries show a question mark.
                Assert.Contains("Text: \"?\"", output);
                Assert.Contains("Information: \"Elements: Fire + Fire\nCoins/minute: 6", output.Replace("\r", ""));
            }
        }

        /// <summary>
        /// A finished SteamEgg set on the spawned golden tree turns golden in game time, hatches a
        /// GoldenDragon, and the tree becomes a removable obstacle.
        /// </summary>
        [Fact]
        public void TheGoldenTreeTurnsAnEggGoldenInGameOrAwayTimeThenBecomesARoot()
        {
            using (var game = new GameHost())
            {
                Town(game, Breeding, "FireDragon", "WaterDragon");
                string output = game.Run(Breed.Concat(new[] { "wait 1", "tap BreedingCave(Clone)", "click BreedingCanvas/SpeedUpButton",
                    "call GoldenTreeManager.CanSpawnGoldenTree true", "wait 1", "tap GoldenTree(Clone)",
                    "show GoldenTree(Clone)", "show BreedingCave(Clone)" }).ToArray());
                // The tree holding an egg shows Sparkles.
                Assert.Contains("GoldenTree(Clone)\n  Sparkles", output.Replace("\r", ""));
                // A single match: the egg sits on the tree and no longer in the cave.
                Assert.Single(Regex.Matches(output, "SteamEgg\\(Clone\\)"));

                // Still a SteamEgg after one second, golden after a further 72.
                output = game.Run("wait 1", "show GoldenTree(Clone)", "wait 72", "show GoldenTree(Clone)");
                Assert.Contains("SteamEgg(Clone)", output);
                Assert.Contains("GoldenEgg(Clone)", output);

                output = game.Run("wait 1", "tap GoldenTree(Clone)", "show Park(Clone)");
                Assert.Contains("Park(Clone)\n  GoldenDragon(Clone)", output.Replace("\r", ""));
                output = game.Run("wait 1", "tap GoldenObstacle", "show RemoveButton");
                // Removing the obstacle left behind costs 1000.
                Assert.Contains("Remove 1000", output);
            }
        }

        /// <summary>
        /// Two minutes moved back in the save stand in for the golden tree's wait while no host
        /// runs.
        /// </summary>
        [Fact]
        public void AnEggOnTheGoldenTreeTurnsGoldenWhileTheGameIsClosed()
        {
            using (var game = new GameHost())
            {
                Town(game, Breeding, "FireDragon", "WaterDragon");
                game.Run(Breed.Concat(new[] { "wait 1", "tap BreedingCave(Clone)", "click BreedingCanvas/SpeedUpButton",
                    "call GoldenTreeManager.CanSpawnGoldenTree true", "wait 1", "tap GoldenTree(Clone)" }).ToArray());
                Away(game, TimeSpan.FromMinutes(2));

                // Spawning is allowed again after the restart.
                string output = game.Run("wait 1", "show GoldenTree(Clone)", "call GoldenTreeManager.CanSpawnGoldenTree true", "wait 1");
                Assert.Contains("GoldenEgg(Clone)", output);
                // Across both tree slots exactly one tree stands, so the second spawn call added
                // none.
                Assert.Single(Regex.Matches(game.Run("show GoldenTreeSlot0", "show GoldenTreeSlot1"), "GoldenTree\\(Clone\\)"));
            }
        }

        /// <summary>
        /// Trades gems for coins twice, then tries a third trade without enough gems.
        /// </summary>
        [Fact]
        public void GemsAreExchangedForCoinsOnlyWhenThereAreEnough()
        {
            using (var game = new GameHost())
            {
                game.Run("call TutorialManager.FinishedTutorial");
                // The exchanges stand in the shop's resources panel.
                string output = game.Run("wait 3", "click ShopButton", "click ResourcesTab", "click SmallExchange", "show ConfirmExchangeCanvas/Title",
                    "click ConfirmExchangeCanvas/ConfirmButton", "call PlayerPrefs.GetInt Gems", "call PlayerPrefs.GetInt Money",
                    "click BigExchange", "click ConfirmExchangeCanvas/ConfirmButton",
                    "click SmallExchange", "show Canvas/FloatingText", "show ConfirmExchangeCanvas",
                    "call PlayerPrefs.GetInt Gems");

                Assert.Contains("Confirm exchanging\n10 gems for 1000 coins?", output.Replace("\r", ""));
                // 107 is 117 minus the small exchange's 10; the big exchange leaves 7, below the
                // 10 the next small one needs.
                Assert.Equal(new[] { "107", "29310", "7" }, Values(output));
                Assert.Contains("FloatingText: \"Not enough gems\"", output);
                // The refused exchange leaves the confirm canvas closed.
                Assert.Contains("ConfirmExchangeCanvas (inactive)", output);
            }
        }
    }
}
