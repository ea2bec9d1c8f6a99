/*
 * A mutable integer fraction with arithmetic, comparison, conversion and string parsing. The
 * two-argument constructor calls Reduce, so every operator result comes back in lowest terms with
 * a positive denominator. The parameterless, single-integer and copy constructors store values as
 * given.
 */
using System;

namespace App
{
	class Fraction
	{
		int numer;
		int denom;
		
		public int Numerator
		{
			get
			{
				return numer;
			}
			set
			{
				numer = value;
			}
		}
		
		public int Denominator
		{
			get
			{
				return denom;
			}
			set
			{
				denom = value;
			}
		}
		
		public Fraction()
		{
			Numerator = 0;
			Denominator = 1;
		}
		
		public Fraction(int value)
		{
			Numerator = value;
			Denominator = 1;
		}
		
		public Fraction(int numerator, int denominator)
		{
			Numerator = numerator;
			Denominator = denominator;
			Reduce();
		}
		
		public Fraction(ref Fraction arg)
		{
			Numerator = arg.Numerator;
			Denominator = arg.Denominator;
		}
		
		public static Fraction operator+(Fraction a, Fraction b)
		{
			// Cross-multiplies over the product of the denominators and lets the constructor
			// reduce; for example, 1/2 + 1/3 = (3+2)/6 = 5/6.
			return new Fraction(a.Numerator * b.Denominator + b.Numerator * a.Denominator,
			                    a.Denominator * b.Denominator);
		}
		
		public static Fraction operator-(Fraction a, Fraction b)
		{
			return new Fraction(a.Numerator * b.Denominator - b.Numerator * a.Denominator,
			                    a.Denominator * b.Denominator);
		}
		
		public static Fraction operator*(Fraction a, Fraction b)
		{
			return new Fraction(a.Numerator * b.Numerator,
			                    a.Denominator * b.Denominator);
		}
		
		public static Fraction operator*(Fraction a, int b)
		{
			return new Fraction(a.Numerator * b, a.Denominator);
		}
		
		public static Fraction operator/(Fraction a, Fraction b)
		{
			return new Fraction(a.Numerator * b.Denominator,
			                    a.Denominator * b.Numerator);
		}
		
		public static Fraction operator/(Fraction a, int b)
		{
			return new Fraction(a.Numerator, a.Denominator * b);
		}
		
		public static bool operator ==(Fraction a, Fraction b)
		{
			// Both operands are reduced in place first, so 2/4 == 1/2 holds and leaves the left
			// operand stored as 1/2.
			a.Reduce();
			b.Reduce();
			return a.Denominator == b.Denominator && a.Numerator == b.Numerator;
		}
		
		public static bool operator !=(Fraction a, Fraction b)
		{
			return !(a==b);
		}
		
		public override bool Equals(object obj)
		{
			if(obj == null || GetType() != obj.GetType())
			{
				return false;
			}
			return (this == (Fraction)obj);
		}
		
		public override int GetHashCode()
		{
			return numer*1000/denom;
		}
		
		public static explicit operator float(Fraction a)
		{
			return (float)a.Numerator/(float)a.Denominator;
		}
		
		public static explicit operator double(Fraction a)
		{
			return (double)a.Numerator/(double)a.Denominator;
		}
		
		/// <summary>
		/// A zero numerator normalizes to 0/1. Otherwise the method divides by the gcd and moves a
		/// negative sign to the numerator; for example, 4/-6 becomes 2/-3 and then -2/3.
		/// </summary>
		public void Reduce()
		{
			if(Denominator==0)
			{
				throw new Exception();
			}
			if(Numerator == 0)
			{
				Denominator = 1;
				return;
			}
			if(Denominator == 1)
			{
				return;
			}
			
			int gcd = this.gcd(Numerator,Denominator);
			Numerator/=gcd;
			Denominator/=gcd;
			if(Denominator<0)
			{
				Numerator=-Numerator;
				Denominator=-Denominator;
			}
		}
		
		public override string ToString()
		{
			if(Denominator==1) return Numerator.ToString();
			else return Numerator.ToString()+"/"+Denominator.ToString();
		}
		
		/// <summary>
		/// Accepts "n" or "n/d", with int.Parse handling each side, and the result is reduced, so
		/// "3/6" yields 1/2.
		/// </summary>
		public static Fraction Parse(string str)
		{
			int num,den;
			int index = str.IndexOf('/');
			if(index == -1)
			{
				num = int.Parse(str);
				den = 1;
			}
			else
			{
				num = int.Parse(str.Substring(0,index));
				den = int.Parse(str.Substring(index+1));
			}
			return new Fraction(num,den);
		}
		
	 	/// <summary>
	 	/// 最大公約数を求める
	 	/// </summary>
	 	/// <param name="a">最大公約数を求めたい数1</param>
	 	/// <param name="b">最大公約数を求めたい数2</param>
	 	/// <returns>a,bの最大公約数</returns>
		private int gcd(int a, int b)
		{
			// Works on absolute values, alternating remainders until one side reaches zero; for 4
			// and 6: a = 4 % 6 = 4, b = 6 % 4 = 2, a = 4 % 2 = 0, so it returns 2.
			a = Math.Abs(a);
			b = Math.Abs(b);
			
			while (true)
			{
				if (b == 0)
				{
					return a;
				}

				a %= b;

				if (a == 0)
				{
					return b;
				}

				b %= a;
			}
		}
	}
}
