/*
 * Collects one button condition's flags and actions and writes them as a single condition-action
 * record. Conditions and key codes are OR-ed into one flags word, and actions are written in the
 * order they were added, followed by a zero byte. WriteToSWFStream puts a word before the record
 * equal to 2 plus the body size; for example, flags (2) plus one action byte (1) plus the end byte
 * (1) gives 6. WriteLastToSWFStream writes 0 in that place instead.
 */
using System.Collections;

namespace C1.C1Flash.Base
{
	internal class FButtonCondition : IFSerialize
	{
		/// <summary>
		/// The low nine bits hold the transition conditions; the key code sits from bit 9 upward.
		/// </summary>
		private uint _conditionFlags;

		private ArrayList _actionRecordList = new ArrayList();

		public FButtonCondition() {}

		public void AddActionRecord(FActionRecord record)
		{
			this._actionRecordList.Add(record);
		}

		public void AddCondition(FCondition condition)
		{
			switch (condition)
			{
				case FCondition.OutDownToIdle:
				{
					this._conditionFlags |= (uint)64;
					return;
				}
				case FCondition.OutDownToOverDown:
				{
					this._conditionFlags |= (uint)32;
					return;
				}
				case FCondition.OverDownToOutDown:
				{
					this._conditionFlags |= (uint)16;
					return;
				}
				case FCondition.OverDownToOverUp:
				{
					this._conditionFlags |= (uint)8;
					return;
				}
				case FCondition.OverUpToOverDown:
				{
					this._conditionFlags |= (uint)4;
					return;
				}
				case FCondition.OverUpToIdle:
				{
					this._conditionFlags |= (uint)2;
					return;
				}
				case FCondition.IdleToOverUp:
				{
					this._conditionFlags |= (uint)1;
					return;
				}
				case FCondition.OverDownToIdle:
				{
					this._conditionFlags |= (uint)256;
					return;
				}
				case FCondition.IdleToOverDown:
				{
					this._conditionFlags |= (uint)128;
					return;
				}
				default:
				{
					return;
				}
			}
		}

		public void AddKeyCode(uint keyCode)
		{
			// Shifts the key past the nine condition bits; for example, key 13 becomes 13<<9 =
			// 6656.
			this._conditionFlags |= keyCode << 9;
		}

		/// <summary>
		/// Empties the actions and flags so the instance can describe another condition.
		/// </summary>
		public void Clear()
		{
			this._actionRecordList.Clear();
			this._conditionFlags = 0;
		}

		public virtual void WriteToSWFStream(FSWFStream stream)
		{
			FSWFStream fSWFStreams = new FSWFStream();
			fSWFStreams.WriteWord(this._conditionFlags);
			foreach (FActionRecord actionRecord in this._actionRecordList)
			{
				actionRecord.WriteToSWFStream(fSWFStreams);
			}
			fSWFStreams.WriteByte(0);
			stream.WriteWord(2 + fSWFStreams.Size);
			stream.Append(fSWFStreams);
		}

		public void WriteLastToSWFStream(FSWFStream stream)
		{
			stream.WriteWord(0);
			stream.WriteWord(this._conditionFlags);
			foreach (FActionRecord actionRecord in this._actionRecordList)
			{
				actionRecord.WriteToSWFStream(stream);
			}
			stream.WriteByte(0);
			stream.FlushBits();
		}
	}
}
