// Stand-in for the two Xbox 360 game pads that the game reads through GamePad.GetState: two
// virtual SDL game controllers, whose sticks, triggers and buttons are set from lines such as
// "1 LeftStickY 1" (player, control, value as XNA reads it). Not a driver: no real pad is used.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;

namespace GamePads
{
    public class VirtualGamePads : GameComponent
    {
        private const string SDL = "libSDL2-2.0.so.0";

        // SDL's default game controller mapping for a virtual joystick: axes, then buttons.
        private static readonly string[] myAxes =
            { "LeftStickX", "LeftStickY", "RightStickX", "RightStickY", "LeftTrigger", "RightTrigger" };
        private static readonly string[] myButtons = { "A", "B", "X", "Y", "Back", "Guide", "Start" };

        private IntPtr[] myPads = new IntPtr[2];
        private ConcurrentQueue<string> myLines = new ConcurrentQueue<string>();

        /// <summary>
        /// Attaches both pads; the Game must be constructed first, since its constructor starts SDL.
        /// </summary>
        public VirtualGamePads(Game game) : base(game)
        {
            for (int i = 0; i < myPads.Length; i++)
            {
                myPads[i] = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, myAxes.Length, 15, 0));
                // A trigger at rest is the bottom of its axis' range.
                Set(i + 1, "LeftTrigger", 0);
                Set(i + 1, "RightTrigger", 0);
            }
        }

        /// <summary>
        /// Queues one input line; it takes effect on the game's next update. Safe from any thread.
        /// </summary>
        public void Enqueue(string line)
        {
            myLines.Enqueue(line);
        }

        public override void Update(GameTime gameTime)
        {
            string line;
            while (myLines.TryDequeue(out line))
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length != 3)
                {
                    Console.Error.WriteLine("expected: player control value");
                    continue;
                }
                Set(int.Parse(words[0]), words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
            }
            base.Update(gameTime);
        }

        private void Set(int player, string control, float value)
        {
            IntPtr pad = myPads[player - 1];
            int axis = Array.IndexOf(myAxes, control);
            int button = Array.IndexOf(myButtons, control);
            if (axis >= 4)
            {
                // Triggers span the whole axis: 0 is its bottom, 1 its top.
                SDL_JoystickSetVirtualAxis(pad, axis, toAxis(value * 2 - 1));
            }
            else if (axis >= 0)
            {
                // SDL's Y axes grow downward, XNA's upward.
                SDL_JoystickSetVirtualAxis(pad, axis, toAxis(axis % 2 == 1 ? -value : value));
            }
            else if (button >= 0)
            {
                SDL_JoystickSetVirtualButton(pad, button, (byte)(value != 0 ? 1 : 0));
            }
            else
            {
                Console.Error.WriteLine("unknown control: " + control);
            }
        }

        private static short toAxis(float value)
        {
            return (short)MathHelper.Clamp(value * 32768, short.MinValue, short.MaxValue);
        }

        [DllImport(SDL)]
        private static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(SDL)]
        private static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(SDL)]
        private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(SDL)]
        private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
    }
}
