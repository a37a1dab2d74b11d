using System;
using System.Collections.Generic;
using System.Linq;

namespace SureShot
{
    /// <summary>
    /// Contains all information on this machine's high scores. Can be loaded or stored using any version of EasyStorage
    /// Because this is saved to this computer's hard drive, it is game specific but not player specific
    /// </summary>
    public class HighScores
    {
        public List<HighScore> highScores;

        /// <summary>
        /// Preloads all the high scores with a predetermined value
        /// </summary>
        public HighScores(bool firstLoad)
        {
            //Code that forces the scores to reset
            highScores = new List<HighScore>();
            // Seeds ten entries for the same name, 10000 to 100000 points and 25 to 250 moles, so
            // the table is never empty after a reset.
            string name = "Stinky Badger";
            int score = 10000;
            int molesKilled = 25;

            for (int i = 0; i < 10; i++)
            {
                addScore(name, score, molesKilled);
                score += 10000;
                molesKilled += 25;
            }
        }

        /// <summary>
        /// Blank constructor that allows us to keep current high scores from last load.
        /// </summary>
        public HighScores(){ }

        /// <summary>
        /// Returns the first place score
        /// </summary>
        public int getHighestScore()
        {
            // Throws if the list is empty, which only the parameterless constructor can leave it.
            return highScores[0].score;
        }

        /// <summary>
        /// Adds a new high score and returns its rank, or -1 if it was not kept
        /// </summary>
        public int addScore(string name, int score, int molesKilled)
        {
            // Zero or negative scores are never stored and report -1.
            if (score > 0)
            {
                highScores.Add(new HighScore(score, name, molesKilled));
                // Sort runs low to high through CompareTo, then Reverse puts the best at index 0.
                // Ties may land in any order, so equal scores can swap places.
                highScores.Sort();
                highScores.Reverse();
            }
            else
                return -1;

            // Adding one entry at a time keeps the count at most 101, so removing index 100 trims
            // the list back to 100.
            if (highScores.Count > 100)
                highScores.RemoveAt(100);

            // The new entry is found by matching name, score and moles. An older identical entry
            // ranked higher would be returned instead.
            for (int i = 0; i < highScores.Count; i++)
                if (highScores[i].name == name && highScores[i].score == score && highScores[i].MolesKilled == molesKilled)
                {
                    // Ranks are 1-based: index 0 is first place.
                    return i + 1;
                }

            return -1;
        }


    }


    /// <summary>
    /// The underlying high score class. Contains score, name, stats and date/time of high stats.
    /// </summary>
    public class HighScore : System.IComparable<HighScore>
    {
        public int score;
        public string name;
        public System.DateTime date;
        public int MolesKilled;

        public HighScore(int scoreIn, string nameIn, int molesKilledIn)
        {
            score = scoreIn;
            name = nameIn;
            MolesKilled = molesKilledIn;
            date = System.DateTime.Now;
        }

        /// <summary>
        /// Blank constructor that keeps current values
        /// </summary>
        public HighScore(){ }

        /// <summary>
        /// Compares the scores so they sort from low to high
        /// </summary>
        public int CompareTo(HighScore hsIn)
        {
            // Ascending by score only; name, moles and date play no part in the order.
            return this.score.CompareTo(hsIn.score);
        }
    }



}
