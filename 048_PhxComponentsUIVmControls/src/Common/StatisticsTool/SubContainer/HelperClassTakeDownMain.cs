namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;

/// <summary>
/// The class <see cref="HelperClassTakeDownMain" />
/// </summary>
/// <seealso cref="Helper.StatisticHelperClassRowBase" />
public class HelperClassTakeDownMain : Helper.StatisticHelperClassRowBase
{
	/// <summary>
	/// Initializes a new instance of the <see cref="HelperClassTakeDownMain"/> class.
	/// </summary>
	public HelperClassTakeDownMain()
	{
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="HelperClassTakeDownMain"/> class.
	/// </summary>
	/// <param name="tableItemTakeDownMainViewModel">The table item take down main view model.</param>
	public HelperClassTakeDownMain(ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef.ITableItemTakeDownMainViewModel tableItemTakeDownMainViewModel)
	{
		// A null value here marks the row as the W0 entry for the sort and the view. Rows built
		// with the parameterless constructor keep it null unless it is assigned later.
		ItemTakeDownMainViewModel = tableItemTakeDownMainViewModel;
	}

	/// <summary>
	/// Gets or sets the item take down main view model.
	/// </summary>
	/// <value>The item take down main view model.</value>
	public ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef.ITableItemTakeDownMainViewModel ItemTakeDownMainViewModel { get; set; }

	/// <summary>
	/// Gets or sets the name.
	/// </summary>
	/// <value>The name.</value>
	public string Name { get; set; }

	/// <summary>
	/// Gets or sets the table item single pattern value take down main.
	/// </summary>
	/// <value>The table item single pattern value take down main.</value>
	public ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef.ITableItemSinglePatternValueTakeDownMainViewModel TableItemSinglePatternValueTakeDownMain { get; set; }
}
