namespace Phx.Components.ViewModelFactory.Base;

using System.ComponentModel;

using JetBrains.Annotations;

using Phx.Components.Data;

/// <summary>
/// The interface for the comment data pin ViewModels.
/// </summary>
public interface ICommentItemPinViewModel : ICommentItemBaseViewModel, IRepositoryBindingBase, INotifyPropertyChanged
{
  /// <summary>
  /// Gets the color of the data.
  /// </summary>
  /// <value>The color of the data.</value>
  [NotNull]
  DataColor DataColor { get; }

  /// <summary>
  /// Gets or sets the pin text.
  /// </summary>
  /// <value>The pin text.</value>
  [NotNull]
  string Text { get; set; }
}
