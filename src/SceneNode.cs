/*
 * A node in an intrusive tree. Each node points at its owner IScene, its parent, its first child
 * and its next sibling, so a parent's children form a singly linked list kept sorted by mPriority.
 * AttachOwner inserts a node by priority, 階層除去 unlinks it, and the Layer setter moves it by doing
 * both. LoadContentTree and UnloadContentTree recurse over the tree calling each owner's
 * LoadContent or Initialize. DrawTree walks iteratively with a stack, calling DeviceReset on each
 * node before its children.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	/// <summary>
	/// シーングラフ、キャラクターグラフの基準となるクラス
	/// </summary>
	public partial class SceneNode : IUnloadable
	{
		/// <summary>
		/// 対象特性の親
		/// </summary>
		private IScene mObject;

		/// <summary>
		/// 自分の次に繋がれる兄弟
		/// </summary>
		private SceneNode mNext;

		/// <summary>
		/// 最初に繋がれる子供
		/// </summary>
		private SceneNode mChild;

		/// <summary>
		/// 親
		/// </summary>
		private SceneNode mParent;

		/// <summary>
		/// 親の中でいくつ目に並べるかの優先順位
		/// </summary>
		private int mPriority;

		/// <summary>
		/// Set to the owner's runtime type at construction.
		/// </summary>
		private System.Type mType;

		/// <summary>
		/// AssignDepth skips children whose flag is false, together with their subtrees.
		/// </summary>
		private bool mFlag;

		/// <summary>
		/// 読込に使ったグラフィックデバイス
		/// </summary>
		private GraphicsDevice mDevice;


		/// <summary>
		/// When attached, the node is unlinked and then re-inserted through the parent, so it moves
		/// to its new place by priority; this requires mObject.Root to return this node.
		/// </summary>
		public int Layer { get { return mPriority; } set { if (mParent != null) { 階層除去(); mPriority = value; mParent.AttachOwner(mObject); } else { mPriority = value; }  } }

		public System.Type OwnerType { get { return mType; } set { mType = value; } }

		public bool IsEnabled { get { return mFlag; } set { mFlag = value; } }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="o"></param>
		/// <param name="priority"></param>
		public SceneNode(IScene o, int priority)
		{
			mObject = o;
			mNext = null;
			mChild = null;
			mParent = null;
			mPriority = priority;

			mType = o.GetType();
			mFlag = true;

			mDevice = null;
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~SceneNode()
		{
			ReleaseUnmanaged(false);
		}

		/// <summary>
		/// シーングラフ用のデストラクタ
		/// </summary>
		public void Unload()
		{
			ReleaseUnmanaged(true);

			GC.SuppressFinalize(this);
		}

		protected virtual void ReleaseUnmanaged(bool B)
		{
			if (B)
			{
				if (mDevice != null)
				{
					// Content is unloaded only if LoadContentTree ran, since that is what sets
					// mDevice.
					UnloadContentTree();
				}

				// 親から自分を外す
				階層除去();

				// The next sibling is read before calling Unload because each child's Unload
				// detaches it and clears its mNext.
				SceneNode current = mChild;
				while (current != null)
				{
					SceneNode next = current.mNext;

					current.Unload();

					current = next;
				}
			}
		}

		/// <summary>
		/// キャラクター型から取得
		/// </summary>
		/// <typeparam name="T0"></typeparam>
		/// <returns></returns>
		public T0 FindComponent<T0>()
		{
			// Searches direct children only, in priority order; returns the first match or default
			// (null for reference types).
			for (SceneNode current = mChild; current != null; current = current.mNext)
			{
				if (current.mObject is T0)
				{
					return (T0)current.mObject;
				}
			}
			return default(T0);
		}

		/// <summary>
		/// キャラクター型から全て取得
		/// </summary>
		public List<T0> FindComponents<T0>()
		{
			List<T0> ret = new List<T0>();

			for (SceneNode current = mChild; current != null; current = current.mNext)
			{
				if (current.mObject is T0)
				{
					ret.Add((T0)current.mObject);
				}
			}

			return ret;
		}

		/// <summary>
		/// 親がいたらその中から探す
		/// </summary>
		/// <typeparam name="T0"></typeparam>
		/// <returns></returns>
		public T0 FindInAncestors<T0>()
		{
			// Searches only the parent's direct children, which include this node itself, and not
			// further ancestors.
			if(mParent == null)
			{
				return default(T0);
			}
			else
			{
				return mParent.FindComponent<T0>();
			}
		}

		/// <summary>
		/// 指定したシーンを優先順位に従って階層に繋ぐ。既に繋がれていたら何もしない。
		/// Nodes of equal priority keep the order they were attached in.
		/// </summary>
		public void AttachOwner(IScene w)
		{
			SceneNode node = w.Root;

			// A node that already has any parent is left where it is; moving it to another parent
			// needs DetachOwner first.
			if (node.mParent != null)
			{
				return;
			}
			node.mParent = this;

			SceneNode previous = null;
			for (SceneNode scan = mChild; scan != null; scan = scan.mNext)
			{
				// For example, with children at priorities 7, 8, 8 and 9, a new node at 8 goes
				// after the last 8 and before the 9.
				if (scan.mPriority > node.mPriority)
				{
					break;
				}
				previous = scan;
			}
			if (previous == null)
			{
				node.mNext = mChild;
				mChild = node;
			}
			else
			{
				node.mNext = previous.mNext;
				previous.mNext = node;
			}
		}

		/// <summary>
		/// 指定したシーンを階層から外す
		/// </summary>
		public void DetachOwner(IScene w)
		{
			w.Root.階層除去();
		}

		/// <summary>
		/// 読込
		/// </summary>
		public void LoadContentTree(GraphicsDevice 読込み用グラフィックデバイス)
		{
			// Storing the device marks the content as loaded for ReleaseUnmanaged.
			mDevice = 読込み用グラフィックデバイス;

			mObject.LoadContent(読込み用グラフィックデバイス);

			for (SceneNode current = mChild; current != null; current = current.mNext)
			{
				current.LoadContentTree(読込み用グラフィックデバイス);
			}
		}

		/// <summary>
		/// 解放
		/// </summary>
		public void UnloadContentTree()
		{
			// The owner's Initialize is called for this node before its children.
			mObject.Initialize();

			for (SceneNode current = mChild; current != null; current = current.mNext)
			{
				current.UnloadContentTree();
			}

			mDevice = null;
		}

		/// <summary>
		/// 階層を順にたどって描画する
		/// </summary>
		public void DrawTree(GraphicsDevice 描画用グラフィックデバイス)
		{
			// The walk also continues into this node's later siblings; on a node without siblings
			// it covers only its own subtree.
			SceneNode current = this;

			Stack<SceneNode> stack = new Stack<SceneNode>(8);
			while (true)
			{
				{
					current.mObject.DeviceReset(描画用グラフィックデバイス);
				}
				if (current.mChild != null)
				{
					stack.Push(current);
					current = current.mChild;
				}
				else if (current.mNext == null)
				{
					// Climbs back up until an ancestor has a next sibling; an empty stack means
					// the walk is done.
					do
					{
						if (stack.Count == 0)
						{
							return;
						}
						else
						{
							current = stack.Pop();
							current = current.mNext;
						}
					} while (current == null);
				}
				else
				{
					current = current.mNext;
				}
			}
		}

		/// <summary>
		/// 親の子供一覧から自分を外す
		/// </summary>
		private void 階層除去()
		{
			if(mParent == null)
			{
				return;
			}

			SceneNode previous = null;
			for (SceneNode scan = mParent.mChild; scan != null; scan = scan.mNext)
			{
				if (scan == this)
				{
					break;
				}
				previous = scan;
			}
			if (previous == null)
			{
				mParent.mChild = this.mNext;
			}
			else
			{
				previous.mNext = this.mNext;
			}
			// Clearing the links lets AttachOwner accept the node again.
			mNext = null;
			mParent = null;
		}

		/// <summary>
		/// Passes n + 1 down to each enabled child.
		/// </summary>
		public void AssignDepth(int n)
		{
			for (SceneNode c = mChild; c != null; c = c.mNext)
			{
				if(c.mFlag)
					c.AssignDepth(n + 1);
			}
		}
	}
}
