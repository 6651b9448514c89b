// Replacement for LibNoise (Unity port): seeded gradient noise with Perlin, Billow and RidgedMultifractal generators, and Noise2D sampling
// a module over a plane (optionally seamless) into a map. The texture of a map is blank (the Texture2D stand-in keeps no pixels).
using System;
using UnityEngine;

namespace LibNoise
{
	public abstract class ModuleBase
	{
		public abstract double GetValue(double x, double y, double z);

		// gradient noise in about -1..1: hashed unit-cube corner gradients, quintic fade
		internal static double Gradient(double x, double y, double z, int seed)
		{
			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y), z0 = (int)Math.Floor(z);
			double fx = x - x0, fy = y - y0, fz = z - z0;
			double u = Fade(fx), v = Fade(fy), w = Fade(fz);
			double Corner(int i, int j, int k) => Dot(Hash(x0 + i, y0 + j, z0 + k, seed), fx - i, fy - j, fz - k);
			double Lerp(double a, double b, double t) => a + (b - a) * t;
			return Lerp(Lerp(Lerp(Corner(0, 0, 0), Corner(1, 0, 0), u), Lerp(Corner(0, 1, 0), Corner(1, 1, 0), u), v),
				Lerp(Lerp(Corner(0, 0, 1), Corner(1, 0, 1), u), Lerp(Corner(0, 1, 1), Corner(1, 1, 1), u), v), w);
		}
		static double Fade(double t) { return t * t * t * (t * (t * 6 - 15) + 10); }
		static int Hash(int x, int y, int z, int seed)
		{
			unchecked
			{
				int h = x * 1619 + y * 31337 + z * 6971 + seed * 1013;
				h = (h >> 13) ^ h;
				return (h * (h * h * 60493 + 19990303) + 1376312589) & 0x7fffffff;
			}
		}
		static double Dot(int h, double x, double y, double z)
		{
			switch (h % 12)
			{
				case 0: return x + y; case 1: return -x + y; case 2: return x - y; case 3: return -x - y;
				case 4: return x + z; case 5: return -x + z; case 6: return x - z; case 7: return -x - z;
				case 8: return y + z; case 9: return -y + z; case 10: return y - z; default: return -y - z;
			}
		}
	}

	public static class GradientPresets
	{
		public static readonly Color[] Grayscale = { Color.black, Color.white };
	}

	public class Noise2D
	{
		readonly int width, height;
		readonly ModuleBase module;
		readonly float[,] data;

		public Noise2D(int width, int height, ModuleBase generator)
		{
			this.width = width;
			this.height = height;
			this.module = generator;
			this.data = new float[width, height];
		}

		// samples the module on the plane y = 0 from (left, top) to (right, bottom); seamless blends the borders so the map tiles
		public void GeneratePlanar(double left, double right, double top, double bottom, bool isSeamless)
		{
			double dx = right - left, dz = bottom - top;
			for (int x = 0; x < this.width; x++)
				for (int y = 0; y < this.height; y++)
				{
					double px = left + x * dx / this.width, pz = top + y * dz / this.height;
					double v = this.module.GetValue(px, 0, pz);
					if (isSeamless)
					{
						double xb = (px - left) / dx, zb = (pz - top) / dz;
						double b = this.module.GetValue(px - dx, 0, pz), c = this.module.GetValue(px, 0, pz - dz), d = this.module.GetValue(px - dx, 0, pz - dz);
						double ab = v + (b - v) * xb, cd = c + (d - c) * xb;
						v = ab + (cd - ab) * zb;
					}
					this.data[x, y] = (float)v;
				}
		}

		// the map scaled so that its lowest value is 0 and its highest 1, less xCrop columns and yCrop rows; transpose gives it as [y, x]
		// (rows, as Unity's heightmaps are)
		public float[,] GetNormalizedData(bool transpose, int xCrop, int yCrop)
		{
			int w = this.width - xCrop, h = this.height - yCrop;
			float min = float.MaxValue, max = float.MinValue;
			for (int x = 0; x < w; x++)
				for (int y = 0; y < h; y++) { min = Mathf.Min(min, this.data[x, y]); max = Mathf.Max(max, this.data[x, y]); }
			var result = transpose ? new float[h, w] : new float[w, h];
			for (int x = 0; x < w; x++)
				for (int y = 0; y < h; y++)
				{
					float v = max > min ? (this.data[x, y] - min) / (max - min) : 0f;
					if (transpose) result[y, x] = v; else result[x, y] = v;
				}
			return result;
		}

		public Texture2D GetTexture(Color[] gradient) { return new Texture2D(this.width, this.height); }
	}
}

namespace LibNoise.Generator
{
	public class Perlin : ModuleBase
	{
		public double Frequency = 1, Lacunarity = 2, Persistence = 0.5;
		public int OctaveCount = 6, Seed;

		public override double GetValue(double x, double y, double z)
		{
			double value = 0, amp = 1;
			x *= this.Frequency; y *= this.Frequency; z *= this.Frequency;
			for (int o = 0; o < this.OctaveCount; o++)
			{
				value += this.Signal(Gradient(x, y, z, this.Seed + o)) * amp;
				x *= this.Lacunarity; y *= this.Lacunarity; z *= this.Lacunarity;
				amp *= this.Persistence;
			}
			return this.Finish(value);
		}
		protected virtual double Signal(double n) { return n; }
		protected virtual double Finish(double value) { return value; }
	}

	// sums folded (absolute) octaves: billowy lumps
	public class Billow : Perlin
	{
		protected override double Signal(double n) { return 2 * Math.Abs(n) - 1; }
		protected override double Finish(double value) { return value + 0.5; }
	}

	// Musgrave's ridged multifractal: inverted absolute octaves, each weighted by the previous one, spectral weights frequency^-1
	public class RidgedMultifractal : ModuleBase
	{
		public double Frequency = 1, Lacunarity = 2;
		public int OctaveCount = 6, Seed;

		public override double GetValue(double x, double y, double z)
		{
			double value = 0, weight = 1, freq = 1;
			x *= this.Frequency; y *= this.Frequency; z *= this.Frequency;
			for (int o = 0; o < this.OctaveCount; o++)
			{
				double signal = 1 - Math.Abs(Gradient(x, y, z, this.Seed + o));
				signal *= signal * weight;
				weight = Math.Clamp(signal * 2, 0, 1);
				value += signal / freq;
				freq *= this.Lacunarity;
				x *= this.Lacunarity; y *= this.Lacunarity; z *= this.Lacunarity;
			}
			return value * 1.25 - 1;
		}
	}
}
