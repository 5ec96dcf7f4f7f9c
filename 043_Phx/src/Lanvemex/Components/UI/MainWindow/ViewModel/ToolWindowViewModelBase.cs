/*
 * Provides the shared view-model layer for dockable tool windows. The non-generic class holds
 * docking state: open, state, dock side, docked size and title bar. It reads the initial docking
 * permission from the main window's ToolWindowSettingsManager and writes it back when toggled. On
 * activation it makes its DataContract the transaction manager's active contract. The generic
 * class adds the content view model, which is either created from a factory delegate on first
 * access or passed in directly. It forwards activation, deactivation and language changes to that
 * content, and subclasses hook ViewModelInitialized to act once the content exists.
 */
using ActiproSoftware.Windows.Controls.Docking;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using System;
using System.ComponentModel;
using System.Windows;

namespace Phx.Components.UI.MainWindow.ViewModel;

public abstract class ToolWindowViewModelBase<TViewModel> : ToolWindowViewModelBase where TViewModel : IToolWindowContentViewModel
{
    /// <summary>
    /// Null when the constructor taking a ready view model was used; ToolWindowContentViewModel
    /// then never creates anything.
    /// </summary>
    private readonly Func<TViewModel> getViewModelFunction;

    private TViewModel viewModel;

    protected ToolWindowViewModelBase(MainWindowViewModelBase mainWindowViewModel, ToolWindowType toolWindowType, Func<TViewModel> getViewModelFunction) : base(mainWindowViewModel, toolWindowType)
    {
        this.getViewModelFunction = getViewModelFunction;
    }

    protected ToolWindowViewModelBase(MainWindowViewModelBase mainWindowViewModel, ToolWindowType toolWindowType, TViewModel viewModel) : base(mainWindowViewModel, toolWindowType)
    {
        // ViewModelInitialized is not called for content passed in here; it runs only from
        // InitViewModel.
        this.viewModel = viewModel;
    }

    public override void Cleanup()
    {
        // Clearing the contract stops the non-generic OnActivated from pushing it to the
        // transaction manager. The base Cleanup itself does nothing.
        DataContract = null;
        base.Cleanup();
    }

    /// <summary>
    /// Does not force creation of the content just to forward activation. The panel's data
    /// contract is made active first, so a content that picks its own contract on activation
    /// keeps it.
    /// </summary>
    public override void OnActivated()
    {
        base.OnActivated();

        if (IsViewModelInitialized)
        {
            ToolWindowContentViewModel?.OnActivated();
        }
    }

    public override void OnDeactivated()
    {
        // Content that was never created is skipped, because reading ToolWindowContentViewModel
        // would create it.
        if (IsViewModelInitialized)
        {
            ToolWindowContentViewModel?.OnDeactivated();
        }
    }

    /// <summary>
    /// True once content exists, whether the factory built it or the constructor received it.
    /// </summary>
    public bool IsViewModelInitialized => viewModel != null;

    public TViewModel ToolWindowContentViewModel
    {
        get
        {
            // If the factory returns null, the next read calls the factory again.
            if (viewModel == null && getViewModelFunction != null)
            {
                InitViewModel();
            }

            return viewModel;
        }
    }

    internal void InitViewModel()
    {
        // Calling this directly replaces existing content with a new factory result and runs
        // ViewModelInitialized again. With no factory, invoking the null delegate throws
        // NullReferenceException.
        viewModel = getViewModelFunction();
        ViewModelInitialized();
    }

    /// <summary>
    /// Reading this creates the content. It yields null when the content does not derive from
    /// BindingBase.
    /// </summary>
    public override Phx.Components.UI.BasicControls.BaseClasses.BindingBase ContentViewModel => ToolWindowContentViewModel as Phx.Components.UI.BasicControls.BaseClasses.BindingBase;

    protected virtual void ViewModelInitialized() { }

    public override void ChangeLanguage()
    {
        // Unlike activation and deactivation, this forces the content to be created.
        ToolWindowContentViewModel.OnLanguageChanged();
        base.ChangeLanguage();
    }
}

public abstract class ToolWindowViewModelBase : DockingViewModelBase, IToolWindowViewModel, INotifyPropertyChanged
{
    private ToolItemState state;
    private bool canBecomeDocument;

    public abstract Phx.Components.UI.BasicControls.BaseClasses.BindingBase ContentViewModel { get; }

    /// <summary>
    /// The docked size of 600 by 480 and the right dock side apply until a caller sets other
    /// values.
    /// </summary>
    private Size containerDockedSize = new(600, 480);
    private ToolItemDockSide defaultDockSide = ToolItemDockSide.Right;
    private bool hasTitleBar = true;

    protected ToolWindowViewModelBase(MainWindowViewModelBase mainWindowViewModel, ToolWindowType toolWindowType) : base(mainWindowViewModel)
    {
        ToolWindowType = toolWindowType;
        CanDock = mainWindowViewModel.ToolWindowSettingsManager.GetCanDock(toolWindowType);
        // CanAttach starts equal to CanDock, and OnToggleCanDockCommandExecute flips both
        // together.
        CanAttach = CanDock;
    }

    public ToolWindowType ToolWindowType { get; }

    public bool CanBecomeDocument
    {
        get
        {
            return canBecomeDocument;
        }
        set
        {
            if (CanBecomeDocument != value)
            {
                canBecomeDocument = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool HasTitleBar
    {
        get
        {
            return hasTitleBar;
        }
        set
        {
            if (HasTitleBar != value)
            {
                hasTitleBar = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public void Show()
    {
        // Opens, selects and activates the window. An auto-hidden window is put back to Docked,
        // and windows flagged IsAlwaysFloatingAutoHideBehavior are made floating.
        IsOpen = true;
        IsSelected = true;
        IsActive = true;
        if (IsAlwaysFloatingAutoHideBehavior)
        {
            IsFloating = true;
        }

        if (State == ToolItemState.AutoHide)
        {
            State = ToolItemState.Docked;
        }
    }

    public void Hide()
    {
        IsOpen = false;
    }

    public Size ContainerDockedSize
    {
        get
        {
            return containerDockedSize;
        }
        set
        {
            if (ContainerDockedSize != value)
            {
                // The layout event fires before the new size is stored, so handlers that read
                // ContainerDockedSize still see the old value.
                FireLayoutChangedEvent();
                containerDockedSize = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public ToolItemDockSide DefaultDockSide
    {
        get
        {
            return defaultDockSide;
        }
        set
        {
            if (defaultDockSide != value)
            {
                defaultDockSide = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public override bool IsToolWindow => true;

    public bool IsAlwaysFloatingAutoHideBehavior { get; set; }

    public ToolItemState State
    {
        get
        {
            return state;
        }
        set
        {
            if (state != value)
            {
                state = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public void Toggle()
    {
        if (!IsOpen)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    /// <summary>
    /// Does nothing at this level. The generic subclass clears DataContract before calling it.
    /// </summary>
    public override void Cleanup()
    {
    }

    public override void OnActivated()
    {
        // Without a contract, whatever contract is already active stays active.
        if (DataContract != null)
        {
            DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = DataContract;
        }

        base.OnActivated();
    }

    internal IDataContract DataContract { get; set; }

    protected override void OnToggleCanDockCommandExecute()
    {
        // Both flags flip, and the new CanDock is stored under this ToolWindowType. Starting from
        // the default true, the first toggle stores false.
        CanAttach = !CanAttach;
        CanDock = !CanDock;
        MainWindowViewModel.ToolWindowSettingsManager.SetCanDock(ToolWindowType, CanDock);
    }
}
