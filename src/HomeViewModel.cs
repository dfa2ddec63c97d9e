/*
 * Backs the home screen, where the user picks RAW files, folders or a Lightroom catalog and is
 * moved to the matching screen. Four commands, created in the constructor, open pickers or switch
 * language. Each picker filters what the user chose and passes the result to DropRaw or DropLrcat,
 * which are also public for outside callers. Those build a RawViewModel or LrcatViewModel through
 * the shared NavigationStore. The language toggle saves the choice and restarts the application.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Lang = RawBaker.Properties.Langs.Lang;
using Microsoft.Win32;

namespace RawBaker
{
    public class HomeViewModel : BaseViewModel
    {
        /// <summary>
        /// Shared with the child view models built in DropRaw and DropLrcat, so they can navigate
        /// onward through the same store.
        /// </summary>
        private readonly NavigationStore _navigationStore;

        public string WelcomeMessage
        {
            get => "Welcome";
        }

        /// <summary>
        /// Starts from the saved setting: checked only when the stored code is "zh-Hans", so any
        /// other stored code shows as unchecked.
        /// </summary>
        private bool _languageIsChecked = Properties.Settings.Default.languageCode == "zh-Hans";
        public bool LanguageIsChecked
        {
            get => _languageIsChecked;
            set
            {
                // Only records the state. The language is applied when LanguageChangedCommand runs
                // LanguageChanged.
                if (_languageIsChecked == value)
                    return;
                _languageIsChecked = value;
                OnPropertyChanged(nameof(LanguageIsChecked));
            }
        }

        public ICommand NavigateLoginCommand { get; }

        private ICommand _SelectRawFilesCommand;
        public ICommand SelectRawFilesCommand
        {
            get => _SelectRawFilesCommand;
            set
            {
                if (Equals(_SelectRawFilesCommand, value))
                    return;

                _SelectRawFilesCommand = value;
                OnPropertyChanged(nameof(SelectRawFilesCommand));
            }
        }

        private ICommand _SelectLrcatFileCommand;
        public ICommand SelectLrcatFileCommand
        {
            get => _SelectLrcatFileCommand;
            set
            {
                if (Equals(_SelectLrcatFileCommand, value))
                    return;

                _SelectLrcatFileCommand = value;
                OnPropertyChanged(nameof(SelectLrcatFileCommand));
            }
        }

        private ICommand _SelectDirectoriesCommand;
        public ICommand SelectDirectoriesCommand
        {
            get => _SelectDirectoriesCommand;
            set
            {
                if (Equals(_SelectDirectoriesCommand, value))
                    return;

                _SelectDirectoriesCommand = value;
                OnPropertyChanged(nameof(SelectDirectoriesCommand));
            }
        }

        private ICommand _LanguageChangedCommand;
        public ICommand LanguageChangedCommand
        {
            get => _LanguageChangedCommand;
            set
            {
                if (Equals(_LanguageChangedCommand, value))
                    return;

                _LanguageChangedCommand = value;
                OnPropertyChanged(nameof(LanguageChangedCommand));
            }
        }

        public HomeViewModel(NavigationStore navigationStore)
        {
            _navigationStore = navigationStore;

            // Assigned through the property setters, so each assignment raises PropertyChanged for
            // any binding already attached.
            SelectRawFilesCommand = new RelayCommand(() => SelectFiles());
            SelectLrcatFileCommand = new RelayCommand(() => SelectLrcatFile());
            SelectDirectoriesCommand = new RelayCommand(() => SelectDirectories());
            LanguageChangedCommand = new RelayCommand(() => LanguageChanged());
            
            Console.WriteLine(RawBakerHelper.Limit);
        }

        /// <summary>
        /// Maps the checkbox to a language code. The setting is saved before the new process
        /// starts, so the new instance reads the updated code. The current instance then shuts
        /// down, leaving one window.
        /// </summary>
        private void LanguageChanged()
        {
            if (LanguageIsChecked)
                Properties.Settings.Default.languageCode = "zh-Hans";
            else
                Properties.Settings.Default.languageCode = "en-US";
            Properties.Settings.Default.Save();
            Process.Start(Application.ResourceAssembly.Location);
            Application.Current.Shutdown();
        }



        /// <summary>
        /// Rejects any batch larger than RawBakerHelper.Limit with a message box and does not
        /// navigate. If Limit were 50, 50 files would pass and 51 would be refused. Otherwise the
        /// files become the parameter of a new RawViewModel.
        /// </summary>
        public void DropRaw(IEnumerable<string> files)
        {
            Console.WriteLine("dropRaw");
            if (files.Count() > RawBakerHelper.Limit) {
                RawBakerHelper.ShowBox(Lang.LimitErrorTitle, Lang.LimitError);
                return;
            }

            // The factory lambda receives the files passed to Navigate and gives the new view
            // model the same store.
            var navigationService = new ParameterNavigationService<IEnumerable<string>, RawViewModel>(
                _navigationStore, parameter => new RawViewModel(parameter, _navigationStore));
            navigationService.Navigate(files);
        }

        /// <summary>
        /// No count or limit check here. SelectLrcatFile only calls this with exactly one path.
        /// </summary>
        public void DropLrcat(IEnumerable<string> files)
        {
            Console.WriteLine("dropLrcat");
            var navigationService = new ParameterNavigationService<IEnumerable<string>, LrcatViewModel>(
                _navigationStore, parameter => new LrcatViewModel(parameter, _navigationStore));
            navigationService.Navigate(files);
        }


        /// <summary>
        /// The dialog filter can be bypassed by typing a name, so the chosen paths are filtered
        /// again. An empty result does nothing.
        /// </summary>
        private void SelectFiles()
        {
            OpenFileDialog ofd = new OpenFileDialog()
            {
                Filter = RawBakerHelper.dialogFilter,
                Multiselect = true,
                Title = "Select RAW Image Files"
            };
            if(ofd.ShowDialog().Value)
            {
                // A path is kept when some entry of extentions occurs inside its lower-cased
                // extension, so "A.CR2" is tested as ".cr2". The query is deferred and runs again
                // on each enumeration.
                var files = ofd.FileNames.Where(s => RawBakerHelper.extentions.Any(Path.GetExtension(s).ToLower().Contains));
                if(files.Count() > 0)
                    DropRaw(files);
            }

        }

        /// <summary>
        /// Lets the user pick several folders and collects matching files from each folder and all
        /// its subfolders.
        /// </summary>
        private void SelectDirectories()
        {
            Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog ofd = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog()
            {
                Title = "Select Directories",
                IsFolderPicker = true,
                Multiselect = true,
                AllowNonFileSystemItems = false,
                EnsureFileExists = false,
                EnsurePathExists = true
            };
            if(ofd.ShowDialog()== Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
            {
                // Drops any picked entry that is not an existing directory.
                var dirs = ofd.FileNames.Where(s => Directory.Exists(s));
                if(dirs.Count() > 0)
                {
                    List<string> files = new List<string>();
                    foreach(var dir in dirs)
                    {
                        // Recursive scan. Every file under the folder is gathered before the
                        // extension test.
                        files.AddRange(Directory.GetFiles(dir, "*.*", SearchOption.AllDirectories));
                    }
                    var raws = files.Where(s => RawBakerHelper.extentions.Any(Path.GetExtension(s).ToLower().Contains));
                    // Folders with no matching file are ignored silently. The batch limit is
                    // checked only later in DropRaw, after the full scan.
                    if (raws.Count() > 0)
                        DropRaw(raws);
                }
            }
        }

        /// <summary>
        /// Accepts a single catalog whose extension, compared in lower case, is exactly ".lrcat".
        /// Nothing happens unless exactly one such path remains.
        /// </summary>
        private void SelectLrcatFile()
        {
            OpenFileDialog ofd = new OpenFileDialog()
            {
                Filter = "Lightroom Catalog (*.lrcat )| *.lrcat;",
                Multiselect = false,
                Title = "Select Lightroom Catalog File"
            };
            if (ofd.ShowDialog().Value)
            {
                var files = ofd.FileNames.Where(s => Path.GetExtension(s).ToLower() == ".lrcat");
                if (files.Count() == 1)
                    DropLrcat(files);
            }
        }
    }
}
