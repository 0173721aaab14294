// Plain stand-in for the game's message display: it writes each message to standard output.
using System;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.Library
{
    public struct Color
    {
    }

    public class InformationMessage
    {
        public InformationMessage(string text)
        {
            Text = text;
        }

        /// <summary>
        /// The color is ignored in this stub, while the game's InformationMessage keeps it as the
        /// message's color.
        /// </summary>
        public InformationMessage(string text, Color color) : this(text)
        {
        }

        public string Text { get; }
    }

    public static class InformationManager
    {
        public static void DisplayMessage(InformationMessage message)
        {
            Console.WriteLine(message.Text);
        }

        public static void AddQuickInformation(TextObject text, int priority, BasicCharacterObject character, string sound)
        {
            Console.WriteLine(text);
        }
    }

    /// <summary>
    /// A point on the ground plane.
    /// </summary>
    public struct Vec2
    {
        public Vec2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }
        public float Y { get; }

        public float Distance(Vec2 other)
        {
            return MathF.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));
        }
    }

    public struct Vec3
    {
        public Vec3(float x, float y, float z = 0f)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float X { get; }
        public float Y { get; }
        public float Z { get; }

        public Vec2 AsVec2 => new Vec2(X, Y);
    }
}

namespace TaleWorlds.Localization
{
    public class TextObject
    {
        private readonly string text;

        public TextObject(string text)
        {
            this.text = text;
        }

        public override string ToString()
        {
            return text;
        }
    }
}
