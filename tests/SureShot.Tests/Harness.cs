using System;
using System.IO;
using System.Reflection;
using EasyStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

// One Game per process at a time: the game tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SureShot
{
    /// <summary>
    /// The real game on a real GraphicsDevice (under Xvfb), stepped frame by frame with a fixed
    /// 1/60 s GameTime; Render draws a frame. The pads, the sign-in and full mode are set through the stand-ins.
    /// </summary>
    class TestGame : SureShot, IDisposable
    {
        // MonoGame runs the load threads' GL work on the thread it takes for the UI thread, in
        // Threading.Run; xunit may run each test on another thread.
        static readonly Type threading = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading");
        static readonly MethodInfo runUIThreadWork = threading.GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);

        public static readonly TimeSpan Frame = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        public readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "sureshot-test-" + Guid.NewGuid().ToString("N"));
        readonly bool ownFolder = true;
        TimeSpan total;
        public bool Exited;

        public TestGame(bool fullMode = false, GamePadType padOne = GamePadType.GamePad, string saveFolder = null)
        {
            threading.GetField("_mainThreadId", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Environment.CurrentManagedThreadId);
            // Disposing a Game clears MonoGame's reader registrations; the stand-in's goes back in.
            Microsoft.Xna.Framework.Content.VideoReader.Register();
            if (saveFolder != null)
            {
                SaveFolder = saveFolder;
                ownFolder = false;
            }
            SharedSaveDevice.RootFolder = SaveFolder;
            Guide.IsTrialMode = !fullMode;
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                Gamer.SignedInGamers[i] = null;
                GamePad.SetState(i, i == PlayerIndex.One ? Pad() : new GamePadState());
                GamePad.SetType(i, i == PlayerIndex.One ? padOne : GamePadType.GamePad);
            }
            Global.highScores = null;
            Global.RoundTime = new TimeSpan(0, 2, 0);
            Exiting += (s, e) => Exited = true;
            RunOneFrame();
        }

        public static GamePadState Pad(Buttons buttons = 0, float leftStickY = 0, float rightStickX = 0)
        {
            return new GamePadState(new GamePadThumbSticks(new Vector2(0, leftStickY), new Vector2(rightStickX, 0)),
                new GamePadTriggers(), new GamePadButtons(buttons), new GamePadDPad(
                    Has(buttons, Buttons.DPadUp), Has(buttons, Buttons.DPadDown), Has(buttons, Buttons.DPadLeft), Has(buttons, Buttons.DPadRight)));
        }

        static ButtonState Has(Buttons buttons, Buttons one)
        {
            return (buttons & one) != 0 ? ButtonState.Pressed : ButtonState.Released;
        }

        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                runUIThreadWork.Invoke(null, null);
                total += Frame;
                var time = new GameTime(total, Frame);
                FrameworkDispatcher.Update();
                Update(time);
            }
        }

        /// <summary>Draws one frame to the back buffer. Steps don't draw: software GL is slow.</summary>
        public void Render()
        {
            Draw(new GameTime(total, Frame));
        }

        /// <summary>Steps until done; the screens load on their own threads, so this waits by the clock.</summary>
        public void StepUntil(Func<bool> done, int seconds = 30)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds && !done())
                Step();
            Assert.True(done(), "the game did not get there: " + currentScreen + " " + currentScreen.CurrentScreenState + " " + nextScreen);
        }

        /// <summary>Holds the buttons on a pad for some frames (one unless told), then lets go for one.</summary>
        public void Press(Buttons buttons, PlayerIndex pad = PlayerIndex.One, int heldFrames = 1)
        {
            GamePad.SetState(pad, Pad(buttons));
            Step(heldFrames);
            GamePad.SetState(pad, Pad());
            Step();
        }

        public T Screen<T>() where T : Screen
        {
            return currentScreen as T;
        }

        /// <summary>Splash, then the title screen, running, with the sign in focus.</summary>
        public TitleScreen ToTitle()
        {
            StepUntil(() => Screen<TitleScreen>() != null && currentScreen.CurrentScreenState == global::SureShot.Screen.ScreenState.Running
                && Call<bool>(Field<object>(currentScreen, "signPost"), "hasFocus"));
            return Screen<TitleScreen>();
        }

        /// <summary>Holds Start for two frames: the first signs pad one in, the second opens the menu.</summary>
        public void PressStartToSignIn(PlayerIndex pad = PlayerIndex.One)
        {
            Press(Buttons.Start, pad, 2);
        }

        /// <summary>Title, Press Start, the menu open.</summary>
        public TitleScreen ToMenu()
        {
            TitleScreen title = ToTitle();
            PressStartToSignIn();
            Assert.True(Field<bool>(title, "showMenu"));
            return title;
        }

        /// <summary>Whether the pixel on the back buffer after Render has the colour.</summary>
        public bool PixelIs(int x, int y, Color colour)
        {
            var pixel = new Color[1];
            GraphicsDevice.GetBackBufferData(new Rectangle(x, y, 1, 1), pixel, 0, 1);
            return pixel[0] == colour;
        }

        /// <summary>Runs the action and returns what it printed.</summary>
        public static string Printed(Action action)
        {
            TextWriter old = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try { action(); }
            finally { Console.SetOut(old); }
            return printed.ToString();
        }

        /// <summary>Moves the menu to the entry and presses A.</summary>
        public void Choose(string entry)
        {
            TitleScreen title = Screen<TitleScreen>();
            while (Field<int>(title, "menuSelection") > 0)
                Press(Buttons.DPadUp);
            var menu = Field<System.Collections.IList>(title, "menu");
            for (int i = 0; i < menu.Count && Field<string>(menu[Field<int>(title, "menuSelection")], "text") != entry; i++)
                Press(Buttons.DPadDown);
            Press(Buttons.A);
        }

        /// <summary>Menu, Single Player, through Get Ready and GO to the running round.</summary>
        public GameScreen ToRound()
        {
            Choose("Single Player");
            StepUntil(() => Screen<GameScreen>() != null && Field<GameScreen.GameState>(currentScreen, "gameState") == GameScreen.GameState.Running);
            return Screen<GameScreen>();
        }

        /// <summary>Shows the target until the random pick is the wanted kind.</summary>
        public static void ShowAs(TargetLoc target, TargetLoc.Target_Type type, TimeSpan timeToWait)
        {
            do target.ShowTarget(timeToWait);
            while (target.type != type);
        }

        /// <summary>Puts a mole (not a rabbit) up in the hole and lets it start to rise.</summary>
        public TargetLoc RaiseMole(int hole)
        {
            TargetLoc target = Field<TargetLoc[]>(currentScreen, "targets")[hole];
            ShowAs(target, TargetLoc.Target_Type.Mole, TimeSpan.FromSeconds(5));
            Step();
            return target;
        }

        public object DisplayInfo { get { return Field<object>(Screen<TitleScreen>(), "displayInfo"); } }

        public bool Showing(string page)
        {
            return Call<bool>(DisplayInfo, "isShowing") && Field<object>(DisplayInfo, "toDraw") == Field<object>(DisplayInfo, page);
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)FieldOf(owner, name).GetValue(owner);
        }

        public static void SetField(object owner, string name, object value)
        {
            FieldOf(owner, name).SetValue(owner, value);
        }

        static FieldInfo FieldOf(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return f;
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public static T Call<T>(object owner, string name, params object[] args)
        {
            return (T)owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(owner, args);
        }

        void IDisposable.Dispose()
        {
            MediaPlayer.Stop();
            Dispose();
            if (ownFolder && Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
        }
    }
}
