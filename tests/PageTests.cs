using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace App.Tests
{
	public class PageTests
	{
		/// <summary>
		/// With C held, W steps the page up and Q down, wrapping round 0 to 2; the readout queued for
		/// page 2 shows only there.
		/// </summary>
		[Fact]
		public void CWithQOrWStepsThePageRoundAndTextForAHiddenPageIsDropped()
		{
			Keys[] taps = { Keys.W, Keys.W, Keys.W, Keys.Q };
			string[] shown = new string[taps.Length + 1];
			bool readoutOnPage2Only = true;
			ScriptedGame.Play(SoundCue.Title, frame =>
			{
				if (frame == 0)
				{
					Player.Instance.Slot = Slots.FirstSlot;
					Keyboard.SetKeyState(Keys.C, true);
				}
				int step = frame / 4;
				if (frame % 4 == 3)
				{
					shown[step] = Screen.Page().First();
					bool readout = Screen.Page().Any(line => line.StartsWith("ProcessorTime"));
					readoutOnPage2Only &= readout == (shown[step] == "P02");
					if (step < taps.Length)
					{
						ScriptedGame.Tap(taps[step]);
					}
				}
				return frame < 4 * taps.Length + 3;
			});
			Keyboard.SetKeyState(Keys.C, false);

			Assert.Equal(new[] { "P00", "P01", "P02", "P00", "P02" }, shown);
			Assert.True(readoutOnPage2Only);
		}
	}
}
