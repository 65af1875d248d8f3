/*
 * Collects button records and conditions, then writes a DefineButton2 tag. The tag holds the ID, a
 * menu flag byte, a word offset to the conditions, the records ended by a zero byte, and then the
 * conditions.
 */
namespace C1.C1Flash.Base
{
	internal class DTDefineButton : DefTag
	{
		bool _menuFlag;
		System.Collections.ArrayList _conditionList = new System.Collections.ArrayList();
		System.Collections.ArrayList _buttonRecords = new System.Collections.ArrayList();

		public DTDefineButton(bool menuFlag)
		{
			_menuFlag = menuFlag;
		}

		public void AddButtonCondition(FButtonCondition condition)
		{
			_conditionList.Add(condition);
		}

		public void AddButtonRecord(FButtonRecord record)
		{
			_buttonRecords.Add(record);
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			FSWFStream dataStream = new FSWFStream();

			dataStream.WriteWord(ID);
			dataStream.WriteByte(_menuFlag?(uint)1:(uint)0);

			FSWFStream tmpStream = new FSWFStream();

			foreach(FButtonRecord fbr in _buttonRecords)
			{
				fbr.WriteToSWFStream(tmpStream);
			}

			tmpStream.WriteByte(0);

			// The offset counts from its own two bytes. Records totalling 20 bytes, plus the end
			// byte, give 21 + 2 = 23.
			uint buttonActionOffset = tmpStream.Size + 2;
			dataStream.WriteWord(buttonActionOffset);

			dataStream.Append(tmpStream);

			//write the condition
			int len = _conditionList.Count;
			for(int i=0;i<len;i++)
			{
				FButtonCondition cond = (FButtonCondition)_conditionList[i];
				// The last condition goes through WriteLastToSWFStream and the others through
				// WriteToSWFStream, kept in the order they were added.
				if(i == len-1)
					cond.WriteLastToSWFStream(dataStream);
				else
					cond.WriteToSWFStream(dataStream);
			}

			stream.AppendTag(SWFTags.DefineButton2,dataStream.Size,dataStream);
		}
	}
}
