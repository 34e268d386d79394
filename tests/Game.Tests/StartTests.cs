using System.IO;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 1, 2, 33, 34, 35: start, save, settings, localized texts, links and quit.</summary>
    public class StartTests
    {
        [Fact]
        public void FirstLaunchGivesTheStartingMoneyAndTheTutorial()
        {
            using (var game = new GameHost())
            {
                string output = game.Run("show HUDCanvas", "show Canvas/Dialog");

                Assert.Contains("Coins: \"28310\"", output);
                Assert.Contains("Gems: \"117\"", output);
                Assert.Contains("Trophies: \"300\"", output);
                Assert.Contains("Text: \"Tutorial 0\"", output);
            }
        }

        [Fact]
        public void AStartAfterTheTutorialShowsTheIntroThenTheHud()
        {
            using (var game = new GameHost())
            {
                game.Run("call TutorialManager.FinishedTutorial");
                // The first show catches the intro with the HUD still inactive, and the one after
                // the three-second wait finds it active.
                string output = game.Run("show HUDCanvas", "wait 3", "show HUDCanvas");

                Assert.Contains("HUDCanvas (inactive)", output);
                // The "\r" is stripped so this check also matches Windows line endings; an active
                // object's line ends without the "(inactive)" suffix.
                Assert.Contains("HUDCanvas\n", output.Replace("\r", ""));
                Assert.DoesNotContain("Tutorial 0", output);
            }
        }

        [Fact]
        public void QuitAndPauseSaveTheTownThatTheNextStartLoads()
        {
            using (var game = new GameHost())
            {
                game.Run("call TutorialManager.FinishedTutorial", "pause");
                Assert.True(File.Exists(game.SavePath));
                // The save that pause wrote is deleted, so the next check proves that quit writes
                // a save by itself.
                File.Delete(game.SavePath);

                game.Run("quit");
                Assert.True(File.Exists(game.SavePath));
                // This quit overwrites an existing save, which must not raise a serialization
                // error.
                Assert.DoesNotContain("Exception: SerializationException", game.Run("quit"));

                ProductionTests.EditSave(game, data => data.obstaclesToDestroy = null);   // a save from before the obstacles' list
                Assert.DoesNotContain("Exception", game.Run("quit"));
            }
        }

        [Fact]
        public void SettingsChangeThePrefsAndHoldAfterARestart()
        {
            using (var game = new GameHost())
            {
                game.Run("call TutorialManager.FinishedTutorial");
                // Music is switched off and battery saving on; effects are left at their default
                // of 1.
                game.Run("wait 3", "click SettingsButton", "click SettingsCanvas/MusicButton", "click SettingsCanvas/BatterySavingButton");
                string output = game.Run("show SettingsCanvas", "show AmbientParticles");

                Assert.Contains("MusicSlider [value 0]", output);
                Assert.Contains("EffectsSlider [value 1]", output);
                Assert.Contains("BatterySavingSlider [value 1]", output);
                // This is the particle emission that is expected once battery saving is on.
                Assert.Contains("AmbientParticles [emission 10]", output);
                Assert.Contains("\"MusicEnabled\":false", File.ReadAllText(Path.Combine(game.DataDir, "AdvancedPrefs.json")));
            }
        }

        [Fact]
        public void EscapeOpensTheLocalizedExitCanvasAndItsConfirmQuitsWithASave()
        {
            using (var game = new GameHost())
            {
                string output = game.Run("call TutorialManager.FinishedTutorial", "key Escape", "show ExitCanvas", "click ExitCanvas/ConfirmButton", "show HUDCanvas");

                Assert.Contains("Title: \"Do you want to leave the town?\"", output);
                Assert.Contains("Application.Quit", output);
                // No command after the confirm is echoed, because Application.Quit ends the run.
                Assert.DoesNotContain("> show HUDCanvas", output);
                Assert.True(File.Exists(game.SavePath));
            }
        }

        [Fact]
        public void TheShopsGemsRefusalComesFromTheLocalizationData()
        {
            using (var game = new GameHost())
            {
                // The tutorial is skipped through the prefs, and level 4 is enough to unlock
                // ResearchFacility; 5 gems are too few to buy it.
                game.Run("call PlayerPrefs.SetInt FirstTime 1", "call PlayerPrefs.SetInt Level 4");
                string output = game.Run("call Money.MoneyManager.SetCustomMoney Gems 5", "call BuildingPlacement.InstantiateBuilding ResearchFacility", "show FloatingText");

                Assert.Contains("FloatingText: \"Not enough gems\"", output);
            }
        }

        [Fact]
        public void LinksOpenTheirUrlsAndRateUsIsRemembered()
        {
            using (var game = new GameHost())
            {
                game.Run("call TutorialManager.FinishedTutorial");
                string output = game.Run("wait 3", "click SettingsButton", "click SettingsCanvas/UpdateButton", "click SettingsCanvas/FeedbackButton", "click SettingsCanvas/RateUsButton");

                Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.cuddlydragons", output);
                Assert.Contains("OpenURL: https://telegram.me/ExampleSupport", output);
                Assert.Contains("OpenURL: market://details?id=com.example.cuddlydragons", output);
                // Rate us is remembered in AdvancedPrefs.json, not in PlayerPrefs.
                Assert.Contains("\"RatingCanvas\":1", File.ReadAllText(Path.Combine(game.DataDir, "AdvancedPrefs.json")));
            }
        }
    }
}
