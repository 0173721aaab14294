// Plain stand-in for the game's keyboard: a host presses keys, and the game loop ends each frame.
using System.Collections.Generic;

namespace TaleWorlds.InputSystem
{
    public enum InputKey
    {
        K,
        L,
        SemiColon,
        Apostrophe,
        LeftShift,
    }

    public static class Input
    {
        private static readonly HashSet<InputKey> down = new HashSet<InputKey>();

        /// <summary>
        /// Puts the key down for the current frame, held through it; it goes up when the frame ends.
        /// </summary>
        public static void Press(InputKey key)
        {
            down.Add(key);
        }

        public static bool IsKeyDown(InputKey key)
        {
            return down.Contains(key);
        }

        /// <summary>
        /// True in the frame in which the key went down: every key is up between frames.
        /// </summary>
        public static bool IsKeyPressed(InputKey key)
        {
            return down.Contains(key);
        }

        internal static void EndFrame()
        {
            down.Clear();
        }
    }
}
