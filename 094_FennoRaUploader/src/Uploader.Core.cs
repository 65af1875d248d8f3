/*
 * Two option enums: a multipart post encoding, and how files map to requests.
 */
namespace FennoRa.Uploader
{
	public enum MultipartPostEncoding { Binary, Base64 }

	public enum FilesPerRequest
	{
		OneFilePerRequest,
		AllFilesInOneRequest,
		SplitFilesIntoMultipleRequests
	}
}
