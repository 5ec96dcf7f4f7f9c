/*
 * Dialog contract that takes its inputs through write-only properties and hands back the user's
 * choices through read-only ones.
 */
using System.Runtime.InteropServices;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Dialogs.Pattern.SetupSelection;

[Guid("15C29CB3-B949-4C89-9DF5-E527AAC4CA7D")]
public interface ISetupSelectionDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary>
  /// Write-only, so the caller supplies the collection but cannot read it back through this
  /// interface.
  /// </summary>
  IPatternCollectionViewModel PatternCollectionViewModel { set; }

  TableKind[] ExistingTableKinds { set; }

  /// <summary>
  /// The selections come back as arrays, separate from the collection that was passed in.
  /// </summary>
  ISinglePatternDataViewModel[] SelectedSinglePatternDataViewModels { get; }

  TableKind[] SelectedTableKinds { get; }
}
