/*
 * Base for one row of the filtered element lists: it wraps an element view model and carries
 * bindable flags, each raising PropertyChanged only on a real change. The list's filter shows a
 * row only when both IsVisibleByFilter and IsVisible are true.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent;

public abstract class KnittingElementWrapperViewModelBase : BindingBase {
    #region Constructors

    protected KnittingElementWrapperViewModelBase(Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.IKnittingElementViewModelBase knittingActionViewModelBase) {
        KnittingActionViewModelBase = knittingActionViewModelBase;
    }

    #endregion

    #region Properties

    public Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.IKnittingElementViewModelBase KnittingActionViewModelBase { get; }
    
    /// <summary>
    /// The change notification here drives the list's live filtering; because the field starts
    /// false, a new wrapper stays filtered out until its list marks it.
    /// </summary>
    public bool IsVisibleByFilter {
        get => isVisibleByFilter;
        set {
            if (value == isVisibleByFilter) {
                return;
            }

            isVisibleByFilter = value;
            OnPropertyChanged(() => IsVisibleByFilter);
        }
    }
    public bool IsVisible {
        get => isVisible;
        set {
            if (IsVisible != value) {
                isVisible = value;
                OnAutoPropertyChanged();
            }
        }
    }
    public bool IsInGlobalStatus {
        get => isInGlobalStatus;
        set {
            if (IsInGlobalStatus != value) {
                isInGlobalStatus = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsLargeVariantRenamingMode {
        get => isLargeVariantRenamingMode;
        set {
            if (IsLargeVariantRenamingMode != value) {
                isLargeVariantRenamingMode = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsSmallVariantRenamingMode {
        get => isSmallVariantRenamingMode;
        set {
            if (IsSmallVariantRenamingMode != value) {
                isSmallVariantRenamingMode = value;
                OnAutoPropertyChanged();
            }
        }
    }

    #endregion


    #region Methods

    public abstract void SetGlobalStatus(bool value);

    #endregion

    #region Fields

    /// <summary>
    /// Starts true, so a row is shown by default as far as this flag is concerned.
    /// </summary>
    private bool isVisible = true;
    /// <summary>
    /// Protected, so subclasses can write it without the notification that the IsInGlobalStatus
    /// setter raises.
    /// </summary>
    protected bool isInGlobalStatus;
    private bool isLargeVariantRenamingMode;

    private bool isSmallVariantRenamingMode;

    private bool isVisibleByFilter;

    #endregion
}
