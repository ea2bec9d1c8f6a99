using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	class UnitParser
	{
		/// <summary>
		/// 文字列から陣営を取得する
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		private static Difficulty 陣営取得(string s)
		{
			if (s == "Ourside") return Difficulty.味方;

			else if (s == "Enemiesside") return Difficulty.敵;

			else throw new Exception();
		}

		/// <summary>
		/// 文字列から役割を取得する
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		private static YesNo 役割取得(string s)
		{
			if (s == "Human") return YesNo.Human;

			else if (s == "Attacker") return YesNo.Attacker;

			else throw new Exception();
		}
	}
}
