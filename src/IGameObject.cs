/*
 * Contract for frame-updated objects: an ActorNode plus Update and Dispose.
 */
using System;

namespace App
{
	public interface IGameObject : IDisposable
	{
		ActorNode Components { get; }
		void Update();
	}
}
