/*
 * Runs one round of a whack-a-mole shooting game in single-player, drum-kit or multiplayer form,
 * from asset loading through the timed round to the results prompt. Load starts startLoad on a
 * separate thread, which builds eight TargetLoc slots sharing one set of textures and sets the
 * screen state to Ready once everything exists. Each frame, Update first runs the mode-specific
 * handler, which reads controller presses, maps them to a slot and scores the result. It then runs
 * UpdateUniversal, which spawns targets on a jittered timer and advances targets, spatters,
 * messages and the UI timer. timeToWait, defaultTimeToWait and paused are shared state that hits,
 * misses, milestones and pausing change, and gameState moves from GetReady to Running once the
 * intro messages drain, then to Results when ui.gameComplete reports true.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using System.Threading;
using Microsoft.Xna.Framework.Audio;
namespace SureShot
{
    /// <summary>
    /// root, Content, dataLoc, commonDataLoc, graphicsDevice and CurrentScreenState are not
    /// declared here and come from the Screen base; they are used to load skin assets and to tell
    /// the root when the screen is ready or finished.
    /// </summary>
    class GameScreen : Screen
    {
        /// <summary>
        /// Single and Drum share the single-player update path and differ only in input mapping and
        /// target layout; Multi works from the players array instead of player.
        /// </summary>
        public enum GameType { Single, Multi, Drum };
        /// <summary>
        /// Phases only move forward: GetReady until the intro messages clear, Running until the UI
        /// timer reports completion, then Results.
        /// </summary>
        public enum GameState { GetReady, Running, Results };

        GameType gameType;
        GameState gameState = GameState.GetReady;

        /// <summary>
        /// Eight fixed slots; controller inputs address them by index, so the order in which
        /// startLoad fills them decides which button shoots which hole.
        /// </summary>
        TargetLoc[] targets = new TargetLoc[8];
        Random rand = new Random();

        /// <summary>
        /// Value a miss resets timeToWait to; score milestones shave it by 50 ms at a time while it
        /// is above 500 ms.
        /// </summary>
        TimeSpan defaultTimeToWait = new TimeSpan(0, 0, 0, 1, 500);
        /// <summary>
        /// Random jitter of -500 to 499 ms added to timeToWait for the next spawn only; it is
        /// rerolled after each spawn.
        /// </summary>
        TimeSpan timeToWaitOffset = new TimeSpan();

        /// <summary>
        /// Current base spawn interval, shortened by hits in single play and every ten seconds in
        /// multiplayer; it is also the value handed to ShowTarget.
        /// </summary>
        TimeSpan timeToWait;
        /// <summary>
        /// Time accumulated since the last spawn; it keeps counting during GetReady, so if the
        /// interval has already elapsed the first spawn comes on the first Running frame.
        /// </summary>
        TimeSpan currentTime = new TimeSpan();
        /// <summary>
        /// Next score milestone; each crossing extends the round and moves this up by 10000.
        /// </summary>
        int timeUpScore = 10000;

        SpriteFont font;
        /// <summary>
        /// player is assigned only for Single and Drum, players only for Multi.
        /// </summary>
        Player player;
        Player[] players;
        SpatterManager spatterManager;

        /// <summary>
        /// Shared pause flag; while set, UpdateUniversal freezes all timing and Draw adds the
        /// overlay.
        /// </summary>
        bool paused = false;
        
        SoundEffect gunShot;
        Texture2D background;
        DisplayMessage displayMessage;
        UI ui;
        ResultsScreen resultsScreen;

        Thread loadThread;
        List<SoundEffect> moleSounds = new List<SoundEffect>();
        /// <summary>
        /// Set only by the single/drum constructor; startLoad passes it into the new Player.
        /// </summary>
        Controller controller;

        /// <summary>
        /// Index of the mole sound played last in single play, used to avoid repeating it on the
        /// next hit.
        /// </summary>
        int toPlay = 0;

        /// <summary>
        /// Countdown of running, unpaused time until the next multiplayer speed-up.
        /// </summary>
        TimeSpan MPTimeToSpeedUp = new TimeSpan(0, 0, 10);

        /// <summary>
        /// Picks Drum when the controller reports a drum kit and Single otherwise; the Player
        /// itself is built later in startLoad.
        /// </summary>
        public GameScreen(SureShot rootIn, ContentManager contentIn, string locIn, GraphicsDevice graphicsDeviceIn, Controller controllerIn)
            : base(rootIn, contentIn, graphicsDeviceIn, locIn)
        {
            controller = controllerIn;
            if (controller.isDrumkit())
            {
                gameType = GameType.Drum;
            }
            else
            {
                gameType = GameType.Single;
            }
        }
        /// <summary>
        /// Multiplayer form; controller stays null and no single Player is built, so this path
        /// works only from the players array.
        /// </summary>
        public GameScreen(SureShot rootIn, ContentManager contentIn, string locIn, GraphicsDevice graphicsDeviceIn, Player[] playersIn)
            : base(rootIn, contentIn, graphicsDeviceIn, locIn)
        {
            players = playersIn;
            gameType = GameType.Multi;
        }
        /// <summary>
        /// Runs on the thread started by Load; setting CurrentScreenState to Ready is its last
        /// step, so every field that update and draw read is assigned before the screen reports
        /// ready.
        /// </summary>
        void startLoad()
        {
            if (gameType != GameType.Multi)
                player = new Player(controller, Global.playerStatsBG, Global.playerScores, false);

            timeToWait = defaultTimeToWait;

            Texture2D LoadBack = loadTexture("BackImage");
            Texture2D LoadFront = loadTexture("FrontImage");
            Texture2D LoadTarget = loadTexture("Target");
            Texture2D LoadRabbit = loadTexture("rabbit");
            Texture2D LoadBullet = loadTexture("Bullet");
            Texture2D LoadCross = loadTexture("cross");
            SoundEffect loadMiss = loadSoundEffect("error");
            // Mole sounds are loaded by the names 0 to 9 from the common folder, and the handlers
            // index moleSounds with rand.Next(10), so the count here has to stay ten.
            for(int i = 0; i < 10; i++)
            {
                moleSounds.Add(Content.Load<SoundEffect>("Skins\\Common\\moleSounds\\"+i.ToString()));
            }
            
            background = loadTexture("Background");
            gunShot = loadSoundEffect("gunshot");
            font = Content.Load<SpriteFont>(commonDataLoc + "font");

            spatterManager = new SpatterManager(Content, commonDataLoc, graphicsDevice);
            // The drum layout places slots in left/right pairs mirrored around x = 639.5 (253 +
            // 1026 = 1279), with scale shrinking from 1.0 to 0.5 for the pairs placed higher up;
            // slots 0-3 form the lower row used when the pedal is up.
            if (gameType == GameType.Drum)
            {

                targets[0] = new TargetLoc(LoadBack, LoadFront, LoadTarget, LoadRabbit, LoadBullet, LoadCross, loadMiss, new Vector2(253.0f, 485.0f), 1.0f, 0.51f, graphicsDevice);
                targets[1] = new TargetLoc(LoadBack, LoadFront, LoadTarget, LoadRabbit, LoadBullet, LoadCross, loadMiss, new Vector2(1026.0f , 485.0f), 1.0f, 0.51f, graphicsDevice);
                targets[2] = new TargetLoc(LoadBack, LoadFront, LoadTarget, LoadRabbit, LoadBullet, LoadCross, loadMiss, new Vector2(503.0f , 435.0f), 0.85f, 0.51f, graphicsDevice);
                targets[3] = new TargetLoc(LoadBack, LoadFront, LoadTarget, LoadRabbit, LoadBullet, LoadCross, loadMiss, new Vector2(776.0f , 435.0f), 0.85f, 0.51f, graphicsDevice);
                targets[4] = new TargetLoc(LoadBack, LoadFront, LoadTarget, LoadRabbit, LoadBullet, LoadCross, loadMiss, new Vector2(323.0f , 285.0f), 0.65f, 0.511f, graphicsDevice);
                targets[5] = new TargetLoc(LoadBack, LoadFront, LoadTarget, LoadRabbit, LoadBullet, LoadCross, loadMiss, new Vector2(956.0f , 285.0f), 0.65f, 0.511f, graphicsDevice);
                targets[6] = new TargetLoc(LoadBack, LoadFront, LoadTarget, LoadRabbit, LoadBullet, LoadCross, loadMiss, new Vector2(553.0f , 235.0f), 0.5f, 0.511f, graphicsDevice);
                targets[7] = new TargetLoc(LoadBack, LoadFront, LoadTarget, LoadRabbit, LoadBullet, LoadCross, loadMiss, new Vector2(726.0f , 235.0f), 0.5f, 0.511f, graphicsDevice);
                // The message box sits 30 pixels above the safe-zone centre in this layout and 150
                // in the other one.
                displayMessage = new DisplayMessage(new Vector2(SureShot.TileSafeZone.Center.X, SureShot.TileSafeZone.Center.Y - 30), graphicsDevice, loadTexture("messageBackground"), loadTexture("stop"), font, loadSoundEffect("thud"), loadSoundEffect("whistle"), loadSoundEffect("getready"), loadSoundEffect("go"), loadSoundEffect("gasp"), loadSoundEffect("ticktock"), loadSoundEffect("laugh"));
            }
            else
            {
                // Slots 0 and 4, and 1 and 5, mirror each other around x = 639.5; slots 2, 3, 6
                // and 7 sit on the vertical midline, the last two measured from the right edge so
                // they follow the back-buffer width.
                targets[0] = new TargetLoc(LoadBack, LoadFront, LoadTarget, LoadRabbit, LoadBullet, LoadCross, loadMiss, new Vector2(403.0f, 275.0f), 0.5f, 0.53f, graphicsDevice);
                targets[1] = new TargetLoc(LoadBack, LoadFront, LoadTarget, LoadRabbit, LoadBullet, LoadCross, loadMiss, new Vector2(353, 485), 1.0f, 0.51f, graphicsDevice);
                targets[2] = new TargetLoc(LoadBack, LoadFront, LoadTarget, LoadRabbit, LoadBullet, LoadCross, loadMiss, new Vector2(255, SureShot.BackBufferHeight / 2), 0.75f, 0.52f, graphicsDevice);
                targets[3] = new TargetLoc(LoadBack, LoadFront, LoadTarget, LoadRabbit, LoadBullet, LoadCross, loadMiss, new Vector2(512, SureShot.BackBufferHeight / 2), 0.75f, 0.52f, graphicsDevice);
                targets[4] = new TargetLoc(LoadBack, LoadFront, LoadTarget, LoadRabbit, LoadBullet, LoadCross, loadMiss, new Vector2(876, 275), 0.5f, 0.53f, graphicsDevice);
                targets[5] = new TargetLoc(LoadBack, LoadFront, LoadTarget, LoadRabbit, LoadBullet, LoadCross, loadMiss, new Vector2(926, 485), 1.0f, 0.51f, graphicsDevice);
                targets[6] = new TargetLoc(LoadBack, LoadFront, LoadTarget, LoadRabbit, LoadBullet, LoadCross, loadMiss, new Vector2(SureShot.BackBufferWidth - 514, SureShot.BackBufferHeight / 2), 0.75f, 0.52f, graphicsDevice);
                targets[7] = new TargetLoc(LoadBack, LoadFront, LoadTarget, LoadRabbit, LoadBullet, LoadCross, loadMiss, new Vector2(SureShot.BackBufferWidth - 257, SureShot.BackBufferHeight / 2), 0.75f, 0.52f, graphicsDevice);
                displayMessage = new DisplayMessage(new Vector2(SureShot.TileSafeZone.Center.X, SureShot.TileSafeZone.Center.Y - 150), graphicsDevice, loadTexture("messageBackground"), loadTexture("stop"), font, loadSoundEffect("thud"), loadSoundEffect("whistle"), loadSoundEffect("getready"), loadSoundEffect("go"), loadSoundEffect("gasp"), loadSoundEffect("ticktock"), loadSoundEffect("laugh"));
            }
            // These two messages are the intro; the GetReady phase ends only after the queue has
            // drained them.
            displayMessage.addMessage("Get Ready...");
            displayMessage.addMessage("GO!");

            // In Multi the player argument here is null; the multiplayer HUD and results calls
            // take the players array instead.
            ui = new UI(Content, player);
            if(gameType == GameType.Multi)
                resultsScreen = new ResultsScreen(graphicsDevice, loadTexture("resultsScreenMP"), font, player);
            else
                resultsScreen = new ResultsScreen(graphicsDevice, loadTexture("resultsScreen"), font, player);

            GC.Collect();

            CurrentScreenState = Screen.ScreenState.Ready;
        }

        /// <summary>
        /// Returns at once; the caller learns that loading has finished only through
        /// CurrentScreenState becoming Ready.
        /// </summary>
        public override void Load()
        {
            loadThread = new Thread(new ThreadStart(startLoad));
            loadThread.Start();
        }

        /// <summary>
        /// Looks in the skin folder dataLoc first and falls back to commonDataLoc on any exception,
        /// so a skin only needs to supply the assets it overrides; a failure in the fallback load
        /// propagates to the caller.
        /// </summary>
        Texture2D loadTexture(string toLoad)
        {
            try
            {
                return Content.Load<Texture2D>(dataLoc + toLoad);
            }
            catch (Exception)
            {
                return Content.Load<Texture2D>(commonDataLoc + toLoad);
            }
        }
        /// <summary>
        /// Same skin-then-common fallback as loadTexture, for sound effects.
        /// </summary>
        SoundEffect loadSoundEffect(string toLoad)
        {
            try
            {
                return Content.Load<SoundEffect>(dataLoc + toLoad);
            }
            catch (Exception)
            {
                return Content.Load<SoundEffect>(commonDataLoc + toLoad);
            }
        }
        /// <summary>
        /// Draw order: background at layer depth 1.0, then targets, spatters, messages, results and
        /// HUD, and last the pause overlay at depths 0.1 and 0.01.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(background, Vector2.Zero, null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);

            if (gameType == GameType.Single || gameType == GameType.Multi)
            {
                for (int i = 0; i < targets.Length; i++)
                {
                    targets[i].Draw(spriteBatch, true);
                }
            }
            else if (gameType == GameType.Drum)
            {
                // In Drum mode the pedal picks the active row: slots 0-3 get true while the pedal
                // is up and slots 4-7 while it is down, the same rows checkForUserInput shoots at.
                for (int i = 0; i < 4; i++)
                {
                    targets[i].Draw(spriteBatch, !player.controller.pedalHeld());
                }
                for (int i = 4; i < targets.Length; i++)
                {
                    targets[i].Draw(spriteBatch, player.controller.pedalHeld());
                }
            }
            spatterManager.Draw(spriteBatch);
            displayMessage.Draw(spriteBatch);
            if (gameState == GameState.Results)
                resultsScreen.Draw(spriteBatch);
            // The HUD is drawn only while Running; Single and Drum share the single-player HUD.
            if (gameState == GameState.Running && (gameType == GameType.Single || gameType == GameType.Drum))
                ui.DrawSinglePlayer(spriteBatch);
            else if (gameState == GameState.Running && gameType == GameType.Multi)
                ui.DrawMultiPlayer(spriteBatch, players);

            if (paused)
                DrawPaused(spriteBatch);
        }
        /// <summary>
        /// Dims the whole screen with the shared pixel texture at alpha 100, then draws two lines
        /// anchored on the screen centre.
        /// </summary>
        void DrawPaused(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(root.pixel, new Rectangle(0, 0, SureShot.BackBufferWidth, SureShot.BackBufferHeight), null, new Color(0, 0, 0, 100), 0.0f, Vector2.Zero, SpriteEffects.None, 0.1f);
            Vector2 loc = new Vector2(SureShot.BackBufferWidth / 2, SureShot.BackBufferHeight / 2);
            // With the origin at the bottom-centre of the text, "Paused" ends just above the
            // centre point.
            Vector2 origin = font.MeasureString("Paused");
            spriteBatch.DrawString(font, "Paused", loc, Color.White, 0.0f, new Vector2(origin.X / 2.0f, origin.Y), 1.0f, SpriteEffects.None, 0.01f);

            origin = font.MeasureString("Press 'Back' to Quit");
            float scale = 0.4f;
            // With the origin at the top-centre, this line at 0.4 scale starts at the centre
            // point, directly below the title.
            spriteBatch.DrawString(font, "Press 'Back' to Quit", loc, Color.White, 0.0f, new Vector2(origin.X / 2.0f, 0), scale, SpriteEffects.None, 0.01f);
        }
        /// <summary>
        /// Multiplayer shot outcome; zeroing timeSinceLastShot here is what the 150 ms gate in
        /// UpdateMultiPlayer measures against.
        /// </summary>
        void handleSelection_MULTI(TargetLoc.Target_Result hit, TargetLoc targetLoc, Player playerIn)
        {
            playerIn.timeSinceLastShot = TimeSpan.Zero;
            int spatterChoice;
            if (hit == TargetLoc.Target_Result.Rabbit)
            {
                // Next(41, 51) yields 41 through 50 inclusive; every spatter in this file draws
                // from that range.
                spatterChoice = rand.Next(41, 51);
                spatterManager.addSpatter(spatterChoice, targetLoc.getCenter(), targetLoc.getScale());
                displayMessage.addMessage(playerIn.gamer.Gamertag + "\nshot a Rabbit!");

                // A rabbit costs 10 points and the shooter's chain; unlike single play it leaves
                // the spawn interval alone.
                playerIn.currentGame.score -= 10;
                playerIn.resetCombo();
            }
            else if (hit == TargetLoc.Target_Result.Hit)
            {
                playerIn.addToScore();
                spatterChoice = rand.Next(41, 51);
                spatterManager.addSpatter(spatterChoice, targetLoc.getCenter(), targetLoc.getScale());
                moleSounds[rand.Next(10)].Play(1.0f, (float)rand.NextDouble(), 0.0f);
                // A hit breaks every other player's chain; the taunt appears only if that chain
                // was above 2, so a rival at combo 3 triggers it and one at 2 does not.
                foreach (Player p in players)
                {
                    if (playerIn != p)
                    {
                        if (p.getCurrentScores().combo > 2)
                            displayMessage.addMessage(playerIn.gamer.Gamertag + " has broken\n" + p.gamer.Gamertag + "'s chain!");
                        p.resetCombo();
                    }
                }
                // Announces the shooter's chain whenever its length is a multiple of 3, such as 3
                // or 6.
                if(playerIn.getCurrentScores().combo % 3 == 0)
                    displayMessage.addMessage(playerIn.gamer.Gamertag + "\nChain x" + playerIn.getCurrentScores().combo + "!");
            }
            // Shooting a target that was already hit only adds a spatter, with no score or combo
            // change.
            if (hit == TargetLoc.Target_Result.Already_Hit)
            {
                spatterChoice = rand.Next(41, 51);
                spatterManager.addSpatter(spatterChoice, targetLoc.getCenter(), targetLoc.getScale());
            }
            // Every outcome, a miss included, plays the shot at quarter volume and vibrates the
            // pad for 100 ms.
            gunShot.Play(0.25f, 0.0f, 0.0f);
            playerIn.controller.vibrate(new TimeSpan(0,0,0,0,100));
        }

        /// <summary>
        /// Single and Drum shot outcome; beyond scoring, a hit shortens the spawn interval and a
        /// rabbit is treated as a miss.
        /// </summary>
        void handleSelection_SINGLE(TargetLoc.Target_Result hit, TargetLoc targetLoc, Player playerIn)
        {
            int spatterChoice;
            if (hit == TargetLoc.Target_Result.Rabbit)
            {
                spatterChoice = rand.Next(41, 51);
                spatterManager.addSpatter(spatterChoice, targetLoc.getCenter(), targetLoc.getScale());
                // Routing through targetMissed resets both the combo and timeToWait.
                targetMissed("Don't Shoot Rabbits!");
            }
            else if (hit == TargetLoc.Target_Result.Hit)
            {
                playerIn.addToScore();
                playerIn.getCurrentScores().molesKilled++;

                // A repeat of the last index is bumped to the next one, wrapping 9 to 0, so the
                // same sound never plays twice in a row; for example toPlay 9 and a roll of 9
                // gives 0.
                int num = rand.Next(10);
                if (num == toPlay)
                {
                    num++;
                    if (num == 10) num = 0;
                }
                toPlay = num;
                moleSounds[toPlay].Play(1.0f, (float)rand.NextDouble(), 0.0f);
                // Keeps maxCombo at the highest combo seen so far, for the results screen.
                if (playerIn.getCurrentScores().combo > playerIn.getCurrentScores().maxCombo)
                {
                    playerIn.getCurrentScores().maxCombo = playerIn.getCurrentScores().combo;
                }
                spatterChoice = rand.Next(41, 51);
                spatterManager.addSpatter(spatterChoice, targetLoc.getCenter(), targetLoc.getScale());

                // Three speed-up bands: from the default 1500 ms each hit takes 50 ms until 1000
                // ms (ten hits), then 25 ms until 500 ms (twenty more), then 2 ms per hit; a miss
                // restores defaultTimeToWait.
                if (timeToWait > new TimeSpan(0, 0, 0, 1, 0))
                {
                    timeToWait -= new TimeSpan(0, 0, 0, 0, 50);
                }
                else if (timeToWait > new TimeSpan(0, 0, 0, 0, 500))
                {
                    timeToWait -= new TimeSpan(0, 0, 0, 0, 25);
                }
                else
                {
                    timeToWait -= new TimeSpan(0, 0, 0, 0, 2);
                }

                // Fires when the combo is a multiple of 10, such as 10 or 20.
                if (playerIn.getCombo() % 10 == 0)
                {
                    displayMessage.addMessage("Combo x " + playerIn.getCombo().ToString() + "!");
                }
            }
            else if (hit == TargetLoc.Target_Result.Miss)
            {

            }
            else if (hit == TargetLoc.Target_Result.Already_Hit)
            {
                spatterChoice = rand.Next(41, 51);
                spatterManager.addSpatter(spatterChoice, targetLoc.getCenter(), targetLoc.getScale());
            }
            gunShot.Play(0.25f, 0.0f, 0.0f);
            playerIn.controller.vibrate(new TimeSpan(0, 0, 0, 0, 100));
        }
        /// <summary>
        /// Shared by rabbit shots and escaped moles. With combo 12 the queue is cleared and shows
        /// the given text then "Combo Reset!"; with combo 3 nothing is shown. In every case the
        /// combo resets and timeToWait returns to defaultTimeToWait, which milestones may already
        /// have lowered.
        /// </summary>
        void targetMissed(string toDisplay)
        {
            if (toDisplay != "" && player.getCombo() >= 5)
            {
                GC.Collect();
                displayMessage.clearQueue();
                displayMessage.addMessage(toDisplay);
            }
            if (player.getCombo() >= 10)
            {
                displayMessage.addMessage("Combo Reset!");
            }
            player.resetCombo();
            timeToWait = defaultTimeToWait;
        }
        /// <summary>
        /// True when at least one slot is not showing; it bounds the random retry loop in
        /// UpdateUniversal.
        /// </summary>
        Boolean freeTarget()
        {
            foreach (TargetLoc t in targets)
            {
                if (!t.isShowing()) return true;
            }
            return false;
        }
        /// <summary>
        /// Each else-if chain takes at most one shot per call, checked in the order written; Single
        /// and Drum shoot in red, Multi in the player's colour, and toShowCross is passed through
        /// to the target.
        /// </summary>
        void checkForUserInput(Player playerIn, bool toShowCross)
        {
            if (gameType == GameType.Single)
            {
                // D-pad and right-stick directions map to slots 0-3 and 4-7 respectively, each in
                // the order Up, Down, Left, Right.
                if (playerIn.controller.Up_Pressed()) handleSelection_SINGLE(targets[0].shootAtTarget(Color.Red, toShowCross), targets[0], playerIn);
                else if (playerIn.controller.Down_Pressed()) handleSelection_SINGLE(targets[1].shootAtTarget(Color.Red, toShowCross), targets[1], playerIn);
                else if (playerIn.controller.Left_Pressed()) handleSelection_SINGLE(targets[2].shootAtTarget(Color.Red, toShowCross), targets[2], playerIn);
                else if (playerIn.controller.Right_Pressed()) handleSelection_SINGLE(targets[3].shootAtTarget(Color.Red, toShowCross), targets[3], playerIn);

                else if (playerIn.controller.RS_Up_Pressed()) handleSelection_SINGLE(targets[4].shootAtTarget(Color.Red, toShowCross), targets[4], playerIn);
                else if (playerIn.controller.RS_Down_Pressed()) handleSelection_SINGLE(targets[5].shootAtTarget(Color.Red, toShowCross), targets[5], playerIn);
                else if (playerIn.controller.RS_Left_Pressed()) handleSelection_SINGLE(targets[6].shootAtTarget(Color.Red, toShowCross), targets[6], playerIn);
                else if (playerIn.controller.RS_Right_Pressed()) handleSelection_SINGLE(targets[7].shootAtTarget(Color.Red, toShowCross), targets[7], playerIn);
            }
            else if (gameType == GameType.Multi)
            {
                if (playerIn.controller.Up_Pressed()) handleSelection_MULTI(targets[0].shootAtTarget(playerIn.getColor(), toShowCross), targets[0], playerIn);
                else if (playerIn.controller.Down_Pressed()) handleSelection_MULTI(targets[1].shootAtTarget(playerIn.getColor(), toShowCross), targets[1], playerIn);
                else if (playerIn.controller.Left_Pressed()) handleSelection_MULTI(targets[2].shootAtTarget(playerIn.getColor(), toShowCross), targets[2], playerIn);
                else if (playerIn.controller.Right_Pressed()) handleSelection_MULTI(targets[3].shootAtTarget(playerIn.getColor(), toShowCross), targets[3], playerIn);
                
                else if (playerIn.controller.RS_Up_Pressed()) handleSelection_MULTI(targets[4].shootAtTarget(playerIn.getColor(), toShowCross), targets[4], playerIn);
                else if (playerIn.controller.RS_Down_Pressed()) handleSelection_MULTI(targets[5].shootAtTarget(playerIn.getColor(), toShowCross), targets[5], playerIn);
                else if (playerIn.controller.RS_Left_Pressed()) handleSelection_MULTI(targets[6].shootAtTarget(playerIn.getColor(), toShowCross), targets[6], playerIn);
                else if (playerIn.controller.RS_Right_Pressed()) handleSelection_MULTI(targets[7].shootAtTarget(playerIn.getColor(), toShowCross), targets[7], playerIn);
            }
            else if(gameType == GameType.Drum)
            {
                // Pedal up selects slots 0-3 and pedal down slots 4-7; within a row B, A, Y and X
                // shoot the first, second, third and fourth slot.
                if (!player.controller.pedalHeld())
                {
                    if (playerIn.controller.B_Pressed()) handleSelection_SINGLE(targets[0].shootAtTarget(Color.Red, toShowCross), targets[0], playerIn);
                    else if (playerIn.controller.Y_Pressed()) handleSelection_SINGLE(targets[2].shootAtTarget(Color.Red, toShowCross), targets[2], playerIn);
                    else if (playerIn.controller.X_Pressed()) handleSelection_SINGLE(targets[3].shootAtTarget(Color.Red, toShowCross), targets[3], playerIn);
                    else if (playerIn.controller.A_Pressed()) handleSelection_SINGLE(targets[1].shootAtTarget(Color.Red, toShowCross), targets[1], playerIn);
                }
                else
                {
                    if (playerIn.controller.B_Pressed()) handleSelection_SINGLE(targets[4].shootAtTarget(Color.Red, toShowCross), targets[4], playerIn);
                    else if (playerIn.controller.Y_Pressed()) handleSelection_SINGLE(targets[6].shootAtTarget(Color.Red, toShowCross), targets[6], playerIn);
                    else if (playerIn.controller.X_Pressed()) handleSelection_SINGLE(targets[7].shootAtTarget(Color.Red, toShowCross), targets[7], playerIn);
                    else if (playerIn.controller.A_Pressed()) handleSelection_SINGLE(targets[5].shootAtTarget(Color.Red, toShowCross), targets[5], playerIn);
                }
            }
        }
        /// <summary>
        /// Per-frame logic for Single and Drum: pause handling, input, the results menu and the
        /// round's phase changes; player.Update runs every frame, even while paused.
        /// </summary>
        void UpdateSinglePlayer(GameTime gameTime)
        {
            // A controller that is no longer connected pauses the running game, and only a Start
            // press resumes it; Start is ignored outside the running phase.
            if (!GamePad.GetState(player.controller.getIndex()).IsConnected && !paused && gameState == GameState.Running)
                paused = true;
            if (player.controller.Start_Pressed() && gameState == GameState.Running)
            {
                paused = !paused;
                Global.click.Play();
            }
            if (paused)
            {
                // While paused, Back abandons the round and goes to the title screen.
                if (player.controller.Back_Pressed())
                {
                    Global.click.Play();
                    root.nextScreen = SureShot.NextScreen.Title;
                    CurrentScreenState = ScreenState.Complete;  
                }
            }
            else
            {
                if (gameState == GameState.Running)
                {
                    checkForUserInput(player, true);
                }
                else if (gameState == GameState.Results)
                {
                    // The results menu takes input only once the results screen has finished, and
                    // the Complete check blocks a second choice after one is made; A replays
                    // single play and B returns to the title.
                    if (player.controller.A_Pressed() && resultsScreen.isComplete() && CurrentScreenState != ScreenState.Complete)
                    {
                        Global.click.Play();
                        CurrentScreenState = Screen.ScreenState.Complete;
                        root.nextScreen = SureShot.NextScreen.SinglePlayer;
                    }
                    else if (player.controller.B_Pressed() && resultsScreen.isComplete() && CurrentScreenState != ScreenState.Complete)
                    {
                        Global.click.Play();
                        CurrentScreenState = Screen.ScreenState.Complete;
                        root.nextScreen = SureShot.NextScreen.Title;
                    }
                    else if (player.controller.Y_Pressed() && resultsScreen.isComplete() && CurrentScreenState != ScreenState.Complete)
                    {
                        Global.click.Play();
                        // Composing a message needs a Live sign-in with communication not blocked;
                        // otherwise a one-button warning box is shown.
                        if (player.gamer.Privileges.AllowCommunication != GamerPrivilegeSetting.Blocked && player.gamer.IsSignedInToLive)
                        {
                            Guide.ShowComposeMessage(player.controller.getIndex(), 
                                "Wowzers! " + player.gamer.Gamertag + " just set an amazing score of " + player.getCurrentScores().score + ", & killed " + player.getCurrentScores().molesKilled + " moles in Rock 'n' Mole Extreme! Think you can do better? Download the free trial, found in the Xbox Live Indie Games section under 'Classics'.", null);
                        }
                        else
                        {
                            List<string> options = new List<string>();
                            options.Add("OK");
                            Guide.BeginShowMessageBox("Live Profile Required", "A Live enabled profile is required to use this feature.", options, 0, MessageBoxIcon.Warning, null, null);
                        }
                    }
                }
                // GetReady ends once the UI timer is not running yet and the intro messages have
                // drained.
                if (!ui.isRunning() && displayMessage.messageQueueClear() && gameState == GameState.GetReady)
                {
                    ui.Start();
                    gameState = GameState.Running;
                }
                // Checked once per frame, so a score jumping past several milestones earns one
                // extension per frame until caught up; at 10000 the next milestone becomes 20000
                // and defaultTimeToWait drops from 1500 to 1450 ms.
                if (player.getScore() >= timeUpScore)
                {
                    timeUpScore += 10000;
                    if (defaultTimeToWait > new TimeSpan(0, 0, 0, 0, 500)) defaultTimeToWait -= new TimeSpan(0, 0, 0, 0, 50);
                    displayMessage.addMessage("Time Extended!");
                    displayMessage.addMessage("+5 Seconds!");
                    ui.addToTime();
                }
                // Only escaped moles, and only while running, count as misses; other target types
                // are ignored.
                foreach (TargetLoc l in targets)
                {
                    if (l.targetEscaped() && gameState == GameState.Running && l.type == TargetLoc.Target_Type.Mole)
                    {
                        targetMissed("Mole Escaped!");
                    }
                }
                // Counts running time only, not GetReady, Results or paused frames.
                if (gameState == GameState.Running)
                    player.getCurrentScores().timePlayed += gameTime.ElapsedGameTime;
                // The stop sign is queued when the round ends; results appear only after the
                // message queue empties.
                if (ui.gameComplete() && gameState == GameState.Running)
                {
                    displayMessage.showStopSign();
                    gameState = GameState.Results;
                }
                if (gameState == GameState.Results && displayMessage.messageQueueClear())
                {
                    if (!resultsScreen.isShowing()) resultsScreen.showResults();
                    resultsScreen.Update(true);
                }
                // Signing out ends the round at once and returns to the title.
                if (!player.signedIn())
                {
                    Global.click.Play();
                    root.nextScreen = SureShot.NextScreen.Title;
                    CurrentScreenState = ScreenState.Complete;  
                }
            }
            player.Update(gameTime);
        }
        /// <summary>
        /// Per-frame multiplayer logic; every player with playingMultiplayer set is read for shots,
        /// results choices and pause, then the shared phase changes run once.
        /// </summary>
        void UpdateMultiPlayer(GameTime gameTime)
        {
            if (!paused && gameState == GameState.Running)
            {
                // Every ten seconds of running, unpaused play cuts the spawn interval by 100 ms,
                // so from 1500 ms it reaches 900 ms after one minute; hits and escapes do not
                // change it in multiplayer.
                MPTimeToSpeedUp -= gameTime.ElapsedGameTime;
                if (MPTimeToSpeedUp <= TimeSpan.Zero)
                {
                    MPTimeToSpeedUp = new TimeSpan(0, 0, 10);
                    timeToWait -= new TimeSpan(0, 0, 0, 0, 100);
                    SureShot.WriteLine(timeToWait.ToString());
                }
            }
            foreach (Player player1 in players)
            {
                // RenderScore runs for every player in the array, including those not in the
                // match.
                player1.RenderScore();
                if (player1.playingMultiplayer)
                {
                    
                    // A shot needs more than 150 ms since that player's last one; the cross marker
                    // is off in multiplayer.
                    if (gameState == GameState.Running && player1.timeSinceLastShot > new TimeSpan(0, 0, 0, 0, 150) && !paused)
                    {
                        checkForUserInput(player1, false);
                    }
                    else
                        if (gameState == GameState.Results)
                        {
                            // Any active player can choose: A resets every participant's score and
                            // starts another multiplayer round, B returns to the title.
                            if (player1.controller.A_Pressed() && resultsScreen.isComplete() && CurrentScreenState != ScreenState.Complete) 
                            {
                                foreach(Player p in players)
                                {
                                    if(p.playingMultiplayer)
                                    p.resetScore();
                                }
                                CurrentScreenState = Screen.ScreenState.Complete;
                                root.nextScreen = SureShot.NextScreen.MultiPlayer;
                            }
                            else if (player1.controller.B_Pressed() && resultsScreen.isComplete() && CurrentScreenState != ScreenState.Complete)
                            {
                                CurrentScreenState = Screen.ScreenState.Complete;
                                root.nextScreen = SureShot.NextScreen.Title;
                            }
                        }
                    // Any active player can pause, unpause or quit, and a disconnected pad pauses
                    // the running game for everyone.
                    if (!GamePad.GetState(player1.controller.getIndex()).IsConnected && !paused && gameState == GameState.Running)
                        paused = true;
                    if(player1.controller.Start_Pressed() && gameState == GameState.Running) paused = !paused;
                    if (paused)
                    {
                        if (player1.controller.Back_Pressed())
                        {
                            root.nextScreen = SureShot.NextScreen.Title;
                            CurrentScreenState = ScreenState.Complete;
                        }
                    }
                    player1.Update(gameTime);
                }
            }
            // Phase changes run once after the player loop, on the same conditions as single play.
            if (!ui.isRunning() && displayMessage.messageQueueClear() && gameState == GameState.GetReady)
            {
                ui.Start();
                gameState = GameState.Running;
            }
            if (ui.gameComplete() && gameState == GameState.Running)
            {
                displayMessage.showStopSign();
                gameState = GameState.Results;
            }
            if (gameState == GameState.Results && displayMessage.messageQueueClear())
            {
                // showMPResults is given the whole players array.
                if (!resultsScreen.isShowing()) resultsScreen.showMPResults(players);
                resultsScreen.Update(false);
            }
        }
        /// <summary>
        /// Timing shared by every game type; it does nothing while paused, which freezes spawning,
        /// targets, spatters, messages and the UI timer.
        /// </summary>
        void UpdateUniversal(GameTime gameTime)
        {
            if (!paused)
            {
                currentTime += gameTime.ElapsedGameTime;
                // The drum kit floors the effective interval at 300 ms; for example timeToWait 290
                // ms with offset -100 ms gives 190 ms, raised to 300 ms.
                TimeSpan time = timeToWait + timeToWaitOffset;
                if (player != null && player.controller.isDrumkit())
                    if (time <= new TimeSpan(0, 0, 0, 0, 300)) time = new TimeSpan(0, 0, 0, 0, 300);
                
                // A spawn restarts the clock and rolls a new offset for the one after it.
                if (gameState == GameState.Running && currentTime > time)
                {
                    currentTime = TimeSpan.Zero;
                    timeToWaitOffset = new TimeSpan(0, 0, 0, 0, rand.Next(-500, 500));
                    // Rerolls random slots until a free one is drawn; if every slot is showing,
                    // freeTarget ends the loop and the check below skips this spawn.
                    TargetLoc l = targets[rand.Next(targets.Length)];
                    while (l.isShowing() && freeTarget())
                    {
                        l = targets[rand.Next(targets.Length)];
                    }
                    // The target receives timeToWait without the random offset.
                    if (!l.isShowing())
                        l.ShowTarget(timeToWait);
                }
                for (int i = 0; i < targets.Length; i++)
                {
                    targets[i].Update(gameTime);
                }
                spatterManager.Update(gameTime);
                // Messages advance only while the screen state is Running, which is separate from
                // gameState.
                if (CurrentScreenState == Screen.ScreenState.Running)
                    displayMessage.Update(gameTime);
                ui.Update(gameTime);
            }
        }
        /// <summary>
        /// Mode-specific input runs before UpdateUniversal, so this frame's shots are judged
        /// against target state left by the previous frame's update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (gameType == GameType.Single || gameType == GameType.Drum)
                UpdateSinglePlayer(gameTime);
            else if (gameType == GameType.Multi)
                UpdateMultiPlayer(gameTime);

            UpdateUniversal(gameTime);
        }
    }
}
