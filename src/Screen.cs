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
    /// <summary>
    /// Base for all screens; subclasses override Load, Update and Draw and set CurrentScreenState
    /// to drive ScreenFade and the root.
    /// </summary>
    public class Screen
    {
        /// <summary>
        /// Content Manager
        /// </summary>
        protected ContentManager Content;

        protected GraphicsDevice graphicsDevice;

        protected SureShot root;

        protected string dataLoc;
        public ScreenState CurrentScreenState;

        /// <summary>
        /// The data location of the common screen images
        /// </summary>
        protected string commonDataLoc = "Skins\\Common\\";

        /// <summary>
        /// constuctor to initialize the screen
        /// </summary>
        public Screen(SureShot rootIn, ContentManager contentIn, GraphicsDevice graphicsDeviceIn, string locIn)
        {
            root = rootIn;
            Content = contentIn;
            graphicsDevice = graphicsDeviceIn;
            // New screens start Loading; the fade waits until a subclass moves them to Ready.
            CurrentScreenState = ScreenState.Loading;
            // Forms the skin folder from the name: "Field" gives Skins\Field\. An empty name gives
            // Skins\\.
            dataLoc = "Skins\\" + locIn + "\\";
        }

        /// <summary>
        /// Draws the screen
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch)
        {

        }

        /// <summary>
        /// updates the screen
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {

        }

        /// <summary>
        /// This is called when the screen is loaded
        /// </summary>
        public virtual void Load()
        {

        }

        public ScreenState getCurrentState()
        {
            return CurrentScreenState;
        }

        public void Start()
        {
            CurrentScreenState = ScreenState.Running;
        }

        /// <summary>
        /// Order of progress: Loading, then Ready after Load, Running once shown, Complete to ask
        /// the root for the next screen.
        /// </summary>
        public enum ScreenState
        {
            Loading,
            Ready,
            Running,
            Complete
        };
    }
}
