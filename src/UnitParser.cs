/*
 * Builds the unit list from an XML file. Each Unit element under the Units root becomes a
 * UnitEntity with its id, side, role and name set. Its hit points are filled to the maximum, and
 * its tile height is taken from the map. Any unknown side or role string throws, so a bad entry
 * stops the whole load.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	class UnitParser
	{
		/// <summary>
		/// ユニット定義ファイルを読み込む。番号はファイル内の順番、HPは満タン、高さはマップから取る
		/// </summary>
		/// <param name="path"></param>
		/// <param name="map"></param>
		/// <returns></returns>
		public static List<UnitEntity> Parse(string path, GameMap map)
		{
			List<UnitEntity> units = new List<UnitEntity>();

			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(path);

			foreach (XmlNode node in doc["Units"])
			{
				// Comments, whitespace and other elements are skipped.
				if (node.NodeType != XmlNodeType.Element || node.Name != "Unit")
					continue;

				XmlElement element = (XmlElement)node;
				// GetAttribute returns an empty string for a missing attribute, which matches
				// neither side name and so throws.
				Difficulty side = 陣営取得(element.GetAttribute("side"));
				YesNo role = 役割取得(element.GetAttribute("role"));

				// units.Count before the Add is this unit's index, so Stats.id equals its position
				// in the returned list.
				UnitEntity unit = new UnitEntity(element.GetAttribute("chara"), units.Count, side);
				unit.State.Stats.label = element.GetAttribute("name");
				unit.State.Stats.moveKind = role;
				unit.State.HitPoints = unit.State.Stats.maxHitPoints;

				// An x or y that is missing or not numeric makes int.Parse throw FormatException.
				TilePosition pos = new TilePosition(int.Parse(element.GetAttribute("x")), int.Parse(element.GetAttribute("y")), 0);
				// The height comes from map.ExitCost at the same x and y.
				pos.Height = map.ExitCost(pos);
				unit.State.Position = pos;

				units.Add(unit);
			}

			return units;
		}

		/// <summary>
		/// 文字列から陣営を取得する
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		private static Difficulty 陣営取得(string s)
		{
			// Matching is exact and case-sensitive.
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
