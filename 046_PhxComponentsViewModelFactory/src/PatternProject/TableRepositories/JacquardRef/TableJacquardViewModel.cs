/*
 * Wraps the Jacquard reference table and its rows in view models and keeps their status and
 * configuration-driven defaults current. Each data item gets one view model, and when it is
 * created its referenced and used status is updated through the project's status view model. The
 * table follows configuration changes of the pattern collection and pushes the three Jacquard
 * knitting-element defaults down to every item; Cleanup removes that subscription.
 * GetJacquardItemContainer wraps a newly created data item without passing it through OnItemAdded,
 * and GetErrorText maps error states to translated messages.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;

using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.ViewModelFactory.PatternProject.Status;
using Phx.Translation;

/// <summary> The tables tree binding class. </summary>
public class TableJacquardViewModel : TableRefBaseViewModel<ITableRefJacquard, ITableItemRefJacquard, ITableItemJacquardViewModel>, ITableJacquardViewModel
{
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();

    /// <summary> Initializes a new instance of the <see cref="TableJacquardViewModel"/> class.  </summary>
    /// <param name="patternProjectDataViewModel"> The pattern view model base. </param>
    /// <param name="table"> The table. </param>
    public TableJacquardViewModel(PatternProjectDataViewModel patternProjectDataViewModel, ITableRefJacquard table)
        : base(table)
    {
        // Must be set before the items are wrapped, because OnItemAdded reads StatusViewModel from
        // this project view model for each item.
        this.PatternProjectDataViewModel = patternProjectDataViewModel;
        foreach (ITableItemRefJacquard item in base.DataTable)
        {
            this.OnItemAdded(item);
        }

        // Configuration changes are followed only when a pattern collection exists; Cleanup checks
        // the same condition before unsubscribing.
        if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null)
        {
            this.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationPropertyChanged += this.OnConfigurationPropertyChanged;
        }

        // Both flag initialisations run after every existing data item has a view model.
        this.InitUsedFlags();
        this.InitReferencedFlags();
    }

    /// <inheritdoc/>
    public override IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

    /// <inheritdoc/>
    public event EventHandler<EventArgs<ITableItemJacquardViewModel, TableItemRefJacquardProperties>> ItemChanged
    {
        add => this.itemChangedUiWeakEvent.Add(value);
        remove => this.itemChangedUiWeakEvent.Remove(value);
    }

    /// <inheritdoc/>
    public override void Cleanup()
    {
        base.Cleanup();
        this.itemChangedUiWeakEvent.Clear();

        // Mirrors the constructor's condition, so the handler is removed only when it could have
        // been added.
        if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null)
        {
            this.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationPropertyChanged -= this.OnConfigurationPropertyChanged;
        }
    }

    /// <summary>
    /// Gets the jacquard item container.
    /// </summary>
    /// <returns> The <see cref="ITableItemJacquardViewModel"/>. </returns>
    public ITableItemJacquardViewModel GetJacquardItemContainer() => new TableItemJacquardViewModel(this, base.DataTable.CreateItem());

    /// <summary>
    /// Fires the item change event.
    /// </summary>
    /// <param name="tableItemJacquardViewModel"> The table item jacquard model. </param>
    /// <param name="e"> The e. </param>
    internal void FireItemChangeEvent(ITableItemJacquardViewModel tableItemJacquardViewModel, EventArgs<TableItemRefJacquardProperties> e)
        => this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemJacquardViewModel, TableItemRefJacquardProperties>(tableItemJacquardViewModel, e.Argument));

    /// <summary> The get error text. </summary>
    /// <param name="error"> The JacquardError. </param>
    /// <returns> The <see cref="string"/>. </returns>
    public string GetErrorText(JacquardErrorState error)
    {
        // Any error state without a case yields an empty string rather than a message.
        return error switch
        {
            JacquardErrorState.NoKnittingElement => this.Translation["JacquardDialog_ErrorStatus_NoKnittingElement"].ToString(),
            JacquardErrorState.MinimumColors => this.Translation["JacquardDialog_ErrorStatus_MinimumColors"].ToString(),
            JacquardErrorState.MaximumColors => this.Translation["JacquardDialog_ErrorStatus_MaximumColors"].ToString(),
            JacquardErrorState.AnyMultiSystemColor => this.Translation["JacquardDialog_ErrorStatus_AnyMultiSystemColor"].ToString(),
            _ => string.Empty
        };
    }

    /// <summary>
    /// Handles the event after an item has been added to the table.
    /// </summary>
    /// <param name="item"> The item. </param>
    protected sealed override ITableItemJacquardViewModel OnItemAdded(ITableItemRefJacquard item)
    {
        // Data items are matched by reference; an item that is already wrapped returns null and
        // triggers no status update.
        if (this.MyItems.All(itm => itm.DataItem != item))
        {
            var tableItem = new TableItemJacquardViewModel(this, item);
            // After the row is added, its referenced and used status is computed at once, with
            // null as the second argument; both calls cast the status view models to their
            // concrete types.
            Factory.AddSyncToUiThread(this.InternalItems, tableItem);
            ((StatusViewModel)this.PatternProjectDataViewModel.StatusViewModel).ReferencedInformationViewModel.UpdateTableItemStatus(tableItem, null);
            ((UsedInformationViewModel)this.PatternProjectDataViewModel.StatusViewModel.UsedInformationViewModel).UpdateTableItemStatus(tableItem, null);

            return tableItem;
        }

        return null;
    }

    /// <inheritdoc/>
    protected override void SetBaseInformation()
    {
        // The white variant uses the same resource name with a suffix, here Jacquard16_White.
        this.IconResource = "Jacquard16";
        this.IconWhiteResource = this.IconResource + "_White";
        this.DisplayName = this.Translation["JacquardTable_ToolWindow_Title"].ToString();
    }

    /// <summary>Updates the attributes of the elements, that relates to changes of the system configuration.</summary>
    private void OnConfigurationPropertyChanged(object sender, EventArgs<IConfigurationDataViewModel, ConfigurationProperties> e)
    {
        // Only the three Jacquard knitting-element settings are handled, and each refreshes the
        // matching default on every item; any other configuration property returns without doing
        // anything.
        var configProperty = e.SecondArgument;
        switch (configProperty)
        {
            case ConfigurationProperties.JacquardIntarsiaStartKe:
                // OfType keeps only concrete TableItemJacquardViewModel instances, because the
                // update methods are defined on that class.
                foreach (TableItemJacquardViewModel jItem in this.InternalItems.OfType<TableItemJacquardViewModel>())
                {
                    jItem.UpdateDefaultIntarsiaStartKnittingElement();
                }

                break;

            case ConfigurationProperties.JacquardBlockStartKe:
                foreach (TableItemJacquardViewModel jItem in this.InternalItems.OfType<TableItemJacquardViewModel>())
                {
                    jItem.UpdateDefaultBlockStartKnittingElement();
                }

                break;

            case ConfigurationProperties.JacquardBlockEndKe:
                foreach (TableItemJacquardViewModel jItem in this.InternalItems.OfType<TableItemJacquardViewModel>())
                {
                    jItem.UpdateDefaultBlockEndKnittingElement();
                }

                break;

            default:
                return;
        }
    }
}
