using System;
using System.Collections.Generic;
using System.Linq;

namespace App
{
	class UnitOrder : IComparer<Unit>
	{

		#region IComparer<Unit> メンバ

		/// <summary>
		/// Units that cannot act, or null, sort to the end. Ready units come first by charge from
		/// high to low, then by Stats.id from low to high.
		/// </summary>
		public int Compare(Unit x, Unit y)
		{
			if(x == null || !x.CanAct())
			{
				if (y == null || !y.CanAct()) return 0;
				return 1;
			}

			if (y == null || !y.CanAct()) return -1;

			int ret = x.Charge.CompareTo(y.Charge);

			if (ret != 0) return -ret;

			return x.Stats.id.CompareTo(y.Stats.id);
		}

		#endregion
	}
}
