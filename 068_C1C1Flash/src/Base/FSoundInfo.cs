/*
 * Keeps the playback options of a started sound and writes them as one flag byte, followed only by
 * the optional fields whose flags are set.
 */
namespace C1.C1Flash.Base
{
	/// <summary>
	/// The SWF SOUNDINFO record: how a StartSound tag plays (or stops) a sound.
	/// </summary>
	internal class FSoundInfo : IFSerialize
	{
		internal enum SyncType
		{
			SyncNone = 0,
			SyncNoMultiple = 1,
			SyncStop = 2,
		}

		private SyncType _sync;
		private bool _hasEnvelope, _hasLoops, _hasOutPoint, _hasInPoint;
		private uint _inPoint, _outPoint;
		private ushort _loopCount;
		private byte _envelopePoints;
		private uint[] _envelope;

		/// <param name="envelope">Per point: the position in samples and the left and right levels, three numbers each.</param>
		public FSoundInfo(SyncType sync, bool hasEnvelope, bool hasLoops, bool hasOutPoint, bool hasInPoint,
			uint inPoint, uint outPoint, ushort loopCount, byte envelopePoints, uint[] envelope)
		{
			_sync = sync;
			_hasEnvelope = hasEnvelope;
			_hasLoops = hasLoops;
			_hasOutPoint = hasOutPoint;
			_hasInPoint = hasInPoint;
			_inPoint = inPoint;
			_outPoint = outPoint;
			_loopCount = loopCount;
			_envelopePoints = envelopePoints;
			_envelope = envelope;
		}

		public void WriteToSWFStream(FSWFStream stream)
		{
			// Two reserved zero bits come first, then the sync flags: SyncNone leaves both flags
			// clear, and the enum's own numbers are never written.
			stream.WriteBits(0, 2);
			stream.WriteBits(_sync == SyncType.SyncStop ? 1u : 0u, 1);
			stream.WriteBits(_sync == SyncType.SyncNoMultiple ? 1u : 0u, 1);
			stream.WriteBits(_hasEnvelope ? 1u : 0u, 1);
			stream.WriteBits(_hasLoops ? 1u : 0u, 1);
			stream.WriteBits(_hasOutPoint ? 1u : 0u, 1);
			stream.WriteBits(_hasInPoint ? 1u : 0u, 1);
			// The optional fields follow in a fixed order: in point, out point, loop count,
			// envelope. Values passed for unflagged fields are ignored.
			if (_hasInPoint)
				stream.WriteDWord(_inPoint);
			if (_hasOutPoint)
				stream.WriteDWord(_outPoint);
			if (_hasLoops)
				stream.WriteWord(_loopCount);
			if (_hasEnvelope)
			{
				stream.WriteByte(_envelopePoints);
				// The point count, not the array length, drives this loop, so the array needs
				// three values per point: with 2 points, entries 0 to 5 are read, each position as
				// 32 bits and each level as 16.
				for (int i = 0; i < _envelopePoints; i++)
				{
					stream.WriteDWord(_envelope[i * 3]);
					stream.WriteWord(_envelope[i * 3 + 1]);
					stream.WriteWord(_envelope[i * 3 + 2]);
				}
			}
		}
	}
}
