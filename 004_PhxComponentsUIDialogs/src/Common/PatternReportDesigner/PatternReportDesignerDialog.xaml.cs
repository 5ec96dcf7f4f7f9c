using ActiproSoftware.Windows.Controls.Ribbon.Data;
using ActiproSoftware.Windows.Controls.Ribbon.Headless.Services;
using ActiproSoftware.Windows.Extensions;
using DevExpress.Xpf.Reports.UserDesigner;
using GongSolutions.Wpf.DragDrop.Utilities;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Registration.ToolRegistration.ToolServices;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Helpers.Picture;
using Phx.Components.UI.BasicControls.Helpers.Picture.Thumbnail;
using Phx.Components.UI.Dialogs.Common.PatternReport;
using Phx.Components.UI.Dialogs.Pattern.SinglePatternProperty;
using Phx.Components.UI.VmControls.Common.MachineConfiguration;
using Phx.Components.UI.VmControls.Common.MachineConfiguration.Expanders;
using Phx.Components.UI.VmControls.Common.MachineConfiguration.Expanders.PatternExpander.SinglePattern;
using Phx.Components.UI.VmControls.Common.MachineConfiguration.Tool.MachineTool.PatternRegion.BackCam;
using Phx.Components.UI.VmControls.Common.PatternReport;
using Phx.Components.UI.VmControls.Common.PatternReportEditor;
using Phx.Components.UI.VmControls.Common.PatternReportEditor.DataContext;
using Phx.Components.UI.VmControls.Common.PatternReportEditor.DataContext.Helper;
using Phx.Components.UI.VmControls.Common.PatternReportEditor.DataContext.Helper.Edge;
using Phx.Components.UI.VmControls.Common.PatternReportEditor.DataContext.Helper.PresserFoot;
using Phx.Components.UI.VmControls.Common.PatternReportEditor.DataContext.Helper.Setting;
using Phx.Components.UI.VmControls.Common.PatternReportEditor.DataContext.Helper.Yarn;
using Phx.Components.UI.VmControls.Common.PatternReportEditor.DataContext.Helper.Yarn.YarnColor;
using Phx.Components.UI.VmControls.Common.PatternReportEditor.PatternProjectData;
using Phx.Components.UI.VmControls.Common.PatternReportEditor.PatternProjectData.SinglePatternReport.StatisticsTool;
using Phx.Components.UI.VmControls.Common.PatternReportEditor.PatternProjectData.SinglePatternReport.StatisticsTool.StatMaterialItem;
using Phx.Components.UI.VmControls.Common.PatternReportEditor.PatternProjectData.SinglePatternReport.StatisticsTool.StatMaterialItem.StatMaterialItemSSys;
using Phx.Components.UI.VmControls.Common.PatternReportEditor.PatternProjectData.SinglePatternReport.StatisticsTool.StatMaterialItem.StatMaterialItemVegafiveRow;
using Phx.Components.UI.VmControls.Common.PatternReportEditor.PatternProjectData.SinglePatternReport.StatisticsTool.StatMaterialYarnFeedingUnit;
using Phx.Components.UI.VmControls.Common.PatternReportEditor.PatternProjectData.SinglePatternReport.StatisticsTool.StatMaterialYarnFeedingUnitSSys;
using Phx.Components.UI.VmControls.Common.PatternReportEditor.PatternProjectData.SinglePatternReport.StatisticsTool.StatMaterialYarnFeedingUnitVegafiveRow;
using Phx.Components.UI.VmControls.Common.PatternReportGalerie;
using Phx.Components.UI.VmControls.Common.PatternReportGalerieFilter;
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;
using Phx.Components.UI.VmControls.Common.StatisticsTool.Map;
using Phx.Components.UI.VmControls.Common.StatisticsTool.MaterialMapItem;
using Phx.Components.UI.VmControls.Common.StatisticsTool.YarnFeeding;
using Phx.Components.UI.VmControls.Common.StatisticsTool.YarnFeeding.CircularElement;
using Phx.Components.UI.VmControls.Common.StatisticsTool.YarnFeeding.FlatElement;
using Phx.Components.UI.VmControls.Common.StatisticsTool.YarnFeeding.PointElement;
using Phx.Components.UI.VmControls.Common.YarnBallOrganizer;
using Phx.Components.UI.VmControls.Common.YarnBallOrganizer.Helper;
using Phx.Components.UI.VmControls.DataContext.DeviceConfiguration.ChinaPanel;
using Phx.Components.UI.VmControls.DataContext.DeviceConfiguration.CouplingCam;
using Phx.Components.UI.VmControls.DataContext.MachineConfiguration.Tool.MachineTool.PatternRegion;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.PatternStitchMode.StitchMode;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.PatternStitchMode.StitchMode.PatternHardware.ContainerViewModels.FeederKnifeSetting;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.PatternStitchMode.StitchMode.PatternHardware.CouplingDepth;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.PatternStitchMode.StitchMode.PatternHardware.CouplingPosition;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.PatternStitchMode.StitchMode.PatternHardware.CouplingWidthSelection;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.AdditionalInformation.Expert;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.AdditionalInformation.Expert.EyeletMachine;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.AdditionalInformation.Expert.EyeletMachineSettings;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.AdditionalInformation.Expert.FourColor;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.AdditionalInformation.Expert.Intarsia.MachineItem;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.Components;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.Components.AdditionalInformation;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.Components.AdditionalInformation.Containers;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.Components.AdditionalInformation.Containers.Expert;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.Components.AdditionalInformation.Containers.Expert.EyeletMachine;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.Components.AdditionalInformation.Containers.Expert.EyeletMachineSettings;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.Components.AdditionalInformation.Containers.Expert.FourColor;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.Components.AdditionalInformation.Containers.Expert.Intarsia.MachineItem;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.Components.HardwareData;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.Components.ReportOptions;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.Components.SinglePattern;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.Components.Ssr;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.Components.StatisticsTool;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.Components.yarn;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportConfiguration.ReportLanguageSelection;
using Phx.Components.UI.VmControls.DataContext.PatternOrder.ReportLayoutDesigner;
using Phx.Components.UI.VmControls.DataContext.UpdateProject;
using Phx.Components.UI.VmControls.MachineStateLog;
using Phx.Components.UI.VmControls.MachineStateLog.Data;
using Phx.Components.UI.VmControls.MachineStateLog.MachineConfiguration;
using Phx.Components.UI.VmControls.MachineStateLog.MachineConfiguration.Data;
using Phx.Components.UI.VmControls.PresserFootRecognition;
using Phx.Components.VectorDrawing.Core.Data.Item;
using Phx.Components.ViewModelFactory.External.MachineStateLog;
using Phx.Components.ViewModelFactory.External.MachineStateLog.MachineConfiguration;
using Phx.Components.ViewModelFactory.External.PatternFileBrowser;
using Phx.Components.ViewModelFactory.External.PatternFileBrowser.FolderBookmarks;
using Phx.Components.ViewModelFactory.External.PatternFileBrowser.NetworkShares;
using Phx.Components.ViewModelFactory.MachineConfiguration;
using Phx.Components.ViewModelFactory.MachineConfiguration.Expander.PatternExpander.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.ReportConfiguration.AdditionalInformation;
using Phx.Components.ViewModelFactory.ReportConfiguration.AdditionalInformation.Expert;
using Phx.Components.ViewModelFactory.ReportConfiguration.AdditionalInformation.Expert.Intarsia.MachineItem;
using Phx.Components.ViewModelFactory.ReportConfiguration.ReportOptions;
using Phx.Components.ViewModelFactory.ReportConfiguration.SinglePattern;
using Phx.Components.ViewModelFactory.UpdateProject;
using Phx.DataAccess.CPS.Enums;
using Phx.Translation;
using System;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using AciCultureInfo = ActiproSoftware.Windows.Globalization.CultureInfo;

namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner
{
    public partial class PatternReportDesignerDialog : DialogBase, IPatternReportDesignerDialog
    {
        private PatternReportDesignerDialogViewModel viewModel;

        /// <summary>
        /// The saved size and position are restored first, then fitted to the screen and moved into
        /// view, so a stored placement from another monitor setup still shows on screen.
        /// </summary>
        public PatternReportDesignerDialog()
        {
            InitializeComponent();

            LoadDialogSize();
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
        }

        /// <summary>
        /// The window placement is saved on close so the next designer opens the same way.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            SaveDialogSize();
            base.OnClosed(e);
        }

        /// <summary>
        /// Placement is kept in inter-process data, so it is shared with other processes of the
        /// application.
        /// </summary>
        private void LoadDialogSize()
        {
            IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetReportDesignerDialogPosition());
        }

        private void SaveDialogSize()
        {
            IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.SetReportDesignerDialogPosition(this.GetPositionSizeAndWindowsState());
        }

        /// <summary>
        /// Must be called after construction and before showing. Until then there is no view model
        /// and DataContext is unset.
        /// </summary>
        public void Init(IPatternProjectDataViewModel patternProjectDataViewModel, SelectedPatternReportItems selectedPatternReportItems)
        {
            viewModel = new PatternReportDesignerDialogViewModel(patternProjectDataViewModel, selectedPatternReportItems);
            DataContext = viewModel;

            InitViewModel();
        }

        /// <summary>
        /// The designer resets the data source when a document opens. Documents without a source
        /// are skipped; the rest are rebound to the pattern data object source.
        /// </summary>
        private void ReportDesigner_OnDocumentOpened(object sender, ReportDesignerDocumentEventArgs e)
        {
            if (e.Document.Source is null)
            {
                return;
            }
            viewModel.UpdateSource(e.Document);
        }
    }
}
