using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static SureShot.TestGame;

namespace SureShot
{
    /// <summary>One test for each job the game offers, through the game as it runs.</summary>
    public class JobTests
    {
        [Fact]
        public void Start_ShowsTheSplashLinesThenFadesToTheTitle()
        {
            using (var game = new TestGame())
            {
                // The constructor has already run one frame, so the splash is the current screen
                // before any Step.
                var splash = game.Screen<SplashScreen>();
                Assert.NotNull(splash);
                object second = Field<object>(splash, "secondLine");
                Assert.True(Field<bool>(Field<object>(splash, "firstLine"), "show"));
                // 60 frames is one second of game time, and the second line is still hidden then.
                game.Step(60);
                Assert.False(Field<bool>(second, "show"));
                // 200 frames in all, about 3.3 s: by then the second line shows but the splash has
                // not yet handed over.
                game.Step(140);
                Assert.True(Field<bool>(second, "show"));
                Assert.Same(splash, game.currentScreen);
                game.StepUntil(() => game.Screen<TitleScreen>() != null);
            }
        }

        [Fact]
        public void Title_StartSignsInAndOpensTheMenu_BOrSigningOutReturns()
        {
            using (var game = new TestGame())
            {
                TitleScreen title = game.ToTitle();
                Assert.True(Field<bool>(Field<object>(title, "background"), "blur"));
                Assert.True(Global.ambiant.Volume > 0);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.Null(Gamer.SignedInGamers[PlayerIndex.One]);

                // Start is held for two frames; ShowSignIn gives the profile the tag "Player "
                // plus the pad, so pad one becomes "Player One".
                game.PressStartToSignIn();
                Assert.Equal("Player One", Gamer.SignedInGamers[PlayerIndex.One].Gamertag);
                Assert.True(Field<bool>(title, "showMenu"));
                game.Press(Buttons.B);
                Assert.False(Field<bool>(title, "showMenu"));

                // A reopens the menu here because pad one is still signed in from the Start press
                // above.
                game.Press(Buttons.A);
                Assert.True(Field<bool>(title, "showMenu"));
                Gamer.SignedInGamers[PlayerIndex.One] = null;
                game.Step();
                Assert.False(Field<bool>(title, "showMenu"));

                MediaPlayer.Stop();
                // 422 frames, just over seven seconds of game time, after which the title is
                // expected to have started the music again.
                game.Step(7 * 60 + 2);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);

                // Signed out while the round loads: the round goes back to the title.
                game.PressStartToSignIn();
                game.Choose("Single Player");
                // The sign-out comes after Choose has pressed A, so the round is already loading
                // when the profile disappears.
                Gamer.SignedInGamers[PlayerIndex.One] = null;
                game.StepUntil(() => game.Screen<GameScreen>() != null);
                // At the pace of the game: the round clicks each frame until the title is up.
                for (int i = 0; i < 1800 && game.Screen<TitleScreen>() == null; i++)
                {
                    game.Step();
                    // Sleeping 16 ms per frame keeps wall-clock time close to game time; 1800
                    // frames caps the wait at about 29 s.
                    System.Threading.Thread.Sleep(16);
                }
                Assert.NotNull(game.Screen<TitleScreen>());
            }
        }

