namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;

using Data;
using BasicControls.Extensions;
using JetBrains.Annotations;

/// <summary>
/// The class <see cref="HelperClassStitchLengthWithNeedleAction" />
/// </summary>
/// <seealso cref="Helper.StatisticHelperClassRowBase" />
public class HelperClassStitchLengthWithNeedleAction : Helper.StatisticHelperClassRowBase
{
	/// <summary>
	/// Gets or sets the table item stitch length view model.
	/// </summary>
	/// <value>The table item stitch length view model.</value>
	public ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef.ITableItemStitchLengthViewModel TableItemStitchLengthViewModel { get; set; }

	/// <summary>
	/// Gets or sets the statistic knitting element item.
	/// </summary>
	/// <value>The statistic knitting element item.</value>
	public Business.IStatisticKnittingElementItem StatisticKnittingElementItem { get; set; }

	/// <summary>
	/// Gets the statistic stitch length item.
	/// </summary>
	/// <value>The statistic stitch length item.</value>
	public Business.IStatisticStitchLengthWithNeedleActionItem StatisticStitchLengthItem => StatisticBaseItem as Business.IStatisticStitchLengthWithNeedleActionItem;

	/// <summary>
	/// Gets or sets the needle action item view model.
	/// </summary>
	/// <value>The needle action item view model.</value>
	public ViewModelFactory.StaticRepositories.NeedleAction.INeedleActionItemViewModel NeedleActionItemViewModel { get; set; }

	/// <summary>
	/// The count modules
	/// </summary>
	public int CountModules { get; set; }

	/// <summary>
	/// The count exceeding modules
	/// </summary>
	public string CountExceedingModules { get; set; }

	/// <summary>
	/// Gets the needle action icon.
	/// </summary>
	/// <value>The needle action icon.</value>
	public byte[] NeedleActionIcon => ImageLibrary.LoadDrawingBrush(NeedleActionItemViewModel?.IndicatorIconResource, false).CreateBitmap(16, 16, true).ToByteArray();

	/// <summary>
	/// Gets or sets the module view model base.
	/// </summary>
	/// <value>The module view model base.</value>
	public ViewModelFactory.PatternProject.KnittingElementCollection.IModuleLocalViewModel ModuleViewModelBase { get; set; }

	/// <summary>
	/// Gets or sets the regionized module view model.
	/// </summary>
	/// <value>The regionized module view model.</value>
	public ViewModelFactory.PatternProject.RepositoryCollection.Elements.IRegionizedModuleViewModel RegionizedModuleViewModel { get; set; }

	/// <summary>
	/// Gets or sets the knitting element region kind view model.
	/// </summary>
	/// <value>The knitting element region kind view model.</value>
	[CanBeNull]
	public ViewModelFactory.StaticRepositories.KnittingElementRegionKind.IKnittingElementRegionKindItemViewModel KnittingElementRegionKindViewModel { get; set; }

	/// <summary>
	/// Gets or sets the table item single pattern value stitch length gauage np mm.
	/// </summary>
	/// <value>The table item single pattern value stitch length gauage np mm.</value>
	public ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef.ITableItemSinglePatternValueStitchLengthGaugeNpMm TableItemSinglePatternValueStitchLengthGaugeNpMm { get; set; }
}
