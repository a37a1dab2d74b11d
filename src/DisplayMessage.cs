/*
 * Queues short text messages and shows them one at a time as a sign that spins and grows in, holds
 * with a thud and a brief shake, then fades out while growing larger. addMessage fills the queue.
 * Update takes the next message whenever nothing is showing, has renderImage bake it onto the
 * background in a render target, then advances the animation once per call. Draw paints that
 * texture at the shaken position. reset puts the animation back to its starting state between
 * messages, and showStopSign empties the queue so its message appears at once.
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

namespace SureShot
{
    public class DisplayMessage
    {
        GraphicsDevice GraphicsDevice;
        SpriteBatch spriteBatch;


        /// <summary>
        /// This is the animation state for the current sign. rotation and scale change by a fixed
        /// step on each Update call, not by elapsed time, so the spin-in speed follows the frame
        /// rate.
        /// </summary>
        float rotation;
        float rotationStartValue;
        float scale;
        Vector2 posToDraw;
        Vector2 origin;
        Color color;

        /// <summary>
        /// These are the degrees turned and the scale gained per Update while the sign grows.
        /// Together they set how many calls the spin-in lasts: 1 / 0.05, about twenty.
        /// </summary>
        float rotationSpeed = 30;
        float scaleSpeed = 0.05f;

        TimeSpan timeToDisplay = new TimeSpan(0, 0, 0, 0, 500);
        TimeSpan currentDisplayTime = new TimeSpan();

        List<string> toDisplay = new List<string>(); //load up with messages here
        string currentString = "";

        RenderTarget2D toDraw;
        Texture2D messageBackground;
        SoundEffect thud;
        SoundEffect whistle;
        SpriteFont font;

        /// <summary>
        /// The shake offset is re-rolled whenever more than timePerShake has passed, but only
        /// during the first totalShakeTime of the hold. At 60 frames per second each frame exceeds
        /// 10 ms, so it re-rolls every frame.
        /// </summary>
        TimeSpan timePerShake = new TimeSpan(0, 0, 0, 0, 10);
        TimeSpan currentTimePerShake = new TimeSpan();

        TimeSpan totalShakeTime = new TimeSpan(0, 0, 0, 0, 150);
        TimeSpan currentTotalShakeTime = new TimeSpan();

        Vector2 shakeBy = new Vector2();

        int maxShake = 3;

        Random rand = new Random();

        /// <summary>
        /// messageDisplaying gates both Update's animation and Draw. thudPlayed limits the hold
        /// sounds to one play per message.
        /// </summary>
        bool messageDisplaying = false;
        bool thudPlayed = false;

        Texture2D final;

        SoundEffect getReady;
        SoundEffect go;
        SoundEffect gasp;
        SoundEffect ticktock;
        SoundEffect laugh;

        public DisplayMessage( Vector2 posToDrawIn , GraphicsDevice GraphicsDeviceIn, 
            Texture2D messageBackgroundIn , Texture2D stopIn , SpriteFont fontIn , 
            SoundEffect thudIn , SoundEffect whistleIn, SoundEffect getReadyIn , 
            SoundEffect goIn , SoundEffect gaspIn, SoundEffect ticktockIn , SoundEffect laughIn )
        {
            laugh = laughIn;
            gasp = gaspIn;
            ticktock = ticktockIn;
            getReady = getReadyIn;
            go = goIn;

            whistle = whistleIn;
            GraphicsDevice = GraphicsDeviceIn;
            spriteBatch = new SpriteBatch(GraphicsDeviceIn);
            messageBackground = messageBackgroundIn;
            posToDraw = posToDrawIn;
            font = fontIn;
            thud = thudIn;

            // Rotation and scaling pivot on the background's centre, so posToDraw is where the
            // sign's centre lands.
            origin = new Vector2(messageBackground.Width / 2, messageBackground.Height / 2);

            // One render target, sized to the background, is reused for every message, so
            // rendering the next message overwrites what final shows.
            toDraw = new RenderTarget2D(GraphicsDevice, messageBackground.Width, messageBackground.Height);

            //calculate the start rotation
            float currentScale = 1;
            // This loop counts the same 0.05 steps that Update uses to grow scale from 0 to 1,
            // winding rotationStartValue back 30 degrees per step. Update then adds 30 degrees per
            // growth step. The sign turns through more than one and a half turns and ends at, or
            // within one step of, zero rotation as it reaches full size.
            while( currentScale >= 0)
            {
                rotationStartValue -= MathHelper.ToRadians(rotationSpeed);
                currentScale -= scaleSpeed;
            }

            reset();
            
        }
        public void clearQueue()
        {
            toDisplay.Clear();
        }
        public void showStopSign()
        {
            // Drops the queued messages and cuts off the current one, so the stop message shows
            // immediately instead of waiting its turn.
            clearQueue();
            reset();
            whistle.Play(0.5f, -0.5f, 0);

            // These longer timings stay set on the instance, because reset only clears the running
            // counters.
            totalShakeTime = new TimeSpan(0, 0, 2);
            timeToDisplay = new TimeSpan(0, 0, 2);

            addMessage("TIME'S UP!");
            renderImage();
            messageDisplaying = true;
        }
        public bool messageQueueClear()
        {
            // Returns true only when nothing is queued and no sign is still animating, and that
            // includes its fade.
            if (toDisplay.Count() > 0 || messageDisplaying)
                return false;
            else
                return true;
        }

        private void reset()
        {
            rotation = rotationStartValue;
            color = Color.White;
            scale = 0;
            messageDisplaying = false;
            thudPlayed = false;

            currentDisplayTime = new TimeSpan();
            currentTimePerShake = new TimeSpan();
            currentTotalShakeTime = new TimeSpan();
        }

        public void renderImage()
        {
            // Needs at least one queued message. The message leaves the queue only after it has
            // been drawn.
            currentString = toDisplay[0];
            Vector2 stringSize = font.MeasureString(toDisplay[0]);
            float currentFontScale = 1f;

            // Shrinks the text in 0.1 steps until it fits inside the background with 50 pixels to
            // spare on each axis. For example, 600-wide text on a 450-wide background must be at
            // most 400 wide, which is first reached at scale 0.6 (360).
            while ( stringSize.X * currentFontScale > toDraw.Width - 50 || stringSize.Y * currentFontScale > toDraw.Height - 50 )
                currentFontScale -= 0.1f;

            GraphicsDevice.SetRenderTarget(toDraw);
            GraphicsDevice.Clear(Color.Transparent);

            // BackToFront sorting with depth 1 for the background and 0.9 for the text puts the
            // text on top.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            spriteBatch.Draw(messageBackground, new Vector2(), null, Color.White, 0, new Vector2(), 1, SpriteEffects.None, 1f);
            spriteBatch.DrawString(font, toDisplay[0], new Vector2(toDraw.Bounds.Center.X, toDraw.Bounds.Center.Y), Color.Black, 0, stringSize / 2, currentFontScale, SpriteEffects.None, 0.9f);

            spriteBatch.End();


            // Restores the back buffer so that later drawing goes to the screen again.
            GraphicsDevice.SetRenderTarget(null);

            toDisplay.RemoveAt(0);

            final = toDraw;
            messageDisplaying = true;
        }
        public void addMessage(string message)
        {
            if ( !toDisplay.Contains(message))
                toDisplay.Add(message);
        }
        public void Update(GameTime gameTime)
        {
            // The next message is picked up only after the previous one has fully faded and been
            // reset.
            if (toDisplay.Count != 0 && messageDisplaying == false)
            {
                renderImage();
            }

            if (messageDisplaying)
            {
                if (scale < 1)
                {
                    scale += scaleSpeed;
                    rotation += MathHelper.ToRadians(rotationSpeed);
                }

                else if (currentDisplayTime < timeToDisplay)
                {
                    // Plays the thud once, on the first hold frame, plus an extra sound chosen by
                    // exact match on the message text.
                    if (!thudPlayed)
                    {
                        thud.Play();
                        if (currentString == "Get Ready...")
                            getReady.Play(1, 0.9f, -0.5f);
                        else if (currentString == "GO!")
                            go.Play(1, 0.9f, 0.5f);
                        else if (currentString == "Time Extended!")
                            ticktock.Play(0.5f, 0, 0);
                        else if (currentString == "Don't Shoot Rabbits!")
                            gasp.Play(0.2f, 0, 0);
                        else if (currentString == "Combo Reset!")
                            laugh.Play(0.5f, 0.7f, 0);

                        thudPlayed = true;
                    }

                    currentDisplayTime += gameTime.ElapsedGameTime;
                    currentTimePerShake += gameTime.ElapsedGameTime;
                    currentTotalShakeTime += gameTime.ElapsedGameTime;

                    // The hold and shake counters advance together, so with the default timings
                    // shaking happens only in the first 150 ms of the 500 ms hold.
                    if (currentTotalShakeTime < totalShakeTime && currentTimePerShake > timePerShake)
                    {
                        currentTimePerShake = new TimeSpan();
                        // Random.Next excludes its upper bound, so each axis gets an offset from
                        // -3 to 2 pixels.
                        shakeBy = new Vector2(rand.Next(-maxShake, maxShake), rand.Next(-maxShake, maxShake));
                    }

                }
                else if (color.A > 0)
                {
                    // All four channels drop by 15 per Update. Starting from 255, the sign reaches
                    // zero after 17 calls, while scale grows by 0.1 each call and ends about 1.7
                    // larger.
                    byte toColor = 15;

                    color.A = (byte)MathHelper.Clamp(color.A - toColor, 0, 255);
                    color.B = (byte)MathHelper.Clamp(color.B - toColor, 0, 255);
                    color.R = (byte)MathHelper.Clamp(color.R - toColor, 0, 255);
                    color.G = (byte)MathHelper.Clamp(color.G - toColor, 0, 255);
                    scale += 0.1f;

                }
                else
                    reset();
            }

        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (messageDisplaying)
            {
                // The colour's shrinking channels produce the fade-out, and shakeBy adds the most
                // recent shake offset.
                spriteBatch.Draw(final, posToDraw + shakeBy, null, color, rotation, origin, scale, SpriteEffects.None, 0.3f);
            }
        }
    }
}
