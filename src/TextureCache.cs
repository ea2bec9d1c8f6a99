/*
 * A static, reference-counted texture registry keyed by string. Acquire adds an entry on first use
 * and increments its Opacity count on later calls. Release decrements the count and disposes the
 * entry at zero. Device resources are created at once if a device is set, or later by SetDevice.
 * ClearDevice drops the device and releases the resources but keeps the entries, so a later
 * SetDevice recreates them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	/// <summary>
	/// アセット管理クラス
	/// </summary>
	class TextureCache : IDisposable
	{
		/// <summary>
		/// The instance is private, so all access goes through the static methods.
		/// </summary>
		private static TextureCache mAB = new TextureCache();

		private static TextureCache Instance
		{
			get
			{
				return mAB;
			}
		}

		private Dictionary<string, CachedTexture> mAssetList = new Dictionary<string, CachedTexture>();

		private GraphicsDevice mGraphicDevice;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		private TextureCache()
		{
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~TextureCache()
		{
			Dispose(false);
		}

		/// <summary>
		/// Idispsableパターンによるデストラクタ
		/// </summary>
		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

		protected virtual void Dispose(bool B)
		{
		}

		/// <summary>
		/// キーからアセットを取得
		/// </summary>
		public static CachedTexture GetTexture(string key)
		{
			// The dictionary indexer throws KeyNotFoundException for an unknown key.
			return TextureCache.Instance.mAssetList[key];
		}

		/// <summary>
		/// オン
		/// </summary>
		/// <param name="pathname"></param>
		/// <param name="key"></param>
		public static void Acquire(string pathname, string key)
		{
			// For a key that already exists, pathname is ignored, so the first path given for a
			// key is the one used.
			if (TextureCache.Instance.mAssetList.ContainsKey(key))
			{
				// Opacity serves as the use count for the key.
				TextureCache.Instance.mAssetList[key].Opacity += 1;
			}
			else
			{
				TextureCache.Instance.mAssetList.Add(key, new CachedTexture(pathname, key));

				if (TextureCache.Instance.mGraphicDevice != null)
				{
					TextureCache.Instance.mAssetList[key].CreateResource(TextureCache.Instance.mGraphicDevice);
				}
			}
		}


		/// <summary>
		/// オフ
		/// </summary>
		/// <param name="key"></param>
		public static void Release(string key)
		{
			CachedTexture ay = TextureCache.Instance.mAssetList[key];
			// Only the call that brings the count to zero frees the entry; an unknown key throws
			// KeyNotFoundException.
			if (--ay.Opacity == 0)
			{
				if (TextureCache.Instance.mGraphicDevice != null)
				{
					TextureCache.Instance.mAssetList[key].ReleaseResource();
				}
				TextureCache.Instance.mAssetList[key].Dispose();
				TextureCache.Instance.mAssetList.Remove(key);
			}
		}

		/// <summary>
		/// 全アセットを読み込み、デバイスを保持する
		/// </summary>
		public static void SetDevice(GraphicsDevice graphicsDevice)
		{
			foreach (KeyValuePair<string, CachedTexture> asset in TextureCache.Instance.mAssetList)
			{
				asset.Value.CreateResource(graphicsDevice);
			}
			// The device is stored after the loop, so Acquire creates resources directly only once
			// all existing entries are loaded.
			TextureCache.Instance.mGraphicDevice = graphicsDevice;
		}

		/// <summary>
		/// デバイスを外し、全アセットを解放する
		/// </summary>
		public static void ClearDevice()
		{
			TextureCache.Instance.mGraphicDevice = null;

			foreach (KeyValuePair<string, CachedTexture> asset in TextureCache.Instance.mAssetList)
			{
				asset.Value.ReleaseResource();
			}
		}
	}
}
