/*
 * Draws a spin's random numbers from PRNG when one is set, and otherwise from UnityEngine.Random.
 */
using System;

namespace Engine
{
    public class SpinOptions
    {
        // The random source of the spin; none: UnityEngine.Random.
        public Random PRNG { get; set; }

        public int Next(int max)
        {
            // An integer in [0, max) from either source.
            return PRNG != null ? PRNG.Next(max) : UnityEngine.Random.Range(0, max);
        }

        public double NextDouble()
        {
            // Unity's Random.value can return 1, while System.Random.NextDouble stays below 1.
            return PRNG != null ? PRNG.NextDouble() : UnityEngine.Random.value;
        }
    }
}
