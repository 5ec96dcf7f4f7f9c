/*
 * Pattern main window view model that completes what its base constructor starts. The base sets up
 * file options, the shaping mode and the tool windows, and then this constructor attaches a
 * RibbonPatternViewModel bound to this window and initializes its single-pattern management. The
 * ribbon is stored in the inherited property and exposed here under its concrete type. Cleanup
 * releases the ribbon before the inherited cleanup, and the base closing path calls it once a
 * close is confirmed.
 */
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.MainWindow.ViewModel.DiagnosisView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.Pattern;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Output;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Comment;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Configuration;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Debugging;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.SetupData;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeGradingConfiguration;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeGradingConfiguration.CarriageSpeed;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeGradingConfiguration.StitchLength;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeGradingConfiguration.TakeDownConfiguration;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeLine;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeMark;
using Phx.Components.UI.Utility;
using Phx.Components.UI.YCDefinition.ViewModel.YCDefinition;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Enums.Exceptions;
using Phx.Components.UI.MainWindow.Models.DocumentModelWindows;
using Phx.Components.UI.Utility.Enums;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.Pattern.Remote;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Order;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Pattern.Detail.ColorParameter;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeGradingConfiguration.ShapeDensity;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.PatternJacquard;
using Phx.Components.UI.Utility.Resources;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Overview;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeLine.ShapeLinePoints;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Pattern.MultiSystemColor;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Pattern.PlatingColor;
using Phx.Components.UI.YCDefinition.ViewModel.YCDefinition.MainWindow;
using Phx.Components.ViewModelFactory.Option.FileOption;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Dalranix.Cps.Theme.MainUI.Formulators;
using Phx.Components.UI.KwConfigurationView.ViewModel;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow.Pattern
{
    public class MainWindowPatternViewModel : MainWindowPatternViewModelBase
    {
        #region Constructor

        /// <summary>
        /// The base constructor runs to completion before this body, so the tool windows are built
        /// before this class assigns any ribbon; nothing on that path can count on RibbonViewModel.
        /// </summary>
        public MainWindowPatternViewModel(IPatternProjectDataViewModel patternProjectDataViewModel) :
            base(patternProjectDataViewModel, MainWindowType.Pattern)
        {
            this.RibbonViewModel = new RibbonPatternViewModel(this);
            // Runs after the assignment above, so the ribbon is already reachable through this
            // window's RibbonViewModel while it initializes.
            RibbonViewModel.InitSinglePatternManagement();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hides the inherited property. The getter casts whatever the base holds, so it returns
        /// null until the constructor assigns it, and the private setter lets only this class
        /// replace it.
        /// </summary>
        public new RibbonPatternViewModel RibbonViewModel
        {
            get => (RibbonPatternViewModel)base.RibbonViewModel;
            private set => base.RibbonViewModel = value;
        }

        #endregion

        /// <summary>
        /// This is a virtual override, so the Cleanup() call at the end of the inherited
        /// OnClosingCommandExecute lands here. The ribbon is cleaned up first, and then the
        /// inherited cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            RibbonViewModel.Cleanup();
            base.Cleanup();
        }
    }
}
