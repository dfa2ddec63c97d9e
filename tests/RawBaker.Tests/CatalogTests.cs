/*
 * Checks a folder row's tick callbacks, and checks ReadLrcatFile's console listing of a small
 * catalog built in a temporary SQLite file.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Threading.Tasks;
using RawBaker;
using Xunit;

namespace RawBaker.Tests
{
    public class CatalogTests
    {
        [Fact]
        public void FolderRowAddsWhenTickedAndRemovesWhenUnticked()
        {
            int added = 0, removed = 0;
            // The callbacks count how often the row reports being added and being removed.
            var row = new LrcatItemViewModel(r => added++, r => removed++) { ImagesCount = 3 };

            row.ItemIsChecked = true;
            // Setting the same value twice must call back only once.
            row.ItemIsChecked = true;
            Assert.Equal((1, 0), (added, removed));

            row.ItemIsChecked = false;
            row.ItemIsChecked = false;
            Assert.Equal((1, 1), (added, removed));
        }

        [Fact]
        public async Task ReadLrcatFilePrintsOneLinePerFileEvenWithoutFolder()
        {
            // A unique temporary name keeps runs from reusing an old catalog.
            string catalog = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lrcat");
            using (var db = new SQLiteConnection("Data Source=" + catalog))
            {
                db.Open();
                var command = db.CreateCommand();
                // Only three tables are created; file 12 points at folder 9, which has no row.
                command.CommandText = @"
                    CREATE TABLE AgLibraryRootFolder (id_local INTEGER PRIMARY KEY, absolutePath TEXT);
                    CREATE TABLE AgLibraryFolder (id_local INTEGER PRIMARY KEY, rootFolder INTEGER, pathFromRoot TEXT);
                    CREATE TABLE AgLibraryFile (id_local INTEGER PRIMARY KEY, folder INTEGER, baseName TEXT, extension TEXT);
                    INSERT INTO AgLibraryRootFolder VALUES (7, '/photos/');
                    INSERT INTO AgLibraryFolder VALUES (3, 7, '2024/');
                    INSERT INTO AgLibraryFile VALUES (11, 3, 'a', 'nef'), (12, 9, 'b', 'cr2'), (13, 3, 'c', 'arw');";
                command.ExecuteNonQuery();
            }
            // Pooled connections would keep the file open, so they are closed before the reader
            // opens it and before the delete.
            SQLiteConnection.ClearAllPools();

            var output = new StringWriter();
            var console = Console.Out;
            // The reader writes its result to the console, so the console is redirected here and
            // restored in the finally block even if reading throws.
            Console.SetOut(output);
            try
            {
                await RawBakerHelper.ReadLrcatFile(catalog);
            }
            finally
            {
                Console.SetOut(console);
                File.Delete(catalog);
            }

            // File 12 has no folder row: it is listed with blanks, and the files after it still are.
            Assert.Equal(new[] { "11 3 7 | /photos/2024/a", "12   | b", "13 3 7 | /photos/2024/c" },
                output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
