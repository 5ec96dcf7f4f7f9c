/*
 * Keeps one color selection in step across up to ten child color view models: yarn, magazine,
 * technical, plating, yarn carrier, multi-system, two yarn-carrier variants, definition and
 * placeholder. Callers set the Show flags, the sub-color switches and the global-status options,
 * then call Init. Init creates only the enabled children, gives them this object's commands and
 * subscribes to their ColorSelected events. A pick in any child flows through OnColorSelected into
 * SelectedColor, which highlights the matching element in every child and raises
 * SelectedColorChanged; when synchronized, changes to the global drawing attributes flow back the
 * same way. Palette and sub-color commands edit the shared color table, and Cleanup detaches what
 * Init attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Phx.Components.UI.VmControls.Common.ColorSelection;
using Phx.Components.UI.VmControls.Common.ColorSelection.ColorSelectionParts.Placeholder;
using Phx.Components.UI.VmControls.Common.ColorSelection.MultiSystem;
using Phx.Components.UI.VmControls.Common.ColorSelection.Pattern;
using Phx.Components.UI.VmControls.Common.ColorSelection.Plating;
using Phx.Components.UI.VmControls.Common.ColorSelection.YarnCarrier;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Extensions;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.IO;

namespace Phx.Components.UI.VmControls.Common.NewColorSelection
{
    /// <summary>
    /// Every child view model property may be null, because Init creates only the children whose
    /// Show flag is set. For that reason every member that walks the children checks each one for
    /// null first.
    /// </summary>
    public class ColorSelectionViewModel : BindingBase, ICleanup, IRepositoryBase, IRepositoryDisplayName,
        IRepositoryBindingBase, INotifyPropertyChanged, IRepositoryItem, IHotkeyConfigurationColorPicker,
        IHotKeyMouseOverClient
    {
        private ColorElementItem deleteColorItem;
        /// <summary>
        /// Names the global drawing attribute entry this picker reads, toggles and removes. The
        /// constructor sets it to Color, and Init passes it on to every child it creates.
        /// </summary>
        private DrawingAttributeKind drawingAttributeKindInGlobalStatus;
        /// <summary>
        /// Holds the keys whose elements should be hidden. It stays null until HiddenColors is
        /// assigned, and SetItemVisibility reads it for every item.
        /// </summary>
        private IList<Key16> hiddenColors;
        private Boolean isDropDownOpen;
        /// <summary>
        /// Set only at the end of the project-based Init, which returns at once when it is already
        /// true. The table-based Init neither reads nor sets it.
        /// </summary>
        private Boolean isInitialized;
        /// <summary>
        /// Backing field of SelectedColor. SetSelectedKey writes it directly so that
        /// SelectedColorChanged is not raised.
        /// </summary>
        private ITableItemRefColor selectedColor;
        private ColorElementItem selectedColorItem;
        private Boolean showAllYarnCarrier;
        private Boolean showDefinitionColor;
        private Boolean showPlaceholderColor;
        private Boolean showEmptyColor;
        private Boolean showEmptyColorAsText;
        private Boolean showMagazineColor;
        private Boolean showMultiSystemColor;
        private Boolean showMultiSystemYarnCarrierColor;
        private Boolean showOpenMultiSystemColorToolWindow;
        private Boolean showOpenPlatingColorToolWindow;
        private Boolean showPlatingColor;
        private Boolean showPlatingYarnCarrierColor;
        private Boolean showTechnicalColor;
        private Boolean showYarnCarrierColor;
        private Boolean showYarnCarrierShowAllCheckBox;
        private Boolean showYarnColor;
        /// <summary>
        /// When true, the four expansion properties read and write shared InterProcessData values
        /// instead of the local expansion fields below.
        /// </summary>
        private Boolean useExpandedInfosFromGlobalSettings;
        private Boolean showColorPaletteCommands;
        /// <summary>
        /// Holds the subscriptions of the SelectedColorChanged event. Adding, removing, firing and
        /// clearing handlers all go through this object.
        /// </summary>
        private UiWeakEvent selectedColorChangedWeakEvent = new UiWeakEvent();
        /// <summary>
        /// Both sub-color switches default to true, and SetInitValues copies their current values
        /// to every child Init creates.
        /// </summary>
        private Boolean canCreateSubColors = true;
        private Boolean canSelectSubColors = true;
        /// <summary>
        /// Translation key that DeleteColorText looks up. An empty key makes the text empty.
        /// </summary>
        private String deleteColorTextResource = "EmptyColorTextColorTool";
        /// <summary>
        /// The four local expansion flags start out expanded. They are used only while
        /// UseExpandedInfosFromGlobalSettings is false.
        /// </summary>
        private Boolean isMagazineColorExpanded = true;
        private Boolean isTechnicColorExpanded = true;
        private Boolean isYarnCarrierColorExpanded = true;
        private Boolean isYarnColorExpanded = true;
        private Boolean showButtonAreaGrid = true;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorSelectionViewModel" /> class.
        /// </summary>
        public ColorSelectionViewModel()
        {
            // The default kind Color is the same kind OnGlobalStateChange reacts to. Callers can
            // change it before Init, which hands the value to each child.
            DrawingAttributeKindInGlobalStatus = DrawingAttributeKind.Color;
            // SetInitValues gives the open-details and select commands to every child. The other
            // item commands broadcast to all children, and each child acts only if it owns the
            // item.
            OpenDetailsCommand = new ActionCommand<ColorElementItem>(OnOpenDetailsCommandExecute);
            SelectColorCommand = new ActionCommand<ColorElementItem>(OnSelectColorCommandExecute);
            SelectMainColorCommand = new ActionCommand<ColorElementItem>(OnSelectMainColorCommandExecute);
            SelectSubColorCommand = new ActionCommand<ColorElementItem>(OnSelectSubColorCommandExecute);
            // This command is enabled only while the color table still has a free sub key for the
            // item's active key.
            CreateAndSelectSubColorCommand =
                new ActionCommand<ColorElementItem>(OnCreateAndSelectSubColorCommandExecute,
                    OnCreateAndSelectSubColorCommandCanExecute);
            ChangeColorCommand = new ActionCommand<ITableItemColorViewModel>(OnChangeColorCommandExecute);
            // This command is enabled only while the item's main color has unreferenced sub
            // colors. The execute method applies the same filter.
            DeleteUnusedSubColorsCommand =
                new ActionCommand<ColorElementItem>(OnDeleteUnusedSubColorsCommandExecute,
                    OnDeleteUnusedSubColorsCommandCanExecute);
            // Resolved once here. It serves the tool window toggle commands and the two ToolWindow
            // properties.
            ApplicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
            // The ribbon commands carry only translation keys and image resource keys. Labels and
            // icons are resolved from those keys elsewhere.
            ShowPlatingColorCommand = new ActionRibbonCommand(OnShowPlatingColorCommandExecute)
            {
                LabelTranslationKey = "ShowTablePlatingColorRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowTablePlatingColorRibbonCommandTooltip",
                ImageSourceSmallKey = "PlatingColorBase16",
                ImageSourceLargeKey = "PlatingColorBase16"
            };

            ShowMultiSystemColorCommand =
                new ActionRibbonCommand(OnShowMultiSystemColorCommandExecute)
                {
                    LabelTranslationKey = "ShowTableMultiSystemColorRibbonCommand",
                    ScreenTipDescriptionTranslationKey = "ShowTableMultiSystemColorRibbonCommandTooltip",
                    ImageSourceSmallKey = "MultiSystemColorBase16",
                    ImageSourceLargeKey = "MultiSystemColorBase16"
                };

            // The load, save and reset palette commands all work on TableColorViewModel.DataTable,
            // so Init must have set it before any of them runs.
            LoadColorPaletteCommand =
                new ActionRibbonCommand(OnLoadColorPaletteCommandExecute)
                {
                    ImageSourceLargeKey = "FileOpen32",
                    ImageSourceSmallKey = "FileOpen16",
                    LabelTranslationKey = "LoadColorPaletteCommand_Label",
                    ScreenTipDescriptionTranslationKey = "LoadColorPaletteCommand_ScreenTipDescription",
                    ScreenTipHeaderTranslationKey = "LoadColorPaletteCommand_ScreenTipHeader",
                };
            SaveColorPaletteCommand =
                new ActionRibbonCommand(OnSaveColorPaletteCommandExecute)
                {
                    ImageSourceLargeKey = "FileSave32",
                    ImageSourceSmallKey = "FileSave16",
                    LabelTranslationKey = "SaveColorPaletteCommand_Label",
                    ScreenTipDescriptionTranslationKey = "SaveColorPaletteCommand_ScreenTipDescription",
                    ScreenTipHeaderTranslationKey = "SaveColorPaletteCommand_ScreenTipHeader",
                };
            ResetColorPaletteCommand =
                new ActionRibbonCommand(OnResetColorPaletteCommandExecute)
                {
                    ImageSourceLargeKey = "ResetToolOption16",
                    ImageSourceSmallKey = "ResetToolOption16",
                    LabelTranslationKey = "ResetColorPaletteCommand_Label",
                    ScreenTipDescriptionTranslationKey = "ResetColorPaletteCommand_ScreenTipDescription",
                    ScreenTipHeaderTranslationKey = "ResetColorPaletteCommand_ScreenTipHeader",
                };
        }

        #endregion

        #region Public Properties

        public Boolean CanCreateSubColors
        {
            get => canCreateSubColors;
            // Pushes the new value to every child that already exists. Children created later get
            // the value through SetInitValues, so this can be set before or after Init. Definition
            // and placeholder children receive it only through SetInitValues.
            set
            {
                if (CanCreateSubColors == value)
                    return;

                canCreateSubColors = value;
                if (YarnColorControlViewModel != null) YarnColorControlViewModel.CanCreateSubColors = value;
                if (MagazineColorControlViewModel != null)
                    MagazineColorControlViewModel.CanCreateSubColors = value;
                if (TechnicalColorControlViewModel != null)
                    TechnicalColorControlViewModel.CanCreateSubColors = value;
                if (MultiSystemColorControlViewModel != null)
                    MultiSystemColorControlViewModel.CanCreateSubColors = value;
                if (PlatingColorViewModel != null) PlatingColorViewModel.CanCreateSubColors = value;
                if (YarnCarrierColorControlViewModel != null)
                    YarnCarrierColorControlViewModel.CanCreateSubColors = value;
                if (MultiSystemYarnCarrierControlViewModel != null)
                    MultiSystemYarnCarrierControlViewModel.CanCreateSubColors = value;
                if (PlatingYarnCarrierControlViewModel != null)
                    PlatingYarnCarrierControlViewModel.CanCreateSubColors = value;
                OnAutoPropertyChanged(nameof(CanCreateSubColors));
            }
        }

        public Boolean CanSelectSubColors
        {
            get => canSelectSubColors;
            // Uses the same forwarding rule as CanCreateSubColors: existing children are updated
            // here, and later ones through SetInitValues.
            set
            {
                if (CanSelectSubColors == value)
                    return;

                canSelectSubColors = value;

                if (YarnColorControlViewModel != null) YarnColorControlViewModel.CanSelectSubColors = value;
                if (MagazineColorControlViewModel != null) MagazineColorControlViewModel.CanSelectSubColors = value;
                if (TechnicalColorControlViewModel != null) TechnicalColorControlViewModel.CanSelectSubColors = value;
                if (MultiSystemColorControlViewModel != null)
                    MultiSystemColorControlViewModel.CanSelectSubColors = value;
                if (PlatingColorViewModel != null) PlatingColorViewModel.CanSelectSubColors = value;
                if (YarnCarrierColorControlViewModel != null)
                    YarnCarrierColorControlViewModel.CanSelectSubColors = value;
                if (MultiSystemYarnCarrierControlViewModel != null)
                    MultiSystemYarnCarrierControlViewModel.CanSelectSubColors = value;
                if (PlatingYarnCarrierControlViewModel != null)
                    PlatingYarnCarrierControlViewModel.CanSelectSubColors = value;


                OnAutoPropertyChanged(nameof(CanSelectSubColors));
            }
        }

        public ActionCommand<ITableItemColorViewModel> ChangeColorCommand { get; }

        public ActionCommand<ColorElementItem> CreateAndSelectSubColorCommand { get; }

        /// <summary>
        /// Gets or sets the definition color control view model.
        /// </summary>
        /// <value>The definition color control view model.</value>
        public DefinitionColorControlViewModel DefinitionColorControlViewModel { get; private set; }

        /// <summary>
        /// Gets or sets the Placeholder color control view model.
        /// </summary>
        /// <value>The Placeholder color control view model.</value>
        public PlaceholderColorControlViewModel PlaceholderColorControlViewModel { get; private set; }

        /// <summary>
        /// Set by Init to the element for the empty color, built around the table entry with key 0.
        /// Selection and reset treat it like one more one-item list.
        /// </summary>
        public ColorElementItem DeleteColorItem
        {
            get => deleteColorItem;
            set
            {
                if (DeleteColorItem == value)
                    return;

                deleteColorItem = value;
                OnAutoPropertyChanged(nameof(DeleteColorItem));
            }
        }

        /// <summary>
        /// Re-evaluated on each read. A null or empty resource key gives an empty string; otherwise
        /// the key is looked up in Translation, so a language change alters the text.
        /// </summary>
        public String DeleteColorText =>
            string.IsNullOrEmpty(DeleteColorTextResource)
                ? string.Empty
                : Translation[DeleteColorTextResource].ToString();

        public String DeleteColorTextResource
        {
            get => deleteColorTextResource;
            set
            {
                if (DeleteColorTextResource == value)
                    return;

                deleteColorTextResource = value;
                // Only the derived DeleteColorText is announced, because it is the displayed
                // value. DeleteColorTextResource itself raises no change.
                OnPropertyChanged(() => DeleteColorText);
            }
        }

        public ActionCommand<ColorElementItem> DeleteUnusedSubColorsCommand { get; }


        public DrawingAttributeKind DrawingAttributeKindInGlobalStatus
        {
            get => drawingAttributeKindInGlobalStatus;
            set
            {
                if (drawingAttributeKindInGlobalStatus == value)
                    return;

                drawingAttributeKindInGlobalStatus = value;
                OnAutoPropertyChanged(nameof(DrawingAttributeKindInGlobalStatus));
            }
        }

        public IList<Key16> HiddenColors
        {
            get => hiddenColors;
            // The order matters here. First every item in every existing child is made visible,
            // which undoes the old hidden set. Then the new list is stored and applied item by
            // item through SetItemVisibility. No change is raised for HiddenColors itself.
            // Assigning the same list instance again returns early, so edits made inside that list
            // are not re-applied.
            set
            {
                if (HiddenColors == value)
                    return;

                UpdateHiddenColors(allVisible: true);

                hiddenColors = value;

                UpdateHiddenColors();
            }
        }

        /// <summary>
        /// Closed by OnColorSelected and by selecting the empty color, so the drop-down shuts after
        /// any pick.
        /// </summary>
        public Boolean IsDropDownOpen
        {
            get => isDropDownOpen;
            set
            {
                if (IsDropDownOpen == value)
                    return;

                isDropDownOpen = value;
                OnAutoPropertyChanged(nameof(IsDropDownOpen));
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether the magazine color selection is expanded
        /// </summary>
        /// <value><c>true</c> if expanded; otherwise, <c>false</c>.</value>
        public Boolean IsMagazineColorExpanded
        {
            // The value comes from the shared InterProcessData when
            // UseExpandedInfosFromGlobalSettings is true, and from the local field otherwise. The
            // setter writes to the same source, so the two stored values never mix.
            get
            {
                if (UseExpandedInfosFromGlobalSettings)
                    return InterProcessData.GetIsColorSelectionMagazinColorsExpanded();
                return isMagazineColorExpanded;
            }

            // This setter has no equality guard, so every assignment raises a change notification,
            // even an unchanged one.
            set
            {
                if (UseExpandedInfosFromGlobalSettings)
                    InterProcessData.SetIsColorSelectionMagazinColorsExpanded(value);
                else
                    isMagazineColorExpanded = value;
                OnAutoPropertyChanged(nameof(IsMagazineColorExpanded));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the technic color selection is expanded
        /// </summary>
        /// <value><c>true</c> if expanded; otherwise, <c>false</c>.</value>
        public Boolean IsTechnicColorExpanded
        {
            // Uses the same shared-or-local rule as the magazine expansion, backed by the technic
            // entry in InterProcessData.
            get
            {
                if (UseExpandedInfosFromGlobalSettings)
                    return InterProcessData.GetIsColorSelectionTechnicColorsExpanded();
                return isTechnicColorExpanded;
            }

            set
            {
                if (UseExpandedInfosFromGlobalSettings)
                    InterProcessData.SetIsColorSelectionTechnicColorsExpanded(value);
                else
                    isTechnicColorExpanded = value;

                OnAutoPropertyChanged(nameof(IsTechnicColorExpanded));
            }
        }

        /// <summary>
        /// Must be set before Init. Init passes it to every child and subscribes to global drawing
        /// attribute changes only when it is true. The empty-color selection also toggles the
        /// global attribute only when it is true.
        /// </summary>
        public Boolean IsWithGlobalStatusSynchronized { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the yarn carrier color selection is expanded
        /// </summary>
        /// <value><c>true</c> if expanded; otherwise, <c>false</c>.</value>
        public Boolean IsYarnCarrierColorExpanded
        {
            // Uses the same shared-or-local rule as the other expansion properties, backed by the
            // yarn carrier entry.
            get
            {
                if (UseExpandedInfosFromGlobalSettings)
                    return InterProcessData.GetIsColorSelectionYarnCarrierColorsExpanded();
                return isYarnCarrierColorExpanded;
            }

            set
            {
                if (UseExpandedInfosFromGlobalSettings)
                    InterProcessData.SetIsColorSelectionYarnCarrierColorsExpanded(value);
                else
                    isYarnCarrierColorExpanded = value;

                OnAutoPropertyChanged(nameof(IsYarnCarrierColorExpanded));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the yarn color selection is expanded
        /// </summary>
        /// <value><c>true</c> if expanded; otherwise, <c>false</c>.</value>
        public Boolean IsYarnColorExpanded
        {
            // Uses the same shared-or-local rule as the other expansion properties, backed by the
            // yarn entry.
            get
            {
                if (UseExpandedInfosFromGlobalSettings)
                    return InterProcessData.GetIsColorSelectionYarnColorsExpanded();


                return isYarnColorExpanded;
            }

            set
            {
                if (UseExpandedInfosFromGlobalSettings)
                    InterProcessData.SetIsColorSelectionYarnColorsExpanded(value);
                else
                    isYarnColorExpanded = value;

                OnAutoPropertyChanged(nameof(IsYarnColorExpanded));
            }
        }

        /// <summary>
        /// Stays null until Init creates it, which happens only when ShowMagazineColor is set. Init
        /// never clears a child it skips.
        /// </summary>
        [CanBeNull]
        public MagazineColorControlViewModel MagazineColorControlViewModel { get; set; }

        [CanBeNull]
        public MultiSystemColorControlViewModel MultiSystemColorControlViewModel { get; set; }

        [CanBeNull]
        public MultiSystemYarnCarrierControlViewModel MultiSystemYarnCarrierControlViewModel { get; set; }

        public ActionCommand<ColorElementItem> OpenDetailsCommand { get; }

        [CanBeNull]
        public PlatingColorControlViewModel PlatingColorViewModel { get; set; }

        [CanBeNull]
        public PlatingYarnCarrierControlViewModel PlatingYarnCarrierControlViewModel { get; set; }

        public ActionCommand<ColorElementItem> SelectColorCommand { get; }

        public ITableItemRefColor SelectedColor
        {
            get => selectedColor;
            set
            {
                // The first assignment is always accepted. After that, a value is taken only when
                // its key differs from the current one; in that case SelectedColor and SelectedKey
                // are announced and the matching element is highlighted in every child. The
                // value's Key is read on both paths, so a non-null value is expected.
                if (SelectedColor == null)
                {
                    selectedColor = value;

                    OnAutoPropertyChanged(nameof(SelectedColor));
                    OnPropertyChanged(() => SelectedKey);
                    SelectColorElementItem(value.Key);
                }
                else
                {
                    if (!(SelectedColor.Key.Equals(value.Key)))
                    {
                        selectedColor = value;

                        OnAutoPropertyChanged(nameof(SelectedColor));
                        OnPropertyChanged(() => SelectedKey);
                        SelectColorElementItem(value.Key);
                    }
                }

                // Fires on every assignment, even when the key did not change and nothing was
                // stored. It always carries the current SelectedKey.
                OnSelectedColorChanged(SelectedKey);
            }
        }

        /// <summary>
        /// Gets or sets the selected color item.
        /// </summary>
        /// <value>The selected color item.</value>
        public ColorElementItem SelectedColorItem
        {
            get => selectedColorItem;
            set
            {
                if (SelectedColorItem == value)
                    return;

                selectedColorItem = value;
                OnAutoPropertyChanged(nameof(SelectedColorItem));
            }
        }

        public Key16 SelectedKey
        {
            // Returns Key16.Empty while nothing has been selected.
            get => SelectedColor == null ? Key16.Empty : SelectedColor.Key;
            set
            {
                // A key is accepted only if the color table contains it, and unknown keys are
                // ignored silently. The assignment goes through SelectedColor, so it highlights
                // the element and fires SelectedColorChanged. The same key is accepted again only
                // while nothing is selected.
                if (!SelectedKey.Equals(value) || SelectedColor == null)
                    if (TableColorViewModel.DataTable.ContainsKey(value))
                        SelectedColor = TableColorViewModel.DataTable[value];
            }
        }

        public ActionCommand<ColorElementItem> SelectMainColorCommand { get; }

        /// <summary>
        /// When true, SetItemVisibility skips the current-machine check for yarn carrier elements,
        /// so carriers that are invalid for the machine stay visible.
        /// </summary>
        public Boolean IsUsedInSearchAndReplace { get; set; }

        public ActionCommand<ColorElementItem> SelectSubColorCommand { get; }

        public Boolean ShowAllYarnCarrier
        {
            get => showAllYarnCarrier;
            set
            {
                if (ShowAllYarnCarrier == value)
                    return;

                showAllYarnCarrier = value;
                OnAutoPropertyChanged(nameof(ShowAllYarnCarrier));
            }
        }

        /// <summary>
        /// Like the other Show flags for child lists, only Init reads this. Changing it after Init
        /// neither creates nor removes the child.
        /// </summary>
        public Boolean ShowDefinitionColor
        {
            get => showDefinitionColor;
            set
            {
                if (ShowDefinitionColor == value)
                    return;

                showDefinitionColor = value;
                OnAutoPropertyChanged(nameof(ShowDefinitionColor));
            }
        }

        public Boolean ShowPlaceholderColor
        {
            get => showPlaceholderColor;
            set
            {
                if (ShowPlaceholderColor == value)
                    return;

                showPlaceholderColor = value;
                OnAutoPropertyChanged(nameof(ShowPlaceholderColor));
            }
        }

        /// <summary>
        /// Together with ShowEmptyColorAsText, this decides whether Init builds DeleteColorItem.
        /// </summary>
        public Boolean ShowEmptyColor
        {
            get => showEmptyColor;
            set
            {
                if (ShowEmptyColor == value)
                    return;

                showEmptyColor = value;
                OnAutoPropertyChanged(nameof(ShowEmptyColor));
            }
        }

        public Boolean ShowColorPaletteCommands
        {
            get => showColorPaletteCommands;
            set
            {
                if (ShowColorPaletteCommands == value)
                    return;

                showColorPaletteCommands = value;
                OnAutoPropertyChanged(nameof(ShowColorPaletteCommands));
            }
        }

        public Boolean ShowEmptyColorAsText
        {
            get => showEmptyColorAsText;
            set
            {
                if (ShowEmptyColorAsText == value)
                    return;

                showEmptyColorAsText = value;
                OnAutoPropertyChanged(nameof(ShowEmptyColorAsText));
            }
        }

        public Boolean ShowMagazineColor
        {
            get => showMagazineColor;
            set
            {
                if (ShowMagazineColor == value)
                    return;

                showMagazineColor = value;
                OnAutoPropertyChanged(nameof(ShowMagazineColor));
            }
        }

        public Boolean ShowMultiSystemColor
        {
            get => showMultiSystemColor;
            set
            {
                if (ShowMultiSystemColor == value)
                    return;

                showMultiSystemColor = value;
                OnAutoPropertyChanged(nameof(ShowMultiSystemColor));
            }
        }

        public ActionRibbonCommand ShowMultiSystemColorCommand { get; }

        public Boolean ShowMultiSystemYarnCarrierColor
        {
            get => showMultiSystemYarnCarrierColor;
            set
            {
                if (ShowMultiSystemYarnCarrierColor == value)
                    return;

                showMultiSystemYarnCarrierColor = value;
                OnAutoPropertyChanged(nameof(ShowMultiSystemYarnCarrierColor));
            }
        }

        public Boolean ShowOpenMultiSystemColorToolWindow
        {
            // True only when requested and the tool window view model exists. The setter compares
            // against the raw field, so a raised change may leave the effective value unchanged.
            get => showOpenMultiSystemColorToolWindow && ToolWindowMultiSystemColorViewModel != null;
            set
            {
                if (showOpenMultiSystemColorToolWindow == value)
                    return;

                showOpenMultiSystemColorToolWindow = value;
                OnAutoPropertyChanged(nameof(ShowOpenMultiSystemColorToolWindow));
            }
        }

        public Boolean ShowOpenPlatingColorToolWindow
        {
            // Uses the same rule as the multi-system flag: true only when requested and the
            // plating tool window view model exists.
            get => showOpenPlatingColorToolWindow && ToolWindowPlatingColorViewModel != null;
            set
            {
                if (showOpenPlatingColorToolWindow == value)
                    return;

                showOpenPlatingColorToolWindow = value;
                OnAutoPropertyChanged(nameof(ShowOpenPlatingColorToolWindow));
            }
        }

        public Boolean ShowPlatingColor
        {
            get => showPlatingColor;
            set
            {
                if (ShowPlatingColor == value)
                    return;

                showPlatingColor = value;
                OnAutoPropertyChanged(nameof(ShowPlatingColor));
            }
        }

        public ActionRibbonCommand ShowPlatingColorCommand { get; }

        public ActionRibbonCommand LoadColorPaletteCommand { get; }

        public ActionRibbonCommand SaveColorPaletteCommand { get; }

        public ActionRibbonCommand ResetColorPaletteCommand { get; }

        public Boolean ShowPlatingYarnCarrierColor
        {
            get => showPlatingYarnCarrierColor;
            set
            {
                if (ShowPlatingYarnCarrierColor == value)
                    return;

                showPlatingYarnCarrierColor = value;
                OnAutoPropertyChanged(nameof(ShowPlatingYarnCarrierColor));
            }
        }

        public Boolean ShowTechnicalColor
        {
            get => showTechnicalColor;
            set
            {
                if (ShowTechnicalColor == value)
                    return;

                showTechnicalColor = value;
                OnAutoPropertyChanged(nameof(ShowTechnicalColor));
            }
        }

        public Boolean ShowYarnCarrierColor
        {
            get => showYarnCarrierColor;
            set
            {
                if (ShowYarnCarrierColor == value)
                    return;

                showYarnCarrierColor = value;
                OnAutoPropertyChanged(nameof(ShowYarnCarrierColor));
            }
        }

        public Boolean ShowYarnCarrierShowAllCheckBox
        {
            get => showYarnCarrierShowAllCheckBox;
            set
            {
                if (ShowYarnCarrierShowAllCheckBox == value)
                    return;

                showYarnCarrierShowAllCheckBox = value;
                OnAutoPropertyChanged(nameof(ShowYarnCarrierShowAllCheckBox));
            }
        }

        public Boolean ShowButtonAreaGrid
        {
            get => showButtonAreaGrid;
            set
            {
                if (ShowButtonAreaGrid == value)
                    return;

                showButtonAreaGrid = value;
                OnAutoPropertyChanged(nameof(ShowButtonAreaGrid));
            }
        }

        public Boolean ShowYarnColor
        {
            get => showYarnColor;
            set
            {
                if (ShowYarnColor == value)
                    return;

                showYarnColor = value;
                OnAutoPropertyChanged(nameof(ShowYarnColor));
            }
        }

        /// <summary>
        /// Set by either Init overload. Selection by key, sub-color creation and deletion, and the
        /// palette commands all read its DataTable or Items.
        /// </summary>
        public ITableColorViewModel TableColorViewModel { get; set; }

        [CanBeNull]
        public TechnicalColorControlViewModel TechnicalColorControlViewModel { get; set; }

        /// <summary>
        /// Null whenever the application service or its tool window manager is missing.
        /// </summary>
        public IToolWindowMultiSystemColorViewModel ToolWindowMultiSystemColorViewModel =>
            ApplicationService?.ToolWindowManagerService?.ToolWindowMultiSystemColorViewModel;

        public IToolWindowPlatingColorViewModel ToolWindowPlatingColorViewModel =>
            ApplicationService?.ToolWindowManagerService?.ToolWindowPlatingColorViewModel;

        public Boolean UseExpandedInfosFromGlobalSettings
        {
            get => useExpandedInfosFromGlobalSettings;
            set
            {
                // Switching the source changes what all four expansion getters return, so all four
                // are announced. The stored local and shared values are left untouched.
                if (UseExpandedInfosFromGlobalSettings == value)
                    return;

                useExpandedInfosFromGlobalSettings = value;

                OnPropertyChanged(() => IsYarnColorExpanded);
                OnPropertyChanged(() => IsMagazineColorExpanded);
                OnPropertyChanged(() => IsTechnicColorExpanded);
                OnPropertyChanged(() => IsYarnCarrierColorExpanded);
            }
        }

        [CanBeNull]
        public YarnCarrierColorControlViewModel YarnCarrierColorControlViewModel { get; set; }

        [CanBeNull]
        public YarnColorControlViewModel YarnColorControlViewModel { get; set; }

        #endregion

        #region Private Properties


        private IApplicationService ApplicationService { get; }

        /// <summary>
        /// Resolved in both Init overloads. Cleanup, sub-color deletion, the empty-color selection
        /// and the global state handler all use it, so Init must have run before any of them.
        /// </summary>
        private IGlobalStatus GlobalStatus { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Mirrors Init. It detaches OnColorSelected from each existing child and calls that
        /// child's Cleanup, then removes the global drawing attribute handler.
        /// </summary>
        public void Cleanup()
        {
            if (YarnColorControlViewModel != null)
            {
                YarnColorControlViewModel.ColorSelected -= OnColorSelected;
                YarnColorControlViewModel.Cleanup();
            }

            if (MagazineColorControlViewModel != null)
            {
                MagazineColorControlViewModel.ColorSelected -= OnColorSelected;
                MagazineColorControlViewModel.Cleanup();
            }

            if (TechnicalColorControlViewModel != null)
            {
                TechnicalColorControlViewModel.ColorSelected -= OnColorSelected;
                TechnicalColorControlViewModel.Cleanup();
            }

            if (PlatingColorViewModel != null)
            {
                PlatingColorViewModel.ColorSelected -= OnColorSelected;
                PlatingColorViewModel.Cleanup();
            }

            if (YarnCarrierColorControlViewModel != null)
            {
                YarnCarrierColorControlViewModel.ColorSelected -= OnColorSelected;
                YarnCarrierColorControlViewModel.Cleanup();
            }

            if (MultiSystemColorControlViewModel != null)
            {
                MultiSystemColorControlViewModel.ColorSelected -= OnColorSelected;
                MultiSystemColorControlViewModel.Cleanup();
            }

            if (MultiSystemYarnCarrierControlViewModel != null)
            {
                MultiSystemYarnCarrierControlViewModel.ColorSelected -= OnColorSelected;
                MultiSystemYarnCarrierControlViewModel.Cleanup();
            }

            if (PlatingYarnCarrierControlViewModel != null)
            {
                PlatingYarnCarrierControlViewModel.ColorSelected -= OnColorSelected;
                PlatingYarnCarrierControlViewModel.Cleanup();
            }

            if (DefinitionColorControlViewModel != null)
            {
                DefinitionColorControlViewModel.ColorSelected -= OnColorSelected;
                DefinitionColorControlViewModel.Cleanup();
            }

            if (PlaceholderColorControlViewModel != null)
            {
                PlaceholderColorControlViewModel.ColorSelected -= OnColorSelected;
                PlaceholderColorControlViewModel.Cleanup();
            }

            GlobalStatus.DrawingAttributes.Changed -= OnGlobalStateChange;
        }


        public Boolean HandleHotKey(KeyEventArgs e)
        {
            // Only the ColorPicker hotkey action is handled, and its result is whatever
            // HandlePickColor returns. Any other key returns false.
            if (HotkeyConfiguration.GetHotKeyAction(this, e) == HotkeyActions.ColorPicker)
            {
                return ColorElement.HandlePickColor();
            }

            return false;
        }

        /// <summary>
        ///     Event raised when [selected color changed].
        /// </summary>
        public event EventHandler<EventArgs<Key16>> SelectedColorChanged
        {
            add => selectedColorChangedWeakEvent.Add(value);
            remove => selectedColorChangedWeakEvent.Remove(value);
        }

        /// <summary>
        /// Applies the same acceptance rules as the SelectedKey setter, but writes the backing
        /// field directly. It announces SelectedColor, SelectedKey and SelectedColorItem and
        /// highlights the element, yet it never raises SelectedColorChanged, so subscribers are not
        /// notified.
        /// </summary>
        public void SetSelectedKey(Key16 key)
        {
            if (TableColorViewModel.DataTable.ContainsKey(key))
                if (!SelectedKey.Equals(key) || selectedColor == null)
                {
                    var newColor = TableColorViewModel.DataTable[key];
                    selectedColor = newColor;

                    OnPropertyChanged(() => SelectedColor);
                    OnPropertyChanged(() => SelectedKey);
                    OnPropertyChanged(() => SelectedColorItem);

                    SelectColorElementItem(SelectedKey);
                }
        }

        /// <summary>
        /// Skips children that are absent or do not contain the item, so only the owning child runs
        /// its own create-and-select command.
        /// </summary>
        private static void CreateAndSelectSubColor<T>(ColorBaseViewModel<T> viewModel,
            ColorElementItem colorElementItem) where T : ColorElementItem
        {
            if (viewModel == null || !viewModel.Items.Contains(colorElementItem))
                return;

            viewModel.CreateAndSelectSubColorCommand.Execute(colorElementItem);
        }


        /// <summary>
        /// Searches the table items linearly and returns null when no item has the key.
        /// </summary>
        private ITableItemColorViewModel GetColorItemViewModelByKey(Key16 key)
        {
            return TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(key));
        }

        private static void OnChangeColorCommandExecute(ITableItemColorViewModel colorItem)
        {
            // Opens the modal color dialog preset with the item's color. On OK, the item's own
            // table becomes the active data contract while the new color is written inside a
            // transaction unit, and the previous contract is restored afterwards. The dialog is
            // cleaned up even when no item was passed.
            var colorSelectionDialog = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
            if (colorItem != null)
            {
                colorSelectionDialog.SelectedColor = colorItem.ItemColor.Color;
                colorSelectionDialog.DoModal(Application.Current.MainWindow, true);
                if (colorSelectionDialog.ExitState == DialogExitState.Ok)
                {
                    var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
                    var activeDataContractOld = transactionManager.ActiveDataContract;
                    transactionManager.ActiveDataContract = colorItem.TableColorViewModel.DataTable;
                    using (new TransactionUnit(TransactionId.ViewModelChangeActiveColor))
                    {
                        colorItem.ItemColor = new DataColor(colorSelectionDialog.SelectedColor);
                    }

                    transactionManager.ActiveDataContract = activeDataContractOld;
                }
            }

            colorSelectionDialog.Cleanup();
        }


        private void OnColorSelected(object sender, ColorElementItem e)
        {
            // Handles ColorSelected from every child. The selection becomes the picked element's
            // active item, which may be its main or a sub entry. Going through SelectedColor also
            // re-highlights that key in all children; then the element is marked and the drop-down
            // closes.
            SelectedColor = e.ActiveItem.DataItem;
            e.IsSelected = true;
            IsDropDownOpen = false;
        }

        private Boolean OnCreateAndSelectSubColorCommandCanExecute(ColorElementItem colorElementItem)
        {
            // GetNextFreeSubKey returns Key16.Empty when the main color has no free sub slot, and
            // in that case the command is disabled.
            return !TableColorViewModel.DataTable.GetNextFreeSubKey(colorElementItem.ActiveItem.Key)
                .Equals(Key16.Empty);
        }


        private void OnCreateAndSelectSubColorCommandExecute(ColorElementItem colorElementItem)
        {
            // Broadcasts to the eight list children, and CreateAndSelectSubColor lets only the
            // owner act. Definition and placeholder children are not asked.
            CreateAndSelectSubColor(YarnColorControlViewModel, colorElementItem);
            CreateAndSelectSubColor(MagazineColorControlViewModel, colorElementItem);
            CreateAndSelectSubColor(TechnicalColorControlViewModel, colorElementItem);
            CreateAndSelectSubColor(MultiSystemColorControlViewModel, colorElementItem);
            CreateAndSelectSubColor(PlatingColorViewModel, colorElementItem);
            CreateAndSelectSubColor(YarnCarrierColorControlViewModel, colorElementItem);
            CreateAndSelectSubColor(MultiSystemYarnCarrierControlViewModel, colorElementItem);
            CreateAndSelectSubColor(PlatingYarnCarrierControlViewModel, colorElementItem);
        }


        private static Boolean OnDeleteUnusedSubColorsCommandCanExecute(ColorElementItem item)
        {
            // Counts a sub item only when it is not referenced and shares the main index of the
            // element's main item.
            return item.MainItem.TableColorViewModel.Items.Any(itm =>
                !itm.IsReferenced && itm.IsSubItem && itm.MainIndex == item.MainItem.MainIndex);
        }

        private void OnDeleteUnusedSubColorsCommandExecute(ColorElementItem item)
        {
            // Collects the unreferenced sub items under the element's main color. If the color
            // parameter table exists, the user is asked about candidates that have parameter data.
            // The remaining ones are then removed inside a single transaction unit.
            var tableColorViewModel = item.MainItem.TableColorViewModel;
            var subItems = tableColorViewModel.Items.Where(itm =>
                    !itm.IsReferenced && itm.IsSubItem && itm.MainIndex == item.MainItem.MainIndex)
                .ToList();
            if (subItems.Any())
            {
                // CPS-9029: ask for already used sub colors
                var colorParameterTableViewModel = TableColorViewModel.PatternProjectDataViewModel.TableColorParameterViewModel;
                if (colorParameterTableViewModel != null)
                {
                    var usedSubColors = new List<ITableItemColorViewModel>();
                    // Becomes true as soon as one candidate has a non-empty parameter entry, and
                    // usedSubColors collects exactly those candidates. For example, with three
                    // candidates of which one has parameter data, the flag turns true,
                    // usedSubColors holds one item, and answering No leaves two to delete.
                    var allSubColorsAreUsed = false;
                    foreach (var subItem in subItems)
                    {
                        var itemParameter =
                            colorParameterTableViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(subItem.Key));
                        if (itemParameter != null && !itemParameter.IsEmpty)
                        {
                            allSubColorsAreUsed = true;
                            usedSubColors.Add(subItem);
                        }
                    }

                    if (allSubColorsAreUsed)
                    {
                        var sCaption = Translation["MainWindow_PhxMessageBox_WindowPatternTechnicInvalidOnClosingCaption"].ToString();
                        var result = PhxMessageBox.Show(Translation["TableColor_DeleteManySubColorWithFPMItem"].ToString(),
                            sCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning);

                        // Answering Yes keeps every candidate, including those with parameter
                        // data. Answering No removes only the ones that have it.
                        if (result == MessageBoxResult.No)
                            subItems = subItems.Except(usedSubColors).ToList();
                    }
                }

                // Checked again here because answering No can leave nothing to delete.
                if (subItems.Any())
                {
                    using (new TransactionUnit(TransactionId.ColorDeleteSubColorsOfSelectedMainColor))
                    {
                        foreach (var subItem in subItems)
                        {
                            // If a sub color being deleted is currently held in the global drawing
                            // attributes, this picker's entry is removed first, so the global
                            // state does not keep a deleted color.
                            if (GlobalStatus.DrawingAttributes.Values.Contains(subItem.DataItem))
                                GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKindInGlobalStatus);

                            tableColorViewModel.RemoveItem(subItem);
                        }
                    }
                }
            }
        }

        private void OnGlobalStateChange(object sender, EventArgs<DrawingAttributeKind> e)
        {
            // Only changes of the Color kind are handled. The value read below, however, is the
            // one stored for DrawingAttributeKindInGlobalStatus.
            if (e.Argument != DrawingAttributeKind.Color)
                return;

            GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKindInGlobalStatus, out var loaded);

            // A stored color is highlighted in every child without changing SelectedColor or
            // raising SelectedColorChanged. A missing entry, or any other value, clears the
            // highlight everywhere.
            if (loaded is ITableItemRefColor loadedColor)
                SelectColorElementItem(loadedColor.Key);
            else
                ResetSelection();

        }

        /// <summary>
        /// Toggles one element's details and closes all others in the eight list children. The old
        /// state has to be captured first, because the loops below also reset the clicked element.
        /// For example, clicking an open element saves true, closes everything and then sets false;
        /// clicking a closed one opens it alone.
        /// </summary>
        private void OnOpenDetailsCommandExecute(ColorElementItem colorElementItem)
        {
            // save the existing detail view state
            var showDetail = colorElementItem.ShowDetails;

            // Yarn color details
            var yColors = YarnColorControlViewModel;
            if (yColors != null)
                yColors.Items.ForEach(itm => { itm.ShowDetails = false; });

            // Magazine color details
            var mColorsColorViewModel = MagazineColorControlViewModel;
            if (mColorsColorViewModel != null)
                mColorsColorViewModel.Items.ForEach(itm => { itm.ShowDetails = false; });

            // Technic color details
            var tColorsColorViewModel = TechnicalColorControlViewModel;
            if (tColorsColorViewModel != null)
                tColorsColorViewModel.Items.ForEach(itm => { itm.ShowDetails = false; });

            // Multi system color details
            var msColorsColorViewModel = MultiSystemColorControlViewModel;
            if (msColorsColorViewModel != null)
                msColorsColorViewModel.Items.ForEach(itm => { itm.ShowDetails = false; });

            // Plating color details
            var pColorsColorViewModel = PlatingColorViewModel;
            if (pColorsColorViewModel != null)
                pColorsColorViewModel.Items.ForEach(itm => { itm.ShowDetails = false; });

            // YarnCarrier color details
            var ycColorsColorViewModel = YarnCarrierColorControlViewModel;
            if (ycColorsColorViewModel != null)
                ycColorsColorViewModel.Items.ForEach(itm => { itm.ShowDetails = false; });

            // Multi system YarnCarrier color details
            var mscColorsColorViewModel = MultiSystemYarnCarrierControlViewModel;
            if (mscColorsColorViewModel != null)
                mscColorsColorViewModel.Items.ForEach(itm => { itm.ShowDetails = false; });

            // Plating YarnCarrier color details
            var pcColorsColorViewModel = PlatingYarnCarrierControlViewModel;
            if (pcColorsColorViewModel != null)
                pcColorsColorViewModel.Items.ForEach(itm => { itm.ShowDetails = false; });

            // restore detail view state
            colorElementItem.ShowDetails = !showDetail;
        }

        private void OnLoadColorPaletteCommandExecute()
        {
            // Offers four palette formats, starting in the last used palette folder, and remembers
            // the folder chosen. The file extension selects the loader: the table reads .pal
            // itself, and an IColorPalette service reads the other three into the same table, all
            // inside one ResetColors transaction unit.
            var commonOpenFileDialog = new CommonOpenFileDialog
            {
                EnsureFileExists = true,
                EnsurePathExists = true,
                EnsureValidNames = true,
                Multiselect = false
            };

            commonOpenFileDialog.Filters.Add(new CommonFileDialogFilter(Translation["ColorSectionView_CommonSaveFileDialog_ColorPalette"].ToString(), ".pal"));
            commonOpenFileDialog.Filters.Add(new CommonFileDialogFilter(Translation["ColorSectionView_CommonSaveFileDialog_ColorPalette_M1plus"].ToString(), ".scpx"));
            commonOpenFileDialog.Filters.Add(new CommonFileDialogFilter(Translation["ColorSectionView_CommonSaveFileDialog_ColorPalette_AdobeColorSwatch"].ToString(), ".aco"));
            commonOpenFileDialog.Filters.Add(new CommonFileDialogFilter(Translation["ColorSectionView_CommonSaveFileDialog_ColorPalette_AdobeSwatchExchange"].ToString(), ".ase"));

            commonOpenFileDialog.DefaultDirectory = InterProcessData.GetLastDirectoryForColorPalettes();
            if (commonOpenFileDialog.ShowDialog() == CommonFileDialogResult.Cancel)
                return;


            var path = commonOpenFileDialog.FileName;
            // Appends .pal only when the path equals its own name without extension, meaning it
            // has neither a folder nor an extension. For example, "colors" becomes "colors.pal",
            // while "C:\p\colors" is left unchanged.
            if (path == Path.GetFileNameWithoutExtension(path))
                path += ".pal";

            // The folder is stored before loading starts, so it is remembered even if the load
            // throws.
            InterProcessData.SetLastDirectoryForColorPalettes(Path.GetDirectoryName(path));

            var extension = Path.GetExtension(path);

            using (new TransactionUnit(TransactionId.ResetColors))
            {
                if (extension == ".pal")
                    TableColorViewModel.DataTable.LoadPalette(path);
                else if (extension == ".scpx")
                    DependencyInjectionFactory.GetInstance<IColorPalette>()
                        .LoadM1Palette(path, TableColorViewModel.DataTable);
                else if (extension == ".aco")
                    DependencyInjectionFactory.GetInstance<IColorPalette>()
                        .LoadPhotoshopColorSwatchPalette(path, TableColorViewModel.DataTable);
                else if (extension == ".ase")
                    DependencyInjectionFactory.GetInstance<IColorPalette>()
                        .LoadPhotoshopSwatchExchangePalette(path, TableColorViewModel.DataTable);
            }
        }

        private void OnSaveColorPaletteCommandExecute()
        {
            // Offers three formats, with no .scpx, and defaults to .pal, starting in the last used
            // palette folder. Unlike loading, saving runs outside any transaction unit.
            var commonSaveFileDialog = new CommonSaveFileDialog();
            var filterTitle = Translation["ColorSectionView_CommonSaveFileDialog_ColorPalette"].ToString();
            commonSaveFileDialog.Filters.Add(new CommonFileDialogFilter(filterTitle, ".pal"));
            commonSaveFileDialog.Filters.Add(new CommonFileDialogFilter(Translation["ColorSectionView_CommonSaveFileDialog_ColorPalette_AdobeColorSwatch"].ToString(), ".aco"));
            commonSaveFileDialog.Filters.Add(new CommonFileDialogFilter(Translation["ColorSectionView_CommonSaveFileDialog_ColorPalette_AdobeSwatchExchange"].ToString(), ".ase"));
            commonSaveFileDialog.DefaultExtension = ".pal";
            commonSaveFileDialog.DefaultDirectory = InterProcessData.GetLastDirectoryForColorPalettes();
            commonSaveFileDialog.InitialDirectory = commonSaveFileDialog.DefaultDirectory;

            if (commonSaveFileDialog.ShowDialog() == CommonFileDialogResult.Cancel)
                return;

            // The path comes from the shell object's parsing name, while the folder stored at the
            // end comes from FileName.
            var path = commonSaveFileDialog.FileAsShellObject.ParsingName;
            var extension = Path.GetExtension(path);

            // The filters are added in the same order as the enum values, and the code treats the
            // dialog index as counting from 1, hence the minus 1. For example, choosing the second
            // filter gives 2 - 1 = 1, which is AcoFileExtension, so "swatch" becomes "swatch.aco".
            // An extension typed by the user takes precedence over the chosen filter.
            var selectedFileTypeIndex =
                (FileExtensions)commonSaveFileDialog.SelectedFileTypeIndex - 1;
            if (String.IsNullOrEmpty(extension))
                switch (selectedFileTypeIndex)
                {
                    case FileExtensions.PalFilExtension:
                        path += ".pal";
                        extension = ".pal";
                        break;
                    case FileExtensions.AcoFileExtension:
                        path += ".aco";
                        extension = ".aco";
                        break;
                    case FileExtensions.AseFileExtension:
                        path += ".ase";
                        extension = ".ase";
                        break;
                }


            // An extension other than these three matches no branch, and nothing is written.
            if (extension == ".pal")
                TableColorViewModel.DataTable.SavePalette(path);
            else if (extension == ".aco")
                DependencyInjectionFactory.GetInstance<IColorPalette>()
                    .SaveAsPhotoshopColorSwatchPalette(path, TableColorViewModel.DataTable);
            else if (extension == ".ase")
                DependencyInjectionFactory.GetInstance<IColorPalette>()
                    .SaveAsPhotoshopSwatchExchangePalette(path, TableColorViewModel.DataTable);

            InterProcessData.SetLastDirectoryForColorPalettes(Path.GetDirectoryName(commonSaveFileDialog.FileName));
        }

        private void OnResetColorPaletteCommandExecute()
        {
            // Resets the whole color table inside its own transaction unit.
            using (new TransactionUnit(TransactionId.ResetSelectedColorRefTable))
            {
                TableColorViewModel.DataTable.ResetPalette();
            }
        }

        private void OnSelectColorCommandExecute(ColorElementItem colorElementItem)
        {
            // Broadcasts to all ten children, and only the child that contains the element runs
            // its select command. The empty key belongs to DeleteColorItem, which no child owns,
            // so that case is handled here.
            SelectColor(YarnColorControlViewModel, colorElementItem);
            SelectColor(MagazineColorControlViewModel, colorElementItem);
            SelectColor(TechnicalColorControlViewModel, colorElementItem);
            SelectColor(MultiSystemColorControlViewModel, colorElementItem);
            SelectColor(PlatingColorViewModel, colorElementItem);
            SelectColor(YarnCarrierColorControlViewModel, colorElementItem);
            SelectColor(MultiSystemYarnCarrierControlViewModel, colorElementItem);
            SelectColor(PlatingYarnCarrierControlViewModel, colorElementItem);
            SelectColor(DefinitionColorControlViewModel, colorElementItem);
            SelectColor(PlaceholderColorControlViewModel, colorElementItem);
            if (colorElementItem.Key.Equals(Key16.Empty))
            {
                // Relies on DeleteColorItem, which Init creates only when ShowEmptyColor or
                // ShowEmptyColorAsText is set. The global attribute is toggled, not set, when
                // synchronized.
                SelectedColor = DeleteColorItem.MainItem.DataItem;

                if (IsWithGlobalStatusSynchronized)
                    GlobalStatus.DrawingAttributes.Toggle(DrawingAttributeKindInGlobalStatus, DeleteColorItem.MainItem.DataItem);

                IsDropDownOpen = false;
            }
        }

        private void OnSelectedColorChanged(Key16 newColor)
        {
            // Fires through the subscription list with the key passed in, which callers supply as
            // the current SelectedKey.
            selectedColorChangedWeakEvent.FireEvent(this, new EventArgs<Key16>(newColor));
        }


        private void OnSelectMainColorCommandExecute(ColorElementItem colorElementItem)
        {
            // Broadcasts to the eight list children. SelectMainColor ignores children that do not
            // contain the element.
            SelectMainColor(YarnColorControlViewModel, colorElementItem);
            SelectMainColor(MagazineColorControlViewModel, colorElementItem);
            SelectMainColor(TechnicalColorControlViewModel, colorElementItem);
            SelectMainColor(MultiSystemColorControlViewModel, colorElementItem);
            SelectMainColor(PlatingColorViewModel, colorElementItem);
            SelectMainColor(YarnCarrierColorControlViewModel, colorElementItem);
            SelectMainColor(MultiSystemYarnCarrierControlViewModel, colorElementItem);
            SelectMainColor(PlatingYarnCarrierControlViewModel, colorElementItem);
        }

        private void OnSelectSubColorCommandExecute(ColorElementItem colorElementItem)
        {
            // Broadcasts to the eight list children. SelectSubColor matches each sub element
            // through its parent element.
            SelectSubColor(YarnColorControlViewModel, colorElementItem);
            SelectSubColor(MagazineColorControlViewModel, colorElementItem);
            SelectSubColor(TechnicalColorControlViewModel, colorElementItem);
            SelectSubColor(MultiSystemColorControlViewModel, colorElementItem);
            SelectSubColor(PlatingColorViewModel, colorElementItem);
            SelectSubColor(YarnCarrierColorControlViewModel, colorElementItem);
            SelectSubColor(MultiSystemYarnCarrierControlViewModel, colorElementItem);
            SelectSubColor(PlatingYarnCarrierControlViewModel, colorElementItem);
        }


        private void OnShowMultiSystemColorCommandExecute()
        {
            // Toggles the shared multi-system color tool window held by the tool window manager.
            ApplicationService.ToolWindowManagerService.ToolWindowMultiSystemColorViewModel.Toggle();
        }

        private void OnShowPlatingColorCommandExecute()
        {
            // Toggles the shared plating color tool window held by the tool window manager.
            ApplicationService.ToolWindowManagerService.ToolWindowPlatingColorViewModel.Toggle();
        }

        private void ResetSelection()
        {
            // Clears the highlight in every existing child and in the delete item. It runs when
            // the global attribute holds no color.
            if (YarnColorControlViewModel != null)
                ResetSelection(YarnColorControlViewModel.Items);
            if (MagazineColorControlViewModel != null)
                ResetSelection(MagazineColorControlViewModel.Items);
            if (TechnicalColorControlViewModel != null)
                ResetSelection(TechnicalColorControlViewModel.Items);
            if (MultiSystemColorControlViewModel != null)
                ResetSelection(MultiSystemColorControlViewModel.Items);
            if (PlatingColorViewModel != null)
                ResetSelection(PlatingColorViewModel.Items);
            if (YarnCarrierColorControlViewModel != null)
                ResetSelection(YarnCarrierColorControlViewModel.Items);
            if (MultiSystemYarnCarrierControlViewModel != null)
                ResetSelection(MultiSystemYarnCarrierControlViewModel.Items);
            if (PlatingYarnCarrierControlViewModel != null)
                ResetSelection(PlatingYarnCarrierControlViewModel.Items);
            if (DefinitionColorControlViewModel != null)
                ResetSelection(DefinitionColorControlViewModel.Items);
            if (PlaceholderColorControlViewModel != null)
                ResetSelection(PlaceholderColorControlViewModel.Items);
            if (DeleteColorItem != null)
                ResetSelection(new List<ColorElementItem> { DeleteColorItem });
        }

        private static void ResetSelection(IEnumerable<ColorElementItem> colorElementItems)
        {
            // Reuses the sequence when it is already a list, and otherwise copies it once, so the
            // two passes below do not enumerate it twice.
            var itemsEnum = colorElementItems as IList<ColorElementItem> ?? colorElementItems.ToList();

            itemsEnum.Where(itm => itm.IsSelected).ForEach(itm => itm.IsSelected = false);
            // Sub selections are cleared on every item, not only on those that were selected.
            itemsEnum.ForEach(itm => itm.UnSelectSubItems());
        }

        private static void SelectColor(
            DefinitionColorControlViewModel viewModel, ColorElementItem colorElementItem)
        {
            // Uses the same ownership guard as the generic overload, applied to the definition
            // view model type.
            if (viewModel == null || !viewModel.Items.Contains(colorElementItem))
                return;

            viewModel.SelectColorCommand.Execute(colorElementItem);
        }

        private static void SelectColor(
            PlaceholderColorControlViewModel viewModel, ColorElementItem colorElementItem)
        {
            // Uses the same ownership guard as the generic overload, applied to the placeholder
            // view model type.
            if (viewModel == null || !viewModel.Items.Contains(colorElementItem))
                return;

            viewModel.SelectColorCommand.Execute(colorElementItem);
        }

        private static void SelectColor<T>(ColorBaseViewModel<T> viewModel,
            ColorElementItem colorElementItem) where T : ColorElementItem
        {
            if (viewModel == null || !viewModel.Items.Contains(colorElementItem))
                return;

            viewModel.SelectColorCommand.Execute(colorElementItem);
        }

        private void SelectColorElementItem(Key16 key)
        {
            // Highlights the element for the key in every existing child. The eight list children
            // match by main number, while definition and placeholder match by exact key, and the
            // delete item is checked too. Each list is cleared first, so lists without a match end
            // up with nothing selected.
            if (YarnColorControlViewModel != null)
                SelectColorItem(YarnColorControlViewModel.Items, key);

            if (MagazineColorControlViewModel != null)
                SelectColorItem(MagazineColorControlViewModel.Items, key);

            if (TechnicalColorControlViewModel != null)
                SelectColorItem(TechnicalColorControlViewModel.Items, key);

            if (MultiSystemColorControlViewModel != null)
                SelectColorItem(MultiSystemColorControlViewModel.Items, key);

            if (PlatingColorViewModel != null)
                SelectColorItem(PlatingColorViewModel.Items, key);

            if (YarnCarrierColorControlViewModel != null)
                SelectColorItem(YarnCarrierColorControlViewModel.Items, key);

            if (MultiSystemYarnCarrierControlViewModel != null)
                SelectColorItem(MultiSystemYarnCarrierControlViewModel.Items, key);

            if (PlatingYarnCarrierControlViewModel != null)
                SelectColorItem(PlatingYarnCarrierControlViewModel.Items, key);

            if (DefinitionColorControlViewModel != null)
                SelectDefinitionColorItem(DefinitionColorControlViewModel.Items, key);

            if (PlaceholderColorControlViewModel != null)
                SelectPlaceholderColorItem(PlaceholderColorControlViewModel.Items, key);

            if (DeleteColorItem != null)
                SelectColorItem(new List<ColorElementItem> { DeleteColorItem }, key);
        }

        private void SelectColorItem(IEnumerable<ColorElementItem> colorElementItems,
            Key16 key)
        {
            // Clears the list, then selects the first element whose main number equals the key's.
            // If that element's active entry is not the key itself, a non-zero sub number makes
            // the exact table entry active when CheckIfItemExisting accepts it, and a zero sub
            // number restores the main item. For example, a key with main 4 and sub 2 selects the
            // main-4 element, makes entry 4/2 active and marks sub element 4/2.
            var colorItems = colorElementItems as IList<ColorElementItem> ?? colorElementItems.ToList();

            colorItems.Where(itm => itm.IsSelected).ForEach(itm => itm.IsSelected = false);
            colorItems.ForEach(itm => itm.UnSelectSubItems());

            var item = colorItems.FirstOrDefault(itm => itm.Key.GetColorKeyMainNumber() == key.GetColorKeyMainNumber());

            if (item == null)
                return;

            item.IsSelected = true;
            // Closes the details of every other element in this list, so at most the selected
            // element keeps its details open.
            colorItems.Where(itm => itm.ShowDetails && !(itm == item)).ForEach(itm => { itm.ShowDetails = false; });
            // Each list with a match overwrites SelectedColorItem. After SelectColorElementItem it
            // therefore holds the match of the last list visited.
            SelectedColorItem = item;

            if (item.ActiveItem.Key.Key != key.Key)
            {
                key.GetColorKeyMainAndSubNumber(out var mainNumber, out var subNumber);
                if (subNumber != 0)
                {
                    var activeItem =
                        TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Key == key.Key);

                    if (ColorElementItem.CheckIfItemExisting(activeItem, key))
                        item.UpdateActiveItem(activeItem);
                }
                else
                {
                    item.SetMainItemToActiveItem();
                }
            }


            // A sub element is marked only when the active entry is a sub item and the element has
            // a sub list.
            if (item.ActiveItem.IsSubItem && item.SubColorElementItems != null)
            {
                var colorElement =
                    item.SubColorElementItems.FirstOrDefault(itm => itm.Key.Key == item.ActiveItem.Key.Key);
                if (colorElement != null) colorElement.IsSelected = true;
            }
        }


        private void SelectDefinitionColorItem(IEnumerable<ColorElementItem> colorElementItems,
            Key16 key)
        {
            // Matches by exact key with no main or sub handling, because definition entries are
            // selected as they stand.
            var colorItems = colorElementItems as IList<ColorElementItem> ?? colorElementItems.ToList();

            colorItems.Where(itm => itm.IsSelected).ForEach(itm => itm.IsSelected = false);
            colorItems.ForEach(itm => itm.UnSelectSubItems());

            var item = colorItems.FirstOrDefault(itm => itm.Key.Equals(key));

            if (item == null)
                return;

            item.IsSelected = true;
            SelectedColorItem = item;
        }

        private void SelectPlaceholderColorItem(IEnumerable<ColorElementItem> colorElementItems,
            Key16 key)
        {
            // Uses the same exact-key rule as the definition variant, applied to placeholder
            // entries.
            var colorItems = colorElementItems as IList<ColorElementItem> ?? colorElementItems.ToList();

            colorItems.Where(itm => itm.IsSelected).ForEach(itm => itm.IsSelected = false);
            colorItems.ForEach(itm => itm.UnSelectSubItems());

            var item = colorItems.FirstOrDefault(itm => itm.Key.Equals(key));

            if (item == null)
                return;

            item.IsSelected = true;
            SelectedColorItem = item;
        }

        private static void SelectMainColor<T>(ColorBaseViewModel<T> viewModel,
            ColorElementItem colorElementItem) where T : ColorElementItem
        {
            // Runs the child's select-main command only for a child that contains the element.
            if (viewModel == null || !viewModel.Items.Contains(colorElementItem))
                return;

            viewModel.SelectMainColorCommand.Execute(colorElementItem);
        }

        private static void SelectSubColor<T>(ColorBaseViewModel<T> viewModel, ColorElementItem colorElementItem)
            where T : ColorElementItem
        {
            if (viewModel == null)
                return;

            // Ownership is checked through the element's ParentViewModel rather than through the
            // element itself.
            var parent = colorElementItem.ParentViewModel;
            if (!viewModel.Items.Contains(parent))
                return;

            viewModel.SelectSubColorCommand.Execute(colorElementItem);
        }

        private void SetItemVisibility(ColorElementItem colorElementItem)
        {
            // A hidden key stays visible while any of its sub elements is used. For example, if
            // key 7 is hidden but its sub color 7/1 is used, the element remains visible.
            var isVisible = !HiddenColors.Contains(colorElementItem.Key);

            if (!isVisible && colorElementItem.SubColorElementItems != null &&
                colorElementItem.SubColorElementItems.Any())
                isVisible = colorElementItem.SubColorElementItems.Any(itm => itm.IsUsed);

            colorElementItem.IsVisible = isVisible;
        }

        private void SetItemVisibility(YarnCarrierColorElementItem colorElementItem)
        {
            // Applies the same hidden-key rule as the base overload.
            var isVisible = !HiddenColors.Contains(colorElementItem.Key);

            if (!isVisible && colorElementItem.SubColorElementItems != null &&
                colorElementItem.SubColorElementItems.Any())
                isVisible = colorElementItem.SubColorElementItems.Any(itm => itm.IsUsed);

            colorElementItem.IsVisible = isVisible;

            // The &= keeps an element hidden if the key rule already hid it. The machine check
            // applies only when a carrier item exists and the picker is not in search and replace.
            if (colorElementItem.YcItem != null && !IsUsedInSearchAndReplace )
                colorElementItem.IsVisible &= colorElementItem.YcItem.IsValidForCurrentMachine;
        }

        private void UpdateHiddenColors(Boolean allVisible = false)
        {
            // With allVisible true, every item of every child is shown. HiddenColors does this
            // before it swaps in the new list.
            UpdateHiddenColorsToViewModel(YarnColorControlViewModel, allVisible);
            UpdateHiddenColorsToViewModel(MagazineColorControlViewModel, allVisible);
            UpdateHiddenColorsToViewModel(TechnicalColorControlViewModel, allVisible);
            UpdateHiddenColorsToViewModel(MultiSystemColorControlViewModel, allVisible);
            UpdateHiddenColorsToViewModel(PlatingColorViewModel, allVisible);
            UpdateHiddenColorsToViewModel(YarnCarrierColorControlViewModel, allVisible);
            UpdateHiddenColorsToViewModel(MultiSystemYarnCarrierControlViewModel, allVisible);
            UpdateHiddenColorsToViewModel(PlatingYarnCarrierControlViewModel, allVisible);
            UpdateHiddenColorsToViewModel(DefinitionColorControlViewModel, allVisible);
            UpdateHiddenColorsToViewModel(PlaceholderColorControlViewModel, allVisible);
        }

        private void UpdateHiddenColorsToViewModel(DefinitionColorControlViewModel viewModel, Boolean allVisible)
        {
            if (viewModel == null)
                return;

            if (allVisible)
            {
                viewModel.Items.ForEach(itm => { itm.IsVisible = true; });
                return;
            }

            // Reached only with allVisible false, which applies the current HiddenColors list.
            viewModel.Items.ForEach(SetItemVisibility);
        }

        private void UpdateHiddenColorsToViewModel(PlaceholderColorControlViewModel viewModel, Boolean allVisible)
        {
            if (viewModel == null)
                return;

            if (allVisible)
            {
                viewModel.Items.ForEach(itm => { itm.IsVisible = true; });
                return;
            }

            viewModel.Items.ForEach(SetItemVisibility);
        }

        private void UpdateHiddenColorsToViewModel<T>(ColorBaseViewModel<T> viewModel, Boolean allVisible)
            where T : ColorElementItem
        {
            if (viewModel == null)
                return;

            if (allVisible)
            {
                viewModel.Items.ForEach(itm => { itm.IsVisible = true; });
                return;
            }

            // Here T is known only as a ColorElementItem, so the method group binds to the
            // ColorElementItem overload of SetItemVisibility. The separate non-generic
            // YarnCarrierColorControlViewModel overload is preferred by the compiler for that
            // type.
            viewModel.Items.ForEach(SetItemVisibility);
        }

        private void UpdateHiddenColorsToViewModel(YarnCarrierColorControlViewModel viewModel, Boolean allVisible)
        {
            if (viewModel == null)
                return;

            if (allVisible)
            {
                viewModel.Items.ForEach(itm => { itm.IsVisible = true; });
                return;
            }

            // Uses the same visibility rules as the generic overload, but as a non-generic method.
            viewModel.Items.ForEach(SetItemVisibility);
        }

        /// <summary>
        /// The values follow the order in which the save dialog adds its filters, counted from 0.
        /// </summary>
        private enum FileExtensions
        {
            PalFilExtension = 0,
            AcoFileExtension = 1,
            AseFileExtension = 2
        }

        #endregion

        /// <summary>
        /// Fixed display values, where only DisplayName depends on the current language.
        /// </summary>
        public Color BackgroundColor => Colors.Transparent;
        public String DisplayName => Translation["PatternColor_NeedleDataFindReplaceDialog"].ToString();
        public String IconResource => "YarnColor16";
        public String IconWhiteResource => "YarnColor16_White";
        public void ChangeLanguage()
        {
            // Announcing Translation refreshes bindings that read it, such as DeleteColorText. The
            // eight list children then refresh their own texts.
            OnPropertyChanged(() => Translation);
            YarnColorControlViewModel?.ChangeLanguage();
            MagazineColorControlViewModel?.ChangeLanguage();
            TechnicalColorControlViewModel?.ChangeLanguage();
            MultiSystemColorControlViewModel?.ChangeLanguage();
            PlatingColorViewModel?.ChangeLanguage();
            YarnCarrierColorControlViewModel?.ChangeLanguage();
            MultiSystemYarnCarrierControlViewModel?.ChangeLanguage();
            PlatingYarnCarrierControlViewModel?.ChangeLanguage();
        }


        #region ToolWindow Methods

        public void Init(IPatternProjectDataViewModel tablePresenterViewModel)
        {
            // Runs only once. Every Show flag, IsWithGlobalStatusSynchronized and
            // DrawingAttributeKindInGlobalStatus are read here, so they must be set beforehand.
            // Each enabled child is built from the project data, subscribed to OnColorSelected and
            // given the shared commands and sub-color switches.
            if (isInitialized)
                return;

            if (ShowYarnColor)
            {
                YarnColorControlViewModel = new YarnColorControlViewModel(tablePresenterViewModel,
                    IsWithGlobalStatusSynchronized, DrawingAttributeKindInGlobalStatus);
                YarnColorControlViewModel.ColorSelected += OnColorSelected;
                SetInitValues(YarnColorControlViewModel);
            }

            if (ShowMagazineColor)
            {
                MagazineColorControlViewModel = new MagazineColorControlViewModel(tablePresenterViewModel,
                    IsWithGlobalStatusSynchronized, DrawingAttributeKindInGlobalStatus);
                MagazineColorControlViewModel.ColorSelected += OnColorSelected;
                SetInitValues(MagazineColorControlViewModel);
            }

            if (ShowTechnicalColor)
            {
                TechnicalColorControlViewModel = new TechnicalColorControlViewModel(tablePresenterViewModel,
                    IsWithGlobalStatusSynchronized, DrawingAttributeKindInGlobalStatus);
                TechnicalColorControlViewModel.ColorSelected += OnColorSelected;
                SetInitValues(TechnicalColorControlViewModel);
            }

            if (ShowPlatingColor)
            {
                PlatingColorViewModel = new PlatingColorControlViewModel(tablePresenterViewModel,
                    IsWithGlobalStatusSynchronized, DrawingAttributeKindInGlobalStatus);
                PlatingColorViewModel.ColorSelected += OnColorSelected;
                SetInitValues(PlatingColorViewModel);
            }

            if (ShowYarnCarrierColor)
            {
                YarnCarrierColorControlViewModel = new YarnCarrierColorControlViewModel(tablePresenterViewModel,
                    IsWithGlobalStatusSynchronized, DrawingAttributeKindInGlobalStatus);
                YarnCarrierColorControlViewModel.ColorSelected += OnColorSelected;
                SetInitValues(YarnCarrierColorControlViewModel);
            }

            if (ShowMultiSystemColor)
            {
                MultiSystemColorControlViewModel = new MultiSystemColorControlViewModel(tablePresenterViewModel,
                    IsWithGlobalStatusSynchronized, DrawingAttributeKindInGlobalStatus);
                MultiSystemColorControlViewModel.ColorSelected += OnColorSelected;
                SetInitValues(MultiSystemColorControlViewModel);
            }

            if (ShowMultiSystemYarnCarrierColor)
            {
                MultiSystemYarnCarrierControlViewModel = new MultiSystemYarnCarrierControlViewModel(
                    tablePresenterViewModel, IsWithGlobalStatusSynchronized, DrawingAttributeKindInGlobalStatus);
                MultiSystemYarnCarrierControlViewModel.ColorSelected += OnColorSelected;
                SetInitValues(MultiSystemYarnCarrierControlViewModel);
            }

            if (ShowPlatingYarnCarrierColor)
            {
                PlatingYarnCarrierControlViewModel = new PlatingYarnCarrierControlViewModel(tablePresenterViewModel,
                    IsWithGlobalStatusSynchronized, DrawingAttributeKindInGlobalStatus);
                PlatingYarnCarrierControlViewModel.ColorSelected += OnColorSelected;
                SetInitValues(PlatingYarnCarrierControlViewModel);
            }

            if (ShowDefinitionColor)
            {
                DefinitionColorControlViewModel = new DefinitionColorControlViewModel(tablePresenterViewModel,
                    IsWithGlobalStatusSynchronized, DrawingAttributeKindInGlobalStatus);
                DefinitionColorControlViewModel.ColorSelected += OnColorSelected;
                SetInitValues(DefinitionColorControlViewModel);
            }

            if (ShowPlaceholderColor)
            {
                PlaceholderColorControlViewModel = new PlaceholderColorControlViewModel(tablePresenterViewModel,
                    IsWithGlobalStatusSynchronized, DrawingAttributeKindInGlobalStatus);
                PlaceholderColorControlViewModel.ColorSelected += OnColorSelected;
                SetInitValues(PlaceholderColorControlViewModel);
            }

            // Resolved after the children are created. Its change event is subscribed only when
            // synchronized, and Cleanup removes that subscription.
            GlobalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            if (IsWithGlobalStatusSynchronized)
                GlobalStatus.DrawingAttributes.Changed += OnGlobalStateChange;

            TableColorViewModel = tablePresenterViewModel.TableColorViewModel;

            // The delete item wraps the table entry with key 0. Its parent is the first existing
            // child found by GetExistingColorBaseViewModel.
            if (ShowEmptyColor || ShowEmptyColorAsText)
                if (TableColorViewModel != null)
                    DeleteColorItem = new ColorElementItem(GetExistingColorBaseViewModel(),
                        GetColorItemViewModelByKey(new Key16(0)));

            isInitialized = true;
        }

        /// <summary>
        /// Builds only the yarn, magazine, technical, plating and yarn carrier children from a bare
        /// color table. It has no isInitialized guard and never subscribes to global drawing
        /// attribute changes, even when synchronized.
        /// </summary>
        public void Init(ITableColorViewModel tableColor)
        {
            if (ShowYarnColor)
            {
                YarnColorControlViewModel = new YarnColorControlViewModel(tableColor,
                    IsWithGlobalStatusSynchronized, DrawingAttributeKindInGlobalStatus);
                YarnColorControlViewModel.ColorSelected += OnColorSelected;
                SetInitValues(YarnColorControlViewModel);
            }

            if (ShowMagazineColor)
            {
                MagazineColorControlViewModel = new MagazineColorControlViewModel(tableColor,
                    IsWithGlobalStatusSynchronized, DrawingAttributeKindInGlobalStatus);
                MagazineColorControlViewModel.ColorSelected += OnColorSelected;
                SetInitValues(MagazineColorControlViewModel);
            }

            if (ShowTechnicalColor)
            {
                TechnicalColorControlViewModel = new TechnicalColorControlViewModel(tableColor,
                    IsWithGlobalStatusSynchronized, DrawingAttributeKindInGlobalStatus);
                TechnicalColorControlViewModel.ColorSelected += OnColorSelected;
                SetInitValues(TechnicalColorControlViewModel);
            }

            if (ShowPlatingColor)
            {
                PlatingColorViewModel = new PlatingColorControlViewModel(tableColor,
                    IsWithGlobalStatusSynchronized, DrawingAttributeKindInGlobalStatus);
                PlatingColorViewModel.ColorSelected += OnColorSelected;
                SetInitValues(PlatingColorViewModel);
            }

            if (ShowYarnCarrierColor)
            {
                YarnCarrierColorControlViewModel = new YarnCarrierColorControlViewModel(tableColor,
                    IsWithGlobalStatusSynchronized, DrawingAttributeKindInGlobalStatus);
                YarnCarrierColorControlViewModel.ColorSelected += OnColorSelected;
                SetInitValues(YarnCarrierColorControlViewModel);
            }

            GlobalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            TableColorViewModel = tableColor;

            if (ShowEmptyColor || ShowEmptyColorAsText)
                DeleteColorItem = new ColorElementItem(GetExistingColorBaseViewModel(),
                    GetColorItemViewModelByKey(new Key16(0)));
        }

        void SetInitValues(ColorBaseViewModel colorBaseViewModel)
        {
            // Clicks on details or on an element inside any child run this object's commands,
            // which route the action to the owning child. The current sub-color switches are
            // copied across as well.
            colorBaseViewModel.OpenDetailsCommand = OpenDetailsCommand;
            colorBaseViewModel.OverviewSelectColorCommand = SelectColorCommand;
            colorBaseViewModel.CanCreateSubColors = CanCreateSubColors;
            colorBaseViewModel.CanSelectSubColors = CanSelectSubColors;
        }

        ColorBaseViewModel GetExistingColorBaseViewModel()
        {
            // Checks in the order yarn, magazine, technical, plating, yarn carrier and returns
            // null when none of these is shown. It tests the flags rather than the properties, so
            // it relies on Init having just created the children for those flags.
            if (ShowYarnColor)
                return YarnColorControlViewModel;

            if (ShowMagazineColor)
                return MagazineColorControlViewModel;

            if (ShowTechnicalColor)
                return TechnicalColorControlViewModel;

            if (ShowPlatingColor)
                return PlatingColorViewModel;

            return ShowYarnCarrierColor ? YarnCarrierColorControlViewModel : null;
        }

        public void ClearSelectedColorChangedEventHandlers()
        {
            // Removes every SelectedColorChanged subscriber at once.
            selectedColorChangedWeakEvent.Clear();
        }
        #endregion ToolWindow Methods
    }
}