        [Fact]
        public void Menu_MovesWithRepeatWhileHeld_MultiPlayerGreyInTrial()
        {
            using (var game = new TestGame())
            {
                TitleScreen title = game.ToMenu();
                // A single press and release moves the selection by exactly one entry.
                game.Press(Buttons.DPadDown);
                Assert.Equal(1, Field<int>(title, "menuSelection"));
                GamePad.SetState(PlayerIndex.One, Pad(Buttons.DPadDown));
                // Holding Down for 14 frames, then releasing for one, takes the selection from 1
                // to 3, so the held button repeats once within those 15 frames.
                game.Step(14);
                GamePad.SetState(PlayerIndex.One, Pad());
                game.Step();
                Assert.Equal(3, Field<int>(title, "menuSelection"));
                game.Press(Buttons.DPadUp);
                game.Press(Buttons.DPadUp);
                game.Press(Buttons.DPadUp);
                // Four presses from 3 end at 0, not at the last entry, so Up is expected to stop
                // at the top rather than wrap.
                game.Press(Buttons.DPadUp);
                Assert.Equal(0, Field<int>(title, "menuSelection"));

                // "MultiPlayer" is the second line, drawn at y 428: grey in trial, none of it black.
                game.Render();
                bool grey = false, black = false;
                // Reads the back buffer one pixel at a time over 160 columns and 20 rows, 3200
                // reads, looking for any grey and no black.
                for (int x = 560; x < 720; x++)
                    for (int y = 430; y < 450; y++)
                    {
                        grey |= game.PixelIs(x, y, Color.LightSlateGray);
                        black |= game.PixelIs(x, y, Color.Black);
                    }
                Assert.True(grey);
                Assert.False(black);
            }
        }

        [Fact]
        public void SinglePlayerRound_ShootsHolesScoresCombosPausesAndQuits()
        {
            using (var game = new TestGame())
            {
                game.ToMenu();
                GameScreen round = game.ToRound();
                Player player = Field<Player>(round, "player");

                // RaiseMole picks from the target array by index; the first hit scores 10 points.
                game.RaiseMole(0);
                game.Press(Buttons.DPadUp);
                Assert.Equal(10, player.getScore());
                game.RaiseMole(4);
                // The second hit, one frame after the first press is released, adds 20 and brings
                // the combo to 2.
                game.Press(Buttons.Y);
                Assert.Equal(30, player.getScore());
                game.Render();
                Assert.Equal(2, player.getCurrentScores().maxCombo);
                Assert.Equal(2, player.getCurrentScores().molesKilled);
                var spatter = Field<SpatterManager>(round, "spatterManager");
                // Spatter appears a few frames after the hits, so the test waits up to 5 s; each
                // drop is expected to have already played its sound.
                game.StepUntil(() => Field<List<Spatter>>(spatter, "spatterToDraw").Count > 0, 5);
                Assert.All(Field<List<Spatter>>(spatter, "spatterToDraw"), drop => Assert.True(Field<bool>(drop, "playedSound")));

                game.Press(Buttons.Start);
                Assert.True(Field<bool>(round, "paused"));
                // Back while paused is expected to leave the round for the title.
                game.Press(Buttons.Back);
                game.StepUntil(() => game.Screen<TitleScreen>() != null);
            }
        }

        [Fact]
        public void SinglePlayerResults_RankSaveAndOfferAgainTitleAndShare()
        {
            using (var game = new TestGame())
            {
                game.ToMenu();
                // A two-second round, set after the menu opens and before Single Player is chosen,
                // so the round ends soon after one hit.
                Global.RoundTime = TimeSpan.FromSeconds(2);
                GameScreen round = game.ToRound();
                game.RaiseMole(1);
                game.Press(Buttons.DPadDown);
                ResultsScreen results = Field<ResultsScreen>(round, "resultsScreen");
                game.StepUntil(() => results.isComplete());
                game.Step(3);
                game.Render();

                Assert.Equal(11, Field<int>(results, "highScorePos"));
                Assert.Contains(Global.highScores.highScores, h => h.name == "Player One" && h.score == 10);
                string saved = File.ReadAllText(Path.Combine(game.SaveFolder, "WAM_Save", "WAM_HighScores"));
                Assert.Contains("Player One", saved);
                Assert.True(File.Exists(Path.Combine(game.SaveFolder, "WAM_Save", "WAM_Player_Stats_Player One")));

                Assert.Contains("Live Profile Required", Printed(() => game.Press(Buttons.Y)));
                game.Press(Buttons.A);
                Assert.Equal(Screen.ScreenState.Complete, round.CurrentScreenState);
                // A chooses to play again: the round completes and the next screen is another
                // single-player round.
                Assert.Equal(SureShot.NextScreen.SinglePlayer, game.nextScreen);
            }
        }

