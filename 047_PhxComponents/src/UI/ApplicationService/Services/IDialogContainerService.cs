using System.Windows;

namespace Phx.Components.UI.ApplicationService.Services
{
	/// <summary>
	/// Interface for the dialog container
	/// </summary>
	public interface IDialogContainerService
	{

		/// <summary>
		/// Gets the fabric piece properties dialog service.
		/// </summary>
		/// <value>The fabric piece properties dialog service.</value>
		IFabricPiecePropertiesDialogService FabricPiecePropertiesDialogService { get; }

		/// <summary>
		/// Gets the yarn carrier properties dialog service.
		/// </summary>
		/// <value>The yarn carrier properties dialog service.</value>
		IYarnCarrierPropertiesDialogService YarnCarrierPropertiesDialogService { get; }

		/// <summary>
		/// Gets the yarn type properties dialog service.
		/// </summary>
		/// <value>The yarn type properties dialog service.</value>
		IYarnTypePropertiesDialogService YarnTypePropertiesDialogService { get; }

		/// <summary>
		/// Gets the yarn texture properties dialog service.
		/// </summary>
		/// <value>The yarn texture properties dialog service.</value>
		IYarnTexturePropertiesDialogService YarnTexturePropertiesDialogService { get; }


		/// <summary>
		/// Gets the jacquard border block dialog service.
		/// </summary>
		/// <value>The jacquard border block dialog service.</value>
		IJacquardBorderBlockDialogService JacquardBorderBlockDialogService { get; }


		/// <summary>
		/// Gets the jacquard border intarsia dialog service.
		/// </summary>
		/// <value>The jacquard border intarsia dialog service.</value>
		IJacquardBorderIntarsiaDialogService JacquardBorderIntarsiaDialogService { get; }

		/// <summary>
		/// Gets the add missing shape symbols dialog service.
		/// </summary>
		/// <value>The add missing shape symbols dialog service.</value>
		IAddMissingShapeSymbolsDialogService AddMissingShapeSymbolsDialogService { get; }

		/// <summary>
		/// Gets the JACQUARD dialog service.
		/// </summary>
		/// <value>The JACQUARD dialog service.</value>
		IJacquardDialogService JacquardDialogService { get; }

		/// <summary>
		/// Gets the knitting element properties dialog service.
		/// </summary>
		/// <value>The knitting element properties dialog service.</value>
		IKnittingElementPropertiesDialogService KnittingElementPropertiesDialogService { get; }

		/// <summary>
		/// Gets the color arrangement properties dialog service.
		/// </summary>
		/// <value>The color arrangement properties dialog service.</value>
		IColorArrangementPropertiesDialogService ColorArrangementPropertiesDialogService { get; }

		/// <summary>
		/// Gets the module arrangement properties dialog service.
		/// </summary>
		/// <value>The module arrangement properties dialog service.</value>
		IModuleArrangementPropertiesDialogService ModuleArrangementPropertiesDialogService { get; }

		/// <summary>
		/// Gets the mirroring dialog service.
		/// </summary>
		/// <value>The mirroring dialog service.</value>
		IMirroringDialogService MirroringDialogService { get; }

		/// <summary>
		/// Gets the process progress bar dialog service.
		/// </summary>
		/// <value>The process progress bar dialog service.</value>
		IProcessProgressBarDialogService ProcessProgressBarDialogService { get; }

		/// <summary>
		/// Gets the order properties dialog service.
		/// </summary>
		/// <value>The order properties dialog service.</value>
		IOrderPropertiesDialogService OrderPropertiesDialogService { get; }

		/// <summary>
		/// Gets the pattern element properties dialog service.
		/// </summary>
		/// <value>The pattern element properties dialog service.</value>
		IPatternElementPropertiesDialogService PatternElementPropertiesDialogService { get; }

		/// <summary>
		/// Gets the plating border dialog service.
		/// </summary>
		/// <value>The plating border dialog service.</value>
		IPlatingBorderDialogService PlatingBorderDialogService { get; }

		/// <summary>
		/// Gets the quick single pattern action dialog service.
		/// </summary>
		/// <value>The quick single pattern action dialog service.</value>
		IQuickSinglePatternActionDialogService QuickSinglePatternActionDialogService { get; }

		/// <summary>
		/// Gets the selection delete dialog service.
		/// </summary>
		/// <value>The selection delete dialog service.</value>
		ISelectionDeleteDialogService SelectionDeleteDialogService { get; }

		/// <summary>
		/// Gets the selection border dialog service.
		/// </summary>
		/// <value>The selection border dialog service.</value>
		ISelectionBorderDialogService SelectionBorderDialogService { get; }

		/// <summary>
		/// Gets the selection insert dialog service.
		/// </summary>
		/// <value>The selection insert dialog service.</value>
		ISelectionInsertDialogService SelectionInsertDialogService { get; }

		/// <summary>
		/// Gets the shape properties dialog service.
		/// </summary>
		/// <value>The shape properties dialog service.</value>
		IShapeDataPropertiesDialogService ShapeDataPropertiesDialogService { get; }

		/// <summary>
		/// Gets the shape formula editor dialog service.
		/// </summary>
		/// <value>The shape formula editor dialog service.</value>
		IShapeFormulaEditorDialogService ShapeFormulaEditorDialogService { get; }

		/// <summary>
		/// Gets the singlepattern properties dialog service.
		/// </summary>
		/// <value>The singlePattern properties dialog service.</value>
		ISinglePatternPropertiesDialogService SinglePatternPropertiesDialogService { get; }

		/// <summary>
		/// Gets the single shape properties dialog service.
		/// </summary>
		/// <value>The single shape properties dialog service.</value>
		ISingleShapePropertiesDialogService SingleShapePropertiesDialogService { get; }

		/// <summary>
		/// Gets the search and replace dialog service.
		/// </summary>
		/// <value>The search and replace dialog service.</value>
		ISearchAndReplaceDialogService SearchAndReplaceDialogService { get; }

		/// <summary>
		/// Gets the go to line dialog service.
		/// </summary>
		/// <value>The go to line dialog service.</value>
		IGoToLineDialogService GoToLineDialogService { get; }

		/// <summary>
		/// Gets the statistics tool dialog service.
		/// </summary>
		/// <value>The statistics tool dialog service.</value>
		IStatisticsToolDialogService StatisticsToolDialogService { get; }

		/// <summary>
		/// Gets the multiply switchable cycles dialog service.
		/// </summary>
		/// <value>The multiply switchable cycles dialog service.</value>
		IMultiplySwitchableCyclesDialogService MultiplySwitchableCyclesDialogService { get; }

		/// <summary>
		/// Gets the system direction based carriage direction.
		/// </summary>
		/// <value>The system direction based carriage direction dialog service.</value>
		ISystemDirectionBasedCarriageDirectionDialogService SystemDirectionBasedCarriageDirectionDialogService { get; }

		/// <summary>
		/// Gets the argyle dialog service.
		/// </summary>
		/// <value>The argyle dialog service.</value>
		IArgyleDialogService ArgyleDialogService { get; }
	}
}
