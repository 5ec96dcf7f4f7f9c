using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.Shape.ImportShape
{
    /// <summary>
    /// View model of the import shape dialog (written here: no file declared it). It offers the single
    /// shapes of every size of the loaded file, each checked at first; OK imports the checked ones into
    /// the target collection as the shape service imports a file holding one shape (one undoable step).
    /// </summary>
    public class ImportShapeDialogViewModel : DialogViewModelBase
    {
        public ImportShapeDialogViewModel(IShapeCollection targetShapeCollection, IShapeCollection sourceShapeCollection, bool importToLineShape)
        {
            TargetShapeCollection = targetShapeCollection;
            ImportDirection = importToLineShape ? ImportDirection.ToLineShape : ImportDirection.ToGrading;
            Items = sourceShapeCollection.ShapeSizes
                .SelectMany(size => size.SingleShapes.Select(singleShape => new ImportShapeItemViewModel(this, size, singleShape)))
                .ToList();
        }

        public IShapeCollection TargetShapeCollection { get; }

        /// <summary>
        /// The shaping the checked shapes go to: the line shape's or the grading's.
        /// </summary>
        public ImportDirection ImportDirection { get; }

        public IList<ImportShapeItemViewModel> Items { get; }

        /// <summary>
        /// The "select all" box: true, false, or null when mixed.
        /// </summary>
        public bool? IsAllChecked
        {
            get => ImportShapeDialogHelper.CheckIfAllAreSelected(Items.Cast<ICheckable>().ToList());
            set
            {
                ImportShapeDialogHelper.CheckAllItems(Items, value);
                OnAutoPropertyChanged();
            }
        }

        internal void OnItemCheckedChanged()
        {
            OnPropertyChanged(() => IsAllChecked);
        }

        protected override bool OnOkCommandCanExecute(object obj)
        {
            return Items.Any(item => item.IsChecked == true);
        }

        protected override bool OnOk()
        {
            List<ISingleShapeData> singleShapesToImport = Items.Where(item => item.IsChecked == true).Select(item => item.SingleShape).ToList();
            var shapingBase = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;
            using (new TransactionUnit(TransactionId.TMG_ShapeSize_ImportSingleshape))
            {
                if (ImportDirection == ImportDirection.ToLineShape)
                {
                    (shapingBase as IShapingLineShape)?.ImportShape(singleShapesToImport, TargetShapeCollection);
                }
                else
                {
                    (shapingBase as IShapingGrading)?.ImportShape(singleShapesToImport, TargetShapeCollection);
                }
            }
            return true;
        }
    }

    /// <summary>
    /// One single shape of the loaded file, with the size it belongs to.
    /// </summary>
    public class ImportShapeItemViewModel : BindingBase, ICheckable
    {
        private readonly ImportShapeDialogViewModel parentViewModel;
        private bool? isChecked = true;

        public ImportShapeItemViewModel(ImportShapeDialogViewModel parentViewModel, IShapeSizeData shapeSize, ISingleShapeData singleShape)
        {
            this.parentViewModel = parentViewModel;
            ShapeSize = shapeSize;
            SingleShape = singleShape;
        }

        public IShapeSizeData ShapeSize { get; }

        public ISingleShapeData SingleShape { get; }

        public bool? IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    OnAutoPropertyChanged();
                    parentViewModel.OnItemCheckedChanged();
                }
            }
        }
    }
}
