namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;

/// <summary>
/// The class <see cref="HelperClassTakeDownAuxiliary" />
/// </summary>
/// <seealso cref="Helper.StatisticHelperClassRowBase" />
public class HelperClassTakeDownAuxiliary : Helper.StatisticHelperClassRowBase
{
	/// <summary>
	/// Gets or sets the table item take down auxiliary view model.
	/// </summary>
	/// <value>The table item take down auxiliary view model.</value>
	public ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef.ITableItemTakeDownAuxiliaryViewModel TableItemTakeDownAuxiliaryViewModel { get; set; }

	/// <summary>
	/// Gets or sets the table item single pattern value take down auxiliary.
	/// </summary>
	/// <value>The table item single pattern value take down auxiliary.</value>
	public ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef.ITableItemSinglePatternValueTakeDownAuxiliaryViewModel TableItemSinglePatternValueTakeDownAuxiliary { get; set; }
}
