#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
#endregion

namespace SureShot
{
    public class Global
    {
        /// <summary>
        /// Holds the GraphicsDevice of the game
        /// </summary>
        public static GraphicsDevice GraphicsDevice;
        /// <summary>
        /// Gets and sets the highscores
        /// </summary>
        public static HighScores highScores;
        /// <summary>
        /// The length of time left in a round
        /// </summary>
        public static TimeSpan RoundTime = new TimeSpan(0, 2, 0);
        /// <summary>
        /// The main font of the game (Score Card)
        /// </summary>
        public static SpriteFont font;
        /// <summary>
        /// name of the Options gamer save
        /// </summary>
        public static string fileName_options = "WAM_Options";
        /// <summary>
        /// name of the HighScore game save
        /// </summary>
        public static string fileName_HighScores = "WAM_HighScores";
        /// <summary>
        /// name of the current players game save
        /// </summary>
        public static string fileName_playerStats = "WAM_Player_Stats_";
        /// <summary>
        /// Name of the Container to save the game in
        /// </summary>
        public static string containerName = "WAM_Save";
        /// <summary>
        /// Quick reference to the Root of the game
        /// </summary>
        public static SureShot root;
        /// <summary>
        /// Stores all the player values for Multiplayer
        /// </summary>
        public static Player[] players;
        /// <summary>
        /// The sound to play in the background
        /// </summary>
        public static SoundEffectInstance ambiant;
        /// <summary>
        /// Buffer image for Player Stats
        /// </summary>
        public static Texture2D playerStatsBG;
        /// <summary>
        /// Buffer image for Player Score
        /// </summary>
        public static Texture2D playerScores;
        /// <summary>
        /// Sound of clicking when a target is hit
        /// </summary>
        public static SoundEffect click;

        //Various save information
        public static EasyStorage.IAsyncSaveDevice SaveDevice;

        #region Storage Methods

        /// <summary>
        /// Loads the High Score from the current save device
        /// </summary>
        /// <returns></returns>
        public static void loadHighScores(bool isTrialMode)
        {
            // In trial mode nothing is read from storage, so highScores keeps whatever it already
            // held and is only rebuilt when that is still null.
            if (!isTrialMode)
                highScores = (HighScores)Load(Global.fileName_HighScores, typeof(HighScores));
            // Covers a missing file, a failed deserialize and the first call in trial mode alike.
            if (highScores == null)
            {
                highScores = new HighScores(true);
            }
        }

        /// <summary>
        /// Loads the specified file and then returns the type
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static object Load(string fileName, Type type)
        {
            // Returns null when the file is absent so callers can fall back to defaults.
            if (SaveDevice.FileExists(Global.containerName, fileName))
            {
                object toReturn = new object();

                // The load runs synchronously, so toReturn is set by the delegate before it is
                // returned below.
                SaveDevice.Load(Global.containerName, fileName, delegate(Stream stream)
                {
                    // A corrupt or schema-mismatched file yields null rather than throwing, and
                    // callers treat that the same as a missing file.
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(type);

                        toReturn = serializer.Deserialize(stream);
                    }
                    catch (Exception)
                    {
                        toReturn = null;
                    }
                });

                return toReturn;
            }

            else
                return null;

        }

        /// <summary>
        /// Save the given filename and type
        /// </summary>
        public static bool Save(string fileName, object toSave, Type type)
        {
            // Returns false without saving when no device has been chosen yet; the write itself is
            // queued, so true means started, not finished.
            if (SaveDevice.IsReady)
            {
                SaveDevice.SaveAsync(containerName, fileName, delegate(Stream stream)
                {
                    XmlSerializer serializer = new XmlSerializer(type);
                    // Closing the writer flushes the XML into the stream before the callback
                    // returns.
                    TextWriter writer = new StreamWriter(stream);
                    serializer.Serialize(writer, toSave);
                    writer.Close();
                });

                return true;
            }

            return false;
        }
        #endregion
    }
}
