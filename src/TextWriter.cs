/*
 * A cursor that queues text into a Player for one slot. It starts at a given position and color
 * and moves down by mLead after each line. Here mPriority holds the target slot number.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	/// <summary>
	/// uiの中のクラス
	/// 表示文字の編集
	/// </summary>
	class TextWriter
	{
		private Player mI;

		private Vector2 mInitPos;

		private Color mInitColor;

		private int mLead;

		private int mPriority;

		public TextWriter(Player i, ref Vector2 pos, ref Color color, int priority, int lead)
		{
			mI = i;

			mInitPos = pos;
			mInitColor = color;
			mPriority = priority;
			mLead = lead;
		}

		public void WriteText(string str)
		{
			// The text is queued at the current position, then Y advances once per newline, e.g.
			// "a\nb" advances by one lead.
			mI.QueueText(ref mInitPos, ref mInitColor, mPriority, str);

			int rn = 0;
			foreach (char c in str)
			{
				if (c == '\n') rn += 1;
			}

			mInitPos.Y += mLead * rn;
		}

		public void WriteLine(string str)
		{
			mI.QueueText(ref mInitPos, ref mInitColor, mPriority, str);

			// Always advances by exactly one lead, whatever the text contains.
			mInitPos.Y += mLead;
		}

		public void WriteText(string str, params object[] arg)
		{
			// string.Format throws FormatException for malformed placeholders.
			WriteText(string.Format(str, arg));
		}

		public void WriteLine(string str, params object[] arg)
		{
			WriteLine(string.Format(str, arg));
		}
	}
}
