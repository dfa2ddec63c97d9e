/*
 * Options attached to each file: switches for stripping GPS, date and artist metadata, full
 * preview, and copying or deleting the original, plus the compression mode and an extra image
 * format.
 */
namespace RawBaker
{
    public class FileSettings
    {
        public bool RemoveGPS { get; set; }
        public bool RemoveDataTime { get; set; }
        public bool RemoveArtist { get; set; }
        public bool FullPreview { get; set; }
        public bool RemoveOriginal { get; set; }
        public bool CopyOriginal { get; set; }

        public CompressionType CompressType { get; set; }

        public AdditionalImageType AdditionalImage { get; set; }
    }
}
