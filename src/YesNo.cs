/*
 * Two values, with Human and Attacker aliasing Yes and No.
 */
namespace App
{
	public enum YesNo
	{
		Yes = 0,
		No = 1,
		Human = Yes,	// 操作するユニット
		Attacker = No	// 自動で動くユニット
	}
}
