/*
 * Scene contract: a root SceneNode, content loading, initialization, device reset and
 * IUnloadable's Unload.
 */
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	public interface IScene : IUnloadable
	{
		SceneNode Root { get; }
		void LoadContent(GraphicsDevice graphicsDevice);
		void Initialize();
		void DeviceReset(GraphicsDevice graphicsDevice);
	}
}
