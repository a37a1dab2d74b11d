#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.IO;
using System.Linq;
#endregion

namespace SureShot
{
    /// <summary>
    /// Player Object which holds all the current information about the User
    /// </summary>
    public class Player
    {
        /// <summary>
        /// Its index selects the signed-in gamer, colour and gamepad checked for this player.
        /// </summary>
        public Controller controller;

        private Color color;

        /// <summary>
        /// Current game stats
        /// </summary>
        public Stats currentGame;
        /// <summary>
        /// Only loaded when multiplayer is false, and stays null until the save device is ready.
        /// </summary>
        private Stats bestStats;

        //Buffers, currentGame is Rendered to a single image
        private Texture2D statsBG;
        private SpriteBatch spriteBatch;
        /// <summary>
        /// The per-player panels are drawn into these targets once and then drawn as single images.
        /// </summary>
        public RenderTarget2D renderedInfo;

        //Score image
        public Texture2D scoreBG;
        public RenderTarget2D renderedScore;


        /// <summary>
        /// Time term for shooting in multiplay
        /// </summary>
        public TimeSpan timeSinceLastShot;

        /// <summary>
        /// if the stats are loaded or not
        /// </summary>
        private bool statsLoaded = false;

        #region Live Profile Information
        public SignedInGamer gamer;
        public GamerProfile profile;

        //Picture for the gamer picture
        public Texture2D gamerPic;

        /// <summary>
        /// Holds if the Gamer is ready
        /// </summary>
        public bool playerReady = false;

        /// <summary>
        /// if the player wishes to play multiplayer
        /// </summary>
        public bool playingMultiplayer = false;

        /// <summary>
        /// if we want to go into multi or not, assigned in constructor
        /// </summary>
        public bool multiplayer = false;

        /// <summary>
        /// if the profile has been requested
        /// </summary>
        private bool gotProfile = false;
        #endregion

        /// <summary>
        /// Init, required Render information and controller
        /// </summary>
        public Player(Controller controllerIn, Texture2D playerStatsBGIn, Texture2D scoreBGIn, bool multiplayerIn)
        {
            //init
            multiplayer = multiplayerIn;
            controller = controllerIn;
            currentGame = new Stats();
            statsBG = playerStatsBGIn;
            scoreBG = scoreBGIn;
            // Global.GraphicsDevice must already be set, so players can only be built after
            // Initialize.
            spriteBatch = new SpriteBatch(Global.GraphicsDevice);

            //Make the render targets
            renderedInfo = new RenderTarget2D(Global.GraphicsDevice,
                statsBG.Width, statsBG.Height);
            renderedScore = new RenderTarget2D(Global.GraphicsDevice,
                scoreBG.Width, scoreBG.Height);

            //zero out timers
            timeSinceLastShot = new TimeSpan();

            //Force player to get live profile if enabled
            gamer = Gamer.SignedInGamers[controller.getIndex()];
            
            // Profiles are only fetched in multiplayer; Update retries if the gamer signs in
            // later.
            if (multiplayer && gamer != null)
            {
                gamer.BeginGetProfile(endGetProfile, gamer);
                // Set before the callback returns so the request is never issued twice.
                gotProfile = true;
            }

            //assign out their color
            if (controller.getIndex() == PlayerIndex.One)
                color = Color.Red;

            else if (controller.getIndex() == PlayerIndex.Two)
                color = Color.Green;

            else if (controller.getIndex() == PlayerIndex.Three)
                color = Color.Blue;

            else
                color = Color.Yellow;

        }

