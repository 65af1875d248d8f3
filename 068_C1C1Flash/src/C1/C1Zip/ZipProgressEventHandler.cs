/*
 * Declares the handler signature for zip progress events: a sender and ZipProgressEventArgs.
 */
namespace C1.C1Zip
{
    public delegate void ZipProgressEventHandler(object sender, ZipProgressEventArgs e);
}
