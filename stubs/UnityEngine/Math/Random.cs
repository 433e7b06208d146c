// Stand-in for the Unity engine (UnityEngine): Random. Real math, written for this project.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random rng = new System.Random();

		// 0..1, both ends inclusive.
		public static float value
		{
			get { lock (rng) return (float)(rng.Next(0, 16777217) / 16777216.0); }
		}

		// Inclusive of both ends.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// max is exclusive; min == max gives min; max < min gives a value in (max, min].
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			lock (rng)
			{
				if (max > min) return rng.Next(min, max);
				return rng.Next(max + 1, min + 1);
			}
		}

		// Uniform random rotation.
		public static Quaternion rotation
		{
			get
			{
				double u1, u2, u3;
				lock (rng)
				{
					u1 = rng.NextDouble();
					u2 = rng.NextDouble() * 2.0 * Math.PI;
					u3 = rng.NextDouble() * 2.0 * Math.PI;
				}
				double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}
	}
}
