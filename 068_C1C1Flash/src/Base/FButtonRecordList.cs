/*
 * Keeps button records in insertion order and writes them back to back. Size counts records, not
 * bytes, and no end marker is written here.
 */
using System.Collections;

namespace C1.C1Flash.Base
{
	internal class FButtonRecordList : IFSerialize
	{
		private ArrayList _buttonRecords = new ArrayList();

		public FButtonRecordList() {}

		public void AddRecord(FButtonRecord record)
		{
			this._buttonRecords.Add(record);
		}

		public int Size
		{
			get
			{
				return this._buttonRecords.Count;
			}
		}

		public void WriteToSWFStream(FSWFStream stream)
		{
			foreach (FButtonRecord buttonRecord in this._buttonRecords)
			{
				buttonRecord.WriteToSWFStream(stream);
			}
		}
	}
}
