using System;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService.DrawingTools;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.ApplicationService.Services.TransactionManager;

namespace Phx.Components.UI.ApplicationService
{
    /// <summary>
    /// The most important general classes of our application, which should be accessible globally.
    /// </summary>
    internal class ApplicationService : IApplicationService
    {
        /// <summary>
        /// Create one instance.
        /// </summary>
        public ApplicationService()
        {
            // Every service receives this instance, so a service must not reach for another
            // service's property while it is being built. Anything created further down in this
            // constructor is still null at that point.
            this.TechnicService = new Technic.TechnicService(this);
            this.SinglePatternService = new SinglePattern.SinglePatternService(this);
            this.ShapeService = new Shape.ShapeService(this);
            this.DesignService = new Design.DesignService(this);
            this.StateDataService = new StateData.StateDataService(this);
            this.OrderService = new Order.OrderService(this);

            // The order here is also the order of construction. Moving a line can expose a null
            // sibling to a constructor that reads it.
            this.KnittingElementService = new KnittingElement.KnittingElementService(this);
            this.ModuleService = new Services.ModuleService(this);
            this.ColorArrangementService = new Services.ColorArrangementService(this);
            this.ModuleArrangementService = new Services.ModuleArrangementService(this);
            this.PatternElementService = new Services.PatternElementService(this);
            this.YarnElementService = new YarnElement.YarnElementService(this);
            this.EvidenceMessageService = new EvidenceMessage.EvidenceMessageService(this);
            this.TableSelectionService = new TableSelectionService.TableSelectionService(this);
            this.ProcessProgressBarService = new ProcessProgressBar.ProcessProgressBarService(this);
            this.ProjectService = new Project.ProjectService(this);
            this.RecentFileService = new Project.RecentFileService(this);
        }

        /// <summary>
        /// This is created lazily on first access to RearrangeTools and is never reset after that.
        /// </summary>
        private RearrangeTools rearrangeTools;
        /// <summary>
        /// Subscribers are held through UiWeakEvent. Subscribing does not keep a listener alive, so
        /// a handler object must be rooted elsewhere or it may stop receiving the event.
        /// </summary>
        private readonly UiWeakEvent currentViewChanged = new UiWeakEvent("ApplicationService.CurrentViewChanged");
        /// <summary>
        /// This is created lazily on first access and then reused for the lifetime of this
        /// instance.
        /// </summary>
        private ITransactionManagerServiceViewModel transactionManagerServiceViewModel;

        #region IApplicationService Members

        /// <summary>
        /// Dialog container service.
        /// </summary>
        /// <value>Dialog container service.</value>
        public IDialogContainerService DialogContainerService { get; private set; }

        /// <summary>
        /// Knitting element service.
        /// </summary>
        /// <value>Knitting element service.</value>
        public IKnittingElementService KnittingElementService
        {
            get;
        }

        /// <summary>
        /// Module service.
        /// </summary>
        /// <value>Module service.</value>
        public IModuleService ModuleService
        {
            get;
        }

        /// <summary>
        /// Color arrangement service.
        /// </summary>
        /// <value>Color arrangement service.</value>
        public IColorArrangementService ColorArrangementService
        {
            get;
        }

        /// <summary>
        /// Module arrangement service.
        /// </summary>
        /// <value>Module arrangement service.</value>
        public IModuleArrangementService ModuleArrangementService
        {
            get;
        }

        /// <summary>
        /// Pattern element service.
        /// </summary>
        /// <value>Pattern element service.</value>
        public IPatternElementService PatternElementService
        {
            get;
        }

        /// <summary>
        /// Yarn element service.
        /// </summary>
        /// <value>Yarn element service.</value>
        public IYarnElementService YarnElementService
        {
            get;
        }

        /// <summary>
        /// Hotkey mouse over service.
        /// </summary>
        /// <value>Hotkey mouse over service.</value>
        public IHotKeyMouseOverService HotKeyMouseOverService
        {
            get
            {
                // This is resolved on every call from the current main window's DataContext. It is
                // null before the main window exists, or when the DataContext does not implement
                // IHotKeyMouseOverService.
                var ui = Application.Current.MainWindow as FrameworkElement;
                return ui?.DataContext as IHotKeyMouseOverService;
            }
        }
        /// <summary>
        /// Evidence message service.
        /// </summary>
        /// <value>Evidence message service.</value>
        public IEvidenceMessageService EvidenceMessageService
        {
            get;
        }

        /// <summary>
        /// Table selection service.
        /// </summary>
        /// <value>Table selection service.</value>
        public ITableSelectionService TableSelectionService
        {
            get;
        }

        /// <summary>
        /// Transaction manager service view model.
        /// </summary>
        /// <value>Transaction manager service view model.</value>
        public ITransactionManagerServiceViewModel TransactionManagerServiceViewModel
        {
            get
            {
                // This is not thread-safe: two first calls racing on different threads could each
                // create an instance. The property is expected to be used from the UI thread.
                return this.transactionManagerServiceViewModel ?? (this.transactionManagerServiceViewModel = new Services.TransactionManager.TransactionManagerServiceViewModel());
            }
        }

