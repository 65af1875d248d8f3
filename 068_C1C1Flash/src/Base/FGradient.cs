/*
 * Keeps up to eight gradient stops sorted by ratio and serializes them as a count byte followed by
 * each stop in order.
 */
using System;
using System.Collections;

namespace C1.C1Flash.Base
{
	internal class FGradient : IFSerialize
	{
		private ArrayList _list = new ArrayList();

		/// <summary>
		/// Returns the index of the first stop whose ratio is greater than or equal to the given
		/// one; for ratios 0, 128, 255 and a new 128, it returns 1.
		/// </summary>
		private int FindPos(uint ratio)
		{
			int n = 0;
			foreach (FGradRecord rec in _list)
			{
				if (rec.Ratio >= ratio) break;
				n++;
			}
			return n;
		}

		public void Add(FGradRecord record)
		{
			// A ninth record throws; because of the count limit the count byte never goes above 8.
			if (_list.Count >= 8)
			{
				throw new Exception(C1.Util.Localization.C1Localizer.GetString("No more gradient record could be added, limitation is 8."));
			}
			int n = FindPos(record.Ratio);
			// Equal ratios go before the existing ones, which keeps the list sorted.
			_list.Insert(n, record);
		}

		#region IFSerialize Members
		public void WriteToSWFStream(FSWFStream stream)
		{
			stream.WriteByte((uint)_list.Count);
			foreach (FGradRecord rec in _list)
			{
				rec.WriteToSWFStream(stream);
			}
		}
		#endregion
	}
}
