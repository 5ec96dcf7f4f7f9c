/*
 * Adds a ribbon command to the knitting line-shape window that hands the current shape collection
 * to a separate Phx process, and routes Save and Save As to the base class overloads with true.
 * The command makes the pattern project independent, loads the newest storage schema and saves the
 * shape to a temporary .slsfkw file. It then starts the app on that file with an option to open
 * the first pattern element, and finally restores the modified flag it captured at the start.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;

using System.Windows;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Business;
using Phx.Components.Business.Importers;
using static Phx.Components.Business.Independency;
using Phx.Components.Business.PatternActions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Common;
using Phx.Components.UI.BasicControls.Common.DataTransfer;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.LineShape;
using Phx.Components.UI.Model.PatternDataHelper;
using Phx.Components.UI.VmControls.Shape.Manager;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Translation;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.LineShape
{
    /// <summary>
    /// Defines methods and properties to support ribbon creation for <see cref="MainWindowLineShapeViewModel"/>.
    /// </summary>
    public class RibbonKwLineShapeViewModel : RibbonLineShapeViewModelBase
    {
        /// <summary>
        /// Gets the command <see cref="ActionCommand"/> used on several purposes.
        /// </summary>
        [Export("LineShapeKwToPatternCommand")]
        public ActionRibbonCommand LineShapeKwToPatternCommand { get; }

        /// <summary>
        /// Only the command is created here; its label, tooltips and icons are given as translation
        /// and image keys rather than literal text.
        /// </summary>
        public RibbonKwLineShapeViewModel(MainWindowKwLineShapeViewModel parentViewModel, IShapeCollectionViewModel shapeCollectionViewModel) : base(parentViewModel, shapeCollectionViewModel)
        {
            LineShapeKwToPatternCommand = new ActionRibbonCommand(OnLineShapeKwToPatternCommandExecute)
            {
                LabelTranslationKey             = "ShapeKwToPatternCommand",
                ScreenTipDescriptionTranslationKey = "ShapeKwToPatternCommandTooltip",
                ScreenTipHeaderTranslationKey      = "ShapeKwToPatternCommandTooltipHeader",
                ImageSourceSmallKey                = "GradingShapeToPattern16",
                ImageSourceLargeKey                = "GradingShapeToPattern32"
            };


        }

        private void OnLineShapeKwToPatternCommandExecute()
        {
            IShapeCollection shape    = ShapeCollectionViewModel.ShapeCollection;

            // Path.GetTempPath ends with a separator, so a temp folder C:\Temp\ and a shape named
            // Sleeve give C:\Temp\Sleeve.slsfkw.
            String file = Path.GetTempPath() + shape.MetaData.Name + ".slsfkw";

            // Captured before any saving so it can be put back at the end, and the hand-off does
            // not leave the project looking saved when the user never saved it.
            bool modified = shape.PatternProject.IsModified;
            var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            // Loaded before SaveFile so the temporary file is written with the newest schema.
            storageSchema.LoadLatestSchema();

            var maketindependent = DependencyInjectionFactory.GetInstance<IIndependency>();

            // Runs before the save, so the file on disk holds the project as MakeIndependent
            // leaves it.
            maketindependent.MakeIndependent(shape.PatternProject);

            // On failure the user sees an error box, the method returns, and no second process is
            // started.
            if (!shape.SaveFile(file, storageSchema))
            {
                var msg   = Translation["MainWindow_SaveFailed_MsgBox"].ToString();
                var title = Translation["Error"].ToString();
                PhxMessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }


            // The path is wrapped in quotes so a temp folder or shape name containing spaces stays
            // one argument; the start option follows as a dash and the enum member's name.
            ProcessStarter.StartPhxApp("\"" + file + "\" -"+StartOptions.KnittingDesignerOpenFirstPatternElement.ToString());

            // This only sets the flag and never clears it, so a project that was unmodified keeps
            // whatever state the save left.
            if (modified) shape.PatternProject.SetModified();

        }

        /// <summary>
        /// Executes action to save data as a file.
        /// </summary>
        protected override void OnSaveAsCommandExecute()
        {
            // Forwards to the base class overload with true.
            OnSaveAsCommandExecute(true);
        }

        /// <summary>
        /// Executes action to save data to a file.
        /// </summary>
        protected override void OnSaveCommandExecute()
        {
            OnSaveCommandExecute(true);
        }
    }
}