        /// <summary>
        /// Order service.
        /// </summary>
        /// <value>The order service.</value>
        public IOrderService OrderService
        {
            get;
        }

        /// <summary>
        /// Current document changed.
        /// </summary>
        public event EventHandler<EventArgs<IDocumentWindowViewModelBase>> CurrentDocumentChanged
        {
            // The add and remove accessors forward to the weak event. Handlers registered here are
            // raised by OnCurrentDocumentChanged, not by the view manager directly.
            add => this.currentViewChanged.Add(value);
            remove => this.currentViewChanged.Remove(value);
        }

        /// <summary>
        /// Process progress bar service.
        /// </summary>
        /// <value>Process progress bar service.</value>
        public IProcessProgressBarService ProcessProgressBarService
        {
            get;
        }

        /// <summary>
        /// Project service.
        /// </summary>
        /// <value>Project service.</value>
        public IProjectService ProjectService
        {
            get;
        }

        /// <summary>
        /// Recentfile service.
        /// </summary>
        /// <value>Recentfile service.</value>
        public IRecentFileService RecentFileService
        {
            get;
        }

        /// <summary>
        /// Rearange tools.
        /// </summary>
        /// <value>Rearange tools.</value>
        public IRearrangeTools RearrangeTools
        {
            // The instance is created on first access and the same one is returned afterwards.
            get { return this.rearrangeTools ?? (this.rearrangeTools = new RearrangeTools()); }
        }

        /// <summary>
        /// Shape service.
        /// </summary>
        /// <value>Shape service.</value>
        public IShapeService ShapeService
        {
            get;
        }

        /// <summary>
        /// The design service.
        /// </summary>
        /// <value>The design service.</value>
        public IDesignService DesignService
        {
            get;
        }

        /// <summary>
        /// Single pattern servcie.
        /// </summary>
        /// <value>Single pattern servcie.</value>
        public ISinglePatternService SinglePatternService
        {
            get;
        }

        /// <summary>
        /// StateData service.
        /// </summary>
        public IStateDataService StateDataService
        {
            get;
        }

        /// <summary>
        /// Technic service.
        /// </summary>
        /// <value>Technic service.</value>
        public ITechnicService TechnicService
        {
            get;
        }

        /// <summary>
        /// Tool window manager service.
        /// </summary>
        /// <value>Tool window manager service.</value>
        public IToolWindowManagerService ToolWindowManagerService
        {
            // This is null until InitApplicationMainWindow has run. It also stays null if the main
            // window service has no matching "ToolWindowManager" value.
            get;
            private set;
        }

        /// <summary>
        /// View manager service.
        /// </summary>
        /// <value>View manager service.</value>
        public IViewManagerService ViewManagerService
        {
            // This is null until InitApplicationMainWindow has run, or when the "ViewManager"
            // value is not an IViewManagerService.
            get;
            private set;
        }

        /// <summary>
        /// Init application main window, related services.
        /// </summary>
        public void InitApplicationMainWindow()
        {
            // This must run after the main window service can be resolved. The three services
            // below are read from it by property name, so renaming those properties on the window
            // service silently leaves the services null.
            var ui = DependencyInjectionFactory.GetInstance<UI.MainWindow.IMainWindowService>();

            this.ViewManagerService = ui.GetPropertyValue("ViewManager") as IViewManagerService;

            // Document changes are only forwarded when the view manager also implements the
            // internal interface. Otherwise CurrentDocumentChanged never fires.
            if (this.ViewManagerService is IViewManagerServiceInternal iViewManagerServiceInternal)
            {
                // Calling this method twice subscribes twice, so each document change would be
                // forwarded twice.
                iViewManagerServiceInternal.CurrentDocumentChanged += this.OnCurrentDocumentChanged;
            }

            this.DialogContainerService = ui.GetPropertyValue("DialogContainerService") as IDialogContainerService;

            this.ToolWindowManagerService = ui.GetPropertyValue("ToolWindowManager") as IToolWindowManagerService;
        }

        #endregion

        /// <summary>
        /// OnCurrentDocumentChanged raised CurrentDocumentChanged event.
        /// </summary>
        /// <param name="sender">Event send from function.</param>
        /// <param name="e">Document base.</param>
        private void OnCurrentDocumentChanged(object sender, EventArgs<IDocumentWindowViewModelBase> e)
        {
            // The original sender is passed through, not this service.
            this.currentViewChanged.FireEvent(sender, e);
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
            // All arguments are passed unchanged. Any validation of the file name or address
            // happens in ProcessStarter.
            ProcessStarter.StartSendToMachine(fileName, ipAdress, selanNumber, isEALL, isEAY);
        }
    }
}
