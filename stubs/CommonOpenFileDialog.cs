// Stand-in for the folder picker of the Windows API Code Pack, which no package registry serves.
// Only the members that RawBaker calls; System.Windows.Forms.FolderBrowserDialog asks the user
// for the folder, one at a time, so FileNames holds at most the one folder chosen.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog
    {
        public string Title { get; set; }
        public bool IsFolderPicker { get; set; }
        public bool Multiselect { get; set; }
        public bool AllowNonFileSystemItems { get; set; }
        public bool EnsureFileExists { get; set; }
        public bool EnsurePathExists { get; set; }

        public string FileName { get; private set; }
        public IEnumerable<string> FileNames => FileName == null ? new string[0] : new[] { FileName };

        public CommonFileDialogResult ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { Description = Title, ShowNewFolderButton = true })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return CommonFileDialogResult.Cancel;
                FileName = dialog.SelectedPath;
                return CommonFileDialogResult.Ok;
            }
        }
    }
}
