/*
 * Builds the game from the size and full-screen choice picked in a dialog, then runs it.
 */
using System;
using System.Windows.Forms;

namespace App
{
	static class Program
	{
		/// <summary>
		/// 画面サイズを選ばせてからゲームを始める。キャンセルなら何もせず終わる
		/// </summary>
		[STAThread]
		static void Main()
		{
			using( ScreenSizeDialog dialog = new ScreenSizeDialog() )
			{
				if( dialog.ShowDialog() != DialogResult.OK )
				{
					return;
				}
				MainGame.Instance = CreateGame( dialog );
			}
			// Run sits outside the using block, so the dialog is closed and disposed before the
			// game loop starts.
			MainGame.Instance.Run();
		}

		/// <summary>
		/// ダイアログで選ばれた大きさと全画面指定でゲームを作る
		/// </summary>
		internal static MainGame CreateGame( ScreenSizeDialog dialog )
		{
			MainGame game = new MainGame();
			game.BackBufferWidth = dialog.ScreenWidth;
			game.BackBufferHeight = dialog.ScreenHeight;
			game.IsFullScreen = dialog.IsFullscreen;
			return game;
		}
	}
}
