/*
 * Three FilePackager strategies turn the inherited Files into a lazy sequence of
 * UploadFilePartPackage objects, and a factory picks one of them from a FilesPerRequest value. The
 * multi-file packager yields one package holding every file, and the single-file packager yields
 * one package per file. The partial packager reads each file's stream in chunks and yields one
 * package per chunk, with its part number and part count. Packages holding a single file or part
 * set ServerWaitForOneFile, which the upload manager reads to choose its request shape.
 * GetMaxSizePerUpload reports the largest payload each strategy may put in one package.
 */
using System.Collections.Generic;
using System.Linq;

namespace FennoRa.Uploader
{
    public class FilePackagerMultiFile : FilePackager
    {
        public override long GetMaxSizePerUpload()
        {
            return GetTotalSize();
        }

        public override IEnumerable<UploadFilePartPackage> GetPackages()
        {
            // The package is yielded after the loop whatever the file count, so with no files one
            // empty package is still produced.
            var package = new UploadFilePartPackage { ServerWaitForOneFile = false };
            foreach (var file in Files)
            {
                package.Add(new UploadFilePartInfo(file));
            }
            yield return package;
        }
    }

    public class FilePackagerSingleFile : FilePackager
    {
        public override long GetMaxSizePerUpload()
        {
            // The appended zero keeps Max from throwing on an empty sequence, so no files gives 0;
            // files of 10 and 40 bytes give 40.
            return Files
              .Select(file => file.GetSize())
              .Concat(new long[] { 0 })
              .Max();
        }

        public override IEnumerable<UploadFilePartPackage> GetPackages()
        {
            foreach (var file in Files)
            {
                var package = new UploadFilePartPackage { ServerWaitForOneFile = true };
                package.Add(new UploadFilePartInfo(file));
                yield return package;
            }
        }
    }

    public static class FilePackagerFactory
    {
        public static FilePackager Create(FilesPerRequest mode)
        {
            switch (mode)
            {
                case FilesPerRequest.OneFilePerRequest:
                    return new FilePackagerSingleFile();
                case FilesPerRequest.SplitFilesIntoMultipleRequests:
                    return new FilePackagerPartialFile();
                case FilesPerRequest.AllFilesInOneRequest:
                // Any value other than the two cases above, including a cast integer outside the
                // enum, falls through to the all-files packager.
                default:
                    return new FilePackagerMultiFile();
            }
        }
    }

    public class FilePackagerPartialFile : FilePackager
    {
        public override long GetMaxSizePerUpload()
        {
            return MaximumUploadSize;
        }

        public override IEnumerable<UploadFilePartPackage> GetPackages()
        {
            // A MaximumUploadSize of -1 is treated as unset, and chunks then default to 1,048,576
            // bytes.
            long maxUploadSize = MaximumUploadSize != -1
                                   ? MaximumUploadSize
                                   : 1048576; // 1 MB

            foreach (UploadFileInfo file in Files)
            {
                long lastByteRead = 0;
                long fileLength = file.File.Length;
                // The part count is fixed from the length before reading: a 2,500,000-byte file
                // with 1 MB chunks gives ceil(2.38) = 3 parts, numbered 1 to 3.
                var partCount = System.Convert.ToInt32(System.Math.Ceiling(fileLength / (double)maxUploadSize));
                var partNumber = 1;

                while (lastByteRead < fileLength)
                {
                    var remainingBytes = fileLength - lastByteRead;
                    // Each buffer takes the smaller of the chunk size and the bytes left, so in
                    // the example above the last part is 402,848 bytes.
                    var buffer = new byte[remainingBytes > maxUploadSize ? maxUploadSize : remainingBytes];

                    // The position advances by the count actually read, not by the buffer size;
                    // reads repeat until the buffer is full or the stream ends.
                    var readBytes = 0;
                    int chunkRead;
                    while (readBytes < buffer.Length
                           && (chunkRead = file.File.Read(buffer, readBytes, buffer.Length - readBytes)) > 0)
                    {
                        readBytes += chunkRead;
                    }
                    // A stream that ends early stops this file's parts here, so fewer than
                    // partCount packages can be yielded for it.
                    if (readBytes == 0)
                    {
                        break;
                    }
                    if (readBytes < buffer.Length)
                    {
                        System.Array.Resize(ref buffer, readBytes);
                    }
                    lastByteRead += readBytes;

                    var package = new UploadFilePartPackage { ServerWaitForOneFile = true };
                    package.Add(new UploadFilePartInfo(file.Name, buffer, partNumber, partCount));
                    partNumber++;
                    yield return package;
                }
            }
        }
    }
}
