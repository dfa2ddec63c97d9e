/*
 * Represents one catalog folder row: its id, path, image count and a checkbox. When the checkbox
 * actually changes, the row calls back into its owner to add or remove its images.
 */
using System;

namespace RawBaker
{
    public class LrcatItemViewModel : BaseViewModel
    {
        /// <summary>
        /// Callbacks supplied by the owner. Their int results are ignored here.
        /// </summary>
        private readonly Func<LrcatItemViewModel, int> _addImages;
        private readonly Func<LrcatItemViewModel, int> _removeImages;

        private int _folderLocalID;

        public int FolderLocalID
        {
            get => _folderLocalID;
            set
            {
                if (_folderLocalID == value)
                    return;
                _folderLocalID = value;
                OnPropertyChanged(nameof(FolderLocalID));
            }
        }

        private string _folderPath = "";
        public string FolderPath
        {
            get => _folderPath;
            set
            {
                if (string.Equals(_folderPath, value, StringComparison.Ordinal))
                    return;
                _folderPath = value;
                OnPropertyChanged(nameof(FolderPath));
            }
        }

        private int _imagesCount;
        public int ImagesCount
        {
            get => _imagesCount;
            set
            {
                if (_imagesCount == value)
                    return;
                _imagesCount = value;
                OnPropertyChanged(nameof(ImagesCount));
            }
        }

        private bool _itemIsChecked;
        public bool ItemIsChecked
        {
            get => _itemIsChecked;
            set
            {
                // This early return means the callbacks fire only on a real change, so setting the
                // same value twice cannot add or remove images twice.
                if (_itemIsChecked == value)
                    return;
                _itemIsChecked = value;
                OnPropertyChanged(nameof(ItemIsChecked));
                // Runs after the property notification. The callbacks must be set before the
                // checkbox is first changed.
                if (value) _addImages(this);
                else _removeImages(this);
            }
        }

        /// <summary>
        /// Both callbacks receive this row, so the owner can read its FolderLocalID and
        /// ImagesCount.
        /// </summary>
        public LrcatItemViewModel(Func<LrcatItemViewModel, int> AddImages, Func<LrcatItemViewModel, int> RemoveImages)
        {
            _addImages = AddImages;
            _removeImages = RemoveImages;
        }
    }
}
