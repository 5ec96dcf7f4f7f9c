/*
 * Prepares the dialog model: shape data, title and a default shape name, then restores the options
 * saved by the last dialog and corrects the input type so it agrees with existing shapes. A null
 * argument starts a new project: a shape collection is created, templates and parameter table data
 * are loaded into it, and the project name is shown. OK saves the options for the next dialog.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.Shape.NewLineShape
{
    [HelpTopic(HelpTopicId.ShapeEditorDialogNewShape)]
    public class NewLineShapeDialogViewModel : NewLineShapeDialogBaseViewModel
    {
        #region Constructor

        public NewLineShapeDialogViewModel(IShapeCollection initialShapeData)
        {
            this.ShapeData = initialShapeData;

            if (ShapeData == null)
            {
                ProjectNameVisible = true;
                ShapeData = DependencyInjectionFactory.GetInstance<IShapeCollection>();
                DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(ShapeData);
                
                DependencyInjectionFactory.GetInstance<IUserTemplates>().LoadParameterTableData(ShapeData.PatternProject, this.InterProcessData.GetSelectedSetupTemplateFileFullyFashion(), false);
                DialogTitle = Translation["NewShapeLineProjectTitle"].ToString();
            }
            else
            {
                DialogTitle = Translation["DiaNewShapeBoxTitle"].ToString();
            }

            // Numbers the default name one past the count of single shapes in all groups; three
            // existing shapes give the translated prefix followed by " 4".
            this.LineShapeName = this.Translation["NewLineShapeDialog_NewShapeName"] + " " + (ShapeData.GetSingleShapesOfAllGroups().Count() + 1);

            this.IsAnySingleShapeInHandknittingMode = true;
            this.IsNoSingleShapeInHandknittingMode = true;

            // Only the first single shape decides the mode; with no shapes both flags stay true
            // and any input type is allowed.
            var firstShape = ShapeData.ShapeSizes.SelectMany(d => d.SingleShapes).FirstOrDefault();

            if (firstShape != null)
            {
                this.IsAnySingleShapeInHandknittingMode = firstShape.ShapeInputType == ShapeInputType.HandKnitting;
                this.IsNoSingleShapeInHandknittingMode = firstShape.ShapeInputType != ShapeInputType.HandKnitting;
            }

            LoadDialogOptions(this.InterProcessData.GetViewModelDataNewShapeSerialize());

            // Runs after options are restored, so a saved choice cannot contradict existing
            // shapes: hand knitting is replaced by the first shape's type, and the reverse case
            // forces hand knitting.
            if (!this.IsAnySingleShapeInHandknittingMode && this.SelectedInputType == ShapeInputType.HandKnitting)
            {
                this.SelectedInputType = firstShape?.ShapeInputType ?? default(ShapeInputType) /* ShapeInputType.Manual: other version */;
            }

            if (!this.IsNoSingleShapeInHandknittingMode && this.SelectedInputType != ShapeInputType.HandKnitting)
            {
                this.SelectedInputType = ShapeInputType.HandKnitting;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true after saving; the string is read back by LoadDialogOptions in the
        /// constructor.
        /// </summary>
        protected override bool OnOk()
        {
            this.InterProcessData.SetViewModelDataNewShapeSerialize(SaveDialogOptions());

            return true;
        }

        #endregion
    }
}