        /// <summary>
        /// returns true is the gamer is signed in
        /// </summary>
        public bool signedIn()
        {
            if (Gamer.SignedInGamers[controller.getIndex()] != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Resets the score and combo
        /// </summary>
        public void resetScore()
        {
            currentGame = new Stats();
        }

        /// <summary>
        /// this is the callback which handles when the profile gets back from live
        /// </summary>
        private void endGetProfile(IAsyncResult result)
        {
            // Runs on the callback; Update notices profile being set and loads the picture on the
            // game thread.
            profile = (result.AsyncState as Gamer).EndGetProfile(result);
        }

        /// <summary>
        /// Retrieves the profile pic from the gamers profile
        /// </summary>
        private void RetrievePic()
        {
            // Reads the picture stream and turns it into a texture on the graphics device.
            Stream pic = profile.GetGamerPicture();

            gamerPic = Texture2D.FromStream(Global.GraphicsDevice, pic);
            pic.Dispose();

            RenderDetails();

            // Set last, so Update stops calling RetrievePic once the picture is loaded.
            playerReady = true;
        }

        public Color getColor()
        {
            return color;
        }

        /// <summary>
        /// renders the score to a single image
        /// </summary>
        public void RenderScore()
        {
            //Set render target
            Global.GraphicsDevice.SetRenderTarget(renderedScore);

            //Clear the backbuffer
            Global.GraphicsDevice.Clear(Color.Transparent);

            //Draw the info
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            spriteBatch.Draw(scoreBG, Vector2.Zero, color);

            //if not playing multiplayer
            if (!playingMultiplayer)
            {
                string tempString = "Please Wait";

                Vector2 tempSize = Global.font.MeasureString(tempString);

                // Centred: the text is offset by half its measured size from the target's centre.
                spriteBatch.DrawString(Global.font, tempString,
                    new Vector2(renderedScore.Width / 2 - tempSize.X / 2,
                        renderedScore.Height / 2 - tempSize.Y / 2),
                    Color.Black);
            }

            else
            {
                //this is the picture
                spriteBatch.Draw(gamerPic, new Vector2(15, 12), null, Color.White, 0, Vector2.Zero, 0.88f, SpriteEffects.None, 0.5f);

                spriteBatch.DrawString(Global.font, "S: " + currentGame.score.ToString(),
                    new Vector2(80, 10), Color.Black);

                spriteBatch.DrawString(Global.font, "C: x" + currentGame.combo.ToString(),
                    new Vector2(80, 38), Color.Black);
            }

            spriteBatch.End();

            //reset back buffer
            Global.GraphicsDevice.SetRenderTarget(null);
        }

        public void RenderDetails()
        {

            //Set render target
            Global.GraphicsDevice.SetRenderTarget(renderedInfo);

            //Clear the backbuffer
            Global.GraphicsDevice.Clear(Color.Transparent);

            //Draw the info
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            // The background is tinted with the player's colour.
            spriteBatch.Draw(statsBG, new Vector2(), color);

            //If we aren't connected render not connected
            if (!GamePad.GetState(controller.getIndex()).IsConnected)
            {
                string tempString = "Please Connect\nController " + controller.getIndex() + ".";

                Vector2 tempSize = Global.font.MeasureString(tempString);

                spriteBatch.DrawString(Global.font, tempString,
                    new Vector2(statsBG.Width / 2 - tempSize.X / 2,
                        statsBG.Height / 2 - tempSize.Y / 2),
                    Color.Black);
            }
            //if we are connected and not signed in press a to sign in otherwise dp nothing
            else if (!signedIn())
            {
                string tempString = "Player " + controller.getIndex().ToString() + "\nPress A to\nsign in.";

                Vector2 tempSize = Global.font.MeasureString(tempString);

                spriteBatch.DrawString(Global.font, tempString,
                    new Vector2(statsBG.Width / 2 - tempSize.X / 2,
                        statsBG.Height / 2 - tempSize.Y / 2),
                    Color.Black);
            }

            //if not signed up but are signed in render out their gamer pic and tell them to be ready
            else if (!playingMultiplayer && playerReady)
            {
                int pos = 10;

                string tempString = gamer.Gamertag;

                Vector2 tempSize = Global.font.MeasureString(tempString);

                spriteBatch.DrawString(Global.font, tempString,
                   new Vector2(statsBG.Width / 2 - tempSize.X / 2,
                       pos), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);


                //draw the picture
                spriteBatch.Draw(gamerPic, new Vector2(statsBG.Width / 2 - gamerPic.Width / 2, tempSize.Y + pos), Color.White);


                //tell them what to do
                tempString = "Press A to Join";

                tempSize = Global.font.MeasureString(tempString);

                spriteBatch.DrawString(Global.font, tempString,
                   new Vector2(statsBG.Width / 2 - tempSize.X / 2,
                       gamerPic.Height + tempSize.Y + pos), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);

            }

            //rendere out player information
            else if (playingMultiplayer && playerReady)
            {
                int pos = 10;

                string tempString = gamer.Gamertag;

                Vector2 tempSize = Global.font.MeasureString(tempString);

                spriteBatch.DrawString(Global.font, tempString,
                   new Vector2(statsBG.Width / 2 - tempSize.X / 2,
                       pos), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);


                //draw the picture
                spriteBatch.Draw(gamerPic, new Vector2(statsBG.Width / 2 - gamerPic.Width / 2, tempSize.Y + pos), Color.White);


                //tell them they are ready
                tempString = "READY!";

                tempSize = Global.font.MeasureString(tempString);

                spriteBatch.DrawString(Global.font, tempString,
                   new Vector2(statsBG.Width / 2 - tempSize.X / 2,
                       gamerPic.Height + tempSize.Y + pos), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);

            }

            //render loading
            else
            {
                string tempString = "Loading...";

                Vector2 tempSize = Global.font.MeasureString(tempString);

                spriteBatch.DrawString(Global.font, tempString,
                   new Vector2(statsBG.Width / 2 - tempSize.X / 2,
                       statsBG.Height / 2 - tempSize.Y / 2), Color.Black);

            }

            spriteBatch.End();

            //reset back buffer
            Global.GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Each hit raises the combo first, then adds ten times it: three hits in a row give 10, 20
        /// and 30, 60 in all.
        /// </summary>
        public int addToScore()
        {
            currentGame.combo++;
            currentGame.score += currentGame.combo * 10;
            return currentGame.score;
        }

        public void resetCombo()
        {
            currentGame.combo = 0;
        }

        public int getCombo()
        {
            return currentGame.combo;
        }

        public int getScore()
        {
            return currentGame.score;
        }

        public Stats getCurrentScores()
        {
            return currentGame;
        }

        public Stats getBest()
        {
            return bestStats;
        }

        public void SaveStats()
        {
            // One file per gamertag, so every profile keeps its own best stats; needs a signed-in
            // gamer.
            Global.Save(Global.fileName_playerStats + gamer.Gamertag, bestStats, typeof(Stats));
        }

        /// <summary>
        /// Load stats and if null sets everything to 0
        /// </summary>
        /// <returns>the Current Game Stats</returns>
        private Stats LoadStats()
        {
            Stats toReturn = (Stats)Global.Load(Global.fileName_playerStats + gamer.Gamertag, typeof(Stats));

            // Trial mode always starts from empty stats even if a file exists.
            if (toReturn == null || Guide.IsTrialMode)
                toReturn = new Stats();

            return toReturn;
        }

        /// <summary>
        /// resets everything that is in the gamer profile in case it signs off
        /// </summary>
        private void resetProfile()
        {
            gamer = null;
            gotProfile = false;
            playerReady = false;
            playingMultiplayer = false;
        }

        public void Update(GameTime gameTime)
        {
            timeSinceLastShot += gameTime.ElapsedGameTime;

            //Make sure that the player can only play when connected in multiplayer
            if (!GamePad.GetState(controller.getIndex()).IsConnected && gamer != null && !(Global.root.currentScreen is GameScreen))
                playingMultiplayer = false;

            //if they arent signed in, check whether they signed in
            if (gamer == null)
            {
                // Picks up a gamer who signs in after the player was created.
                gamer = Gamer.SignedInGamers[controller.getIndex()];
            }
            

            if (gamer != null && multiplayer && !gotProfile)
            {
                gamer.BeginGetProfile(endGetProfile, gamer);
                gotProfile = true;
            }

            if (profile != null && !playerReady)
                RetrievePic();

            // Loaded at most once, only for single-player, once a gamer is signed in.
            if (!statsLoaded && Global.SaveDevice.IsReady && !multiplayer && gamer != null)
            {
                bestStats = LoadStats();
                statsLoaded = true;
            }

            // Player timers update before the controller.
            controller.Update(gameTime);
        }
    }
}
