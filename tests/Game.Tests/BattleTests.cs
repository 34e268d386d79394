using System;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 19, 21-24: campaign battles, training zone, battle shop, daily rewards and ranks, play area.</summary>
    public class BattleTests
    {
        // A town after the tutorial: a fire habitat with three Fire Dragons, a water habitat with two Water Dragons.
        static readonly string[] Town =
        {
            "call TutorialManager.FinishedTutorial",
            "call BuildingPlacement.InstantiateBuilding FireHabitat", "click BuildCanvas/ConfirmButton",
            "call BuildingPlacement.InstantiateBuilding WaterHabitat", "click BuildCanvas/ConfirmButton", "wait 62",
            "call DragonsPlacement.InstaniateDragon FireDragon", "tap Slot1", "tap Slot1", "tap Slot1", "click DragonCanvas/DoneButton",
            "call DragonsPlacement.InstaniateDragon WaterDragon", "tap Slot2", "tap Slot2", "click DragonCanvas/DoneButton", "quit",
        };

        // The first button is the Fire Dragons' (used up by three drops, it goes), then the Water Dragons'.
        static readonly string[] Attack =
        {
            "click BattleCanvas/Dragons/Content/SpawnButton(Clone)",
            "tap BattleTerrain/D5/Slot", "tap BattleTerrain/E5/Slot", "tap BattleTerrain/E6/Slot",
            "click BattleCanvas/Dragons/Content/SpawnButton(Clone)",
            "tap BattleTerrain/C6/Slot", "tap BattleTerrain/D6/Slot",
        };

        static string[] Join(params object[] parts)
        {
            var all = new System.Collections.Generic.List<string>();
            foreach (var part in parts) if (part is string s) all.Add(s); else all.AddRange((string[])part);
            return all.ToArray();
        }

        /// <summary>A game whose server answers, so that the HUD's battle button opens the battle menu.</summary>
        static GameHost Online(ServerStandIn server)
        {
            var game = new GameHost();
            game.Settings["GAME_SERVER_URL"] = server.Url;
            return game;
        }

        static void SetPrefs(GameHost game, string kind, string key, JsonNode value)
        {
            string path = Path.Combine(game.DataDir, "AdvancedPrefs.json");
            var prefs = JsonNode.Parse(File.ReadAllText(path));
            prefs[kind][key] = value;
            File.WriteAllText(path, prefs.ToJsonString());
        }

        // Job 19, twice: the seeded village is built, taps drop the dragons, a win pays floor(level^1.275) and opens
        // the next level; the exit brings the town back with the timer reset, so a later second battle runs alike.
        [Fact]
        public void TwoCampaignBattlesInARowAreWonAndPaid()
        {
            using (var server = new ServerStandIn())
            using (var game = Online(server))
            {
                game.Run(Town);
                var output = game.Run(Join(
                    "wait 3", "click HUDCanvas/BattleButton", "click BattleMenuCanvas/CampaignButton", "show CampaignCanvas/LevelAndReward",
                    "click CampaignCanvas/BattleButton", "wait 1", "show CampaignContainer", Attack, "wait 45",
                    "show BattleCanvas/Destruction", "show EndCanvas", "click EndCanvas/ExitButton", "wait 160",
                    "show BattleCanvas/Timer", "show EndCanvas", "show HUDCanvas/BattlePoints",
                    "click HUDCanvas/BattleButton", "click BattleMenuCanvas/CampaignButton", "show CampaignCanvas/LevelAndReward",
                    "click CampaignCanvas/BattleButton", "wait 1", "show CampaignContainer", Attack, "wait 60",
                    "show EndCanvas/Title", "show EndCanvas/TrophiesEarned", "click EndCanvas/ExitButton", "wait 1",
                    "show HUDCanvas/BattlePoints", "quit")).Replace("\r", "");

                Assert.Contains("LevelAndReward: \"Level: 1\nReward: 1\"", output);
                Assert.Contains("  GoblinVillage(Clone)\n  Goblin(Clone)\n", output);
                Assert.Contains("  FireHabitat(Clone)\n  FireDragon(Clone)\n", output);
                Assert.Contains("Destruction: \"100%\"", output);
                Assert.Contains("Title: \"Level completed!\"", output);
                Assert.Contains("TrophiesEarned: \"+1\"", output);
                Assert.Contains("Timer: \"0s\"", output);                    // shown again, and not running in the town
                Assert.Contains("EndCanvas (inactive)", output);
                Assert.Contains("BattlePoints: \"1\"", output);
                Assert.Contains("LevelAndReward: \"Level: 2\nReward: 2\"", output);
                Assert.Contains("  CampaignTrainingCamp(Clone)\n", output);   // level 2: (2 + 2) % 4 == 0
                Assert.Contains("TrophiesEarned: \"+2\"", output);
                Assert.Contains("BattlePoints: \"3\"", output);
                Assert.DoesNotContain("Exception", output);
            }
        }

        // The end: a lone dragon and a lone spell (its button's last use) that fall with no button left end the battle
        // lost; it pays nothing, the level stays.
        [Fact]
        public void ALostCampaignBattlePaysNothing()
        {
            using (var game = new GameHost())
            {
                game.Run("call TutorialManager.FinishedTutorial", "call PlayerPrefs.SetInt Level 3", "quit");
                game.Run("wait 3", "call BuildingPlacement.InstantiateBuilding FireHabitat", "click BuildCanvas/ConfirmButton",
                    "call BuildingPlacement.InstantiateBuilding SpellFactory", "click BuildCanvas/ConfirmButton", "wait 130",
                    "call DragonsPlacement.InstaniateDragon FireDragon", "tap Slot1", "click DragonCanvas/DoneButton",
                    "tap SpellFactory(Clone)", "click Spells/FireSpell", "wait 61", "quit");
                var output = game.Run("call CampaignManager.EnterCampaign", "wait 1",
                    "click BattleCanvas/Dragons/Content/SpawnButton(Clone)", "tap BattleTerrain/E5/Slot",
                    "click BattleCanvas/Dragons/Content/SpawnButton(Clone)", "tap BattleTerrain/E5/Slot", "wait 40",
                    "show EndCanvas", "click EndCanvas/ExitButton", "wait 1", "call CampaignManager.OpenCanvas",
                    "show CampaignCanvas/LevelAndReward", "show HUDCanvas/BattlePoints", "quit").Replace("\r", "");

                Assert.Contains("Title: \"Level failed\"", output);
                Assert.Contains("TrophiesEarned: \"+0\"", output);
                Assert.Contains("Player_0 (inactive)", output);
                Assert.Contains("LevelAndReward: \"Level: 1\nReward: 1\"", output);
                Assert.Contains("BattlePoints: \"0\"", output);
                Assert.Contains("[Analytics] spellUsed {Name: =Fire Spell}", output);
                Assert.DoesNotContain("Exception", output);
            }
        }

        // Job 21, and the targeting and damage rules: each shooter takes the nearest target, which shows the range
        // and a bullet's damage; KillAllDragons and the exit clear the zone.
        [Fact]
        public void TrainingZoneTargetsShowRangeAndDamage()
        {
            using (var game = new GameHost())
            {
                game.Run(Town);
                game.Run("call PlayerPrefs.SetInt Level 3", "quit");   // the camp's level
                var output = game.Run("wait 3", "call BuildingPlacement.InstantiateBuilding TrainingCamp", "click BuildCanvas/ConfirmButton",
                    "wait 130", "tap TrainingCamp(Clone)", "click TrainingCampCanvas/TrainingZoneButton", "wait 1",
                    "click TrainingZoneCanvas/Dragons/Content/SpawnButton(Clone)",
                    "tap TrainingZone/Pad2/Slot", "wait 0.5", "tap TrainingZone/Pad2/Slot", "wait 0.5", "tap TrainingZone/Pad2/Slot",
                    "click TrainingZoneCanvas/Dragons/Content/SpawnButton(Clone)",
                    "tap TrainingZone/Pad1/Slot", "wait 0.5", "tap TrainingZone/Pad3/Slot", "wait 6", "show TrainingZone",
                    "click TrainingZoneCanvas/KillAllButton", "wait 4", "click TrainingZoneCanvas/ExitButton", "wait 1",
                    "show TrainingZoneCanvas", "show HUDCanvas/LevelText", "show WaterDragon", "quit").Replace("\r", "");

                Assert.Contains("RangeTarget\n    InfoCanvas\n      Resizer\n        Text: \"Range: 15\"", output);
                Assert.Contains("Text: \"Damage: 11\"", output);
                Assert.Contains("Text: \"D/Second: ", output);
                Assert.Contains("TrainingZoneCanvas (inactive)", output);
                Assert.Contains("LevelText: \"3\"", output);
                Assert.DoesNotContain("WaterDragon\n  HealthBar", output);   // the dropped dragons are gone
                Assert.DoesNotContain("Exception", output);
            }
        }

        // Job 22: refused without battle points; with them, each item is given and its points taken (the statue is
        // only placed, the permanent items are marked owned).
        [Fact]
        public void BattleShopSellsForBattlePointsAndRefusesWithout()
        {
            using (var server = new ServerStandIn())
            using (var game = Online(server))
            {
                var refused = game.Run("call TutorialManager.FinishedTutorial", "click HUDCanvas/BattleButton",
                    "click BattleMenuCanvas/BattleShopButton", "click BattleShopCanvas/ItemList/Content/CoinsButton",
                    "show BattleShopConfirmCanvas/Text", "click BattleShopConfirmCanvas/ConfirmButton", "show FloatingText", "quit");
                Assert.Contains("Coins for 10?", refused);
                Assert.Contains("FloatingText: \"Not enough battle points\"", refused);

                SetPrefs(game, "Int", "BattlePoints", 4999);
                var items = new System.Collections.Generic.List<string> { "wait 3", "click HUDCanvas/BattleButton", "click BattleMenuCanvas/BattleShopButton" };
                foreach (var item in new[] { "Coins", "Gems", "DragonsBook", "BattleStandard", "ChickenDragon", "FireHall" })
                    items.AddRange(new[] { "click BattleShopCanvas/ItemList/Content/" + item + "Button", "click BattleShopConfirmCanvas/ConfirmButton" });
                // The Fire Hall closes the shop; the statue takes 5000 points, refused at 4644 and placed at 5644.
                items.AddRange(new[] { "click HUDCanvas/BattleButton", "click BattleMenuCanvas/BattleShopButton",
                    "click BattleShopCanvas/ItemList/Content/BattleStatueButton", "click BattleShopConfirmCanvas/ConfirmButton",
                    "show FloatingText", "call PlayerPrefs.SetInt BattlePoints 5644",
                    "click BattleShopCanvas/ItemList/Content/BattleStatueButton", "click BattleShopConfirmCanvas/ConfirmButton",
                    "click BuildCanvas/ConfirmButton" });
                items.AddRange(new[] { "wait 3", "show HUDCanvas", "quit" });
                var output = game.Run(items.ToArray());
                var prefs = File.ReadAllText(Path.Combine(game.DataDir, "AdvancedPrefs.json"));

                Assert.Contains("Coins: \"31310\"", output);   // 28310 + 3000
                Assert.Contains("Gems: \"137\"", output);
                Assert.Contains("\"BattlePoints\":644", prefs);  // 4999 - 10 - 25 - 15 - 5 - 100 - 200, then 5644 - 5000
                Assert.Contains("FloatingText: \"Not enough battle points\"", output);
                Assert.Contains("\"DragonsBook\":1", prefs);
                Assert.Contains("\"BattleStandard\":1", prefs);
                Assert.Contains("\"SpecialOfferChicken\":1", prefs);
                Assert.Contains("\"FireHall\":1", prefs);
                Assert.Contains("\"BattleStatue\":1", prefs);
                Assert.DoesNotContain("Exception", output);
            }
        }

        // Job 23: a won battle's chest pays the rank's reward (the rank from the trophies); the day's state resets
        // only after a day.
        [Fact]
        public void DailyRewardsPayByRankOnceADay()
        {
            using (var server = new ServerStandIn())
            using (var game = Online(server))
            {
                game.Run("call TutorialManager.FinishedTutorial", "call RewardsManager.OpenRewards", "quit");
                SetPrefs(game, "Int", "BattleWon", 2);
                SetPrefs(game, "String", "Trophies", "1200");
                var output = game.Run("wait 3", "click HUDCanvas/BattleButton", "click BattleMenuCanvas/RewardsButton",
                    "click RewardsCanvas/Reward0", "click RewardsCanvas/Reward1", "show RewardsCanvas/Reward2", "show RewardsCanvas/RefreshingText",
                    "click RewardsCanvas/CloseButton", "click HUDCanvas/BattleButton", "click BattleMenuCanvas/RanksButton",
                    "show RanksCanvas", "wait 3", "show HUDCanvas/BattlePoints", "quit").Replace("\r", "");
                string path = Path.Combine(game.DataDir, "AdvancedPrefs.json");

                Assert.Contains("Reward2 (not interactable)\n  Icon (inactive)", output);   // the third chest is not won yet
                Assert.Contains("RefreshingText: \"Rewards <size=20>refreshing in 23h 59m</size>\"", output);
                Assert.Contains("Name: \"Gold\"\n      Reward: \"20 per match\"\n      Trophies: \"1000 - 2000\"", output);
                Assert.Contains("BattlePoints: \"40\"", output);
                Assert.Contains("\"RewardCollected1\":1", File.ReadAllText(path));

                game.Run("call RewardsManager.OpenRewards", "quit");
                Assert.Contains("\"BattleWon\":2", File.ReadAllText(path));
                SetPrefs(game, "String", "LastRewards", DateTime.UtcNow.AddDays(-2).ToString());
                game.Run("call RewardsManager.OpenRewards", "quit");
                var prefs = File.ReadAllText(path);
                Assert.Contains("\"BattleWon\":0", prefs);
                Assert.Contains("\"RewardCollected1\":0", prefs);
            }
        }

        // Job 24: dragons dropped on either team duel; a black hole on the defender goes on after it is killed and destroyed;
        // the simulation fights every type against every type (the first duel and the last type included) and writes its
        // report; the exit restores the town.
        [Fact]
        public void PlayAreaSimulationWritesItsReport()
        {
            using (var server = new ServerStandIn())
            using (var game = Online(server))
            {
                var output = game.Run("call TutorialManager.FinishedTutorial", "wait 3", "click HUDCanvas/BattleButton",
                    "click BattleMenuCanvas/PlayAreaButton", "click PlayAreaCanvas/SwitchTeamButton", "show PlayAreaCanvas/DefendersText",
                    "click PlayAreaCanvas/DragonsList/SpawnButton(Clone)", "tap PlayArea/Left", "click PlayAreaCanvas/SwitchTeamButton",
                    "tap PlayArea/Right", "wait 5", "click PlayAreaCanvas/DragonsList/BlackHoleSpellButton", "tap PlayArea/Left",
                    "wait 2.5", "click PlayAreaCanvas/KillAllButton", "wait 4",
                    "click PlayAreaCanvas/StartSimulationButton", "wait 500", "show SimulationCanvas",
                    "click PlayAreaCanvas/ExitButton", "wait 1", "show HUDCanvas/LevelText", "quit").Replace("\r", "");
                var report = File.ReadAllText(Path.Combine(game.DataDir, "Simulation.txt"));

                Assert.Contains("DefendersText: \"Defenders\"", output);
                Assert.Contains("[Analytics] dragonUsed {Name: =Fire Dragon}", output);
                Assert.Contains("  FireDragon (inactive)\n    FireDragon\n    WaterDragon\n", output);
                Assert.Contains("FireDragon vs WaterDragon: ", report);
                Assert.Contains("WaterDragon vs FireDragon: ", report);
                Assert.Contains("FireDragon vs SantaDragon: ", report);
                Assert.Contains("SantaDragon vs WaterDragon: ", report);
                Assert.Contains("LevelText: \"1\"", output);
                Assert.DoesNotContain("Exception", output);
            }
        }

        // A fireball that lands on a defender is spent: another collider touched before it goes takes nothing, throws nothing.
        [Fact]
        public void AFireballHitsOnce()
        {
            using (var server = new ServerStandIn())
            using (var game = Online(server))
            {
                var output = game.Run("call TutorialManager.FinishedTutorial", "wait 3", "click HUDCanvas/BattleButton",
                    "click BattleMenuCanvas/PlayAreaButton", "click PlayAreaCanvas/SwitchTeamButton",
                    "click PlayAreaCanvas/DragonsList/SpawnButton(Clone)", "tap PlayArea/Left",
                    "click PlayAreaCanvas/DragonsList/FireSpellButton", "tap PlayArea/Left", "wait 5", "quit");

                Assert.Contains("[Analytics] spellUsed {Name: =Fire Spell}", output);
                Assert.DoesNotContain("Exception", output);
            }
        }

        // Healing: an attacking Fire Dragon bitten by a defender is healed by an attacking Healer Dragon's bullets back to
        // full health once the defender is dead (its health bar, shown while it is below full, goes; nothing else heals).
        [Fact]
        public void AHealerHealsADamagedAlly()
        {
            using (var server = new ServerStandIn())
            using (var game = Online(server))
            {
                var output = game.Run("call TutorialManager.FinishedTutorial", "wait 3", "click HUDCanvas/BattleButton",
                    "click BattleMenuCanvas/PlayAreaButton", "click PlayAreaCanvas/DragonsList/SpawnButton(Clone)", "tap PlayArea",
                    "click PlayAreaCanvas/DragonsList/HealerDragonButton", "tap PlayArea/Right", "click PlayAreaCanvas/SwitchTeamButton",
                    "click PlayAreaCanvas/DragonsList/SpawnButton(Clone)", "tap PlayArea/Left", "wait 3", "show FireDragon",
                    "wait 10", "show FireDragon", "quit").Replace("\r", "");

                Assert.Contains("[Analytics] dragonUsed {Name: =Healer Dragon}", output);
                Assert.Contains("> show FireDragon\nFireDragon\n  HealthBar\n    Bar\n> wait 10\n", output);
                Assert.Contains("> show FireDragon\nFireDragon\n  HealthBar\n    Bar (inactive)\n", output);
                Assert.DoesNotContain("Exception", output);
            }
        }

        // Job 20: a quick match (after a campaign battle), an invitation match and one from the inbox, one after the
        // other against the loopback's mirror of the base. "Percentage" sent by the test comes back as the opponent's.
        [Fact]
        public void MatchesAgainstTheMirrorBaseEndInVictoryDefeatAndDraw()
        {
            using (var server = new ServerStandIn())
            using (var game = Online(server))
            {
                game.Run(Town);
                var output = game.Run(Join("wait 3", "call CampaignManager.EnterCampaign", "click BattleCanvas/SurrenderButton",
                    "wait 3", "click EndCanvas/ExitButton", "wait 1",
                    "click HUDCanvas/BattleButton", "click BattleMenuCanvas/CompetitiveButton", "wait 0.5", "show BattleTerrain",
                    "call MultiplayerManager.SendReliableStringToAll Percentage:0", Attack, "wait 20",
                    "click BattleCanvas/SurrenderButton", "wait 3", "show EndCanvas", "click EndCanvas/ExitButton", "wait 3",
                    "click HUDCanvas/BattleButton", "click BattleMenuCanvas/InvitationButton", "wait 0.5",
                    "call MultiplayerManager.SendReliableStringToAll Percentage:60", "click BattleCanvas/SurrenderButton", "wait 3",
                    "show EndCanvas", "click EndCanvas/ExitButton", "wait 3",
                    "click HUDCanvas/BattleButton", "click BattleMenuCanvas/InboxButton", "wait 0.5", "show BattleCanvas/Timer",
                    "click BattleCanvas/SurrenderButton", "wait 3", "show EndCanvas/Title", "click EndCanvas/ExitButton", "wait 3",
                    "show BattleHall", "quit")).Replace("\r", "");
                var prefs = File.ReadAllText(Path.Combine(game.DataDir, "AdvancedPrefs.json"));

                Assert.Contains("[PlayGames] room 1: quick game, variant 0, opponent Mirror", output);
                Assert.Contains("  FireHabitat(Clone)\n  WaterHabitat(Clone)\n  FireDragon(Clone)\n", output);  // the mirror base
                Assert.DoesNotContain("Error while reading a multiplayer message", output);
                Assert.Contains("Title: \"Victory\"\n  Image\n  Player_0: \"Player\"", output);
                Assert.Contains("PlayerPercentage_1: \"0%\"\n  TrophiesEarned: \"+", output);
                Assert.Contains("\"BattleWon\":1", prefs);
                Assert.Contains("Title: \"Defeat\"", output);
                Assert.Contains("PlayerPercentage_1: \"60%\"\n  TrophiesEarned: \"+0\"", output);  // invitation: no trophies
                Assert.Contains("YOUR_ACHIEVEMENT_ID_FRIEND_MATCH", output);
                Assert.Contains("Timer: \"29s\"", output);
                Assert.Contains("Title: \"Draw\"", output);
                Assert.Contains("BattleHall\n", output);
            }
        }

        // Match rules: the opponent's name (cut to ten letters) and percentage (clamped to 100) come from its messages, its
        // numbers read with a dot on a device whose culture writes a comma; a lost quick match costs half its percentage;
        // leaving a connected match costs 50 on the next start.
        [Fact]
        public void ALostOrLeftMatchCostsTrophies()
        {
            using (var game = new GameHost())
            {
                game.Run(Town);
                game.Settings["LC_ALL"] = "de_DE.UTF-8";
                var output = game.Run("wait 3", "call MultiplayerManager.CreateCompetitiveRoom", "wait 0.5",
                    "call MultiplayerManager.SendReliableStringToAll Name:AVeryLongOpponentName",
                    "call MultiplayerManager.SendReliableStringToAll Boost:HealerDragon:12.5:0:0.5",
                    "call MultiplayerManager.SendReliableStringToAll \"Dragon:Healer Dragon:0:5:0\"",
                    "call MultiplayerManager.SendReliableStringToAll Percentage:150", "wait 0.5", "click BattleCanvas/SurrenderButton",
                    "wait 3", "show EndCanvas", "click EndCanvas/ExitButton", "wait 3", "show HUDCanvas/Trophies",
                    "call MultiplayerManager.CreateCompetitiveRoom", "wait 1", "quit").Replace("\r", "");
                var next = game.Run("wait 3", "show LostLastMatchCanvas", "show HUDCanvas/Trophies", "quit");

                Assert.Contains("{\"name\":\"HealerDragon\",\"damage\":0,\"health\":12.5,\"attackSpeed\":0.5}", output);
                Assert.Contains("Player_1: \"AVeryLongO...\"\n  PlayerPercentage_1: \"100%\"\n  TrophiesEarned: \"-50\"", output);
                Assert.Contains("Trophies: \"250\"", output);
                Assert.Contains("Text: \"-50\"", next);
                Assert.Contains("Trophies: \"200\"", next);
            }
        }
        // A mirror base with a rebuilt clans' castle: its copy takes the ruin's place for the match; the hall counts as one of
        // the three buildings and falls; the exit shows the ruin and the hall again, which the campaign then looks up.
        [Fact]
        public void AMatchWithARebuiltCastleAndAFallenHallLeavesTheIslandForTheCampaign()
        {
            using (var game = new GameHost())
            {
                game.Run(Town);
                var output = game.Run("wait 3", "tap CastleSlot/DragonsUnionCastle_Ruin", "click RebuildCastleCanvas/RebuildButton",
                    "call MultiplayerManager.CreateCompetitiveRoom", "wait 0.5", "show ClonedCastle", "show DragonsUnionCastle_Ruin_Battle",
                    "click BattleCanvas/Dragons/Content/SpawnButton(Clone)", "tap BattleTerrain/C1/Slot", "tap BattleTerrain/D1/Slot",
                    "tap BattleTerrain/E1/Slot", "click BattleCanvas/Dragons/Content/SpawnButton(Clone)", "tap BattleTerrain/C2/Slot",
                    "tap BattleTerrain/D2/Slot", "wait 12", "show BattleCanvas/Destruction",
                    "click BattleCanvas/SurrenderButton", "wait 3", "click EndCanvas/ExitButton", "wait 1", "show BattleHall",
                    "show DragonsUnionCastle_Ruin_Battle", "call CampaignManager.EnterCampaign", "wait 1", "show CampaignContainer", "quit");

                Assert.Contains("ClonedCastle\n", output.Replace("\r", ""));
                Assert.Contains("DragonsUnionCastle_Ruin_Battle (inactive)", output);
                Assert.Contains("DragonsUnionCastle_Ruin_Battle\n", output.Replace("\r", ""));
                Assert.Contains("Destruction: \"33%\"", output);
                Assert.Contains("BattleHall\n", output.Replace("\r", ""));
                Assert.Contains("GoblinVillage(Clone)", output);
                Assert.DoesNotContain("error:", output);
            }
        }
    }
}
