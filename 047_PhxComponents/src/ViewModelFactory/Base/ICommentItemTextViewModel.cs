namespace Phx.Components.ViewModelFactory.Base;

using System.ComponentModel;

using JetBrains.Annotations;

using Phx.Components.UI.BasicControls.ActionCommands;

/// <summary>
/// The interface for the comment data text ViewModels.
/// </summary>
public interface ICommentItemTextViewModel : ICommentItemBaseViewModel, IRepositoryBindingBase, INotifyPropertyChanged
{
  /// <summary>
  /// Gets the edit comment text command.
  /// </summary>
  /// <value>The edit comment text command.</value>
  ActionRibbonCommand EditCommentTextCommand { get; }

  /// <summary>
  /// Gets or sets the text.
  /// </summary>
  /// <value>The text.</value>
  [NotNull]
  string Text { get; set; }
}
