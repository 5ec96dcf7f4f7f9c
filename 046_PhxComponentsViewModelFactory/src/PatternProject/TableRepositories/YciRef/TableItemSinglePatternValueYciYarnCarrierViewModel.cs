using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;

/// <summary>
/// Provides a view model for Yci yarn carrier values of a pattern, including correction values and node source information.
/// </summary>
public class TableItemSinglePatternValueYciYarnCarrierViewModel : BindingBase, ITableItemSinglePatternValueYciYarnCarrierViewModel, ICleanup
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TableItemSinglePatternValueYciYarnCarrierViewModel"/> class.
    /// </summary>
    /// <param name="tableItemSinglePatternYciValuesViewModel">The parent view model containing Yci table item pattern values.</param>
    /// <param name="yarnCarrierNumber">The yarn carrier number associated with this view model.</param>
    public TableItemSinglePatternValueYciYarnCarrierViewModel(TableItemSinglePatternYciValuesViewModel tableItemSinglePatternYciValuesViewModel, byte yarnCarrierNumber)
    {
        // The parent must be assigned before the node lookups below, which read MainNode and
        // SubNode through it.
        this.ParentViewModel = tableItemSinglePatternYciValuesViewModel;
        this.YarnCarrierNumber = yarnCarrierNumber;

        // MainNode is indexed directly while SubNode is null-conditional, so a view model can
        // exist with no sub node at all; either lookup may still yield null for this carrier.
        this.MainNodeSource = this.ParentViewModel.MainNode[yarnCarrierNumber];
        this.SubNodeSource = this.ParentViewModel.SubNode?[yarnCarrierNumber];

        if (this.MainNodeSource is not null)
        {
            this.MainNodeSource.ValueChanged += this.MainNodeSource_ValueChanged;
        }

        if (this.SubNodeSource is not null)
        {
            // Both sources share one handler, so a change on either node raises the same property
            // notification; the displayed value itself always comes from the parent's DataItem,
            // not from the node that fired.
            this.SubNodeSource.ValueChanged += this.MainNodeSource_ValueChanged;
        }
    }

    /// <summary>
    /// Occurs when a value of the main or sub node of the YCI yarn carrier is changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs{YciYarnCarrierValueProperties}"/> instance containing the event data.</param>
    private void MainNodeSource_ValueChanged(object sender, EventArgs<YciYarnCarrierValueProperties> e)
    {
        // Only the listed properties raise a notification; any other argument value is ignored
        // without error. The reduction case maps to CarrierSpeedReduction, which is the property
        // name bindings must use.
        switch (e.Argument)
        {
            case YciYarnCarrierValueProperties.CorrectionValueLeft:
                this.OnPropertyChanged(() => this.CorrectionValueLeft);
                break;
            case YciYarnCarrierValueProperties.CorrectionValueRight:
                this.OnPropertyChanged(() => this.CorrectionValueRight);
                break;
            case YciYarnCarrierValueProperties.IntarsiaCorrectionValueLeft:
                this.OnPropertyChanged(() => this.IntarsiaCorrectionValueLeft);
                break;
            case YciYarnCarrierValueProperties.IntarsiaCorrectionValueRight:
                this.OnPropertyChanged(() => this.IntarsiaCorrectionValueRight);
                break;
            case YciYarnCarrierValueProperties.CarriageSpeed:
                this.OnPropertyChanged(() => this.CarriageSpeed);
                break;
            case YciYarnCarrierValueProperties.CarriageSpeedAutarkic:
                this.OnPropertyChanged(() => this.CarriageSpeedAutarkic);
                break;
            case YciYarnCarrierValueProperties.CarriageSpeedReduction:
                this.OnPropertyChanged(() => this.CarrierSpeedReduction);
                break;
            case YciYarnCarrierValueProperties.EngagingWidth:
                this.OnPropertyChanged(() => this.EngagingWidth);
                break;
            case YciYarnCarrierValueProperties.HeightOffset:
                this.OnPropertyChanged(() => this.HeightOffset);
                break;
            case YciYarnCarrierValueProperties.IsAutomaticAdjust:
                this.OnPropertyChanged(() => this.IsAutomaticAdjust);
                break;
            case YciYarnCarrierValueProperties.CorrectionValueRaised:
                this.OnPropertyChanged(() => this.CorrectionValueRaised);
                break;
            case YciYarnCarrierValueProperties.CorrectionValueLowered:
                this.OnPropertyChanged(() => this.CorrectionValueLowered);
                break;
        }
    }

    /// <summary>
    /// Gets or sets the sub node source for Yci yarn carrier values.
    /// </summary>
    public ITableItemNodeYciYarnCarrierValueViewModel SubNodeSource { get; set; }

    /// <summary>
    /// Gets or sets the main node source for Yci yarn carrier values.
    /// </summary>
    public ITableItemNodeYciYarnCarrierValueViewModel MainNodeSource { get; set; }

    /// <summary>
    /// Gets the yarn carrier number associated with this view model.
    /// </summary>
    public byte YarnCarrierNumber { get; }

    /// <summary>
    /// Gets the parent view model.
    /// </summary>
    public TableItemSinglePatternYciValuesViewModel ParentViewModel { get; }

    #region Yci Properties

    /// <summary>
    /// Gets the correction value for the left side of the pattern.
    /// </summary>
    public short? CorrectionValueLeft => this.ParentViewModel.ParentViewModel.DataItem.GetCorrectionValueLeft(this.ParentViewModel.SinglePatternDataViewModel.SinglePattern, this.YarnCarrierNumber);

    /// <summary>
    /// Gets the correction value for the right side of the pattern.
    /// </summary>
    public short? CorrectionValueRight => this.ParentViewModel.ParentViewModel.DataItem.GetCorrectionValueRight(this.ParentViewModel.SinglePatternDataViewModel.SinglePattern, this.YarnCarrierNumber);

    /// <summary>
    /// Gets the intarsia correction value for the left side of the pattern.
    /// </summary>
    public short? IntarsiaCorrectionValueLeft => this.ParentViewModel.ParentViewModel.DataItem.GetIntarsiaCorrectionValueLeft(this.ParentViewModel.SinglePatternDataViewModel.SinglePattern, this.YarnCarrierNumber);

    /// <summary>
    /// Gets the intarsia correction value for the right side of the pattern.
    /// </summary>
    public short? IntarsiaCorrectionValueRight => this.ParentViewModel.ParentViewModel.DataItem.GetIntarsiaCorrectionValueRight(this.ParentViewModel.SinglePatternDataViewModel.SinglePattern, this.YarnCarrierNumber);

    /// <summary>
    /// Gets the carriage speed of the pattern.
    /// </summary>
    public ushort? CarriageSpeed => this.ParentViewModel.ParentViewModel.DataItem.GetCarriageSpeed(this.ParentViewModel.SinglePatternDataViewModel.SinglePattern, this.YarnCarrierNumber);

    /// <summary>
    /// Gets the carriage speed autarkic value of the pattern.
    /// </summary>
    public ushort? CarriageSpeedAutarkic => this.ParentViewModel.ParentViewModel.DataItem.GetCarriageSpeedAutarkic(this.ParentViewModel.SinglePatternDataViewModel.SinglePattern, this.YarnCarrierNumber);

    /// <summary>
    /// Gets the carriage speed reduction of the pattern.
    /// </summary>
    public byte? CarrierSpeedReduction => this.ParentViewModel.ParentViewModel.DataItem.GetCarrierSpeedReduction(this.ParentViewModel.SinglePatternDataViewModel.SinglePattern, this.YarnCarrierNumber);

    /// <summary>
    /// Gets the engaging width of the pattern.
    /// </summary>
    public short? EngagingWidth => this.ParentViewModel.ParentViewModel.DataItem.GetEngagingWidth(this.ParentViewModel.SinglePatternDataViewModel.SinglePattern, this.YarnCarrierNumber);

    /// <summary>
    /// Gets the height offset of the pattern.
    /// </summary>
    public sbyte? HeightOffset => this.ParentViewModel.ParentViewModel.DataItem.GetHeightOffset(this.ParentViewModel.SinglePatternDataViewModel.SinglePattern, this.YarnCarrierNumber);

    /// <summary>
    /// Gets a value indicating whether the pattern is automatically adjusted.
    /// </summary>
    public bool? IsAutomaticAdjust => this.ParentViewModel.ParentViewModel.DataItem.GetIsAutomaticAdjust(this.ParentViewModel.SinglePatternDataViewModel.SinglePattern, this.YarnCarrierNumber);

    /// <summary>
    /// Gets the correction value for raised stitches of the pattern.
    /// </summary>
    public sbyte? CorrectionValueRaised => this.ParentViewModel.ParentViewModel.DataItem.GetCorrectionValueRaised(this.ParentViewModel.SinglePatternDataViewModel.SinglePattern, this.YarnCarrierNumber);

    /// <summary>
    /// Gets the correction value for lowered stitches of the pattern.
    /// </summary>
    public sbyte? CorrectionValueLowered => this.ParentViewModel.ParentViewModel.DataItem.GetCorrectionValueLowered(this.ParentViewModel.SinglePatternDataViewModel.SinglePattern, this.YarnCarrierNumber);

    #endregion Yci Properties

    #region Interface Reference Methods

    /// <summary>
    /// Updates the data source of the view model.
    /// </summary>
    public void UpdateDataSource()
    {
        // Handlers are detached from the old sources first; resubscribing without this would leave
        // the old nodes calling into this view model and fire each notification twice when a
        // source is unchanged.
        if (this.MainNodeSource is not null)
        {
            this.MainNodeSource.ValueChanged -= this.MainNodeSource_ValueChanged;
        }

        if (this.SubNodeSource is not null)
        {
            this.SubNodeSource.ValueChanged -= this.MainNodeSource_ValueChanged;
        }

        // The carrier number stays fixed across updates; only the node sources are looked up
        // again, so a carrier that moved between main and sub node is followed here.
        this.MainNodeSource = this.ParentViewModel.MainNode[this.YarnCarrierNumber];
        this.SubNodeSource = this.ParentViewModel.SubNode?[this.YarnCarrierNumber];

        if (this.MainNodeSource is not null)
        {
            this.MainNodeSource.ValueChanged += this.MainNodeSource_ValueChanged;
        }

        if (this.SubNodeSource is not null)
        {
            this.SubNodeSource.ValueChanged += this.MainNodeSource_ValueChanged;
        }

        // Raised for every property because the new sources may differ in every value and no
        // per-property change event accompanies the swap.
        this.OnAllPropertiesChanged();
    }

    /// <summary>
    /// Cleans up the resources used by the view model.
    /// </summary>
    public void Cleanup()
    {
        // Cleanup only detaches the node handlers; the sources stay assigned, so a later
        // UpdateDataSource would attach them again.
        if (this.MainNodeSource is not null)
        {
            this.MainNodeSource.ValueChanged -= this.MainNodeSource_ValueChanged;
        }

        if (this.SubNodeSource is not null)
        {
            this.SubNodeSource.ValueChanged -= this.MainNodeSource_ValueChanged;
        }
    }
    #endregion
}
