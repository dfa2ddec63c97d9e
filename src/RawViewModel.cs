/*
 * Holds the picked RAW files as grid items, the output folder and the conversion options bound
 * from the view, and runs the batch when the start command fires. StartCompression takes a
 * snapshot of the grid's files and stamps each with the output folder and a copy of the options.
 * It then converts them one at a time off the UI thread through CompressAsync, which calls the
 * RawBakerHelper steps in a fixed order. Progress, the cancel flag and the two visibility
 * properties drive the progress and done panels, and each success spends one unit of the saved
 * daily allowance.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace RawBaker {
    /// <summary>
    /// The screen for picked RAW files: each file is converted to DNG in the output folder, with
    /// the options chosen here.
    /// </summary>
    public class RawViewModel : BaseViewModel {

        /// <summary>
        /// Passed on to every HomeViewModel created when leaving this screen, so the main window
        /// swaps its content.
        /// </summary>
        private readonly NavigationStore _navigationStore;

        private ObservableCollection<GridImageItemViewModel> _images;
        public ObservableCollection<GridImageItemViewModel> Images {
            get => _images;
            set {
                // For this collection Equals compares references, so assigning the same instance
                // raises nothing.
                if (Equals(_images, value))
                    return;
                _images = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Compared ordinally; StartCompression will not run while this is still the initial empty
        /// string.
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
        /// This and the option flags below are copied into each file's FileSettings when
        /// StartCompression begins, so toggling them mid-run does not change the batch; like every
        /// setter here, it raises PropertyChanged only on a real change.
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

        private bool _copyOriginal;
        public bool CopyOriginal {
            get => _copyOriginal;
            set {
                if (_copyOriginal == value)
                    return;
                _copyOriginal = value;
                OnPropertyChanged();
            }
        }

        private bool _removeOriginal;
        public bool RemoveOriginal {
            get => _removeOriginal;
            set {
                if (_removeOriginal == value)
                    return;
                _removeOriginal = value;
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

        /// <summary>
        /// Default means no extra image, since CompressAsync's switch has no case for it.
        /// </summary>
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
        /// Shown while StartCompression runs and collapsed again when it ends.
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
        /// Made visible at the end of a run, whether the run finished, was cancelled or had failing
        /// files.
        /// </summary>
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

        /// <summary>
        /// Percentage from 0 to 100, raised by an even share per converted file and set to 100 at
        /// the end.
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
        /// Read by StartCompression before each file; once true, the loop stops after the file in
        /// progress.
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

        public ICommand NavigateHomeCommand { get; }
        public ICommand SelectOutputFolderCommand { get; }
        public ICommand StartCompressionCommand { get; }
        public ICommand CancelCompressionCommand { get; }
        public ICommand DoneCompressionCommand { get; }
        public ICommand ShowOutputCommand { get; }

        /// <summary>
        /// Each path becomes a grid item whose RawFile keeps the name without its extension and the
        /// extension without its dot, e.g. "x.NEF" gives Name "x" and Extention "NEF". Folder stays
        /// empty, so the file gets no subfolder of its own.
        /// </summary>
        public RawViewModel(IEnumerable<string> files, NavigationStore navigationStore) {
            _navigationStore = navigationStore;
            Images = new ObservableCollection<GridImageItemViewModel>();
            foreach (var file in files) {
                // DeleteImage, handed to the item, removes a given item from this same collection.
                Images.Add(new GridImageItemViewModel(Images, DeleteImage) {
                    FullPath = file,
                    File = new RawFile {
                        FullPath = file,
                        Name = Path.GetFileNameWithoutExtension(file),
                        Extention = Path.GetExtension(file).TrimStart('.'),
                        Folder = ""
                    },
                    Image = RawBakerHelper.CreateImage(file)
                });
            }

            // Every command is an always-enabled RelayCommand; the async lambdas return to the
            // caller at their first await.
            NavigateHomeCommand = new RelayCommand(NavigateHome);
            SelectOutputFolderCommand = new RelayCommand(SelectOutputFolder);
            StartCompressionCommand = new RelayCommand(async () => {
                await StartCompression();
            });
            CancelCompressionCommand = new RelayCommand(SetCancel);
            DoneCompressionCommand = new RelayCommand(NavigateHome);
            ShowOutputCommand = new RelayCommand(async () => {
                await RawBakerHelper.OpenOutputDirectory(OutputDirectory);
            });
        }

        /// <summary>
        /// Returns 0 only to fit the callback's int result; the value carries no meaning.
        /// </summary>
        private int DeleteImage(GridImageItemViewModel item) {
            Images.Remove(item);
            return 0;
        }

        private void SelectOutputFolder() {
            var dialog = new CommonOpenFileDialog {
                Title = "Select Output Directory",
                IsFolderPicker = true,
                EnsurePathExists = true
            };
            // If the dialog is cancelled, the previous output folder stays.
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok) {
                OutputDirectory = dialog.FileName;
            }
        }

        private void SetCancel() {
            Cancel = true;
            // The delay lets the file being converted finish before leaving this view.
            Task.Delay(1500).ContinueWith(_ => {
                // Navigation happens 1.5 seconds after the flag is set, whether or not the running
                // file is done by then.
                NavigateHome();
            });
        }

        private void NavigateHome() {
            var navigationService = new NavigationService<HomeViewModel>(_navigationStore, () => new HomeViewModel(_navigationStore));
            navigationService.Navigate();
        }

        private async Task StartCompression() {
            // Both guards end the method silently; the count check also keeps the share below from
            // dividing by zero.
            if (OutputDirectory == string.Empty || Images.Count < 1) {
                return;
            }

            CompressionViewVisibility = Visibility.Visible;
            // A snapshot of the grid: removing items during the run does not change which files
            // are converted.
            var toConvert = Images.Select(x => x.File).ToList();
            foreach (var file in toConvert) {
                file.Output = OutputDirectory;
                file.Setting = new FileSettings {
                    AdditionalImage = AdditionalImage,
                    CompressType = CompressType,
                    FullPreview = FullPreview,
                    RemoveArtist = RemoveArtist,
                    RemoveDataTime = RemoveDataTime,
                    RemoveGPS = RemoveGPS,
                    CopyOriginal = CopyOriginal,
                    RemoveOriginal = RemoveOriginal
                };
            }
            // Each success adds this share, e.g. 4 files give 25 each. A failed or skipped file
            // adds nothing, so Progress may fall short until it is set to 100 after the loop.
            double percent = 100.00 / toConvert.Count;

            foreach (var file in toConvert) {
                if (Cancel)
                    break;
                try {
                    // The tools run off the UI thread; the counts below are updated back on it.
                    await Task.Run(() => CompressAsync(file));
                } catch (Exception e) {
                    // A failing file is logged and skipped. It neither moves Progress nor spends
                    // the allowance, and the next file still runs.
                    Console.WriteLine(e.Message);
                    continue;
                }
                // Each converted file takes one from the remaining daily allowance, saved at once.
                RawBakerHelper.Limit--;
                Progress += percent;
                // Saving after every file keeps the spent allowance even if the program stops
                // mid-run.
                Properties.Settings.Default.lm = RawBakerHelper.Limit;
                Properties.Settings.Default.Save();
            }

            // Also reached after a cancel, so the done panel always shows a full bar.
            Progress = 100;
            CompressionViewVisibility = Visibility.Collapsed;
            DoneViewVisibility = Visibility.Visible;
        }

        /// <summary>
        /// RemoveOriginal comes last, since it deletes the source that the other steps read.
        /// </summary>
        private async Task CompressAsync(RawFile rawFile) {
            // The DNG comes first because the tag removals work on it.
            await RawBakerHelper.ConvertToDNG(rawFile);
            switch (rawFile.Setting.AdditionalImage) {
                case AdditionalImageType.TIFF:
                    await RawBakerHelper.ConvertToTIFF(rawFile);
                    break;
                case AdditionalImageType.JPEG:
                    await RawBakerHelper.ConvertToJPEG(rawFile);
                    break;
                case AdditionalImageType.PNG:
                    await RawBakerHelper.ConvertToPNG(rawFile);
                    break;
            }
            // These calls are unconditional here; each helper acts only when its flag in
            // rawFile.Setting is set.
            await RawBakerHelper.RemoveDate(rawFile);
            await RawBakerHelper.RemoveGPS(rawFile);
            await RawBakerHelper.RemoveArtist(rawFile);
            // Copying comes before removal, so the source is still there to copy.
            await RawBakerHelper.CopyOriginal(rawFile);
            await RawBakerHelper.RemoveOriginal(rawFile);
        }
    }
}
