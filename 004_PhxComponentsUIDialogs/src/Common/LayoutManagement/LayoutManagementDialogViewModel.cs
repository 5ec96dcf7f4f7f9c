/*
 * Mirrors the custom layouts held in the option management view model's layout configuration
 * collection into LayoutItems, and lets the user create, remove and rename them. The constructor
 * first replays the existing collection as an Add event and then subscribes to the collection, so
 * the list follows later Add and Remove notifications. Creating a layout captures the tool window
 * layout, the current view configuration, the main window placement and a PNG composite of the
 * open windows, then adds, saves and selects it. Removal goes to the configuration view model and
 * is saved, and the list loses the item when the collection reports the Remove.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common.LayoutManagement;
using Phx.Components.UI.VmControls.Common;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.Option.Layout;
using Phx.Components.ViewModelFactory.Option.Layout.Enum;

namespace Phx.Components.UI.Dialogs.Common.LayoutManagement
{
    /// <summary>
    /// Represents the layout dialog view model.
    /// </summary>
    [HelpTopic(HelpTopicId.LayoutManagementDialog)]
    public class LayoutManagementDialogViewModel : DialogViewModelBase, IHotkeyConfigurationLayoutManagementDialogViewModel
    {
        #region Fields

        /// <summary>
        /// Backing field for NewName; IsEnabled is derived from it and is true only while it is
        /// neither null nor empty.
        /// </summary>
        private string newName;
        /// <summary>
        /// Backing field for SelectedLayoutItemViewModel; null means no layout is selected, which
        /// disables the rename and remove hotkeys.
        /// </summary>
        private LayoutItemViewModel selectedLayoutItemViewModel;

        #endregion

        #region properties
        /// <summary>
        /// Gets the layouts.
        /// </summary>
        /// <value>
        /// The layouts.
        /// </value>
        public ObservableCollection<LayoutItemViewModel> LayoutItems { get; } = new ObservableCollection<LayoutItemViewModel>();
        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutManagementDialogViewModel"/> class.
        /// </summary>
        /// <param name="optionManagementViewModel">The option management view model.</param>
        public LayoutManagementDialogViewModel(IOptionManagementViewModel optionManagementViewModel)
        {
            // Stored first because the commands created below read it when they run.
            this.OptionManagementViewModel = optionManagementViewModel;
            // Replays the whole current collection as one Add, passing the collection itself as
            // NewItems, so layouts that existed before the subscription also appear; e.g. with
            // three configured layouts of which two are Custom, LayoutItems starts with two
            // entries.
            OnCollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, optionManagementViewModel.LayoutConfigurationViewModel.LayoutConfigurationCollection));
            // Subscribed after the replay so that later Add and Remove notifications keep
            // LayoutItems in step with the configuration.
            optionManagementViewModel.LayoutConfigurationViewModel.LayoutConfigurationCollection.AddCollectionChanged(OnCollectionChanged);
            // Wraps LayoutItems, which is already filled by the replay above, so the view sees all
            // existing custom layouts at once.
            LayoutItemCollection = new ListCollectionView(LayoutItems);

            this.CreateNewLayoutCommand = new ActionCommand(this.OnCreateNewLayoutCommandExecute);

            // Looks up the key bound to the remove action in this interface's hotkey scope, so the
            // ribbon command shows the same key that HandleHotKey reacts to.
            var hotKeyLayout = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.LayoutManagementDialogRemove,
                                                                       typeof(IHotkeyConfigurationLayoutManagementDialogViewModel));

            // The command takes the layout item as its parameter and can only execute when that
            // parameter is not null.
            this.RemoveCommand = new ActionRibbonCommand<LayoutItemViewModel>(
                this.OnRemoveCommandExecute,
                this.OnRemoveCommandCanExecute)
            {
                LabelTranslationKey = "LayoutManagementDialog_Label_RemoveItem",
                HotKey = hotKeyLayout
            };
        }
        #endregion

        #region RemoveCommand

        /// <summary>
        /// Gets the remove command.
        /// </summary>
        /// <value>The remove command.</value>
        public ActionRibbonCommand<LayoutItemViewModel> RemoveCommand { get; set; }
        #endregion


        /// <summary>
        /// Gets or sets the selected layout item view model.
        /// </summary>
        /// <value>
        /// The selected layout item view model.
        /// </value>
        public LayoutItemViewModel SelectedLayoutItemViewModel
        {
            get
            {
                return selectedLayoutItemViewModel;
            }

            set
            {
                // Assigning the value already held raises no change notification.
                if (SelectedLayoutItemViewModel != value)
                {
                    selectedLayoutItemViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the create new layout command.
        /// </summary>
        /// <value>
        /// The create new layout command.
        /// </value>
        public ActionCommand CreateNewLayoutCommand { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        /// <langword>true</langword> if this instance is enabled; otherwise, <langword>false</langword>.
        /// </value>
        public bool IsEnabled
        {
            // Recomputed on every read; NewName's setter raises the change for it, because it has
            // no backing field of its own.
            get { return !string.IsNullOrEmpty(NewName); }
        }

        /// <summary>
        /// Gets or sets the new name.
        /// </summary>
        /// <value>
        /// The new name.
        /// </value>
        public string NewName
        {
            get { return newName; }
            set
            {
                newName = value;
                // There is no equality check, so every assignment raises both notifications, even
                // when the value stays the same.
                OnPropertyChanged(() => IsEnabled);
                OnPropertyChanged(() => NewName);
            }
        }

        /// <summary>
        ///   Gets the layout item collection.
        /// </summary>
        /// <value>
        ///   The layout item collection.
        /// </value>
        public ListCollectionView LayoutItemCollection { get; }

        /// <summary>
        /// Gets the option management view model.
        /// </summary>
        /// <value>
        /// The option management view model.
        /// </value>
        public IOptionManagementViewModel OptionManagementViewModel { get; }

        /// <summary>
        /// Handles the hot key.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs" /> instance containing the event data.</param>
        /// <returns>
        /// Returns <c>true</c> if the key processing is assigned to the view model. Otherwise return <c>false</c>.
        /// </returns>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            // Maps the key event to an action in this view model's scope; actions that are not
            // listed here, and a Cancel outside a rename, fall through to the base handling.
            switch (HotkeyConfiguration.GetHotKeyAction(this, e))
            {
                case HotkeyActions.LayoutManagementDialogRenameItem:
                    if (SelectedLayoutItemViewModel != null)
                    {
                        // Starts inline renaming of the selected item; with nothing selected the
                        // method returns false so the key is left unhandled here.
                        SelectedLayoutItemViewModel.IsRenamingActive = true;
                        return true;
                    }

                    return false;
                case HotkeyActions.LayoutManagementDialogRemove:
                    if (SelectedLayoutItemViewModel != null)
                    {
                        // The selected item is passed as the command parameter, matching the
                        // non-null check in OnRemoveCommandCanExecute.
                        this.RemoveCommand.Execute(SelectedLayoutItemViewModel);
                        return true;
                    }

                    return false;
                case HotkeyActions.LayoutManagementDialogDeselect:
                    // Always reported as handled, even when nothing was selected.
                    SelectedLayoutItemViewModel = null;
                    return true;
                case HotkeyActions.Cancel:
                    if (SelectedLayoutItemViewModel != null
                        && SelectedLayoutItemViewModel.IsRenamingActive)
                    {
                        // A Cancel while a rename is in progress is consumed here so that the base
                        // handler never sees it; otherwise the break passes it on.
                        return true;
                    }
                    break;
            }

            return base.HandleHotKey(e);
        }

        private bool OnRemoveCommandCanExecute(LayoutItemViewModel obj)
        {
            return obj != null;
        }

        private void OnRemoveCommandExecute(LayoutItemViewModel layoutItemViewModel)
        {
            // LayoutItems is not changed here; the entry goes away only when the configuration
            // collection raises its Remove notification.
            OptionManagementViewModel.LayoutConfigurationViewModel.RemoveItem(layoutItemViewModel.LayoutConfigurationItemViewModel);
            // The removal is saved at once, so closing the dialog does not need to save anything.
            OptionManagementViewModel.SaveLayoutConfiguration();
        }

        /// <summary>
        /// Called when [collection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled; Reset, Replace and Move notifications leave
            // LayoutItems unchanged.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        if (e.NewItems != null)
                        {
                            foreach (var layoutConfigurationItemViewModel in e.NewItems.OfType<ILayoutConfigurationItemViewModel>())
                            {
                                // Only custom layouts get a list entry, so other layout types can
                                // never be renamed or removed through this dialog.
                                if (layoutConfigurationItemViewModel.Type == LayoutType.Custom)
                                {
                                    var layoutItemViewModel = new LayoutItemViewModel(layoutConfigurationItemViewModel, this);
                                    LayoutItems.Add(layoutItemViewModel);
                                }
                            };
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        if (e.OldItems != null)
                        {
                            foreach (var oldItem in e.OldItems.OfType<ILayoutConfigurationItemViewModel>())
                            {
                                // Matches by reference to the wrapped configuration item and
                                // removes only the first match; an old item with no entry, such as
                                // a non-custom layout, is ignored.
                                var layoutItemViewModel = LayoutItems.FirstOrDefault(itm => itm.LayoutConfigurationItemViewModel == oldItem);
                                if (layoutItemViewModel != null)
                                {
                                    LayoutItems.Remove(layoutItemViewModel);
                                }
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Called when [create new layout command execute].
        /// </summary>
        private void OnCreateNewLayoutCommandExecute()
        {
            // A fresh item is filled in completely before AddItem below, so the collection's Add
            // notification sees its final Type.
            var model = OptionManagementViewModel.LayoutConfigurationViewModel.CreateItem();
            var service = DependencyInjectionFactory.GetInstance<IApplicationService>();
            var layout = service.ViewManagerService.GetToolWindowLayout();
            var viewConfiguration = service.ViewManagerService.GetCurrentViewConfiguration();

            model.UserDefinedName = NewName;
            model.Type = LayoutType.Custom;
            model.Id = Guid.NewGuid();
            model.Layout = layout;
            model.ViewConfiguration = viewConfiguration;
            // The main window placement is captured only when an application object exists;
            // otherwise the property is left as CreateItem returned it.
            if (Application.Current != null)
            {
                model.MainWindowPositionSizeAndWindowsState = Application.Current.MainWindow.GetPositionSizeAndWindowsState();
            }
            model.SetPreviewImage(TakeScreenShot());
            // The index is one past the current count, taken before the add; e.g. with four
            // configured layouts the new one gets sort index 5.
            model.SortIndex = (ushort)(OptionManagementViewModel.LayoutConfigurationViewModel.LayoutConfigurationCollection.Count + 1);
            OptionManagementViewModel.LayoutConfigurationViewModel.AddItem(model);
            OptionManagementViewModel.SaveLayoutConfiguration();
            // Marks the new layout as both the last selected and the selected layout only after it
            // has been saved.
            OptionManagementViewModel.LayoutConfigurationViewModel.LastTimeSelectedLayout = model.Id;
            OptionManagementViewModel.LayoutConfigurationViewModel.SelectedLayout = model.Id;
        }

        private WriteableBitmap Overlay(WriteableBitmap bmp, WriteableBitmap overlay, System.Windows.Point location)
        {
            // Works on a clone, so the bitmap passed in is not changed.
            var result = bmp.Clone();
            var size = new Size(overlay.PixelWidth, overlay.PixelHeight);
            // Copies the whole overlay at its own pixel size onto the clone with its top-left
            // corner at location.
            result.Blit(new Rect(location, size),
                        overlay,
                        new Rect(new System.Windows.Point(), size));
            return result;
        }

        /// <summary>
        /// Takes the screen shot.
        /// </summary>
        /// <returns></returns>
        private byte[] TakeScreenShot()
        {
            // With no main window there is nothing to draw on, and the method returns null.
            var mainWindow = Application.Current.MainWindow;
            if (mainWindow != null)
            {
                // Gets the resolution of the virtual screen
                WriteableBitmap resultBitmap = BitmapFactory.New((int)SystemParameters.VirtualScreenWidth, (int)SystemParameters.VirtualScreenHeight);
                // The canvas spans the whole virtual screen, and the main window is rendered at
                // its actual size and drawn at the canvas origin.
                RenderTargetBitmap rtbMainWindow = new RenderTargetBitmap((int)mainWindow.ActualWidth, (int)mainWindow.ActualHeight, ScreenInformation.RawDpiX, ScreenInformation.RawDpiY, PixelFormats.Pbgra32);
                rtbMainWindow.Render(mainWindow);
                resultBitmap = Overlay(resultBitmap, new WriteableBitmap(rtbMainWindow), new System.Windows.Point());
                // Every other open window is drawn on top, except the main window, this dialog,
                // any window implementing ILayoutManagementDialog and any window with zero width
                // or height.
                foreach (Window window in Application.Current.Windows)
                {
                    if (!mainWindow.Equals(window))
                    {
                        if (Dialog == null || !window.Equals(Dialog))
                        {
                            if (!(window is ILayoutManagementDialog) && window.ActualWidth > 0 && window.ActualHeight > 0)
                            {
                                // A window that throws while rendering is left out, and the
                                // remaining windows are still drawn.
                                try
                                {
                                    RenderTargetBitmap rtb = new RenderTargetBitmap((int)window.ActualWidth, (int)window.ActualHeight, ScreenInformation.RawDpiX, ScreenInformation.RawDpiY, PixelFormats.Pbgra32);
                                    rtb.Render(window);
                                    var pos = new System.Windows.Point(window.Left, window.Top);
                                    // Converts the window's screen position into main window
                                    // coordinates, so windows land relative to the main window at
                                    // the origin; e.g. main at screen (100, 50) and a tool window
                                    // at (300, 150) give roughly (200, 100).
                                    pos = mainWindow.PointFromScreen(pos);
                                    resultBitmap = this.Overlay(resultBitmap, new WriteableBitmap(rtb), pos);

                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }

                // Encodes the composite as a single-frame PNG; the bytes are stored through
                // SetPreviewImage as the layout's preview.
                var pbe = new PngBitmapEncoder();
                pbe.Frames.Add(BitmapFrame.Create(resultBitmap.Clone()));
                // Converts the Image stream to a byte array
                using (MemoryStream stream = new MemoryStream())
                {
                    pbe.Save(stream);
                    return stream.GetBuffer();
                }
            }

            return null;
        }

        /// <summary>
        /// Accepts OK without further checks, since creating and removing layouts are saved as soon
        /// as they happen.
        /// </summary>
        protected override bool OnOk()
        {
            return true;
        }
    }
}
