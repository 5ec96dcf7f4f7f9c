/*
 * Wraps a stitch density table item for a table grid and exposes its key, display number, colour,
 * needles and rows. Edits to needles and rows go through the stitch density business logic inside
 * a transaction unit. Rows are shown halved when the grading properties use the hand knitting
 * method, and entered values are doubled back before they are stored. Once InitItemViewModel
 * subscribes, change events from the wrapped item are relayed as property changes, and Cleanup
 * removes that subscription. The parent must be set through the constructor or SetParent before
 * Rows or GetInternalItems is read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;

namespace Phx.Components.UI.VmControls.Common.Tables.StitchDensity;

/// <summary>
/// The wrapper around <see cref="ITableItemStitchDensityViewModel"/>.
/// </summary>
[DebuggerDisplay("TableItemStitchDensityWrapperViewModel Key = {ItemViewModel.Key}")]
public class TableItemStitchDensityWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefStitchDensity, ITableItemStitchDensityViewModel>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TableItemStitchDensityWrapperViewModel"/> class.
    /// </summary>
    /// <param name="parentViewModel">The parent.</param>
    /// <param name="tableItemStitchDensityViewModel">The table item.</param>
    public TableItemStitchDensityWrapperViewModel(TableStitchDensityControlViewModel parentViewModel, ITableItemStitchDensityViewModel tableItemStitchDensityViewModel)
        : base(tableItemStitchDensityViewModel, true)
    {
        this.ParentViewModel = parentViewModel;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TableItemStitchDensityWrapperViewModel "/> class.
    /// </summary>
    public TableItemStitchDensityWrapperViewModel()
    {
    }

    /// <summary>
    /// Sets the parent.
    /// </summary>
    /// <param name="parentViewModel">The parent.</param>
    public void SetParent(TableStitchDensityControlViewModel parentViewModel)
    {
        // Instances made with the parameterless constructor have no parent until this is called,
        // so Rows and GetInternalItems cannot be used before then.
        this.ParentViewModel = parentViewModel;
    }

    /// <inheritdoc/>
    public override DataColor ItemColor
    {
        get => this.ItemViewModel.ItemColor;
        set
        {
            // Skips the write when the colour is unchanged.
            if (this.ItemViewModel.ItemColor != value)
            {
                this.ItemViewModel.ItemColor = value;
            }
        }
    }

    /// <summary>
    /// Gets the key.
    /// </summary>
    public UInt16 Key => this.ItemViewModel.Key.Key;

    /// <summary>
    /// Gets the number.
    /// </summary>
    public string Number => this.ItemViewModel.MainIndex.ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// Gets or sets the number of needles.
    /// </summary>
    public double Needles
    {
        get => this.ItemViewModel.Needles;
        set
        {
            // Setting the current value does nothing, so no transaction is opened and no business
            // update is run.
            if (!this.Needles.Equals(value))
            {
                var shapingBusiness = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;

                // The write and the business update share one transaction unit, which ends when
                // the using block disposes it.
                using (new TransactionUnit((TransactionId)40083))
                {
                    this.ItemViewModel.Needles = value;
                    // Passes the Needles property flag so the business layer knows which field
                    // changed.
                    shapingBusiness.StitchDensityBusiness.UpdateStitchDensity(this.ItemViewModel, TableItemRefStitchDensityProperties.Needles);
                }
            }
        }
    }

    /// <summary>
    /// Gets the parent.
    /// </summary>
    public TableStitchDensityControlViewModel ParentViewModel { get; private set; }

    /// <summary>
    /// Gets the rows.
    /// </summary>
    public double Rows
    {
        get
        {
            // With hand knitting the stored count is twice the displayed one, so a stored 40 is
            // shown as 20.
            if (this.ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsHandKnittingMethod)
            {
                return this.ItemViewModel.Rows / 2d;
            }
            return this.ItemViewModel.Rows;
        }
        set
        {
            // The comparison uses the displayed value, which is halved under hand knitting, so it
            // matches what the user typed.
            if (!this.Rows.Equals(value))
            {
                var valueInt = value;
                if (this.ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsHandKnittingMethod)
                {
                    // Converts back to stored units; for example, an entry of 20 under hand
                    // knitting is stored as 40.
                    valueInt *= 2;
                }

                var shapingBusiness = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;

                using (new TransactionUnit((TransactionId)40083))
                {
                    this.ItemViewModel.Rows = valueInt;
                    shapingBusiness.StitchDensityBusiness.UpdateStitchDensity(this.ItemViewModel, TableItemRefStitchDensityProperties.Rows);
                }
            }
        }
    }

    /// <inheritdoc/>
    public override UInt16 SortIndex { get; set; }

    /// <inheritdoc/>
    public override void Cleanup()
    {
        this.ItemViewModel.ItemChanged -= this.ItemOnItemChanged;
    }

    /// <summary>Updates ui for hand knitting.</summary>
    public void UpdateForHandKnitting()
    {
        // Rows depends on the hand knitting flag, so raising its change lets bindings re-read it
        // with the new halving rule.
        this.OnPropertyChanged(() => Rows);
    }

    /// <inheritdoc/>
    internal override void InitItemViewModel()
    {
        // This subscription is paired with the unsubscribe in Cleanup; without Cleanup the item
        // keeps a reference to this wrapper.
        this.ItemViewModel.ItemChanged += this.ItemOnItemChanged;
    }

    /// <inheritdoc/>
    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefStitchDensity, ITableItemStitchDensityViewModel>> GetInternalItems()
    {
        return this.ParentViewModel.InternalItems;
    }

    /// <inheritdoc/>
    protected override int GetMaxSortIndex()
    {
        // Gives sort indices no practical upper bound.
        return int.MaxValue;
    }

    private void ItemOnItemChanged(object sender, EventArgs<TableItemRefStitchDensityProperties> e)
    {
        switch (e.Argument)
        {
            case TableItemRefStitchDensityProperties.Rows:
                this.OnPropertyChanged(() => Rows);
                break;

            case TableItemRefStitchDensityProperties.Needles:
                this.OnPropertyChanged(() => Needles);
                break;

            case TableItemRefStitchDensityProperties.ItemColor:
                // A colour change raises both Color and ItemColor so bindings to either one
                // refresh.
                this.OnPropertyChanged(() => Color);
                this.OnPropertyChanged(() => ItemColor);
                break;
        }
    }
}
