/*
 * Spawns spatter particles that arc upward, fall under gravity and land, then merges the landed
 * ones into a persistent image so they need not be drawn one by one. addSpatter queues Spatter
 * objects in the in-flight list. Update advances each one and moves landed particles into a
 * pending list. Once 100 are pending, renderSpatterMap draws the current image plus the pending
 * splats into the other of two render targets. Draw renders in-flight particles, pending splats
 * and the merged image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace SureShot
{
    public class SpatterManager
    {
        private GraphicsDevice GraphicsDevice;
        private SpriteBatch spriteBatch;

        /// <summary>
        /// Particles still moving; a particle leaves this list in the same Update that it lands.
        /// </summary>
        List<Spatter> spatter;
        /// <summary>
        /// Landed particles not yet merged into spatterMap; renderSpatterMap replaces this with an
        /// empty list.
        /// </summary>
        List<Spatter> spatterToDraw;

        Random rand = new Random();

        Texture2D[] textures;
        Texture2D[] splatTextures;

        SoundEffectInstance splat;

        /// <summary>
        /// Always refers to one of the two targets below; the other one receives the next merge,
        /// because a render target cannot be read while it is being drawn to.
        /// </summary>
        RenderTarget2D spatterMap;
        RenderTarget2D tempSpatterMap1;
        RenderTarget2D tempSpatterMap2;
        float layer = 0.54f;

        public SpatterManager(ContentManager Content, string dataLoc, GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;

            spriteBatch = new SpriteBatch(graphicsDevice);

            textures = new Texture2D[2];
            splatTextures = new Texture2D[textures.Length];

            textures[0] = Content.Load<Texture2D>(dataLoc + "fragment");
            textures[1] = Content.Load<Texture2D>(dataLoc + "blood");

            splatTextures[0] = Content.Load<Texture2D>(dataLoc + "fragmentSplat");
            splatTextures[1] = Content.Load<Texture2D>(dataLoc + "bloodSplat");

            splat = Content.Load<SoundEffect>(dataLoc + "splat").CreateInstance();

            tempSpatterMap1 = new RenderTarget2D(GraphicsDevice, SureShot.BackBufferWidth, SureShot.BackBufferHeight);            
            tempSpatterMap2 = new RenderTarget2D(GraphicsDevice, SureShot.BackBufferWidth, SureShot.BackBufferHeight);            
            spatterMap = tempSpatterMap1;
            spatter = new List<Spatter>();
            spatterToDraw = new List<Spatter>();

        }

        /// <summary>
        /// Clears target, copies oldTarget into it at the origin, and adds every pending splat on
        /// top. It then switches back to the back buffer and returns target so the caller can store
        /// it as the new spatterMap.
        /// </summary>
        RenderTarget2D renderSpatterMap(RenderTarget2D target, RenderTarget2D oldTarget)
        {
            GraphicsDevice.SetRenderTarget(target);
            GraphicsDevice.Clear(Color.Transparent);

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            spriteBatch.Draw(oldTarget, Vector2.Zero, Color.White);
            foreach (Spatter s in spatterToDraw) //Draw all the points.
                s.Draw(spriteBatch);
            
            spriteBatch.End();

            GraphicsDevice.SetRenderTarget(null);
            spatterToDraw = new List<Spatter>();
            return target;
        }

        public void addSpatter(int amountOfSpatter, Vector2 loc, float maxSize)
        {
            bool spin=true;
            // The first particle turns 10 to 14 degrees per update, since Random.Next excludes its
            // upper bound.
            float rotationSpeed = MathHelper.ToRadians(rand.Next(10, 15));

            int type = 1;

            for (int i = 0; i < amountOfSpatter; i++)
            {
                // Velocity is -8..7 on X and -25..-16 on Y, so each particle starts rising. Scale
                // clamps a 0..1 value into 0.2..maxSize. The landing row is 50 pixels above to 199
                // pixels below loc.Y. The flip index is 0, 1 or 2.
                spatter.Add(new Spatter
                (
                    loc,
                    new Vector2(rand.Next(-8, 8), rand.Next(-25,-15)),
                    textures[type],
                    splatTextures[type],
                    MathHelper.Clamp((float)rand.NextDouble(), 0.2f, maxSize),
                    rotationSpeed,
                    rand.Next((int)loc.Y - 50, (int)loc.Y + 200),
                    layer,
                    rand.Next(3),
                    splat
                ));
                // Later speeds are 4 to 10 degrees. Because spin flips after each particle, the
                // signs run +, +, -, +, - and so on.
                rotationSpeed = MathHelper.ToRadians(rand.Next(4, 11));
                if (spin == false)
                    rotationSpeed = -rotationSpeed;
                spin = !spin;

                if (layer >= 0.55f)
                    layer = 0.54f;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (Spatter s in spatter)
                s.Draw(spriteBatch);

            foreach (Spatter s in spatterToDraw)
                s.Draw(spriteBatch);

            // Depth 0.9999 places the merged image behind the particles' own depths.
            spriteBatch.Draw(spatterMap, Vector2.Zero, null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.9999f);
        }

        public void Update(GameTime gameTime)
        {
            for (int i=0; i < spatter.Count();i++)
            {
                spatter[i].Update(gameTime);
                if (spatter[i].destinationReached())
                {
                    spatterToDraw.Add(spatter[i]);
                    spatter.Remove(spatter[i]);
                    // Removing shifts the next particle into slot i, so stepping back keeps it
                    // from being skipped.
                    i--;
                }
            }
            // Merging only in batches of 100 means the two-target copy happens once per batch, not
            // once for each landing.
            if (spatterToDraw.Count >= 100)
            {
                if (spatterMap == tempSpatterMap1)
                    spatterMap = renderSpatterMap(tempSpatterMap2, tempSpatterMap1);
                else
                    spatterMap = renderSpatterMap(tempSpatterMap1, tempSpatterMap2);
            }
        }
    }

    
    /// <summary>
    /// One particle, which rotates and moves each update until it reaches its landing row. It then
    /// shows its grounded texture, and after 45 seconds it fades until it is complete.
    /// </summary>
    public class Spatter
    {
        private Vector2 loc, velocity;

        private float rotation;
        private float rotationSpeed;

        private int splatLoc;
        private bool complete = false, fadeOut = false, playedSound = false;

        private float layer;

        TimeSpan currentTime;
        TimeSpan ttl;
        Color color = Color.White;
        SpriteEffects se;

        private Texture2D texture;
        private Texture2D groundedTexture;

        private SoundEffectInstance splatSound;

        private float scale;

        public Spatter(Vector2 locIn, Vector2 velIn, Texture2D textureIn, Texture2D splatTextureIn, float scaleIn, float rotationSpeedIn, int splatLocIn, float layerIn, int flipImage, SoundEffectInstance splatSoundIn)
        {
            loc = locIn;
            layer = layerIn;
            velocity = velIn;
            scale = scaleIn;
            texture = textureIn;
            rotationSpeed = rotationSpeedIn;
            ttl = new TimeSpan(0, 0, 45); //Time to live.
            currentTime = new TimeSpan();
            groundedTexture = splatTextureIn;
            splatLoc = splatLocIn;
            splatSound = splatSoundIn;

            // Any other flipImage value leaves se at its default, SpriteEffects.None.
            if (flipImage == 0)
                se = SpriteEffects.None;
            else if (flipImage == 1)
                se = SpriteEffects.FlipVertically;
            else if (flipImage == 2)
                se = SpriteEffects.FlipHorizontally;

        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The particle counts as airborne while it is above its landing row or still rising;
            // otherwise it shows the unrotated grounded texture at its own layer.
            if (loc.Y < splatLoc || velocity.Y <= 0)
                spriteBatch.Draw(texture, loc, null, color, rotation, new Vector2(texture.Width / 2, texture.Height / 2), scale, se, 0.5f);
            else if (!Complete())
            {
                spriteBatch.Draw(groundedTexture, loc, null, color, 0f, new Vector2(texture.Width / 2, texture.Height / 2), scale, se, layer);
            }
        }

        public bool destinationReached()
        {
            // Exact equality works because Update clamps loc.Y to splatLoc, so a falling particle
            // stops exactly on that row.
            if (loc.Y == splatLoc && velocity.Y >= 0)
                return true;

            return false;
        }

        public void setComplete()
        {
            complete = true;
        }

        public void Update(GameTime gameTime)
        {
            currentTime += gameTime.ElapsedGameTime;
            if (currentTime >= ttl)
                fadeOut = true;

            if (loc.Y < splatLoc || velocity.Y <= 0)
            {
                rotation += rotationSpeed;
                loc += velocity;
                // Gravity adds 2 per update; for example, a Y velocity of -20 reaches 0 after 10
                // updates and then the particle falls.
                velocity.Y += 2;

                loc.Y = MathHelper.Clamp(loc.Y, -100, splatLoc);
            }
            // The sound instance is shared by every particle, so it is restarted only when it is
            // not already playing. Pitch takes the particle's scale.
            if (destinationReached() && !playedSound && splatSound != null)
            {
                playedSound = true;
                if (splatSound.State != SoundState.Playing)
                {
                    splatSound.Pitch = scale;
                    splatSound.Play();
                }
            }
            if (fadeOut)
            {
                // Starting from 255, A reaches 0 after 255 updates of fading, at which point the
                // check below marks the particle complete.
                color.A -= 1;
                color.B -= 1;
                color.G -= 1;
                color.R -= 1;
               
                if (color.A <= 0)
                {
                    complete = true;
                }
            }
        }

        public bool Complete()
        {
            // A particle also counts as finished once it is below the bottom of the back buffer.
            if (complete || loc.Y > SureShot.BackBufferHeight)
                return true;

            return false;
        }
    }
}
