/*
 * Builds an end-of-round results panel in a render target and slides it down from above the screen
 * to the centre, then saves player data. For one player, showResults first folds this game into
 * the lifetime totals and the high-score table. renderImage then draws a table comparing this game
 * with the previous best and writes any new bests back. For multiplayer, showMPResults ranks the
 * players by score and draws one row each. Update moves the panel 50 pixels per call and, once it
 * has arrived, saves stats and then high scores on separate calls.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SureShot
{
    public class ResultsScreen
    {
        GraphicsDevice GraphicsDevice;
        SpriteBatch spriteBatch;
        Texture2D Background;
        SpriteFont font;
        Player player;

        bool show = false;
        Vector2 currentLoc;
        Vector2 onScreen;

        RenderTarget2D finalResultsScreen;
        /// <summary>
        /// Holds the position returned by the high-score table for this game. renderImage treats
        /// any value above zero as a placing.
        /// </summary>
        int highScorePos = -1;
        bool statsSaved = false;
        bool highScoreSaved = false;

        public ResultsScreen(GraphicsDevice GraphicsDeviceIn, Texture2D bgIn, SpriteFont fontIn, Player playerIn)
        {
            GraphicsDevice = GraphicsDeviceIn;
            spriteBatch = new SpriteBatch(GraphicsDeviceIn);
            Background = bgIn;
            font = fontIn;
            player = playerIn;
            // Centres the panel on the back buffer. It starts directly above the top edge at the
            // same X.
            onScreen = new Vector2( (SureShot.BackBufferWidth / 2) - (Background.Width / 2) ,
                ( SureShot.BackBufferHeight / 2 ) - ( Background.Height / 2 ) );

            currentLoc = new Vector2( onScreen.X, - Background.Height );
            finalResultsScreen = new RenderTarget2D(GraphicsDevice, Background.Width, Background.Height);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Draws whatever the render target holds, whether or not show is set.
            spriteBatch.Draw(finalResultsScreen, currentLoc, null, Color.White, 0, new Vector2(), 1, SpriteEffects.None, 0.01f);
        }

        public void Update( bool singlePlayer )
        {
            if (currentLoc.Y < onScreen.Y)
            {
                // Clamping to onScreen.Y stops the panel exactly on target, which isComplete's
                // equality check relies on. For example, a 400-high panel on a 720-high buffer
                // starts at -400, reaches 150 after 11 steps and lands on 160 on the 12th.
                currentLoc.Y = MathHelper.Clamp(currentLoc.Y + 50, currentLoc.Y, onScreen.Y);
            }
            else if (!statsSaved && Global.SaveDevice.IsReady && singlePlayer)
            {
                // Runs only once the panel has landed. Because of the else chain, stats and high
                // scores save on separate Update calls, each only once thanks to its flag and only
                // when the save device is ready.
                player.SaveStats();
                statsSaved = true;
            }
            else if (!highScoreSaved && Global.SaveDevice.IsReady && singlePlayer)
            {
                // Writes the whole shared high-score table, which UpdateBest has already added
                // this game to.
                Global.Save(Global.fileName_HighScores, Global.highScores, typeof(HighScores));
                highScoreSaved = true;
            }
        }

        public void showResults()
        {
            // UpdateBest must run first, because renderImage prints the totals it updates and the
            // highScorePos it sets.
            UpdateBest();
            renderImage();
            show = true;
        }
        public void showMPResults( Player[] players )
        {
            renderMPImage(players);
            show = true;
        }
        private void renderMPImage( Player[] players )
        {
            Player[] sortedPlayers = sortPlayers(players);
            Vector2 posToDraw = new Vector2(150, 120);
            GraphicsDevice.SetRenderTarget(finalResultsScreen);
            GraphicsDevice.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            spriteBatch.Draw(Background, Vector2.Zero, Color.White);
            for (int x = 0; x < sortedPlayers.Length; x++)
            {
                // Non-participants are sorted to the end and skipped here, so the printed ranks 1,
                // 2, 3 stay contiguous. Rows are 80 pixels apart, with fixed offsets for rank,
                // picture, tag and score.
                if (sortedPlayers[x].playingMultiplayer)
                {
                    spriteBatch.DrawString(font, (x + 1).ToString(), posToDraw, Color.Black);
                    spriteBatch.Draw(sortedPlayers[x].gamerPic, posToDraw + new Vector2(70, 0), Color.White);
                    spriteBatch.DrawString(font, sortedPlayers[x].gamer.Gamertag, posToDraw + new Vector2(170, 0), Color.Black);
                    spriteBatch.DrawString(font, sortedPlayers[x].currentGame.score.ToString(), posToDraw + new Vector2(590, 0), Color.Black);
                    posToDraw.Y += 80;
                }
            }

            spriteBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        private Player[] sortPlayers( Player[] unsorted )
        {
            // Performs an insertion sort into a new array, descending by score, with players in
            // the multiplayer game placed ahead of those who are not.
            Player[] sorted = new Player[unsorted.Length];

            for (int i = 0; i < unsorted.Length; i++)
            {
                for (int x = 0; x < sorted.Length; x++)
                {
                    if (sorted[x] == null)
                    {
                        sorted[x] = unsorted[i];
                        break;
                    }
                    else if (unsorted[i].currentGame.score > sorted[x].currentGame.score && unsorted[i].playingMultiplayer || !sorted[x].playingMultiplayer && unsorted[i].playingMultiplayer)
                    {
                        // A participant goes in ahead of a slot holding a lower score or a
                        // non-participant, since && binds tighter than ||. Entries shift right by
                        // one, which overwrites only the trailing empty slot. Equal scores keep
                        // their arrival order. For example, scores 10, 30, 20 give [10], then [30,
                        // 10], then [30, 20, 10].
                        for (int y = sorted.Length - 1; y > x; y--)
                        {
                            sorted[y] = sorted[y - 1];
                        }

                        sorted[x] = unsorted[i];
                        break;
                    }
                }
            }
            return sorted;
        }

        private void UpdateBest()
        {
            // Adds this game's kills and play time to the lifetime totals kept in the player's
            // best record.
            player.getBest().totalMolesKilled += player.getCurrentScores().molesKilled;
            player.getBest().addToTime(player.getCurrentScores().timePlayed);

            // addScore inserts into the shared table, and its return value is kept for the results
            // text.
            highScorePos = Global.highScores.addScore(player.gamer.Gamertag, player.getCurrentScores().score, player.getCurrentScores().molesKilled);
        }

        public bool isShowing()
        {
            return show;
        }

        public bool isComplete()
        {
            return currentLoc == onScreen;
        }

        private void renderImage()
        {
            string trialModeString = "Trial Mode";
            int topLine = 100;
            int leftLine = 60;
            // The grid is indexed [column][row]. Columns hold labels, this game and the previous
            // best. Row 0 is the header, and rows 1 to 3 are score, max combo and moles killed.
            ToWrite[][] gridToWrite = new ToWrite[3][];
            gridToWrite[0] = new ToWrite[4];
            gridToWrite[1] = new ToWrite[4];
            gridToWrite[2] = new ToWrite[4];
            int[] columnWidths = new int[3];

            gridToWrite[0][0] = new ToWrite(font, "" );
            gridToWrite[1][0] = new ToWrite(font, "This Game    ");
            gridToWrite[2][0] = new ToWrite(font, "Prev Best");

            gridToWrite[0][1] = new ToWrite(font, "Score: ");
            gridToWrite[1][1] = new ToWrite(font, player.getCurrentScores().score.ToString());
            if (!Guide.IsTrialMode)
                gridToWrite[2][1] = new ToWrite(font, player.getBest().score.ToString() );
            else
                gridToWrite[2][1] = new ToWrite(font, trialModeString);
            // The previous-best text is captured above before a tie or better is written back, so
            // the table still shows the old value. This game's cell turns green on a tie or better
            // and red otherwise.
            if (player.getCurrentScores().score >= player.getBest().score)
            {
                gridToWrite[1][1].colour = Color.Green;
                player.getBest().score = player.getCurrentScores().score;
            }
            else
                gridToWrite[1][1].colour = Color.Red;

            gridToWrite[0][2] = new ToWrite(font, "Max Combo: ");
            gridToWrite[1][2] = new ToWrite(font, player.getCurrentScores().maxCombo.ToString());
            if (!Guide.IsTrialMode)
                gridToWrite[2][2] = new ToWrite(font, player.getBest().maxCombo.ToString());
            else
                gridToWrite[2][2] = new ToWrite(font, trialModeString);
            if (player.getCurrentScores().maxCombo >= player.getBest().maxCombo)
            {
                gridToWrite[1][2].colour = Color.Green;
                player.getBest().maxCombo = player.getCurrentScores().maxCombo;
            }
            else
                gridToWrite[1][2].colour = Color.Red;

            gridToWrite[0][3] = new ToWrite(font, "Moles Killed: ");
            gridToWrite[1][3] = new ToWrite(font, player.getCurrentScores().molesKilled.ToString());
            if (!Guide.IsTrialMode)
                gridToWrite[2][3] = new ToWrite(font, player.getBest().molesKilled.ToString());
            else
                gridToWrite[2][3] = new ToWrite(font, trialModeString);
            if (player.getCurrentScores().molesKilled >= player.getBest().molesKilled)
            {
                gridToWrite[1][3].colour = Color.Green;
                player.getBest().molesKilled = player.getCurrentScores().molesKilled;
            }
            else
                gridToWrite[1][3].colour = Color.Red;

            // Each column is as wide as its widest measured string, and the next column starts 5
            // pixels past it.
            for (int c = 0; c < columnWidths.Length; c++)
            {
                columnWidths[c] = getColumnWidth(c, gridToWrite);
            }

            Vector2 posToWriteAt = new Vector2(leftLine, topLine);
            GraphicsDevice.SetRenderTarget(finalResultsScreen);
            GraphicsDevice.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            spriteBatch.Draw(Background, Vector2.Zero, Color.White);
            for (int i = 0; i < gridToWrite.Length; i++)
            {
                for (int x = 0; x < gridToWrite[i].Length; x++)
                {
                    spriteBatch.DrawString(font, gridToWrite[i][x].text, posToWriteAt, gridToWrite[i][x].colour);
                    // Every row advances by the height of the "This Game" header cell, so all rows
                    // share one line height.
                    posToWriteAt.Y += gridToWrite[1][0].stringSize.Y;
                }
                posToWriteAt.Y = topLine;
                posToWriteAt.X += columnWidths[i] + 5;
            }

            posToWriteAt = new Vector2(leftLine, 380);

            // A position of zero or less is treated as not placing.
            if (highScorePos > 0)
                spriteBatch.DrawString(font, "Highscore Position: " + highScorePos, posToWriteAt, Color.Black, 0f, new Vector2(), 0.75f, SpriteEffects.None, 0.5f);
            else
                spriteBatch.DrawString(font, "You didn't make the top 100", posToWriteAt, Color.Black, 0f, new Vector2(), 0.75f, SpriteEffects.None, 0.5f);
            posToWriteAt.Y += 50;

            // These totals already include this game, because UpdateBest ran before rendering.
            spriteBatch.DrawString(font, "Total Time Played: " + player.getBest().getTotalTimePlayed().ToString(), posToWriteAt, Color.Black, 0f, new Vector2(), 0.75f, SpriteEffects.None, 0.5f);
            posToWriteAt.Y += 50;

            spriteBatch.DrawString(font, "Total Moles Killed: " + player.getBest().totalMolesKilled, posToWriteAt, Color.Black, 0f, new Vector2(), 0.75f, SpriteEffects.None, 0.5f);

            spriteBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        private int getColumnWidth( int column , ToWrite [][] grid )
        {
            int largest = 0;

            for (int i = 0; i < grid[column].Length; i++)
            {
                if (grid[column][i].stringSize.X > largest)
                    largest = (int)grid[column][i].stringSize.X;
            }

            return largest;
        }

        private class ToWrite
        {
            public string text;
            public Vector2 stringSize;
            public Color colour;

            /// <summary>
            /// Measures the text once, at creation, so layout can read stringSize without measuring
            /// again. colour defaults to black.
            /// </summary>
            public ToWrite( SpriteFont fontIn, string textIn )
            {
                text = textIn;
                stringSize = fontIn.MeasureString(text);

                colour = Color.Black;
            }
        }
    }
}
