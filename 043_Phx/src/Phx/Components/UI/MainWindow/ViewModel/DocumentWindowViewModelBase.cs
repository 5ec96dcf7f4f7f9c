/*
 * Base for document windows. It reads the initial CanDock for its DocumentWindowType from the main
 * window's settings manager, keeps CanAttach equal to it, and persists CanDock each time the
 * toggle command runs. Closing goes through CanCloseDocumentWindow: subclasses can veto it in
 * CanCloseInstance, and when it is allowed the OnWindowsClosing event fires so that listeners such
 * as the tab hover popup can clean up. The layout helper records the last active and container
 * layout both just before the window closes and whenever its floating state changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;


using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Docking;

using Phx.Components.UI;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;

namespace Phx.Components.UI.MainWindow.ViewModel;

/// <summary>
/// Represents base view model for document items.
/// </summary>
public abstract class DocumentWindowViewModelBase : DockingViewModelBase, IDocumentWindowViewModelBase, INotifyPropertyChanged
{
    private bool canClose = true;

    private bool isReadOnly;

    private bool isViewInitialized = true;

    private SizeToContentModes sizeToContentMode;

    protected DocumentWindowViewModelBase(MainWindowViewModelBase mainWindowViewModel, DocumentWindowType documentWindowType) : base(mainWindowViewModel)
    {
        DocumentWindowType = documentWindowType;
        DocumentWindowViewModelBaseLayoutHelper = new DocumentWindowViewModelBaseLayoutHelper(this);
        CanDock = mainWindowViewModel.DocumentWindowSettingsManager.GetCanDock(documentWindowType);
        // CanAttach starts equal to CanDock; the toggle command flips both, so they stay equal
        // unless one is set separately.
        CanAttach = CanDock;
    }

    public DocumentWindowType DocumentWindowType { get; }

    public DocumentWindowViewModelBaseLayoutHelper DocumentWindowViewModelBaseLayoutHelper { get; }

    public bool CanClose
    {
        get
        {
            return canClose;
        }
        set
        {
            if (CanClose != value)
            {
                canClose = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsReadOnly
    {
        get
        {
            return isReadOnly;
        }
        set
        {
            if (IsReadOnly != value)
            {
                isReadOnly = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsViewInitialized
    {
        get
        {
            return isViewInitialized;
        }
        set
        {
            if (IsViewInitialized != value)
            {
                isViewInitialized = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public DeferrableObservableCollection<ToolWindowViewModelBase> InnerToolWindowViewModelsInternal { get; } =
        new DeferrableObservableCollection<ToolWindowViewModelBase>();

    public override bool IsToolWindow => false;

    public OpenViewParameterBase OpenViewParameter { get; set; }

    public SizeToContentModes SizeToContentMode
    {
        get
        {
            return sizeToContentMode;
        }
        set
        {
            if (SizeToContentMode != value)
            {
                sizeToContentMode = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public event EventHandler OnWindowsClosing;

    /// <summary>
    /// OnWindowsClosing fires only when closing is allowed, and with null event arguments.
    /// </summary>
    public bool CanCloseDocumentWindow()
    {
        var retVal = CanCloseInstance();
        if (retVal)
        {
            OnWindowsClosing?.Invoke(this, null);
        }
        return retVal;
    }

    /// <summary>
    /// Runs from the base IsOpen setter before the layout event and the IsOpen notification, so
    /// layouts are recorded while the window still counts as open.
    /// </summary>
    public override void OnPreviewClosed()
    {
        DocumentWindowViewModelBaseLayoutHelper.SetLastActiveLayout();
        DocumentWindowViewModelBaseLayoutHelper.SetLastContainerLayout();
    }

    protected virtual bool CanCloseInstance()
    {
        return true;
    }

    protected override void OnFloatingChanged()
    {
        DocumentWindowViewModelBaseLayoutHelper.SetLastActiveLayout();
        DocumentWindowViewModelBaseLayoutHelper.SetLastContainerLayout();
    }

    protected override void OnToggleCanDockCommandExecute()
    {
        CanAttach = !CanAttach;
        CanDock = !CanDock;
        // Only CanDock is persisted; CanAttach is derived from it again in the constructor.
        MainWindowViewModel.DocumentWindowSettingsManager.SetCanDock(DocumentWindowType, CanDock);
    }

    /// <summary>
    /// A read-only IEnumerable view of the same collection, so changes to
    /// InnerToolWindowViewModelsInternal show through it.
    /// </summary>
    public IEnumerable<IToolWindowViewModel> InnerToolWindowViewModels => InnerToolWindowViewModelsInternal;

    internal abstract void SetActiveAndCreateContent();

    internal abstract void SetInactiveAndCleanContent();
}
