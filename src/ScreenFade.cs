/*
 * Runs a fade-to-black screen transition as a small state machine. startFade stores the incoming
 * screen and begins fadingOut, and Update darkens the overlay until it is opaque, then calls that
 * screen's Load. It then waits until the screen reports Ready or Running, swaps it into
 * root.currentScreen and fades back in before returning to idle. Draw paints the overlay whenever
 * the state is not idle.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace SureShot
{
    class ScreenFade
    {
        private SureShot root;
        private FadeState currentState = FadeState.idle;
        private Screen loadingScreen = null;

        /// <summary>
        /// The RGB channels stay zero and Update only changes A, so the overlay is always black at
        /// varying opacity.
        /// </summary>
        private Color alpha = new Color(0, 0, 0, 0);

        /// <summary>
        /// Speed at which the screen fades
        /// </summary>
        private byte fadeSpeed = 10;

        public ScreenFade(SureShot rootIn)
        {
            root = rootIn;
        }

        /// <summary>
        /// returns the nextScreen
        /// </summary>
        /// <returns></returns>
        public Screen getNextScreen()
        {
            // The pending screen is exposed only during FadingIn, once it has replaced the root's
            // current screen.
            if (currentState == FadeState.FadingIn)
            {
                return loadingScreen;
            }
            else return null;
        }

        /// <summary>
        /// Used for garbage collect
        /// </summary>
        public void removeScreenRef()
        {
            loadingScreen = null;
        }



        /// <summary>
        /// Returns the current state
        /// </summary>
        /// <returns></returns>
        public FadeState getCurrentState()
        {
            return currentState;
        }

        /// <summary>
        /// Starts fading
        /// </summary>
        public void startFade(Screen screenIn)
        {
            alpha = new Color(0, 0, 0, 0);
            loadingScreen = screenIn;
            currentState = FadeState.fadingOut;
        }

        /// <summary>
        /// Updates the screen
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (currentState == FadeState.fadingOut)
            {
                // The sum is an int before clamping, so it cannot wrap as a byte would: from 0 in
                // steps of 10 it reaches 250 after 25 updates, and 260 clamps to 255 on the 26th.
                alpha.A = (byte)MathHelper.Clamp(alpha.A + fadeSpeed, 0, 255);
                if (alpha.A == 255)
                {
                    currentState = FadeState.wait;
                    // Load runs only once the overlay is fully opaque, so the new screen loads
                    // hidden behind black.
                    loadingScreen.Load();
                }
            }

            else if (currentState == FadeState.wait)
            {
                if (loadingScreen.getCurrentState() == Screen.ScreenState.Ready || loadingScreen.getCurrentState() == Screen.ScreenState.Running)
                {
                    root.currentScreen = loadingScreen;
                    currentState = FadeState.FadingIn;
                }
            }

            else if (currentState == FadeState.FadingIn)
            {
                // This mirrors fading out: 255 falls to 5 after 25 updates, and -5 clamps to 0 on
                // the next.
                alpha.A = (byte)MathHelper.Clamp(alpha.A - fadeSpeed, 0, 255);
                if (alpha.A == 0)
                {
                    currentState = FadeState.idle;
                    // The screen becomes Running only after the overlay clears, and the reference
                    // is dropped so getNextScreen returns null again.
                    loadingScreen.CurrentScreenState = Screen.ScreenState.Running;
                    loadingScreen = null;
                }
            }
        }

        /// <summary>
        /// Draws the screen
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (currentState != FadeState.idle)
            {
                // The one-pixel texture is stretched over the whole back buffer and tinted by
                // alpha.
                spriteBatch.Draw(root.pixel, new Rectangle(0, 0, SureShot.BackBufferWidth, SureShot.BackBufferHeight), 
                    null, alpha);
            }
        }

        public enum FadeState
        {
            FadingIn,
            wait,
            fadingOut,
            idle
        };
    }
}
