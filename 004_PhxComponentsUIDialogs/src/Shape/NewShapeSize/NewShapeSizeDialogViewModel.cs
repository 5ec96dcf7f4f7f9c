/*
 * View model for the new-shape-size dialog. It proposes a unique name for the size, builds the
 * validator that the name field uses, and offers two strings, PreSizes and AfterSizes, that show
 * where the new size will land relative to the reference size. On OK it packs the user's choices
 * into a NewShapeSizeParameter and passes it to the grading business inside a transaction. The
 * existing sizes are always read live from the shape collection, sorted by SortIndex, so the name
 * check and the preview strings reflect the collection as it is at each read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;

namespace Phx.Components.UI.Dialogs.Shape.NewShapeSize
{
    /// <summary>
    ///     ViewModel für Dialog NEU
    /// </summary>
    [HelpTopic(HelpTopicId.ShapingDialogForInsertSize)]
    public class NewShapeSizeDialogViewModel : DialogViewModelBase
    {
        /// <summary>
        /// True inserts the new size before the reference size, false inserts it after. Fixed for
        /// the lifetime of the dialog.
        /// </summary>
        private readonly bool isInsertBefore;
        private readonly IShapeCollectionViewModel shapeCollectionViewModel;

        /// <summary>
        /// Set from the view's validation result. OnOkCommandCanExecute reads it to enable or
        /// disable OK.
        /// </summary>
        private bool hasNameError;
        private bool isIncreaseGrading;
        /// <summary>
        /// Grading is on by default.
        /// </summary>
        private bool isGradingActive = true;
        private string name;
        /// <summary>
        /// Default value of the grading factor, used when UseFactor is set.
        /// </summary>
        private double factor = 5.0;
        private IShapeSizeDataViewModel referenceShapeSize;
        private bool useFactor;

        public NewShapeSizeDialogViewModel(IShapeCollectionViewModel shapeCollectionViewModel, IShapeSizeDataViewModel referenceShapeSize, bool isInsertBefore)
        {
            this.shapeCollectionViewModel = shapeCollectionViewModel;
            this.referenceShapeSize = referenceShapeSize;
            this.isInsertBefore = isInsertBefore;
            // The increase-grading default follows the direction. Inserting after starts with
            // increase on, and inserting before starts with it off.
            isIncreaseGrading = !this.isInsertBefore;
            NewShapeSizeParameter = new NewShapeSizeParameter();

            // Runs last because it reads isInsertBefore and the collection assigned above. It
            // throws if the active shaping is not a grading shaping, so construction fails in that
            // case.
            GetName();
        }

        /// <summary>
        /// Lists the sizes after the new one, with a leading separator. Example with sizes S, M, L:
        /// for reference M inserting after, ", " + "L, " is trimmed to ", L". For reference M
        /// inserting before, it is ", M, L". With no later sizes, ", " trims to an empty string.
        /// </summary>
        public string AfterSizes
        {
            get
            {
                var result = ", ";
                if (referenceShapeSize != null)
                {
                    if (isInsertBefore)
                    {
                        result = result + referenceShapeSize.Name + ", ";
                    }

                    result = ExistingSizes.Where(itm => itm.SortIndex > referenceShapeSize.SortIndex).Aggregate(result, (current, item) => current + item.Name + ", ");

                    // Always true at this point, because the string starts as ", ". It drops the
                    // trailing separator.
                    if (result.Length >= 2)
                    {
                        result = result.Substring(0, result.Length - 2);
                    }
                }

                return result;
            }
        }

        public IEnumerable<IShapeSizeDataViewModel> ExistingSizes => shapeCollectionViewModel.ShapeSizeCollection.OrderBy(itm => itm.SortIndex);

        public double Factor
        {
            get
            {
                return factor;
            }

            set
            {
                // Uses exact double equality. Any change, however small, raises the notification.
                if (factor.Equals(value))
                {
                    return;
                }

                factor = value;
                OnAutoPropertyChanged();
            }
        }

        public bool HasNameError
        {
            get
            {
                return hasNameError;
            }

            // Raises the notification even when the value is unchanged.
            set
            {
                hasNameError = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsGradingActive
        {
            get
            {
                return isGradingActive;
            }

            set
            {
                if (IsGradingActive == value)
                {
                    return;
                }

                isGradingActive = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsIncreaseGrading
        {
            get
            {
                return isIncreaseGrading;
            }

            set
            {
                if (IsIncreaseGrading == value)
                {
                    return;
                }

                isIncreaseGrading = value;
                OnAutoPropertyChanged();
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                if (Name == value)
                {
                    return;
                }

                name = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// A new validator is built on every read, so the list of denied names is a snapshot of the
        /// names that exist at that moment. The name must be non-empty, must contain none of the
        /// listed characters, and must differ from every existing size name. The comparison
        /// semantics are those of DenyValuesRule.
        /// </summary>
        public Validator NameValidation
        {
            get
            {
                var val = new Validator();

                val.AddRule(new DenyEmptyValueRule());

                var banned = new BannedStringRule {BannedChars = "+-*/%&()[]={}!(\"§$`´@<>|;,:._#'~^°"};
                val.AddRule(banned);

                var deny = new DenyValuesRule {DeniedValues = ExistingSizes.Select(itm => itm.Name).ToList()};
                val.AddRule(deny);

                return val;
            }
        }

        public string NameValidationErrorText => Translation["Table_ShapeMeasurement_ColumnDescription_ErrorText"].ToString();

        public NewShapeSizeParameter NewShapeSizeParameter { get; set; }

        /// <summary>
        /// Lists the sizes before the new one, each followed by ", ". With S, M, L and reference M
        /// inserting after, this gives "S, M, ". Concatenated with a name X and AfterSizes ", L",
        /// it reads "S, M, X, L". Inserting before gives "S, " and ", M, L".
        /// </summary>
        public string PreSizes
        {
            get
            {
                var result = string.Empty;
                if (referenceShapeSize != null)
                {
                    result = ExistingSizes.Where(itm => itm.SortIndex < referenceShapeSize.SortIndex).Aggregate(result, (current, item) => current + item.Name + ", ");

                    if (!isInsertBefore)
                    {
                        result = result + referenceShapeSize.Name + ", ";
                    }
                }

                return result;
            }
        }

        public IShapeSizeDataViewModel ReferenceSizeDataViewModel
        {
            get
            {
                return referenceShapeSize;
            }

            set
            {
                if (ReferenceSizeDataViewModel == value)
                {
                    return;
                }

                referenceShapeSize = value;
                OnAutoPropertyChanged();
            }
        }

        public bool UseFactor
        {
            get
            {
                return useFactor;
            }

            set
            {
                if (UseFactor == value)
                {
                    return;
                }

                useFactor = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Expects a non-null reference size, whose Id is read for both the insert and the grading
        /// reference. If the shaping is not a grading shaping, the size is not created, but the
        /// selection service's can-execute state is still refreshed.
        /// </summary>
        protected override bool OnOk()
        {
            Mouse.SetCursor(Cursors.Wait);
            TransactionManagerHelper.UseTransaction(TransactionId.InputDialogFromNewAndInsertButton, () =>
                {
                    var shapingGrading = DependencyInjectionFactory.GetInstance<ApplicationService.IApplicationService>().ShapeService.ShapingBase as IShapingGrading;
                    var newShapeSizeParameter = new NewShapeSizeParameter
                    {
                        ReferenceSizeIdForInsert = referenceShapeSize.Id,
                        ReferenceSizeIdForGrading = referenceShapeSize.Id,
                        Name = Name,
                        Factor = Factor,
                        IsWithGrading = isGradingActive,
                        UseFactor = UseFactor,
                        InsertBefore = isInsertBefore,
                        UseIncreaseGrading = isIncreaseGrading
                    };

                    shapingGrading?.ShapeSizeBusiness.CreateNewShapeSizeForGrading(shapeCollectionViewModel, newShapeSizeParameter);

                    var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
                    // Refreshes command availability, since the new size can change which
                    // selection commands apply.
                    globalStatus.SelectionService.UpdateCanExecuteFunctions();
                }
            );
            Mouse.SetCursor(Cursors.Arrow);
            // Returns true regardless of whether a size was created.
            return true;
        }

        protected override bool OnOkCommandCanExecute(object obj)
        {
            return !HasNameError;
        }

        /// <summary>
        /// Picks the default name for the new size. It first asks the grading business for
        /// candidate names before the first or after the last existing size, then removes names
        /// already in use.
        /// </summary>
        private void GetName()
        {
            string result;
            var shapingGrading = DependencyInjectionFactory.GetInstance<ApplicationService.IApplicationService>().ShapeService.ShapingBase as IShapingGrading;

            if (shapingGrading == null)
            {
                throw new System.ArgumentException("ShapeingBase is not ShapingGrading");
            }

            var tempSizes = (isInsertBefore
                ? shapingGrading.ShapeSizeBusiness.GetSizeNamesBeforeFirstExisting(shapeCollectionViewModel)
                : shapingGrading.ShapeSizeBusiness.GetSizeNamesAfterLastExisting(shapeCollectionViewModel)).Except(ExistingSizes.Select(itm => itm.Name)).ToList();


            // When no candidate is left, it counts up from 1 until basis + " " + n is unused. If
            // "<basis> 1" and "<basis> 2" exist, the result is "<basis> 3".
            if (!tempSizes.Any())
            {
                var counter = 0;
                var sizes = ExistingSizes.Select(itm => itm.Name).ToList();
                int i;
                var basis = Translation["NewSizeDummy"].ToString();

                do
                {
                    counter++;
                    i = counter;
                    result = basis + " " + i;
                } while (sizes.Contains(result));
            }
            else
            {
                // Inserting before takes the last remaining candidate, and inserting after takes
                // the first.
                result = isInsertBefore ? tempSizes.LastOrDefault() : tempSizes.FirstOrDefault();
            }

            Name = result;
        }
    }
}
