/*
 * Reads a catalog database (SQLite) and lists its folders with their files, lets the user check
 * folders, converts the files of checked folders to DNG on a capped number of worker threads, and
 * then writes a trimmed copy of the catalog. The constructor starts GetLrcatItems without awaiting
 * it; that fills Items with one row per folder and then fills Files folder by folder.
 * StartCompression picks the files of checked folders, stamps the current options on each, and
 * hands them to DoCompressAsync. DoCompressAsync starts one CompressAsync thread per file and
 * throttles them through RawBakerHelper's shared counters. When the workers finish or the run is
 * cancelled, WriteNewLrcat copies the catalog, renames the converted rows to .dng and deletes
 * every other file row, along with the rows that pointed to them.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace RawBaker {
    /// <summary>
    /// View model behind the catalog screen; bound properties raise change events only when the
    /// value really changes.
    /// </summary>
    public class LrcatViewModel : BaseViewModel {

        /// <summary>
        /// Shared store handed to every NavigationService this class builds, so navigating replaces
        /// this view in the same store.
        /// </summary>
        private readonly NavigationStore _navigationStore;
        /// <summary>
        /// Full path of the source catalog; both queries open it and WriteNewLrcat copies it, while
        /// LrcatFileName holds only the name part for display.
        /// </summary>
        private readonly string _filename;
        /// <summary>
        /// Every file row of every folder, appended as each per-folder query finishes;
        /// StartCompression selects from it by FolderID.
        /// </summary>
        private ObservableCollection<RawFile> _fileList;
        private ObservableCollection<RawFile> Files {
            get => _fileList;
            set {
                if (Equals(Files, value))
                    return;
                _fileList = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Progress share of one file, set in StartCompression to 100 divided by the file count;
        /// with 8 files it is 12.5 and each finished worker adds that much to Progress.
        /// </summary>
        private double _percent;
        /// <summary>
        /// Files whose conversion finished; only changed inside Dispatcher.Invoke in CompressAsync,
        /// and only a copy of it is passed to WriteNewLrcat.
        /// </summary>
        private readonly List<RawFile> _converted = new List<RawFile>();

        /// <summary>
        /// One entry per catalog folder that has at least one file, each wired to AddImages and
        /// RemoveImages.
        /// </summary>
        private ObservableCollection<LrcatItemViewModel> _items;
        public ObservableCollection<LrcatItemViewModel> Items {
            get => _items;
            set {
                if (Equals(Items, value))
                    return;
                _items = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The English header is shown unless the saved language is Simplified Chinese;
        /// ChHeaderVisibility below is its mirror image.
        /// </summary>
        private Visibility _enHeaderVisibility = Properties.Settings.Default.languageCode == "zh-Hans" ? Visibility.Collapsed : Visibility.Visible;
        public Visibility EnHeaderVisibility {
            get => _enHeaderVisibility;
            set {
                if (_enHeaderVisibility == value)
                    return;
                _enHeaderVisibility = value;
                OnPropertyChanged();
            }
        }

        private Visibility _chHeaderVisibility = Properties.Settings.Default.languageCode == "zh-Hans" ? Visibility.Visible : Visibility.Collapsed;
        public Visibility ChHeaderVisibility {
            get => _chHeaderVisibility;
            set {
                if (_chHeaderVisibility == value)
                    return;
                _chHeaderVisibility = value;
                OnPropertyChanged();
            }
        }

        private string _lrcatFileName;
        public string LrcatFileName {
            get => _lrcatFileName;
            set {
                if (string.Equals(_lrcatFileName, value, StringComparison.Ordinal))
                    return;
                _lrcatFileName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// An empty string means no folder has been chosen yet, and StartCompression returns
        /// without doing anything while it stays empty.
        /// </summary>
        private string _outputDirectory = "";
        public string OutputDirectory {
            get => _outputDirectory;
            set {
                if (string.Equals(_outputDirectory, value, StringComparison.Ordinal))
                    return;
                _outputDirectory = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Number of checked folders, kept by AddImages and RemoveImages.
        /// </summary>
        private int _folderAdded;
        public int FolderAdded {
            get => _folderAdded;
            set {
                if (_folderAdded == value)
                    return;
                _folderAdded = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Total image count of the checked folders; AddImages compares it with
        /// RawBakerHelper.Limit.
        /// </summary>
        private int _imagesAdded;
        public int ImagesAdded {
            get => _imagesAdded;
            set {
                if (_imagesAdded == value)
                    return;
                _imagesAdded = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This and the following options are copied into each file by AddFileSettings when a run
        /// starts, so changing them later does not affect files already queued.
        /// </summary>
        private bool _removeGPS;
        public bool RemoveGPS {
            get => _removeGPS;
            set {
                if (_removeGPS == value)
                    return;
                _removeGPS = value;
                OnPropertyChanged();
            }
        }

        private bool _removeDataTime;
        public bool RemoveDataTime {
            get => _removeDataTime;
            set {
                if (_removeDataTime == value)
                    return;
                _removeDataTime = value;
                OnPropertyChanged();
            }
        }

        private bool _removeArtist;
        public bool RemoveArtist {
            get => _removeArtist;
            set {
                if (_removeArtist == value)
                    return;
                _removeArtist = value;
                OnPropertyChanged();
            }
        }

        private bool _fullPreview;
        public bool FullPreview {
            get => _fullPreview;
            set {
                if (_fullPreview == value)
                    return;
                _fullPreview = value;
                OnPropertyChanged();
            }
        }


        private CompressionType _compressType;
        public CompressionType CompressType {
            get => _compressType;
            set {
                if (_compressType == value)
                    return;
                _compressType = value;
                OnPropertyChanged();
            }
        }

        private AdditionalImageType _additionalImage;
        public AdditionalImageType AdditionalImage {
            get => _additionalImage;
            set {
                if (_additionalImage == value)
                    return;
                _additionalImage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Shown while a run is in progress; at the end DoCompressAsync collapses it and shows
        /// DoneViewVisibility instead.
        /// </summary>
        private Visibility _compressionViewVisibility = Visibility.Collapsed;
        public Visibility CompressionViewVisibility {
            get => _compressionViewVisibility;
            set {
                if (_compressionViewVisibility == value)
                    return;
                _compressionViewVisibility = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Runs from 0 toward 100 as workers add _percent, and is set to exactly 100 when the run
        /// ends.
        /// </summary>
        private double _progress;
        public double Progress {
            get => _progress;
            set {
                if (_progress == value)
                    return;
                _progress = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set by SetCancel; the loops in DoCompressAsync stop starting and waiting once it is
        /// true, and workers that have not begun return at once.
        /// </summary>
        private bool _cancel;
        public bool Cancel {
            get => _cancel;
            set {
                if (_cancel == value)
                    return;
                _cancel = value;
                OnPropertyChanged();
            }
        }

        public ICommand CancelCompressionCommand { get; }
        private Visibility _doneViewVisibility = Visibility.Collapsed;
        public Visibility DoneViewVisibility {
            get => _doneViewVisibility;
            set {
                if (_doneViewVisibility == value)
                    return;
                _doneViewVisibility = value;
                OnPropertyChanged();
            }
        }

        public ICommand DoneCompressionCommand { get; }

        public ICommand ShowOutputCommand { get; }
        public ICommand NavigateHomeCommand { get; }
        public ICommand StartCompressionCommand { get; }
        public ICommand SelectOutputFolderCommand { get; }

        /// <summary>
        /// Only the first path in files is used, so files must hold at least one entry or First
        /// throws. GetLrcatItems is called last and not awaited, so the constructor returns before
        /// any catalog row has been read.
        /// </summary>
        public LrcatViewModel(IEnumerable<string> files, NavigationStore navigationStore) {
            _navigationStore = navigationStore;
            Items = new ObservableCollection<LrcatItemViewModel>();
            Files = new ObservableCollection<RawFile>();
            string file = files.First();

            Console.WriteLine("RawViewModel: " + file);
            LrcatFileName = Path.GetFileName(file);
            _filename = file;

            NavigateHomeCommand = new RelayCommand(NavigateHome);
            SelectOutputFolderCommand = new RelayCommand(SelectOutputFolder);
            StartCompressionCommand = new RelayCommand(async () => {
                await StartCompression();
            });
            // Raises Cancel and navigates home shortly afterwards.
            CancelCompressionCommand = new RelayCommand(() => {
                SetCancel();
            }); 
            // The done screen's button leads home just as NavigateHomeCommand does.
            DoneCompressionCommand = new RelayCommand(NavigateHome);
            ShowOutputCommand = new RelayCommand(async () => {
                await RawBakerHelper.OpenOutputDirectory(OutputDirectory);
            });

            GetLrcatItems(file);
        }

        /// <summary>
        /// Called when a folder is unchecked; undoes the totals that AddImages raised and returns 0
        /// in every case.
        /// </summary>
        private int RemoveImages(LrcatItemViewModel lrcatItemViewModel) {
            FolderAdded--;
            ImagesAdded -= lrcatItemViewModel.ImagesCount;

            return 0;
        }

        /// <summary>
        /// The totals are raised before the check, so the limit test includes the folder being
        /// added. With Limit 100, ImagesAdded 90 and a folder of 20 images, the total becomes 110,
        /// which exceeds 100, so the box is shown and the folder is unchecked again.
        /// </summary>
        private int AddImages(LrcatItemViewModel lrcatItemViewModel) {
            FolderAdded++;
            ImagesAdded += lrcatItemViewModel.ImagesCount;
            if (ImagesAdded > RawBakerHelper.Limit) {
                RawBakerHelper.ShowBox(Properties.Langs.Lang.LimitErrorTitle, Properties.Langs.Lang.LimitError);
                lrcatItemViewModel.ItemIsChecked = false;
                return 0;
            }
            return 0;
        }
        /// <summary>
        /// Folder-only picker; if the dialog is dismissed, OutputDirectory keeps its old value.
        /// </summary>
        private void SelectOutputFolder() {
            var dialog = new CommonOpenFileDialog {
                Title = "Select Output Directory",
                IsFolderPicker = true,
                Multiselect = false,
                AllowNonFileSystemItems = false,
                EnsureFileExists = false,
                EnsurePathExists = true
            };

            if (dialog.ShowDialog() == CommonFileDialogResult.Ok) {
                OutputDirectory = dialog.FileName;
            }
        }
        /// <summary>
        /// The 1500 ms delay is longer than the 500 and 700 ms sleeps in DoCompressAsync, so those
        /// loops get at least one chance to see Cancel before the view changes.
        /// </summary>
        private void SetCancel() {
            Cancel = true;

            Task.Delay(1500).ContinueWith(_ => {
                NavigateHome();
            });
        }
        /// <summary>
        /// A new HomeViewModel is built on every call, so the home screen starts fresh each time.
        /// </summary>
        private void NavigateHome() {
            var navigationService = new NavigationService<HomeViewModel>(_navigationStore, () => new HomeViewModel(_navigationStore));
            navigationService.Navigate();
        }

        /// <summary>
        /// Fixes the options as they stand when the run starts; CompressAsync reads them from
        /// item.Setting rather than from this view model.
        /// </summary>
        private void AddFileSettings(RawFile item) {
            item.Setting = new FileSettings {
                AdditionalImage = AdditionalImage,
                CompressType = CompressType,
                FullPreview = FullPreview,
                RemoveArtist = RemoveArtist,
                RemoveDataTime = RemoveDataTime,
                RemoveGPS = RemoveGPS
            };
        }

        /// <summary>
        /// Runs on a pool thread in two stages: first all folders go into Items, then each folder's
        /// files go into Files. Any exception is only logged, so an unreadable catalog leaves the
        /// lists empty or partly filled.
        /// </summary>
        private async void GetLrcatItems(string lrcatFile) {
            await Task.Run(async () => {
                try {
                    using (var con = new SQLiteConnection("Data Source=" + lrcatFile)) {
                        con.Open();
                        SQLiteCommand folder_cmd = con.CreateCommand();
                        // The inner joins drop folders with no files or no root, and COUNT gives
                        // each remaining folder's file count.
                        folder_cmd.CommandText = @"
                            SELECT
	                            AgLibraryFolder.id_local AS folder_id,
                                AgLibraryRootFolder.absolutePath AS root,
                                AgLibraryFolder.pathFromRoot AS folder,
	                            COUNT(AgLibraryFile.id_local)
                            FROM
	                            AgLibraryFolder
                            INNER JOIN 
                                AgLibraryFile ON AgLibraryFile.folder = AgLibraryFolder.id_local
                            INNER JOIN 
                                AgLibraryRootFolder ON AgLibraryFolder.rootFolder = AgLibraryRootFolder.id_local
                            GROUP BY
	                            AgLibraryFolder.id_local;
                        ";
                        using (SQLiteDataReader reader = folder_cmd.ExecuteReader()) {
                            while (reader.Read()) {
                                // Items is bound to the UI, so rows are added on the dispatcher;
                                // Invoke waits for the lambda to finish, so the reader is still on
                                // the same row when the lambda reads its columns.
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                                    Items.Add(new LrcatItemViewModel(AddImages, RemoveImages) {
                                        FolderLocalID = reader.GetInt32(0),
                                        FolderPath = reader.GetString(1) + reader.GetString(2),
                                        ImagesCount = reader.GetInt32(3)
                                    });
                                }));
                            }
                        }
                    }

                    // Awaiting InvokeAsync finishes once the lambda hands back its Task, not once
                    // the files are loaded, so later folders' queries can start and Files can
                    // still be growing after this loop ends.
                    foreach (var item in Items) {
                        Console.WriteLine(item.FolderPath);
                        await Application.Current.Dispatcher.InvokeAsync(async () => {
                            List<RawFile> files = await GetLrcatFiles(item, _filename);
                            // A null list means that folder's query failed, and the folder is
                            // skipped.
                            if (files != null)
                                foreach (var file in files)
                                    Files.Add(file);
                        });
                    }
                } catch (Exception ex) {
                    Console.WriteLine(ex.ToString());
                }
            });
        }
        /// <summary>
        /// Opens its own connection for one folder and returns that folder's files, or null after
        /// any error.
        /// </summary>
        private async Task<List<RawFile>> GetLrcatFiles(LrcatItemViewModel item, string lrcatFile) {
            return await Task.Run(() => {
                List<RawFile> files = new List<RawFile>();
                try {
                    using (var con = new SQLiteConnection("Data Source=" + lrcatFile)) {
                        con.Open();
                        SQLiteCommand file_cmd = con.CreateCommand();
                        file_cmd.CommandText = @"
                            SELECT
                                AgLibraryFile.id_local AS file_id,
                                AgLibraryFolder.id_local AS folder_id,
                                AgLibraryRootFolder.id_local AS root_id,
                                AgLibraryFile.extension AS file,
                                AgLibraryFile.baseName AS file,
                                AgLibraryFolder.pathFromRoot AS folder,
                                AgLibraryRootFolder.absolutePath AS root
                            FROM 
                                AgLibraryFile 
                                LEFT JOIN AgLibraryFolder ON AgLibraryFile.folder = AgLibraryFolder.id_local
                                LEFT JOIN AgLibraryRootFolder ON AgLibraryFolder.rootFolder = AgLibraryRootFolder.id_local
                            WHERE AgLibraryFolder.id_local=:folderId";
                        // The folder id is bound as a parameter rather than written into the SQL
                        // text.
                        file_cmd.Parameters.Add("folderId", System.Data.DbType.Int32).Value = item.FolderLocalID;
                        using (SQLiteDataReader reader = file_cmd.ExecuteReader()) {
                            while (reader.Read()) {
                                Console.WriteLine("File Path: " + reader.GetString(5) + reader.GetString(4) + reader.GetString(3));
                                // The full path is root + folder + base name + "." + extension
                                // with no separators added, e.g. root "C:/Photos/", folder
                                // "trip/", base "IMG_1" and extension "CR2" give
                                // "C:/Photos/trip/IMG_1.CR2".
                                files.Add(new RawFile {
                                    FullPath = reader.GetString(6) + reader.GetString(5) + reader.GetString(4) + "." + reader.GetString(3),
                                    Output = (reader.GetString(6) ?? "") ,
                                    Type = FileType.LRC,
                                    FileID = reader.GetInt32(0),
                                    FolderID = reader.GetInt32(1),
                                    RootID = reader.GetInt32(2),
                                    Extention = reader.GetString(3),
                                    Name = reader.GetString(4),
                                    Folder = reader.GetString(5), 
                                    Root = reader.GetString(6)
                                });
                            }
                        }
                    }
                    return files;
                } catch (Exception e) {
                    Console.WriteLine(e.ToString());
                    return null;
                }
            });
        }

        /// <summary>
        /// Only files already loaded into Files can be picked, and the method returns silently when
        /// there is no output folder or nothing to convert.
        /// </summary>
        private async Task StartCompression() {
            if (OutputDirectory == string.Empty) {
                return;
            }

            ObservableCollection<RawFile> toConvert = new ObservableCollection<RawFile>();

            foreach (var item in Items) {
                if (item.ItemIsChecked) {
                    // The file list is snapshotted with ToList, because the background loader may
                    // still be adding files to Files.
                    foreach (var file in Files.Where(x => x.FolderID == item.FolderLocalID).ToList()) {
                        toConvert.Add(file);
                    }
                }
            }

            if (toConvert.Count < 1)
                return;

            Console.WriteLine("Start Compression Lrcat");
            CompressionViewVisibility = Visibility.Visible;
            foreach (var item in toConvert) {
                AddFileSettings(item);
            }


            // With 3 files each step is 33.33…, so the summed Progress may not land exactly on
            // 100; DoCompressAsync sets it to 100 at the end.
            _percent = 100.00 / toConvert.Count;

            Console.WriteLine($"Files To Compress: {toConvert.Count}");

            await DoCompressAsync(toConvert);
        }

        /// <summary>
        /// Resets the shared counters, then starts at most workingLimit (5) CompressAsync threads
        /// at once, pausing 500 ms between starts. workingCounter counts running workers and
        /// processedCounter counts finished ones, whether they succeeded or failed.
        /// </summary>
        public async Task DoCompressAsync(ObservableCollection<RawFile> items) {
            RawBakerHelper.workingCounter = 0;
            RawBakerHelper.processedCounter = 0;
            RawBakerHelper.workingLimit = 5;

            await Task.Run(async () => {
                var total = items.Count;

                foreach (var item in items) {
                    if (Cancel)
                        break;
                    // Polls until a worker frees a slot; a cancel only leaves this wait, and the
                    // check below then ends the outer loop.
                    while (RawBakerHelper.workingCounter >= RawBakerHelper.workingLimit) {
                        if (Cancel)
                            break;
                        Thread.Sleep(500);
                    }

                    // The slot is taken before the thread starts, so the next pass of the loop
                    // already sees it; CompressAsync releases it in its finally block.
                    Interlocked.Increment(ref RawBakerHelper.workingCounter);
                    // CompressAsync is async void, so this thread runs only up to its first
                    // incomplete await, and the rest of the work continues on pool threads.
                    Thread thread = new Thread(new ParameterizedThreadStart(CompressAsync));

                    if (Cancel) {
                        thread.Abort();
                        break;
                    }
                    else thread.Start(item);

                    Thread.Sleep(500);
                }

                // Waits until every file has been counted in CompressAsync's finally; after a
                // cancel, files that were never started are never counted, so the Cancel check is
                // what ends the wait.
                while (RawBakerHelper.processedCounter < total) {
                    if (Cancel)
                        break;
                    Thread.Sleep(700);
                }

                // The trimmed catalog is written even after a cancel, with only the files that
                // were converted renamed to .dng in the copy. Workers still running after a cancel
                // add to _converted on the dispatcher, so the list is copied there.
                await WriteNewLrcat(Application.Current.Dispatcher.Invoke(() => new ObservableCollection<RawFile>(_converted)));

                // Progress is set to exactly 100 because the summed _percent steps may fall short
                // of it.
                Application.Current.Dispatcher.Invoke(() => {
                    Thread.Sleep(1000);
                    Progress = 100;
                    CompressionViewVisibility = Visibility.Collapsed;
                    DoneViewVisibility = Visibility.Visible;
                });
            });
        }

        /// <summary>
        /// Writes to a copy in the output folder named with today's date in yyyy-MM-dd form, an
        /// underscore and the source file name, so the source catalog is not changed. Any error is
        /// logged and shown in a message box on the dispatcher.
        /// </summary>
        private async Task WriteNewLrcat(ObservableCollection<RawFile> items) {
            await Task.Run(async () => {
                try {
                    string filename = Path.Combine(OutputDirectory, string.Format("{0:yyyy-MM-dd}_{1}", DateTime.Now, Path.GetFileName(_filename)));

                    await RawBakerHelper.CopyFile(_filename, filename);

                    using (var connection = new SQLiteConnection("Data Source=" + filename)) {
                        connection.Open();

                        // One UPDATE per converted file on the same open connection.
                        foreach (var item in items) {
                            using (SQLiteCommand command = new SQLiteCommand(connection)) {
                                command.CommandText = @"
                                                        UPDATE 
                                                            AgLibraryFile
                                                        SET
                                                            extension = :extension, 
                                                            lc_idx_filenameExtension = :extension, 
                                                            originalFilename = :originalFilename,
                                                            idx_filename = :originalFilename, 
                                                            lc_idx_filename = :originalFilename
                                                            WHERE
                                                            id_local = :id
                                                        ";
                                // Every row is renamed to dng, matching the DNG output that each
                                // converted file has.
                                command.Parameters.Add("extension", System.Data.DbType.String).Value = "dng";
                                // All three name columns get the base name plus ".dng"; Name
                                // "IMG_1" becomes "IMG_1.dng".
                                command.Parameters.Add("originalFilename", System.Data.DbType.String).Value = item.Name + ".dng";
                                command.Parameters.Add("id", System.Data.DbType.Int32).Value = item.FileID;

                                await command.ExecuteNonQueryAsync();
                            }
                        }

                        // This must run after the renames, because it deletes every file row whose
                        // extension is not dng, meaning every file that was not converted, while
                        // rows that were already dng are kept.
                        await DeleteFilesFromLrcatAsync(connection);
                    }
                } catch (Exception ex) {
                    Console.WriteLine(ex.ToString());
                    Application.Current.Dispatcher.Invoke(() => RawBakerHelper.ShowBox(Path.GetFileName(_filename), ex.Message));
                }
            });
        }

        /// <summary>
        /// Prunes in dependency order: first file rows that are not dng, then folders left with no
        /// file, then roots left with no folder, then image rows whose file is gone, and finally
        /// each per-image table. Each step relies on the rows removed by the step before it.
        /// </summary>
        private async Task DeleteFilesFromLrcatAsync(SQLiteConnection connection) {
            using (SQLiteCommand command = new SQLiteCommand(connection)) {
                command.CommandText = @"DELETE FROM AgLibraryFile WHERE extension!='dng'";
                await command.ExecuteNonQueryAsync();
            }
            using (SQLiteCommand command = new SQLiteCommand(connection)) {
                command.CommandText = @"DELETE FROM AgLibraryFolder WHERE id_local NOT IN (SELECT folder FROM AgLibraryFile)";
                await command.ExecuteNonQueryAsync();
            }
            using (SQLiteCommand command = new SQLiteCommand(connection)) {
                command.CommandText = @"DELETE FROM AgLibraryRootFolder WHERE id_local NOT IN (SELECT rootFolder FROM AgLibraryFolder)";
                await command.ExecuteNonQueryAsync();
            }
            using (SQLiteCommand command = new SQLiteCommand(connection)) {
                command.CommandText = @"DELETE FROM Adobe_images WHERE rootFile NOT IN (SELECT id_local FROM AgLibraryFile)";
                await command.ExecuteNonQueryAsync();
            }
            // If one table is missing, its error is logged, and the tables after it are still
            // pruned.
            var tables = new string[]{
                "Adobe_AdditionalMetadata", "Adobe_imageDevelopSettings", "Adobe_imageProperties ", "Adobe_libraryImageDevelopHistoryStep ",
                "AgDevelopAdditionalMetadata ", "AgHarvestedDNGMetadata ", "AgHarvestedExifMetadata ", "AgHarvestedIptcMetadata ",
                "AgInternedExifCameraSN", "AgLibraryIPTC", "AgLibraryImportImage ", "AgMetadataSearchIndex ", "AgSourceColorProfileConstants",
            };
            foreach (var item in tables) {
                try {
                    using (SQLiteCommand command = new SQLiteCommand(connection)) {
                        // The table name comes from the fixed list above and is written into the
                        // text, because SQL identifiers cannot be bound as parameters.
                        command.CommandText = $"DELETE FROM {item} WHERE image NOT IN (SELECT id_local FROM Adobe_images)";
                        await command.ExecuteNonQueryAsync();
                    }
                } catch(Exception e) {
                    Console.WriteLine(string.Format("Lrcat Delete Error! {0}",e.Message));
                }
            }
        }

        /// <summary>
        /// Worker body for one file, started by DoCompressAsync with a RawFile whose Setting was
        /// filled in by AddFileSettings. It converts to DNG first, then makes the optional extra
        /// image, then runs the three metadata steps. An exception anywhere is logged and ends the
        /// work for that file, yet the finally block still counts it, so the waits in
        /// DoCompressAsync move on.
        /// </summary>
        public async void CompressAsync(object file) {
            RawFile rawFile = (RawFile)file;
            FileSettings settings = rawFile.Setting;
            try {
                // A worker that starts after a cancel does no work, but it still goes through
                // finally and is counted as processed.
                if (Cancel) {
                    return;
                }
                else if (!Cancel) {
                    await RawBakerHelper.ConvertToDNG(rawFile);

                    switch (settings.AdditionalImage) {
                        case AdditionalImageType.TIFF:
                            await RawBakerHelper.ConvertToTIFF(rawFile);
                            break;
                        case AdditionalImageType.JPEG:
                            await RawBakerHelper.ConvertToJPEG(rawFile);
                            break;
                        case AdditionalImageType.PNG:
                            await RawBakerHelper.ConvertToPNG(rawFile);
                            break;
                        // None is the usual case here, and no extra image is written.
                        default: Console.WriteLine("AdditionalImageType Default"); break;
                    }

                    await RawBakerHelper.RemoveDate(rawFile);
                    await RawBakerHelper.RemoveGPS(rawFile);
                    await RawBakerHelper.RemoveArtist(rawFile);

                    // Limit, _converted and Progress are only changed on the dispatcher, so
                    // finishing workers do not race each other. The lowered Limit is saved to the
                    // lm setting after every file, so the remaining quota carries over to later
                    // runs.
                    System.Windows.Application.Current.Dispatcher.Invoke(() => {
                        RawBakerHelper.Limit--;
                        _converted.Add(rawFile);
                        Progress += _percent;
                        Properties.Settings.Default.lm = RawBakerHelper.Limit;
                        Properties.Settings.Default.Save();
                    });
                }
            } catch (Exception e) {
                Console.WriteLine(e.Message);
                return;
            } finally {
                // These two updates run on pool threads at the same time as the loop in
                // DoCompressAsync, so they must stay atomic.
                Interlocked.Decrement(ref RawBakerHelper.workingCounter);
                Interlocked.Increment(ref RawBakerHelper.processedCounter);
            }
        }
    }
}
