// Stand-in for Xbox Live (Microsoft.Xna.Framework.GamerServices), a sign-in and billing service
// that MonoGame does not have. It holds only the members that src/ calls. Profiles are local
// ones named after their pad, never signed in to Live; the game is always in trial and the
// marketplace sells nothing. Only a test's own call (Guide.IsTrialMode's internal setter) may
// set full mode.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public enum GamerPrivilegeSetting { Blocked, FriendsOnly, Everyone }

    public enum MessageBoxIcon { None, Error, Warning, Alert }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; internal set; }
        public GamerPrivilegeSetting AllowCommunication { get; internal set; }
    }

    public class GamerProfile
    {
        /// <summary>A blank 64x64 picture, as an uncompressed 32-bit BMP.</summary>
        public Stream GetGamerPicture()
        {
            const int size = 64, pixels = size * size * 4;
            var bmp = new BinaryWriter(new MemoryStream());
            bmp.Write((byte)'B'); bmp.Write((byte)'M');
            bmp.Write(54 + pixels); bmp.Write(0); bmp.Write(54);
            bmp.Write(40); bmp.Write(size); bmp.Write(size); bmp.Write((short)1); bmp.Write((short)32);
            bmp.Write(0); bmp.Write(pixels); bmp.Write(2835); bmp.Write(2835); bmp.Write(0); bmp.Write(0);
            for (int i = 0; i < size * size; i++)
                bmp.Write(0xFFC0C0C0u);
            bmp.BaseStream.Position = 0;
            return bmp.BaseStream;
        }
    }

    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedIn = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers { get { return signedIn; } }

        public string Gamertag { get; internal set; }

        public IAsyncResult BeginGetProfile(AsyncCallback callback, object asyncState)
        {
            return CompletedResult.Complete(callback, asyncState);
        }

        public GamerProfile EndGetProfile(IAsyncResult result)
        {
            return new GamerProfile();
        }
    }

    public class SignedInGamer : Gamer
    {
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
        public bool IsSignedInToLive { get; internal set; }
        public PlayerIndex PlayerIndex { get; internal set; }
    }

    public class SignedInGamerCollection
    {
        readonly SignedInGamer[] gamers = new SignedInGamer[4];

        /// <summary>The profile signed in on that pad, or null.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get { lock (gamers) return gamers[(int)index]; }
            internal set { lock (gamers) gamers[(int)index] = value; }
        }
    }

    public static class Guide
    {
        /// <summary>Always true for the running game: the billing stand-in answers unpaid.</summary>
        public static bool IsTrialMode { get; internal set; } = true;

        /// <summary>The stand-in's boxes complete at once, so no Guide overlay stays open.</summary>
        public static bool IsVisible { get { return false; } }

        /// <summary>
        /// Signs a local profile in on each connected pad that has none, up to paneCount.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            int signed = 0;
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four && signed < paneCount; i++)
            {
                if (Gamer.SignedInGamers[i] == null && GamePad.GetState(i).IsConnected)
                {
                    Gamer.SignedInGamers[i] = new SignedInGamer { Gamertag = "Player " + i, PlayerIndex = i };
                    signed++;
                }
            }
        }

        /// <summary>The marketplace is not reachable: nothing is bought.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace: not available, the game stays in trial mode.");
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine(title + ": " + text);
            return CompletedResult.Complete(callback, state);
        }

        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
            Console.WriteLine("Message from " + player + ": " + text);
        }
    }

    class CompletedResult : IAsyncResult
    {
        CompletedResult(object state) { AsyncState = state; }

        /// <summary>A call that is already done: the callback runs before it returns.</summary>
        public static IAsyncResult Complete(AsyncCallback callback, object state)
        {
            var result = new CompletedResult(state);
            if (callback != null)
                callback(result);
            return result;
        }

        public object AsyncState { get; }
        public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }
    }
}
