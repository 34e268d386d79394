/*
 * Runs end-to-end online scenarios. Each test starts a ServerStandIn process on loopback and
 * creates one or more Player hosts pointed at its URL. It feeds them command scripts (click, tap,
 * type, show, call, wait) and asserts on the text each run prints and on the server's request log.
 * Players share state only through the server, so a test orders its Run calls so that one player's
 * posts land before another player reads them. server.Post injects requests the way a third
 * player's game would, and Player.AssertClean rejects exceptions raised by the online classes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 25-29: clans, invites, news, Christmas gifts and promo, against the server stand-in on loopback.</summary>
    public class OnlineTests
    {
        /// <summary>
        /// Command script that places a fire habitat, finishes it with the speed-up button and puts
        /// a fire dragon in it; tests add it wherever a player needs a dragon to fight with or
        /// donate.
        /// </summary>
        static readonly string[] BuildFireHabitatWithADragon =
        {
            "call BuildingPlacement.InstantiateBuilding FireHabitat", "click BuildCanvas/ConfirmButton", "wait 1",
            "tap FireHabitat(Clone)", "click RemainingTimeCanvas/SpeedUpButton", "wait 1",
            "call DragonsPlacement.InstaniateDragon FireDragon", "tap FireHabitat(Clone)", "click DragonCanvas/DoneButton", "wait 1",
        };

        // The clan menu is the rebuilt castle's canvas (10000 coins).
        static readonly string[] RebuildCastle =
        {
            "wait 3", "tap DragonsUnionCastle_Ruin", "click RebuildCastleCanvas/RebuildButton", "wait 1", "tap DragonsUnionCastle", "wait 1",
        };

        /// <summary>
        /// Script that rebuilds the castle, fills the create form with the given name and password,
        /// creates the clan, prints the floating text and the coin count, then opens the chat.
        /// </summary>
        static string[] CreateClan(string name, string password = "")
        {
            return RebuildCastle.Concat(new[]
            {
                "click CreateTab", "type CreateSection/NameField " + name, "type CreateSection/BioField We fly",
                "type CreateSection/PasswordField " + password, "click CreateSection/FlagSelector/Crown",
                "click CreateSection/ColorSelector/Red", "click CreateSection/CreateButton", "show FloatingText", "show HUDCanvas/Coins",
                "click ChatButton", "wait 1",
            }).ToArray();
        }

        /// <summary>
        /// Script that rebuilds the castle, searches for the given text, opens the first result and
        /// presses its join button, then prints the floating text that reports the outcome.
        /// </summary>
        static string[] Join(string search)
        {
            return RebuildCastle.Concat(new[] { "click SearchTab", "show SearchSection/Unions", "type SearchField " + search, "click SearchSection/SearchButton", "click UnionButton(Clone)", "click UnionCanvas/Button", "wait 1", "show FloatingText" }).ToArray();
        }

        [Fact]
        public void ClanIsCreatedFoundJoinedListedAndChattedIn()
        {
            using (var server = new ServerStandIn())
            using (var ann = new Player(server, "Ann"))
            using (var bob = new Player(server, "Bob"))
            {
                // Ann creates the clan and posts a chat message in the same run, so Bob's later
                // run has something to read.
                string created = ann.Run(CreateClan("Red Wings").Concat(new[] { "type MessageField Hello all", "click SendButton", "wait 1" }).ToArray());
                Assert.Contains("FloatingText: \"Dragons Union created\"", created);
                Assert.Contains("Coins: \"8310\"", created);

                // Bob searches with lowercase "red", so finding "Red Wings" relies on the search
                // matching without regard to case; the "wait 4" after the refresh comes before the
                // chat is printed.
                string joined = bob.Run(Join("red").Concat(new[] { "click TopTab", "wait 1",
                    "show TopUnions", "click ChatButton", "click RefreshButton", "wait 4", "show ChatSlider/Panel/UnionChat", "show DragonsUnionCastle" }).ToArray());
                // \s+ spans the line break and indentation between a printed object's name and its
                // field lines.
                Assert.Matches("UnionButton\\(Clone\\)\\s+Name: \"Red Wings\"", joined);   // the random list
                Assert.Contains("FloatingText: \"You joined in Red Wings\"", joined);
                Assert.Matches("TopUnion\\(Clone\\)\\s+Name: \"Red Wings\"\\s+Trophies: \"600\"", joined);
                Assert.Matches("UnionChat\\s+UnionName: \"Red Wings\"", joined);
                Assert.Matches("Name: \"Ann\"\\s+Text: \"Hello all\"", joined);
                // The pattern requires Flag to be the castle's first child line, indented two
                // spaces, directly under the castle's own line.
                Assert.Matches("DragonsUnionCastle\\r?\\n  Flag\\r?\\n", joined);   // the clan's flag is up

                // Bob leaves and joins another clan with one message: its chat replaces the old one's.
                server.Post("clan-server.example/CreateClan.php", "id", "BLUE000001", "device", "Android", "clan",
                    "{\"name\":\"Blue Fangs\",\"id\":\"BLUE000001\",\"owner\":\"Cid\",\"password\":\"\",\"members\":[{\"level\":1,\"trophies\":10,\"name\":\"Cid\"}]}");
                // Together with the post above, this creates a one-member clan straight on the
                // server as player Cid, then posts its only message.
                server.Post("clan-server.example/SendMessage.php", "id", "BLUE000001", "sender", "Cid", "message", "Hi there", "type", "Normal");
                // In one run Bob taps the castle, leaves through the union canvas button, searches
                // "Blue" and joins; the final Messages dump must hold only the new clan's chat.
                string moved = bob.Run("wait 4", "tap DragonsUnionCastle", "wait 1", "click UnionCanvas/Button", "click SearchTab", "type SearchField Blue",
                    "click SearchSection/SearchButton", "click UnionButton(Clone)", "click UnionCanvas/Button", "wait 3", "show Messages");
                Assert.Matches("Name: \"Cid\"\\s+Text: \"Hi there\"", moved);
                Assert.DoesNotContain("Hello all", moved);
                // The three outputs are joined so a single check covers every run.
                Player.AssertClean(created + joined + moved);
            }
        }

        // The clan battle (job 25 with job 20): the call to battle is posted to the clan's chat and opens a quick game with
        // its number, against a base whose castle is rebuilt; once the room is connected the call is taken down.
        [Fact]
        public void ClanBattleCallOpensAQuickMatchAndIsTakenDown()
        {
            using (var server = new ServerStandIn())
            using (var ann = new Player(server, "Ann"))
            {
                // Ann first needs a dragon in a habitat for the battle base; she then creates the
                // clan, posts a request and calls the clan battle.
                string output = ann.Run(BuildFireHabitatWithADragon.Concat(CreateClan("Red Wings"))
                    .Concat(new[] { "type RequestField Need a fire dragon", "click RequestButton", "click ClanBattleButton", "wait 1", "show BattleCanvas/Timer", "show Messages" }).ToArray());

                // The battle number is known only from the server's log line for the Battle-type
                // message; Groups[1] is empty when no line matches, which the next assert catches.
                string number = Regex.Match(server.Log, "sender=Ann message=(\\d+) type=Battle").Groups[1].Value;
                Assert.NotEqual("", number);
                // The quick game's variant must equal the posted number, which ties the opened
                // room to the call in the chat.
                Assert.Contains("[PlayGames] room 1: quick game, variant " + number + ", opponent Mirror", output);
                Assert.Matches("Timer: \"\\d+s\"", output);
                // Taking the call down is checked through the removal request in the server log.
                Assert.Contains("RemoveBattle.php name=Ann", server.Log);
                Assert.Contains("Text: \"Need a fire dragon\"", output);   // the request stays in the chat
                Assert.DoesNotContain("Exception", output);   // the copy of the battle island's castle raises the clan's flag
            }
        }

        [Fact]
        public void OwnerUpdatesTrophiesEditsKicksAndLeaves()
        {
            using (var server = new ServerStandIn())
            using (var ann = new Player(server, "Ann"))
            using (var bob = new Player(server, "Bob"))
            {
                ann.Run(CreateClan("Iron Claws"));
                bob.Run(Join("Iron"));
                // SetTrophies edits Ann's saved prefs between runs, so her next start loads 450
                // trophies.
                ann.SetTrophies("450");
                // The script pushes Ann's trophies to the server, edits the bio and flag, then
                // kicks the only other member through the kick prompt.
                string owner = ann.Run("wait 3",
                    "call DragonsUnionManager.UpdateUserTrophies", "wait 1", "tap DragonsUnionCastle", "wait 1", "show UnionCanvas",
                    "click UnionCanvas/EditButton", "type EditCanvas/BioField Sharp", "click EditCanvas/FlagSelector/Star", "click EditCanvas/ConfirmButton", "wait 1",
                    "show UnionCanvas/Bio", "click MemberButton(Clone)", "wait 1", "show KickCanvas", "click KickCanvas/Animator/ConfirmButton", "wait 1",
                    "show FloatingText", "show UnionCanvas/Count");
                Assert.Contains("Trophies: \"Trophies: 750\"", owner);
                Assert.Contains("Bio: \"Sharp\"", owner);
                // The kick prompt's text ends with the member's name followed by a question mark.
                Assert.Contains("Bob?\"", owner);
                Assert.Contains("FloatingText: \"Member removed\"", owner);
                // 1 of 20 means Bob was removed and only Ann remains.
                Assert.Contains("Count: \"Members: 1/20\"", owner);

                // Bob's next run must show the kicked notice and the chat's no-clan panel.
                string kicked = bob.Run("wait 3", "show GotKickCanvas", "click ChatButton", "wait 1", "show NoUnionChat");
                Player.AssertActive(kicked, "GotKickCanvas");
                Player.AssertActive(kicked, "NoUnionChat");

                // Ann, now the last member, leaves; the later search for "Iron" must list no clan
                // at all.
                string left = ann.Run("wait 3", "tap DragonsUnionCastle", "wait 1", "click UnionCanvas/Button", "show FloatingText",
                    "click SearchTab", "type SearchField Iron", "click SearchSection/SearchButton", "show SearchSection/Unions");
                Assert.Contains("FloatingText: \"You left your Dragons Union\"", left);
                Assert.DoesNotContain("UnionButton(Clone)", left);
                Player.AssertClean(owner + kicked + left);
            }
        }

        [Fact]
        public void RequestedDragonIsDonatedByAnotherPlayerAndReceived()
        {
            using (var server = new ServerStandIn())
            using (var ann = new Player(server, "Ann"))
            using (var bob = new Player(server, "Bob"))
            {
                // Ann posts a dragon request; Bob then joins and builds a habitat with a fire
                // dragon so he has one to give.
                ann.Run(CreateClan("Gold Scales").Concat(new[] { "type RequestField Need a fire dragon", "click RequestButton", "wait 1" }).ToArray());
                bob.Run(Join("Gold").Concat(BuildFireHabitatWithADragon).ToArray());
                // Bob opens Ann's request, picks his dragon and donates it; afterwards his habitat
                // is dumped to check that the dragon is gone.
                string donor = bob.Run("wait 4", "click ChatButton", "wait 1", "show Messages", "click RequestMessageButton(Clone)/Button", "wait 1", "show DonateDragonCanvas",
                    "click DonateDragonButton(Clone)", "click DonateButton", "wait 1", "show FireHabitat(Clone)");
                Assert.Matches("Name: \"Ann\"\\s+Text: \"Need a fire dragon\"", donor);
                Assert.Contains("Text: \"x1\"", donor);
                Assert.DoesNotContain("FireDragon(Clone)", donor);   // the dragon has left

                // Ann's next run must show the supply box at her castle and no longer list the
                // fulfilled request.
                string receiver = ann.Run("wait 4", "show DragonsUnionCastle", "show Messages");
                Player.AssertActive(receiver, "SupplyBox");   // the castle shows the donated dragon's box
                Assert.DoesNotContain("Need a fire dragon", receiver);
                Player.AssertClean(donor + receiver);
            }
        }

        [Fact]
        public void FullClanWrongPasswordAndEmptyMessageAreRefused()
        {
            using (var server = new ServerStandIn())
            using (var ann = new Player(server, "Ann"))
            using (var bob = new Player(server, "Bob"))
            {
                // Twenty member objects, P1 to P20, match the 20 cap in the "Members: n/20" text,
                // so the clan posted next is already full.
                var members = string.Join(",", Enumerable.Range(1, 20).Select(i => "{\"level\":1,\"trophies\":10,\"name\":\"P" + i + "\"}"));
                server.Post("clan-server.example/CreateClan.php", "id", "FULL000001", "device", "Android",
                    "clan", "{\"name\":\"Full House\",\"id\":\"FULL000001\",\"icon\":\"Star\",\"color\":\"Blue\",\"owner\":\"P1\",\"password\":\"\",\"members\":[" + members + "]}");
                // Ann's clan needs the password "drake"; she then sends an empty field and a
                // single quoted space, and the log check below expects neither to reach
                // SendMessage.php.
                ann.Run(CreateClan("Secret Den", "drake").Concat(new[] { "click SendButton", "type MessageField \" \"", "click SendButton", "wait 4", "show Messages" }).ToArray());

                // In one run Bob tries the full clan, then searches the password clan and confirms
                // a wrong password.
                string output = bob.Run(Join("Full House").Concat(new[] { "type SearchField Secret", "click SearchSection/SearchButton", "click UnionButton(Clone)",
                    "click UnionCanvas/Button", "wait 1", "type PasswordCanvas/PasswordField wrong", "click PasswordCanvas/Animator/ConfirmButton", "show FloatingText",
                    "wait 2", "show HUDCanvas/Coins" }).ToArray());
                Assert.Contains("FloatingText: \"The Dragons Union is full\"", output);
                Assert.Contains("FloatingText: \"Wrong password\"", output);
                Assert.DoesNotContain("SendMessage.php", server.Log);
                Assert.Contains("id=FULL000001", server.Log);
                Assert.DoesNotContain("EditClan.php", server.Log);   // nobody was added

                // The password prompt closed and opened again: one confirm adds the player once.
                output = bob.Run("wait 3", "tap DragonsUnionCastle", "wait 1", "click SearchTab", "type SearchField Secret", "click SearchSection/SearchButton", "wait 1", "click UnionButton(Clone)",
                    "wait 1", "click UnionCanvas/Button", "wait 1", "click PasswordCanvas/Animator/CloseButton", "wait 1", "click UnionCanvas/Button",
                    "wait 1", "type PasswordCanvas/PasswordField drake", "click PasswordCanvas/Animator/ConfirmButton", "wait 2", "click MyClanTab",
                    "wait 1", "show UnionCanvas/Count");
                // Closing the prompt and reopening it before the single correct confirm must leave
                // exactly two members, Ann and Bob.
                Assert.Contains("Count: \"Members: 2/20\"", output);
            }
        }

        /// <summary>
        /// Ann's six-digit code is typed by Bob after one malformed code; once it validates, Ann's
        /// next run shows the photonic spawn, which asks for a habitat before the photonic dragon
        /// appears in it.
        /// </summary>
        [Fact]
        public void InvitedFriendCompletesTheCodeAndThePhotonicDragonArrives()
        {
            using (var server = new ServerStandIn())
            using (var ann = new Player(server, "Ann"))
            using (var bob = new Player(server, "Bob"))
            {
                string invite = ann.Run("wait 3", "click InviteButton", "wait 1", "show InviteCanvas");
                // With no match, Groups[1] is empty, so the length check below fails instead of
                // typing a blank code.
                string code = Regex.Match(invite, "Code: \"(\\d{6})\"").Groups[1].Value;
                Assert.Equal(6, code.Length);

                // "000000x" must be refused with "Code not found" before the real code is typed;
                // the invited button is then expected to print inactive.
                string friend = bob.Run("wait 3", "click InviteButton", "wait 1", "click InvitedButton", "wait 1", "type CodeField 000000x",
                    "click InvitedCanvas/Animator/ConfirmButton", "show FloatingText", "wait 2", "type CodeField " + code,
                    "click InvitedCanvas/Animator/ConfirmButton", "show FloatingText", "wait 1", "show InviteCanvas");
                Assert.Contains("FloatingText: \"Code not found\"", friend);
                Assert.Contains("FloatingText: \"Code validated\"", friend);
                Assert.Contains("InvitedButton (inactive)", friend);

                // Ann sees the spawn, builds a dragon habitat, taps the spawn and is asked to pick
                // a habitat, then taps it; afterwards the habitat holds the new dragon and the
                // spawn is inactive.
                string reward = ann.Run(new[] { "wait 3", "show PhotonicSpawn", "show InviteButton" }.Concat(BuildFireHabitatWithADragon)
                    .Concat(new[] { "tap PhotonicSpawn", "show FloatingText", "tap FireHabitat(Clone)", "wait 1", "show FireHabitat(Clone)", "show PhotonicSpawn" }).ToArray());
                Player.AssertActive(reward, "PhotonicSpawn");
                Assert.Contains("InviteButton (inactive)", reward);
                Assert.Contains("FloatingText: \"Select an habitat\"", reward);
                Assert.Contains("PhotonicDragon(Clone)", reward);
                Assert.Contains("PhotonicSpawn (inactive)", reward);
                Player.AssertClean(invite + friend + reward);
            }
        }

        [Fact]
        public void NewsAreListedWithTheNewMarkUntilSeen()
        {
            using (var server = new ServerStandIn())
            using (var ann = new Player(server, "Ann"))
            {
                // news.txt goes into the server's data folder before the player starts; its one
                // line holds three '&'-separated fields: the image address, the title and the
                // date.
                File.WriteAllText(Path.Combine(server.DataDir, "news.txt"), "http://game-backend.example/images/winter.png&Winter update&2026-12-01\n");
                string first = ann.Run("wait 3", "show NewsButton", "click NewsButton", "wait 1", "show NewsCanvas", "click FollowButton");
                // On the first run the new-news mark is active; the second run must print it
                // inactive once the news has been opened.
                Player.AssertActive(first, "NewNewsIcon");
                Assert.Matches("Text: \"Winter update\"\\s+Date: \"2026-12-01\"", first);
                Assert.Contains("OpenURL: https://news.example/", first);

                string second = ann.Run("wait 3", "show NewsButton");
                Assert.Contains("NewNewsIcon (inactive)", second);
                Player.AssertClean(first + second);
            }
        }

        [Fact]
        public void OfflineTheNoConnectionPathsShow()
        {
            // A null server leaves the player with no server URL, so every online feature takes
            // its no-connection path.
            using (var ann = new Player(null, "Ann"))
            {
                string output = ann.Run("wait 3", "click NewsButton", "show NoConnectionCanvas", "click NoConnectionCanvas/CloseButton",
                    "click HUDCanvas/BattleButton", "wait 1", "show NoConnectionCanvas", "show BattleMenuCanvas",
                    "click ChatButton", "wait 1", "show ChatSlider/Panel/NoConnection", "wait 3", "show HUDCanvas/Gems");
                // An active object prints as a bare name line, so counting exact lines counts how
                // many times the canvas was shown active.
                Assert.Equal(2, output.Split('\n').Count(line => line.Trim() == "NoConnectionCanvas"));   // news, then battle
                Assert.Contains("BattleMenuCanvas (inactive)", output);
                Player.AssertActive(output, "NoConnection");
                Assert.Contains("Gems: \"117\"", output);

                // A match's end, for a player in no clan.
                string match = ann.Run(BuildFireHabitatWithADragon.Concat(new[] { "call MultiplayerManager.CreateCompetitiveRoom", "wait 0.5",
                    "click BattleCanvas/SurrenderButton", "wait 3", "click EndCanvas/ExitButton", "wait 1" }).ToArray());
                Player.AssertClean(output + match);
            }
        }

        [Fact]
        public void ChristmasGiftsArePaidSentAndTheSantaEggComesAfterTheFifth()
        {
            // christmas: true sets GAME_CHRISTMAS to "1" for both players.
            using (var server = new ServerStandIn())
            using (var ann = new Player(server, "Ann", christmas: true))
            using (var bob = new Player(server, "Bob", christmas: true))
            {
                // Ann starts once before Bob sends gifts; her later runs then receive them.
                ann.Run("wait 1");
                // Bob pays one gift with the button, then calls SendGift four more times; after
                // the fifth gift the Santa egg shows, and DisableEgg hides it again.
                string sender = bob.Run("wait 3", "tap ChristmasTree", "click ChristmasTreeCanvas/SendCoinsButton", "show FloatingText", "show ChristmasTree",
                    "call ChristmasManager.SendGift 1", "call ChristmasManager.SendGift 1", "call ChristmasManager.SendGift 1", "call ChristmasManager.SendGift 1",
                    "wait 1", "show HUDCanvas", "show ChristmasTree/SantaEgg", "tap ChristmasTree", "show HatchEggCanvas", "call ChristmasManager.DisableEgg", "show ChristmasTree/SantaEgg");
                Assert.Contains("FloatingText: \"Gift delivered\"", sender);
                // Gift1 prints active, directly followed by Gift2 printed inactive.
                Assert.Matches("Gift1\\s+Gift2 \\(inactive\\)", sender);
                Assert.Contains("Coins: \"23310\"", sender);
                Assert.Contains("Gems: \"77\"", sender);
                Player.AssertActive(sender, "SantaEgg");
                Player.AssertActive(sender, "HatchEggCanvas");
                Assert.Contains("SantaEgg (inactive)", sender);

                // Ann's next run must show the coin gift added and its gift canvas active.
                string receiver = ann.Run("wait 3", "show HUDCanvas/Coins", "show RandomGiftCanvas");
                Assert.Contains("Coins: \"33310\"", receiver);
                Player.AssertActive(receiver, "Coins");

                string next = ann.Run("wait 3", "show HUDCanvas");   // the coins were removed: the next gift is gems
                Assert.Contains("Coins: \"33310\"", next);
                Assert.Contains("Gems: \"127\"", next);
                Player.AssertClean(sender + receiver + next);
            }
        }

        [Fact]
        public void PromoGemsArePaidOnce()
        {
            using (var server = new ServerStandIn())
            using (var ann = new Player(server, "Ann"))
            {
                // promo.txt lists a name and a gem amount on each line; only the line naming this
                // player should pay out.
                File.WriteAllText(Path.Combine(server.DataDir, "promo.txt"), "Ann 50\nZed 70\n");
                // 167 is 50 above the 117 gems the other tests show without a promo; the second
                // run must still print 167, so the gems were paid once.
                Assert.Contains("Gems: \"167\"", ann.Run("wait 6", "show HUDCanvas/Gems"));
                Assert.Contains("Gems: \"167\"", ann.Run("wait 6", "show HUDCanvas/Gems"));
            }
        }
    }

    /// <summary>One player: the host with its own data folder and name, pointed at the server stand-in (null = offline).</summary>
    sealed class Player : IDisposable
    {
        /// <summary>
        /// Each Player owns one GameHost, which is disposed with it.
        /// </summary>
        readonly GameHost host = new GameHost();
        /// <summary>
        /// Set by the first Run so the tutorial-finishing call is prepended only once.
        /// </summary>
        bool started;

        public Player(ServerStandIn server, string name, bool christmas = false)
        {
            host.Settings["GAME_PLAYER_NAME"] = name;
            // A null URL runs the player offline.
            host.Settings["GAME_SERVER_URL"] = server == null ? null : server.Url;
            host.Settings["GAME_CHRISTMAS"] = christmas ? "1" : "0";
        }

        /// <summary>Starts the game, types the commands, returns what it printed. The first start ends the tutorial first.</summary>
        public string Run(params string[] commands)
        {
            // Only the first run gets the tutorial-finishing call prepended; later runs send just
            // the given commands.
            if (!started) commands = new[] { "call TutorialManager.FinishedTutorial" }.Concat(commands).ToArray();
            started = true;
            return host.Run(commands);
        }

        public void SetTrophies(string trophies)
        {
            // AdvancedPrefs.json must already exist, so call this after a Run. Only quoted-number
            // "Trophies" pairs are replaced, for example "Trophies":"120" becomes
            // "Trophies":"450"; with no match the file is written back unchanged.
            string prefs = Path.Combine(host.DataDir, "AdvancedPrefs.json");
            File.WriteAllText(prefs, Regex.Replace(File.ReadAllText(prefs), "\"Trophies\"\\s*:\\s*\"\\d+\"", "\"Trophies\":\"" + trophies + "\""));
        }

        /// <summary>`show` printed the object active (a line of its name alone).</summary>
        public static void AssertActive(string output, string name)
        {
            // Trim drops the indentation and any trailing \r; an inactive object's line ends in "
            // (inactive)", so it never equals the bare name.
            Assert.Contains(output.Split('\n'), line => line.Trim() == name);
        }

        /// <summary>No exception from the online area's classes.</summary>
        public static void AssertClean(string output)
        {
            var online = new[] { "DragonsUnion", "InvitesManager", "NewsManager", "ChristmasManager", "SetMoney", "FlagsManager" };
            // A line fails the check only if it starts with "Exception" and names one of these six
            // classes; exceptions from other classes pass.
            Assert.DoesNotContain(output.Split('\n'), line => line.StartsWith("Exception") && online.Any(line.Contains));
        }

        public void Dispose()
        {
            host.Dispose();
        }
    }

    /// <summary>The server stand-in (stubs/GameServer) as its own process on a free loopback port, with its own data folder.</summary>
    sealed class ServerStandIn : IDisposable
    {
        /// <summary>
        /// A fresh Guid gives each server instance its own temporary data folder.
        /// </summary>
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N"));
        public readonly string Url;
        readonly Process process;
        readonly List<string> log = new List<string>();

        public ServerStandIn()
        {
            Directory.CreateDirectory(DataDir);
            // Runs the built server DLL with --stdin; redirecting its streams requires
            // UseShellExecute to be false.
            var start = new ProcessStartInfo("dotnet", "\"" + Dll() + "\" --stdin")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
            };
            // Port 0 lets the operating system pick a free port, which the server then prints in
            // its listening line.
            start.Environment["GAME_SERVER_PORT"] = "0";
            start.Environment["GAME_SERVER_DATA_DIR"] = DataDir;
            // Set by the output handler once the listening line arrives; the constructor blocks on
            // it.
            var listening = new ManualResetEventSlim();
            process = Process.Start(start);
            // One handler serves both streams; the lock is needed because the lines arrive on
            // other threads while tests read Log. Null Data marks the end of a stream.
            DataReceivedEventHandler received = (sender, e) =>
            {
                if (e.Data == null) return;
                lock (log) log.Add(e.Data);
                if (e.Data.StartsWith("GameServer listening")) listening.Set();
            };
            process.OutputDataReceived += received;
            process.ErrorDataReceived += received;
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Wait returns after 60 seconds even if the event was never set, so a failed start is
            // caught by the URL check below.
            listening.Wait(TimeSpan.FromSeconds(60));
            // Takes the first loopback address with its port from the lines logged so far.
            Url = Regex.Match(Log, "http://127\\.0\\.0\\.1:\\d+").Value;
            Assert.True(Url != "", "the server stand-in did not start");
        }

        /// <summary>What the server printed: one line per request.</summary>
        public string Log { get { lock (log) return string.Join("\n", log); } }

        /// <summary>Posts a form as another player's game would.</summary>
        public void Post(string page, params string[] fields)
        {
            var form = new List<KeyValuePair<string, string>>();
            // Fields alternate name and value, so ("id","BLUE000001") becomes id=BLUE000001; an
            // odd count throws on the last name.
            for (int i = 0; i < fields.Length; i += 2) form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            // .Result blocks until the reply arrives, and EnsureSuccessStatusCode throws on a
            // non-success status, so a refused post fails the test right here.
            using (var client = new HttpClient())
                client.PostAsync(Url + "/" + page, new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
        }

        /// <summary>stubs/GameServer's build output for this configuration (the test project builds it).</summary>
        static string Dll()
        {
            // Walks up from the test's output folder to the folder holding Game.slnx, then builds
            // the server's path using the same configuration.
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // For a base directory like .../bin/Debug/net10.0/, the parent's name gives "Debug".
            string configuration = dir.Parent.Name;   // .../bin/<configuration>/net10.0/
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Game.slnx"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, "stubs", "GameServer", "bin", configuration, "net10.0", "GameServer.dll");
        }

        public void Dispose()
        {
            // Kills the process only if it is still running, waits at most 10 seconds for it to
            // exit, then deletes its data folder recursively.
            if (!process.HasExited) process.Kill();
            process.WaitForExit(10000);
            process.Dispose();
            if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
        }
    }
}
