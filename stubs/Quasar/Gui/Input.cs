// Stand-in for the Quasar engine's input: pads fed once a frame from the text gamepad, read as menu and player input.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Quasar.Input
{
    /// <summary>Menu input from the pads the menus listen to, and the one entry point that feeds the pads.</summary>
    public partial class InputManager
    {
        /// <summary>The button a prompt names; several names share a button.</summary>
        public enum MenuInputCodes
        {
            A, B, Y, Back, Start, RightShoulder, GoLeft, GoRight,
            Ok = A, Confirm = A, Select = A, Accept = A, Interact = A, MenuOK = A, MenuOk = A,
            Cancel = B, MenuBack = B,
            Secondary = Y
        }

        private static readonly List<PlayerIndex> playerIndices = new List<PlayerIndex>();
        private static PlayerIndex? forcedIndex;

        public static InputManager Instance { get; } = new InputManager();

        /// <summary>The pads of the players in the game; while empty, menus listen to every pad.</summary>
        public static IList<PlayerIndex> PlayerIndices { get { return playerIndices; } }

        /// <summary>
        /// Feeds one pad with this frame's state: the buttons held and both sticks (-1..1).
        /// Call it once a frame for each pad in use, also when nothing is held.
        /// </summary>
        public static void SetState(PlayerIndex index, IEnumerable<Buttons> held, Vector2 leftStick, Vector2 rightStick)
        {
            Gamepad.Instance(index).SetState(held, leftStick, rightStick);
        }

        public static void SetIndex(PlayerIndex index)
        {
            playerIndices.Clear();
            playerIndices.Add(index);
        }

        public static void ClearIndices()
        {
            playerIndices.Clear();
        }

        /// <summary>Menus listen to this pad only, until cleared.</summary>
        public static void SetForcedPlayerIndex(PlayerIndex index)
        {
            forcedIndex = index;
        }

        public static void ClearForcedPlayerIndex()
        {
            forcedIndex = null;
        }

        public DefaultXboxGamepadGroup CreateXboxGamepadGroup(PlayerIndex index)
        {
            return new DefaultXboxGamepadGroup(index);
        }

        public static string GetInputGlyph(MenuInputCodes code)
        {
            switch (code)
            {
                case MenuInputCodes.A: return "(A)";
                case MenuInputCodes.B: return "(B)";
                case MenuInputCodes.Y: return "(Y)";
                case MenuInputCodes.Back: return "(Back)";
                case MenuInputCodes.Start: return "(Start)";
                case MenuInputCodes.RightShoulder: return "(RB)";
                case MenuInputCodes.GoLeft: return "(Left)";
                default: return "(Right)";
            }
        }

        public static bool MenuInteract()
        {
            PlayerIndex who = PlayerIndex.One;
            return MenuInteract(ref who);
        }

        /// <summary>A pressed this frame; who is set to the pad that pressed it.</summary>
        public static bool MenuInteract(ref PlayerIndex who)
        {
            return MenuPressed(Buttons.A, false, ref who);
        }

        public static bool MenuCancel()
        {
            PlayerIndex who = PlayerIndex.One;
            return MenuCancel(ref who);
        }

        /// <summary>B pressed this frame; who is set to the pad that pressed it.</summary>
        public static bool MenuCancel(ref PlayerIndex who)
        {
            return MenuPressed(Buttons.B, false, ref who);
        }

        public static bool MenuBack()
        {
            return MenuPressed(Buttons.Back);
        }

        public static bool MenuSecondary()
        {
            return MenuPressed(Buttons.Y);
        }

        public static bool MenuTerciary()
        {
            return MenuPressed(Buttons.RightShoulder);
        }

        /// <summary>Start pressed this frame on the given pad, whichever pads the menus listen to.</summary>
        public static bool MenuStart(PlayerIndex index)
        {
            return Gamepad.Instance(index).IsPressed(Buttons.Start);
        }

        public static bool MenuUpRepeat() { return MenuPressed(Buttons.DPadUp, true); }
        public static bool MenuDownRepeat() { return MenuPressed(Buttons.DPadDown, true); }
        public static bool MenuLeftRepeat() { return MenuPressed(Buttons.DPadLeft, true); }
        public static bool MenuRightRepeat() { return MenuPressed(Buttons.DPadRight, true); }
        public static bool MenuPrevPageRepeat() { return MenuPressed(Buttons.LeftShoulder, true); }
        public static bool MenuNextPageRepeat() { return MenuPressed(Buttons.RightShoulder, true); }
        public static bool MenuGoToFirst() { return MenuPressed(Buttons.LeftTrigger); }
        public static bool MenuGoToLast() { return MenuPressed(Buttons.RightTrigger); }

        /// <summary>B or Back pressed this frame: what cancels a group or a layout.</summary>
        internal static bool MenuCancelOrBack(ref PlayerIndex who)
        {
            return MenuPressed(Buttons.B, false, ref who) || MenuPressed(Buttons.Back, false, ref who);
        }

        /// <summary>A button pressed this frame on any pad, whichever pads the menus listen to.</summary>
        internal static bool AnyPadPressed(Buttons button, ref PlayerIndex who)
        {
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
            {
                if (Gamepad.Instance(index).IsPressed(button))
                {
                    who = index;
                    return true;
                }
            }
            return false;
        }

        private static bool MenuPressed(Buttons button, bool repeat = false)
        {
            PlayerIndex who = PlayerIndex.One;
            return MenuPressed(button, repeat, ref who);
        }

        private static bool MenuPressed(Buttons button, bool repeat, ref PlayerIndex who)
        {
            foreach (PlayerIndex index in MenuPads())
            {
                Gamepad pad = Gamepad.Instance(index);
                if (repeat ? pad.IsRepeated(button) : pad.IsPressed(button))
                {
                    who = index;
                    return true;
                }
            }
            return false;
        }

        /// <summary>The forced pad, else the players' pads, else every pad.</summary>
        private static IEnumerable<PlayerIndex> MenuPads()
        {
            if (forcedIndex.HasValue)
                return new PlayerIndex[] { forcedIndex.Value };
            if (playerIndices.Count > 0)
                return playerIndices.ToArray();
            return new PlayerIndex[] { PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four };
        }
    }

    /// <summary>One pad: this frame's and the last frame's buttons, how long each is held, and the sticks.</summary>
    public partial class Gamepad
    {
        /// <summary>A held direction repeats after RepeatDelay frames, then every RepeatInterval frames.</summary>
        private const int RepeatDelay = 30, RepeatInterval = 6;

        private static readonly Gamepad[] pads = { new Gamepad(), new Gamepad(), new Gamepad(), new Gamepad() };

        private Dictionary<Buttons, int> heldFrames = new Dictionary<Buttons, int>();
        private Dictionary<Buttons, int> previous = new Dictionary<Buttons, int>();

        public static Gamepad Instance(PlayerIndex index)
        {
            return pads[(int)index];
        }

        public static bool VibrationEnabled { get; set; } = true;

        /// <summary>The text gamepad is always there.</summary>
        public bool Connected { get { return true; } }

        internal Vector2 LeftStick { get; private set; }
        internal Vector2 RightStick { get; private set; }

        /// <summary>Rumble: nothing to shake here.</summary>
        public void vibrateFor(float left, float right, uint milliseconds)
        {
        }

        internal void SetState(IEnumerable<Buttons> held, Vector2 leftStick, Vector2 rightStick)
        {
            previous = heldFrames;
            heldFrames = new Dictionary<Buttons, int>();
            foreach (Buttons button in held)
            {
                int frames;
                previous.TryGetValue(button, out frames);
                heldFrames[button] = frames + 1;
            }
            LeftStick = leftStick;
            RightStick = rightStick;
        }

        internal bool IsHeld(Buttons button)
        {
            return heldFrames.ContainsKey(button);
        }

        internal bool IsPressed(Buttons button)
        {
            return IsHeld(button) && !previous.ContainsKey(button);
        }

        internal bool IsReleased(Buttons button)
        {
            return !IsHeld(button) && previous.ContainsKey(button);
        }

        internal bool IsRepeated(Buttons button)
        {
            int frames;
            if (!heldFrames.TryGetValue(button, out frames))
                return false;
            return frames == 1 || (frames > RepeatDelay && (frames - RepeatDelay) % RepeatInterval == 0);
        }

        /// <summary>How a stick's dead zones are applied: inside the inner one it reads 0, past the outer edge it reads full.</summary>
        public partial class DeadZoneSetting
        {
            private readonly float inner, outer;

            public DeadZoneSetting(DeadZoneTypes type, float inner, float outer)
            {
                this.inner = inner;
                this.outer = outer;
            }

            internal Vector2 Apply(Vector2 stick)
            {
                float length = stick.Length();
                if (length <= inner)
                    return Vector2.Zero;
                float scaled = Math.Min(1f, (length - inner) / Math.Max(0.0001f, 1f - inner - outer));
                return stick * (scaled / length);
            }
        }
    }

    /// <summary>A player's pad as the stage reads it: sticks, triggers and buttons, pressed this frame or held.</summary>
    public partial class DefaultXboxGamepadGroup
    {
        private readonly Gamepad pad;
        private Gamepad.DeadZoneSetting deadZone;

        internal DefaultXboxGamepadGroup(PlayerIndex index)
        {
            pad = Gamepad.Instance(index);
        }

        public void SetDeadZone(Gamepad.DeadZoneSetting setting)
        {
            deadZone = setting;
        }

        /// <summary>The left stick.</summary>
        public Vector2 Movement() { return Stick(pad.LeftStick); }

        /// <summary>The right stick.</summary>
        public Vector2 Aim() { return Stick(pad.RightStick); }

        public bool ButtonA() { return pad.IsPressed(Buttons.A); }
        public bool ButtonAState() { return pad.IsHeld(Buttons.A); }
        public bool ButtonX() { return pad.IsPressed(Buttons.X); }
        public bool ButtonY() { return pad.IsPressed(Buttons.Y); }
        public bool RightTrigger() { return pad.IsPressed(Buttons.RightTrigger); }
        public bool RightTriggerState() { return pad.IsHeld(Buttons.RightTrigger); }
        public bool LeftTriggerState() { return pad.IsHeld(Buttons.LeftTrigger); }
        public bool LeftStickButton() { return pad.IsPressed(Buttons.LeftStick); }
        public bool LeftStickButtonReleased() { return pad.IsReleased(Buttons.LeftStick); }
        public bool RightStickButton() { return pad.IsPressed(Buttons.RightStick); }

        private Vector2 Stick(Vector2 stick)
        {
            return deadZone != null ? deadZone.Apply(stick) : stick;
        }
    }
}
