/*
 * Checks the shop, the ads, building notifications and the tutorial through GameHost runs whose
 * printed lines are asserted. One test instead builds an InAppPurchaseManager directly from
 * GameObjects and calls its purchase methods, using TestStore.PayNext to let the next purchase
 * succeed. That test points GAME_DATA_DIR at a temporary folder and restores the old value
 * afterwards. The tutorial test checks that its expected lines appear in order rather than merely
 * somewhere in the output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        // Job 30: prices shown; every purchase refused as unpaid; restore unsupported; the ads pay their rewards.
        [Fact]
        public void ShopShowsPricesRefusesUnpaidPurchasesAndPaysAdRewards()
        {
            using (var game = new GameHost())
            {
                // The first run only finishes the tutorial, so the second run starts in normal
                // play.
                game.Run("call TutorialManager.FinishedTutorial");
                // The host has no TestStore.PayNext, so both the bag and the safe purchases are
                // refused; the restore and the two video rewards follow in the same run.
                var output = game.Run("wait 3", "click ShopButton", "click ResourcesTab", "show ResourcesCanvas/GemsBag", "click ResourcesCanvas/GemsBag",
                    "call TestStore.PayNext", "click ResourcesCanvas/GemsSafe",
                    "call InAppPurchaseManager.RestorePurchases", "show Gems",
                    "click ResourcesCanvas/WatchVideoCoins", "click ResourcesCanvas/WatchVideoGems", "show Coins", "show Gems", "quit");
                Assert.Contains("OnInitialized: PASS", output);
                Assert.Contains("Price: \"0.99\"", output);
                Assert.Contains("OnPurchaseFailed: FAIL. Product: 'gemsbag', PurchaseFailureReason: PaymentDeclined", output);
                Assert.Contains("error: no method TestStore.PayNext", output);   // the host cannot make the store pay
                Assert.Contains("OnPurchaseFailed: FAIL. Product: 'gemssafe'", output);
                Assert.DoesNotContain("ProcessPurchase", output);
                Assert.Contains("RestorePurchases FAIL. Not supported on this platform", output);
                Assert.Contains("Gems: \"117\"", output);
                Assert.Contains("Coins: \"28510\"", output);
                // Watching the gems video raises the gems from 117 to 147, a reward of 30.
                Assert.Contains("Gems: \"147\"", output);
            }
        }

        // Job 30, the paid path: only the test's own call makes the stand-in store pay; ProcessPurchase grants.
        [Fact]
        public void PaidPurchasesGrantWhatTheProductGives()
        {
            // The temporary data folder is set through GAME_DATA_DIR; the previous value is kept
            // so the finally block can restore it.
            string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            string before = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", data);
            try
            {
                var iap = new GameObject("InAppPurchaseManager").AddComponent<InAppPurchaseManager>();
                // Reflection gives each public Text field of the manager a new Text on its own
                // GameObject before purchasing is initialized.
                foreach (var field in typeof(InAppPurchaseManager).GetFields())
                    if (field.FieldType == typeof(Text)) field.SetValue(iap, new GameObject(field.Name).AddComponent<Text>());
                // starterPackText is placed under this object, so the test can check that buying
                // the starter pack deactivates it.
                var starterPack = new GameObject("StarterPack");
                iap.starterPackText.transform.SetParent(starterPack.transform);
                iap.completedCanvas = new GameObject("Completed");
                iap.completedCanvas.SetActive(false);
                iap.levelsManager = new GameObject("Levels").AddComponent<LevelsManager>();
                // Level 1 lists the chicken as a special unlock; the chicken offer is expected to
                // set its unlocked flag.
                var chicken = new Unlock { name = "Chicken Dragon", specialUnlock = true };
                iap.levelsManager.allLevels = new List<Level> { new Level { level = 1, whatToUnlock = new List<Unlock> { chicken } } };
                iap.InitializePurchasing();
                // The displayed price is set by InitializePurchasing.
                Assert.Equal("0.99", iap.gemsStackText.text);

                int gems = Money.MoneyManager.GetCustomMoney("Gems");
                // Without PayNext the purchase is refused and the gem count stays the same.
                iap.BuyGemsStack();                      // unpaid
                Assert.Equal(gems, Money.MoneyManager.GetCustomMoney("Gems"));
                TestStore.PayNext();
                iap.BuyGemsStack();
                // A paid gems stack adds 200 gems.
                Assert.Equal(gems + 200, Money.MoneyManager.GetCustomMoney("Gems"));
                Assert.True(iap.completedCanvas.activeSelf);

                TestStore.PayNext();
                iap.BuyChickenOffer();
                // Going from gems + 200 to gems + 1000 means the chicken offer adds 800 gems.
                Assert.Equal(gems + 1000, Money.MoneyManager.GetCustomMoney("Gems"));
                Assert.True(chicken.unlocked);
                Assert.Equal(1, PlayerPrefs.GetInt("SpecialOfferChicken"));

                int coins = Money.MoneyManager.money;
                TestStore.PayNext();
                iap.BuyStarterPack();
                // The starter pack adds 20000 coins and hides its panel.
                Assert.Equal(coins + 20000, Money.MoneyManager.money);
                Assert.False(starterPack.activeSelf);
                iap.BuyGemsStack();                      // PayNext counts once
                Assert.Equal(gems + 1200, Money.MoneyManager.GetCustomMoney("Gems"));
            }
            finally
            {
                // Runs even when an assert fails, so the variable and the temporary folder never
                // leak into later tests.
                Environment.SetEnvironmentVariable("GAME_DATA_DIR", before);
                if (Directory.Exists(data)) Directory.Delete(data, true);
            }
        }

        // Job 22's chicken item reaches UnlockChickenSpecialOffer: the special unlocks and the offer flag are set.
        [Fact]
        public void BattleShopChickenUnlocksTheChickenOffer()
        {
            using (var game = new GameHost())
            {
                // With 500 battle points the chicken is bought from the battle shop; the two reads
                // print "= 1" for the offer flag and "= true" for the habitat entry.
                var output = game.Run("call PlayerPrefs.SetInt BattlePoints 500", "call BattleShopManager.OpenConfirm \"Chicken Dragon\"",
                    "click BattleShopConfirmCanvas/ConfirmButton", "call PlayerPrefs.GetInt SpecialOfferChicken",
                    "call PlayerPrefs.GetString \"Chicken Habitat\"", "quit");
                Assert.Contains("= 1", output);
                Assert.Contains("= true", output);
            }
        }

        // Job 31: a building started after the tutorial schedules its notification; speeding it up cancels it.
        [Fact]
        public void BuildingSchedulesANotificationAndSpeedUpCancelsIt()
        {
            using (var game = new GameHost())
            {
                // Setting FirstTime in a run of its own marks the tutorial as done, so the next
                // run's build counts as post-tutorial.
                game.Run("call PlayerPrefs.SetInt FirstTime 1", "quit");
                // The Farm's notification is scheduled as id 1; speeding up the build on Slot1
                // cancels that same id.
                var output = game.Run("call BuildingPlacement.InstantiateBuilding Farm", "click BuildCanvas/ConfirmButton",
                    "tap Slot1", "click RemainingTimeCanvas/SpeedUpButton", "quit");
                Assert.Contains("[Notifications] channel cuddlydragons \"Cuddly Dragons\" (High)", output);
                Assert.Contains("[Notifications] scheduled 1 on cuddlydragons: \"Dragon Builder\" \"A Farm has been built", output);
                Assert.Contains("[Notifications] cancelled 1", output);
            }
        }

        // The settings' notifications switch ("Notifi" 0) stops scheduling; the tutorial's own builds schedule nothing.
        [Fact]
        public void NoNotificationsWhenSwitchedOffOrDuringTheTutorial()
        {
            using (var game = new GameHost())
            {
                // This Farm is built before FirstTime is set, so it is a tutorial build and must
                // schedule nothing.
                var output = game.Run("call BuildingPlacement.InstantiateBuilding Farm", "click BuildCanvas/ConfirmButton",
                    "call PlayerPrefs.SetInt FirstTime 1", "quit");
                // The settings button turns Notifi to 0 before the Park is built, so this build
                // must schedule nothing either.
                output += game.Run("wait 3", "click SettingsButton", "click SettingsCanvas/NotificationsButton",
                    "call BuildingPlacement.InstantiateBuilding Park", "click BuildCanvas/ConfirmButton", "call PlayerPrefs.GetInt Notifi",
                    "show Slot2", "quit");
                Assert.Contains("= 0", output);
                Assert.Contains("FARM_ACHIEVEMENT_ID done", output);
                Assert.Contains("Park(Clone)", output);
                Assert.DoesNotContain("error", output);
                Assert.DoesNotContain("[Notifications] scheduled", output);
            }
        }

        // Job 32: a first launch runs the tutorial from text 0 to its end through its buttons and taps.
        const string Tutorial =
            "show Dialog/Box/Text|show HUDCanvas/SettingsButton|click Back|" +
            "click ShopButton|click BuildingsTab|click BuyFarm|click BuildCanvas/ConfirmButton|tap Slot1|click RemainingTimeCanvas/SpeedUpButton|show Dialog/Box/Text|" +
            "click ShopButton|click HabitatsTab|click BuyFireHabitat|click BuildCanvas/ConfirmButton|tap Slot2|click RemainingTimeCanvas/SpeedUpButton|" +
            "click ShopButton|click DragonsTab|click FireDragon|tap Slot2|tap Slot2|tap Slot2|click DragonCanvas/DoneButton|show Dialog/Box/Text|" +
            "tap Hall|click HallCanvas/UpgradeButton|show Dialog/Box/Text|" +
            "click ShopButton|click HabitatsTab|click BuyWaterHabitat|click BuildCanvas/ConfirmButton|tap Slot3|click RemainingTimeCanvas/SpeedUpButton|" +
            "click ShopButton|click DragonsTab|click WaterDragon|tap Slot3|tap Slot3|tap Slot3|click DragonCanvas/DoneButton|show Dialog/Box/Text|" +
            "wait 1|click ShopButton|click BuildingsTab|click BuyBreedingCave|click BuildCanvas/ConfirmButton|tap Slot4|click RemainingTimeCanvas/SpeedUpButton|" +
            "tap Slot4|drag BreedingSlot(Clone)/Dragon ParentSlot1|drag BreedingSlot(Clone)/Dragon ParentSlot2|click BreedButton|" +
            "tap Slot4|click BreedingCanvas/SpeedUpButton|show Dialog/Box/Text|" +
            "click ShopButton|click BuildingsTab|click BuyPark|click BuildCanvas/ConfirmButton|tap Slot5|click RemainingTimeCanvas/SpeedUpButton|" +
            "tap Slot4|click HatchButton|show Dialog/Box/Text|" +
            "click DragopediaButton|click FireType|click DragopediaDragon|click DragonInformation(Clone)/CloseButton|show Dialog/Box/Text|" +
            "click Back|show Dialog/Box/Text|click Back|call PlayerPrefs.GetInt FirstTime|show HUDCanvas/SettingsButton|show HUDCanvas/ShopButton|quit";

        [Fact]
        public void TutorialRunsFromStartToEndAndNotAgain()
        {
            using (var game = new GameHost())
            {
                // The tutorial script is one '|'-separated string split into commands.
                var output = game.Run(Tutorial.Split('|'));
                // Each expected string is searched from the end of the previous match, so, for
                // example, "Tutorial 2" must appear after "Tutorial 0"; on failure the message
                // prints the unmatched remainder.
                int at = 0;
                foreach (var expected in new[] { "Text: \"Tutorial 0\"", "SettingsButton (inactive)", "Tutorial 2\"", "Tutorial 4\"",
                    "Tutorial 5\"", "Tutorial 6\"", "Tutorial 7\"", "Tutorial 8\"", "Tutorial 9\"", "Tutorial 10\"", "= 1", "SettingsButton\n", "ShopButton\n" })
                {
                    int found = output.IndexOf(expected, at, StringComparison.Ordinal);
                    Assert.True(found >= 0, "missing " + expected + " after " + output.Substring(at));
                    at = found + expected.Length;
                }
                Assert.DoesNotContain("error", output);
                Assert.DoesNotContain("Exception", output);

                // A second run on the same host must not restart the tutorial, and the dragon
                // hatched during it must be in the park.
                output = game.Run("show TutorialCanvas", "show Canvas/Dialog", "show Slot5", "show LevelText", "quit");
                Assert.Contains("TutorialCanvas (inactive)", output);
                Assert.Contains("Dialog (inactive)", output);
                Assert.Contains("FireDragon(Clone)", output);   // the hatched dragon in the park
                Assert.Contains("LevelText: \"2\"", output);
            }
        }

        // The tutorial's gates: the hall stays shut before its step; only the tutorial's slot takes the building.
        [Fact]
        public void TutorialKeepsTheHallShutAndTakesOnlyItsSlot()
        {
            using (var game = new GameHost())
            {
                // During the tutorial the hall canvas stays shut, the farm is refused on Slot6 and
                // accepted on Slot1.
                var output = game.Run("tap Hall", "show HallCanvas", "click Back", "click ShopButton", "click BuildingsTab", "click BuyFarm",
                    "tap Slot6", "click BuildCanvas/ConfirmButton", "show BuildCanvas", "show Slot6",
                    "tap Slot1", "click BuildCanvas/ConfirmButton", "show BuildCanvas", "show Slot1", "quit");
                Assert.Contains("HallCanvas (inactive)", output);
                Assert.Contains("BuildCanvas\n", output);                        // refused on Slot6: the build panel stays open
                // Slot6's line is followed directly by the prompt, so no building was placed under
                // it.
                Assert.Contains("Slot6\n>", output);
                Assert.Contains("BuildCanvas (inactive)", output);
                Assert.Contains("Slot1\n  Farm(Clone)", output);
            }
        }
    }
}
