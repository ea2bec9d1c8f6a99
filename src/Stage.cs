using System;
using System.Collections.Generic;

namespace App
{
	/// <summary>
	/// マップの一マス。積まれたチップとオブジェクトを持つ
	/// </summary>
	class Stage : IDisposable
	{
		private List<MenuItem> mMenuItems = new List<MenuItem>();
		private List<Tile> mTiles = new List<Tile>();

		/// <summary>
		/// チップ
		/// </summary>
		public List<MenuItem> MenuItems { get { return mMenuItems; } }

		/// <summary>
		/// オブジェクト
		/// </summary>
		public List<Tile> Tiles { get { return mTiles; } }

		/// <summary>
		/// GameMap keeps the cell in the list of the layer it is made for.
		/// </summary>
		public Stage(int layer)
		{
		}

		public void Dispose()
		{
			mMenuItems.Clear();
			mTiles.Clear();
		}
	}

	/// <summary>
	/// マスに積まれたチップ
	/// </summary>
	class MenuItem
	{
		[Flags]
		public enum MenuItemKind
		{
			None = 0,
			Ridable = 1,	// 乗れる
			Thruable = 2,	// 通れる
		}

		/// <summary>
		/// チップ番号
		/// </summary>
		public int Depth;

		/// <summary>
		/// 置かれた高さ
		/// </summary>
		public int Index;

		public MenuItemKind Kind;
	}

	/// <summary>
	/// マスに置かれたオブジェクト
	/// </summary>
	class Tile
	{
		/// <summary>
		/// オブジェクト番号
		/// </summary>
		public int Row;

		/// <summary>
		/// 置かれた高さ
		/// </summary>
		public int Column;
	}
}
