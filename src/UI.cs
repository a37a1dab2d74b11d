/*
 * Draws the in-game HUD and runs the round's countdown. timeRemaining starts at Global.RoundTime
 * and counts down only after Start. Update subtracts each frame's elapsed time, ticks a clock
 * sound through the last seconds and stops at zero, which gameComplete then reports. addToTime
 * grants bonus seconds up to a cap. The two draw methods lay out score, high-score and time panels
 * inside the title-safe area, for one player or for several.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using EasyStorage;
namespace SureShot
{
    public class UI
    {
        #region Variables
        Texture2D score;
        Texture2D highScore;
        Texture2D time;

        SpriteFont font;
        Player player;

        TimeSpan timeRemaining = Global.RoundTime;

        SoundEffect clockPip;

        bool running = false;
        #endregion

        public UI( ContentManager content , Player playerIn)
        {
            score = content.Load<Texture2D>(@"UI\Single\score");
            highScore = content.Load<Texture2D>(@"UI\Single\HighScore");
            time = content.Load<Texture2D>(@"UI\Single\time");
            font = content.Load<SpriteFont>(@"UI\Single\font");
            clockPip = content.Load<SoundEffect>(@"UI\clock");
            player = playerIn;
        }

        public void DrawMultiPlayer( SpriteBatch spriteBatch, Player[] players)
        {
            // Each player's pre-rendered score panel goes left to right from the safe area's
            // top-left corner, starting where the previous panel's width ends.
            Vector2 posToDraw = new Vector2(SureShot.TileSafeZone.X, SureShot.TileSafeZone.Y);
            foreach (Player x in players)
            {
                spriteBatch.Draw(x.renderedScore, posToDraw, Color.White);
                posToDraw.X += x.renderedScore.Width;
            }
            spriteBatch.Draw(time, new Vector2(SureShot.TileSafeZone.Center.X - time.Width / 2, SureShot.TileSafeZone.Bottom - time.Height), null, Color.White, 0f, new Vector2(), 1, SpriteEffects.None, 0.1f);
            spriteBatch.DrawString(font, SureShot.formatTime(timeRemaining), new Vector2(SureShot.ScreenZone.Center.X + 12, SureShot.TileSafeZone.Bottom - time.Height + 6), Color.Black, 0f, new Vector2(), 1, SpriteEffects.None, 0.09f);
        }

        public void DrawSinglePlayer(SpriteBatch spriteBatch)
        {
            //score part
            spriteBatch.Draw(score, new Vector2(SureShot.TileSafeZone.X, SureShot.TileSafeZone.Y), null, Color.White, 0f, new Vector2(), 1, SpriteEffects.None, 0.1f);

            spriteBatch.DrawString(font, player.getScore().ToString(), new Vector2(SureShot.TileSafeZone.Left + 12, SureShot.TileSafeZone.Top + 15), Color.Black, 0, new Vector2(), 1f, SpriteEffects.None, 0.09f);
            spriteBatch.DrawString(font, "x" + player.getCombo().ToString(), new Vector2(SureShot.TileSafeZone.Left + 12, SureShot.TileSafeZone.Top + 90), Color.Black, 0, new Vector2(), 1f, SpriteEffects.None, 0.09f);

            //high score part
            spriteBatch.Draw(highScore, new Vector2(SureShot.TileSafeZone.Right, SureShot.TileSafeZone.Y), null, Color.White, 0f, new Vector2(score.Bounds.Right, 0), 1, SpriteEffects.None, 0.1f);
            // The high-score panel was drawn with its origin at the score texture's right edge.
            // That puts it left of the safe area's right edge by the score texture's width, and
            // this text uses the same offset.
            spriteBatch.DrawString(font, Global.highScores.getHighestScore().ToString(), new Vector2(SureShot.TileSafeZone.Right - score.Width + 12, SureShot.TileSafeZone.Top + 15), Color.Black, 0, new Vector2(), 1f, SpriteEffects.None, 0.09f);

            //time part
            spriteBatch.Draw(time, new Vector2(SureShot.ScreenZone.Center.X, SureShot.TileSafeZone.Y), null, Color.White, 0f, new Vector2(), 1, SpriteEffects.None, 0.1f);
            spriteBatch.DrawString(font, SureShot.formatTime(timeRemaining), new Vector2(SureShot.ScreenZone.Center.X + 12, SureShot.TileSafeZone.Y + 6), Color.Black, 0, new Vector2(), 1f, SpriteEffects.None, 0.09f);
        }

        public void Start()
        {
            running = true;
        }

        public bool gameComplete()
        {
            if (timeRemaining <= TimeSpan.Zero)
                return true;
            else
                return false;
        }

        public bool isRunning() { return running; }

        public void addToTime()
        {
            // Adds 5 seconds, capped at 2 minutes. For example, 1:57 becomes 2:00 rather than
            // 2:02.
            timeRemaining += new TimeSpan(0, 0, 5);

            if ( timeRemaining > new TimeSpan(0,2,0))
            {
                timeRemaining = new TimeSpan(0, 2, 0);
            }
        }

        public void Update(GameTime gameTime)
        {
            if (running)
            {
                // Pips when less than a minute remains and this frame's subtraction changes the
                // whole-seconds value to 5 or less. It sounds as the count enters 5, 4, 3, 2, 1
                // and 0. TimeSpan.Seconds truncates toward zero, so the last step below zero reads
                // 0 and stays silent.
                if (timeRemaining.Minutes == 0 && 
                    ( (timeRemaining - gameTime.ElapsedGameTime).Seconds <= 5 &&
                    (timeRemaining - gameTime.ElapsedGameTime).Seconds != timeRemaining.Seconds ) )
                {
                    clockPip.Play();
                }

                timeRemaining -= gameTime.ElapsedGameTime;
                if ( timeRemaining <= TimeSpan.Zero && running )
                {
                    // Clamps any overshoot so the display shows zero, and stops the countdown.
                    // Start must be called again to resume it.
                    timeRemaining = TimeSpan.Zero;
                    running = false;
                }
            }
        }

    }
}
