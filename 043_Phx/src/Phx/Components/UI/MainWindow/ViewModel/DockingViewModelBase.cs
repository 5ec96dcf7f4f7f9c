/*
 * Base view model for dockable windows, holding bindable dock state and capability flags; setters
 * raise change notifications only when a value actually changes. The IsOpen, IsActive, IsSelected
 * and IsFloating setters call virtual hooks that subclasses override. IsOpen runs them in a fixed
 * order: preview hook, layout-changed event, property notification, then the opened or closed
 * hook. Key presses from KeyDownCommand go to the main window view model's hot key dispatch, and
 * the toggle-dock action is left to subclasses. Cleanup empties the layout event's subscriber
 * list.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;


using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;

namespace Phx.Components.UI.MainWindow.ViewModel;

public abstract class DockingViewModelBase : BindingBase, ICleanup, IHotKeyClient
{
    /// <summary>
    /// Used until InitialFloatingSize is assigned a new value.
    /// </summary>
    private static readonly Size DefaultInitialFloatingSize = new Size(600, 480);

    /// <summary>
    /// ToolWindowLayoutChanged handlers are stored here rather than in a delegate field, and
    /// Cleanup clears them.
    /// </summary>
    private readonly UiWeakEvent layoutWeakEvent = new UiWeakEvent(nameof(ToolWindowLayoutChanged));

    private double actualHeight;

    private double actualWidth;

    private bool canAttach = true;

    private bool canDock = true;

    private bool canDragTab = true;

    private bool canFloat = true;

    private string icon16;

    private bool isActive;

    private bool isFloating;

    private bool isKeyboardFocusWithin;

    private bool isOpen;

    private bool isSelected;

    private Guid serializationId;

    private Size initialFloatingSize = DefaultInitialFloatingSize;

    private string title;

    private string titleTranslationKey;

    private Color tabTintColor = Colors.Transparent;

    private string windowGroupName;

    protected DockingViewModelBase(MainWindowViewModelBase mainWindowViewModel)
    {
        MainWindowViewModel = mainWindowViewModel;
        KeyDownCommand = new ActionCommand<KeyEventArgs>(OnKeyDownCommandExecute);
        ToggleCanDockCommand = new ActionCommand(OnToggleCanDockCommandExecute, null, true);
    }
    public ActionCommand ToggleCanDockCommand { get; }

    public bool CanDock
    {
        get
        {
            return canDock;
        }
        set
        {
            if (CanDock != value)
            {
                canDock = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool CanDragTab
    {
        get
        {
            return canDragTab;
        }
        set
        {
            if (CanDragTab != value)
            {
                canDragTab = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool CanAttach
    {
        get
        {
            return canAttach;
        }
        set
        {
            if (CanAttach != value)
            {
                canAttach = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets the ActualHeight of the dock window.
    /// </summary>
    public double ActualHeight
    {
        get
        {
            return actualHeight;
        }
        set
        {
            // Equals is used instead of != so that NaN counts as equal to NaN and does not raise a
            // notification again.
            if (!ActualHeight.Equals(value))
            {
                actualHeight = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets the ActualWidth of the dock window.
    /// </summary>
    public double ActualWidth
    {
        get
        {
            return actualWidth;
        }
        set
        {
            if (!ActualWidth.Equals(value))
            {
                actualWidth = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public Color TabTintColor
    {
        get
        {
            return tabTintColor;
        }
        set
        {
            if (TabTintColor != value)
            {
                tabTintColor = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string Icon16
    {
        get
        {
            return icon16;
        }
        set
        {
            if (Icon16 != value)
            {
                icon16 = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public Size InitialFloatingSize
    {
        get
        {
            return initialFloatingSize;
        }
        set
        {
            // Sizes larger than int.MaxValue in either dimension, including PositiveInfinity, are
            // silently ignored and the previous size is kept. This setter raises no change
            // notification.
            if (value.Height > int.MaxValue || value.Width > int.MaxValue)
            {
                return;
            }

            initialFloatingSize = value;
        }
    }

    /// <summary>
    /// Used with InitialFloatingSize by ToolWindowAutoHideBehavior when the window floats and no
    /// other floating host exists.
    /// </summary>
    public Point InitialFloatingPoint { get; set; } = new Point(200, 200);

    public bool IsActive
    {
        get
        {
            return isActive;
        }

        // The hooks run after the notification, so a handler that reads IsActive already sees the
        // new value.
        set
        {
            if (isActive == value)
            {
                return;
            }

            isActive = value;
            OnAutoPropertyChanged();

            if (value)
            {
                OnActivated();
            }
            else
            {
                OnDeactivated();
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the window is floating.
    /// </summary>
    public bool IsFloating
    {
        get
        {
            return isFloating;
        }
        // OnFloatingChanged runs before the notification; document windows record their layout
        // there.
        set
        {
            if (IsFloating != value)
            {
                isFloating = value;
                OnFloatingChanged();
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsKeyboardFocusWithin
    {
        get
        {
            return isKeyboardFocusWithin;
        }
        set
        {
            if (value == isKeyboardFocusWithin)
            {
                return;
            }

            isKeyboardFocusWithin = value;
            OnPropertyChanged(() => IsKeyboardFocusWithin);
        }
    }

    public bool CanFloat
    {
        get
        {
            return canFloat;
        }
        set
        {
            if (CanFloat != value)
            {
                canFloat = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public virtual bool IsOpen
    {
        get
        {
            return isOpen;
        }
        // On a change, the preview hook runs first, then ToolWindowLayoutChanged fires, then the
        // IsOpen notification, and last the opened or closed hook. Subclasses that override a hook
        // rely on this order.
        set
        {
            if (isOpen == value)
            {
                return;
            }

            isOpen = value;

            if (value)
            {
                OnPreviewOpened();
            }
            else
            {
                OnPreviewClosed();
            }

            FireLayoutChangedEvent();
            OnAutoPropertyChanged();

            if (value)
            {
                OnOpened();
            }
            else
            {
                OnClosed();
            }
        }
    }

    /// <summary>
    /// Gets or sets whether the window is selected.
    /// </summary>
    public bool IsSelected
    {
        get
        {
            return isSelected;
        }
        set
        {
            if (isSelected == value)
            {
                return;
            }

            isSelected = value;
            OnAutoPropertyChanged();

            if (value)
            {
                OnSelected();
            }
            else
            {
                OnDeselected();
            }
        }
    }

    public ActionCommand<KeyEventArgs> KeyDownCommand { get; }

    public MainWindowViewModelBase MainWindowViewModel { get; }

    public bool OpenFloating { get; set; }

    public Guid SerializationId
    {
        get
        {
            return serializationId;
        }
        set
        {
            if (SerializationId != value)
            {
                serializationId = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string SerializationString
    {
        get
        {
            return SerializationId.ToString();
        }
        set
        {
            // Guid.Parse throws on null or on text that is not a GUID, so bad serialized data
            // fails here instead of being ignored.
            SerializationId = Guid.Parse(value);
        }
    }

    public string Title
    {
        get
        {
            return title;
        }
        set
        {
            if (Title != value)
            {
                title = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string TitleTranslationKey
    {
        get
        {
            return titleTranslationKey;
        }
        // The key gets no notification of its own; assigning it immediately replaces Title with
        // the Translation lookup, which raises Title's notification.
        set
        {
            if (TitleTranslationKey != value)
            {
                titleTranslationKey = value;
                Title = Translation[TitleTranslationKey].ToString();
            }
        }
    }

    public abstract bool IsToolWindow { get; }

    public string WindowGroupName
    {
        get
        {
            return windowGroupName;
        }
        set
        {
            if (WindowGroupName != value)
            {
                windowGroupName = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Occurs when the layout of the window has changed.
    /// </summary>
    public event EventHandler ToolWindowLayoutChanged
    {
        add
        {
            layoutWeakEvent.Add(value);
        }
        remove
        {
            layoutWeakEvent.Remove(value);
        }
    }

    public virtual void Cleanup()
    {
        layoutWeakEvent.Clear();
    }

    public virtual bool HandleHotKey(KeyEventArgs e)
    {
        return false;
    }

    public virtual void HandlePreviewKeyUp(KeyEventArgs e)
    {
    }

    public virtual void HandlePreviewKeyDown(KeyEventArgs e)
    {
    }

    /// <summary>
    /// Rebuilds the title from the key after a language switch and notifies Translation so that
    /// bindings through it refresh as well. A window without a key keeps its current title.
    /// </summary>
    public virtual void ChangeLanguage()
    {
        if (!string.IsNullOrEmpty(TitleTranslationKey))
        {
            Title = Translation[TitleTranslationKey].ToString();
        }

        OnPropertyChanged(() => Translation);
    }

    /// <summary>
    /// Is called when the window is activated.
    /// </summary>
    public virtual void OnActivated()
    {
    }

    /// <summary>
    /// Is called when the window is closed.
    /// </summary>
    public virtual void OnClosed()
    {
    }

    /// <summary>
    /// Is called when the window is deactivated.
    /// </summary>
    public virtual void OnDeactivated()
    {
    }

    /// <summary>
    /// Is called when the window is deselected.
    /// </summary>
    public virtual void OnDeselected()
    {
    }

    /// <summary>
    /// Is called when the window is opened.
    /// </summary>
    public virtual void OnOpened()
    {
    }

    /// <summary>
    /// Is called when the window is about to be closed.
    /// </summary>
    public virtual void OnPreviewClosed()
    {
    }

    /// <summary>
    /// Is called when the window is about to be opened.
    /// </summary>
    public virtual void OnPreviewOpened()
    {
    }

    /// <summary>
    /// Is called when the window is selected.
    /// </summary>
    public virtual void OnSelected()
    {
    }

    public virtual void SaveLayout()
    {
    }

    /// <summary>
    /// Writes the field directly, skipping the hooks, the layout event and the change notification.
    /// </summary>
    internal void ResetIsOpen()
    {
        isOpen = false;
    }

    protected void FireLayoutChangedEvent()
    {
        layoutWeakEvent.FireEvent(this, null);
    }

    protected virtual void OnFloatingChanged()
    {
    }

    protected abstract void OnToggleCanDockCommandExecute();

    /// <summary>
    /// Every key press is delegated to the main window view model, whatever HandleHotKey returns.
    /// </summary>
    private void OnKeyDownCommandExecute(KeyEventArgs e)
    {
        MainWindowViewModel.DelegateHotKey(e);
    }
}
