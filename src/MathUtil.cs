/*
 * Integer and float helpers for clamping, padding, wrapping, oscillation and rounding.
 */
using System;
using System.Linq;

namespace App
{
	class MathUtil
	{
		/// <summary>
		/// 差が0以下だったら0を返す
		/// </summary>
		public static int MinOf(int value1, int value2)
		{
			int diff = value1 - value2;
			// The sign of the true difference is recovered even when value1 - value2 overflows,
			// and that sign decides the mask, so the result is max(value1 - value2, 0); e.g. (7,3)
			// gives 4 and (3,7) gives 0.
			int ret = diff & ~(diff ^ ((value1 ^ value2) & (diff ^ value1))) >> 31;
			return ret;
		}

		/// <summary>
		/// minより小さければ、minにする
		/// </summary>
		public static int MaxOf(int value, int min)
		{
			// min + max(value - min, 0), which is the larger of value and min.
			return min + MathUtil.MinOf(value, min);
		}

		/// <summary>
		/// maxより大きければmaxにする
		/// </summary>
		public static int SubtractMinimum(int value, int max)
		{
			// value - max(value - max, 0), which is the smaller of value and max.
			return value - MathUtil.MinOf(value, max);
		}


		/// <summary>
		/// min以上max以下に丸める
		/// </summary>
		public static int Clamp(int value, int min, int max)
		{
			// If min > max, the result is max.
			return System.Math.Min(System.Math.Max(value, min), max);
		}

		/// <summary>
		/// remの倍数までの不足分を取得する
		/// </summary>
		public static int PaddingTo(int value, int rem)
		{
			// For example, value 10 and rem 4 give (4 - 2) % 4 = 2, while 8 gives 0; rem 0 throws
			// DivideByZeroException.
			return (rem - (value % rem)) % rem;
		}

		/// <summary>
		/// valueをremの倍数にする
		/// </summary>
		public static int RoundUpTo(int value, int rem)
		{
			return value + PaddingTo(value, rem);
		}

		/// <summary>
		/// 比例配分
		/// </summary>
		public static float Lerp(float start, float end, float rate)
		{
			// rate is not clamped, so values outside 0..1 extrapolate.
			return start + (end - start) * rate;
		}

		/// <summary>
		/// 範囲判定
		/// </summary>
		public static bool IsBetween(IComparable target, IComparable min, IComparable max)
		{
			// Both ends are inclusive.
			if (min.CompareTo(target) > 0)
				return false;
			if (max.CompareTo(target) < 0)
				return false;
			return true;
		}

		/// <summary>
		/// 与えられた整数がmin以上max以下の範囲になるように折り返す。
		/// </summary>
		/// <param name="value">ある整数</param>
		/// <param name="min">最小値</param>
		/// <param name="max">最大値</param>
		/// <returns>valueを折り返した結果。</returns>
		public static int WrapInRange(int value, int min, int max)
		{
			// For example, min 1 and max 4: 6 gives 5 % 4 + 1 = 2, and -1 gives -2 + 5 = 3.
			int span = max + 1 - min;
			int diff = (value - min) % span;
			if(diff < 0)
			{
				return diff + max + 1;
			}
			else
			{
				return diff + min;
			}
		}

		/// <summary>
		/// tri_wave
		/// 三角波のような関係値を返す
		/// </summary>
		public static int PingPong(int frame, int size)
		{
			// For example, size 3 and frames 0 to 5 give 0, 1, 2, 3, 2, 1; a negative size negates
			// the output, and size 0 divides by zero.
			int inc = (size >= 0 ? 1 : -1);
			int sizeABS = size * inc;
			int turn = sizeABS * 2;
			int f = frame % turn;

			if (f < sizeABS)
			{
				return f * inc;
			}
			else
			{
				return (turn - f) * inc;
			}
		}

		/// <summary>
		/// 剰余を正の値で取得する
		/// </summary>
		public static float Modulo(float x, float cycle)
		{
			x /= cycle;
			// For example, x -1 and cycle 4 give (-0.25 + 1) * 4 = 3.
			return (x - (float)Math.Floor(x)) * cycle;
		}

		/// <summary>
		/// mの倍数に四捨五入する
		/// </summary>
		public static float RoundToStep(float x, float m)
		{
			float dv = 1.0f / m;
			x *= dv;

			double mod = MathUtil.Modulo(x, 1.0f);
			double fl = Math.Floor(x);

			// Exact halves round toward positive infinity, e.g. -0.5 with m 1 gives 0.
			if (mod >= 0.5f)
			{
				//小数0.7なら1.0へ
				return (float)((fl + 1.0f) * m);
			}
			else
			{
				//小数0.4は0.0へ
				return (float)(fl * m);
			}
		}

	}
}
