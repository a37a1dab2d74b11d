// Stand-in for the Xbox 360 controller and the drum kit: these machines have no pad. It
// replaces MonoGame's GamePad for this program, behind the same calls. Pad one follows the
// keyboard (keys in README.md); the other pads read as disconnected. With SURESHOT_DRUMKIT=1
// pad one reports itself as a drum kit. Tests set each pad's state and type instead.
using System;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.Input
{
    public struct GamePadCapabilities
    {
        public bool IsConnected { get; internal set; }
        public GamePadType GamePadType { get; internal set; }
    }

    public static class GamePad
    {
        static readonly GamePadState?[] states = new GamePadState?[4];
        static readonly GamePadType[] types =
        {
            Environment.GetEnvironmentVariable("SURESHOT_DRUMKIT") == "1" ? GamePadType.DrumKit : GamePadType.GamePad,
            GamePadType.GamePad, GamePadType.GamePad, GamePadType.GamePad
        };
        static readonly Keys[] buttonKeys = { Keys.Z, Keys.X, Keys.C, Keys.V, Keys.Enter, Keys.Escape, Keys.Q, Keys.E };
        static readonly Buttons[] buttonsOfKeys = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Start,
            Buttons.Back, Buttons.LeftShoulder, Buttons.RightShoulder };

        /// <summary>Sets a pad's state from a test; null gives pad one back to the keyboard.</summary>
        internal static void SetState(PlayerIndex index, GamePadState? state)
        {
            states[(int)index] = state;
        }

        internal static void SetType(PlayerIndex index, GamePadType type)
        {
            types[(int)index] = type;
        }

        public static GamePadState GetState(PlayerIndex index)
        {
            GamePadState? state = states[(int)index];
            if (state.HasValue)
                return state.Value;
            return index == PlayerIndex.One ? FromKeyboard(Keyboard.GetState()) : new GamePadState();
        }

        public static GamePadCapabilities GetCapabilities(PlayerIndex index)
        {
            bool connected = GetState(index).IsConnected;
            return new GamePadCapabilities
            {
                IsConnected = connected,
                GamePadType = connected ? types[(int)index] : GamePadType.Unknown
            };
        }

        /// <summary>No motors here: accepted and ignored.</summary>
        public static bool SetVibration(PlayerIndex index, float leftMotor, float rightMotor)
        {
            return GetState(index).IsConnected;
        }

        static GamePadState FromKeyboard(KeyboardState keys)
        {
            Buttons held = 0;
            for (int i = 0; i < buttonKeys.Length; i++)
                if (keys.IsKeyDown(buttonKeys[i]))
                    held |= buttonsOfKeys[i];

            return new GamePadState(
                new GamePadThumbSticks(Stick(keys, Keys.A, Keys.D, Keys.S, Keys.W), Stick(keys, Keys.J, Keys.L, Keys.K, Keys.I)),
                new GamePadTriggers(keys.IsKeyDown(Keys.D1) ? 1f : 0f, keys.IsKeyDown(Keys.D3) ? 1f : 0f),
                new GamePadButtons(held),
                new GamePadDPad(Pressed(keys, Keys.Up), Pressed(keys, Keys.Down), Pressed(keys, Keys.Left), Pressed(keys, Keys.Right)));
        }

        static Vector2 Stick(KeyboardState keys, Keys left, Keys right, Keys down, Keys up)
        {
            return new Vector2((keys.IsKeyDown(right) ? 1 : 0) - (keys.IsKeyDown(left) ? 1 : 0),
                (keys.IsKeyDown(up) ? 1 : 0) - (keys.IsKeyDown(down) ? 1 : 0));
        }

        static ButtonState Pressed(KeyboardState keys, Keys key)
        {
            return keys.IsKeyDown(key) ? ButtonState.Pressed : ButtonState.Released;
        }
    }
}
