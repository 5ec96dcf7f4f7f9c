/*
 * Holds the state of the duplicate-single-pattern dialog: the original and new pattern names,
 * whether jacquards are duplicated, and one entry per single shape saying whether to copy it and
 * under which name. Callers exchange the shape entries as tuples through SingleShapeInfos, which
 * is backed by SingleShapeInfoViewModel objects whose property changes are relayed as changes of
 * SingleShapeInfos. Result starts as Cancel and only becomes OK when OnOk runs, which requires a
 * valid new name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
using Phx.Extensions;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Phx.Components.UI.Dialogs.Pattern.DuplicateSinglePattern;

[HelpTopic(HelpTopicId.DuplicateSinglePatternDialogViewModel)]
public class DuplicateSinglePatternDialogViewModel : DialogViewModelBase
{
    #region field

    private bool isDuplicateSingleShapesChecked;
    private string newSinglePatternName;
    private string originalSinglePatternName;
    private SingleShapeInfoViewModel[] singleShapeInfoViewModels;
    private bool canDuplicateJacquards;
    private bool isDuplicateJacquards;


    #endregion field

    #region Constructors

    public DuplicateSinglePatternDialogViewModel()
    {
        // Cancel is the default, so closing the dialog any way other than OK reports Cancel.
        Result = DialogResult.Cancel;
    }

    #endregion Constructors

    #region Properties

    public bool CanDuplicateJacquards
    {
        get => canDuplicateJacquards;
        set
        {
            if (CanDuplicateJacquards != value)
            {
                canDuplicateJacquards = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsDuplicateJacquards
    {
        get => isDuplicateJacquards;
        set
        {
            if (IsDuplicateJacquards != value)
            {
                isDuplicateJacquards = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsDuplicateSingleShapesChecked
    {
        get => isDuplicateSingleShapesChecked;
        set
        {
            // The value is pushed to every shape entry, but this property itself raises no
            // notification.
            if (isDuplicateSingleShapesChecked == value)
            {
                return;
            }

            isDuplicateSingleShapesChecked = value;
            SingleShapeInfoViewModels.ForEach(m => m.IsCreateCopyOfSingleShape = value);
        }
    }

    public bool IsMoreThanOneSingleShapeInPattern
    {
        // True only when the array is non-null and holds at least two entries.
        get => SingleShapeInfoViewModels is { Length: > 1 };
    }

    /// <summary>
    /// The value is re-validated on every read. It also gates the OK command, and the
    /// NewSinglePatternName setter raises its notification so the button re-evaluates.
    /// </summary>
    public bool IsNewSinglePatternNameValid => PatternNameValidator.Validate(NewSinglePatternName) ==
                                               ErrorState.OK;

    public string NewSinglePatternName
    {
        get => newSinglePatternName;
        set
        {
            if (newSinglePatternName != value)
            {
                newSinglePatternName = value;
                OnAutoPropertyChanged();
                OnPropertyChanged(() => IsNewSinglePatternNameValid);
            }
        }
    }

    public string OriginalSinglePatternName
    {
        get => originalSinglePatternName;
        set
        {
            if (originalSinglePatternName != value)
            {
                originalSinglePatternName = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public Validator PatternNameValidator
    {
        get
        {
            // Each read builds a new validator that rejects an empty name and any of the listed
            // characters.
            Validator validator = new Validator();
            validator.AddRule(new DenyEmptyValueRule());
            BannedStringRule bannedStringRule = new BannedStringRule
            {
                BannedChars = "*/%&()[]={}!(\"\\§$`´@<>|;:'?µ@~^°"
            };
            validator.AddRule(bannedStringRule);
            return validator;
        }
    }

    public DialogResult Result { get; internal set; }

    public (bool IsCreateCopyOfSingleShape, string SingleShapeName, IPendingFormDataViewModel
        PendingFormDataViewModel)[] SingleShapeInfos
    {
        get
        {
            // Returns a fresh array of tuple copies, or null when no entries exist.
            if (SingleShapeInfoViewModels != null)
            {
                return SingleShapeInfoViewModels.Select(m => (m.IsCreateCopyOfSingleShape, m.SingleShapeName,
                    m.PendingFormDataViewModel)).ToArray();
            }

            return null;
        }
        set
        {
            // An empty array clears the entries to null. Otherwise new view models are built from
            // the tuples and assigned through the SingleShapeInfoViewModels setter, which
            // subscribes to them.
            if (value.Length != 0)
            {
                IEnumerable<SingleShapeInfoViewModel> single = value.Select(t =>
                    new SingleShapeInfoViewModel
                    {
                        IsCreateCopyOfSingleShape = t.IsCreateCopyOfSingleShape,
                        SingleShapeName = t.SingleShapeName,
                        PendingFormDataViewModel = t.PendingFormDataViewModel
                    });

                SingleShapeInfoViewModels = single.ToArray();
                return;
            }

            SingleShapeInfoViewModels = null;
        }
    }


    public SingleShapeInfoViewModel[] SingleShapeInfoViewModels
    {
        get => singleShapeInfoViewModels;
        set
        {
            if (singleShapeInfoViewModels != value)
            {
                // Handlers are removed from the old entries before the new entries are attached,
                // so entries that are replaced no longer raise SingleShapeInfos notifications.
                if (singleShapeInfoViewModels != null)
                {
                    singleShapeInfoViewModels.ForEach(m =>
                        m.PropertyChanged -= OnSingleShapeInfoChanged);
                }

                singleShapeInfoViewModels = value;

                if (singleShapeInfoViewModels != null)
                {
                    singleShapeInfoViewModels.ForEach(m =>
                        m.PropertyChanged += OnSingleShapeInfoChanged);
                }

                OnAutoPropertyChanged();
            }
        }
    }

    #endregion Properties

    #region Command methods

    #region Cancel Command

    protected override void OnCancel()
    {
        // Result is set before base.OnCancel runs.
        Result = DialogResult.Cancel;
        base.OnCancel();
    }

    #endregion Cancel Command

    #region OK Command

    protected override bool OnOk()
    {
        Result = DialogResult.OK;
        return true;
    }

    protected override bool OnOkCommandCanExecute(object obj) => IsNewSinglePatternNameValid;

    #endregion OK Command

    #endregion Command methods

    #region Private methods

    /// <summary>
    /// Any property change of any entry is reported as a change of the whole SingleShapeInfos
    /// array.
    /// </summary>
    private void OnSingleShapeInfoChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        OnPropertyChanged(() => SingleShapeInfos);
    }
    #endregion Private methods
}
