#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;
using System;
#endregion

namespace SureShot
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class SureShot : Microsoft.Xna.Framework.Game
    {
        public enum NextScreen { Splash, Title, SinglePlayer, MultiPlayer };

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        public Texture2D pixel;

        public Controller controller;

        ScreenFade fade;

        public Screen currentScreen;

        /// <summary>
        /// Fixed back buffer size; TileSafeZone, ScreenZone and the full-screen fade rectangle are
        /// all derived from these.
        /// </summary>
        public static int BackBufferWidth = 1280;
        public static int BackBufferHeight = 720;

        public NextScreen nextScreen = NextScreen.Splash;

        /// <summary>
        /// About ten percent of each dimension: 1280 gives a 1026-wide safe zone, 720 gives a
        /// 576-high one.
        /// </summary>
        private static int safeZoneX = 127;
        private static int safeZoneY = 72;
        public static Rectangle TileSafeZone = new Rectangle(safeZoneX, safeZoneY,
            BackBufferWidth - (safeZoneX * 2), BackBufferHeight - (safeZoneY * 2));
        /// <summary>
        /// Extends 150 pixels past the left and top edges so objects just off screen still count as
        /// inside.
        /// </summary>
        public static Rectangle ScreenZone = new Rectangle(-150, -150,
            BackBufferWidth + 150, BackBufferHeight + 150);

        //Playing Song
        Song song;

        //Time to check whether the music is playing after
        private TimeSpan timeNextCheck = new TimeSpan(0,0,7);

        /// <summary>
        /// The preferred size is applied in the constructor so the device is created at 1280x720.
        /// </summary>
        public SureShot()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = BackBufferWidth;
            graphics.PreferredBackBufferHeight = BackBufferHeight;
            graphics.SynchronizeWithVerticalRetrace = true;
            graphics.ApplyChanges();

            Content.RootDirectory = "Content";

        }
        
        public void UnlockGame(SignedInGamer gamer, Controller controller)
        {
            // Does nothing for a full-game player; a trial player can only reach the marketplace
            // from a Live profile allowed to purchase.
            if (Guide.IsTrialMode)
            {
                    if (gamer.Privileges.AllowPurchaseContent && gamer.IsSignedInToLive)
                    {
                        Guide.ShowMarketplace(controller.getIndex());
                    }

                    else
                    {
                        // Any other profile gets a one-button warning instead of the marketplace.
                        List<string> buttons = new List<string>();
                        buttons.Add("OK");
                        Guide.BeginShowMessageBox("Live Profile Required", "The profile '" + gamer.Gamertag + "' is not able to buy content from the marketplace. Please select 'Unlock' with a Live enabled profile.", buttons, 0, MessageBoxIcon.Warning, null, null);

                    }
            }
        }
        
        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {

            // Must be added before anything reads Gamer.SignedInGamers or Guide state.
            Components.Add(new GamerServicesComponent(this));

            EasyStorage.EasyStorageSettings.SetSupportedLanguages(
                EasyStorage.Language.English,
                EasyStorage.Language.French,
                EasyStorage.Language.Spanish,
                EasyStorage.Language.German,
                EasyStorage.Language.Italian,
                EasyStorage.Language.Japanese);
            #region SaveDevice Initializing

            //A save device shared by all players
            EasyStorage.SharedSaveDevice saveDevice =
                new EasyStorage.SharedSaveDevice();

            Components.Add(saveDevice);

            //Save the device somewhere that it can be accessed anywhere in your game.
            Global.SaveDevice = saveDevice;


            // Force re-prompts for a device instead of letting the player continue with none, both
            // on cancel and on disconnect.
            saveDevice.DeviceSelectorCanceled += delegate(Object s, EasyStorage.SaveDeviceEventArgs e)
                                                {
                                                    e.Response = EasyStorage.SaveDeviceEventResponse.Force;
                                                };

            saveDevice.DeviceDisconnected += delegate(Object s, EasyStorage.SaveDeviceEventArgs e)
                                                {
                                                    e.Response = EasyStorage.SaveDeviceEventResponse.Force;
                                                };

            // The prompt is asynchronous, so SaveDevice may not be ready until later Update calls;
            // Player polls IsReady for that reason.
            saveDevice.PromptForDevice();

            Global.SaveDevice.SaveCompleted += saveDevice_SaveCompleted;

            #endregion

            // Read back by Player and other types that have no reference to the game.
            Global.GraphicsDevice = GraphicsDevice;



            base.Initialize();
        }

        /// <summary>
        /// Write to debug in case the save doesn't work
        /// </summary>
        void saveDevice_SaveCompleted(object sender, EasyStorage.FileActionCompletedEventArgs args)
        {
            System.Diagnostics.Debug.WriteLine("SaveCompleted!");
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            controller = new Controller();

            pixel = Content.Load<Texture2D>("MiscImages\\pixel");

            Global.playerStatsBG = Content.Load<Texture2D>("UI\\Multi\\playerStatsBG");

            Global.playerScores = Content.Load<Texture2D>("UI\\Multi\\playerScores");

            song = Content.Load<Song>("Songs\\song");

            fade = new ScreenFade(this);

            currentScreen = new SplashScreen(this, Content, "SplashScreen", GraphicsDevice);

            //reference to the game
            Global.root = this;

            // Avoids restarting the song if it is already playing when content loads.
            if (!(MediaPlayer.State == MediaState.Playing))
            {
                MediaPlayer.Play(song);
            }
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {


            // All game logic, music checks and fades pause while the Guide overlay is open.
            if (!Guide.IsVisible)
            {
                #region Restart Song
                // Polls every 7 seconds and restarts the song once it has stopped, looping it.
                if (timeNextCheck <= TimeSpan.Zero)
                {
                    if (MediaPlayer.State == MediaState.Stopped)
                        MediaPlayer.Play(song);

                    timeNextCheck = new TimeSpan(0, 0, 7);
                }

                else
                {
                    timeNextCheck -= gameTime.ElapsedGameTime;
                }
                #endregion


                currentScreen.Update(gameTime);

                // Switches screens only once the current one is Complete and no fade is running,
                // so one transition is never started over another.
                if (currentScreen.getCurrentState() == Screen.ScreenState.Complete && fade.getCurrentState() == ScreenFade.FadeState.idle)
                {

                    if (nextScreen == NextScreen.Title)
                    {
                        fade.startFade(new TitleScreen(this, Content, "", GraphicsDevice));
                    }

                    else if (nextScreen == NextScreen.SinglePlayer)
                    {
                        fade.startFade(new GameScreen(this, Content, "Field", GraphicsDevice, controller));
                    }

                    else if (nextScreen == NextScreen.MultiPlayer)
                    {
                        fade.startFade(new GameScreen(this, Content, "Field", GraphicsDevice, Global.players));
                    }
                }
                // The fade swaps root.currentScreen itself once the new screen reports Ready or
                // Running.
                fade.Update(gameTime);
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            // BackToFront sorting lets screens use layer depth for ordering.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
            currentScreen.Draw(spriteBatch);

            // Drawn in the same batch after the screen so the black overlay covers it.
            fade.Draw(spriteBatch);

            spriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// shortcut to debug.writeline
        /// </summary>
        /// <param name="toWrite"></param>
        public static void WriteLine(string toWrite)
        {
            System.Diagnostics.Debug.WriteLine(toWrite);
        }

        /// <summary>
        /// formats TimeSpan to a string
        /// </summary>
        public static string formatTime(TimeSpan t)
        {
            // Pads seconds to two digits: 1 minute 5 seconds gives "1:05". Minutes are not padded,
            // and whole hours are dropped.
            return t.Minutes.ToString() + ":" + (t.Seconds / 10) + (t.Seconds % 10);
        }
    }
}
