using System.Collections.Generic;
using Xunit;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace App.Tests
{
	public class StoryTests
	{
		[Fact]
		public void TwoXSwapTheFaceAndLineThenRequestTheBattleAndReleaseTheTextures()
		{
			ScriptedGame.Play(SoundCue.Main, frame =>
			{
				if (frame == 0)
				{
					Assert.Equal(new[] { "あばばばばばばばばばばばばばば！！" }, Screen.Texts());
					Assert.Equal(new[] { "BackGround", "Facevip004", "FillCommand", "MessageWindow" }, Screen.Sprites());
					ScriptedGame.Tap(Keys.X);
				}
				if (frame == 1)
				{
					Assert.Equal(new[] { "ＡＤＶ部は間に合わなかったんだ！！ごぬんぬ！！" }, Screen.Texts());
					Assert.Equal(new[] { "BackGround", "Facevip000", "FillCommand", "MessageWindow" }, Screen.Sprites());
					Assert.Throws<KeyNotFoundException>(() => TextureCache.GetTexture("Facevip004"));
				}
				if (frame == 2)
				{
					ScriptedGame.Tap(Keys.X);
				}
				if (frame == 3)
				{
					Assert.Equal(SoundCue.Host, SceneManager.Instance.Requested);
				}
				if (frame == 4)
				{
					// The battle has replaced the story: only its own hold on the background is left.
					Assert.IsType<BattleScene>(BattleScene.Current);
					Assert.Throws<KeyNotFoundException>(() => TextureCache.GetTexture("Facevip000"));
					Assert.Throws<KeyNotFoundException>(() => TextureCache.GetTexture("MessageWindow"));
					Assert.Equal(1, TextureCache.GetTexture("BackGround").Opacity);
				}
				return frame < 4;
			});
		}
	}
}
