/*
 * A catalog file entry plus its full source path and the output root used by the conversions.
 */
namespace RawBaker
{
    public class RawFile: LrcatFile
    {
        public string FullPath { get; set; }

        public string Output { get; set; }
        
    }
}
