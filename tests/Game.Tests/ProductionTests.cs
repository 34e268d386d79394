using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 15-18: spells, research, training, supply drops and builder dragons.</summary>
    public class ProductionTests
    {
        /// <summary>A first start that ends the tutorial at that hall level (the next start runs at it).</summary>
        static void NewTown(GameHost game, int level = 3, params string[] more)
        {
            // Both calls run in this first start; the hall level is only read on the next Run, and
            // any extra commands in more run after the level is stored.
            game.Run(new[] { "call TutorialManager.FinishedTutorial", "call PlayerPrefs.SetInt Level " + level }.Concat(more).ToArray());
        }

        /// <summary>Builds these from the shop onto free slots, then waits until they stand (2 minutes at most).</summary>
        static IEnumerable<string> Build(params string[] ids)
        {
            yield return "wait 3";
            foreach (var id in ids)
            {
                yield return "call BuildingPlacement.InstantiateBuilding " + id;
                yield return "click BuildCanvas/ConfirmButton";
            }
            // Builds take 2 minutes at most, so 130 seconds leaves a 10-second margin before the
            // next command.
            yield return "wait 130";
        }

        static IEnumerable<string> PlaceDragon(string id, string habitat)
        {
            return new[] { "call DragonsPlacement.InstaniateDragon " + id, "tap " + habitat, "click DragonCanvas/DoneButton" };
        }

        static string Run(GameHost game, params IEnumerable<string>[] parts)
        {
            // Dropping carriage returns leaves bare "\n" line breaks, so the assertions below can
            // match multi-line tree output on any platform.
            return game.Run(parts.SelectMany(p => p).ToArray()).Replace("\r", "");
        }

        /// <summary>
        /// The save must already exist, so call this only between Run calls. The read stream is
        /// closed before File.Create truncates and rewrites the same path, so a shorter save leaves
        /// no old bytes behind.
        /// </summary>
        internal static void EditSave(GameHost game, Action<SavingData> edit)
        {
            var formatter = new BinaryFormatter();
            SavingData data;
            using (var file = File.OpenRead(game.SavePath)) data = (SavingData)formatter.Deserialize(file);
            edit(data);
            using (var file = File.Create(game.SavePath)) formatter.Serialize(file, data);
        }

        /// <summary>
        /// Split yields one more piece than there are separators. For example, "aXbXc" split on "X"
        /// gives 3 pieces, so 2 matches. Matches are counted without overlap, and a text without
        /// the part gives 0.
        /// </summary>
        static int Count(string text, string part) { return text.Split(part).Length - 1; }

        // ---- job 15: spells ----

        [Fact]
        public void SpellsAreQueuedForCoinsAndSpedUpForGemsThatStaySpent()
        {
            using (var game = new GameHost())
            {
                NewTown(game, 6);
                string output = Run(game, Build("SpellFactory"), new[]
                {
                    "tap SpellFactory(Clone)", "click Spells/FireSpell", "click Spells/ShieldSpell",
                    "wait 1", "show HUDCanvas/Coins", "show SpellFactoryCanvas/Producing",
                    "click SpellFactoryCanvas/Producing/SpeedUpButton", "wait 1", "show SpellFactoryCanvas/Producing", "show SpellFactory(Clone)",
                });

                Assert.Contains("Coins: \"24610\"", output);   // 28310 - 3000 - 300 - 400
                Assert.Contains("Text: \"2m\"", output);       // the newest first: 90 s shows 2m, 60 s shows 1m
                Assert.Contains("SpeedUpButton\n    Text: \"2\"", output);   // 149 s left: 2 gems
                Assert.Equal(2, Count(output, "Text: \"Ready\""));
                Assert.Contains("SpellFactory(Clone)\n  Spell\n  Spell\n", output);

                // This is a new start. The two finished spells were kept from the save, and two
                // more Fire Spells are queued and left 124 seconds to finish.
                output = game.Run("wait 3", "show HUDCanvas/Gems", "show SpellFactory(Clone)", "tap SpellFactory(Clone)", "wait 0.1",
                    "click SpellFactoryCanvas/Spells/FireSpell", "click SpellFactoryCanvas/Spells/FireSpell", "wait 124", "show SpellFactory(Clone)").Replace("\r", "");
                // 117 minus the 2 gems paid for the speed-up: the spend survived the restart.
                Assert.Contains("Gems: \"115\"", output);
                Assert.Contains("SpellFactory(Clone)\n  Spell\n  Spell\n", output);
                Assert.Contains("SpellFactory(Clone)\n  Spell\n  Spell\n  Spell\n  Spell\n", output);   // each drawn as it finishes
            }
        }

        [Fact]
        public void TheSpellQueueFollowsTheHallLevelRefundsAndCountsDownWhileAway()
        {
            using (var game = new GameHost())
            {
                NewTown(game, 3);
                string output = Run(game, Build("SpellFactory"), new[]
                {
                    "tap SpellFactory(Clone)", "click Spells/FireSpell", "click Spells/ShieldSpell", "show Canvas/FloatingText",
                    "click BlackHoleSpell/Info", "show SpellInformationCanvas", "show Spells/BlackHoleSpell", "click SpellInformationCanvas/CloseButton",
                    "click Content/ProducingSpell(Clone)/Remove", "wait 1", "show HUDCanvas/Coins",
                    "click Spells/FireSpell", "click Spells/BlackHoleSpell", "show HUDCanvas/Coins",
                });
                Assert.Contains("FloatingText: \"No more space available\"", output);   // level 3: one at a time
                Assert.Contains("Description: \"\"\n  Lock\n", output);                  // unlocks at level 8
                Assert.Contains("Coins: \"25310\"", output);                              // the full cost back
                Assert.Contains("BlackHoleSpell (not interactable)", output);             // locked: a click is refused
                Assert.Contains("error: Spells/BlackHoleSpell is not interactable", output);
                Assert.Contains("Coins: \"25010\"", output);                              // only the Fire Spell taken

                // Moving the factory's last time an hour back makes the queued Fire Spell finish
                // while the game is closed.
                EditSave(game, data => data.allSpellFactories[0].identifier.lastTime = DateTime.UtcNow.AddHours(-1));
                output = game.Run("wait 1", "tap SpellFactory(Clone)", "show SpellFactoryCanvas/Producing").Replace("\r", "");
                Assert.Contains("Text: \"Ready\"", output);
            }
        }

        // ---- job 16: research ----

        static readonly string[] OpenFacility = { "tap ResearchFacility(Clone)", "wait 0.1" };

        /// <summary>
        /// The floating text is shown after every attempt, so a refused research leaves its message
        /// in the output.
        /// </summary>
        static string[] Research(string name)
        {
            return new[] { "click Researches/Content/" + name, "click ResearchFacilityCanvas/Animator/ResearchButton", "show Canvas/FloatingText" };
        }

        [Fact]
        public void ResearchSpendsTheDragonAndItsRewardRaisesTheHabitatLimit()
        {
            using (var game = new GameHost())
            {
                NewTown(game);
                string output = Run(game, Build("WaterHabitat", "ResearchFacility"), PlaceDragon("WaterDragon", "WaterHabitat(Clone)"),
                    OpenFacility, Research("Frost"), new[]
                    {
                        "wait 5", "show WaterHabitat(Clone)", "show ResearchFacility(Clone)",
                        "tap ResearchFacility(Clone)", "show ResearchCanvas", "click ResearchCanvas/SpeedUpButton", "wait 1",
                        "show HUDCanvas/Gems", "show ResearchFacility(Clone)",
                    },
                    Build("WaterHabitat", "WaterHabitat"));

                Assert.Contains("WaterHabitat(Clone)\n>", output);                   // the dragon is spent
                Assert.Contains("ResearchFacility(Clone)\n  Tesla", output);         // the particles' arrival started it
                Assert.Contains("Remaining time: 0h 29m", output);
                Assert.Contains("\"Research Facility\" \"Research complete", output);
                Assert.Contains("Gems: \"73\"", output);                               // 117 - 30 (facility) - 14
                Assert.Equal(3, Count(output, "\"A Water Habitat has been built"));  // the limit went from 2 to 3
                Assert.DoesNotContain("Exception", output);
            }
        }

        [Fact]
        public void ResearchNeedsItsDragonsAndASpellRewardStaysUnlocked()
        {
            using (var game = new GameHost())
            {
                NewTown(game);
                string output = Run(game, Build("WaterHabitat", "ResearchFacility"), PlaceDragon("WaterDragon", "WaterHabitat(Clone)"),
                    OpenFacility, Research("Mining"), Research("Nova"),
                    new[] { "wait 5", "tap ResearchFacility(Clone)", "click ResearchCanvas/SpeedUpButton", "wait 1" });
                Assert.Contains("FloatingText: \"Requirements not fullfilled\"", output);   // Mining needs a Fire Dragon too

                // This is a fresh start: the Nova research finished in the previous run, and its
                // Hypernova reward must still read as unlocked after loading.
                output = game.Run("wait 1", "call SpellsManager.GetSpellInformation \"Hypernova Spell\"", "show SpellInformationCanvas").Replace("\r", "");
                Assert.Contains("Description: \"Unlocked by research", output);
                Assert.Contains("Lock (inactive)", output);
            }
        }

        // ---- job 17: training ----

        static readonly string[] ChooseFireDragon = { "tap TrainingCamp(Clone)", "click Content/DragonTrainingButton(Clone)", "show DragonToTrainCanvas", "click DragonToTrainCanvas/Training1", "wait 1" };

        [Fact]
        public void TrainingRaisesTheDragonTypesLevelKeptAfterAReload()
        {
            using (var game = new GameHost())
            {
                NewTown(game);
                string output = Run(game, Build("FireHabitat", "TrainingCamp"), PlaceDragon("FireDragon", "FireHabitat(Clone)"), ChooseFireDragon, new[]
                {
                    "show HUDCanvas/Coins", "tap TrainingCamp(Clone)", "show TrainingDragonsCanvas",
                    "click TrainingDragonsCanvas/SpeedUpButton", "wait 1", "tap TrainingCamp(Clone)", "show Canvas/FloatingText", "show HUDCanvas/Gems",
                });
                Assert.Contains("Level: \"Level 1 → Level 2\"\n  Cost: \"1000\"", output);
                Assert.Contains("Text: \"Damage\"", output);
                Assert.Contains("Coins: \"24610\"", output);   // 28310 - 100 - 2500 - 100 - 1000
                Assert.Contains("Remaining time: 0h 29m", output);
                Assert.Contains("FloatingText: \"Fire Dragon is now level 2\"", output);
                // 117 minus 14.
                Assert.Contains("Gems: \"103\"", output);      // 14 gems for 29 minutes

                output = game.Run("wait 1", "tap TrainingCamp(Clone)", "show Content/DragonTrainingButton(Clone)").Replace("\r", "");
                Assert.Contains("Text: \"2\"", output);
            }
        }

        [Fact]
        public void TheBookTrainsAtOnceWithoutCoins()
        {
            using (var game = new GameHost())
            {
                // The book flag is stored in the first start, so it is already on when the camp is
                // used in the next Run.
                NewTown(game, 3, "call PlayerPrefs.SetInt DragonsBook 1");
                string output = Run(game, Build("FireHabitat", "TrainingCamp"), PlaceDragon("FireDragon", "FireHabitat(Clone)"), new[]
                {
                    "tap TrainingCamp(Clone)", "click TrainingCampCanvas/BookButton", "show TrainingCamp(Clone)", "show HUDCanvas/Coins",
                }, ChooseFireDragon, new[] { "show HUDCanvas/Coins" });
                // Quit before the camp is tapped: the training is done after a restart too.
                output += Run(game, new[]
                {
                    "wait 1", "tap TrainingCamp(Clone)", "show Canvas/FloatingText",
                    "tap TrainingCamp(Clone)", "wait 0.1", "click Content/DragonTrainingButton(Clone)", "show DragonToTrainCanvas",
                });

                Assert.Contains("DragonsBook\n", output);                  // shown on the camp while the book is on
                Assert.Contains("Strike\n", output);                       // the cost struck through
                Assert.Equal(2, Count(output, "Coins: \"25610\""));       // nothing paid for the training
                Assert.Contains("FloatingText: \"Fire Dragon is now level 2\"", output);
                Assert.Contains("Level: \"Level 2 → Level 3\"", output);   // the next training opens too
                Assert.DoesNotContain("has been trained", output);
            }
        }

        // ---- job 18: supply drops and builder dragons ----

        [Fact]
        public void ABoughtDropLandsAndItsBuilderDragonBuildsFaster()
        {
            using (var game = new GameHost())
            {
                NewTown(game);
                string output = Run(game, Build("SupplyDropPlatform"), new[]
                {
                    "tap SupplyDropPlatform(Clone)", "wait 0.1", "click SupplyDrops/Content/BuilderSupplyDrop", "show HUDCanvas/Gems",
                    "click SupplyDropCanvas/Animator/SwitchButton", "wait 0.1", "show Orders", "click Orders/Content/BuilderSupplyDrop(Clone)",
                    "wait 20", "tap SupplyDrop", "show BuilderRewardCanvas", "wait 1",
                    "call BuildingPlacement.InstantiateBuilding SpellFactory", "click BuildCanvas/ConfirmButton",
                    "tap SpellFactory(Clone)", "show RemainingTimeCanvas",
                });

                // Only the builder drop was paid for between the start and this point.
                Assert.Contains("Gems: \"67\"", output);
                Assert.Contains("BuilderSupplyDrop(Clone)\n      Text: \"x1\"", output);
                Assert.Contains("You found a \nSilver Builder\nDragon!", output);
                Assert.Contains("Remaining Time: 0h 1m", output);   // 2 minutes at speed 0.8

                // After a restart the gems are unchanged, so the drop is not charged a second
                // time.
                output = game.Run("wait 3", "show HUDCanvas/Gems").Replace("\r", "");
                Assert.Contains("Gems: \"67\"", output);
            }
        }

        [Fact]
        public void ADropNeedsGemsAndADayAwayBringsAFreeOne()
        {
            using (var game = new GameHost())
            {
                // Five gems is below the Common Supply Drop's price, so the click must be refused.
                NewTown(game, 3, "call PlayerPrefs.SetInt Gems 5");
                string output = Run(game, Build("SupplyDropPlatform"), new[]
                {
                    "tap SupplyDropPlatform(Clone)", "wait 0.1", "click SupplyDrops/Content/CommonSupplyDrop", "show Canvas/FloatingText",
                    "click SupplyDrops/Content/CommonSupplyDrop/Info", "show SupplyDropProbabilityCanvas",
                });
                Assert.Contains("FloatingText: \"Not enough gems\"", output);
                Assert.Contains("Common Supply Drop: \"Money 500: 50%", output);
                Assert.Contains("Gold Supply Drop (inactive)", output);

                // Two days away is more than the one day needed to bring a free drop.
                EditSave(game, data => data.allSupplyDropPlatforms[0].identifier.lastTime = DateTime.UtcNow.AddDays(-2));
                output = game.Run("wait 3", "tap SupplyDropPlatform(Clone)", "wait 0.1", "click SupplyDropCanvas/Animator/SwitchButton", "show Orders").Replace("\r", "");
                Assert.Contains("new free supply drop", output);
                Assert.Contains("CommonSupplyDrop(Clone)\n      Text: \"x1\"", output);
            }
        }
    }
}