        [Fact]
        public void HighScores_ShowTenRowsAndScrollWithArrows()
        {
            using (var game = new TestGame())
            {
                game.ToMenu();
                for (int i = 1; i <= 5; i++)
                    Global.highScores.addScore("Extra", i, i);
                game.Choose("High Scores");
                game.StepUntil(() => Call<bool>(game.DisplayInfo, "showingHighScores"));
                var page = Field<RenderTarget2D>(game.DisplayInfo, "finalHighScores");
                Func<int, bool> arrowAt = y =>
                {
                    var pixel = new Color[1];
                    // Reads straight from the page's render target rather than the back buffer, so
                    // no Render call is needed.
                    page.GetData(0, new Rectangle(905, y, 1, 1), pixel, 0, 1);
                    return pixel[0] == Color.White;
                };
                Assert.False(arrowAt(150));
                // At the top of the list only the lower arrow, at y 465, is drawn.
                Assert.True(arrowAt(465));

                for (int i = 0; i < 7; i++)
                    game.Press(Buttons.DPadDown);
                // Seven presses down are expected to stop at top row 5, where the upper arrow
                // shows and the lower one is gone.
                Assert.Equal(5, Field<int>(game.DisplayInfo, "topRowIndex"));
                Assert.True(arrowAt(150));
                Assert.False(arrowAt(465));
                game.Press(Buttons.DPadUp);
                Assert.Equal(4, Field<int>(game.DisplayInfo, "topRowIndex"));
            }
        }

        [Fact]
        public void HowToPlay_OpensThePageAndBClosesIt()
        {
            using (var game = new TestGame())
            {
                game.ToMenu();
                game.Choose("How to Play");
                game.StepUntil(() => game.Showing("howToPlay"));
                game.Press(Buttons.B);
                game.StepUntil(() => !Call<bool>(game.DisplayInfo, "isShowing"));
            }
        }

        [Fact]
        public void MoreGames_PausesMusicPlaysAndReplaysTheVideo_BResumes()
        {
            using (var game = new TestGame())
            {
                game.ToMenu();
                game.Choose("More Games");
                // Choosing the page is expected to pause the music at once, in the same frame as
                // the A press.
                Assert.Equal(MediaState.Paused, MediaPlayer.State);
                var player = Field<VideoPlayer>(game.DisplayInfo, "videoPlayer");
                game.StepUntil(() => player.State == MediaState.Playing);
                game.StepUntil(() => player.State == MediaState.Stopped);
                game.StepUntil(() => player.State == MediaState.Playing);
                game.Press(Buttons.B);
                Assert.Equal(MediaState.Stopped, player.State);
                // B stops the clip and resumes the music that was paused.
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
            }
        }

        [Fact]
        public void Credits_OpensThePage()
        {
            using (var game = new TestGame())
            {
                game.ToMenu();
                game.Choose("Credits");
                game.StepUntil(() => game.Showing("credits"));
            }
        }

        [Fact]
        public void Exit_EndsTheGame()
        {
            using (var game = new TestGame())
            {
                game.ToMenu();
                game.Choose("Exit");
                // Choose only presses A; one more frame is run so the game acts on Exit, and the
                // Exiting handler sets Exited.
                game.RunOneFrame();
                Assert.True(game.Exited);
            }
        }

        [Fact]
        public void UnlockFullGame_AsksForALiveProfileAndStaysInTrial()
        {
            using (var game = new TestGame())
            {
                game.ToMenu();
                Assert.Contains("Live Profile Required", Printed(() => game.Choose("Unlock Full Game")));
                game.Step(10);
                Assert.True(Guide.IsTrialMode);
                // After the failed purchase the menu keeps all eight entries and the game stays in
                // trial.
                Assert.Equal(8, Field<System.Collections.IList>(game.Screen<TitleScreen>(), "menu").Count);
            }
        }

