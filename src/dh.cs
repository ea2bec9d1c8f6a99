/*
 * Draw command kinds, plus ISized for integer width and height.
 */
namespace App
{
	enum DrawKind
	{
		Fill = 0,
		Outline = 1,
		Rect = 2,
		Line = 3,
		Text = 4,
		Sprite = 5
	}
	
	interface ISized
	{
		int Width { get; }
		int Height { get; }
	}
}
