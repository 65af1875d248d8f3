/*
 * Checks that a file larger than MaximumUploadSize is cut into numbered parts whose bytes join
 * back to the file, even when its stream returns fewer bytes than asked for on each read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FennoRa.Uploader;
using Xunit;

namespace FennoRaUploader.Tests
{
	public class FilePackagerTests
	{
		// A stream that, as a network or storage stream may, returns at most three bytes a read.
		private class ShortReadStream : MemoryStream
		{
			public ShortReadStream(byte[] data) : base(data) { }

			public override int Read(byte[] buffer, int offset, int count)
			{
				// With reads capped at three bytes, a four-byte part needs more than one Read
				// call.
				return base.Read(buffer, offset, Math.Min(count, 3));
			}
		}

		[Fact]
		public void SplitFileSendsItsBytesInTheAnnouncedParts()
		{
			byte[] data = Enumerable.Range(1, 10).Select(i => (byte)i).ToArray();
			var packager = new FilePackagerPartialFile { MaximumUploadSize = 4 };
			packager.Files = new List<UploadFileInfo> { new UploadFileInfo("a.bin", new ShortReadStream(data)) };

			UploadFilePartInfo[] parts = packager.GetPackages().Select(p => p.Single()).ToArray();

			Assert.Equal(data, parts.SelectMany(p => p.Data).ToArray());
			// Ten bytes with a limit of four need three parts, and each part carries the total of
			// 3, numbered from 1.
			Assert.Equal(new[] { 3, 3, 3 }, parts.Select(p => p.PartCount).ToArray());
			Assert.Equal(new[] { 1, 2, 3 }, parts.Select(p => p.PartNumber).ToArray());
		}
	}
}
