/*
 * Wraps a grading view in a document window that cannot be floated. The constructor first gets the
 * grading shape view options from the main window's file options for the given open parameter. It
 * then builds the inner grading view model over the parameter's shape collection with those
 * options and takes its starting floating size from them. Key events, hotkeys, cleanup and layout
 * saving are passed straight to the inner view model. When the window is activated, its shape
 * collection becomes the transaction manager's active data contract.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.GksViews.Views;
using Phx.Components.UI.IconAndImages.Resources;
using Phx.Components.UI.IconAndImages.Resources.ApplicationIcons;
using Phx.Components.UI.MainWindow.Resources;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption.Shape;
using System.Windows.Input;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow
{
    public class DocumentWindowGradingViewViewModel : DocumentWindowViewModelBase, IDocumentWindowGradingViewViewModel
    {
        public DocumentWindowGradingViewViewModel(MainWindowViewModelBase mainWindowViewModel, OpenGradingViewParameter openGradingViewParameter)
            : base(mainWindowViewModel, DocumentWindowType.GradingView)
        {
            Icon16 = nameof(ApplicationIcons16.FormularShapeView16);
            CanFloat = false;
            TitleTranslationKey = nameof(PhxTexts.ShapeMeasureView);
            OpenViewParameter = openGradingViewParameter;
            // Fetched before the grading view model is built, because this options instance is
            // passed into that view model's constructor.
            GradingShapeViewOptionViewModel = MainWindowViewModel.FileOptionViewModel.GetGradingShapeViewOptionViewModel(openGradingViewParameter);
            GradingViewViewModel = new GradingViewViewModel(openGradingViewParameter.ShapeCollection, GradingShapeViewOptionViewModel);
            // The starting size comes from the options; SaveLayout later writes the window's
            // actual size into the grading view's option view model.
            InitialFloatingSize = GradingShapeViewOptionViewModel.InitialFloatingSize;
        }

        public IGradingShapeViewOptionViewModel GradingShapeViewOptionViewModel { get; }

        public IShapeCollection ShapeCollection
        {
            get { return GradingViewViewModel.ShapeCollection; }
        }

        /// <summary>
        /// Hides the base property with the typed parameter. The getter casts the stored base
        /// value, so it throws if that value is some other parameter type.
        /// </summary>
        public new OpenGradingViewParameter OpenViewParameter
        {
            get => (OpenGradingViewParameter)base.OpenViewParameter;
            protected set => base.OpenViewParameter = value;
        }

        /// <summary>
        /// Both content hooks are empty: the inner view model is created once in the constructor
        /// and lasts as long as this window.
        /// </summary>
        internal override void SetActiveAndCreateContent() { }

        internal override void SetInactiveAndCleanContent() { }

        public GradingViewViewModel GradingViewViewModel { get; }

        public override void Cleanup()
        {
            GradingViewViewModel.Cleanup();
        }

        public override void OnActivated()
        {
            base.OnActivated();

            // If the grading view has no shape collection view model, the transaction manager
            // keeps whatever active data contract it already had.
            if (GradingViewViewModel?.ShapeCollectionViewModel != null)
            {
                DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = GradingViewViewModel?.ShapeCollectionViewModel.ShapeCollection;
            }
        }

        public override void HandlePreviewKeyUp(KeyEventArgs e)
        {
            GradingViewViewModel.HandlePreviewKeyUp(e);
        }

        public override void HandlePreviewKeyDown(KeyEventArgs e)
        {
            GradingViewViewModel.HandlePreviewKeyDown(e);
        }

        public override bool HandleHotKey(KeyEventArgs e)
        {
            return GradingViewViewModel.HandleHotKey(e);
        }

        public override void SaveLayout()
        {
            // Stores the current width and height as the floating size in the grading view's
            // options before the grading view saves its own layout.
            GradingViewViewModel.GradingShapeViewOptionViewModel.InitialFloatingSize = new System.Windows.Size(ActualWidth, ActualHeight);
            GradingViewViewModel.SaveLayout();
        }
    }
}
