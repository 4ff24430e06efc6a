// Stand-in for the gamepad: reads one text command a line and feeds the input manager one frame at a time.
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.Input;

namespace Quasar.GameUtils.XBLIG.Game
{
    /// <summary>
    /// Commands: a button name (A B X Y Start Back Up Down Left Right LB RB LT RT LS RS),
    /// optionally followed by a number of frames to hold it; "lstick X Y" / "rstick X Y" set a
    /// thumbstick until changed; "wait N" runs N frames with no button; "#" starts a comment.
    /// A held button is released for one frame after it, so the same button twice is two presses.
    /// "hold B" keeps a button down across the commands that follow, until "release B".
    /// </summary>
    internal class TextGamepad
    {
        private static readonly Dictionary<string, Buttons> names = new Dictionary<string, Buttons>(StringComparer.OrdinalIgnoreCase)
        {
            { "A", Buttons.A }, { "B", Buttons.B }, { "X", Buttons.X }, { "Y", Buttons.Y },
            { "Start", Buttons.Start }, { "Back", Buttons.Back },
            { "Up", Buttons.DPadUp }, { "Down", Buttons.DPadDown }, { "Left", Buttons.DPadLeft }, { "Right", Buttons.DPadRight },
            { "LB", Buttons.LeftShoulder }, { "RB", Buttons.RightShoulder },
            { "LT", Buttons.LeftTrigger }, { "RT", Buttons.RightTrigger },
            { "LS", Buttons.LeftStick }, { "RS", Buttons.RightStick },
        };

        private Vector2 leftStick, rightStick;
        private readonly HashSet<Buttons> kept = new HashSet<Buttons>();
        private Buttons? button;
        private int holdFrames;

        /// <summary>Reads a command and returns how many frames it runs.</summary>
        public int Apply(string line)
        {
            int comment = line.IndexOf('#');
            if (comment >= 0)
                line = line.Substring(0, comment);
            string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            button = null;
            holdFrames = 0;
            if (parts.Length == 0)
                return 0;

            string command = parts[0].ToLowerInvariant();
            if (command == "wait")
                return parts.Length > 1 ? Math.Max(0, int.Parse(parts[1], CultureInfo.InvariantCulture)) : 1;
            if (command == "lstick" || command == "rstick")
            {
                Vector2 stick = new Vector2(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
                if (command == "lstick")
                    leftStick = stick;
                else
                    rightStick = stick;
                return 1;
            }

            Buttons pressed;
            if ((command == "hold" || command == "release") && parts.Length > 1 && names.TryGetValue(parts[1], out pressed))
            {
                if (command == "hold")
                    kept.Add(pressed);
                else
                    kept.Remove(pressed);
                return 1;
            }
            if (!names.TryGetValue(parts[0], out pressed))
                throw new FormatException("Unknown gamepad command: " + line.Trim());
            button = pressed;
            holdFrames = parts.Length > 1 ? Math.Max(1, int.Parse(parts[1], CultureInfo.InvariantCulture)) : 1;
            return holdFrames + 1;
        }

        /// <summary>Sets the pad state of the given frame of the current command.</summary>
        public void Feed(int frame)
        {
            List<Buttons> held = new List<Buttons>(kept);
            if (button.HasValue && frame < holdFrames)
                held.Add(button.Value);
            InputManager.SetState(PlayerIndex.One, held, leftStick, rightStick);
        }
    }
}
