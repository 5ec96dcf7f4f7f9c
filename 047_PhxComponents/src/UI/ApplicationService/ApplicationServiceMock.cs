using System;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.ApplicationService.Services.TransactionManager;

namespace Phx.Components.UI.ApplicationService
{
    /// <summary>
    /// The most important general classes of our application, which should be accessible globally.
    /// </summary>
    internal class ApplicationServiceMock : IApplicationService
    {
        /// <summary>
        /// Single pattern servcie.
        /// </summary>
        /// <value>Single pattern servcie.</value>
        public ISinglePatternService SinglePatternService { get { return null; } }

        /// <summary>
        /// Shape service.
        /// </summary>
        /// <value>Shape service.</value>
        public IShapeService ShapeService { get { return null; } }

        /// <summary>
        /// The design service.
        /// </summary>
        /// <value>The design service.</value>
        public IDesignService DesignService { get { return null; } }

        /// <summary>
        /// StateData service.
        /// </summary>
        public IStateDataService StateDataService { get { return null; } }

        /// <summary>
        /// Technic service.
        /// </summary>
        public ITechnicService TechnicService { get { return null; } }
        /// <summary>
        /// Recentfile service.
        /// </summary>
        /// <value>Recentfile service.</value>
        public IRecentFileService RecentFileService { get { return null; } }

        /// <summary>
        /// Tool window manager service.
        /// </summary>
        /// <value>Tool window manager service.</value>
        public IToolWindowManagerService ToolWindowManagerService { get { return null; } }

        /// <summary>
        /// View manager service.
        /// </summary>
        /// <value>View manager service.</value>
        public IViewManagerService ViewManagerService { get { return null; } }

        /// <summary>
        /// Process progress bar service.
        /// </summary>
        /// <value>Process progress bar service.</value>
        public IProcessProgressBarService ProcessProgressBarService { get { return null; } }

        /// <summary>
        /// Rearrange tools.
        /// </summary>
        /// <value>Rearrange tools.</value>
        public IRearrangeTools RearrangeTools { get { return null; } }

        /// <summary>
        /// Order service.
        /// </summary>
        /// <value>The order service.</value>
        public IOrderService OrderService { get { return null; } }

        /// <summary>
        /// Project service.
        /// </summary>
        /// <value>Project service.</value>
        public IProjectService ProjectService { get { return null; } }

        #region IApplicationService Members

        /// <summary>
        /// Current document changed.
        /// </summary>
        public event EventHandler<EventArgs<IDocumentWindowViewModelBase>> CurrentDocumentChanged;

        /// <summary>
        /// Dialog container service.
        /// </summary>
        /// <value>Dialog container service.</value>
        public IDialogContainerService DialogContainerService { get { return null; } }

        /// <summary>
        /// Knitting element service.
        /// </summary>
        /// <value>Knitting element service.</value>
        public IKnittingElementService KnittingElementService { get { return null; } }

        /// <summary>
        /// Module service.
        /// </summary>
        /// <value>Module service.</value>
        public IModuleService ModuleService { get { return null; } }

        /// <summary>
        /// Color arrangement service.
        /// </summary>
        /// <value>Color arrangement service.</value>
        public IColorArrangementService ColorArrangementService { get { return null; } }

        /// <summary>
        /// Module arrangement service.
        /// </summary>
        /// <value>Module arrangement service.</value>
        public IModuleArrangementService ModuleArrangementService { get { return null; } }

        /// <summary>
        /// Pattern element service.
        /// </summary>
        /// <value>Pattern element service.</value>
        public IPatternElementService PatternElementService { get { return null; } }
        /// <summary>
        /// Yarn element service.
        /// </summary>
        /// <value>Yarn element service.</value>
        public IYarnElementService YarnElementService { get { return null; } }

        /// <summary>
        /// Hotkey mouse over service.
        /// </summary>
        /// <value>Hotkey mouse over service.</value>
        public IHotKeyMouseOverService HotKeyMouseOverService { get { return null; } }
        /// <summary>
        /// Evidence message service.
        /// </summary>
        /// <value>Evidence message service.</value>
        public IEvidenceMessageService EvidenceMessageService { get { return null; } }

        /// <summary>
        /// Transaction manager service view model.
        /// </summary>
        /// <value>Transaction manager service view model.</value>
        public ITransactionManagerServiceViewModel TransactionManagerServiceViewModel { get { return null; } }

        /// <summary>
        /// Init application main window, related services.
        /// </summary>
        public void InitApplicationMainWindow()
        {
            // Reading the event field only references CurrentDocumentChanged. It raises nothing
            // and has no effect.
            var dummy = this.CurrentDocumentChanged;
        }

        /// <summary>
        /// Initialization of the ApplicationService on a YarnExplorer
        /// </summary>
        public void InitForYarnExplorer()
        {
        }

        /// <summary>
        /// Sends pattern to Machinne
        /// </summary>
        /// <param name="fileName">File name of Pattern.</param>
        /// <param name="ipAdress">Ip Adress for SEC1 Communication.</param>
        /// <param name="selanNumber">Number of Selan (+1/-1).</param>
        /// <param name="isEALL">Flag for SEC1 Protocol.</param>
        /// <param name="isEAY">Flach for the SEC1 Protokoll.</param>
        public void SendPatternToMachine(string fileName, string ipAdress, int selanNumber, bool isEALL, bool isEAY)
        {
        }

        /// <summary>
        /// Interface for the console.
        /// </summary>
        /// <param name="cmd">Interface for console.</param>
        public void ConsoleExecute(string cmd)
        {
        }
        #endregion

        /// <summary>
        /// OnCurrentDocumentChanged raised CurrentDocumentChanged event.
        /// </summary>
        /// <param name="e">Document base.</param>
        protected virtual void OnCurrentDocumentChanged(EventArgs<IDocumentWindowViewModelBase> e)
        {
            // This is never called within this class. The event has subscribers only if callers
            // add them, and it fires only if a derived class calls this method.
            this.CurrentDocumentChanged?.Invoke(this, e);
        }
    }
}
