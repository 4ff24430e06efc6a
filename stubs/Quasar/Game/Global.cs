// Stand-in for the Quasar engine's global services: engine state, game time, seeded random numbers and math helpers.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;

namespace Quasar.Global
{
    /// <summary>Engine-wide state of the running game.</summary>
    public static partial class Engine
    {
        private static readonly List<Action> disposeHandlers = new List<Action>();

        /// <summary>The running game.</summary>
        public static BaseGame Game { get { return BaseGame.Instance; } }

        public static Vector2 BackBufferSize { get; internal set; } = new Vector2(1280, 720);

        public static float AspectRatio { get { return BackBufferSize.X / BackBufferSize.Y; } }

        public static ContentManager ContentManager { get; } = new ContentManager();

        /// <summary>Handlers run once when the game is disposed.</summary>
        public static void RegisterDisposeHandler(Action handler)
        {
            disposeHandlers.Add(handler);
        }

        internal static void RunDisposeHandlers()
        {
            Action[] handlers = disposeHandlers.ToArray();
            disposeHandlers.Clear();
            foreach (Action handler in handlers)
                handler();
        }
    }

    /// <summary>Loads the game's data files from the Content folder; art assets are placeholders (null).</summary>
    public class ContentManager
    {
        public T Load<T>(string name) where T : class
        {
            if (typeof(T) == typeof(Quasar.ContentPipeline.XmlSource))
                return Quasar.ContentPipeline.XmlSource.FromFile(Path.Combine(AppContext.BaseDirectory, "Content", name + ".xml")) as T;
            return null;
        }
    }

    /// <summary>Game time in milliseconds, advanced by the frames of the game loop.</summary>
    public partial class Timer
    {
        /// <summary>The length of one frame of game time.</summary>
        internal const float FrameSeconds = 1f / 60f;

        private double totalMilliseconds;
        private bool paused;

        /// <summary>The game's own timer, clocked once a frame.</summary>
        public static Timer DefaultTimer { get; } = new Timer();

        public long TotalTime { get { return (long)totalMilliseconds; } }

        public float TotalTimeSeconds { get { return (float)(totalMilliseconds / 1000.0); } }

        /// <summary>The game time the last Clock added, in seconds.</summary>
        public float LastIntervalSeconds { get; private set; }

        public long TimeSince(long time)
        {
            return TotalTime - time;
        }

        /// <summary>Advances by one frame, at most maxSeconds; a paused timer stands still.</summary>
        public void Clock(float maxSeconds)
        {
            LastIntervalSeconds = paused ? 0f : Math.Min(FrameSeconds, maxSeconds);
            totalMilliseconds += LastIntervalSeconds * 1000.0;
        }

        internal void Clock()
        {
            Clock(float.MaxValue);
        }

        public void Pause()
        {
            paused = true;
        }

        public void Resume()
        {
            paused = false;
        }

        public void Reset()
        {
            totalMilliseconds = 0;
            LastIntervalSeconds = 0;
        }
    }

    /// <summary>A seedable random number generator: the same seed gives the same sequence.</summary>
    public partial class FastRandom
    {
        private Random random;

        public FastRandom()
        {
            random = new Random();
        }

        public void Reinitialise(int seed)
        {
            random = new Random(seed);
        }

        public int Next()
        {
            return random.Next();
        }

        public int Next(int upperBound)
        {
            return random.Next(upperBound);
        }

        public bool NextBool()
        {
            return random.Next(2) == 0;
        }

        /// <summary>A number between 0 and max.</summary>
        public float NextFloat(float max)
        {
            return (float)random.NextDouble() * max;
        }

