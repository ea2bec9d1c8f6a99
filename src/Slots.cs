/*
 * Slot numbers for Player's text; SlotCount bounds the wraparound.
 */
namespace App
{
	class Slots
	{
		public static readonly int FirstSlot = 0;

		public static readonly int HudSlot = 1;

		public static readonly int OverlaySlot = 2;

		public static readonly int SlotCount = 3;
	}
}
