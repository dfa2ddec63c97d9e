/*
 * Static helpers behind the conversion work. Run starts external tools as child processes:
 * rawdng.exe turns a RawFile into DNG, TIFF, JPEG or PNG, and exiv2.exe deletes metadata tags from
 * the written DNG. Every output path is built from Output, Folder and Name, so the metadata
 * removers expect ConvertToDNG to have run first, and RemoveOriginal has to follow every step that
 * reads FullPath. The class also keeps a once-a-day usage limit in application settings, lists
 * file paths from a catalog database, builds thumbnails and formats byte counts, and its public
 * static fields are shared process-wide.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Net.Cache;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace RawBaker
{
    public static class RawBakerHelper
    {
        /// <summary>
        /// Bare file names rather than absolute paths, so the executables are located by normal
        /// process lookup when Run starts them.
        /// </summary>
        private static readonly string rawdng = "rawdng.exe";
        private static readonly string exiv2 = "exiv2.exe";

        /// <summary>
        /// CkeckLimitation resets the stored count lm to DailyLimit once a day and copies it into
        /// Limit, capped at 30.
        /// </summary>
        public static int DailyLimit = 30;
        public static int Limit = 30;

        /// <summary>
        /// Public mutable values shared across the process; this class sets only their starting
        /// values.
        /// </summary>
        public static int workingCounter = 0;
        public static int processedCounter = 0;

        public static int workingLimit = 5;

        /// <summary>
        /// Lowercase extensions with a leading dot; dialogFilter lists the same set, so both need
        /// to change together when a format is added.
        /// </summary>
        public static string[] extentions = new string[] {
            ".arw", ".nef", ".cr2", ".cr3", ".crw", ".nrw", ".raw", ".srw", ".srf", ".sr2", ".mrw", ".orf", ".rw2", ".pef", ".sr2", ".3fr", ".rwl"
        };

        /// <summary>
        /// Standard file dialog filter: the text before the pipe is what the user sees, and the
        /// semicolon-separated patterns after it do the matching.
        /// </summary>
        public static string dialogFilter = "All Supported RAW Files (*.arw, *.nef, *.cr2, *.cr3, *.crw, *.nrw, *.raw, *.srw, *.srf, *.sr2, *.mrw, *.orf, *.rw2, *.pef, *.sr2, *.3fr, *.rwl )|*.arw; *.nef; *.cr2; *.cr3; *.crw; *.nrw; *.raw; *.srw; *.srf; *.sr2; *.mrw; *.orf; *.rw2; *.pef; *.sr2; *.3fr; *.rwl";

        /// <summary>
        /// ShowDialog blocks until the window closes, and a WPF window has to be created on the UI
        /// thread, so this is meant to be called from there.
        /// </summary>
        public static void ShowBox(string title, string msg)
        {
            var message = new MessageBoxWindow(title, msg);
            message.ShowDialog();
        }

        /// <summary>
        /// Reads and writes the persisted settings use (last reset time), lm (remaining count) and
        /// limitation, and leaves the effective cap in Limit.
        /// </summary>
        public static void CkeckLimitation()
        {
            // Forced to 30 on every call and persisted by the Save below.
            Properties.Settings.Default.limitation = 30;
            var last = Properties.Settings.Default.use;
            // MinValue means no time has been stored yet, so the first run stamps the current
            // time; the elapsed-days check below then sees 0 and leaves lm unchanged.
            if (last == DateTime.MinValue)
            {
                Properties.Settings.Default.use = DateTime.Now;
                last = DateTime.Now;
            }
            // Resets once at least 24 hours have passed: if use is 09:00 yesterday, a call at
            // 10:00 today (25 hours later) resets, but a call at 08:00 (23 hours later) does not.
            if ((DateTime.Now - last).TotalDays >= 1)
            {
                Properties.Settings.Default.use = DateTime.Now;
                Properties.Settings.Default.lm = DailyLimit;
            }
            Properties.Settings.Default.Save();
            // Limit is lm capped at 30, so a stored 45 becomes 30 and a stored 12 stays 12.
            Limit = Properties.Settings.Default.lm > 30 ? 30 : Properties.Settings.Default.lm;
        }

        /// <summary>
        /// Prints one line per catalog file to the console and returns nothing; no LrcatFile
        /// objects are built here.
        /// </summary>
        public static async Task ReadLrcatFile(string lrcatFile)
        {
            // The blocking SQLite work runs on a thread-pool thread, so the awaiting caller's
            // thread stays free while the catalog is read.
            await Task.Run(() =>
            {
                var connectionString = new SQLiteConnectionStringBuilder()
                {
                    DataSource = lrcatFile
                };

                // Any failure, from opening the database to reading a row, is written to the
                // console and swallowed, so the returned task still completes normally.
                try
                {
                    using (var db = new SQLiteConnection(connectionString.ConnectionString))
                    {
                        db.Open();
                        SQLiteCommand command = db.CreateCommand();
                        // The LEFT JOINs keep files whose folder or root row is missing; those
                        // columns then come back as NULL and are handled below.
                        command.CommandText = @"
                            SELECT
                                AgLibraryFile.id_local AS file_id,
                                AgLibraryFolder.id_local AS folder_id,
                                AgLibraryRootFolder.id_local AS root_id,
                                AgLibraryFile.baseName AS file,
                                AgLibraryFolder.pathFromRoot AS folder,
                                AgLibraryRootFolder.absolutePath AS root
                            FROM 
                                AgLibraryFile 
                                LEFT JOIN AgLibraryFolder ON AgLibraryFile.folder = AgLibraryFolder.id_local
                                LEFT JOIN AgLibraryRootFolder ON AgLibraryFolder.rootFolder = AgLibraryRootFolder.id_local
                        ";
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                int file_id = reader.GetInt32(0);
                                // A file without a folder or root row is printed with those
                                // columns blank.
                                int? folder_id = reader.IsDBNull(1) ? (int?)null : reader.GetInt32(1);
                                int? root_id = reader.IsDBNull(2) ? (int?)null : reader.GetInt32(2);
                                string file = reader.GetString(3);
                                string folder = reader.IsDBNull(4) ? "" : reader.GetString(4);
                                string root = reader.IsDBNull(5) ? "" : reader.GetString(5);

                                // The parts are joined with no separator added, so any slashes
                                // must already be in the stored root and folder values; a null id
                                // prints as empty text.
                                Console.WriteLine($"{file_id} {folder_id} {root_id} | {root}{folder}{file}");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            });
        }

        /// <summary>
        /// File.Create overwrites an existing destination and throws if its directory does not
        /// exist; both streams are closed once the copy finishes.
        /// </summary>
        public static async Task CopyFile(string src, string dst)
        {
            using (Stream source = File.OpenRead(src))
            {
                using (Stream destination = File.Create(dst))
                {
                    await source.CopyToAsync(destination);
                }
            }
        }

        /// <summary>
        /// CreateDirectory also creates any missing parents, so a nested path such as an output
        /// folder plus tiff is built in one call.
        /// </summary>
        public static void CreateFolder(string dstDir)
        {
            if (!Directory.Exists(dstDir)) Directory.CreateDirectory(dstDir);
        }

        /// <summary>
        /// Explorer is started on a thread-pool thread and not waited on; the task ends as soon as
        /// the process has been launched.
        /// </summary>
        public static async Task OpenOutputDirectory(string output)
        {
            await Task.Run(() =>
            {
                Process.Start("explorer.exe", output);
            });
        }

        /// <summary>
        /// Builds a 90 by 70 thumbnail and never throws: any failure, such as a relative path that
        /// new Uri rejects or an unreadable file, returns the packaged placeholder image instead.
        /// </summary>
        public static BitmapImage CreateImage(string fname)
        {
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(fname);
                // With both DecodePixelWidth and DecodePixelHeight set, the bitmap is decoded
                // straight to 90 by 70 without keeping the source aspect ratio, which also keeps
                // memory small.
                image.DecodePixelWidth = 90;
                image.DecodePixelHeight = 70;
                image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                // OnLoad reads the whole file during EndInit, so the file is not held open
                // afterwards; Freeze then lets the image be used from any thread.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriCachePolicy = new RequestCachePolicy(RequestCacheLevel.Default);
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch
            {
                var bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.UriSource = new Uri("pack://application:,,,/Assets/Images/img.png");
                bmp.EndInit();
                bmp.Freeze();
                return bmp;
            }
        }

        /// <summary>
        /// Starts exe with the given argument string and no shell or window, and returns everything
        /// it wrote to standard output; the exit code is not checked, and a failure to start throws
        /// to the caller.
        /// </summary>
        public static async Task<string> Run(string exe, string cmd)
        {
            var output = string.Empty;
            using var p = new Process()
            {
                StartInfo = new ProcessStartInfo()
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    FileName = exe,
                    Arguments = cmd
                },
                EnableRaisingEvents = true
            };
            p.Start();
            // Output is read to the end before waiting, because a child that fills the redirected
            // pipe would otherwise block while this side waits for it to exit.
            output = await p.StandardOutput.ReadToEndAsync();
            // This blocks the current thread, but only after standard output has closed, which
            // normally happens as the child exits.
            p.WaitForExit();
            return output;
        }

        /// <summary>
        /// Deletes the GPS tags from the DNG that ConvertToDNG wrote, in a single exiv2 run with
        /// one -M delete command per tag; it does nothing unless RemoveGPS is set.
        /// </summary>
        public static async Task RemoveGPS(RawFile rawFile)
        {
            if (rawFile.Setting.RemoveGPS)
            {
                // Path.Combine discards the earlier parts if a later one is rooted, so a rooted
                // Folder would make this ignore Output.
                var fullPath = Path.Combine(rawFile.Output, rawFile.Folder, rawFile.Name + ".dng");
                var cmd = $" -M\"del Exif.Image.GPSTag\" " +
                        $"-M\"del Exif.GPSInfo.GPSProcessingMethod\" " +
                        $"-M\"del Exif.GPSInfo.GPSMapDatum\" " +
                        $"-M\"del Exif.GPSInfo.GPSTimeStamp\" " +
                        $"-M\"del Exif.GPSInfo.GPSDateStamp\" " +
                        $"-M\"del Exif.GPSInfo.GPSVersionID\" " +
                        $"-M\"del Exif.GPSInfo.GPSSatellites\" " +
                        $"-M\"del Exif.GPSInfo.GPSLatitudeRef\" " +
                        $"-M\"del Exif.GPSInfo.GPSLatitude\" " +
                        $"-M\"del Exif.GPSInfo.GPSLongitudeRef\" " +
                        $"-M\"del Exif.GPSInfo.GPSLongitude\" " +
                        $"-M\"del Exif.GPSInfo.GPSAltitudeRef\" " +
                        $"-M\"del Exif.GPSInfo.GPSAltitude\" " +
                        "\"" + fullPath + "\"";
                Console.WriteLine(cmd);
                await Run(exiv2, cmd);
            }
        }

        /// <summary>
        /// Same target file and ordering requirement as RemoveGPS, but removes the EXIF and XMP
        /// date and time tags; it runs only when RemoveDataTime is set.
        /// </summary>
        public static async Task RemoveDate(RawFile rawFile)
        {
            if (rawFile.Setting.RemoveDataTime)
            {
                var fullPath = Path.Combine(rawFile.Output, rawFile.Folder, rawFile.Name + ".dng");
                var cmd = $" -M\"del Exif.Image.DateTime\" " +
                        $"-M\"del Exif.SubImage2.PreviewDateTime\" " +
                        $"-M\"del Exif.Photo.DateTimeOriginal\" " +
                        $"-M\"del Exif.Photo.DateTimeDigitized\" " +
                        $"-M\"del Exif.Image.PreviewDateTime\" " +
                        $"-M\"del Xmp.xmp.CreateDate\" " +
                        $"-M\"del Xmp.xmp.ModifyDate\" " +
                        $"-M\"del Xmp.xmp.MetadataDate\" " +
                        $"-M\"del Xmp.photoshop.DateCreated\" " +
                        "\"" + fullPath + "\"";
                Console.WriteLine(cmd);
                await Run(exiv2, cmd);
            }
        }

        public static async Task RemoveArtist(RawFile rawFile)
        {
            if (rawFile.Setting.RemoveArtist)
            {
                var fullPath = Path.Combine(rawFile.Output, rawFile.Folder, rawFile.Name + ".dng");
                var cmd = $" -M\"del Xmp.xmpRights.Owner\" " +
                        $"-M\"del Xmp.xmpRights.UsageTerms\" " +
                        $"-M\"del Xmp.xmpRights.WebStatement\" " +
                        $"-M\"del Iptc.Application2.Credit\" " +
                        $"-M\"del Xmp.dc.creator\" " +
                        $"-M\"del Xmp.dc.rights\" " +
                        $"-M\"del Xmp.dc.creator\" " +
                        $"-M\"del Iptc.Application2.Source\" " +
                        $"-M\"del Iptc.Application2.Copyright\" " +
                        $"-M\"del Exif.Image.Artist\" " +
                        $"-M\"del Exif.Photo.UserComment\" " +
                        $"-M\"del Exif.Image.Copyright\" " +
                        "\"" + fullPath + "\"";
                Console.WriteLine(cmd);
                await Run(exiv2, cmd);
            }
        }

        /// <summary>
        /// Copies the source file next to the DNG under its own extension, for example Name IMG
        /// with Extention nef gives IMG.nef; Extention is therefore expected without its dot.
        /// </summary>
        public static async Task CopyOriginal(RawFile rawFile)
        {
            if (rawFile.Setting.CopyOriginal)
            {
                var fullPath = Path.Combine(rawFile.Output, rawFile.Folder, rawFile.Name + "." + rawFile.Extention);
                using (Stream source = File.OpenRead(rawFile.FullPath))
                {
                    // The destination folder must already exist, and an existing file there is
                    // overwritten.
                    using (Stream destination = File.Create(fullPath))
                    {
                        await source.CopyToAsync(destination);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the source file, so it has to run after every conversion and copy that reads
        /// FullPath.
        /// </summary>
        public static async Task RemoveOriginal(RawFile rawFile)
        {
            if (rawFile.Setting.RemoveOriginal)
            {
                await Task.Run(() =>
                {
                    File.Delete(rawFile.FullPath);
                });
            }
        }

        /// <summary>
        /// Unlike the TIFF and JPEG variants, this does not create Output/Folder first, so that
        /// folder must already exist.
        /// </summary>
        public static async Task ConvertToDNG(RawFile rawFile)
        {
            var fullPath = Path.Combine(rawFile.Output, rawFile.Folder, rawFile.Name + ".dng");
            // For Lossless with no full preview, this produces -i "source" -s 0 followed by an
            // empty preview slot and then -o "target".
            var cmd = $" -i \"{rawFile.FullPath}\" " +
                        $"{GetCompressionMode(rawFile.Setting.CompressType)} " +
                        $"{GetPreview(rawFile.Setting.FullPreview)} " +
                        $"-o \"{fullPath}\" ";
            Console.WriteLine(cmd);
            await Run(rawdng, cmd);
        }

        /// <summary>
        /// Writes into a tiff subfolder under Output/Folder, creating it first, and adds -t to the
        /// flags shared with the DNG call.
        /// </summary>
        public static async Task ConvertToTIFF(RawFile rawFile)
        {
            var fullPath = Path.Combine(rawFile.Output, rawFile.Folder, "tiff", rawFile.Name + ".tiff");
            CreateFolder(Path.GetDirectoryName(fullPath));
            var cmd = $" -i \"{rawFile.FullPath}\" " +
                        $"-t " +
                        $"{GetCompressionMode(rawFile.Setting.CompressType)} " +
                        $"{GetPreview(rawFile.Setting.FullPreview)} " +
                        $"-o \"{fullPath}\" ";
            Console.WriteLine(cmd);
            await Run(rawdng, cmd);
        }

        /// <summary>
        /// Writes into a jpeg subfolder under Output/Folder, creating it first, and adds -j to the
        /// flags shared with the DNG call.
        /// </summary>
        public static async Task ConvertToJPEG(RawFile rawFile)
        {
            var fullPath = Path.Combine(rawFile.Output, rawFile.Folder, "jpeg", rawFile.Name + ".jpeg");
            CreateFolder(Path.GetDirectoryName(fullPath));
            var cmd = $" -i \"{rawFile.FullPath}\" " +
                        $"-j " +
                        $"{GetCompressionMode(rawFile.Setting.CompressType)} " +
                        $"{GetPreview(rawFile.Setting.FullPreview)} " +
                        $"-o \"{fullPath}\" ";
            Console.WriteLine(cmd);
            await Run(rawdng, cmd);
       }

        /// <summary>
        /// Two stages: rawdng writes a TIFF into a matching folder under the system temp path, then
        /// System.Drawing re-saves it as PNG under Output/Folder/png, and the temp TIFF is deleted
        /// afterwards.
        /// </summary>
        public static async Task ConvertToPNG(RawFile rawFile)
        {
            var tempTiff = Path.Combine(Path.GetTempPath(), rawFile.Folder, "tiff", rawFile.Name + ".tiff");
            CreateFolder(Path.GetDirectoryName(tempTiff));
            var dst = Path.Combine(rawFile.Output, rawFile.Folder, "png", rawFile.Name + ".png");
            CreateFolder(Path.GetDirectoryName(dst));
            var cmd = $" -i \"{rawFile.FullPath}\" " +
            $"-t " +
            $"{GetCompressionMode(rawFile.Setting.CompressType)} " +
            $"{GetPreview(rawFile.Setting.FullPreview)} " +
            $"-o \"{tempTiff}\" ";
            await Run(rawdng, cmd);
            // Only the load and save are guarded, so an error there is logged and leaves no PNG
            // behind.
            try
            {
                // Image.FromFile keeps the file locked until it is disposed, so the using block
                // has to end before the finally block deletes the temp TIFF.
                using (var img = System.Drawing.Image.FromFile(tempTiff, true))
                {
                    var enc = new System.Drawing.Imaging.EncoderParameters(1);
                    enc.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 16L);
                    img.Save(dst, System.Drawing.Imaging.ImageFormat.Png);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"PNG ERROR: {e}");
            }
            finally
            {
                if (File.Exists(tempTiff)) File.Delete(tempTiff);
            }
        }

        /// <summary>
        /// Enum values that are not listed fall to the Default flag, as Default itself does.
        /// </summary>
        private static string GetCompressionMode(CompressionType type)
        {
            switch (type)
            {
                case CompressionType.Lossless:
                    return "-s 0";
                case CompressionType.Uncompressed:
                    return "-u";
                case CompressionType.Default:
                default:
                    return "-s 100000000";
            }
        }
        /// <summary>
        /// An empty string leaves a double space in the argument string, which is harmless.
        /// </summary>
        private static string GetPreview(bool isFullPreview)
        {
            if (isFullPreview)
                return "-p";
            return "";
        }
        /// <summary>
        /// Divides by 1024 until the value is below 1024 or the unit reaches TB: 1536 gives "1.5
        /// KB", 5000000 gives "4.77 MB", 1024 gives "1 KB" and 500 gives "500 B"; anything larger
        /// stays in TB, and the current culture's decimal separator is used.
        /// </summary>
        public static string GetFileSize(double len)
        {
            string[] sizes = { "B", "KB", "MB", "GB", "TB" };
            int order = 0;
            while (len >= 1024 && order < sizes.Length - 1)
            {
                order++;
                len = len / 1024;
            }

            return string.Format("{0:0.##} {1}", len, sizes[order]);
        }
    }

}