        [Fact]
        public void MultiPlayer_InTrial_OpensTheUnlockPage()
        {
            using (var game = new TestGame())
            {
                game.ToMenu();
                game.Choose("MultiPlayer");
                game.StepUntil(() => game.Showing("unlock"));
                // A on the unlock page is expected to try a purchase that needs Live and print the
                // same message box.
                Assert.Contains("Live Profile Required", Printed(() => game.Press(Buttons.A)));
            }
        }

        [Fact]
        public void MultiPlayer_InFullMode_LobbyRoundResultsAndRematch()
        {
            using (var game = new TestGame(fullMode: true))
            {
                // The harness leaves pad two disconnected; an idle connected state is needed so
                // ShowSignIn can sign it in.
                GamePad.SetState(PlayerIndex.Two, Pad());
                game.ToMenu();
                Global.RoundTime = TimeSpan.FromSeconds(6);
                game.Choose("MultiPlayer");
                game.StepUntil(() => Call<bool>(game.DisplayInfo, "isShowing"));
                Assert.Equal(Field<object>(game.DisplayInfo, "multiplayerRendered"), Field<object>(game.DisplayInfo, "toDraw"));

                game.Press(Buttons.A);
                // Pad two's first A signs it in, since it has no profile yet.
                game.Press(Buttons.A, PlayerIndex.Two);
                Assert.NotNull(Gamer.SignedInGamers[PlayerIndex.Two]);
                game.Step(2);
                // After two frames, pad two's next A joins the lobby, bringing the count to two
                // players.
                game.Press(Buttons.A, PlayerIndex.Two);
                Assert.Equal(2, Call<int>(game.DisplayInfo, "noForMultiplayer"));
                game.Press(Buttons.Start);

                // Pad two lost and found again during Get Ready: the round still starts.
                game.StepUntil(() => game.Screen<GameScreen>() != null);
                // A default state reads as disconnected, so pad two is lost for exactly one frame.
                GamePad.SetState(PlayerIndex.Two, new GamePadState());
                game.Step();
                GamePad.SetState(PlayerIndex.Two, Pad());
                game.StepUntil(() => game.Screen<GameScreen>() != null && Field<GameScreen.GameState>(game.currentScreen, "gameState") == GameScreen.GameState.Running);
                GameScreen round = game.Screen<GameScreen>();
                Assert.Equal(GameScreen.GameType.Multi, Field<GameScreen.GameType>(round, "gameType"));
                // Ten frames between hits let each press register on its own.
                game.Step(10);
                game.RaiseMole(2);
                game.Press(Buttons.DPadLeft, PlayerIndex.Two);
                Assert.Equal(10, Global.players[1].getScore());
                // Pad two's player is expected to carry the colour green.
                Assert.Equal(Color.Green, Global.players[1].getColor());

                // Three hits from pad one, then pad two's hit breaks that chain; a rabbit costs 10.
                for (int i = 0; i < 3; i++)
                {
                    game.Step(10);
                    game.RaiseMole(0);
                    game.Press(Buttons.DPadUp);
                }
                Assert.Equal(3, Global.players[0].getCombo());
                game.Step(10);
                game.RaiseMole(1);
                game.Press(Buttons.DPadDown, PlayerIndex.Two);
                // Pad two's hit resets pad one's combo of 3 and scores 10 more, giving pad two 20.
                Assert.Equal(0, Global.players[0].getCombo());
                Assert.Equal(20, Global.players[1].getScore());
                var messages = Field<DisplayMessage>(round, "displayMessage");
                string broken = "Player Two has broken\nPlayer One's chain!";
                // The message may be on screen or still queued behind another, so either place
                // counts.
                Assert.True(Field<string>(messages, "currentString") == broken || Field<System.Collections.Generic.List<string>>(messages, "toDisplay").Contains(broken));
                TargetLoc rabbit = Field<TargetLoc[]>(round, "targets")[3];
                ShowAs(rabbit, TargetLoc.Target_Type.Rabbit, TimeSpan.FromSeconds(5));
                game.Step(10);
                game.Press(Buttons.DPadRight, PlayerIndex.Two);
                // Shooting the rabbit takes 10 off, from 20 to 10, and ends pad two's combo.
                Assert.Equal(10, Global.players[1].getScore());
                Assert.Equal(0, Global.players[1].getCombo());

                ResultsScreen results = Field<ResultsScreen>(round, "resultsScreen");
                game.StepUntil(() => results.isComplete());
                game.Press(Buttons.A);
                Assert.Equal(SureShot.NextScreen.MultiPlayer, game.nextScreen);
                // The rematch is expected to reset pad two's score from 10 to 0.
                Assert.Equal(0, Global.players[1].getScore());
            }
        }

