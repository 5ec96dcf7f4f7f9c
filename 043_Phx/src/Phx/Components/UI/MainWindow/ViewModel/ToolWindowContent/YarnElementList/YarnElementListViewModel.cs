/*
 * Shows the project's yarn elements as one selectable, sortable list in a tool window and carries
 * out the list's commands on them. The constructor hooks OnElementsChanged to the four yarn
 * collections of the injected collection view model. It then replays their current contents
 * through that handler as Add events, so SyncCollection wraps each element into _yarnElements, and
 * YarnElementCollectionView sorts that list for display. Commands find the affected items through
 * each wrapper's IsSelected flag. Most edits go back through YarnElementCollection inside a
 * transaction, and the collection events it raises update the list again. Display settings are
 * read from and written to InterProcessData, and Cleanup must detach the four handlers that the
 * constructor attached.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using JetBrains.Annotations;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Business;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.MultipleRenaming;
using Phx.Components.UI.Dialogs.Common.UsedInformation;
using Phx.Components.UI.Dialogs.Common.UsedInformation.Helper;
using Phx.Components.UI.Dialogs.YarnElement.YarnTextureProperties;
using Phx.Components.UI.Dialogs.YarnElement.YarnTypeProperties;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;
using Phx.Extensions;
using Phx.Translation;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using DragEventArgs = System.Windows.DragEventArgs;
using FrameworkElement = System.Windows.FrameworkElement;
using IDataObject = System.Windows.IDataObject;
using MessageBox = Phx.Components.UI.Dialogs.Common.PhxMessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using ProgressBar = Phx.Components.UI.Dialogs.Common.ProgressBar;

#endregion

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.YarnElementList
{
    /// <summary>
    /// The class implements the list's hotkey interface, and that interface type is the key the
    /// commands below pass to HotkeyConfiguration when they look up their hotkeys.
    /// </summary>
    [HelpTopic(HelpTopicId.KeYarnExplorer)]
    public class YarnElementListViewModel : ToolWindowContentViewModelBase, IHotkeyConfigurationYarnElementList
    {
        #region defining vars & properties

        /// <summary>
        /// Holds one wrapper per element view model. SyncCollection compares by reference, so the
        /// same element is never wrapped twice. The order of this collection is insertion order;
        /// the order the user sees comes only from the sort descriptions on
        /// YarnElementCollectionView.
        /// </summary>
        private readonly ObservableCollection<YarnElementItemWrapperViewModel> _yarnElements = new ObservableCollection<YarnElementItemWrapperViewModel>();
        /// <summary>
        /// Set by UpdateSelected only when exactly one wrapper is selected, and null otherwise. It
        /// is also the target of the Property.NameOf lambdas that build sort property paths.
        /// </summary>
        private YarnElementItemWrapperViewModel _selectedYarnElement;
        /// <summary>
        /// Backing fields for the display options. All of them except _showSelection are loaded
        /// from InterProcessData in the constructor and written back by their property setters;
        /// _showSelection only follows activation of the tool window.
        /// </summary>
        private bool _showNameInToolTip;
        private bool _showPreview;
        private bool _showSmallVariant;
        private bool _showSelection;
        private bool _useUserDefinedSorting;


        #region properties

        /// <summary>
        /// Starts the external explorer application for the current project kind (see
        /// OnKeDbCommandExecute).
        /// </summary>
        public ActionRibbonCommand KeDbCommand { get; }


        /// <summary>
        /// The order of steps matters. The handlers are attached first, then the persisted settings
        /// are loaded, and the collection view is created before the initial fill and before a sort
        /// is applied, because the OnOrderBy methods write into YarnElementCollectionView.
        /// </summary>
        public YarnElementListViewModel([NotNull] IYarnElementCollectionViewModel yarnElementCollectionViewModel)
        {
            YarnElementCollectionViewModel = yarnElementCollectionViewModel;
            // Each yarn collection gets the same handler, so adds and removes in any of the four
            // collections end up in the single _yarnElements list.
            YarnElementCollectionViewModel.YarnTypeCollection.AddCollectionChanged(OnElementsChanged);
            YarnElementCollectionViewModel.YarnPlatingCollection.AddCollectionChanged(OnElementsChanged);
            YarnElementCollectionViewModel.YarnCarrierCollection.AddCollectionChanged(OnElementsChanged);
            YarnElementCollectionViewModel.YarnTextureCollection.AddCollectionChanged(OnElementsChanged);

            // Writes straight to the fields rather than through the setters, so nothing is written
            // back to InterProcessData and no change notification fires while the object is being
            // built.
            _showPreview = InterProcessData.GetYarnElementListToolTipShowPreview();
            _showNameInToolTip = InterProcessData.GetYarnElementListToolTipShowName();
            _showSmallVariant = InterProcessData.GetYarnElementToolWindowIsSmallVariant();
            _useUserDefinedSorting = InterProcessData.GetYarnElementListToolWindowUserDefinedSorting();

            // The view wraps _yarnElements itself. Sorting is applied through its
            // SortDescriptions, and the underlying collection is never reordered.
            YarnElementCollectionView = new ListCollectionView(_yarnElements);

            // Sends each collection's current contents through the handler as an Add event, so
            // elements that already exist take the same wrapping and sort-index path as elements
            // added later.
            OnElementsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                YarnElementCollectionViewModel.YarnTypeCollection));
            OnElementsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                YarnElementCollectionViewModel.YarnPlatingCollection));
            OnElementsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                YarnElementCollectionViewModel.YarnCarrierCollection));
            OnElementsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                YarnElementCollectionViewModel.YarnTextureCollection));

            // Restores the persisted sort mode. Each OnOrderBy method also sets
            // UseUserDefinedSorting, but the value is unchanged here, so its setter neither
            // persists nor notifies.
            if (!UseUserDefinedSorting)
            {
                OnOrderByNameCommandExecute();
            }
            else
            {
                OnOrderByUserDefinedCommandExecute();
            }

            // Creation commands for a new yarn type and for a yarn texture made from an image.
            // Both only build data and add it to YarnElementCollection; the new wrapper appears
            // through the collection event.
            CreateNewYarnTypeCommand = new ActionRibbonCommand(OnCreateYarnTypeElementCommandExecute)
            {
                ImageSourceLargeKey = "NewYarn16",
                ImageSourceSmallKey = "NewYarn16",
                LabelTranslationKey = "YarnExplorer_Label_CreateYarnType"
            };
            CreateYarnTextureElementCommand = new ActionRibbonCommand(OnCreateYarnTextureElementCommandExecute)
            {
                ImageSourceLargeKey = "NewYarn16",
                ImageSourceSmallKey = "NewYarn16",
                LabelTranslationKey = "YarnExplorer_Label_CreateYarnTexture"
            };
            // The three sort commands are checkable. Their CanExecute handlers set IsChecked on
            // the command parameter by looking for their own property path in the view's sort
            // descriptions, so the ribbon marks whichever sort is active.
            OrderByNameCommand = new ActionRibbonCommand(OnOrderByNameCommandExecute,
                CanExecuteOnOrderByNameCommand,
                true)
            {
                LabelTranslationKey = "ComponentControls_RibbonButton_PatternElementsOrderByNameToolwinMenuItem",
            };
            OrderByEditTimeCommand = new ActionRibbonCommand(OnOrderByEditTimeCommandExecute,
                CanExecuteOnOrderByEditTimeCommand,
                true)
            {
                LabelTranslationKey = "ComponentControls_RibbonButton_PatternElementsOrderByLastEditToolwinMenuItem",
            };
            OrderByUserDefinedCommand = new ActionRibbonCommand(OnOrderByUserDefinedCommandExecute,
                CanExecuteOnOrderByUserDefinedCommand,
                true)
            {
                LabelTranslationKey = "KnitExplorer_CommandText_SortBySortIndex",
            };

            // The hotkeys set here are shown on the commands; the key presses themselves are
            // dispatched in HandleHotKey through the same HotkeyActions values.
            SelectAllCommand = new ActionRibbonCommand(OnSelectAllCommandExecute)
            {
                LabelTranslationKey = "SelectAllKeToolwinMenuItem",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Yarnexplorer_SelectAll, typeof(IHotkeyConfigurationYarnElementList))
            };
            CopyCommand = new ActionRibbonCommand(OnCopyCommandExecute)
            {
                LabelTranslationKey = "CopyKeToolwinMenuItem",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Yarnexplorer_Copy, typeof(IHotkeyConfigurationYarnElementList)),
            };
            // Paste is enabled by CanExecutePasteCommand, which inspects the clipboard formats
            // each time it is asked.
            PasteCommand = new ActionRibbonCommand(OnPasteCommandExecute,
                CanExecutePasteCommand,
                true)
            {
                LabelTranslationKey = "ComponentControls_RibbonButton_KeNavigationBarContextMenuPaste",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Yarnexplorer_Paste, typeof(IHotkeyConfigurationYarnElementList))
            };
            DuplicateCommand = new ActionRibbonCommand(OnDuplicateCommandExecute)
            {
                LabelTranslationKey = "DuplicateKnittingElementOrPatternElement",
            };
            // Remove is enabled only when at least one selected item is neither being renamed nor
            // referenced; the execute method applies the same filter.
            RemoveSelectedCommand = new ActionRibbonCommand(OnRemoveSelectedCommandExecute,
                CanExecuteRemoveSelectedCommand,
                true)
            {
                LabelTranslationKey = "ComponentControls_RibbonButton_RemoveSelectedPatternElementsToolwinMenuItem",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Yarnexplorer_Delete, typeof(IHotkeyConfigurationYarnElementList))
            };
            RemoveUnusedCommand = new ActionRibbonCommand(OnRemoveUnusedCommandExecute,
                OnRemoveUnusedCommandCanExecute,
                true)
            {
                LabelTranslationKey = "ColorParameterTable_ContextMenu_DeleteUnUsedColors"
            };
            // Both save commands take the wrapper as their parameter and are enabled only when
            // exactly one item is selected, through the shared CanExecuteSaveAsCommand.
            SaveAsCommand = new ActionRibbonCommand<YarnElementItemWrapperViewModel>(OnSaveAsCommandExecute,
                CanExecuteSaveAsCommand,
                true)
            {
                LabelTranslationKey = "SaveAsKeToolwinMenuItem",
            };
            // Unlike the other commands, this label is a fixed string and not a translation key,
            // so it stays the same in every UI language.
            SaveAsFirmwareCommand = new ActionRibbonCommand<YarnElementItemWrapperViewModel>(OnSaveAsFirmwareCommandExecute,
                CanExecuteSaveAsCommand,
                true)
            {
                Label = "Als Firmware speichern...",
            };
            LoadFromFileCommand = new ActionRibbonCommand(OnLoadFromFileCommandExecute)
            {
                LabelTranslationKey = "ComponentControls_RibbonButton_LoadYarnElementFromFileToolwinMenuItem"
            };
            SwitchViewCommand = new ActionRibbonCommand(OnSwitchViewCommandExecute)
            {
                LabelTranslationKey = "SwitchViewKeToolwinMenuItem"
            };
            // Rename needs a non-null wrapper parameter and exactly one selected item; it only
            // switches that wrapper into renaming mode.
            StartRenameCommand = new ActionRibbonCommand<YarnElementItemWrapperViewModel>(OnStartRenameCommandExecute,
                OnStartRenameCommandCanExecute,
                true)
            {
                LabelTranslationKey = "RenameKeToolwinMenuItem",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Yarnexplorer_Rename, typeof(IHotkeyConfigurationYarnElementList))
            };

            MultipleRenamingCommand = new ActionRibbonCommand(OnMultipleRenamingCommandExecute)
            {
                LabelTranslationKey = "Open_MultipleRenaming_Dialog",
            };

            // Property dialogs open per element kind; see OnOpenPropertyCommandExecute for which
            // kinds have a dialog.
            OpenPropertyCommand = new ActionRibbonCommand<YarnElementItemWrapperViewModel>(
                OnOpenPropertyCommandExecute,
                CanExecuteOnOpenPropertyCommand,
                true)
            {
                LabelTranslationKey = "ComponentControls_RibbonButton_KeNavigationBarContextMenuProperties"
            };

            // Toggles ShowPreview, and ShowToolTipCommand toggles ShowNameInToolTip; the tooltip
            // is visible while either of the two is on.
            ShowPreviewCommand = new ActionRibbonCommand(OnShowPreviewCommandExecute,
                CanExecuteOnShowPreviewCommand,
                true)
            {
                LabelTranslationKey = "ComponentControls_RibbonButton_ShowPatternElementPreviewToolwinMenuItem",
            };
            UpdateCommand = new ActionRibbonCommand(OnUpdateCommandExecute, OnUpdateCommandCanExecute, true) { LabelTranslationKey = "UpdateKeToolwinMenuItem" };


            // This hotkey is looked up under the main window's hotkey interface, not the yarn
            // list's, so it belongs to the main window configuration.
            KeDbCommand = new ActionRibbonCommand(OnKeDbCommandExecute)
            {
                LabelTranslationKey = "KnitExplorStartRibbonCommand",
                ScreenTipDescriptionTranslationKey = "KnitExplorStartRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey = "KnitExplorStartRibbonCommandTooltipHeader",
                ImageSourceSmallKey = "KnitExplorerApplication16",
                ImageSourceLargeKey = "KnitExplorerApplication32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.External_Miniapp, typeof(IHotkeyConfigurationMainWindowViewModel))
            };

            ShowToolTipCommand = new ActionRibbonCommand(
                OnShowToolTipCommandExecute,
                OnShowToolTipCommandCanExecute,
                true)
            {
                LabelTranslationKey = "ShowTooltipViewsContextMenu",
                ScreenTipDescriptionTranslationKey = "ShowTooltipViewsContextMenuTooltip",
                ScreenTipHeaderTranslationKey = "ShowTooltipViewsContextMenuTooltipHeader",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Yarnexplorer_ShowPreview, typeof(IHotkeyConfigurationYarnElementList))
            };

            // Usages can be shown only for a non-null, referenced element
            // (OnShowUsagesCommandCanExecute).
            ShowUsagesCommand = new ActionRibbonCommand<YarnElementItemWrapperViewModel>(OnShowUsagesCommandExecute,
                OnShowUsagesCommandCanExecute,
                true)
            {
                LabelTranslationKey = "Open_ShowUsages_Dialog",
            };
        }

        private bool OnUpdateCommandCanExecute(object o)
        {
            // True when any selected wrapper's element is marked out of date; an empty selection
            // gives false.
            return SelectedItems.Any(itm => itm.IsSelected && itm.YarnElementViewModel.IsOutOfDate);
        }

        private void OnUpdateCommandExecute()
        {
            // Stays empty unless an update fails, and then it holds the failing element's name,
            // which triggers the error message below.
            string yarnElementName = string.Empty;
            // All updates run inside one transaction scope, which is disposed before any message
            // box is shown.
            using (new TransactionUnit(TransactionId.ComponentControls_Yarn_ModifyYarn))
            {
                // Snapshots the selected out-of-date wrappers into a list before updating, then
                // updates them one by one in collection order.
                foreach (YarnElementItemWrapperViewModel yarnElementItem in SelectedItems.Where(itm => itm.IsSelected && itm.YarnElementViewModel.IsOutOfDate).ToList())
                {
                    // The loop stops at the first element whose update returns false. Elements
                    // updated before it keep their update, and elements after it are not
                    // attempted.
                    if (!ApplicationService.YarnElementService.UpdateYarnElement(yarnElementItem.YarnElementViewModel.YarnDataBaseElement,
                        YarnElementCollectionViewModel.PatternProjectDataViewModel))
                    {
                        yarnElementName = yarnElementItem.YarnElementViewModel.YarnElementMetaDataViewModel.Name;
                        break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(yarnElementName))
            {
                string captionText = Translation["MsgBox_KeUpdate_Title"].ToString();

                // The translated error text is a format string; its placeholder receives the name
                // of the element that failed.
                MessageBox.Show(
                string.Format(Translation["MsgBox_KeUpdate_ErrorText"].ToString(), yarnElementName), captionText, MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private void OnKeDbCommandExecute()
        {
            // Passes the project kind as its enum name string to the external process starter.
            ProcessStarter.OpenKeExplorer(YarnElementCollectionViewModel.PatternProjectDataViewModel.ProjectKind.ToString());
        }

        /// <summary>
        /// Builds a yarn texture from a picked image file. The image is loaded through the native
        /// yarn cache, rejected if too large, turned into texture data with a unique name, given a
        /// thumbnail, and added inside a transaction.
        /// </summary>
        private void OnCreateYarnTextureElementCommandExecute()
        {
            Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog openFileDialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog();

            openFileDialog.Filters.Add(new CommonFileDialogFilter(Translation["Properties_Pictures"].ToString(), "*.bmp; *.gif; *.exif; *.jpg; *.png; *.tif"));
            // The dialog opens in the directory remembered from the last image import; it is
            // updated at the end of this method.
            openFileDialog.InitialDirectory = InterProcessData.GetLastDirectoryForCreateYarnFromImage();

            if (openFileDialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                // If the confirmed file no longer exists, the method returns before anything is
                // imported and the remembered directory is left unchanged.
                if (!File.Exists(openFileDialog.FileName))
                {
                    return;
                }

                IFileImportResult importResult = DependencyInjectionFactory.GetInstance<IYarnNativeCache>().LoadImageFromFile(openFileDialog.FileName);
                bool invalidSize = false;

                // A failed load (Success false) skips both the size check and the creation, with
                // no message from this method.
                if (importResult.Success)
                {
                    // The limits are 16384 pixels of height and 1024 of width. For example, 1024 x
                    // 16384 passes, while 1025 x 100 or 800 x 20000 shows the error and creates no
                    // texture.
                    if (importResult.Height > 16384 || importResult.Width > 1024)
                    {
                        invalidSize = true;
                        string message = Translation["YarnImageImport_ImageToBig"].ToString();
                        string caption = Translation["Error"].ToString();
                        MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                if (importResult.Success && !invalidSize)
                {
                    IYarnTextureData yarnTextureData = YarnElementCollectionViewModel.YarnElementCollection.CreateNewYarnTexture();
                    yarnTextureData.InitDefaults();
                    // The texture is named after the image file without its extension, made unique
                    // against the names in the list; for example, a second "wool.png" becomes
                    // "wool (1)".
                    yarnTextureData.MetaData.Name = ValidateNameFor(Path.GetFileNameWithoutExtension(openFileDialog.FileName));
                    yarnTextureData.OriginalBitmapHeight = importResult.Height;
                    yarnTextureData.OriginalBitmapWidth = importResult.Width;
                    // The stored bytes are read from the path that the import result reports,
                    // which need not be the file the user picked.
                    yarnTextureData.CompressedBitmap = File.ReadAllBytes(importResult.FilePath);
                    yarnTextureData.Straighten = 1;
                    IYarnThumbnailGenerator2 generator2 = DependencyInjectionFactory.GetInstance<IYarnThumbnailGenerator2>();
                    // The bitmap source is built from the filled texture data before the texture
                    // is added to the collection.
                    generator2.CreateBitmapSource(yarnTextureData, -1);

                    // Adding inside a transaction makes the collection raise its change event,
                    // which reaches OnElementsChanged and creates the wrapper.
                    TransactionManagerHelper.UseTransaction(TransactionId.Components_UI_PatternExplorer_YarnCollection_AddYarnType, delegate
                    {
                        YarnElementCollectionViewModel.YarnElementCollection.AddYarnTexture(yarnTextureData);
                    });
                }

                // Runs after every confirmed dialog whose file exists, including rejected or
                // failed images. A null directory is stored as an empty string.
                InterProcessData.SetLastDirectoryForCreateYarnFromImage(Path.GetDirectoryName(openFileDialog.FileName) ?? string.Empty);
            }
        }
        
        private void OnCreateYarnTypeElementCommandExecute()
        {
            // The new yarn type gets defaults and a unique translated default name. For example,
            // if that name and the name plus " (1)" are both taken, it gets the name plus " (2)".
            IYarnTypeData newYarnTypeData = YarnElementCollectionViewModel.YarnElementCollection.CreateNewYarnType();

            newYarnTypeData.InitDefaults();
            newYarnTypeData.MetaData.Name = ValidateNameFor(Translation["NewYarnType"].ToString());

            // Only the add happens inside the transaction; creating and initializing the data
            // happen before it.
            TransactionManagerHelper.UseTransaction(TransactionId.Components_UI_PatternExplorer_YarnCollection_AddYarnType, delegate
            {
                YarnElementCollectionViewModel.YarnElementCollection.AddYarnType(newYarnTypeData);
            });
        }

        public ActionRibbonCommand CreateYarnTextureElementCommand { get; }

        public ActionRibbonCommand CreateNewYarnTypeCommand { get; }
        
        #endregion
        #endregion
        #region overrides
        #region Activation / Deactivation

        public override void OnActivated()
        {
            // Selection highlighting is shown while the tool window is active and hidden again in
            // OnDeactivated.
            ShowSelection = true;
        }

        public override void OnDeactivated()
        {
            ShowSelection = false;
        }

        public bool ShowSelection
        {
            get { return _showSelection; }
            set
            {
                // Raises a change notification only on a real change, so repeated activations do
                // not cause rebinding.
                if (ShowSelection != value)
                {
                    _showSelection = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion
        #endregion
        #region public methods and properties

        public ActionRibbonCommand<YarnElementItemWrapperViewModel> ShowUsagesCommand { get; }

        public ActionRibbonCommand UpdateCommand { get; }
        /// <summary>
        /// Gets the copy command.
        /// </summary>
        /// <value>
        /// The copy command.
        /// </value>
        public ActionRibbonCommand CopyCommand { get; }

        /// <summary>
        /// Gets the duplicate command.
        /// </summary>
        /// <value>
        /// The duplicate command.
        /// </value>
        public ActionRibbonCommand DuplicateCommand { get; }

        public bool IsToolTipVisible
        {
            // Derived from the two tooltip options. Both setters raise a change for this property,
            // because it has no setter of its own.
            get { return ShowNameInToolTip || ShowPreview; }
        }

        /// <summary>
        /// Gets the load from file command.
        /// </summary>
        /// <value>
        /// The load from file command.
        /// </value>
        public ActionRibbonCommand LoadFromFileCommand { get; }

        /// <summary>
        /// Gets the open property command.
        /// </summary>
        /// <value>
        /// The open property command.
        /// </value>
        public ActionRibbonCommand<YarnElementItemWrapperViewModel> OpenPropertyCommand { get; }

        /// <summary>
        /// Gets the order by edit time command.
        /// </summary>
        /// <value>
        /// The order by edit time command.
        /// </value>
        public ActionRibbonCommand OrderByEditTimeCommand { get; }

        /// <summary>
        /// Gets the order by name command.
        /// </summary>
        /// <value>
        /// The order by name command.
        /// </value>
        public ActionRibbonCommand OrderByNameCommand { get; }

        /// <summary>
        /// Gets the order by user defined command.
        /// </summary>
        /// <value>
        /// The order by user defined command.
        /// </value>
        public ActionRibbonCommand OrderByUserDefinedCommand { get; }

        /// <summary>
        /// Gets the paste command.
        /// </summary>
        /// <value>
        /// The paste command.
        /// </value>
        public ActionRibbonCommand PasteCommand { get; }

        /// <summary>
        /// The injected source of all yarn collections. The list is kept in step with it only
        /// through the handlers attached in the constructor.
        /// </summary>
        public IYarnElementCollectionViewModel YarnElementCollectionViewModel { get; }

        /// <summary>
        /// Gets the yarn element collection.
        /// </summary>
        /// <value>
        /// The yarn element collection.
        /// </value>
        public ListCollectionView YarnElementCollectionView { get; }

        /// <summary>
        /// Gets the yarn elements.
        /// </summary>
        /// <value>
        /// The yarn elements.
        /// </value>
        public IEnumerable<YarnElementItemWrapperViewModel> YarnElements => _yarnElements;

        /// <summary>
        /// Gets the remove selected command.
        /// </summary>
        /// <value>
        /// The remove selected command.
        /// </value>
        public ActionRibbonCommand RemoveSelectedCommand { get; }

        /// <summary>
        /// Gets the remove unused command.
        /// </summary>
        /// <value>
        /// The remove unused command.
        /// </value>
        public ActionRibbonCommand RemoveUnusedCommand { get; }

        /// <summary>
        /// Gets the save as command.
        /// </summary>
        /// <value>
        /// The save as command.
        /// </value>
        public ActionRibbonCommand<YarnElementItemWrapperViewModel> SaveAsCommand { get; }
        /// <summary>
        /// Same parameter and enabling rule as SaveAsCommand; the saved copy is marked as firmware
        /// before it is written.
        /// </summary>
        public ActionRibbonCommand<YarnElementItemWrapperViewModel> SaveAsFirmwareCommand { get; }

        /// <summary>
        /// Gets the select all command.
        /// </summary>
        /// <value>
        /// The select all command.
        /// </value>
        public ActionRibbonCommand SelectAllCommand { get; }

        /// <summary>
        /// Gets or sets the selected yarn element.
        /// </summary>
        /// <value>
        /// The selected yarn element.
        /// </value>
        public YarnElementItemWrapperViewModel SelectedYarnElement
        {
            get { return _selectedYarnElement; }
            set
            {
                // Compares by reference, so only a different wrapper instance raises a change
                // notification.
                if (!ReferenceEquals(_selectedYarnElement, value))
                {
                    _selectedYarnElement = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// <c>true</c> to show name; otherwise, <c>false</c>.
        /// </summary>
        public bool ShowNameInToolTip
        {
            get { return _showNameInToolTip; }
            set
            {
                // This setter persists and notifies on every assignment, even when the value does
                // not change, and it also notifies IsToolTipVisible.
                _showNameInToolTip = value;
                InterProcessData.SetYarnElementListToolTipShowName(value);
                OnAutoPropertyChanged();
                OnPropertyChanged(() => IsToolTipVisible);
            }
        }

        /// <summary>
        /// <c>true</c> to show preview; otherwise, <c>false</c>.
        /// </summary>
        public bool ShowPreview
        {
            get { return _showPreview; }
            set
            {
                // Same behaviour as ShowNameInToolTip: it always persists and raises both its own
                // change and the IsToolTipVisible change.
                _showPreview = value;
                InterProcessData.SetYarnElementListToolTipShowPreview(value);
                OnAutoPropertyChanged();
                OnPropertyChanged(() => IsToolTipVisible);
            }
        }

        /// <summary>
        /// Gets the show preview command.
        /// </summary>
        /// <value>
        /// The show preview command.
        /// </value>
        public ActionRibbonCommand ShowPreviewCommand { get; }

        /// <summary>
        /// <c>true</c> to show small variant; otherwise, <c>false</c>.
        /// </summary>
        public bool ShowSmallVariant
        {
            get { return _showSmallVariant; }
            set
            {
                // Unlike the tooltip options, this one persists and notifies only when the value
                // actually changes.
                if (_showSmallVariant != value)
                {
                    _showSmallVariant = value;
                    InterProcessData.SetYarnElementToolWindowIsSmallVariant(value);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// <c> true </c> to use user defined sorting; otherwise, <c>false</c>.
        /// </summary>
        public bool UseUserDefinedSorting
        {
            get { return _useUserDefinedSorting; }
            set
            {
                // Only persists the flag. The sort itself is changed by the OnOrderBy methods,
                // each of which sets this flag after reconfiguring the view.
                if (_useUserDefinedSorting != value)
                {
                    _useUserDefinedSorting = value;
                    InterProcessData.SetYarnElementListToolWindowUserDefinedSorting(value);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the show tool tip command.
        /// </summary>
        /// <value>
        /// The show tool tip command.
        /// </value>
        public ActionRibbonCommand ShowToolTipCommand { get; }

        /// <summary>
        /// Gets the start rename command.
        /// </summary>
        /// <value>
        /// The start rename command.
        /// </value>
        public ActionRibbonCommand<YarnElementItemWrapperViewModel> StartRenameCommand { get; }

        /// <summary>
        /// Gets the Multiple Renaming requests.
        /// </summary>
        /// <value>
        /// The Multiple Renaming requests.
        /// </value>
        public ActionRibbonCommand MultipleRenamingCommand { get; }

        /// <summary>
        /// Gets the selected yarn elements.
        /// </summary>
        /// <value>
        /// The selected yarn elements.
        /// </value>
        public IList<YarnElementItemWrapperViewModel> SelectedItems => _yarnElements.Where(x => x.IsSelected).ToList();

        /// <summary>
        /// Gets the switch view command.
        /// </summary>
        /// <value>
        /// The switch view command.
        /// </value>
        public ActionRibbonCommand SwitchViewCommand { get; }

        #endregion
        #region base class overrides


        /// <summary>
        /// Cleanups this instance.
        /// </summary>
        public override void Cleanup()
        {
            // Detaches the four handlers attached in the constructor. Without this, the yarn
            // collections would keep this instance alive and keep syncing into it.
            YarnElementCollectionViewModel.YarnTypeCollection.RemoveCollectionChanged(OnElementsChanged);
            YarnElementCollectionViewModel.YarnPlatingCollection.RemoveCollectionChanged(OnElementsChanged);
            YarnElementCollectionViewModel.YarnCarrierCollection.RemoveCollectionChanged(OnElementsChanged);
            YarnElementCollectionViewModel.YarnTextureCollection.RemoveCollectionChanged(OnElementsChanged);
            base.Cleanup();
        }

        /// <summary>
        /// Handles the hot key.
        /// </summary>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        /// <returns><c>true</c> if hot key could handle <see cref="KeyEventArgs"/>; otherwise, <c>false</c>.</returns>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            // Maps the key event to a configured action for this list. The method returns true
            // only when it handled the key; every other case falls through to the base class.
            HotkeyActions commandName = HotkeyConfiguration.GetHotKeyAction(this, e);
            switch (commandName)
            {
                case HotkeyActions.Yarnexplorer_Copy:
                    // Most actions run their command only when CanExecute allows it; otherwise the
                    // switch breaks out and the key goes to the base handler.
                    if (CopyCommand.CanExecute())
                    {
                        CopyCommand.Execute();
                        return true;
                    }
                    break;
                case HotkeyActions.Yarnexplorer_Rename:
                    // Passes _selectedYarnElement, which is null unless exactly one item is
                    // selected, so with zero or several items selected the rename is refused.
                    if (StartRenameCommand.CanExecute(_selectedYarnElement))
                    {
                        StartRenameCommand.Execute(_selectedYarnElement);
                        return true;
                    }

                    break;
                case HotkeyActions.Yarnexplorer_Paste:
                    if (PasteCommand.CanExecute())
                    {
                        PasteCommand.Execute();
                        return true;
                    }
                    break;
                case HotkeyActions.Yarnexplorer_SelectAll:
                    if (SelectAllCommand.CanExecute())
                    {
                        SelectAllCommand.Execute();
                        return true;
                    }
                    break;
                // This action runs ShowToolTipCommand, which toggles ShowNameInToolTip. It has no
                // CanExecute check and always counts as handled.
                case HotkeyActions.Yarnexplorer_ShowPreview:
                    ShowToolTipCommand.Execute();
                    return true;
                case HotkeyActions.Yarnexplorer_Delete:
                    if (RemoveSelectedCommand.CanExecute())
                    {
                        RemoveSelectedCommand.Execute();
                        return true;
                    }

                    break;
                // Clears every wrapper's flag directly, not through ClearSelection, so
                // SelectedYarnElement is not reset by this code.
                case HotkeyActions.Yarnexplorer_DeselectAll:
                    _yarnElements.ForEach(itm => itm.IsSelected = false);
                    return true;
            }
            
            return base.HandleHotKey(e);
        }

        #endregion
        #region event/command handlers

        /// <summary>
        /// Called on double click handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        [UsedImplicitly]
        public void OnDoubleClickHandler(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button double click opens anything; it opens the property dialog for
            // every selected item, not just the one clicked.
            if (e.ChangedButton != System.Windows.Input.MouseButton.Left)
            {
                return;
            }

            OnOpenYarnElementEditorCommandExecute();
        }

        /// <summary>
        /// Called on mouse down handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        [UsedImplicitly]
        public void OnMouseDownHandler(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != System.Windows.Input.MouseButton.Left)
            {
                return;
            }

            // A left click inside the ListBox on something whose DataContext is not a wrapper,
            // such as empty space, clears the whole selection.
            if (sender is ListBox && e.OriginalSource is FrameworkElement fe && !(fe.DataContext is YarnElementItemWrapperViewModel))
            {
                ClearSelection();
            }
        }

        #endregion
        #region internal methods and properties

        internal void SortByUserDefined()
        {
            // Sets the flag before applying the sort; OnOrderByUserDefinedCommandExecute sets it
            // again, which has no effect because the value is unchanged.
            UseUserDefinedSorting = true;
            OnOrderByUserDefinedCommandExecute();
        }

        internal void DropYarnElements(DragEventArgs dragEventArgs)
        {
            // Every format offered by the drop is inspected, so a drop that carries both files and
            // a group descriptor is processed for both.
            foreach (string dataFormat in dragEventArgs.Data.GetFormats())
            {
                if (dataFormat == DataFormats.FileDrop)
                {
                    if (!dragEventArgs.Data.GetDataPresent(DataFormats.FileDrop))
                    {
                        continue;
                    }

                    // The file paths are handed over as they are. KnittingElementService decides
                    // what to import into the pattern project.
                    string[] fileNames = (string[])dragEventArgs.Data.GetData(DataFormats.FileDrop);

                    if (fileNames != null)
                    {
                        ApplicationService.KnittingElementService.HandleFileDrop(fileNames, YarnElementCollectionViewModel.PatternProjectDataViewModel.PatternProjectData);
                    }
                }
                else if (dataFormat == "PatternProjectGroupDescriptor")
                {

                    // The descriptor is read once with false to check where it came from, and read
                    // again with true only when it is actually handed on.
                    IPatternProjectGroupDescriptor patternProjectGroupData = dragEventArgs.Data.GetPatterProjectGroupData(false);

                    if (patternProjectGroupData != null)
                    {
                        // A descriptor is processed only if it comes from another application
                        // instance (an InstanceId different from StaticIdentifier.Id) or from the
                        // cloud; a local drop from this instance is ignored here.
                        if (patternProjectGroupData.InstanceId != StaticIdentifier.Id || patternProjectGroupData.Source == ProjectSource.FromCloud)
                        {
                            patternProjectGroupData = dragEventArgs.Data.GetPatterProjectGroupData(true);
                            ApplicationService.KnittingElementService.HandlePatternProjectGroupDrop(patternProjectGroupData, YarnElementCollectionViewModel.PatternProjectDataViewModel.PatternProjectData);
                        }
                    }

                }

            }
        }

        /// <summary>
        /// Resolved from the dependency container on every access and not cached.
        /// </summary>
        internal IApplicationService ApplicationService => DependencyInjectionFactory.GetInstance<IApplicationService>();

        /// <summary>
        /// Called on open yarn element editor command execute.
        /// </summary>
        internal void OnOpenYarnElementEditorCommandExecute()
        {
            // Opens one property dialog per selected item, in collection order; if nothing is
            // selected, nothing opens.
            _yarnElements.Where(d => d.IsSelected).ForEach(OnOpenPropertyCommandExecute);
        }

        private bool OnShowUsagesCommandCanExecute(YarnElementItemWrapperViewModel parameter)
        {
            // Enabled only for a non-null wrapper whose element metadata reports that it is
            // referenced.
            return parameter != null && parameter.YarnElementViewModel.YarnElementMetaDataViewModel.IsReferenced;
        }

        private void OnShowUsagesCommandExecute(YarnElementItemWrapperViewModel parameter)
        {
            if (parameter.YarnElementViewModel != null)
            {
                // The dialog model has a single entry: a header (name, colour and yarn icon)
                // mapped to the references found by the project's used-information view model.
                UsedInformationDialogHelper helper = new UsedInformationDialogHelper
                {
                    Description = parameter.YarnElementViewModel.YarnElementMetaDataViewModel.Name,
                    IndicatorColor = parameter.YarnElementViewModel.YarnElementMetaDataViewModel.Color.Color,
                    IconResource = nameof(DpiAwareResources.Yarn16)
                };

                IEnumerable<IRepositoryBindingBase> dependendUsedInformation = YarnElementCollectionViewModel.PatternProjectDataViewModel.StatusViewModel.UsedInformationViewModel.GetUsedReferences(parameter.YarnElementViewModel);
                Dictionary<UsedInformationDialogHelper, IEnumerable<IRepositoryBindingBase>> model =
                    new Dictionary<UsedInformationDialogHelper, IEnumerable<IRepositoryBindingBase>>
                    {
                        {
                            helper, dependendUsedInformation
                        }
                    };
                IUsedInformationDialog usedInformationDialog = DependencyInjectionFactory.GetInstance<IUsedInformationDialog>();
                usedInformationDialog.Init(model);
                // Shown modally over the main window; the call returns only after the dialog
                // closes.
                usedInformationDialog.DoModal(Application.Current.MainWindow, true);
            }
        }

        #endregion
        #region private stuff

        private void ClearSelection()
        {
            // Resets the single-selection reference first, then clears the flag on every selected
            // wrapper.
            SelectedYarnElement = null;

            foreach (YarnElementItemWrapperViewModel selectedItem in _yarnElements.Where(d => d.IsSelected))
            {
                selectedItem.IsSelected = false;
            }
        }

        private bool CanExecuteOnOpenPropertyCommand(YarnElementItemWrapperViewModel itemWrapper)
        {
            if (itemWrapper != null)
            {
                // The wrapper must be non-null and exactly one item selected. Whether the
                // parameter is that selected item is not checked.
                return _yarnElements.Count(d => d.IsSelected) == 1;
            }

            return false;
        }

        private bool CanExecuteOnOrderByEditTimeCommand(object obj)
        {
            if (obj is ICheckableCommandParameter param)
            {
                // Marks this sort as checked when a sort description uses the same
                // LastModifyDateTime path that OnOrderByEditTimeCommandExecute adds; the command
                // itself is always enabled.
                param.IsChecked = YarnElementCollectionView.SortDescriptions.Any(
                    itm => itm.PropertyName == Property.NameOf(() => _selectedYarnElement.LastModifyDateTime));
                param.Handled = true;
            }

            return true;
        }

        private bool CanExecuteOnOrderByNameCommand(object obj)
        {
            if (obj is ICheckableCommandParameter param)
            {
                // Checked when the view is sorted by the metadata Name path, the same path that
                // OnOrderByNameCommandExecute builds.
                param.IsChecked = YarnElementCollectionView.SortDescriptions.Any(
                    itm => itm.PropertyName == Property.NameOf(() => _selectedYarnElement.YarnElementViewModel.YarnElementMetaDataViewModel.Name));
                param.Handled = true;
            }

            return true;
        }

        private bool CanExecuteOnOrderByUserDefinedCommand(object obj)
        {
            if (obj is ICheckableCommandParameter param)
            {
                // Checked when the view is sorted by SortIndexForToolWindowsInProject, the
                // user-defined order that SyncCollection keeps numbered.
                param.IsChecked = YarnElementCollectionView.SortDescriptions.Any(
                    itm => itm.PropertyName == Property.NameOf(() => _selectedYarnElement.YarnElementViewModel.YarnElementMetaDataViewModel.SortIndexForToolWindowsInProject));
                param.Handled = true;
            }

            return true;
        }

        private bool CanExecuteOnShowPreviewCommand(object obj)
        {
            if (obj is ICheckableCommandParameter param)
            {
                // Only reflects the current ShowPreview state in the check mark; the command is
                // always enabled.
                param.IsChecked = ShowPreview;
                param.Handled = true;
            }

            return true;
        }

        private bool CanExecutePasteCommand(object obj)
        {
            // Any of the custom clipboard formats enables paste straight away, without looking at
            // the contents.
            if (Clipboard.ContainsData("YarnType") ||
                Clipboard.ContainsData("YarnTypeCollection") ||
                Clipboard.ContainsData("YarnTexture") ||
                Clipboard.ContainsData("YarnTextureCollection") ||
                Clipboard.ContainsData("YarnElementCollection"))
            {
                return true;
            }

            IDataObject dataObject = Clipboard.GetDataObject();

            // Otherwise, a file drop on the clipboard enables paste only when the first file's
            // extension is exactly ".syf" or ".sytf". The comparison is case-sensitive, so "A.SYF"
            // does not qualify, and later files are ignored.
            if (dataObject?.GetDataPresent(DataFormats.FileDrop) == true)
            {
                object data = dataObject.GetData(DataFormats.FileDrop);
                if (data != null)
                {
                    string[] fileNames = (string[])data;

                    string extension = Path.GetExtension(fileNames[0]);
                    if (extension == ".syf")
                    {
                        return true;
                    }

                    if (extension == ".sytf")
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool CanExecuteRemoveSelectedCommand(object obj)
        {
            // Uses the same filter as OnRemoveSelectedCommandExecute, so the command is enabled
            // exactly when that method would remove at least one element.
            return _yarnElements.Any(
                itm =>
                    itm.IsSelected && !itm.IsRenamingMode && !itm.YarnElementViewModel.YarnElementMetaDataViewModel.IsReferenced);
        }

        private bool CanExecuteSaveAsCommand(object uiItem)
        {
            // Exactly one selected item; the parameter is not used.
            return _yarnElements.Count(d => d.IsSelected) == 1;
        }

        private bool OnRemoveUnusedCommandCanExecute(object obj)
        {
            // Enabled while any element in the list is unreferenced.
            return _yarnElements.Any(itm => !itm.YarnElementViewModel.YarnElementMetaDataViewModel.IsReferenced);
        }

        private void InsertYarnElementToCollection(IYarnBaseElementData delocalizedYarnElement)
        {
            // The localizer turns the external element into one that belongs to this project's
            // collection and returns it as localizedYarnElement.
            DependencyInjectionFactory.GetInstance<ILocalizer>()
                .LocalizeYarnElement(delocalizedYarnElement,
                    YarnElementCollectionViewModel.YarnElementCollection,
                    out IYarnBaseElementData localizedYarnElement,
                    true);

            // The localized element's name is derived from the incoming name and made unique
            // against the names currently in the list.
            localizedYarnElement.MetaData.Name = ValidateNameFor(delocalizedYarnElement.MetaData.Name);
        }

        private string GetSerializeFormat(IYarnElementViewModel yarnElementViewModel)
        {
            // "YarnType" is also the result for any kind other than a texture. For example, a kind
            // without its own case is serialized under the "YarnType" root name.
            string serializationFormat = "YarnType";
                
            switch (yarnElementViewModel.ElementKind)
            {
                case YarnElementKind.YarnType:
                    serializationFormat = "YarnType";
                    break;
                case YarnElementKind.YarnTexture:
                    serializationFormat = "YarnTexture";
                    break;
            }

            return serializationFormat;
        }

        private YElement GetSerialize(IYarnElementViewModel yarnElementViewModel)
        {
            // The format string becomes both the root element name and the clipboard format, which
            // is how paste later tells types and textures apart.
            string serializationFormat = GetSerializeFormat(yarnElementViewModel);
                
            // A fresh storage schema is loaded to its latest version on every call, so each copied
            // element is written in the newest format.
            IStorageSchema latestSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            latestSchema.LoadLatestSchema();

            YElement serializedYarnType = yarnElementViewModel.YarnDataBaseElement.Save(latestSchema, new YElement(serializationFormat));

            return serializedYarnType;
        }

        private void OnCopyCommandExecute()
        {
            List<YarnElementItemWrapperViewModel> yarnElementsToCopy = _yarnElements.Where(d => d.IsSelected).ToList();

            // With nothing selected the clipboard is left untouched.
            if (yarnElementsToCopy.Count == 0)
            {
                return;
            }

            // Given the check above, this branch means exactly one item. It puts one string under
            // that element's own format, "YarnType" or "YarnTexture".
            if (yarnElementsToCopy.Count <= 1)
            {
                YarnElementItemWrapperViewModel yarnElementWrapper = yarnElementsToCopy.First();
                YElement serialized = GetSerialize(yarnElementWrapper.YarnElementViewModel);

                if (serialized != null)
                {
                    Clipboard.SetData(GetSerializeFormat(yarnElementWrapper.YarnElementViewModel), serialized.ToString());
                }
            }
            else
            {
                List<string> yarnTypeList = new List<string>();
                List<IYarnElementViewModel> yarnElementViewModels = new List<IYarnElementViewModel>();

                foreach (YarnElementItemWrapperViewModel yarnElementItemWrapper in yarnElementsToCopy)
                {
                    yarnElementViewModels.Add(yarnElementItemWrapper.YarnElementViewModel);
                }


                // Several items are stored as a list of strings under "YarnElementCollection".
                // Duplicate view models are dropped, and entries are ordered by ElementKind value,
                // so equal kinds are grouped.
                foreach (IYarnElementViewModel yarnElementViewModel in yarnElementViewModels.Distinct().OrderBy(itm => itm.ElementKind))
                {
                    YElement serialized = GetSerialize(yarnElementViewModel);

                    if (serialized != null)
                    {
                        yarnTypeList.Add(serialized.ToString());
                    }
                }

                Clipboard.SetData("YarnElementCollection", yarnTypeList);
            }
        }

        private void OnDuplicateCommandExecute()
        {
            List<YarnElementItemWrapperViewModel> yarnElementsToDuplicate = _yarnElements.Where(d => d.IsSelected).ToList();
            // All duplicates are created inside one transaction scope.
            using (new TransactionUnit(TransactionId.ComponentControls_UI_KnitExplorer_ElementCollection_Duplicate))
            {
                foreach (YarnElementItemWrapperViewModel yarnElementToDuplicate in yarnElementsToDuplicate)
                {
                    // Only yarn types and yarn textures are duplicated; selected items of any
                    // other kind are skipped without notice.
                    if (yarnElementToDuplicate.YarnElementViewModel is IYarnTypeViewModel ytypeModel)
                    {
                        IYarnTypeData newYarnTypeData = YarnElementCollectionViewModel.YarnElementCollection.CreateNewYarnType();
                        ytypeModel.YarnTypeData.CopyTo(newYarnTypeData);
                        // The copy receives a new identity so that it does not share the source's
                        // id, and its Key is reset to Key16.Empty after the name is made unique.
                        newYarnTypeData.ChangeIdentity(true);
                        newYarnTypeData.MetaData.Name = ValidateNameFor(newYarnTypeData.MetaData.Name);
                        newYarnTypeData.Key = Key16.Empty;
                        YarnElementCollectionViewModel.YarnElementCollection.AddYarnType(newYarnTypeData);
                    }
                    else if (yarnElementToDuplicate.YarnElementViewModel is IYarnTextureViewModel textureModel)
                    {
                        IYarnTextureData newYarnTextureData = YarnElementCollectionViewModel.YarnElementCollection.CreateNewYarnTexture();
                        textureModel.YarnTextureData.CopyTo(newYarnTextureData);
                        newYarnTextureData.ChangeIdentity(true);
                        newYarnTextureData.MetaData.Name = ValidateNameFor(newYarnTextureData.MetaData.Name);
                        newYarnTextureData.Key = Key16.Empty;
                        YarnElementCollectionViewModel.YarnElementCollection.AddYarnTexture(newYarnTextureData);
                    }
                }
            }
        }

        private void OnElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every change event from the four yarn collections funnels into the one wrapper list.
            SyncCollection(_yarnElements, e);
        }

        private void ImportFile(string fileName)
        {
            IYarnBaseElementData yarnBaseElementData = null;
            // The extension selects the loader. The comparison is case-sensitive, so "a.SYF"
            // matches no case and the method returns silently.
            string extname = Path.GetExtension(fileName);

            bool error = false;
            switch (extname)
            {
                case ".syf":
                    IYarnTypeData yarnTypeData = DependencyInjectionFactory.GetInstance<IYarnTypeData>();
                    error = !yarnTypeData.LoadFile(fileName);
                    yarnBaseElementData = yarnTypeData;
                    break;
                case ".sytf":
                    IYarnTextureData yarnTextureData = DependencyInjectionFactory.GetInstance<IYarnTextureData>();
                    error = !yarnTextureData.LoadFile(fileName);
                    yarnBaseElementData = yarnTextureData;
                    break;
            }

            // Null here means the extension was not recognised: no error is shown and nothing is
            // imported.
            if (yarnBaseElementData == null)
            {
                return;
            }

            if (error)
            {
                // A failed load is reported through the event aggregator as a message box request,
                // not through a direct MessageBox call.
                EventAggregator.Publish(new MessageBoxMessage
                {
                    Title = TranslationManager.Translation["Error"].ToString(),
                    Text = TranslationManager.Translation["PatternElementList_MsgBox_LoadFailed"].ToString(),
                    Image = MessageBoxMessageImage.Error
                });
                return;
            }

            // The file name without its extension replaces the name stored in the file, and
            // InsertYarnElementToCollection then makes it unique.
            yarnBaseElementData.MetaData.Name = Path.GetFileNameWithoutExtension(fileName);
            InsertYarnElementToCollection(yarnBaseElementData);
        }

        private void OnLoadFromFileCommandExecute()
        {
            Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog openFileDialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog();

            // Yarn type and yarn texture files are offered together in one filter entry, with the
            // two patterns separated by a comma.
            string extensions = "*.syf" + "," + "*.sytf";

            openFileDialog.Filters.Add(new CommonFileDialogFilter(Translation["ComponentControls_CommonSaveFileDialog_YarnType"].ToString() + ", " + Translation["ComponentControls_CommonSaveFileDialog_YarnTexture"].ToString(), extensions));
            openFileDialog.InitialDirectory = InterProcessData.GetLastDirectoryForImportYarn();

            // Only Cancel aborts; every other dialog result goes on to import the chosen file.
            if (openFileDialog.ShowDialog() == CommonFileDialogResult.Cancel)
            {
                return;
            }

            // Any "*." sequence is removed from the chosen path before it is imported, and the
            // folder of the path is remembered for the next import.
            ImportFile(openFileDialog.FileName.Replace("*.", string.Empty));
            InterProcessData.SetLastDirectoryForImportYarn(Path.GetDirectoryName(openFileDialog.FileName) ?? string.Empty);
        }

        private void OnOpenPropertyCommandExecute(YarnElementItemWrapperViewModel itemWrapper)
        {
            if (itemWrapper != null)
            {
                // Yarn types and yarn textures each open their own properties dialog; other kinds
                // open nothing.
                switch (itemWrapper.YarnElementViewModel.ElementKind)
                {
                    case YarnElementKind.YarnType:
                        ApplicationService.DialogContainerService.YarnTypePropertiesDialogService.OpenDialog(
                            (IYarnTypeViewModel)itemWrapper.YarnElementViewModel);
                        break;
                    case YarnElementKind.YarnTexture:
                        ApplicationService.DialogContainerService.YarnTexturePropertiesDialogService.OpenDialog(
                            (IYarnTextureViewModel)itemWrapper.YarnElementViewModel);
                        break;
                }
            }
        }

        private void OnOrderByEditTimeCommandExecute()
        {
            // Replaces any existing sort with a single ascending sort on the edit time. Live
            // sorting is turned on only when the view supports it, so later edits reorder the list
            // automatically.
            YarnElementCollectionView.SortDescriptions.Clear();
            YarnElementCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => _selectedYarnElement.LastModifyDateTime), ListSortDirection.Ascending));
            if (YarnElementCollectionView.CanChangeLiveSorting)
            {
                YarnElementCollectionView.LiveSortingProperties.Clear();
                YarnElementCollectionView.LiveSortingProperties.Add(Property.NameOf(() => _selectedYarnElement.LastModifyDateTime));
                YarnElementCollectionView.IsLiveSorting = true;
            }

            UseUserDefinedSorting = false;
        }

        private void OnOrderByNameCommandExecute()
        {
            // Same pattern as the edit-time sort, keyed on the element name: one ascending
            // description and a live sort on the same path when supported.
            YarnElementCollectionView.SortDescriptions.Clear();
            YarnElementCollectionView.SortDescriptions.Add(
                new SortDescription(Property.NameOf(() => _selectedYarnElement.YarnElementViewModel.YarnElementMetaDataViewModel.Name),
                    ListSortDirection.Ascending));
            if (YarnElementCollectionView.CanChangeLiveSorting)
            {
                YarnElementCollectionView.LiveSortingProperties.Clear();
                YarnElementCollectionView.LiveSortingProperties.Add(
                    Property.NameOf(() => _selectedYarnElement.YarnElementViewModel.YarnElementMetaDataViewModel.Name));
                YarnElementCollectionView.IsLiveSorting = true;
            }

            UseUserDefinedSorting = false;
        }

        private void OnOrderByUserDefinedCommandExecute()
        {
            // Sorts ascending by the user-defined index that SyncCollection assigns and renumbers,
            // and persists the user-defined mode.
            YarnElementCollectionView.SortDescriptions.Clear();
            YarnElementCollectionView.SortDescriptions.Add(
                new SortDescription(
                    Property.NameOf(() => _selectedYarnElement.YarnElementViewModel.YarnElementMetaDataViewModel.SortIndexForToolWindowsInProject),
                    ListSortDirection.Ascending));
            if (YarnElementCollectionView.CanChangeLiveSorting)
            {
                YarnElementCollectionView.LiveSortingProperties.Clear();
                YarnElementCollectionView.LiveSortingProperties.Add(
                    Property.NameOf(() => _selectedYarnElement.YarnElementViewModel.YarnElementMetaDataViewModel.SortIndexForToolWindowsInProject));
                YarnElementCollectionView.IsLiveSorting = true;
            }

            UseUserDefinedSorting = true;
        }

        private void ImportYarnTexture(YElement yarnTextureYElement, ref bool error)
        {
            // The texture is created through the collection but only joins it through
            // InsertYarnElementToCollection after a successful load.
            IYarnTextureData newYarnTexture = YarnElementCollectionViewModel.YarnElementCollection.CreateNewYarnTexture();

            // A failed load sets the shared error flag and returns. Because the flag is passed by
            // ref, in a batch paste one failure is remembered while the other items continue.
            if (!newYarnTexture.Load(yarnTextureYElement))
            {
                error = true;
                return;
            }

            // If the loaded id already exists among the project's textures, for example when
            // pasting into the project the element was copied from, the texture gets a new
            // identity and a colour derived from the new id.
            if (YarnElementCollectionViewModel.YarnTextureCollection.Select(d => d.Id).ToHashSet().Contains(newYarnTexture.Id))
            {
                newYarnTexture.ChangeIdentity(true);
                newYarnTexture.MetaData.Color = newYarnTexture.Id.ToColor();
            }

            InsertYarnElementToCollection(newYarnTexture);
        }

        private void ImportYarnType(YElement yarnTypeYElement, ref bool error)
        {
            IYarnTypeData newYarnType = YarnElementCollectionViewModel.YarnElementCollection.CreateNewYarnType();

            if (!newYarnType.Load(yarnTypeYElement))
            {
                error = true;
                return;
            }

            // Same id clash rule as for textures, checked only against yarn types: the new type
            // gets a new id and an id-based colour.
            if (YarnElementCollectionViewModel.YarnTypeCollection.Select(d => d.Id).ToHashSet().Contains(newYarnType.Id))
            {
                newYarnType.ChangeIdentity(true);
                newYarnType.MetaData.Color = newYarnType.Id.ToColor();
            }

            InsertYarnElementToCollection(newYarnType);
        }

        private void OnPasteCommandExecute()
        {
            // Collects load failures from every branch so that at most one error message is shown
            // at the end.
            bool error = false;
            IDataObject dataObject = Clipboard.GetDataObject();

            // Formats are tried in a fixed order: single type, single texture, element list, and
            // last a file drop. Only the first one present is pasted.
            if (Clipboard.ContainsData("YarnType"))
            {
                string serializedClipboardData = Clipboard.GetData("YarnType") as string;

                if (serializedClipboardData != null)
                {
                    YElement serializedYarnType = YElement.Parse(serializedClipboardData);
                    ImportYarnType(serializedYarnType, ref error);
                }
                else
                {
                    // Data under the format that is not a string is treated as a paste error.
                    error = true;
                }
            }
            else if (Clipboard.ContainsData("YarnTexture"))
            {
                string serializedClipboardData = Clipboard.GetData("YarnTexture") as string;

                if (serializedClipboardData != null)
                {
                    YElement serializedYarnTexture = YElement.Parse(serializedClipboardData);
                    ImportYarnTexture(serializedYarnTexture, ref error);
                }
                else
                {
                    error = true;
                }
            }
            else if (Clipboard.ContainsData("YarnElementCollection"))
            {
                List<string> serializedClipboardData = Clipboard.GetData("YarnElementCollection") as List<string>;

                if (serializedClipboardData != null)
                {
                    foreach (string ykData in serializedClipboardData)
                    {
                        YElement ykElement = YElement.Parse(ykData);
                        // List entries are dispatched by their root element name, the same name
                        // GetSerialize wrote; entries with any other root name are skipped without
                        // an error.
                        switch (ykElement.Name.LocalName)
                        {
                            case "YarnType":
                                ImportYarnType(ykElement, ref error);
                                break;
                            case "YarnTexture":
                                ImportYarnTexture(ykElement, ref error);
                                break;
                        }
                    }
                }
                else
                {
                    error = true;
                }
            }
            else if (dataObject?.GetDataPresent(DataFormats.FileDrop) == true)
            {
                object data = dataObject.GetData(DataFormats.FileDrop);
                if (data != null)
                {
                    // Only the first file of a file drop is imported; an unrecognised extension is
                    // ignored inside ImportFile.
                    ImportFile(((string[])data)[0]);
                }
            }

            if (error)
            {
                string caption = Translation["Error"].ToString();
                MessageBox.Show(Translation["ComponentControls_MsgBox_ErrorPastePatternElement"].ToString(), caption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OnRemoveSelectedCommandExecute()
        {
            if (_yarnElements.Any(d => d.IsSelected))
            {
                using (new TransactionUnit(TransactionId.Components_UI_PatternExplorer_YarnCollection_DeleteYarnType))
                {
                    // The list is copied with ToArray before filtering, and the removals run
                    // inside one transaction. Referenced items and items in renaming mode are
                    // skipped even when selected.
                    foreach (YarnElementItemWrapperViewModel removeItem in _yarnElements.ToArray()
                        .Where(itm => itm.IsSelected && !itm.IsRenamingMode && !itm.YarnElementViewModel.YarnElementMetaDataViewModel.IsReferenced)
                        .ToList())
                    {
                        YarnElementCollectionViewModel.YarnElementCollection.RemoveElement(removeItem.YarnElementViewModel.YarnDataBaseElement);
                    }
                }

                // The single-selection reference is cleared whenever anything was selected, even
                // if every selected item was skipped.
                SelectedYarnElement = null;
            }
        }

        private void OnSaveAsFirmwareCommandExecute(YarnElementItemWrapperViewModel itemToSave)
        {
            // The save works on a delocalized copy, so the name and firmware flag changes below go
            // only into the written file and not into the project element.
            IDelocalizer delocalizer = DependencyInjectionFactory.GetInstance<IDelocalizer>();
            IYarnBaseElementData localizedYarnBaseElementData = itemToSave.YarnElementViewModel.YarnDataBaseElement;
            delocalizer.ExportYarnElement(localizedYarnBaseElementData, out IYarnBaseElementData delocalizedOutBaseElementData);

            Microsoft.WindowsAPICodePack.Dialogs.CommonSaveFileDialog saveFileDialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonSaveFileDialog();

            string descriptionPrefix = "";
            string extension = "";
            switch (itemToSave.YarnElementViewModel.ElementKind)
            {
                case YarnElementKind.YarnType:
                    {
                        descriptionPrefix = TranslationManager.Translation["ComponentControls_CommonSaveFileDialog_YarnType"].ToString();
                        extension = ".syf";
                    }
                    break;
                case YarnElementKind.YarnTexture:
                    {
                        descriptionPrefix = TranslationManager.Translation["ComponentControls_CommonSaveFileDialog_YarnTexture"].ToString();
                        extension = ".sytf";
                    }
                    break;
            }

            // The filter and the default extension follow the element kind, ".syf" for types and
            // ".sytf" for textures; any other kind gets empty values.
            saveFileDialog.Filters.Add(new CommonFileDialogFilter(descriptionPrefix, "*" + extension));
            saveFileDialog.DefaultExtension = extension;
            // The suggested file name is the element name made safe for the Windows file system,
            // plus the kind's extension.
            saveFileDialog.DefaultFileName = delocalizedOutBaseElementData.MetaData.Name.MakeWindowsFileSystemCompatibleFilename() + extension;

            IStorageSchema latestSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            latestSchema.LoadLatestSchema();
            // The version list holds only the latest schema. The combo box is filled from it in
            // order, so the selected index maps straight back to an entry of versions.
            List<IStorageSchema> versions = new List<IStorageSchema> { latestSchema };
            Microsoft.WindowsAPICodePack.Dialogs.Controls.CommonFileDialogGroupBox groupBox =
                new Microsoft.WindowsAPICodePack.Dialogs.Controls.CommonFileDialogGroupBox("grp", Translation["CommonDialogs_FileVersion"].ToString());
            Microsoft.WindowsAPICodePack.Dialogs.Controls.CommonFileDialogComboBox comboBox = new Microsoft.WindowsAPICodePack.Dialogs.Controls.CommonFileDialogComboBox("cb1");

            foreach (IStorageSchema storageSchema in versions)
            {
                comboBox.Items.Add(new Microsoft.WindowsAPICodePack.Dialogs.Controls.CommonFileDialogComboBoxItem(storageSchema.SchemaVersion));
            }

            comboBox.SelectedIndex = 0;
            groupBox.Items.Add(comboBox);
            saveFileDialog.Controls.Add(groupBox);

            if (saveFileDialog.ShowDialog() == CommonFileDialogResult.Cancel)
            {
                return;
            }

            string fileName = saveFileDialog.FileName.Replace("*.", string.Empty);

            // The extension is appended when fileName equals its own extension-less file name,
            // e.g. "yarn" becomes "yarn.syf".
            if (fileName == Path.GetFileNameWithoutExtension(fileName))
            {
                fileName = fileName + extension;
            }

            // The firmware flag is set on the saved copy, and its stored name is taken from the
            // chosen file name.
            delocalizedOutBaseElementData.MetaData.IsFirmware = true;
            delocalizedOutBaseElementData.MetaData.Name = Path.GetFileNameWithoutExtension(fileName);
            IStorageSchema currStorageSchema = versions[comboBox.SelectedIndex];
            // Saved with the schema chosen in the dialog's combo box.
            delocalizedOutBaseElementData.SaveFile(fileName, currStorageSchema, true);
        }

        private void OnSaveAsCommandExecute(YarnElementItemWrapperViewModel itemToSave)
        {
            // Same steps as OnSaveAsFirmwareCommandExecute, except that the copy is not marked as
            // firmware.
            IDelocalizer delocalizer = DependencyInjectionFactory.GetInstance<IDelocalizer>();
            IYarnBaseElementData localizedYarnBaseElementData = itemToSave.YarnElementViewModel.YarnDataBaseElement;
            delocalizer.ExportYarnElement(localizedYarnBaseElementData, out IYarnBaseElementData delocalizedOutBaseElementData);

            Microsoft.WindowsAPICodePack.Dialogs.CommonSaveFileDialog saveFileDialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonSaveFileDialog();

            string descriptionPrefix = "";
            string extension = "";
            switch (itemToSave.YarnElementViewModel.ElementKind)
            {
                case YarnElementKind.YarnType:
                    {
                        descriptionPrefix = TranslationManager.Translation["ComponentControls_CommonSaveFileDialog_YarnType"].ToString();
                        extension = ".syf";
                    }
                    break;
                case YarnElementKind.YarnTexture:
                    {
                        descriptionPrefix = TranslationManager.Translation["ComponentControls_CommonSaveFileDialog_YarnTexture"].ToString();
                        extension = ".sytf";
                    }
                    break;
            }

            saveFileDialog.Filters.Add(new CommonFileDialogFilter(descriptionPrefix, "*" + extension));
            saveFileDialog.DefaultExtension = extension;
            saveFileDialog.DefaultFileName = delocalizedOutBaseElementData.MetaData.Name.MakeWindowsFileSystemCompatibleFilename() + extension;

            IStorageSchema latestSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            latestSchema.LoadLatestSchema();
            List<IStorageSchema> versions = new List<IStorageSchema> { latestSchema };
            Microsoft.WindowsAPICodePack.Dialogs.Controls.CommonFileDialogGroupBox groupBox =
                new Microsoft.WindowsAPICodePack.Dialogs.Controls.CommonFileDialogGroupBox("grp", Translation["CommonDialogs_FileVersion"].ToString());
            Microsoft.WindowsAPICodePack.Dialogs.Controls.CommonFileDialogComboBox comboBox = new Microsoft.WindowsAPICodePack.Dialogs.Controls.CommonFileDialogComboBox("cb1");

            foreach (IStorageSchema storageSchema in versions)
            {
                comboBox.Items.Add(new Microsoft.WindowsAPICodePack.Dialogs.Controls.CommonFileDialogComboBoxItem(storageSchema.SchemaVersion));
            }

            comboBox.SelectedIndex = 0;
            groupBox.Items.Add(comboBox);
            saveFileDialog.Controls.Add(groupBox);

            if (saveFileDialog.ShowDialog() == CommonFileDialogResult.Cancel)
            {
                return;
            }

            // Any "*." sequence is removed from the chosen path, and a bare name without extension
            // gets the kind's extension appended.
            string fileName = saveFileDialog.FileName.Replace("*.", string.Empty);

            if (fileName == Path.GetFileNameWithoutExtension(fileName))
            {
                fileName = fileName + extension;
            }

            delocalizedOutBaseElementData.MetaData.Name = Path.GetFileNameWithoutExtension(fileName);
            IStorageSchema currStorageSchema = versions[comboBox.SelectedIndex];
            delocalizedOutBaseElementData.SaveFile(fileName, currStorageSchema, true);
        }

        private void OnSelectAllCommandExecute()
        {
            // Only sets the flags on the wrappers; SelectedYarnElement is not changed here.
            _yarnElements.ForEach(itm => itm.IsSelected = true);
        }

        private void OnShowPreviewCommandExecute()
        {
            // Toggling goes through the property setter, so the new state is persisted and
            // IsToolTipVisible is notified.
            ShowPreview = !ShowPreview;
        }

        private bool OnShowToolTipCommandCanExecute(object obj)
        {
            if (obj is ICheckableCommandParameter param)
            {
                // Mirrors ShowNameInToolTip into the check mark; the command is always enabled.
                param.IsChecked = ShowNameInToolTip;
                param.Handled = true;
            }

            return true;
        }

        private void OnShowToolTipCommandExecute()
        {
            ShowNameInToolTip = !ShowNameInToolTip;
        }

        private bool OnStartRenameCommandCanExecute(YarnElementItemWrapperViewModel itemWrapper)
        {
            if (itemWrapper != null)
            {
                // Same rule as the property command: a non-null parameter and exactly one selected
                // item.
                return _yarnElements.Count(d => d.IsSelected) == 1;
            }

            return false;
        }

        private void OnStartRenameCommandExecute(YarnElementItemWrapperViewModel itemWrapper)
        {
            // Only switches the wrapper into renaming mode. While it is in that mode, the remove
            // command skips this item.
            itemWrapper.IsRenamingMode = true;
        }

        private void OnSwitchViewCommandExecute()
        {
            // Goes through ShowSmallVariant, so the layout choice is persisted.
            ShowSmallVariant = !ShowSmallVariant;
        }

        private void OnRemoveUnusedCommandExecute()
        {
        }

        private void SyncCollection(ICollection<YarnElementItemWrapperViewModel> observableCollection, NotifyCollectionChangedEventArgs e)
        {

            // Handles only Add and Remove; Reset, Replace and Move events change nothing in the
            // list.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (IYarnElementViewModel newItem in e.NewItems.OfType<IYarnElementViewModel>())
                        {
                            // Skips view models that already have a wrapper, so the constructor
                            // replay and a later Add of the same element do not create duplicates.
                            if (observableCollection.All(itm => itm.YarnElementViewModel != newItem))
                            {
                                YarnElementItemWrapperViewModel patternItemWrapper = new YarnElementItemWrapperViewModel(this, newItem);

                                // A new element with index 0 goes to the end: for example,
                                // existing indices 1, 2 and 5 give it 6. The first element of an
                                // empty list always gets 1, and any other non-zero index is kept.
                                if (newItem.YarnElementMetaDataViewModel.SortIndexForToolWindowsInProject == 0 && YarnElements.Any())
                                {
                                    ushort maxSortIndex = YarnElements.Max(x => x.YarnElementViewModel.YarnElementMetaDataViewModel.SortIndexForToolWindowsInProject);
                                    newItem.YarnElementMetaDataViewModel.SortIndexForToolWindowsInProject = ++maxSortIndex;
                                }
                                else if (!YarnElements.Any())
                                {
                                    newItem.YarnElementMetaDataViewModel.SortIndexForToolWindowsInProject = 1;
                                }

                                observableCollection.Add(patternItemWrapper);
                            }
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        if (e.OldItems != null)
                        {
                            foreach (IYarnElementViewModel oldItem in e.OldItems.OfType<IYarnElementViewModel>())
                            {
                                // Finds the wrapper whose view model is the removed element, by
                                // reference; elements that were never wrapped are ignored.
                                YarnElementItemWrapperViewModel itemToRemove =
                                     observableCollection.FirstOrDefault(itm => itm != null && itm.YarnElementViewModel == oldItem);

                                if (itemToRemove != null)
                                {
                                    observableCollection.Remove(itemToRemove);
                                }
                            }
                        }

                        // After every Remove event the remaining items are renumbered 1..n in
                        // their current index order. For example, removing index 2 from 1, 2, 3, 4
                        // leaves 1, 3, 4, which become 1, 2, 3.
                        IOrderedEnumerable<YarnElementItemWrapperViewModel> orderedKnittingElements = observableCollection.OrderBy(d => d.YarnElementViewModel.YarnElementMetaDataViewModel.SortIndexForToolWindowsInProject);
                        ushort newIndex = 1;
                        foreach (YarnElementItemWrapperViewModel fixedElement in orderedKnittingElements)
                        {
                            fixedElement.YarnElementViewModel.YarnElementMetaDataViewModel.SortIndexForToolWindowsInProject = newIndex++;
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// check for the given name, if there is already a yarn element with this name, name will be changed.
        /// </summary>
        /// <param name="originalName">Original name.</param>
        /// <returns> string that is assured to be unique in current YarnElementCollection </returns>
        private string ValidateNameFor(string originalName)
        {
            // A null or empty name is replaced by the translated default item name before the
            // uniqueness check.
            if (string.IsNullOrEmpty(originalName))
            {
                originalName = Translation["KnitExplorer_ItemName_CopyPasteDefaultItemName"].ToString();
            }

            int nameCount = 0;
            // The names are taken from the wrappers currently in the list. The comparison is
            // ordinal, so names that differ only in case count as different.
            List<string> existingNames = YarnElements.Select(itm => itm.YarnElementViewModel.YarnElementMetaDataViewModel.Name).ToList();

            string currentName = originalName;
            // Appends " (n)" with n counting up from 1 until the name is unused. For example, with
            // "Cotton" and "Cotton (1)" taken, the result is "Cotton (2)".
            while (existingNames.Contains(currentName))
            {
                nameCount++;
                currentName = originalName + " (" + nameCount + ")";
            }

            return currentName;
        }

        private void OnMultipleRenamingCommandExecute()
        {
            IMultipleRenamingDialog multipleRenamingDialog = DependencyInjectionFactory.GetInstance<IMultipleRenamingDialog>();
            // The dialog receives a snapshot list of the items selected at the moment it opens.
            multipleRenamingDialog.Init(SelectedItems);

            multipleRenamingDialog.DoModal(Application.Current.MainWindow, true);
        }

        internal void UpdateSelected()
        {
            // Exactly one selected item becomes SelectedYarnElement; zero or several selected
            // items reset it to null.
            int selectedCount = _yarnElements.Count(itm => itm.IsSelected);
            if (selectedCount > 1 || selectedCount == 0)
            {
                SelectedYarnElement = null;
                return;
            }

            SelectedYarnElement = _yarnElements.First(itm => itm.IsSelected);
        }

        #endregion
    }
}
