/*
 * Keeps game objects in a tree in which each node holds one target plus links to its parent, its
 * first child and its next sibling, and every sibling list is kept sorted by ascending priority.
 * Attach inserts an object's node under this node, Unlink cuts a node out of its parent's list,
 * and setting Priority on an attached node chains the two to move it. UpdateAll walks the tree
 * depth-first with an explicit stack, calling Update on each target. The lookup methods scan only
 * one level of children.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace App
{
    /// <summary>
    /// アクティビティ(動的オブジェクト)を示すクラス.
    /// </summary>
	public class ActorNode : IDisposable
	{
        #region フィールド
        /// <summary>
        /// Attach and the Priority setter reach a node through its target's Components property, so
        /// re-attaching moves this node only when target.Components returns it.
        /// </summary>
        private IGameObject    target;  // ターゲット.
        /// <summary>
        /// Next sibling in the parent's child list; null for the last sibling and for any detached
        /// node.
        /// </summary>
        private ActorNode  next;  // 次のオブジェクト.
        /// <summary>
        /// Head of the child list, which is the child with the lowest priority.
        /// </summary>
        private ActorNode  child;  // 子オブジェクト.
        private ActorNode  parent;  // 親オブジェクト.
        /// <summary>
        /// Sort key among siblings; Attach places a node before any sibling whose priority is equal
        /// or higher.
        /// </summary>
        private int     priority;  // 位置.
        /// <summary>
        /// Runtime type of the target, captured once in the constructor.
        /// </summary>
        private Type    componentType;
        /// <summary>
        /// Read only by PrintTree here; UpdateAll does not consult it.
        /// </summary>
        private bool enabled;  // 起動であるか決める.

        #endregion
		
        #region プロパティ
        /// <summary>
        /// 位置を設定する
        /// </summary>
        public int Priority
        {
            get
            {
                return priority;
            }
            set
            {
                // The parent is saved first because Unlink clears it, and Attach then re-inserts
                // the node in sorted position under the same parent with the new value.
                if (parent != null)
                {
                    ActorNode owner = parent;
                    Unlink();
                    owner.Attach(target, value);
                }
                else
                {
                    // A detached node only stores the value; any later Attach overwrites it with
                    // its own step argument.
                    priority = value;
                }
            }
        }
        public Type ComponentType
        {
            get { return componentType; }
        }
        /// <summary>
        /// 起動を設定する
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }
        #endregion

        #region 構築 
        /// <summary>
        /// クラス初期化.
        /// </summary>
        /// <param name="target"></param>
		public ActorNode(IGameObject target)
		{
            this.target = target;
            next = null;
            child = null;
            parent = null;
            priority = 0;
			// GetType is called on target, so a null target throws here.
			componentType = target.GetType();
            enabled = true;
        }

        /// <summary>
        /// クラスの取扱処理.
        /// </summary>
        ~ActorNode()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            // Disposes the children, then suppresses the finalizer, which does nothing.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 子オブジェクトを破棄する.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose detaches this node and disposes its children's targets; the
            // finalizer path leaves the tree alone.
            if (disposing)
            {
                // ツリーから外す.
                this.Unlink();

                ActorNode ac = this.child;
                while (ac != null)
                {
                    // The sibling link is read before the child's target is disposed, so the walk
                    // goes on even if that call changes the child's links.
                    ActorNode next = ac.next;
                    ac.target.Dispose();
                    ac = next;
                }
            }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// Returns the first direct child, in priority order, whose target is a T0, or default(T0)
        /// when none matches; the cast goes through object because T0 has no constraint.
        /// </summary>
        public T0 FindComponent<T0>()
        {
            ActorNode ac = this.child;
            while (ac != null)
            {
                {
                    if (ac.target is T0)
                    {
                        return (T0)(object)ac.target;
                    }
                }
                ac = ac.next;
            }
            return default(T0);
        }
        /// <summary>
        /// タイプを探して戻す.
        /// やや重い
        /// </summary>
        /// <typeparam name="T0">探しているタイプ</typeparam>
        /// <returns>対象のリスト</returns>
        public List<T0> FindComponents<T0>()
        {
            // Gathers every matching direct child in priority order; when nothing matches the
            // result is an empty list, never null.
            List<T0> result = new List<T0>();
            ActorNode ac = this.child;
            while (ac != null)
            {
                if (ac.target is T0)
                {
                    result.Add((T0)(object)ac.target);
                }
                ac = ac.next;
            }
            return result;
        }

        /// <summary>
        /// Searches the parent's direct children, which include this node's own target, so a
        /// matching target of this node can be the result.
        /// </summary>
        public T0 FindInParent<T0>()
        {
            if (this.parent == null) return default(T0);
            return this.parent.FindComponent<T0>();
        }
        /// <summary>
        /// オブジェクトをツリーを入れる.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="step"></param>
        public void Attach(IGameObject target, int step)
        {
            // A node counts as already in a tree when it has a parent or a next sibling, and in
            // that case Attach returns without moving it.
            ActorNode ac = target.Components;
            ac.priority = step;
            
            // 既にツリーにある場合は何もしない.
            if (ac.next != null || ac.parent != null)
            {
                return;
            }
            ac.parent = this;

            // 優先度順に挿入位置を探す.
            ActorNode prev = null;
            ActorNode next;
            // The scan stops at the first sibling with priority greater than or equal to the new
            // one; inserting 3 among 1, 3, 3 places it after 1 and before both 3s.
            for (next = this.child; next != null;next = next.next )
            {
                if (next.priority >= ac.priority ) break;
                prev = next;
            }
            // prev stays null when the list is empty or every sibling's priority is at least the
            // new one, so the node becomes the new head.
            if (prev == null)
            {
                ac.next = this.child;
                this.child = ac;
            }
            else
            {
                ac.next = prev.next;
                prev.next = ac;
            }
        }

        /// <summary>
        /// ツリーから除去.
        /// </summary>
        /// <param name="target"></param>
        public void Detach(IGameObject target)
        {
            // Unlinks the target's node from whatever parent holds it, whether or not that parent
            // is this node.
            target.Components.Unlink();
        }

        /// <summary>
        /// 全オブジェクトの更新を呼ぶ.
        /// </summary>
        public void UpdateAll()
        {
            // 深さの最大値は8と仮定
            Stack<ActorNode> stack = new Stack<ActorNode>(8);
            // Pre-order walk starting with this node itself; the stack holds ancestors whose next
            // siblings are still to be visited, and its capacity of 8 is only an initial size.
            ActorNode current = this;
            while (true)
            {
                //自分の更新を行う
                current.target.Update();
                
                // After a leaf with no next sibling, ancestors are popped until one has a next
                // sibling; an empty stack ends the walk, and if this root node has siblings the
                // walk carries on into them.
                if (current.child != null)
                {
                    //現在はスタックを押して、深さに入る
                    stack.Push(current);
                    current = current.child;
                }
                else if (current.next == null)
                {
                    //子も次のオブジェクトもない場合、親へ戻る
                    do
                    {
                        //スタックが空なら全部終わり
                        if (stack.Count == 0) return;
                        //親に戻る
                        current = stack.Pop();
                        //親の次のオブジェクトへ
                        current = current.next;
                    } while (current == null);
                }
                else
                {
                    //次のオブジェクトへ進む
                    current = current.next;
                }
            }
        }


        /// <summary>
        /// ツリー部分を切り出す.
        /// </summary>
        private void Unlink()
        {
            // A detached node has nothing to remove.
            if (parent == null) return;

            //親の子リストから自分の直前を探す
            ActorNode pp = null;
            for (ActorNode p = parent.child; p != null; p = p.next)
            {
                if (p == this) break;
                pp = p;
            }
            // pp is null when this node is the head of the parent's child list, so the head moves
            // to this node's next sibling.
            if (pp == null)
            {
                parent.child = next;
            }
            else
            {
                pp.next = next;
            }
            // Clearing both links marks the node as detached, which is what Attach checks before
            // inserting.
            next = null;
            parent = null;
        }

        /// <summary>
        /// 有効な子を順に辿る.
        /// </summary>
        public void PrintTree(int step)
        {
            // Recurses into enabled children only, passing a depth one greater at each level; a
            // disabled child's whole subtree is skipped.
            for (ActorNode p = child; p != null; p = p.next)
            {
                if (p.enabled)
                {
                    p.PrintTree(step + 1);
                }
            }
        }
        #endregion
	}
}