        [Fact]
        public void DrumKit_InTrial_ShowsTheStatusAndTheUnlockPage()
        {
            using (var game = new TestGame(padOne: GamePadType.DrumKit))
            {
                TitleScreen title = game.ToTitle();
                Assert.True(Call<bool>(title, "detectDrumkit"));
                game.PressStartToSignIn();
                // In trial a drum kit does not get the menu after Start; the unlock page opens
                // instead.
                Assert.False(Field<bool>(title, "showMenu"));
                game.StepUntil(() => game.Showing("unlock"));
            }
        }

        [Fact]
        public void DrumKit_InFullMode_PadsShootNearHolesAndThePedalTheFarOnes()
        {
            using (var game = new TestGame(fullMode: true, padOne: GamePadType.DrumKit))
            {
                game.ToMenu();
                game.Choose("How to Play");
                game.StepUntil(() => game.Showing("howToPlayDrums"));
                game.Press(Buttons.B);
                // The test waits until the sign post has focus again before choosing Single
                // Player, so Choose reads a live menu.
                game.StepUntil(() => Call<bool>(Field<object>(game.currentScreen, "signPost"), "hasFocus"));

                GameScreen round = game.ToRound();
                Assert.Equal(GameScreen.GameType.Drum, Field<GameScreen.GameType>(round, "gameType"));
                Player player = Field<Player>(round, "player");
                game.RaiseMole(0);
                // On the drum kit, B alone hits hole 0, for 10 points.
                game.Press(Buttons.B);
                Assert.Equal(10, player.getScore());
                game.RaiseMole(4);
                // B together with LeftShoulder hits hole 4, adding 20 for a score of 30.
                game.Press(Buttons.B | Buttons.LeftShoulder);
                Assert.Equal(30, player.getScore());
            }
        }

        [Fact]
        public void SavedData_WrittenAfterARound_ReadBackAtStartInFullMode()
        {
            string folder = Path.Combine(Path.GetTempPath(), "sureshot-test-" + Guid.NewGuid().ToString("N"));
            // A folder passed in is not deleted when this game is disposed, so the second game can
            // read what the first one wrote.
            using (var game = new TestGame(saveFolder: folder))
            {
                game.ToMenu();
                Global.RoundTime = TimeSpan.FromSeconds(2);
                GameScreen round = game.ToRound();
                game.RaiseMole(1);
                game.Press(Buttons.DPadDown);
                game.StepUntil(() => Field<ResultsScreen>(round, "resultsScreen").isComplete());
                // The three extra frames come after results complete, before disposal, which the
                // test relies on to have the save written.
                game.Step(3);
            }
            using (var game = new TestGame(fullMode: true, saveFolder: folder))
            {
                game.ToMenu();
                Assert.Contains(Global.highScores.highScores, h => h.name == "Player One" && h.score == 10);
                GameScreen round = game.ToRound();
                // The second game, in full mode, reads the saved high score and the player's best
                // of 10 back from the same folder.
                Assert.Equal(10, Field<Player>(round, "player").getBest().score);
            }
            // Neither game owned the folder, so the test deletes it itself.
            Directory.Delete(folder, true);
        }
    }
}
