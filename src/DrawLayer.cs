/*
 * Draw layers ordered by numeric value, where many names alias one value; for example, Offset16,
 * Alt16, Group16, Set16 and Background are all 16.
 */
namespace App
{
	enum DrawLayer
	{
		Offset0 = 0,
		Offset16 = 16,
		Offset32 = 32,
		Offset48 = 48,
		Offset64 = 64,
		Offset80 = 80,
		Offset96 = 96,
		Offset112 = 112,
		Offset128 = 128,
		Alt0 = 0,
		Alt16 = 16,
		Alt17 = 17,
		Alt32 = 32,
		Group0 = 0,
		Group16 = 16,
		Group32 = 32,
		Group48 = 48,
		Set0 = 0,
		Set16 = 16,
		Set32 = 32,
		Set48 = 48,
		Set64 = 64,
		Set80 = 80,
		Set96 = 96,
		Set112 = 112,
		Set128 = 128,
		Wide256 = 256,
		Background = 16,
		Chip = 32,
		Face = 32,
		qp = 48
	}
}
