/*
 * Tests for the game's rules: the high-score table, the play-time stats, clock text, controller
 * input, saving and loading, scoring within a round, pausing when a pad is lost, the round clock,
 * single targets, the message queue, multiplayer ranking and screen fades. The statically imported
 * TestGame helpers reach into objects by member name (Field, SetField, Call), force targets up
 * (ShowAs), build pad states (Pad) and drive frames of length Frame. Several tests change static
 * state (GamePad type and state, Global.SaveDevice, Global.highScores, Global.RoundTime), so some
 * of them put it back before they end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EasyStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static SureShot.TestGame;

namespace SureShot
{
    /// <summary>The rules the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void HighScores_SortBestFirst_RankNewScores_TrimTo100_RefuseZeroOrLess()
        {
            // The seeded table has ten entries topped by 100000. addScore returns a 1-based rank,
            // so 150000 goes first. 95000 ranks third, below A and the 100000 seed. Scores of zero
            // or below return -1 and are not stored, so the count is 12.
            var table = new HighScores(true);
            Assert.Equal(10, table.highScores.Count);
            Assert.Equal(100000, table.getHighestScore());
            Assert.Equal(1, table.addScore("A", 150000, 5));
            Assert.Equal(3, table.addScore("B", 95000, 5));
            Assert.Equal(-1, table.addScore("C", 0, 5));
            Assert.Equal(-1, table.addScore("D", -5, 5));
            Assert.Equal(12, table.highScores.Count);

            // Pads the table to exactly 100 with score-1 entries, so the next insert pushes it
            // over the limit.
            while (table.highScores.Count < 100)
                table.addScore("E", 1, 0);
            // Score 2 ranks 13th, behind the twelve earlier entries, which all beat it. The table
            // briefly holds 101, then one score-1 entry is trimmed from the bottom, so the count
            // is back to 100 and the last score is still 1.
            Assert.Equal(13, table.addScore("F", 2, 0));
            Assert.Equal(100, table.highScores.Count);
            Assert.Equal(1, table.highScores[99].score);
            // Checks the whole list stays sorted best first after every insert and the trim.
            for (int i = 1; i < table.highScores.Count; i++)
                Assert.True(table.highScores[i - 1].score >= table.highScores[i].score);
        }

        [Fact]
        public void Stats_AddToTime_CarriesIntoHoursFoldsDaysAndDropsFractions()
        {
            var stats = new Stats();
            // 59:30 plus 1:45.900 is 61:15.9. Minutes carry into one hour, the .9 second is
            // dropped, and the result reads 1 h 1 m 15 s.
            stats.addToTime(new TimeSpan(0, 59, 30));
            stats.addToTime(new TimeSpan(0, 0, 1, 45, 900));
            Assert.Equal(new[] { 1, 1, 15 }, new[] { stats.totalTimePlayed_Hours, stats.totalTimePlayed_Minutes, stats.totalTimePlayed_Seconds });
            // Stored hours keep growing past 24 (1 + 30 = 31); only the TimeSpan from
            // getTotalTimePlayed shows them as 1 day 7 h.
            stats.addToTime(TimeSpan.FromHours(30));
            Assert.Equal(31, stats.totalTimePlayed_Hours);
            Assert.Equal(new TimeSpan(1, 7, 1, 15), stats.getTotalTimePlayed());
        }

        [Fact]
        public void FormatTime_PadsSecondsAndDropsHours()
        {
            // The format is minutes:seconds with the seconds padded to two digits. 1:02:30 shows
            // as "2:30" because the hour is not printed.
            Assert.Equal("1:05", SureShot.formatTime(new TimeSpan(0, 1, 5)));
            Assert.Equal("0:00", SureShot.formatTime(TimeSpan.Zero));
            Assert.Equal("2:30", SureShot.formatTime(new TimeSpan(1, 2, 30)));
        }

        [Fact]
        public void Controller_PressesAreEdgesAndHeldMenuMovesRepeat()
        {
            // The pad type is set before the Controller is built; later lines show isDrumkit reads
            // the type again on each call.
            GamePad.SetType(PlayerIndex.Two, GamePadType.GamePad);
            var pad = new Controller(PlayerIndex.Two);
            var frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(100));

            // With no earlier frame recorded, A counts as pressed. Y alone is enough for
            // RS_Down_Pressed. Y_Held is false because being held needs the button down in the
            // previous frame too.
            GamePad.SetState(PlayerIndex.Two, Pad(Buttons.A | Buttons.Y));
            Assert.True(pad.A_Pressed());
            Assert.True(pad.RS_Down_Pressed());
            Assert.False(pad.Y_Held());
            // Update records this frame as the previous one, so A is no longer a fresh press and Y
            // now counts as held.
            pad.Update(frame);
            Assert.False(pad.A_Pressed());
            Assert.True(pad.Y_Held());

            // A -0.6 left stick reads as down for both the menu check and the plain Down_Pressed
            // check.
            GamePad.SetState(PlayerIndex.Two, Pad(leftStickY: -0.6f));
            Assert.True(pad.Menu_Down_Pressed(frame));
            Assert.True(pad.Down_Pressed());
            // With the stick still down, the first menu call after Update reports nothing. A
            // second call with the same 100 ms frame reports a repeat, so the repeat is timed by
            // the frames given to the menu calls.
            pad.Update(frame);
            Assert.False(pad.Menu_Down_Pressed(frame));
            Assert.True(pad.Menu_Down_Pressed(frame));
            Assert.False(pad.Menu_Up_Pressed(frame));

            // The right stick needs more than 0.4 and no more than 0.6 to count as pushed right.
            GamePad.SetState(PlayerIndex.Two, Pad(rightStickX: 0.4f));
            Assert.False(pad.RS_Right_Pressed());
            GamePad.SetState(PlayerIndex.Two, Pad(rightStickX: 0.6f));
            Assert.True(pad.RS_Right_Pressed());
            Assert.False(pad.isDrumkit());
            GamePad.SetType(PlayerIndex.Two, GamePadType.DrumKit);
            Assert.True(pad.isDrumkit());

            // Clears the static pad state and type so later tests start from a plain, empty pad.
            GamePad.SetState(PlayerIndex.Two, new GamePadState());
            GamePad.SetType(PlayerIndex.Two, GamePadType.GamePad);
            Assert.False(pad.isDrumkit());
        }

        [Fact]
        public void GlobalLoad_MissingOrCorruptFileIsNull_TrialNeverReads()
        {
            // A fresh folder per run means no save from an earlier run can be found.
            string folder = Path.Combine(Path.GetTempPath(), "sureshot-test-" + Guid.NewGuid().ToString("N"));
            SharedSaveDevice.RootFolder = folder;
            var device = new SharedSaveDevice();
            device.PromptForDevice();
            Global.SaveDevice = device;
            try
            {
                // A file that does not exist loads as null, not as an exception.
                Assert.Null(Global.Load(Global.fileName_HighScores, typeof(HighScores)));
                var mine = new HighScores(true);
                mine.addScore("Mine", 5, 1);
                Assert.True(Global.Save(Global.fileName_HighScores, mine, typeof(HighScores)));

                Global.highScores = null;
                // Passing true skips the file, so the saved "Mine" entry is not seen. Passing
                // false reads it.
                Global.loadHighScores(true);
                Assert.DoesNotContain(Global.highScores.highScores, h => h.name == "Mine");
                Global.loadHighScores(false);
                Assert.Contains(Global.highScores.highScores, h => h.name == "Mine");

                // Writes cut-off XML at the path the save device uses (root, container, file
                // name). Load then returns null, and loadHighScores falls back to the ten seeded
                // entries.
                File.WriteAllText(Path.Combine(folder, Global.containerName, Global.fileName_HighScores), "<HighScores><highScores>");
                Assert.Null(Global.Load(Global.fileName_HighScores, typeof(HighScores)));
                Global.loadHighScores(false);
                Assert.Equal(10, Global.highScores.highScores.Count);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Round_HitsSpeedUp_RabbitAndEscapeBreakTheCombo_10000PointsAddTime()
        {
            using (var game = new TestGame())
            {
                game.ToMenu();
                GameScreen round = game.ToRound();
                Player player = Field<Player>(round, "player");
                var messages = Field<DisplayMessage>(round, "displayMessage");
                // The up button shoots hole 0, down hole 1 and left hole 2. Five hits on hole 0
                // give 150 points, and the wait between targets drops to 1250 ms.
                for (int i = 0; i < 5; i++)
                {
                    game.RaiseMole(0);
                    game.Press(Buttons.DPadUp);
                }
                Assert.Equal(150, player.getScore());
                Assert.Equal(TimeSpan.FromMilliseconds(1250), Field<TimeSpan>(round, "timeToWait"));

                TargetLoc rabbit = Field<TargetLoc[]>(round, "targets")[1];
                // Holds a rabbit up in hole 1 for five seconds. The step makes it visible before
                // the shot.
                ShowAs(rabbit, TargetLoc.Target_Type.Rabbit, TimeSpan.FromSeconds(5));
                game.Step();
                // Shooting the rabbit clears the combo, adds no points, shows the warning and puts
                // the wait back to 1500 ms.
                game.Press(Buttons.DPadDown);
                Assert.Equal(0, player.getCombo());
                Assert.Equal(150, player.getScore());
                Assert.Equal("Don't Shoot Rabbits!", Field<string>(messages, "currentString"));
                Assert.Equal(TimeSpan.FromMilliseconds(1500), Field<TimeSpan>(round, "timeToWait"));

                game.RaiseMole(2);
                game.Press(Buttons.DPadLeft);
                Assert.Equal(1, player.getCombo());
                TargetLoc escaping = game.RaiseMole(3);
                // A zero show time makes the mole in hole 3 escape at once; the escape must clear
                // the combo within five frames.
                escaping.ShowTarget(TimeSpan.Zero);
                game.StepUntil(() => player.getCombo() == 0, 5);

                UI ui = Field<UI>(round, "ui");
                TimeSpan before = Field<TimeSpan>(ui, "timeRemaining");
                // At 9990, one more hit crosses 10000. The next bonus mark moves to 20000, the
                // default wait becomes 1450 ms, time is added to the clock and "+5 Seconds!" is
                // queued.
                player.currentGame.score = 9990;
                game.RaiseMole(0);
                game.Press(Buttons.DPadUp);
                Assert.Equal(20000, Field<int>(round, "timeUpScore"));
                Assert.Equal(TimeSpan.FromMilliseconds(1450), Field<TimeSpan>(round, "defaultTimeToWait"));
                Assert.True(Field<TimeSpan>(ui, "timeRemaining") > before);
                Assert.Contains("+5 Seconds!", Field<List<string>>(messages, "toDisplay"));
            }
        }

        [Fact]
        public void Round_LostPadPauses_ClockEndsInTimesUp()
        {
            using (var game = new TestGame())
            {
                game.ToMenu();
                // A one-second round keeps the clock phase short, so Results comes within a few
                // steps once the round is unpaused.
                Global.RoundTime = TimeSpan.FromSeconds(1);
                game.Choose("Single Player");
                game.StepUntil(() => game.Screen<GameScreen>() != null);
                GameScreen round = game.Screen<GameScreen>();
                // Lost and found again during Get Ready: the round still starts.
                GamePad.SetState(PlayerIndex.One, new GamePadState());
                game.Step();
                GamePad.SetState(PlayerIndex.One, Pad());
                game.StepUntil(() => Field<GameScreen.GameState>(round, "gameState") == GameScreen.GameState.Running, 10);

                // Losing the pad while running pauses the round.
                GamePad.SetState(PlayerIndex.One, new GamePadState());
                game.Step();
                Assert.True(Field<bool>(round, "paused"));
                GamePad.SetState(PlayerIndex.One, Pad());
                // Even after these frames with the pad back, the round is still Running and not at
                // Results. The Start press then clears the pause.
                game.Step(120);
                Assert.Equal(GameScreen.GameState.Running, Field<GameScreen.GameState>(round, "gameState"));
                game.Press(Buttons.Start);
                Assert.False(Field<bool>(round, "paused"));

                // The clock runs out within five steps, and the display shows "TIME'S UP!" and
                // "0:00".
                game.StepUntil(() => Field<GameScreen.GameState>(round, "gameState") == GameScreen.GameState.Results, 5);
                Assert.Equal("TIME'S UP!", Field<string>(Field<DisplayMessage>(round, "displayMessage"), "currentString"));
                Assert.Equal("0:00", SureShot.formatTime(Field<TimeSpan>(Field<UI>(round, "ui"), "timeRemaining")));
            }
        }

        [Fact]
        public void UIClock_ExtensionCapsAtTwoMinutes_RunsDownToZeroAndStops()
        {
            using (var game = new TestGame())
            {
                var ui = new UI(game.Content, null);
                // On a fresh UI the extension gives exactly two minutes, the cap. From 1:00 the
                // same call adds five seconds, to 1:05.
                ui.addToTime();
                Assert.Equal(new TimeSpan(0, 2, 0), Field<TimeSpan>(ui, "timeRemaining"));
                SetField(ui, "timeRemaining", new TimeSpan(0, 1, 0));
                ui.addToTime();
                Assert.Equal(new TimeSpan(0, 1, 5), Field<TimeSpan>(ui, "timeRemaining"));

                // Before Start, time given to Update is not counted, so the clock has not
                // finished.
                ui.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(30)));
                Assert.False(ui.gameComplete());
                ui.Start();
                // Starting from 1:05, the first 50 s leave 15 s. The next 50 s would go below
                // zero, so the clock stops at zero, reports complete and stops running.
                ui.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(50)));
                Assert.False(ui.gameComplete());
                ui.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(50)));
                Assert.True(ui.gameComplete());
                Assert.False(ui.isRunning());
                Assert.Equal(TimeSpan.Zero, Field<TimeSpan>(ui, "timeRemaining"));
            }
        }

        [Fact]
        public void TargetLoc_HitAlreadyHitMissRabbit_AndAnEscapeIsReportedOnce()
        {
            using (var game = new TestGame())
            {
                Func<string, Texture2D> art = name => game.Content.Load<Texture2D>("Skins\\Common\\" + name);
                Func<TargetLoc> hole = () => new TargetLoc(art("BackImage"), art("FrontImage"), art("Target"), art("rabbit"), art("Bullet"),
                    art("cross"), game.Content.Load<SoundEffect>("Skins\\Common\\error"), new Vector2(300, 300), 1f, 0.5f, game.GraphicsDevice);
                var frame = new GameTime(TimeSpan.Zero, Frame);

                TargetLoc target = hole();
                // A hole with nothing showing returns Miss.
                Assert.Equal(TargetLoc.Target_Result.Miss, target.shootAtTarget(Color.Red, true));
                ShowAs(target, TargetLoc.Target_Type.Mole, TimeSpan.FromSeconds(1));
                target.Update(frame);
                Assert.True(target.isShowing());
                Assert.Equal(TargetLoc.Target_Result.Hit, target.shootAtTarget(Color.Red, true));
                // Each shown mole can be hit once; a second shot returns Already_Hit.
                Assert.Equal(TargetLoc.Target_Result.Already_Hit, target.shootAtTarget(Color.Red, true));

                target = hole();
                ShowAs(target, TargetLoc.Target_Type.Rabbit, TimeSpan.FromSeconds(1));
                target.Update(frame);
                Assert.Equal(TargetLoc.Target_Result.Rabbit, target.shootAtTarget(Color.Red, true));

                target = hole();
                // A 50 ms target left alone for 200 frames escapes. targetEscaped is true on
                // exactly one frame, and afterwards the target is no longer showing.
                target.ShowTarget(TimeSpan.FromMilliseconds(50));
                int escapes = 0;
                for (int i = 0; i < 200; i++)
                {
                    target.Update(frame);
                    if (target.targetEscaped())
                        escapes++;
                }
                Assert.Equal(1, escapes);
                Assert.False(target.isShowing());
            }
        }

        [Fact]
        public void DisplayMessage_DropsQueuedDuplicates_StopSignReplacesTheQueue()
        {
            using (var game = new TestGame())
            {
                Func<string, SoundEffect> sound = name => game.Content.Load<SoundEffect>("Skins\\Common\\" + name);
                var messages = new DisplayMessage(new Vector2(640, 300), game.GraphicsDevice,
                    game.Content.Load<Texture2D>("Skins\\Common\\messageBackground"), game.Content.Load<Texture2D>("Skins\\Common\\stop"),
                    game.Content.Load<SpriteFont>("Skins\\Common\\font"), sound("thud"), sound("whistle"), sound("getready"),
                    sound("go"), sound("gasp"), sound("ticktock"), sound("laugh"));
                Assert.True(messages.messageQueueClear());
                messages.addMessage("GO!");
                // Identical text already in the queue is not added again, so the queue holds two
                // entries.
                messages.addMessage("GO!");
                messages.addMessage("Combo x 10!");
                Assert.Equal(2, Field<List<string>>(messages, "toDisplay").Count);

                messages.Update(new GameTime(TimeSpan.Zero, Frame));
                Assert.Equal("GO!", Field<string>(messages, "currentString"));
                // After GO! moves from the queue to the screen, the same text can be queued again.
                // Only the waiting list is checked for duplicates.
                messages.addMessage("GO!");
                Assert.Equal(2, Field<List<string>>(messages, "toDisplay").Count);

                // The stop sign shows at once, empties the queue and keeps messageQueueClear false
                // until it has finished playing, within 400 frames.
                messages.showStopSign();
                Assert.Equal("TIME'S UP!", Field<string>(messages, "currentString"));
                Assert.Empty(Field<List<string>>(messages, "toDisplay"));
                Assert.False(messages.messageQueueClear());
                for (int i = 0; i < 400 && !messages.messageQueueClear(); i++)
                    messages.Update(new GameTime(TimeSpan.Zero, Frame));
                Assert.True(messages.messageQueueClear());
            }
        }

        [Fact]
        public void MultiplayerResults_RankPlayingPlayersByScore_TiesKeepPadOrder()
        {
            using (var game = new TestGame())
            {
                var players = new Player[4];
                int[] scores = { 500, 100, 300, 300 };
                for (int i = 0; i < 4; i++)
                {
                    players[i] = new Player(new Controller((PlayerIndex)i), Global.playerStatsBG, Global.playerScores, true);
                    players[i].currentGame.score = scores[i];
                    // Player 0 has the top score but is not playing multiplayer; the ranking
                    // places that player last.
                    players[i].playingMultiplayer = i > 0;
                }
                var results = new ResultsScreen(game.GraphicsDevice, game.Content.Load<Texture2D>("Skins\\Common\\resultsScreenMP"),
                    game.Content.Load<SpriteFont>("Skins\\Common\\font"), null);
                var ranked = Call<Player[]>(results, "sortPlayers", (object)players);
                // Players 2 and 3 tie at 300 and keep pad order, ahead of player 1 at 100.
                Assert.Equal(new[] { players[2], players[3], players[1], players[0] }, ranked);
            }
        }

        /// <summary>
        /// Counts Load calls so the fade test can check the next screen is loaded exactly once.
        /// </summary>
        class ProbeScreen : Screen
        {
            public int loads;
            public ProbeScreen(SureShot root) : base(root, root.Content, root.GraphicsDevice, "") { }
            public override void Load() { loads++; }
        }

        [Fact]
        public void ScreenFade_FadesOutThenLoadsThenSwapsWhenReadyThenFadesInToRunning()
        {
            using (var game = new TestGame())
            {
                var fade = new ScreenFade(game);
                var next = new ProbeScreen(game);
                Screen before = game.currentScreen;
                var frame = new GameTime(TimeSpan.Zero, Frame);
                fade.startFade(next);
                // Twenty-five frames of fading out do not load the next screen. The 26th frame
                // loads it and enters wait.
                for (int i = 0; i < 25; i++)
                    fade.Update(frame);
                Assert.Equal(0, next.loads);
                fade.Update(frame);
                Assert.Equal(1, next.loads);
                Assert.Equal(ScreenFade.FadeState.wait, fade.getCurrentState());
                // While the next screen is not Ready, the fade keeps the old screen current.
                fade.Update(frame);
                Assert.Same(before, game.currentScreen);

                next.CurrentScreenState = Screen.ScreenState.Ready;
                // Once the next screen is Ready, the fade swaps it in as the current screen.
                fade.Update(frame);
                Assert.Same(next, game.currentScreen);
                Assert.Same(next, fade.getNextScreen());
                // Through 25 frames of fading in the screen stays Ready. The 26th frame ends the
                // fade, makes the fade idle and sets the screen Running, still without a second
                // Load.
                for (int i = 0; i < 25; i++)
                    fade.Update(frame);
                Assert.Equal(Screen.ScreenState.Ready, next.CurrentScreenState);
                fade.Update(frame);
                Assert.Equal(ScreenFade.FadeState.idle, fade.getCurrentState());
                Assert.Equal(Screen.ScreenState.Running, next.CurrentScreenState);
                Assert.Equal(1, next.loads);
            }
        }
    }
}
