/*
 * Compression choice for the DNG output, copied into each file's settings when a run starts.
 */
namespace RawBaker
{
    public enum CompressionType
    {
        Default,
        Lossless,
        Uncompressed
    }
}