        public float NextFloat(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        /// <summary>Picks one value, each with the chance of its weight among all weights.</summary>
        public T RandomSelect<T>(List<KeyValuePair<float, T>> weighted)
        {
            float total = 0;
            foreach (KeyValuePair<float, T> pair in weighted)
                total += pair.Key;
            float pick = NextFloat(total);
            foreach (KeyValuePair<float, T> pair in weighted)
            {
                if (pick < pair.Key)
                    return pair.Value;
                pick -= pair.Key;
            }
            for (int i = weighted.Count - 1; i >= 0; i--)
                if (weighted[i].Key > 0)
                    return weighted[i].Value;
            return weighted[weighted.Count - 1].Value;
        }

        public T PickOne<T>(List<T> list)
        {
            return list[random.Next(list.Count)];
        }
    }

    /// <summary>Parsing and formatting of numbers in the invariant culture.</summary>
    public static class NumberText
    {
        public static int ParseInt(this string text)
        {
            return int.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static long ParseLong(this string text)
        {
            return long.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string LongToString(this long value, string format)
        {
            return value.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Math helpers of the engine.</summary>
    public static partial class GameMath
    {
        public static FastRandom Random { get; } = new FastRandom();

        public static float Clamp(float min, float max, float value)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        public static int Clamp(int min, int max, int value)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        public static Vector2 Clamp(Vector2 min, Vector2 max, Vector2 value)
        {
            return Vector2.Clamp(value, min, max);
        }

        /// <summary>Eases value toward target, keeping the given part of the distance.</summary>
        public static float Damping(float value, float target, float damping)
        {
            return target + (value - target) * damping;
        }

        public static float Interpolate(float from, float to, float amount)
        {
            return from + (to - from) * amount;
        }

        public static float InterpolateClamp(float from, float to, float amount)
        {
            return Interpolate(from, to, Clamp(0f, 1f, amount));
        }

        /// <summary>Moves value toward target by at most step.</summary>
        public static float Approximate(float value, float target, float step)
        {
            if (value < target)
                return Math.Min(target, value + step);
            return Math.Max(target, value - step);
        }

        /// <summary>True when value lies within length of start.</summary>
        public static bool Between(float start, float length, float value)
        {
            return value >= start && value <= start + length;
        }

        public static float Mod(float value, float modulus)
        {
            float result = value % modulus;
            return result < 0 ? result + modulus : result;
        }

        public static Vector3 RGBToVector(int r, int g, int b)
        {
            return new Vector3(r / 255f, g / 255f, b / 255f);
        }

        public static Vector4 RandomVector4()
        {
            return new Vector4(Random.NextFloat(1f), Random.NextFloat(1f), Random.NextFloat(1f), Random.NextFloat(1f));
        }

        public static Vector2 ToVector2(Vector3 v)
        {
            return new Vector2(v.X, v.Y);
        }

        public static Vector2 ToVector2(Vector4 v)
        {
            return new Vector2(v.X, v.Y);
        }

        public static bool ZeroLength(Vector2 v)
        {
            return v.LengthSquared() == 0;
        }

        public static bool ZeroLength(Vector3 v)
        {
            return v.LengthSquared() == 0;
        }

        /// <summary>The vector with the given length; a zero vector stays zero.</summary>
        public static Vector2 VectorSetLength(Vector2 v, float length)
        {
            if (ZeroLength(v))
                return Vector2.Zero;
            return Vector2.Normalize(v) * length;
        }

        /// <summary>The angle of a direction, in radians.</summary>
        public static float VectorAngle(Vector2 v)
        {
            return (float)Math.Atan2(v.Y, v.X);
        }

        /// <summary>Appends the ordinal suffix of a number (1st, 2nd, 3rd, 4th...); the flag changes nothing in text.</summary>
        public static void OrdinalFor(this int number, System.Text.StringBuilder sb, bool superscript = false)
        {
            int lastTwo = number % 100;
            int last = number % 10;
            if (lastTwo >= 11 && lastTwo <= 13)
                sb.Append("th");
            else if (last == 1)
                sb.Append("st");
            else if (last == 2)
                sb.Append("nd");
            else if (last == 3)
                sb.Append("rd");
            else
                sb.Append("th");
        }
    }
}
