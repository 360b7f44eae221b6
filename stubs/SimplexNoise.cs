// Stands in for the outside simplex noise utility (camera shake, noise textures): 2D simplex noise, and a seamless variant made from 4D simplex noise on a torus.
using System;

public static class SimplexNoise
{
	// Skewing and unskewing factors for 2 and 4 dimensions.
	private static readonly float F2 = 0.5f * ((float)Math.Sqrt(3.0) - 1.0f);
	private static readonly float G2 = (3.0f - (float)Math.Sqrt(3.0)) / 6.0f;
	private static readonly float F4 = ((float)Math.Sqrt(5.0) - 1.0f) / 4.0f;
	private static readonly float G4 = (5.0f - (float)Math.Sqrt(5.0)) / 20.0f;

	private static readonly int[,] Grad2 = { { 1, 1 }, { -1, 1 }, { 1, -1 }, { -1, -1 }, { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 } };
	private static readonly int[,] Grad4 = MakeGrad4();
	// A fixed shuffle of 0..255, repeated once so that sums of two lattice indices need no wrap.
	private static readonly int[] Perm = MakePerm();

	/// <summary>
	/// 2D simplex noise, from about -1 to 1.
	/// </summary>
	public static float Noise(float x, float y)
	{
		float s = (x + y) * F2;
		int i = FastFloor(x + s);
		int j = FastFloor(y + s);
		float t = (i + j) * G2;
		float x0 = x - (i - t);
		float y0 = y - (j - t);

		// The lower or the upper triangle of the skewed square.
		int i1 = x0 > y0 ? 1 : 0;
		int j1 = 1 - i1;

		float x1 = x0 - i1 + G2;
		float y1 = y0 - j1 + G2;
		float x2 = x0 - 1.0f + 2.0f * G2;
		float y2 = y0 - 1.0f + 2.0f * G2;

		int ii = i & 255;
		int jj = j & 255;
		float n = Corner2(x0, y0, Perm[ii + Perm[jj]])
			+ Corner2(x1, y1, Perm[ii + i1 + Perm[jj + j1]])
			+ Corner2(x2, y2, Perm[ii + 1 + Perm[jj + 1]]);
		return 70.0f * n;
	}

	/// <summary>
	/// Noise that tiles: (x, y) and (x + 1, y) or (x, y + 1) give the same value. dx and dy set how
	/// many features fit across one tile in each direction; xyOffset moves the sample elsewhere in
	/// the noise. From about -1 to 1.
	/// </summary>
	public static float SeamlessNoise(float x, float y, float dx, float dy, float xyOffset)
	{
		// Each direction goes once round a circle whose circumference is dx (or dy).
		double s = x * 2.0 * Math.PI;
		double t = y * 2.0 * Math.PI;
		double rx = dx / (2.0 * Math.PI);
		double ry = dy / (2.0 * Math.PI);
		return Noise4(
			(float)(xyOffset + Math.Cos(s) * rx),
			(float)(xyOffset + Math.Cos(t) * ry),
			(float)(xyOffset + Math.Sin(s) * rx),
			(float)(xyOffset + Math.Sin(t) * ry));
	}

	private static float Noise4(float x, float y, float z, float w)
	{
		float s = (x + y + z + w) * F4;
		int i = FastFloor(x + s);
		int j = FastFloor(y + s);
		int k = FastFloor(z + s);
		int l = FastFloor(w + s);
		float t = (i + j + k + l) * G4;
		float x0 = x - (i - t);
		float y0 = y - (j - t);
		float z0 = z - (k - t);
		float w0 = w - (l - t);

		// The simplex is found from the order of the coordinates: each one's rank is how many of
		// the others it is larger than.
		int rx = 0, ry = 0, rz = 0, rw = 0;
		if (x0 > y0) rx++; else ry++;
		if (x0 > z0) rx++; else rz++;
		if (x0 > w0) rx++; else rw++;
		if (y0 > z0) ry++; else rz++;
		if (y0 > w0) ry++; else rw++;
		if (z0 > w0) rz++; else rw++;

		int ii = i & 255;
		int jj = j & 255;
		int kk = k & 255;
		int ll = l & 255;
		float n = Corner4(x0, y0, z0, w0, Hash4(ii, jj, kk, ll));
		for (int nCorner = 1; nCorner <= 3; nCorner++)
		{
			int nMinRank = 3 - nCorner + 1;
			int i1 = rx >= nMinRank ? 1 : 0;
			int j1 = ry >= nMinRank ? 1 : 0;
			int k1 = rz >= nMinRank ? 1 : 0;
			int l1 = rw >= nMinRank ? 1 : 0;
			float fOffset = nCorner * G4;
			n += Corner4(x0 - i1 + fOffset, y0 - j1 + fOffset, z0 - k1 + fOffset, w0 - l1 + fOffset, Hash4(ii + i1, jj + j1, kk + k1, ll + l1));
		}
		float fLast = 4.0f * G4 - 1.0f;
		n += Corner4(x0 + fLast, y0 + fLast, z0 + fLast, w0 + fLast, Hash4(ii + 1, jj + 1, kk + 1, ll + 1));
		return 27.0f * n;
	}

	private static float Corner2(float x, float y, int nHash)
	{
		float t = 0.5f - x * x - y * y;
		if (t <= 0.0f)
		{
			return 0.0f;
		}
		int g = nHash & 7;
		t *= t;
		return t * t * (Grad2[g, 0] * x + Grad2[g, 1] * y);
	}

	private static float Corner4(float x, float y, float z, float w, int nHash)
	{
		float t = 0.6f - x * x - y * y - z * z - w * w;
		if (t <= 0.0f)
		{
			return 0.0f;
		}
		int g = nHash & 31;
		t *= t;
		return t * t * (Grad4[g, 0] * x + Grad4[g, 1] * y + Grad4[g, 2] * z + Grad4[g, 3] * w);
	}

	private static int Hash4(int i, int j, int k, int l)
	{
		return Perm[i + Perm[j + Perm[k + Perm[l]]]];
	}

	private static int FastFloor(float f)
	{
		int n = (int)f;
		return f < n ? n - 1 : n;
	}

	// The 32 midpoints of the edges of a 4D hypercube: one coordinate 0, the others +1 or -1.
	private static int[,] MakeGrad4()
	{
		int[,] aGrad = new int[32, 4];
		int nRow = 0;
		for (int nZero = 0; nZero < 4; nZero++)
		{
			for (int nSigns = 0; nSigns < 8; nSigns++)
			{
				int nBit = 0;
				for (int c = 0; c < 4; c++)
				{
					if (c == nZero)
					{
						aGrad[nRow, c] = 0;
					}
					else
					{
						aGrad[nRow, c] = ((nSigns >> nBit) & 1) == 0 ? 1 : -1;
						nBit++;
					}
				}
				nRow++;
			}
		}
		return aGrad;
	}

	private static int[] MakePerm()
	{
		int[] aPerm = new int[512];
		for (int i = 0; i < 256; i++)
		{
			aPerm[i] = i;
		}
		// Fisher-Yates with a fixed linear congruential sequence, so the noise is the same every run.
		uint nState = 2463534242u;
		for (int i = 255; i > 0; i--)
		{
			nState = nState * 1664525u + 1013904223u;
			int j = (int)((nState >> 8) % (uint)(i + 1));
			int nSwap = aPerm[i];
			aPerm[i] = aPerm[j];
			aPerm[j] = nSwap;
		}
		for (int i = 0; i < 256; i++)
		{
			aPerm[256 + i] = aPerm[i];
		}
		return aPerm;
	}
}
