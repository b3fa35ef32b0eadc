using System;

namespace Mascot_TX
{
    /// <summary>
    /// Random numbers and clamping shared by the animation, move and dialog helpers.
    /// </summary>
    public static class MathExtension
    {
        /// <summary>
        /// One generator for the whole app. Random is not thread-safe and the callers run on the
        /// UI thread, timers and pool threads, so every draw takes the lock.
        /// </summary>
        private static readonly Random random = new Random();
        private static readonly object randomLock = new object();

        /// <summary>
        /// Returns a value from min to max, both included, so (0, Count - 1) gives any index and
        /// (1, 100) any percentage. min equal to max returns that value; reversed bounds are
        /// swapped.
        /// </summary>
        public static int GetRandomValue(int min, int max)
        {
            if (min > max)
            {
                int temp = min;
                min = max;
                max = temp;
            }
            lock (randomLock)
            {
                return (int)(min + (long)(random.NextDouble() * ((long)max - min + 1)));
            }
        }

        /// <summary>
        /// Limits value to the range min..max.
        /// </summary>
        public static double Clamp(double value, double min, double max)
        {
            return Math.Max(min, Math.Min(max, value));
        }
    }
}
