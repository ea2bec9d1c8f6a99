/*
 * Loads chip definitions from an XML file into a dictionary keyed by chip id. Each entry holds a
 * height and an animated sprite built from its Sprite children and Pattern steps. GetSprite and
 * GetHeight look entries up by id. Update advances every chip's animation by one step per call, so
 * all chips animate in step.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;

namespace App
{
	/// <summary>
	/// マップチップの一覧
	/// </summary>
	class ChipSet : IGameObject, IDisposable
	{
		public static readonly float TileWidth = 32.0f;	// マップチップの横サイズ
		public static readonly float TileHeight = 24.0f;	// マップチップの縦サイズ
		/// <summary>
		/// Each height unit raises the sprite by this many pixels through its origin.
		/// </summary>
		public static readonly float HeightStep = 4.0f;	// マップチップの厚さ、薄さ

		private ActorNode mC;
		public ActorNode Components3 { get { return mC; } }
		ActorNode IGameObject.Components { get { return mC; } }

		/// <summary>
		/// チップ検索用
		/// </summary>
		private Dictionary<int, ChipEntry> mChipList = new Dictionary<int, ChipEntry>();

		/// <summary>
		/// チップ映像取得用
		/// </summary>
		public ChipSprite GetSprite(int map_id)
		{
			// The dictionary indexer throws KeyNotFoundException for an id that the file did not
			// define.
			return mChipList[map_id].Script;
		}

		/// <summary>
		/// チップの高さ取得用
		/// </summary>
		public int GetHeight(int map_id)
		{
			return mChipList[map_id].Height;
		}


		/// <summary>
		/// チップ定義ファイルを読み込む
		/// </summary>
		/// <param name="filename"></param>
		public ChipSet(string filename)
		{
			mC = new ActorNode(this);

			try
			{
				XmlDocument doc = new XmlDocument();
				// With no resolver, Load does not fetch external DTDs or entities.
				doc.XmlResolver = null;

				doc.Load(filename);

				// The root element must be named Chips; if it is not, the indexer returns null and
				// the loop throws.
				foreach (XmlNode node in doc["Chips"])
				{
					// チップ要素の場合、引数の文字列に連なった子供から文字列検索
					if (node.NodeType == XmlNodeType.Element && node.Name == "Chip")
					{
						XmlElement element = (XmlElement)node;

						// A missing attribute makes GetNamedItem return null, and a non-numeric
						// value makes int.Parse throw FormatException.
						int id = int.Parse(element.Attributes.GetNamedItem("id").Value);
						int height = int.Parse(element.Attributes.GetNamedItem("height").Value);

						// A duplicate id makes Add throw ArgumentException.
						mChipList.Add(id, new ChipEntry());
						mChipList[id].Height = height;

						int counter = 0;

						// リストに登録
						foreach (XmlNode child in element)
						{
							if (child.Name == "Sprite")
							{
								string name = child.Attributes.GetNamedItem("filename").Value;

								// Sprite children are numbered 0, 1, 2 in file order, e.g. the
								// second Sprite of chip 5 becomes CHIP5_1; Set elements refer to
								// these numbers through their pattern attribute.
								string sprite = "CHIP" + id + "_" + counter;
								mChipList[id].Script.LoadFace("Chips\\" + name, sprite);

								// The origin is the tile center shifted down by the chip's height;
								// e.g. height 2 gives (16, 12 + 8) = (16, 20).
								mChipList[id].Script.Origin = new Vector2(TileWidth / 2, TileHeight / 2 + height * HeightStep);
								counter++;
							}
							else if (child.Name == "Pattern")
							{
								foreach (XmlNode set in child)
								{
									if (set.Name == "Set")
									{
										int pattern = int.Parse(set.Attributes.GetNamedItem("pattern").Value);
										int time = int.Parse(set.Attributes.GetNamedItem("delay").Value);
										string sprite = "CHIP" + id + "_" + pattern;
										// Adds a step that shows the named face for delay steps.
										mChipList[id].Script.AddLine(sprite, time);
									}
								}
							}
						}
					}
				}
			}
			catch (XmlException e)
			{
				throw e;
			}
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~ChipSet()
		{
			Dispose(false);
		}

		/// <summary>
		/// Idispsableパターンによるデストラクタ
		/// </summary>
		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

		protected virtual void Dispose(bool B)
		{
			if (B)
			{
				foreach (KeyValuePair<int, ChipEntry> chip in mChipList)
				{
					chip.Value.Dispose();
				}
				mC.Dispose();
			}
		}

		/// <summary>
		/// 更新
		/// </summary>
		public virtual void Update()
		{
			foreach (KeyValuePair<int, ChipEntry> chip in mChipList)
			{
				// Advances each chip by one step per Update call.
				chip.Value.Script.Advance(1);
			}
		}
	}
}
