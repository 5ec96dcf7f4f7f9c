using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Components.ViewModelFactory.StaticRepositories.SintralExecutionDefinitionType;
using System;
using System.Windows.Media;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.ViewModelFactory.DefaultItems;

/// <summary>
/// TableItemSintralPrintViewModel
/// </summary>
public class DefaultTableItemSintralPrintViewModel
    : DefaultTableItemRefBaseViewModel<ITableItemRefSintralPrint>,
    ITableItemSintralPrintViewModel
{
    /// <summary>
    /// The command <see cref="ITableItemRefSintralPrint.Command" /> of the table item.
    /// </summary>
    public string Command { get; set; } = string.Empty;

    /// <summary>
    /// The description <see cref="ITableItemRefSintralPrint.Description" /> of the table item.
    /// </summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Determines whether the table item <see cref="ITableItemSintralPrintViewModel"/> of the view model is editable by firmware or not.
    /// </summary>
    public bool IsFirmware { get; set; }

    /// <summary>
    /// To specify if command is executed in programdownload, yarndownload, immediately or when carriage is leaving machine.
    /// see enum <see cref="SintralExecutionDefinitionType">SintralExecutionDefinitionType</see> for further details.
    /// </summary>
    public SintralExecutionDefinitionType ExecutionDefinition { get; set; }

    /// <summary>
    /// The Viewmodel that the ExecutionDefinition type is described in. 
    /// </summary>
    public ISintralExecutionDefinitionTypeItemViewModel ExecutionDefinitionViewModel { get; set; }

    /// <summary>
    /// The matching parameter <see cref="IRepositoryItem{TModel, TData}.MatchingName"/>
    /// </summary>
    public string MatchingName { get; set; } = string.Empty;

    /// <summary>
    /// The validation for table item <see cref="ITableItemSintralPrintViewModel.MatchingName"/> of the view model.
    /// </summary>
    public Validator MatchingNameValidation { get; } = new Validator();

    /// <summary>
    /// The instruction section <see cref="ITableItemRefSintralPrint.Instruction" /> of the table item.
    /// </summary>
    public string Instruction { get; set; } = string.Empty;

    /// <summary>
    /// Determines whether the table item <see cref="ITableItemSintralPrintViewModel"/> of the view model is indexed as a favorite or not.
    /// </summary>
    public bool IsFavorite { get; set; }

    /// <summary>
    /// Determines whether the table item <see cref="ITableItemSintralPrintViewModel"/> of the view model is overwritable or not.
    /// </summary>
    public bool IsOverwritable { get; set; }

    /// <summary>
    /// IndicatorColor
    /// </summary>
    public Color IndicatorColor { get; set; }

    /// <summary>
    /// The appearance color <see cref="DataColor"/> of the item row on the item overview screens.
    /// </summary>
    public DataColor ItemColor { get; set; } = DataColor.Empty;

    /// <summary>
    /// Repository sort index of the table item.
    /// This includes all index order definitions for repositories. 
    /// Each time when a new repository item is added the index order must be specified and stored.
    /// However, the values in this property have no meaning for future use. Currently they are just stored as a historic transcript of newly created items.
    /// <para>
    /// This value is confusing the sorting of items. Therefore its use is deprecated.
    /// </para>
    /// </summary>
    public ushort SortIndex { get; set; }

    /// <summary>
    /// Event that occurs after changes has been seen in one of the children.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefSintralPrintProperties>> ItemChanged;

    /// <summary>
    /// Executes the item changed event.
    /// </summary>
    /// <param name="e">The event data holding an updated <see cref="TableItemRefSintralPrintProperties">TableItemRefSintralPrintProperties</see>.</param>
    protected virtual void OnItemChanged(EventArgs<TableItemRefSintralPrintProperties> e)
    {
        // Invokes the handlers synchronously on the calling thread. If there are none, the call
        // does nothing. An exception thrown by a handler propagates to the caller of
        // OnItemChanged. Overrides must call the base method to keep notifying subscribers.
        ItemChanged?.Invoke(this, e);
    }
}
