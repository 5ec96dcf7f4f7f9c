namespace Phx.Components.ViewModelFactory.Base;

using System.ComponentModel;

using JetBrains.Annotations;

using System.Windows.Media.Imaging;

/// <summary>
/// The interface for the comment data image ViewModels.
/// </summary>
public interface ICommentItemImageViewModel : ICommentItemBaseViewModel, IRepositoryBindingBase, INotifyPropertyChanged
{
  /// <summary>
  /// Gets or sets the BitmapSource for the comment imageViewer.
  /// </summary>
  /// <value>The bitmap source.</value>
  [CanBeNull]
  BitmapSource? BitmapSource { get; set; }
}
