/*
 * Holds one game's running numbers alongside lifetime totals, with total play time split into
 * hour, minute and second fields.
 */
using System;

namespace SureShot
{
    public class Stats
    {
        //Current Stats
        public int score = 0;
        public int combo = 0;
        public int maxCombo = 0;
        public TimeSpan timePlayed = new TimeSpan();
        public int molesKilled = 0;

        //Total Stats
        public int totalMolesKilled = 0;
        public int totalTimePlayed_Hours = 0;
        public int totalTimePlayed_Minutes = 0;
        public int totalTimePlayed_Seconds = 0;


        public Stats() {}

        public TimeSpan getTotalTimePlayed()
        {
            return new TimeSpan(totalTimePlayed_Hours, totalTimePlayed_Minutes, totalTimePlayed_Seconds);
        }

        public void addToTime(TimeSpan ts)
        {
            TimeSpan t = new TimeSpan(totalTimePlayed_Hours, totalTimePlayed_Minutes, totalTimePlayed_Seconds);

            t += ts;

            // Hours come from TotalHours, so whole days are folded in: 23:59:50 plus 15 s gives 24
            // hours, 0 minutes, 5 seconds. Sub-second parts are dropped on each call.
            totalTimePlayed_Hours = (int)t.TotalHours;
            totalTimePlayed_Minutes = t.Minutes;
            totalTimePlayed_Seconds = t.Seconds;
        }
    }
}
