using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;



/// This file is used to display a set of text, to be displayed in the time before the intro video plays on the main menu screen.
/// It allows the developers to add their own comments to the proceeding, just for good measure.
/// Mainly has support for two strings: One string which is set up first, and is only a single line and the option of a second string which consists of two lines.
/// Has a countdown system to support what is displayed and for how long, and creates a fade in type effect for each text.


namespace SureShot
{
    /// <summary>
    /// The first line fades in at once, and a randomly chosen second line fades in after 3 seconds.
    /// After 7 seconds the screen hands over to the title menu.
    /// </summary>
    class SplashScreen : Screen
    {
        private SpriteFont font; //Font used for the text.

        private lineOfText firstLine, secondLine; //Creates two "lines" of text, states found further down the file.


        //Strings which can be displayed as the second line of text.
        //Nobody was harmed whilst making this file. Honest.
        private string[] possible = { "My cat died, but that was unrelated.", "We harmed voles instead.", 
                                      "Hahaha... but seriously, we've killed hundreds of them...", "We waited until we'd finished, then kicked one to death to celebrate.",
                                      "Although we did have my dads dog put down... True story.",
                                      "All proceeds go towards helping recently orphaned \nmoles (completely unrelated).", "...apart from Donald, his ears will never be the same again. :(",
                                      "For the really dangerous bits, we just cut the \nears off a few hamsters, then hurt them.",
                                      "They were high on morphine and couldn't feel a thing.", "Psychological torture doesn't count right?",
                                      "Ok, so we waterboarded some...",  "We're saving that for the squeakquel!",
                                      "Although several birthmarks were removed via surgery.",
                                      "...well a few, but for every one we killed we planted another two..."};


		private Random rand = new Random(); //Random number generator used for selecting our second string.

        /// <summary>
        /// This timer and timeToDisplay both count down from the screen's start, running side by
        /// side rather than one after the other.
        /// </summary>
        private TimeSpan timeToWait = new TimeSpan(0, 0, 3); //How long we should wait before starting the second line of text.
        private TimeSpan timeToDisplay = new TimeSpan(0,0,7); //How long the two text lines should display on screen.



		///<Summary>
		///Input the necessary parameters for this class.
		///</Summary>
        public SplashScreen(SureShot rootIn, ContentManager contentIn, string locIn, GraphicsDevice graphicsDeviceIn) : base(rootIn, contentIn, graphicsDeviceIn, locIn)
        {
            Load();
        }

        

        ///<Summary>
        ///Draws the individual lines of text to the screen.
        ///</Summary>
        public override void Draw(SpriteBatch spriteBatch)
        {

            firstLine.Draw(spriteBatch);
            secondLine.Draw(spriteBatch);
        }


        ///<Summary>
        ///Countdown timers are ised in the update loop, to determine how long to wait before starting on the second line as well as how long to display them before jumping to the main menu.
        ///</Summary>
        public override void Update(GameTime gameTime)
        {
            firstLine.Update(); //Run the update method in the first line object (Make it fade in).
            secondLine.Update(); // Another update function.


            //Display the second line firstly if necessary.
            /// Countdown to wait before we show the second line of text, not long enough to the second line to be seen but just for aesthetics purposes.
            if (timeToWait > TimeSpan.Zero)       
                timeToWait -= gameTime.ElapsedGameTime; 
            else                                   //After the timer has run out show the strings,
            {
                if (!secondLine.show)              // only if the second string of text is not already being shown. (shouldn't be the case but just in case.
                    secondLine.show = true;        //These show being set as true makes them fade into being shown on screen.
            }

            // Check the timers which determine how long the text should be shown for before moving onto the main menu.
            if (timeToDisplay > TimeSpan.Zero)
                timeToDisplay -= gameTime.ElapsedGameTime;
            else if (firstLine.show && secondLine.show)
            {
                // Both assignments are needed: one marks this screen finished, the other tells
                // root which screen comes next.
                CurrentScreenState = ScreenState.Complete; //Make sure the screen is shown as complete.
                root.nextScreen = SureShot.NextScreen.Title; //Switch to the main menu screen.
            }


        }

        

        ///<Summary>
        ///Load assests, as well as instantiating the objects used for the two lines.
        ///</Summary>
        public override void Load()
        {
            // Load is called from the constructor, so both lines exist before the first Update or
            // Draw.
            font = Content.Load<SpriteFont>("Fonts\\SplashScreen"); //Place your splashscreen font here.

            firstLine = new lineOfText("No moles were harmed during the making of this game...", font,true); //Create the first line object, states the original string to be shown on screen.
                                                //True is to signify that it is the first line, only really affects the Y location of it on screen.
            secondLine = new lineOfText(possible[rand.Next(possible.Length)], font); //Create the second line, by default is not shown and is placed where the first string would fit if it were a multiline string.


            firstLine.show = true; //Display the first line.

            
            
        }

        //Class determining the text and their location on screen.
        private class lineOfText
        {
            private string text; //The text to be drawn.
            private Vector2 loc; //Location for the text to be drawn.

            private SpriteFont font; //Font we're using.
            private Color color = Color.White; //Original colour for the text, transparent does not work as does not allow the fading effect to be used.

            public bool show = false; //Whether or not the object should be drawn yet.

            ///<Summary>
            ///Constructor method, determines the bare basics for the objects.
            ///</Summary>
            public lineOfText(string textIn, SpriteFont fontIn, bool firstString = false)
            {

                font = fontIn;

                text = textIn;

                // Transparent has every channel at zero. Raising all four channels together fades
                // the text in to white.
                color = Color.Transparent; //Make sure we start off transparent.


                Vector2 size = font.MeasureString(text); //Calculate how big our text will be on screen.
                // The first line's bottom edge sits on the screen's vertical centre, and the
                // second line starts there. For example, with a height of 720 and a text height of
                // 40, the first line starts at y 320 and the second at y 360.
                if (firstString)                         //If this is the first string, display it centred to the X and Y axis
                    loc = new Vector2(SureShot.BackBufferWidth / 2 - size.X / 2, SureShot.BackBufferHeight / 2 - size.Y);
                else                                     //Otherwise display it below the first string.
                    loc = new Vector2(SureShot.BackBufferWidth / 2 - size.X / 2, SureShot.BackBufferHeight / 2);
            }

            public void Draw(SpriteBatch spriteBatch)
            {
                // Drawn at depth 0.1.
                spriteBatch.DrawString(font, text, loc, color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.1f); //Draw the text.
            }

            public void Update()
            {
                // Stepping by 5 from 0 reaches 255 after exactly 51 updates, because 255 = 5 × 51.
                // At that point the A != 255 check stops the fade.
                if (show && color.A != 255) //If the string should be shown yet, and we're not fully visible:
                {
                    color.A = (byte)MathHelper.Clamp(color.A += 5, 0, 255);
                    
                    color.B = (byte)MathHelper.Clamp(color.B += 5, 0, 255);

                    color.R = (byte)MathHelper.Clamp(color.R += 5, 0, 255);

                    color.G = (byte)MathHelper.Clamp(color.G += 5, 0, 255);
                }
            }


        }

    }
}
