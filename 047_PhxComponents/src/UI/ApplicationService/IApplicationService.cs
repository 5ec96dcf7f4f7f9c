using Phx.Components.UI.ApplicationService.Services;
using System;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.UI.ApplicationService.Services.TransactionManager;

namespace Phx.Components.UI.ApplicationService
{
	/// <summary>
	/// Interface for application service
	/// </summary>
	[Singleton]
	[Guid("cedf6583-f674-45a3-bcf2-4c4d80b2cc27")]
	public interface IApplicationService
	{
		/* Services */

		/// <summary>
		/// Gets the SinglePattern service.
		/// </summary>
		/// <value>The SinglePattern service.</value>
		ISinglePatternService SinglePatternService { get; }

		/// <summary>
		/// Gets the Shape service.
		/// </summary>
		/// <value>The Shape service.</value>
		IShapeService ShapeService { get; }

		/// <summary>
		/// Gets the Design service.
		/// </summary>
		/// <value>The Design service.</value>
		IDesignService DesignService { get; }

		/// <summary>
		/// Gets the StateData service.
		/// </summary>
		/// <value>The StateData service.</value>
		IStateDataService StateDataService { get; }

		/// <summary>
		/// Gets the Technic service.
		/// </summary>
		/// <value>The Technic service.</value>
		ITechnicService TechnicService { get; }

		/// <summary>
		/// Gets the ProjectService service.
		/// </summary>
		/// <value>The Project service.</value>
		IProjectService ProjectService { get; }

		/// <summary>
		/// Gets the RecentFile service.
		/// </summary>
		/// <value>The RecentFile service.</value>
		IRecentFileService RecentFileService { get; }

		/// <summary>
		/// Gets the ToolWindow manager service.
		/// </summary>
		/// <value>The ToolWindow manager service.</value>
		IToolWindowManagerService ToolWindowManagerService { get; }

		/// <summary>
		/// Gets the View manager service.
		/// </summary>
		/// <value>The View manager service.</value>
		IViewManagerService ViewManagerService { get; }

		/// <summary>
		/// Gets the ProcessProgressBar service.
		/// </summary>
		/// <value>The ProcessProgressBar service.</value>
		IProcessProgressBarService ProcessProgressBarService { get; }

		/// <summary>
		/// Gets the Rearrange Tools service.
		/// </summary>
		/// <value>The Rearrange Tools service.</value>
		IRearrangeTools RearrangeTools { get; }

		/// <summary>
		/// Gets the Order service.
		/// </summary>
		/// <value>The Order service.</value>
		IOrderService OrderService { get; }

		/// <summary>
		/// Gets the DialogContainer service.
		/// </summary>
		/// <value>The DialogContainer service.</value>
		IDialogContainerService DialogContainerService { get; }

		/// <summary>
		/// Gets the KnittingElement service.
		/// </summary>
		/// <value>The KnittingElement service.</value>
		IKnittingElementService KnittingElementService { get; }

		/// <summary>
		/// Gets the Module service.
		/// </summary>
		/// <value>The Module service.</value>
		IModuleService ModuleService { get; }

		/// <summary>
		/// Gets the ColorArrangement service.
		/// </summary>
		/// <value>The ColorArrangement service.</value>
		IColorArrangementService ColorArrangementService { get; }

		/// <summary>
		/// Gets the ModuleArrangement service.
		/// </summary>
		/// <value>The ModuleArrangement service.</value>
		IModuleArrangementService ModuleArrangementService { get; }

		/// <summary>
		/// Gets the PatternElement service.
		/// </summary>
		/// <value>The PatternElement service.</value>
		IPatternElementService PatternElementService { get; }

		/// <summary>
		/// Gets the YarnElement service.
		/// </summary>
		/// <value>The YarnElement service.</value>
		IYarnElementService YarnElementService { get; }

		/// <summary>
		/// Gets the HotKeyMouseOver service.
		/// </summary>
		/// <value>The HotKeyMouseOver service.</value>
		[CanBeNull]
		IHotKeyMouseOverService HotKeyMouseOverService { get; }

		/// <summary>
		/// Gets the EvidenceMessageService service.
		/// </summary>
		/// <value>The EvidenceMessageService service.</value>
		IEvidenceMessageService EvidenceMessageService { get; }

		/// <summary>
		/// Gets the TransactionManagerService service.
		/// </summary>
		/// <value>The TransactionManagerService service.</value>
		ITransactionManagerServiceViewModel TransactionManagerServiceViewModel { get; }

		/* methods */

		/// <summary>
		/// Inits the application main window.
		/// </summary>
		void InitApplicationMainWindow();

		/// <summary>
		/// Sends the pattern file to the machine.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="ipAdress">The ip adress.</param>
		/// <param name="selanNumber">The selan number.</param>
		/// <param name="isEALL">If set to <c>true</c>, use EALL, otherwise EBAC.</param>
		/// <param name="isEAY">If set to <c>true</c>, use EAY, otherwise not.</param>
		void SendPatternToMachine(string fileName, string ipAdress, int selanNumber, bool isEALL, bool isEAY);

		/// <summary>
		/// Event: current document changed.
		/// </summary>
		event EventHandler<EventArgs<IDocumentWindowViewModelBase>> CurrentDocumentChanged;
	}
}
