/*
 * Hosts a syntax editor for one single pattern as a floatable document window. The constructor
 * looks up the pattern's view model through the main window's pattern collection and builds the
 * editor on it. It then builds a file-like title from the machine type name, the collection name,
 * the order name when orders are in use, the pattern name and a .sin extension. The floating size
 * is kept in InterProcessData as a "height;width" string: SaveLayout writes it and the constructor
 * reads it back.
 */
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.UI.IconAndImages.Resources.ApplicationIcons;
using Phx.Components.UI.VmControls.Common.SyntaxEditor;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using System.IO;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow
{
    public class DocumentWindowSyntaxEditorViewModel : DocumentWindowViewModelBase, IDocumentWindowSyntaxEditorViewModel
    {
        public DocumentWindowSyntaxEditorViewModel(Phx.Components.UI.MainWindow.ViewModel.MainWindow.MainWindowViewModelBase mainWindowViewModel, OpenSyntaxEditorViewParameter openSyntaxEditorViewParameter)
            : base(mainWindowViewModel, DocumentWindowType.SyntaxEditor)
        {
            Icon16 = nameof(ApplicationIcons16.SintralEditor16);
            CanFloat = true;
            // Must be resolved before the editor is built and before the title is composed, since
            // both read this view model.
            SinglePatternDataViewModel = MainWindowViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.GetSinglePatternViewModel(openSyntaxEditorViewParameter.SinglePatternData);
            OpenViewParameter = openSyntaxEditorViewParameter;
            SyntaxEditorViewModel = new SyntaxEditorViewModel(SinglePatternDataViewModel);

            // Worked example: with type name T, collection file Coll.xyz, order O and pattern P,
            // the title is T.Coll.O.P.sin before cleanup. Without orders it is T.Coll.P.sin.
            var newTitle = MainWindowViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.Sintral.TypeNameSintral;
            newTitle += "." + Path.GetFileNameWithoutExtension(MainWindowViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollectionMetaDataViewModel.Name);
            if (MainWindowViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollection.IsWorkingWithOrders)
            {
                newTitle += "." + SinglePatternDataViewModel.OrderDataViewModel.Name;
            }
            newTitle += "." + SinglePatternDataViewModel.Name;
            newTitle += ".sin";
            // The whole assembled name, dots and extension included, goes through
            // MakeMachineCompatibleFilename.
            newTitle = newTitle.MakeMachineCompatibleFilename(/* allowToSaveDoubleChars: false - other version: no such option here */);
            Title = newTitle;

            var floatingSizeString = InterProcessData.GetSyntaxEditorFloatingSize();
            // An empty string means no size has been stored yet, so InitialFloatingSize is left
            // unchanged.
            if (floatingSizeString != string.Empty)
            {
                string[] splittedString = floatingSizeString.Split(';');
                // The stored order is height first, so the parts are swapped into Size(width,
                // height): "300;500" gives width 500 and height 300. double.Parse uses the current
                // culture, as does ToString in SaveLayout.
                InitialFloatingSize = new System.Windows.Size(double.Parse(splittedString[1]), double.Parse(splittedString[0]));
            }

        }

        public new OpenSyntaxEditorViewParameter OpenViewParameter
        {
            get => (OpenSyntaxEditorViewParameter)base.OpenViewParameter;
            protected set => base.OpenViewParameter = value;
        }

        public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

        public SyntaxEditorViewModel SyntaxEditorViewModel { get; }

        public ISinglePatternData SinglePatternData
        {
            get { return this.SinglePatternDataViewModel.SinglePattern; }
        }

        /// <summary>
        /// Only the editor is cleaned up; the single pattern view model, obtained from the pattern
        /// collection, is left alone.
        /// </summary>
        public override void Cleanup()
        {
            SyntaxEditorViewModel.Cleanup();
        }

        internal override void SetActiveAndCreateContent() { }

        internal override void SetInactiveAndCleanContent() { }

        public override void SaveLayout()
        {
            // Height comes before width, which is the order the constructor expects when it splits
            // this string on ';'.
            InterProcessData.SetSyntaxEditorFloatingSize(ActualHeight.ToString() + ";" + ActualWidth.ToString());
        }
    }
}
