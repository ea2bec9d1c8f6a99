// Stand-in for XNA Framework 1.0 (Microsoft.Xna.Framework.Input): the keyboard. Key states are
// set by the game window's key events and by tests, both through Keyboard.SetKeyState;
// Keyboard.GetState returns a snapshot of them.
using System;
using System.Collections.Generic;
using FormsKeys = System.Windows.Forms.Keys;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>Keys, numbered as the Windows virtual-key codes.</summary>
    public enum Keys
    {
        None = 0,
        Back = 8,
        Tab = 9,
        Enter = 13,
        Escape = 27,
        Space = 32,
        Left = 37,
        Up = 38,
        Right = 39,
        Down = 40,
        D0 = 48, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1 = 112, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 160,
        RightShift = 161,
        LeftControl = 162,
        RightControl = 163,
    }

    /// <summary>A snapshot of which keys were down.</summary>
    public struct KeyboardState
    {
        // One bit per key code 0..255.
        private readonly ulong bits0;
        private readonly ulong bits1;
        private readonly ulong bits2;
        private readonly ulong bits3;

        internal KeyboardState(ulong[] bits)
        {
            bits0 = bits[0];
            bits1 = bits[1];
            bits2 = bits[2];
            bits3 = bits[3];
        }

        public bool IsKeyDown(Keys key)
        {
            int code = (int)key;
            if (code < 0 || code > 255)
            {
                return false;
            }
            ulong word;
            switch (code >> 6)
            {
                case 0: word = bits0; break;
                case 1: word = bits1; break;
                case 2: word = bits2; break;
                default: word = bits3; break;
            }
            return (word & (1UL << (code & 63))) != 0;
        }
    }

    /// <summary>The keyboard; safe to use from any thread.</summary>
    public static class Keyboard
    {
        private static readonly object sync = new object();
        private static readonly ulong[] down = new ulong[4];
        private static readonly Dictionary<FormsKeys, Keys> formsMap = BuildFormsMap();

        public static KeyboardState GetState()
        {
            lock (sync)
            {
                return new KeyboardState(down);
            }
        }

        /// <summary>Marks the key as down or up; what the next GetState shows.</summary>
        public static void SetKeyState(Keys key, bool isDown)
        {
            int code = (int)key;
            if (code <= 0 || code > 255)
            {
                return;
            }
            ulong bit = 1UL << (code & 63);
            lock (sync)
            {
                if (isDown)
                {
                    down[code >> 6] |= bit;
                }
                else
                {
                    down[code >> 6] &= ~bit;
                }
            }
        }

        /// <summary>Feeds a key event of the game window; keys with no counterpart are ignored.</summary>
        internal static void SetFormsKeyState(FormsKeys formsKey, bool isDown)
        {
            Keys key;
            if (formsMap.TryGetValue(formsKey & FormsKeys.KeyCode, out key))
            {
                SetKeyState(key, isDown);
            }
        }

        /// <summary>Windows Forms keys to these, by name, plus the names that differ.</summary>
        private static Dictionary<FormsKeys, Keys> BuildFormsMap()
        {
            var map = new Dictionary<FormsKeys, Keys>();
            foreach (Keys key in Enum.GetValues(typeof(Keys)))
            {
                FormsKeys formsKey;
                if (key != Keys.None && Enum.TryParse(key.ToString(), out formsKey))
                {
                    map[formsKey] = key;
                }
            }
            map[FormsKeys.ShiftKey] = Keys.LeftShift;
            map[FormsKeys.LShiftKey] = Keys.LeftShift;
            map[FormsKeys.RShiftKey] = Keys.RightShift;
            map[FormsKeys.ControlKey] = Keys.LeftControl;
            map[FormsKeys.LControlKey] = Keys.LeftControl;
            map[FormsKeys.RControlKey] = Keys.RightControl;
            return map;
        }
    }
}
