/*
 * Runs one hole of the gallery: a mole or rabbit sprite rises from the bottom of its own render
 * target, waits, then sinks, and the player's shots are scored against that motion. Every visual
 * change is baked by renderImage into finalImage, which Draw then places, scaled and centred,
 * through the caller's SpriteBatch. Update drives the rise, hold and fall, ages bullet holes and
 * the cross, and runs a short shake, while shootAtTarget classifies each shot and restarts the
 * hold on a hit. Escapes are latched by Update and read once through targetEscaped.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SureShot
{
    /// <summary>
    /// Represents an individual location in the shooting gallery. This contains the texture stored withinthis location and the functionality
    /// for shooting or this target. When the image is blank, drawing this object is unnecessary
    /// </summary>
    public class TargetLoc
    {
        /// <summary>
        /// shootAtTarget returns Hit, Miss, Already_Hit or Rabbit. An escape is reported through
        /// targetEscaped rather than as Escaped.
        /// </summary>
        public enum Target_Result
        {
            Hit,
            Miss,
            Escaped,
            Already_Hit,
            Rabbit
        };

        public enum Target_Type
        {
            Mole,
            Rabbit
        };

        /// <summary>
        /// Picked by ShowTarget. A Rabbit type sends shots down the Rabbit branch of shootAtTarget.
        /// </summary>
        public Target_Type type;

        GraphicsDevice GraphicsDevice;
        SpriteBatch spriteBatch;

        /// <summary>
        /// target points at mole or rabbit, each a sprite sheet whose frames are backImage-sized:
        /// columns are variants, row 0 is the normal pose and row 1 the hit pose.
        /// </summary>
        Texture2D backImage, frontImage;
        Texture2D mole, rabbit;
        Texture2D target;
        Texture2D cross, bulletHole;
        /// <summary>
        /// Centre of the frame raised by 35 px. Bullet holes and the cross are drawn there.
        /// </summary>
        Vector2 bulletLoc;

        /// <summary>
        /// Same size as backImage, and holds the composed picture that Draw shows.
        /// </summary>
        RenderTarget2D finalImage;
        /// <summary>
        /// Y runs from 0, fully raised, to finalImage.Bounds.Bottom, fully hidden. isShowing is
        /// true for any Y short of the bottom.
        /// </summary>
        Vector2 targetPos;
        /// <summary>
        /// showTarget asks for the sprite to rise or stay up. shot marks this appearance as
        /// settled, either by a hit or by a reported escape.
        /// </summary>
        bool showTarget, shot;

        /// <summary>
        /// timeToWait is how long the sprite stays at the top, and currentTime counts up to it.
        /// </summary>
        TimeSpan timeToWait, currentTime;

        Vector2 locToDraw;
        float scale, layer;

        SoundEffect error;

        Rectangle areaToDraw;
        /// <summary>
        /// Number of columns in the current sheet, by integer division: a 600 px sheet over a 200
        /// px back image gives 3, so areaToDraw.X is 0, 200 or 400.
        /// </summary>
        int frames;

        List<BulletHole> bulletHoles = new List<BulletHole>();
        /// <summary>
        /// Random.Next excludes its upper bound, so hole offsets fall in -20..19 px on each axis.
        /// </summary>
        int maxOffset = 20;

        /// <summary>
        /// Cross countdown. Zero means the cross is hidden.
        /// </summary>
        TimeSpan showCross = new TimeSpan();

        //Detects if this is the first image being rendered
        bool firstImageRendered = false;
        /// <summary>
        /// Set when a target sinks unshot and cleared by targetEscaped, so each escape reads true
        /// once.
        /// </summary>
        bool reportTargetMissed = false;

        Random rand = new Random();

        //Used in targetshake only.
        bool shakeTarget = false;
        /// <summary>
        /// Every 25 ms during a 250 ms shake, the image gets a new offset of -3..2 px per axis,
        /// then returns to zero.
        /// </summary>
        int maxShakeBy = 3;
        TimeSpan maxShakeTime = new TimeSpan(0, 0, 0, 0, 250);
        TimeSpan shakeFreq = new TimeSpan(0, 0, 0, 0, 25);
        TimeSpan currentShakeFreq = new TimeSpan();
        TimeSpan currentShakeTime = new TimeSpan();
        Vector2 shakeBy = new Vector2(0, 0);
        
        public TargetLoc(Texture2D biIn, Texture2D fiIn, Texture2D targetIn, Texture2D rabbitIn, Texture2D bulletHoleIn, Texture2D crossIn, SoundEffect errorIn, Vector2 locToDrawIn, float scaleIn, float layerIn, GraphicsDevice GraphicsDeviceIn)
        {
            error = errorIn;
            backImage = biIn;
            frontImage = fiIn;
            layer = layerIn;
            bulletHole = bulletHoleIn;
            cross = crossIn;
            GraphicsDevice = GraphicsDeviceIn;
            spriteBatch = new SpriteBatch(GraphicsDeviceIn);
            rabbit = rabbitIn;
            mole = targetIn;

            target = mole;

            finalImage = new RenderTarget2D(GraphicsDevice, backImage.Width, backImage.Height);
            targetPos = new Vector2(0, finalImage.Bounds.Bottom);

            // Starting with shot true keeps Update from reporting an escape before the first
            // ShowTarget.
            shot = true;
            showTarget = false;

            locToDraw = locToDrawIn;
            scale = scaleIn;

            frames = target.Width / backImage.Width;
            // Random column in row 0.
            areaToDraw = new Rectangle(backImage.Width * rand.Next(frames), 0, backImage.Width, backImage.Height);

            bulletLoc = new Vector2(areaToDraw.Width/2, areaToDraw.Height/2 - 35);

            type = Target_Type.Mole;
        }

        /// <summary>
        /// Shows the target, teasing the player by making them want to shoot it
        /// </summary>
        public void ShowTarget(TimeSpan timeToWaitIn)
        {
            // Next(5) gives 0..4, so about one appearance in five is a rabbit.
            int s = rand.Next(5);

            if (s == 0)
            {
                target = rabbit;
                frames = target.Width / backImage.Width;
                type = Target_Type.Rabbit;
            }
            else
            {
                target = mole;
                frames = target.Width / backImage.Width;
                type = Target_Type.Mole;
            }

            //Sets this to false so we know it's showing
            shot = false;
            showTarget = true;

            // New random column from row 0 of the chosen sheet. frames is recomputed first because
            // the two sheets can differ in width.
            areaToDraw = new Rectangle(backImage.Width * rand.Next(frames), 0, backImage.Width, backImage.Height);

            // Only sets flags. The rise happens over later Update calls.
            timeToWait = timeToWaitIn;
        }

        public void renderImage()
        {
            GraphicsDevice.SetRenderTarget(finalImage);
            GraphicsDevice.Clear(Color.Transparent);
            // Immediate mode draws in call order and ignores the depth arguments, so the stack is
            // back image, sprite, bullet holes, cross, then the front image covering the lower
            // edge of a sprite still rising.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            spriteBatch.Draw(backImage, new Vector2(0, 0), null, Color.White, 0.0f, new Vector2(0, 0), 1f, SpriteEffects.None, 1.0f);
            spriteBatch.Draw(target, targetPos, areaToDraw, Color.White, 0.0f, new Vector2(0, 0), 1f, SpriteEffects.None, 0.5f);

            float t = 0.4f;
            foreach (BulletHole b in bulletHoles)
            {
                // Rotated about the centre of the shared bullet hole texture and placed at
                // bulletLoc plus the hole's random offset.
                spriteBatch.Draw(b.bulletHole, b.bulletLoc + b.bulletLocOffset, null, b.bulletHoleColor, b.bulletHoleRotation, new Vector2(bulletHole.Width / 2, bulletHole.Height / 2), 1f, SpriteEffects.None, t);
                t += 0.0001f;
            }

            if(showCross != TimeSpan.Zero)
                spriteBatch.Draw(cross, bulletLoc, null, Color.White, 0.0f, new Vector2(cross.Width / 2, cross.Height / 2), 1f, SpriteEffects.None, .5f);

            // Aligned to the bottom of the render target.
            spriteBatch.Draw(frontImage, new Vector2(0, finalImage.Bounds.Bottom - frontImage.Height), null, Color.White, 0.0f, new Vector2(0, 0), 1f, SpriteEffects.None, 0.0f);
            spriteBatch.End();

            // Restores the back buffer so later drawing goes to the screen.
            GraphicsDevice.SetRenderTarget(null);
        }

        public Texture2D getImage()
        {
            return finalImage;
        }

        public float getScale()
        {
            return scale; 
        }

        public Target_Result shootAtTarget(Color colorIn, bool toShowCross)
        {
            // Every shot leaves a hole, whatever the result.
            bulletHoles.Add(new BulletHole(bulletHole, colorIn, bulletLoc, new Vector2(rand.Next(-maxOffset, maxOffset), rand.Next(-maxOffset, maxOffset)), MathHelper.ToRadians(rand.Next(360))));

            // Checked first, so a raised rabbit returns Rabbit on every shot, including after it
            // has been hit. The cross and sound appear only when toShowCross is set.
            if (type == Target_Type.Rabbit && isShowing())
            {
                shot = true;
                // Snapping to the top and zeroing currentTime keeps the hit pose up for the full
                // timeToWait before it sinks.
                targetPos.Y = 0f;
                showTarget = true;
                currentTime = TimeSpan.Zero;
                //Sets the "mallet down" texture
                areaToDraw = new Rectangle(backImage.Width * rand.Next(frames), backImage.Height, backImage.Width, backImage.Height);

                shakeTarget = true;
                if (toShowCross)
                    displayCross();
                renderImage();

                return Target_Result.Rabbit;
            }
            else if (targetPos.Y != finalImage.Bounds.Bottom && shot == false)
            {
                // Reached only for a mole anywhere above the bottom that has not been shot.
                // Setting shot here also stops an escape from being reported.
                shot = true;
                targetPos.Y = 0f;
                showTarget = true;
                currentTime = TimeSpan.Zero;
                //Sets the "mallet down" texture
                areaToDraw = new Rectangle(backImage.Width * rand.Next(frames), backImage.Height, backImage.Width, backImage.Height);
                
                shakeTarget = true;
                renderImage();
                return Target_Result.Hit;
            }
            else if (showTarget == true && shot == true)
            {
                // Still up after being hit: it only shakes again.
                shakeTarget = true;
                renderImage();
                return Target_Result.Already_Hit;
            }
            else
            {
                // Reached when the hole is fully down, or when the sprite is sinking after its
                // hold, since showTarget is then false.
                renderImage();

                return Target_Result.Miss;
            }
        }

        private void displayCross()
        {
            // The cross shows for 500 ms, and the sound plays at half volume.
            showCross = new TimeSpan(0, 0, 0, 0, 500);
            error.Play(.5f, 0, 0);
        }


        //Checks to see if this target was generated, but not successfully hit
        public bool targetEscaped()
        {
            if (reportTargetMissed)
            {
                reportTargetMissed = false;
                return true;
            }
            else
                return false;
        }

        public bool isShowing()
        {
            if (targetPos.Y != finalImage.Bounds.Bottom)
                return true;
            else
                return false;
        }



        /// <summary>
        /// Drawing the target will be different than drawing the back image since it is
        /// positioned differently on the screen.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, bool highlight)
        {
            // Both branches draw about the image centre at locToDraw plus the shake offset. An
            // unhighlighted hole is tinted grey.
            if(highlight)   
                spriteBatch.Draw(finalImage, locToDraw + shakeBy, null, Color.White, 0.0f, new Vector2(finalImage.Width / 2, finalImage.Height / 2), scale, SpriteEffects.None, layer);
            else
                spriteBatch.Draw(finalImage, locToDraw + shakeBy, null, Color.Gray, 0.0f, new Vector2(finalImage.Width / 2, finalImage.Height / 2), scale, SpriteEffects.None, layer);
        }


        public Vector2 getCenter()
        {
            return locToDraw;
        }

        public void Update(GameTime gameTime)
        {
            //Renders the initial image so we prevent the bullet hole effect
            if (!firstImageRendered)
            {
                // Renders once before anything else so finalImage has content before the first
                // shot or Draw.
                renderImage();
                firstImageRendered = true;
            }

            //If the target is showing, bring it up slowly
            if (showTarget == true && targetPos.Y != 0)
            {
                // Moves 10 px per Update, not per elapsed time: a 200 px high image takes 20
                // updates to rise.
                targetPos.Y = MathHelper.Clamp(targetPos.Y -= 10, 0, finalImage.Bounds.Bottom);
                renderImage();
            }
            else if (showTarget == true && targetPos.Y == 0 && currentTime < timeToWait)
                currentTime += gameTime.ElapsedGameTime;
            else if (showTarget == true && currentTime >= timeToWait)
            {
                // The hold is over. Clearing showTarget starts the descent on the next Update.
                showTarget = false;
                currentTime = TimeSpan.Zero;
            }
            else if (showTarget == false && targetPos.Y != finalImage.Bounds.Bottom)
            {
                // Sinks 10 px per Update until clamped at the bottom.
                targetPos.Y = MathHelper.Clamp(targetPos.Y += 10, 0, finalImage.Bounds.Bottom);
                renderImage();
            }
            else if (showTarget == false && shot == false && targetPos.Y == finalImage.Bounds.Bottom)
            {
                //Player missed this target!
                reportTargetMissed = true;
                shot = true; //Prevents false positives from being caught
            }

            if (showCross != TimeSpan.Zero)
            {
                // Counts down. On expiry the image is rendered once more without the cross.
                showCross -= gameTime.ElapsedGameTime;
                if (showCross <= TimeSpan.Zero)
                {
                    showCross = TimeSpan.Zero;
                    renderImage();
                }
            }

            // Shake and bullet holes update on every call, whatever the sprite's state.
            updateShakeTarget(gameTime);
            updateShowBullet(gameTime);
        }

        private void updateShowBullet(GameTime gameTime)
        {
            foreach (BulletHole b in bulletHoles)
                b.Update(gameTime);

            //Removes ALL completed bulletholes. This is a bit messy and will not work with different type of effects!
            for (int x = 0; x < bulletHoles.Count ; x++)
            {
                // Removing at x shifts the next entry into x before the loop moves on, so a second
                // finished hole directly after it waits for the next Update.
                if (bulletHoles[x].Complete())
                {
                    bulletHoles.Remove(bulletHoles[x]);
                    // Re-renders so the removed hole disappears from finalImage.
                    renderImage();
                }
            }
        }

        private void updateShakeTarget(GameTime gameTime)
        {
            if (shakeTarget)
            {
                // shakeBy only changes placement in Draw, so finalImage is not re-rendered while
                // shaking.
                currentShakeFreq += gameTime.ElapsedGameTime;

                if (currentShakeFreq >= shakeFreq)
                {
                    currentShakeFreq = TimeSpan.Zero;
                    shakeBy.X = rand.Next(-maxShakeBy, maxShakeBy);
                    shakeBy.Y = rand.Next(-maxShakeBy, maxShakeBy);
                }

                currentShakeTime += gameTime.ElapsedGameTime;

                if (currentShakeTime >= maxShakeTime)
                {
                    shakeTarget = false;
                    currentShakeTime = TimeSpan.Zero;
                    shakeBy = new Vector2(0, 0);
                }
            }
        }


        /// <summary>
        /// One shot mark, with texture, tint, position, offset and rotation fixed at creation and a
        /// 200 ms lifetime counted down by Update.
        /// </summary>
        class BulletHole
        {
            public Texture2D bulletHole;
            public Vector2 bulletLoc, bulletLocOffset;
            public Color bulletHoleColor;
            public float bulletHoleRotation;

            TimeSpan currentShowBullet = new TimeSpan(0,0,0,0,200);

            public BulletHole(Texture2D bulletHoleIn, Color colorIn, Vector2 bulletLocIn, Vector2 offset, float rotationIn)
            {
                bulletHole = bulletHoleIn;
                bulletHoleColor = colorIn;
                bulletLoc = bulletLocIn;
                bulletLocOffset = offset;
                bulletHoleRotation = rotationIn;
            }

            public void Update(GameTime gameTime)
            {
                currentShowBullet -= gameTime.ElapsedGameTime;
            }

            public bool Complete()
            {
                if (currentShowBullet <= TimeSpan.Zero)
                    return true;

                return false;
            }
        }
    }   
}
