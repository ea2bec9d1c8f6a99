using System.Linq;
using System.Windows.Forms;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using Xunit;

namespace App.Tests
{
	public class StartTests
	{
		[Fact]
		public void DialogChoiceReachesTheGamesBackBuffer()
		{
			using (ScreenSizeDialog dialog = new ScreenSizeDialog())
			{
				dialog.Shown += delegate
				{
					dialog.Controls.OfType<ComboBox>().Single().SelectedItem = "800x600";
					dialog.Controls.OfType<CheckBox>().Single().Checked = true;
					dialog.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
				};
				Assert.Equal(DialogResult.OK, dialog.ShowDialog());

				MainGame game = Program.CreateGame(dialog);
				Assert.Equal(800, game.BackBufferWidth);
				Assert.Equal(600, game.BackBufferHeight);
				Assert.True(game.IsFullScreen);
			}
		}

		[Fact]
		public void TitleShowsItsTextAndXRequestsTheStory()
		{
			ScriptedGame.Play(SoundCue.Title, frame =>
			{
				if (frame == 0)
				{
					Assert.Equal(SoundCue.Title, SceneManager.Instance.Current);
					Assert.Equal(new[] { "TACTICS BATTLE", "PRESS X KEY" }, Screen.Texts());
					ScriptedGame.Tap(Keys.X);
				}
				if (frame == 1)
				{
					Assert.Equal(SoundCue.Main, SceneManager.Instance.Requested);
				}
				if (frame == 2)
				{
					Assert.Equal(SoundCue.Main, SceneManager.Instance.Current);
				}
				return frame < 2;
			});
		}
	}
}
