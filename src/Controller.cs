/*
 * Wraps one XNA gamepad, chosen by PlayerIndex, and turns its raw state into answers such as fresh
 * presses, held buttons, repeating menu moves and timed rumble. Press checks compare the live
 * GamePad.GetState reading against prev, a snapshot taken by the last Update or setIndex, so a
 * press registers only when the state changed since that snapshot. Queries in a frame therefore
 * need to run before that frame's Update, because running Update first makes both readings nearly
 * the same. Update also counts down rumble started by vibrate, and the two menu methods share one
 * repeat timer.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SureShot
{
    /// <summary>
    /// Generic controller class that contains all buttons, triggers, sticks and bumpers
    /// </summary>
    public class Controller
    {
        /// <summary>
        /// The pad that every GetState, GetCapabilities and SetVibration call in this class reads
        /// or drives.
        /// </summary>
        PlayerIndex index;
        /// <summary>
        /// Snapshot from the last Update or setIndex. It is the "before" side of every edge test,
        /// and Y_Held uses it as the first of two pressed readings.
        /// </summary>
        GamePadState prev;
        /// <summary>
        /// Remaining rumble time, zero while idle.
        /// </summary>
        TimeSpan timeToVibrate = new TimeSpan();

        //Delay between repeated menu movements while a direction is held, 200 MS by default
        TimeSpan movementDelay = new TimeSpan();
        /// <summary>
        /// Milliseconds loaded into movementDelay on a fresh press and again on each repeat.
        /// </summary>
        int menuSpeedMS = 200;

        /// <summary>
        /// Blank, unconfigured controller
        /// </summary>
        public Controller()
        {
            index = PlayerIndex.One;
            // A default GamePadState has every button released and sticks and triggers at zero, so
            // anything already held on a query before the first Update counts as a fresh press.
            prev = new GamePadState();
        }

        /// <summary>
        /// Controller set to out specific player index
        /// </summary>
        public Controller(PlayerIndex indexIn)
        {
            index = indexIn;
            prev = new GamePadState();
        }

        /// <summary>
        /// Makes the class work for any PlayerIndex as well
        /// </summary>
        public void setIndex(PlayerIndex indexIn)
        {
            index = indexIn;
            // Snapshotting the new pad right away means a button already down on it is not
            // reported as a fresh press.
            prev = GamePad.GetState(index);
        }

        public bool isDrumkit()
        {
            // Reads the pad's capabilities rather than its state, so the answer depends on the
            // connected device type, not on any input.
            if (GamePad.GetCapabilities(index).GamePadType == GamePadType.DrumKit)
                return true;

            return false;
        }

        /// <summary>
        /// Will check for a held left bumper... 
        /// </summary>
        public bool pedalHeld()
        {
            // Reads only the live state, so it stays true on every call while the bumper is down,
            // unlike LB_Pressed, which fires once per press.
            if (GamePad.GetState(index).Buttons.LeftShoulder == ButtonState.Pressed)
                return true;

            return false;
        }

        public PlayerIndex getIndex()
        {
            return index;
        }


        /// <summary>
        /// Updates this controller and stops vibration once its time runs out.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Any press query made later in the same frame compares against this reading.
            prev = GamePad.GetState(index);

            // While idle the counter sits at zero, so each Update drops it just below zero and
            // sends a zero-strength vibration again before resetting it.
            if (timeToVibrate >= TimeSpan.Zero)
            {
                // Example: vibrate(500 ms) with frames of about 16.7 ms drops below zero on the
                // 30th Update, which then stops the motors.
                timeToVibrate -= gameTime.ElapsedGameTime;

                if (timeToVibrate < TimeSpan.Zero)
                {
                    GamePad.SetVibration(index, 0f, 0f);
                    timeToVibrate = TimeSpan.Zero;
                }
            }

        }

        public void vibrate(TimeSpan time)
        {
            // Both motors run at full strength. A new call replaces any remaining time instead of
            // adding to it.
            GamePad.SetVibration(index, 1.0f, 1.0f);
            timeToVibrate = time;
        }


        //Returns the left thumbstick scaled by 10 so that out vector works well with the far edge 
        public Vector2 getLeftThumbstick()
        {
            // Stick components lie in -1..1, so the result lies in -10..10 on each axis, e.g.
            // (0.5, -1) becomes (5, -10).
            return GamePad.GetState(index).ThumbSticks.Left * 10;
        }


        //Handles movement through menus. While held, movement repeats each time the movementDelay runs down from the menu speed
        public bool Menu_Up_Pressed(GameTime gameTime)
        {
            // A fresh D-pad press, or the stick crossing above 0.5, returns true at once and
            // restarts the repeat delay.
            if ((GamePad.GetState(index).DPad.Up == ButtonState.Pressed && prev.DPad.Up == ButtonState.Released) || (GamePad.GetState(index).ThumbSticks.Left.Y > .5f && prev.ThumbSticks.Left.Y <= .5f))
            {
                movementDelay = new TimeSpan(0, 0, 0, 0, menuSpeedMS);
                return true;
            }
            else
            {
                // While still held, the delay counts down by frame time and fires again each time
                // it reaches zero. With 200 ms and 16.7 ms frames that is about every 12th call,
                // and the delay only moves while this method is called each frame.
                if (GamePad.GetState(index).DPad.Up == ButtonState.Pressed || GamePad.GetState(index).ThumbSticks.Left.Y > .5f)
                {
                    movementDelay -= gameTime.ElapsedGameTime;
                    if (movementDelay <= TimeSpan.Zero)
                    {
                        movementDelay = new TimeSpan(0, 0, 0, 0, menuSpeedMS);

                        return true;
                    }
                }
            }
            return false;
        }

        public bool Menu_Down_Pressed(GameTime gameTime)
        {
            // Mirror of Menu_Up_Pressed for down, using the same movementDelay, so a first press
            // in either direction restarts the shared timer.
            if ((GamePad.GetState(index).DPad.Down == ButtonState.Pressed && prev.DPad.Down == ButtonState.Released) || (GamePad.GetState(index).ThumbSticks.Left.Y < -.5f && prev.ThumbSticks.Left.Y >= -.5f))
            {
                movementDelay = new TimeSpan(0, 0, 0, 0, menuSpeedMS);
                return true;
            }
            else
            {
                if (GamePad.GetState(index).DPad.Down == ButtonState.Pressed || GamePad.GetState(index).ThumbSticks.Left.Y < -.5f)
                {
                    movementDelay -= gameTime.ElapsedGameTime;
                    if (movementDelay <= TimeSpan.Zero)
                    {
                        movementDelay = new TimeSpan(0, 0, 0, 0, menuSpeedMS);

                        return true;
                    }
                }
            }
            return false;
        }

        public bool Left_Pressed()
        {
            // Edge test only: true on the call where D-pad left goes down or stick X drops below
            // -0.5 from at or above it, with no repeat while held.
            if ((GamePad.GetState(index).DPad.Left == ButtonState.Pressed && prev.DPad.Left == ButtonState.Released) || (GamePad.GetState(index).ThumbSticks.Left.X < -.5f && prev.ThumbSticks.Left.X >= -.5f))
            {
                return true;
            }
            return false;
        }

        public bool Right_Pressed()
        {
            if ((GamePad.GetState(index).DPad.Right == ButtonState.Pressed && prev.DPad.Right == ButtonState.Released) || (GamePad.GetState(index).ThumbSticks.Left.X > .5f && prev.ThumbSticks.Left.X <= .5f))
            {
                return true;
            }
            return false;
        }

        public bool Up_Pressed()
        {
            if ((GamePad.GetState(index).DPad.Up == ButtonState.Pressed && prev.DPad.Up == ButtonState.Released) || (GamePad.GetState(index).ThumbSticks.Left.Y > .5f && prev.ThumbSticks.Left.Y <= .5f))
            {
                return true;
            }
            return false;
        }

        public bool Down_Pressed()
        {
            if ((GamePad.GetState(index).DPad.Down == ButtonState.Pressed && prev.DPad.Down == ButtonState.Released) || (GamePad.GetState(index).ThumbSticks.Left.Y < -.5f && prev.ThumbSticks.Left.Y >= -.5f))
            {
                return true;
            }
            return false;
        }

        public bool RS_Left_Pressed()
        {
            // X counts as a right-stick flick to the left, as B, Y and A do for right, up and down
            // below. Both paths are fresh-press tests.
            if (X_Pressed() || (GamePad.GetState(index).ThumbSticks.Right.X < -.5f && prev.ThumbSticks.Right.X >= -.5f))
            {
                 return true;
            }
            return false;
        }
        public bool RS_Right_Pressed()
        {
            if (B_Pressed() || (GamePad.GetState(index).ThumbSticks.Right.X > .5f && prev.ThumbSticks.Right.X <= .5f))
            {
                return true;
            }
            return false;
        }
        public bool RS_Up_Pressed()
        {
            if (Y_Pressed() || (GamePad.GetState(index).ThumbSticks.Right.Y > .5f && prev.ThumbSticks.Right.Y <= .5f))
            {
                return true;
            }
            return false;
        }
        public bool RS_Down_Pressed()
        {
            if (A_Pressed() || (GamePad.GetState(index).ThumbSticks.Right.Y < -.5f && prev.ThumbSticks.Right.Y >= -.5f))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// If right trigger hits .5 on a press will return true
        /// </summary>
        public bool RT_Pressed()
        {
            // True only on the crossing: readings of 0.4 then 0.6 fire, 0.6 then 0.9 do not.
            if (GamePad.GetState(index).Triggers.Right >= .5f && prev.Triggers.Right < .5f)
                return true;
            return false;
        }


        public bool LT_Pressed()
        {
            if (GamePad.GetState(index).Triggers.Left >= .5f && prev.Triggers.Left < .5f)
                return true;
            return false;
        }

        public bool RB_Pressed() 
        {
            if (GamePad.GetState(index).Buttons.RightShoulder == ButtonState.Pressed && prev.Buttons.RightShoulder == ButtonState.Released)
                return true;
            return false;
        }

        public bool LB_Pressed()
        {
            if (GamePad.GetState(index).Buttons.LeftShoulder == ButtonState.Pressed && prev.Buttons.LeftShoulder == ButtonState.Released)
                return true;
            return false;
        }

        public bool A_Pressed()
        {
            if (GamePad.GetState(index).Buttons.A == ButtonState.Pressed && prev.Buttons.A == ButtonState.Released)
                return true;
            return false;
        }

        public bool B_Pressed()
        {
            if (GamePad.GetState(index).Buttons.B == ButtonState.Pressed && prev.Buttons.B == ButtonState.Released)
                return true;
            return false;
        }

        public bool X_Pressed()
        {
            if (GamePad.GetState(index).Buttons.X == ButtonState.Pressed && prev.Buttons.X == ButtonState.Released)
                return true;
            return false;
        }

        public bool Y_Pressed()
        {
            if (GamePad.GetState(index).Buttons.Y == ButtonState.Pressed && prev.Buttons.Y == ButtonState.Released)
                return true;
            return false;
        }

        public bool Y_Held()
        {
            // True while Y is down in both the snapshot and the live state, so it is false on the
            // call that sees the press and true on later ones.
            if (GamePad.GetState(index).Buttons.Y == ButtonState.Pressed && prev.Buttons.Y == ButtonState.Pressed)
                return true;
            return false;
        }

        public bool Start_Pressed()
        {
            if (GamePad.GetState(index).Buttons.Start == ButtonState.Pressed && prev.Buttons.Start == ButtonState.Released)
                return true;
            return false;
        }

        public bool Back_Pressed()
        {
            if (GamePad.GetState(index).Buttons.Back == ButtonState.Pressed && prev.Buttons.Back == ButtonState.Released)
                return true;
            return false;
        }

    }
}
