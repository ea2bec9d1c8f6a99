/*
 * A single-method contract that scenes implement for their unload step.
 */
namespace App
{
	public interface IUnloadable
	{
		void Unload();
	}
}
