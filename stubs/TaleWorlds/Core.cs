// Plain stand-in for the game engine, which cannot be had here: only what the module calls and
// what a host needs to set it going.
using System;

namespace TaleWorlds.Core
{
    /// <summary>
    /// The running game. A host makes one current; it stays running with or without a mission.
    /// </summary>
    public class Game
    {
        public enum State
        {
            Running,
        }

        public static Game Current { get; set; }

        public State CurrentState { get; } = State.Running;
    }

    public static class MBRandom
    {
        public static Random Random { get; } = new Random();

        public static float RandomFloatRanged(float min, float max)
        {
            return min + (float)Random.NextDouble() * (max - min);
        }

        /// <summary>
        /// An index from 0 to n - 1.
        /// </summary>
        public static int RandomInt(int n)
        {
            return Random.Next(n);
        }
    }

    public static class MBCommon
    {
        public enum TimeType
        {
            Mission,
        }

        /// <summary>
        /// The current mission's time in seconds, 0 with no mission.
        /// </summary>
        public static float GetTime(this TimeType type)
        {
            return TaleWorlds.MountAndBlade.Mission.Current?.Time ?? 0f;
        }
    }

    public class BasicCharacterObject
    {
    }
}
