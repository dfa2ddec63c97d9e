/*
 * Runs the conversion, tag-removal and copy helpers on a tiny tagged image, in a fresh temporary
 * folder for each test, and checks the files and tags they leave. The static constructor sets up
 * PATH once for the whole process, and every test builds its input through TaggedRaw.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RawBaker;
using Xunit;

namespace RawBaker.Tests
{
    /// <summary>
    /// Runs RawBakerHelper against the rawdng stand-in in stubs/ and Debian's exiv2, both reached
    /// under the bare names that the program uses, from a folder put first on PATH.
    /// </summary>
    public class ConversionTests
    {
        static ConversionTests()
        {
            string bin = Directory.CreateTempSubdirectory("rawbaker-bin").FullName;
            string stubs = Path.Combine(RepositoryRoot(AppContext.BaseDirectory), "stubs");
            string path = Environment.GetEnvironmentVariable("PATH");
            // PATH is split on ':', the Unix separator; First throws if no exiv2 is found, which
            // fails every test in the class.
            string exiv2 = path.Split(':').Select(d => Path.Combine(d, "exiv2")).First(File.Exists);
            // Links carrying the .exe names let the helpers' tool names resolve on this system.
            File.CreateSymbolicLink(Path.Combine(bin, "exiv2.exe"), exiv2);
            File.CreateSymbolicLink(Path.Combine(bin, "rawdng.exe"), Path.Combine(stubs, "rawdng.exe"));
            // Prepending makes these links win over anything else on PATH for the rest of the
            // process.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
        }

        /// <summary>
        /// Walks up from the folder of the test binaries until one contains stubs.
        /// </summary>
        private static string RepositoryRoot(string dir) =>
            Directory.Exists(Path.Combine(dir, "stubs")) ? dir : RepositoryRoot(Path.GetDirectoryName(dir));

        /// <summary>
        /// A 1x1 grey TIFF standing in for a RAW file, tagged with GPS, date and artist by exiv2.
        /// </summary>
        private static async Task<RawFile> TaggedRaw()
        {
            // A new folder per call keeps the tests' files apart.
            string dir = Directory.CreateTempSubdirectory("rawbaker").FullName;
            string source = Path.Combine(dir, "a.nef");
            using (var writer = new BinaryWriter(File.Create(source)))
            {
                writer.Write(new byte[] { (byte)'I', (byte)'I', 42, 0, 8, 0, 0, 0, 8, 0 });
                // Each entry is written as tag, type, a count of one and the value.
                foreach (var (tag, type, value) in new (ushort, ushort, uint)[] {
                    (256, 3, 1), (257, 3, 1), (258, 3, 8), (259, 3, 1), (262, 3, 1), (273, 4, 110), (278, 3, 1), (279, 4, 1) })
                {
                    writer.Write(tag); writer.Write(type); writer.Write(1u); writer.Write(value);
                }
                writer.Write(0u);
                writer.Write((byte)128);
            }
            // Sets GPS, date-taken and artist tags on the file so the removal steps have something
            // to strip.
            await RawBakerHelper.Run("exiv2.exe", "-M\"set Exif.GPSInfo.GPSLatitude 1/1 2/1 3/1\" -M\"set Exif.GPSInfo.GPSLatitudeRef N\" " +
                "-M\"set Exif.Photo.DateTimeOriginal 2024:05:01 10:00:00\" -M\"set Exif.Image.Artist Jane Doe\" \"" + source + "\"");
            // The output subfolder must exist beforehand; Folder "day1" places results under
            // out/day1.
            Directory.CreateDirectory(Path.Combine(dir, "out", "day1"));
            // A default FileSettings has every flag false.
            return new RawFile { FullPath = source, Name = "a", Extention = "nef", Folder = "day1", Output = Path.Combine(dir, "out"), Setting = new FileSettings() };
        }

        /// <summary>
        /// -pa prints all of a file's tags as text, which the assertions search.
        /// </summary>
        private static Task<string> Tags(string file) => RawBakerHelper.Run("exiv2.exe", "-pa \"" + file + "\"");

        [Fact]
        public async Task ConversionsWriteIntoTheirFolders()
        {
            RawFile raw = await TaggedRaw();
            await RawBakerHelper.ConvertToDNG(raw);
            await RawBakerHelper.ConvertToTIFF(raw);
            await RawBakerHelper.ConvertToJPEG(raw);

            string folder = Path.Combine(raw.Output, "day1");
            Assert.True(File.Exists(Path.Combine(folder, "a.dng")));
            // Extra images go into a subfolder named for their format, beside the DNG.
            Assert.True(File.Exists(Path.Combine(folder, "tiff", "a.tiff")));
            Assert.True(File.Exists(Path.Combine(folder, "jpeg", "a.jpeg")));
        }

        /// <summary>
        /// The first row removes nothing; each other row sets one flag, so each tag must vanish
        /// only under its own flag.
        /// </summary>
        [Theory]
        [InlineData(false, false, false)]
        [InlineData(true, false, false)]
        [InlineData(false, true, false)]
        [InlineData(false, false, true)]
        public async Task StripsOnlyTheChosenTags(bool gps, bool date, bool artist)
        {
            RawFile raw = await TaggedRaw();
            raw.Setting = new FileSettings { RemoveGPS = gps, RemoveDataTime = date, RemoveArtist = artist };
            await RawBakerHelper.ConvertToDNG(raw);
            await RawBakerHelper.RemoveDate(raw);
            await RawBakerHelper.RemoveGPS(raw);
            await RawBakerHelper.RemoveArtist(raw);

            string tags = await Tags(Path.Combine(raw.Output, "day1", "a.dng"));
            // The trailing space keeps GPSLatitudeRef, which is also set, from matching.
            Assert.Equal(!gps, tags.Contains("Exif.GPSInfo.GPSLatitude "));
            Assert.Equal(!date, tags.Contains("Exif.Photo.DateTimeOriginal"));
            Assert.Equal(!artist, tags.Contains("Exif.Image.Artist"));
        }

        [Fact]
        public async Task OriginalIsCopiedAndRemovedOnlyWhenSet()
        {
            RawFile raw = await TaggedRaw();
            string copy = Path.Combine(raw.Output, "day1", "a.nef");
            // With every flag false, both calls do nothing: no copy appears and the source stays.
            await RawBakerHelper.CopyOriginal(raw);
            await RawBakerHelper.RemoveOriginal(raw);
            Assert.False(File.Exists(copy));
            Assert.True(File.Exists(raw.FullPath));

            byte[] original = File.ReadAllBytes(raw.FullPath);
            raw.Setting = new FileSettings { CopyOriginal = true, RemoveOriginal = true };
            // The source stays open in a reader, as a viewer would hold it; copying only reads it.
            using (File.OpenRead(raw.FullPath))
                await RawBakerHelper.CopyOriginal(raw);
            await RawBakerHelper.RemoveOriginal(raw);
            // The copy matches the original byte for byte, and the source is gone.
            Assert.Equal(original, File.ReadAllBytes(copy));
            Assert.False(File.Exists(raw.FullPath));
        }
    }
}
