/*
 * Holds the display state of one image entry in a grid: its path, file, bitmap and size, each
 * raising a change notification only when the new value differs. Each entry keeps the collection
 * and removal handler passed at construction, and its remove command calls that handler with the
 * entry itself, so the creator decides how removal happens.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace RawBaker
{
	public class GridImageItemViewModel : BaseViewModel
	{
		/// <summary>
		/// Supplied by the creator; the remove command ignores the int it returns.
		/// </summary>
		private readonly Func<GridImageItemViewModel, int> _deleteImage;

		private string _fullPath;
		private RawFile _file;
		private BitmapImage _image;
		private double _imageSize;
		private ObservableCollection<GridImageItemViewModel> _images;
		private ICommand _removeImageCommand;

		public string FullPath
		{
			get => this._fullPath;
			set
			{
				if (string.Equals(this._fullPath, value, StringComparison.Ordinal))
					return;
				this._fullPath = value;
				// ImageName is computed from FullPath, so it is announced too; for example
				// C:\shots\a.raw yields a.raw.
				this.OnPropertyChanged(nameof(this.ImageName));
				this.OnPropertyChanged(nameof(this.FullPath));
			}
		}

		public RawFile File
		{
			get => this._file;
			set
			{
				if (object.Equals(this._file, value))
					return;
				this._file = value;
				this.OnPropertyChanged(nameof(this.File));
			}
		}

		public BitmapImage Image
		{
			get => this._image;
			set
			{
				if (object.Equals(this._image, value))
					return;
				this._image = value;
				this.OnPropertyChanged(nameof(this.Image));
			}
		}

		public string ImageName => Path.GetFileName(this.FullPath);

		public double ImageSize
		{
			get => this._imageSize;
			set
			{
				if (this._imageSize == value)
					return;
				this._imageSize = value;
				this.OnPropertyChanged(nameof(this.ImageSize));
			}
		}

		public ObservableCollection<GridImageItemViewModel> Images
		{
			get => this._images;
			set
			{
				if (Equals(this.Images, value))
					return;
				this._images = value;
				this.OnPropertyChanged(nameof(this.Images));
			}
		}

		public ICommand RemoveImageCommand
		{
			get => this._removeImageCommand;
			set
			{
				if (Equals(this._removeImageCommand, value))
					return;
				this._removeImageCommand = value;
				this.OnPropertyChanged(nameof(this.RemoveImageCommand));
			}
		}

		public GridImageItemViewModel(
			ObservableCollection<GridImageItemViewModel> items,
			Func<GridImageItemViewModel, int> DeleteImage)
		{
			// Assigned through the property, so a change notification fires here unless items is
			// null.
			this.Images = items;
			this._deleteImage = DeleteImage;
			this.RemoveImageCommand = new RelayCommand(this.RemoveImage);
		}

		/// <summary>
		/// The command passes this entry to the handler given at creation.
		/// </summary>
		private void RemoveImage() => this._deleteImage(this);
	}
}
