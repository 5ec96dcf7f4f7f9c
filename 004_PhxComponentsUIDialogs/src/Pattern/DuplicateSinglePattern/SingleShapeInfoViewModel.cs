/*
 * Describes one single shape in the duplicate dialog: whether to copy it, the name to give it, and
 * its pending-form view model. The flag and the name raise change notifications only when their
 * value actually changes, and the owning dialog relays those notifications.
 * PendingFormDataViewModel is a plain property and raises none.
 */
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;

namespace Phx.Components.UI.Dialogs.Pattern.DuplicateSinglePattern;

public class SingleShapeInfoViewModel: ViewModelBase
{
    #region field

    private bool isCreateCopyOfSingleShape;
    private string singleShapeName;
    #endregion field

    #region Properties


    public bool IsCreateCopyOfSingleShape
    {
        get => isCreateCopyOfSingleShape;
        set
        {
            // The parent's IsDuplicateSingleShapesChecked sets this flag on every entry, and only
            // entries whose value really changes notify.
            if (IsCreateCopyOfSingleShape != value)
            {
                isCreateCopyOfSingleShape = value;
                OnAutoPropertyChanged();
            }
        }
    }
    public string SingleShapeName
    {
        get => singleShapeName;
        set
        {
            if (singleShapeName != value)
            {
                singleShapeName = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public IPendingFormDataViewModel PendingFormDataViewModel { get; set; }

    #endregion Properties
}
