using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.Shape.NewLineShape
{
    /// <summary>
    /// New line shape dialog of a knitted-to-shape (Kw) project: the twin of
    /// NewLineShapeDialogViewModel that works on a Kw shape collection with the Kw setup template
    /// and keeps its own remembered options.
    /// </summary>
    [HelpTopic(HelpTopicId.Dialog_NewShapeKw)]
    public class NewLineShapeKwDialogViewModel : NewLineShapeDialogBaseViewModel
    {
        #region Constructor

        /// <summary>
        /// A null collection means a new project. A fresh Kw collection is created with templates
        /// and the Kw setup parameters, and the project name field is shown.
        /// </summary>
        public NewLineShapeKwDialogViewModel(IShapeCollection initialShapeData)
        {
            this.ShapeData = initialShapeData;

            if (ShapeData == null)
            {
                ProjectNameVisible = true;
                ShapeData = DependencyInjectionFactory.GetInstance<IShapeCollectionKw>();
                DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(ShapeData);

                DependencyInjectionFactory.GetInstance<IUserTemplates>().LoadParameterTableData(ShapeData.PatternProject, this.InterProcessData.GetSelectedSetupTemplateFileKw(), false);
                DialogTitle = Translation["NewShapeLineProjectTitle"].ToString();
            }
            else
            {
                DialogTitle = Translation["DiaNewShapeBoxTitle"].ToString();
            }

            // Suggested name numbered one past all existing single shapes.
            this.LineShapeName = this.Translation["NewLineShapeDialog_NewShapeName"] + " " + (ShapeData.GetSingleShapesOfAllGroups().Count() + 1);

            this.IsAnySingleShapeInHandknittingMode = true;
            this.IsNoSingleShapeInHandknittingMode = true;

            // The first existing shape sets the mode; Stepping and non-Stepping shapes are not
            // mixed.
            var firstShape = ShapeData.ShapeSizes.SelectMany(d => d.SingleShapes).FirstOrDefault();

            if (firstShape != null)
            {
                this.IsAnySingleShapeInHandknittingMode = firstShape.ShapeInputType == ShapeInputType.HandKnitting;
                this.IsNoSingleShapeInHandknittingMode = firstShape.ShapeInputType != ShapeInputType.HandKnitting;
            }

            LoadDialogOptions(this.InterProcessData.GetViewModelDataNewShapeKwSerialize());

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
        /// Only the dialog options are saved here; the caller reads the entered values.
        /// </summary>
        protected override bool OnOk()
        {
            this.InterProcessData.SetViewModelDataNewShapeKwSerialize(SaveDialogOptions());

            return true;
        }

        #endregion
    }
}
