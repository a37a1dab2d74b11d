/*
 * Runs the title screen: a two-layer backdrop that cross-fades between sharp and blurred art, a
 * start prompt and menu drawn on the sign, and a sliding panel that shows pages such as
 * instructions, credits, high scores, a video page, an unlock page and a multiplayer lobby. Load
 * starts a worker thread that loads content and builds the menu, the panel and four Player
 * objects, and that thread marks the screen Ready as its last step. Each Update first handles the
 * start prompt or the menu, then the opening focus timer, the fades and the panel, and the
 * controller last. Whether the sign layer is fully sharp decides where input goes. The menu reads
 * input only while the sign is sharp, and opening a panel page blurs the sign until B hides the
 * panel again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using System.Threading;
using System.Xml.Serialization;

namespace SureShot
{
    class TitleScreen : Screen
    {
        /// <summary>
        /// One full-screen image held in a sharp and a blurred version. blurColor is the tint of
        /// the blurred copy, and it fades between Transparent and White so the blurred copy covers
        /// the sharp one gradually.
        /// </summary>
        private class Layer
        {
            private Texture2D normal;
            private Texture2D blured;

            /// <summary>
            /// Fade state of the blurred copy. Alpha and RGB move together, so Transparent means
            /// only the sharp image shows and White means only the blurred image shows.
            /// </summary>
            private Color blurColor;
            /// <summary>
            /// Target of the fade: true fades toward White and false toward Transparent. Update
            /// moves blurColor one step toward it per call.
            /// </summary>
            private bool blur;

            /// <summary>
            /// Content names are looked up under the Title folder. Starting blurred sets blurColor
            /// straight to its end value, so there is no fade on the first frames.
            /// </summary>
            public Layer(String normalName, String bluredName, ContentManager Content, bool startBlured)
            {
                normal = Content.Load<Texture2D>("Title\\" + normalName);
                blured = Content.Load<Texture2D>("Title\\" + bluredName);

                blur = startBlured;

                if (blur) blurColor = Color.White;
                else blurColor = Color.Transparent;
            }


            /// <summary>
            /// Both images are drawn at the origin at full scale. The sharp image is skipped once
            /// the blurred copy is fully opaque, and the blurred copy is skipped once it is fully
            /// transparent, so both are drawn only mid-fade.
            /// </summary>
            public void Draw(SpriteBatch spriteBatch, float layer)
            {
                if (blurColor != Color.White)
                    spriteBatch.Draw(normal, Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, layer);


                // The blurred copy gets a depth just below the given one. This keeps the two
                // images of a layer at separate depths and clear of the other layer's depth (0.90
                // and 0.80 in TitleScreen.Draw).
                layer -= 0.0001f;

                if (blurColor != Color.Transparent)
                    spriteBatch.Draw(blured, Vector2.Zero, null, blurColor, 0, Vector2.Zero, 1f, SpriteEffects.None, layer);
            }


            /// <summary>
            /// Flips only the fade target. The visible change happens over later Update calls, and
            /// hasFocus reports it only once the fade is complete.
            /// </summary>
            public void SwitchFocus()
            {
                blur = !blur;
            }

            /// <summary>
            /// True only when the blurred copy is fully transparent, not as soon as blur turns
            /// false. After SwitchFocus from blurred, this stays false for the 51 Update calls it
            /// takes to step 255 down to 0 by 5.
            /// </summary>
            public bool hasFocus()
            {
                if (blurColor == Color.Transparent)
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// Moves one step of 5 on all four channels per call, so RGB stays equal to alpha
            /// throughout the fade. Does nothing once the end value for the current target is
            /// reached.
            /// </summary>
            public void Update(GameTime gameTime)
            {
                byte change = 5;

                // The step of 5 divides 255 exactly, so the alpha lands on 0 or 255 and the clamp
                // never has to cut a step short.
                if (blur && blurColor.A < 255)
                {
                    blurColor.A = (Byte)MathHelper.Clamp(blurColor.A + change, 0, 255);
                    blurColor.R = (Byte)MathHelper.Clamp(blurColor.R + change, 0, 255);
                    blurColor.G = (Byte)MathHelper.Clamp(blurColor.G + change, 0, 255);
                    blurColor.B = (Byte)MathHelper.Clamp(blurColor.B + change, 0, 255);
                }
                else if (!blur && blurColor.A > 0)
                {
                    blurColor.A = (Byte)MathHelper.Clamp(blurColor.A - change, 0, 255);
                    blurColor.R = (Byte)MathHelper.Clamp(blurColor.R - change, 0, 255);
                    blurColor.G = (Byte)MathHelper.Clamp(blurColor.G - change, 0, 255);
                    blurColor.B = (Byte)MathHelper.Clamp(blurColor.B - change, 0, 255);
                }
            }
        }

        /// <summary>
        /// A menu line whose pixel size is measured once when it is built, so Draw can centre it
        /// without measuring again.
        /// </summary>
        private class Text
        {
            public String text;
            public Vector2 size;
            public SpriteFont font;
            


            public Text(String textIn, SpriteFont fontIn)
            {
                text = textIn;
                font = fontIn;
                size = font.MeasureString(text);
            }

            /// <summary>
            /// Centres horizontally on the back buffer: X is half the back-buffer width minus half
            /// the text width. The text is drawn black at depth 0.7.
            /// </summary>
            public void Draw(SpriteBatch spriteBatch, int yPos)
            {
                spriteBatch.DrawString(font, text, new Vector2(SureShot.BackBufferWidth / 2 - size.X / 2, yPos), Color.Black, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.7f);
            }
            /// <summary>
            /// Same placement as the other overload, but with the caller's colour.
            /// </summary>
            public void Draw(SpriteBatch spriteBatch, int yPos, Color color)
            {
                spriteBatch.DrawString(font, text, new Vector2(SureShot.BackBufferWidth / 2 - size.X / 2, yPos), color, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.7f);
            }
            
        }

        /// <summary>
        /// The sliding panel. toDraw picks which page image is shown, and Update moves currentPos
        /// toward targetPos, which is either the centre or one of four off-screen spots. The
        /// high-score and multiplayer pages are drawn into their own render targets, so they can be
        /// shown like any other page image.
        /// </summary>
        private class DisplayInfo
        {
            private TitleScreen titleScreen;
            private SpriteBatch spriteBatch;

            private Texture2D toDraw;
            private Texture2D howToPlay;
            private Texture2D howToPlayDrums;
            private Texture2D credits;
            private Texture2D otherGames;
            private Texture2D Multiplayer;
            private Texture2D unlock;
            private RenderTarget2D multiplayerRendered;
            private Texture2D arrow;
            private Texture2D highScores;
            private RenderTarget2D finalHighScores;
            private SpriteFont font;
            private Vector2 currentPos;
            private Vector2 targetPos;

            private Vector2 centrePos;

            private Random rand;

            private Player[] players;

            private Video video;
            private VideoPlayer videoPlayer;
            private Texture2D videoTexture;


            /// <summary>
            /// Number of high-score rows shown at once. topRowIndex is the list index of the first
            /// shown row.
            /// </summary>
            private int maxNoToDisplay = 10;
            private int topRowIndex = 0;



            /// <summary>
            /// Off-screen spots to the right of, left of, below and above the screen, each lined up
            /// with the centre on the other axis.
            /// </summary>
            private Vector2[] offScreenPos = new Vector2[4];
            /// <summary>
            /// Also publishes the font through Global.font, which renderMultiplayer reads. The
            /// centre and off-screen positions are all worked out from the how-to-play image's
            /// size, and every page is later drawn at those positions. The panel begins off-screen
            /// to the right with its target equal to its position, so it stays there until a show
            /// call.
            /// </summary>
            public DisplayInfo(Texture2D arrowIn,Texture2D htpIn, Texture2D htpDIn, Texture2D creditsIn, Texture2D otherGamesIn, Texture2D highIn, Texture2D multiIn, Texture2D unlockIn, Video vidIn, SpriteFont fontIn, Player[] playersIn, TitleScreen titleScreenIn)
            {
                titleScreen = titleScreenIn;
                players = playersIn;
                Multiplayer = multiIn;
                arrow = arrowIn;
                font = fontIn;
                Global.font = font;
                video = vidIn;
                howToPlay = htpIn;
                howToPlayDrums = htpDIn;
                credits = creditsIn;
                otherGames = otherGamesIn;
                highScores = highIn;
                toDraw = howToPlay;
                unlock = unlockIn;
                spriteBatch = new SpriteBatch(Global.GraphicsDevice);

                // Render targets sized to their page backgrounds. The high-score and multiplayer
                // pages are redrawn into these whenever their content changes.
                finalHighScores = new RenderTarget2D(Global.GraphicsDevice, highScores.Width, highScores.Height);
                multiplayerRendered = new RenderTarget2D(Global.GraphicsDevice, Multiplayer.Width, Multiplayer.Height);

                videoPlayer = new VideoPlayer();
                videoPlayer.Volume = 0.45f;
                centrePos = new Vector2(SureShot.BackBufferWidth / 2 - toDraw.Width / 2, SureShot.BackBufferHeight / 2 - toDraw.Height / 2);
                offScreenPos[0] = new Vector2(SureShot.BackBufferWidth, SureShot.BackBufferHeight / 2 - toDraw.Height / 2);
                offScreenPos[1] = new Vector2(-toDraw.Width, SureShot.BackBufferHeight / 2 - toDraw.Height / 2);
                offScreenPos[2] = new Vector2(SureShot.BackBufferWidth / 2 - toDraw.Width / 2, SureShot.BackBufferHeight);
                offScreenPos[3] = new Vector2(SureShot.BackBufferWidth / 2 - toDraw.Width / 2, -toDraw.Height);

                currentPos = offScreenPos[0];
                targetPos = currentPos;

                rand = new Random();
            }


            /// <summary>
            /// Slides the panel in with whatever page it last had; only the position target
            /// changes.
            /// </summary>
            public void show()
            {
                targetPos = centrePos;
            }
            public void showHowToPlay()
            {
                toDraw = howToPlay;
                targetPos = centrePos;
            }
            public void showHowToPlayDrums()
            {
                toDraw = howToPlayDrums;
                targetPos = centrePos;
            }
            public void showUnlock()
            {
                toDraw = unlock;
                targetPos = centrePos;
            }
            /// <summary>
            /// Clears every player's joined flag before the lobby is drawn, so each opening starts
            /// with nobody joined.
            /// </summary>
            public void showMultiplayer()
            {
                foreach (Player player in players)
                    player.playingMultiplayer = false;


                renderMultiplayer();
                toDraw = multiplayerRendered;
                targetPos = centrePos;
            }
            /// <summary>
            /// Pauses the background music and arms the video. The video itself starts in Update
            /// once the panel is centred.
            /// </summary>
            public void showOtherGames()
            {
                MediaPlayer.Pause();
                playVid = true;
                toDraw = otherGames;
                targetPos = centrePos;
            }

            /// <summary>
            /// Draws the table for the current topRowIndex before sliding in. The scroll position
            /// is kept from the previous visit.
            /// </summary>
            public void showhighScores()
            {
                renderHighScores();
                toDraw = finalHighScores;
                targetPos = centrePos;
            }

            /// <summary>
            /// Scrolls one row down only while rows remain below the last shown one. With 12 scores
            /// and topRowIndex 2, 2 + 10 is not below 12, so nothing changes. The table is redrawn
            /// into its render target after each move.
            /// </summary>
            public void moveScoresDown()
            {
                if (topRowIndex + maxNoToDisplay < Global.highScores.highScores.Count)
                {
                    topRowIndex++;
                    renderHighScores();
                }
            }

            /// <summary>
            /// Scrolls one row up and redraws, stopping at the first row.
            /// </summary>
            public void moveScoresUp()
            {
                if (topRowIndex > 0)
                {
                    topRowIndex--;
                    renderHighScores();
                }
            }

            /// <summary>
            /// True only when the high-score page is selected and the panel has come to rest at the
            /// centre, so scrolling is ignored while the panel slides.
            /// </summary>
            public bool showingHighScores()
            {
                if (toDraw == finalHighScores && currentPos == centrePos)
                    return true;
                else
                    return false;
            }
            /// <summary>
            /// Same test for the unlock page. TitleScreen accepts A for unlocking only once this
            /// page is fully in.
            /// </summary>
            public bool showingUnlock()
            {
                if (toDraw == unlock && currentPos == centrePos)
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// Redraws the lobby page. Each player first refreshes its own renderedInfo, then the
            /// four are placed in a 2 by 2 grid that meets at the page centre: player 0 top-left, 1
            /// top-right, 2 bottom-left and 3 bottom-right. The device is switched to the lobby
            /// target and set back to the back buffer at the end, so later drawing goes to the
            /// screen again.
            /// </summary>
            private void renderMultiplayer()
            {
                foreach (Player player in players)
                    player.RenderDetails();


                Global.GraphicsDevice.SetRenderTarget(multiplayerRendered);
                // Clearing to Transparent leaves any area not covered by the background image
                // see-through when the page is drawn.
                Global.GraphicsDevice.Clear(Color.Transparent);

                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                spriteBatch.Draw(Multiplayer, Vector2.Zero, Color.White);

                spriteBatch.Draw(players[0].renderedInfo, new Vector2(multiplayerRendered.Width / 2 - players[0].renderedInfo.Width, multiplayerRendered.Height / 2 - players[0].renderedInfo.Height), Color.White);
                spriteBatch.Draw(players[1].renderedInfo, new Vector2(multiplayerRendered.Width / 2, multiplayerRendered.Height / 2 - players[1].renderedInfo.Height), Color.White);
                spriteBatch.Draw(players[2].renderedInfo, new Vector2(multiplayerRendered.Width / 2 - players[2].renderedInfo.Width, multiplayerRendered.Height / 2), Color.White);
                spriteBatch.Draw(players[3].renderedInfo, new Vector2(multiplayerRendered.Width / 2, multiplayerRendered.Height / 2), Color.White);

                // The start prompt appears only once at least two players have joined, the same
                // count Update requires before Start begins a match.
                if (noForMultiplayer() > 1)
                {
                    String text = "Press Start to Begin!";
                    Vector2 textSize = Global.font.MeasureString(text);
                    float scale = 1.5f;

                    // The width is scaled by 1.5 before halving so the scaled text is centred. The
                    // prompt sits at a fixed Y of 475 on the page.
                    spriteBatch.DrawString(Global.font, text, new Vector2(multiplayerRendered.Width/2 - (textSize.X*scale)/2, 475), Color.Black, 0, Vector2.Zero, scale, SpriteEffects.None, 0.5f);
                }

                spriteBatch.End();
                Global.GraphicsDevice.SetRenderTarget(null);
            }
            /// <summary>
            /// Header columns start at X 120 and step by 75, 250, 220 and 130, which puts No.,
            /// Name, Date, Killed and Score at 120, 195, 445, 665 and 795. The rows below repeat
            /// the same steps.
            /// </summary>
            private void renderHighScores()
            {
                Vector2 drawHere = new Vector2(120, 90);
                Vector2 distanceOfCollums = new Vector2(75, 250);

                Global.GraphicsDevice.SetRenderTarget(finalHighScores);
                Global.GraphicsDevice.Clear(Color.Transparent);


                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

                spriteBatch.Draw(highScores, Vector2.Zero, Color.White);

                spriteBatch.DrawString(font, "No.", drawHere, Color.Black);
                drawHere.X += distanceOfCollums.X;
                spriteBatch.DrawString(font, "Name", drawHere, Color.Black);
                drawHere.X += distanceOfCollums.Y;
                spriteBatch.DrawString(font, "Date", drawHere, Color.Black);
                drawHere.X += distanceOfCollums.Y-30;
                spriteBatch.DrawString(font, "Killed", drawHere, Color.Black);
                drawHere.X += distanceOfCollums.Y -120;
                spriteBatch.DrawString(font, "Score", drawHere, Color.Black);


                // Scroll arrows are drawn only when there are rows to scroll to: the flipped one
                // near the top when scrolled down, and the plain one lower down when rows remain
                // below. Both sit 100 px right of the Score header, at Y 140 and 455.
                if (topRowIndex > 0)
                    spriteBatch.Draw(arrow, drawHere + new Vector2(100, 50), null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.FlipVertically, 0);

                if (topRowIndex + maxNoToDisplay < Global.highScores.highScores.Count)
                    spriteBatch.Draw(arrow, drawHere + new Vector2(100, 365), null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);

                // Rows start 40 px under the header at Y 130, and each row moves down 37 px, so
                // the tenth row lands at Y 463.
                drawHere.Y += 40;
                drawHere.X = 120;

                // Always reads 10 rows from the top index, so the list must hold at least
                // topRowIndex + 10 entries.
                for (int i = topRowIndex; i < topRowIndex + maxNoToDisplay; i++)
                {


                    // The shown rank is the list index plus one, so ranks follow the list order.
                    spriteBatch.DrawString(font, (i+1).ToString(), drawHere, Color.Black);
                    drawHere.X += distanceOfCollums.X;
                    spriteBatch.DrawString(font, Global.highScores.highScores[i].name, drawHere, Color.Black);
                    drawHere.X += distanceOfCollums.Y;
                    spriteBatch.DrawString(font, Global.highScores.highScores[i].date.ToShortDateString(), drawHere, Color.Black);
                    drawHere.X += distanceOfCollums.Y - 30;
                    spriteBatch.DrawString(font, Global.highScores.highScores[i].MolesKilled.ToString(), drawHere, Color.Black);
                    drawHere.X += distanceOfCollums.Y - 120;
                    spriteBatch.DrawString(font, Global.highScores.highScores[i].score.ToString(), drawHere, Color.Black);
                    drawHere.Y += 37f;
                    drawHere.X = 120;
                }


                spriteBatch.End();
                Global.GraphicsDevice.SetRenderTarget(null);
            }

            public void showCredits()
            {
                toDraw = credits;
                targetPos = centrePos;
            }

            /// <summary>
            /// Stops the video page and resumes music it paused, then sends the panel to a randomly
            /// chosen off-screen spot, so it may leave in a different direction from the one it
            /// came in. The video delay is reset to one second here, longer than the 500 ms used
            /// after a start.
            /// </summary>
            public void hide()
            {
                playVid = false;
                vidStartDelay = TimeSpan.FromSeconds(1);
                if (videoPlayer.State == MediaState.Playing)
                {
                    videoPlayer.Stop();
                }
                if (MediaPlayer.State == MediaState.Paused)
                {
                    MediaPlayer.Resume();
                }
                targetPos = offScreenPos[rand.Next(offScreenPos.Length)];
            }

            /// <summary>
            /// True only at rest on the centre. During a slide in or out it is false, so B cannot
            /// hide a panel that is still moving.
            /// </summary>
            public bool isShowing()
            {
                if (currentPos == centrePos)
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// Set while the video page is open. The 500 ms delay counts down only once the panel
            /// is centred and the video player is stopped.
            /// </summary>
            bool playVid = false;
            TimeSpan vidStartDelay = TimeSpan.FromMilliseconds(500);



            /// <summary>
            /// Counts joined players, giving 0 to 4.
            /// </summary>
            public int noForMultiplayer()
            {
                int noFinal = 0;
                foreach (Player player in players)
                    if (player.playingMultiplayer) noFinal++;
                return noFinal;
            }

            /// <summary>
            /// Moves 100 px per call along X first, and along Y only once X matches. The first
            /// argument to Clamp applies the step, and the bounds stop the value on the target.
            /// From X 1280 toward 340, nine steps reach 380; the tenth would reach 280 but clamps
            /// to 340.
            /// </summary>
            public void Update(GameTime gameTime)
            {
                int speed = 100;

                if (currentPos.X > targetPos.X)
                    currentPos.X = MathHelper.Clamp(currentPos.X -= speed, targetPos.X, currentPos.X);
                else if (currentPos.X < targetPos.X)
                    currentPos.X = MathHelper.Clamp(currentPos.X += speed, currentPos.X, targetPos.X);
                else if (currentPos.Y > targetPos.Y)
                    currentPos.Y = MathHelper.Clamp(currentPos.Y -= speed, targetPos.Y, currentPos.Y);
                else if (currentPos.Y < targetPos.Y)
                    currentPos.Y = MathHelper.Clamp(currentPos.Y += speed, currentPos.Y, targetPos.Y);


                // Counts down only while the video is armed, the panel is centred and the player
                // is stopped. When the delay passes zero the video starts and the delay resets, so
                // whenever the player is back to Stopped the video starts again after another 500
                // ms.
                if (playVid && isShowing() && videoPlayer.State == MediaState.Stopped)
                {
                    vidStartDelay -= gameTime.ElapsedGameTime;
                    if (vidStartDelay < TimeSpan.Zero)
                    {
                        videoPlayer.Play(video);
                        vidStartDelay = TimeSpan.FromMilliseconds(500);
                    }
                }

                // The lobby is redrawn and polled on every call while it is the selected page, so
                // join changes show on the next frame.
                if (toDraw == multiplayerRendered)
                {
                    renderMultiplayer();
                    foreach (Player player in players)
                    {
                        // A joins a signed-in player. For a player who is not signed in, A opens
                        // the sign-in guide with up to four panes; both actions are skipped while
                        // the guide is already open. B leaves, and Start from a joined player ends
                        // the title screen toward multiplayer once two or more have joined.
                        if (player.controller.A_Pressed())
                        {
                            if (player.signedIn() && !Guide.IsVisible)
                            {
                                player.playingMultiplayer = true;
                            }
                            else if (!Guide.IsVisible)
                            {
                                Guide.ShowSignIn(4, false);
                            }
                        }
                        else if (player.controller.B_Pressed())
                        {
                            player.playingMultiplayer = false;
                        }
                        else if (noForMultiplayer() > 1 && player.controller.Start_Pressed() && player.playingMultiplayer)
                        {
                            titleScreen.CurrentScreenState = ScreenState.Complete;
                            titleScreen.root.nextScreen = SureShot.NextScreen.MultiPlayer;
                        }
                        // Each player is updated on every call, whichever button branch was taken.
                        player.Update(gameTime);
                    }
                }

            }

            /// <summary>
            /// The page is drawn at depth 0.4 and the video over it at 0.3. The video sits 275 px
            /// right and 90 px down from the panel's corner at 70% size, so it moves with the
            /// panel.
            /// </summary>
            public void Draw(SpriteBatch spriteBatch)
            {
                spriteBatch.Draw(toDraw, currentPos,null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.4f);

                if (videoPlayer.State == MediaState.Playing)
                {
                    videoTexture = videoPlayer.GetTexture();

                    spriteBatch.Draw(videoTexture, currentPos+new Vector2(275, 90), null, Color.White, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0.3f);
                }
            }
        }

        private Thread loadThread;
        private Layer background;
        private Layer signPost;

        private SpriteFont font;
        private Text pressStart;
        private List<Text> menu;
        private int menuSelection;


        DisplayInfo displayInfo;

        Texture2D detectedDrumsTexture;
        Texture2D detectedDrumsMissingTexture;
        Texture2D detectedDrumsTrialTexture;


        /// <summary>
        /// False shows the Press Start prompt and true shows the menu. Both are drawn and read only
        /// while the sign layer is sharp.
        /// </summary>
        bool showMenu = false;

        /// <summary>
        /// Created on the loader thread after DisplayInfo is built. DisplayInfo keeps this same
        /// array, so it sees the players once they are filled in, and Global.players points to it
        /// too.
        /// </summary>
        private Player[] players = new Player[4];


        /// <summary>
        /// Delay before the opening focus change. The background starts sharp and the sign blurred,
        /// and once this runs out they swap.
        /// </summary>
        TimeSpan timeToFocusChange = new TimeSpan(0, 0, 1);

        /// <summary>
        /// Only hands its arguments to Screen; all content is loaded later by Load.
        /// </summary>
        public TitleScreen(SureShot rootIn, ContentManager contentIn, String locIn, GraphicsDevice graphicsDeviceIn) 
            : base(rootIn, contentIn, graphicsDeviceIn,locIn)
        {
        }



        /// <summary>
        /// Depth values used across the screen run from 0.90 for the background and 0.80 for the
        /// sign, through 0.7 for menu text, down to 0.4 for the panel and 0.3 for the video.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            background.Draw(spriteBatch, 0.90f);
            signPost.Draw(spriteBatch, 0.80f);

            displayInfo.Draw(spriteBatch);

            // The prompt and the menu show only while the sign is fully sharp, so both vanish as
            // soon as a panel page starts blurring the sign. The drum-kit banner is yellow in
            // trial mode with a drum kit, light green for a drum kit, and dark red when none is
            // found.
            if (signPost.hasFocus() && !showMenu)
            {
                if (detectDrumkit() && Guide.IsTrialMode)
                    spriteBatch.Draw(detectedDrumsTrialTexture, new Vector2(SureShot.TileSafeZone.Center.X - detectedDrumsTexture.Width / 2, 450), Color.Yellow);
                else if (detectDrumkit())
                    spriteBatch.Draw(detectedDrumsTexture, new Vector2(SureShot.TileSafeZone.Center.X - detectedDrumsTexture.Width / 2, 450), Color.LightGreen);
                else
                    spriteBatch.Draw(detectedDrumsMissingTexture, new Vector2(SureShot.TileSafeZone.Center.X - detectedDrumsMissingTexture.Width / 2, 450), Color.DarkRed);

                pressStart.Draw(spriteBatch, 400);
            }
            else if (signPost.hasFocus())
            {
                int yPos = 400;

                // Menu rows start at Y 400, the same spot as the prompt, and step 28 px down. The
                // selected row is blue, and MultiPlayer is greyed in trial mode unless it is
                // selected.
                for (int i = 0; i < menu.Count; i++)
                {
                    Color textColour = Color.Black;
                    if (menuSelection == i)
                        textColour = Color.Blue;
                    else if (menu[i].text == "MultiPlayer" && Guide.IsTrialMode)
                        textColour = Color.LightSlateGray;

                    menu[i].Draw(spriteBatch, yPos, textColour);

                    yPos += 28;
                }
            }
        }

        /// <summary>
        /// Checks pads One to Four (enum values 0 to 3) and returns true if any of them reports a
        /// drum kit. Draw queries it again on every call.
        /// </summary>
        private bool detectDrumkit()
        {
            bool drumkitPresent = false;
            for (PlayerIndex i = 0; i <= PlayerIndex.Three; i++)
            {
                if (GamePad.GetCapabilities(i).GamePadType == GamePadType.DrumKit)
                    drumkitPresent = true;
            }
            return drumkitPresent;
        }



        /// <summary>
        /// Order matters. Input for the prompt or menu runs first, then the fades and panel are
        /// advanced, and root.controller.Update runs last, after every root.controller query in
        /// this call.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (!showMenu && signPost.hasFocus())
            {
                // Any of the four pads may press A or Start. A signed-in pad becomes
                // root.controller's pad, and if several press in the same call, the last one
                // checked wins. A pad with no signed-in gamer opens the one-pane sign-in guide
                // unless the guide is already up.
                for (PlayerIndex padIndex = PlayerIndex.One; padIndex <= PlayerIndex.Four; padIndex++)
                {
                    if (GamePad.GetState(padIndex).Buttons.A == ButtonState.Pressed ||
                        GamePad.GetState(padIndex).Buttons.Start == ButtonState.Pressed)
                    {
                        if (Gamer.SignedInGamers[padIndex] != null)
                        {
                            root.controller.setIndex(padIndex);
                            Global.click.Play();
                            // In trial mode, a drum kit skips the menu and goes straight to the
                            // unlock page, blurring the sign.
                            if(Guide.IsTrialMode && root.controller.isDrumkit())
                            {
                                displayInfo.showUnlock();
                                signPost.SwitchFocus();
                            }
                            else
                                showMenu = true;
                        }
                        else if (!Guide.IsVisible)
                        {
                            Guide.ShowSignIn(1, false);
                        }
                    }
                }
            }

            // Menu input. B, or the chosen gamer signing out, returns to the prompt. A, down and
            // up are ignored once the screen is Complete, so a selection that ends the screen
            // cannot be followed by another.
            if (showMenu && signPost.hasFocus())
            {
                if (root.controller.B_Pressed()
                    || Gamer.SignedInGamers[root.controller.getIndex()] == null)
                {
                    showMenu = false;
                    Global.click.Play();
                }
                else if (root.controller.A_Pressed() && CurrentScreenState != ScreenState.Complete)
                {
                    handleSelection(menu[menuSelection].text);
                    Global.click.Play();
                }
                else if (root.controller.Menu_Down_Pressed(gameTime) && CurrentScreenState != ScreenState.Complete)
                {
                    menuSelection++;
                    Global.click.Play(0.25f, 1f, 0);
                }
                else if (root.controller.Menu_Up_Pressed(gameTime) && CurrentScreenState != ScreenState.Complete)
                {
                    menuSelection--;
                    Global.click.Play(0.25f, 1f, 0);
                }


                // Clamped rather than wrapped, so down on the last row or up on the first stays
                // put.
                menuSelection = MathHelper.Clamp(menuSelection, 0, menu.Count - 1);
            }
            else if (displayInfo.isShowing() && root.controller.B_Pressed())
            {
                Global.click.Play();
                displayInfo.hide();
                signPost.SwitchFocus();
            }

            //Uses 1 sec timer instead of if(gorundBlur == 255) to acoumidate for different speed blurs
            if(timeToFocusChange > TimeSpan.Zero)
            {
                timeToFocusChange -= gameTime.ElapsedGameTime;
                // After it runs out the timer stays at or below zero, so this swap happens once
                // per screen instance.
                if(timeToFocusChange <= TimeSpan.Zero)
                {
                    background.SwitchFocus();
                    signPost.SwitchFocus();
                }
            }

            // Fades the looping ambient sound in by 0.002 per call, from 0 to 0.4 over 200 calls.
            if (Global.ambiant.Volume < 0.4f)
                Global.ambiant.Volume = MathHelper.Clamp(Global.ambiant.Volume += 0.002f, 0, 0.4f);

            // The layers and panel advance once per call, after input has changed their targets.
            background.Update(gameTime);
            signPost.Update(gameTime);
            displayInfo.Update(gameTime);

            // A on the centred unlock page asks root to unlock the game for the gamer signed in on
            // root.controller's pad.
            if (displayInfo.showingUnlock())
            {
                if(root.controller.A_Pressed())
                {
                    root.UnlockGame(Gamer.SignedInGamers[root.controller.getIndex()], root.controller);
                }
            }

            // Once trial mode ends, the unlock page closes itself and the sign is re-sharpened.
            if(displayInfo.showingUnlock() && !Guide.IsTrialMode)
            {
                Global.click.Play();
                displayInfo.hide();
                signPost.SwitchFocus();
            }

            // Drops the Unlock Full Game entry when the game is no longer a trial. startLoad adds
            // that entry as the eighth item, and only in trial mode.
            if (menu.Count == 8 && !Guide.IsTrialMode)
            {
                menu.Remove( menu[7]);
            }

            // Up and down scroll the table only while it is centred. The menu does not read them
            // then because the sign is blurred.
            if (displayInfo.showingHighScores())
            {
                
                if (root.controller.Menu_Down_Pressed(gameTime))
                {
                    displayInfo.moveScoresDown();
                }
                else if (root.controller.Menu_Up_Pressed(gameTime))
                {
                    displayInfo.moveScoresUp();
                }
            }

            // Loads high scores when none are held yet and the save device is free.
            // renderHighScores reads Global.highScores, so it must be loaded before the high-score
            // page opens.
            if (Global.highScores == null && !Global.SaveDevice.IsBusy && signPost.hasFocus())
            {
                Global.loadHighScores(Guide.IsTrialMode);
            }


            root.controller.Update(gameTime);
        }


        /// <summary>
        /// Matches the chosen text against the menu entries by position, so the order in which
        /// startLoad adds items decides what each one does; Draw also checks the literal
        /// MultiPlayer text. Pages that slide in also blur the sign, which hands input from the
        /// menu to the panel.
        /// </summary>
        private void handleSelection(String selection)
        {
            if (selection == menu[0].text)
            {
                CurrentScreenState = ScreenState.Complete;
                root.nextScreen = SureShot.NextScreen.SinglePlayer;
            }
            else if (selection == menu[1].text)
            {
                // In trial mode, the multiplayer choice leads to the unlock page instead.
                if (Guide.IsTrialMode)
                {
                    displayInfo.showUnlock();
                    signPost.SwitchFocus();
                }
                else
                {
                    displayInfo.showMultiplayer();
                    signPost.SwitchFocus();
                }
            }
            else if (selection == menu[2].text)
            {
                displayInfo.showhighScores();
                signPost.SwitchFocus();
            }
            else if (selection == menu[3].text)
            {
                // The how-to-play page shown depends on whether root.controller's pad is a drum
                // kit.
                if (!root.controller.isDrumkit())
                    displayInfo.showHowToPlay();
                else
                    displayInfo.showHowToPlayDrums();
                signPost.SwitchFocus();
            }
            else if (selection == menu[4].text)
            {
                displayInfo.showOtherGames();
                signPost.SwitchFocus();
            }
            else if (selection == menu[5].text)
            {
                displayInfo.showCredits();
                signPost.SwitchFocus();
            }
            else if (selection == menu[6].text)
            {
                root.Exit();
            }
            else if(selection == menu[7].text)
            {
                root.UnlockGame(Gamer.SignedInGamers[root.controller.getIndex()], root.controller);
            }
            else
            {
                if (!displayInfo.isShowing())
                {
                    displayInfo.show();
                    signPost.SwitchFocus();
                }
            }
        }

        /// <summary>
        /// Returns at once. Content loads on a worker thread, and the screen reports Ready only
        /// when that thread is done.
        /// </summary>
        public override void Load()
        {
            loadThread = new Thread(new ThreadStart(startLoad));
            loadThread.Start();
        }

        /// <summary>
        /// Runs on the loader thread. Every field used by Update and Draw is assigned before
        /// CurrentScreenState becomes Ready, which is the last step.
        /// </summary>
        private void startLoad()
        {
            // The background starts sharp and the sign blurred; the focus timer swaps them after
            // one second.
            background = new Layer("titleScreen", "titleScreenBlur", Content, false);
            signPost = new Layer("titleScreenSign", "titleScreenSignBlur", Content, true);

            Global.ambiant = Content.Load<SoundEffect>("Title\\ambiant").CreateInstance();
            Global.click = Content.Load<SoundEffect>("Title\\Click");

            font = Content.Load<SpriteFont>("Title\\titleFont");


            pressStart = new Text("Press Start", font);

            menu = new List<Text>();
            detectedDrumsTexture = Content.Load<Texture2D>("Title\\detectDrums");
            detectedDrumsTrialTexture = Content.Load<Texture2D>("Title\\detectDrumsTrial");
            detectedDrumsMissingTexture = Content.Load<Texture2D>("Title\\detectDrumsMissing");

            menu.Add(new Text("Single Player", font));
            menu.Add(new Text("MultiPlayer", font));
            menu.Add(new Text("High Scores", font));
            menu.Add(new Text("How to Play", font));
            menu.Add(new Text("More Games", font));
            menu.Add(new Text("Credits", font));
            menu.Add(new Text("Exit", font));

            // The unlock entry is added last, so it is index 7 in trial mode. handleSelection and
            // Update rely on that index.
            if (Guide.IsTrialMode)
                menu.Add(new Text("Unlock Full Game", font));


            // DisplayInfo also builds its SpriteBatch and render targets here, on the loader
            // thread.
            displayInfo = new DisplayInfo(Content.Load<Texture2D>("Title\\arrow"), Content.Load<Texture2D>("Title\\howToPlay"), Content.Load<Texture2D>("Title\\howToPlayDrums"), Content.Load<Texture2D>("Title\\credits"), Content.Load<Texture2D>("Title\\otherGames"), Content.Load<Texture2D>("Title\\highScores"), Content.Load<Texture2D>("Title\\Multiplayer"), Content.Load<Texture2D>("Title\\unlock"), Content.Load<Video>("Title\\video"), font, players, this);

            //Play Amiant
            Global.ambiant.IsLooped = true;
            // Starts silent; Update raises the volume step by step.
            Global.ambiant.Volume = 0.0f;
            Global.ambiant.Play();

            // Each Player gets its own Controller for one pad, in pad order, matching the lobby
            // grid positions.
            players[0] = new Player(new Controller(PlayerIndex.One), Global.playerStatsBG, Global.playerScores, true);
            players[1] = new Player(new Controller(PlayerIndex.Two), Global.playerStatsBG, Global.playerScores, true);
            players[2] = new Player(new Controller(PlayerIndex.Three), Global.playerStatsBG, Global.playerScores, true);
            players[3] = new Player(new Controller(PlayerIndex.Four), Global.playerStatsBG, Global.playerScores, true);

            Global.players = players;

            // Forces a garbage collection once loading is finished.
            GC.Collect();

            CurrentScreenState = ScreenState.Ready;
        }
    }
}
