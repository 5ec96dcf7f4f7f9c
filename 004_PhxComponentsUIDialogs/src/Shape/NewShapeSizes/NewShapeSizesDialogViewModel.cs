using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.UI.Dialogs.Shape.NewShapeSizes
{
    /// <summary>
    /// View model of the dialog that adds several shape sizes at once (written here: no file declared
    /// it). Its rows are the names of the size series before the first size, the existing sizes and
    /// the names of the series after the last size (as the single new size dialog suggests them); OK
    /// creates each new row marked for insertion next to its neighbour towards the existing sizes,
    /// graded from it as the single new size dialog does (factor 5, downwards before, upwards after).
    /// </summary>
    [HelpTopic(HelpTopicId.ShapingDialogForInsertSize)]
    public class NewShapeSizesDialogViewModel : DialogViewModelBase
    {
        private readonly IShapeCollectionViewModel shapeCollectionViewModel;

        public NewShapeSizesDialogViewModel(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            this.shapeCollectionViewModel = shapeCollectionViewModel;

            var existingSizes = shapeCollectionViewModel.ShapeSizeCollection.OrderBy(size => size.SortIndex).ToList();
            var existingNames = existingSizes.Select(size => size.Name).ToList();
            var shapeSizeBusiness = (DependencyInjectionFactory.GetInstance<ApplicationService.IApplicationService>().ShapeService.ShapingBase as IShapingGrading)?.ShapeSizeBusiness;

            Sizes = new ObservableCollection<NewShapeSizeItem>();
            if (shapeSizeBusiness != null)
            {
                foreach (string name in shapeSizeBusiness.GetSizeNamesBeforeFirstExisting(shapeCollectionViewModel).Except(existingNames))
                {
                    AddItem(new NewShapeSizeItem(name));
                }
            }
            foreach (var existingSize in existingSizes)
            {
                AddItem(new NewShapeSizeItem(existingSize));
            }
            if (shapeSizeBusiness != null)
            {
                foreach (string name in shapeSizeBusiness.GetSizeNamesAfterLastExisting(shapeCollectionViewModel).Except(existingNames))
                {
                    AddItem(new NewShapeSizeItem(name));
                }
            }
        }

        public ObservableCollection<NewShapeSizeItem> Sizes { get; }

        private void AddItem(NewShapeSizeItem item)
        {
            Sizes.Add(item);
            item.Sizes = Sizes;
            item.NameChange += OnItemNameChange;
        }

        private void OnItemNameChange(object sender, EventArgs e)
        {
            foreach (var item in Sizes)
            {
                item.OnNamesChanged();
            }
        }

        private bool IsToInsert(NewShapeSizeItem item) => !item.IsItemAlreadyExists && item.DoInsert;

        protected override bool OnOkCommandCanExecute(object obj)
        {
            return Sizes.Any(IsToInsert) &&
                   Sizes.Where(IsToInsert).All(item => item.NameValidation.Validate(item.Name) == ErrorState.NoError);
        }

        protected override bool OnOk()
        {
            var shapingGrading = DependencyInjectionFactory.GetInstance<ApplicationService.IApplicationService>().ShapeService.ShapingBase as IShapingGrading;
            int firstExisting = Sizes.ToList().FindIndex(item => item.IsItemAlreadyExists);
            int lastExisting = Sizes.ToList().FindLastIndex(item => item.IsItemAlreadyExists);
            if (shapingGrading == null || firstExisting < 0)
            {
                return true;
            }

            Mouse.SetCursor(Cursors.Wait);
            TransactionManagerHelper.UseTransaction(TransactionId.InputDialogFromNewAndInsertButton, () =>
            {
                // Before the first size: nearest first, each one before the size made last.
                Guid referenceId = Sizes[firstExisting].Id;
                for (int i = firstExisting - 1; i >= 0; i--)
                {
                    referenceId = Insert(shapingGrading, Sizes[i], referenceId, insertBefore: true) ?? referenceId;
                }

                // After the last size: nearest first, each one after the size made last.
                referenceId = Sizes[lastExisting].Id;
                for (int i = lastExisting + 1; i < Sizes.Count; i++)
                {
                    referenceId = Insert(shapingGrading, Sizes[i], referenceId, insertBefore: false) ?? referenceId;
                }

                var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
                globalStatus.SelectionService.UpdateCanExecuteFunctions();
            });
            Mouse.SetCursor(Cursors.Arrow);
            return true;
        }

        private Guid? Insert(IShapingGrading shapingGrading, NewShapeSizeItem item, Guid referenceId, bool insertBefore)
        {
            if (!IsToInsert(item))
            {
                return null;
            }

            var newShapeSizeParameter = new NewShapeSizeParameter
            {
                ReferenceSizeIdForInsert = referenceId,
                ReferenceSizeIdForGrading = referenceId,
                Name = item.Name,
                Factor = 5.0,
                IsWithGrading = true,
                UseFactor = false,
                InsertBefore = insertBefore,
                UseIncreaseGrading = !insertBefore
            };
            return shapingGrading.ShapeSizeBusiness.CreateNewShapeSizeForGrading(shapeCollectionViewModel, newShapeSizeParameter)?.Id;
        }

        public override void Cleanup()
        {
            foreach (var item in Sizes)
            {
                item.NameChange -= OnItemNameChange;
                item.Cleanup();
            }
            base.Cleanup();
        }
    }
}
