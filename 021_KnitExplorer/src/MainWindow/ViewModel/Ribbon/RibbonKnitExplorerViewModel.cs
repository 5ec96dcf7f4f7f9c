/*
 * Runs the explorer's ribbon. It builds one command per ribbon button. Most of these switch a
 * single search filter on the provider view model's SearchOptions on or off. The rest open help or
 * options, exit, switch tabs, or show and hide tool windows. Every command reaches its target
 * through ParentViewModel when it runs, so the parent's ProviderViewModel,
 * ToolWindowDetailViewModel, ToolWindowNavigationViewModel and ToolWindowElementViewModel are the
 * shared state. Filter commands in one group all write the same SearchOptions slot, so picking a
 * value replaces the previous one and picking it again clears it. Two preview flags are kept in
 * step with the detail view and InterProcessData, and the constructor loads them last, after
 * ParentViewModel is set.
 */
using System.Windows;
using System.Windows.Input;
using JetBrains.Annotations;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.Repository;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common.Options;
using KnitExplorer.MainWindow.ViewModel.MainWindow;
using KnitExplorer.RepositoryProviderViewModels;
using KnitExplorer.RepositoryProviderViewModels.Search;

namespace KnitExplorer.MainWindow.ViewModel.Ribbon;

/// <summary>
/// Exposes commands and two preview flags for data binding. It holds no search state of its own,
/// since every filter command writes straight into ParentViewModel.ProviderViewModel.SearchOptions
/// and every view toggle writes into a tool window view model owned by the parent.
/// </summary>
public class RibbonKnitExplorerViewModel : ViewModelBase
{
  /// <summary>
  /// Backing value for IsDesignRowsVisibleInPreview. It starts false, and the setter's equality
  /// guard compares against it, so a stored false read in the constructor never reaches the detail
  /// view or InterProcessData.
  /// </summary>
  private bool isDesignRowsVisibleInPreview;

  /// <summary>
  /// Backing value for IsPatternRowSeparatorVisibleInPreview. The setter overwrites it on every
  /// assignment, so it only mirrors the last value assigned.
  /// </summary>
  private bool isPatternRowSeparatorVisibleInPreview;

  /// <summary>
  /// Wires each command to its handler or inline lambda, then loads the two preview flags. The
  /// lambdas do not run here, but the preview setters at the end dereference
  /// ParentViewModel.ToolWindowDetailViewModel at once. If that view model is still null, the
  /// separator setter throws, because it has no guard.
  /// </summary>
  public RibbonKnitExplorerViewModel(MainWindowKnitExplorerViewModel parentViewModel)
  {
    // Assigned before any command is built. Each lambda below reads
    // ParentViewModel.ProviderViewModel when the button is pressed, not now, so the commands act
    // on whatever provider the parent holds at that moment.
    ParentViewModel = parentViewModel;
    Method1Command = new ActionCommand(OnMethod1CommandExecute);
    Method2Command = new ActionCommand(OnMethod2CommandExecute);
    Method3Command = new ActionCommand(OnMethod3CommandExecute);
    Method4Command = new ActionCommand(OnMethod4CommandExecute);
    // Ribbon commands carry their presentation as keys: a translation key for the label and one
    // for the screen tip, and resource keys for the small and large images. Changing a key here
    // changes what gets looked up for display, not what the command does.
    ShowToolWindowHelpCommand = new ActionRibbonCommand(OnShowToolWindowHelpCommandExecute)
    {
      LabelTranslationKey = "Help",
      ScreenTipDescriptionTranslationKey = "HelpTooltip",
      ImageSourceSmallKey = "Help16",
      ImageSourceLargeKey = "Help32"
    };
    // Its handler closes the main window rather than ending the process directly, so any closing
    // logic attached to that window still runs.
    ExitCommand = new ActionRibbonCommand(OnExitCommandExecute)
    {
      LabelTranslationKey = "Exit",
      ScreenTipDescriptionTranslationKey = "ExitTooltip",
      ImageSourceSmallKey = "FileCloseRed16",
      ImageSourceLargeKey = "FileCloseRed32"
    };
    // Options opens a modal dialog resolved through dependency injection. OnOptionsCommandExecute
    // shows the Init, DoModal and Cleanup sequence it runs.
    OptionsCommand = new ActionRibbonCommand(OnOptionsCommandExecute)
    {
      LabelTranslationKey = "Options",
      ScreenTipDescriptionTranslationKey = "OptionsTooltip",
      ImageSourceSmallKey = "Options16",
      ImageSourceLargeKey = "Options32"
    };
    // Preview toggle. The same image key fills both the small and large slots, and no screen tip
    // key is set, unlike Help, Exit and Options.
    ShowDetailViewCommand = new ActionRibbonCommand(OnShowDetailViewCommandExecute)
    {
      ImageSourceSmallKey = "KexPreviewWindow16",
      ImageSourceLargeKey = "KexPreviewWindow16",
      LabelTranslationKey = "ToolTipDialog_Column_Preview"
    };
    // Navigation toggle, set up like the preview command: one image key for both sizes and a label
    // key only.
    ShowNavigationViewCommand = new ActionRibbonCommand(OnShowNavigationViewCommandExecute)
    {
      ImageSourceSmallKey = "KexNavigationArea16",
      ImageSourceLargeKey = "KexNavigationArea16",
      LabelTranslationKey = "MainWindow_RibbonGroup_Navigation"
    };
    // Passed a can-execute callback that depends on state. The button is enabled only while the
    // element tool window shows the details view, as OnAddColumnViewOptionCommandCanExecute
    // checks.
    AddColumnViewOptionCommand = new ActionRibbonCommand(
      OnAddColumnViewOptionCommandExecute,
      OnAddColumnViewOptionCommandCanExecute)
    {
      ImageSourceSmallKey = "KexAddColumns16",
      ImageSourceLargeKey = "KexAddColumns16",
      LabelTranslationKey = "KnitExplorer_DetailsColumnHeader_AddDetailColumn"
    };
    SortByCommand = new ActionRibbonCommand(
      OnSortByCommandExecute,
      OnSortByCommandCanExecute)
    {
      ImageSourceSmallKey = "KexSortOrder16",
      ImageSourceLargeKey = "KexSortOrder16",
      LabelTranslationKey = "KnittingElementListControl_OrderBy"
    };
    // First of the period toggles. Each reads the current LastModifyPeriod and writes either its
    // own value or null, so the button acts as an on/off switch in a group where at most one
    // period is active. Example: with LastModifyPeriod null, Today sets Today; Today again sets
    // null; Yesterday while Today is set replaces it with Yesterday.
    SearchLastModifyTodayCommand = new ActionRibbonCommand(() =>
    {
      // Null, not a PeriodSearchOption member, is what clears this filter. The comparison is exact
      // equality, so only the button whose value is currently set can clear it.
      ParentViewModel.ProviderViewModel.SearchOptions.LastModifyPeriod =
        ParentViewModel.ProviderViewModel.SearchOptions.LastModifyPeriod == PeriodSearchOption.Today ? null : PeriodSearchOption.Today;
    })
    {
      // Search toggles set only a label key, with no image keys or screen tips, unlike the
      // window-level commands above.
      LabelTranslationKey = "KnitExplorer_SearchOptionPeriodToday"
    };
    // Same replace-or-clear rule as Today. Pressing Yesterday while Today is active does not clear
    // the filter first; it writes Yesterday directly.
    SearchLastModifyYesterdayCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.LastModifyPeriod =
        ParentViewModel.ProviderViewModel.SearchOptions.LastModifyPeriod == PeriodSearchOption.Yesterday ? null : PeriodSearchOption.Yesterday;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionPeriodYesterday"
    };
    // ThisWeek and LastWeek are separate values. Switching from one to the other replaces it
    // rather than covering both weeks, because the slot holds a single value.
    SearchLastModifyThisWeekCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.LastModifyPeriod =
        ParentViewModel.ProviderViewModel.SearchOptions.LastModifyPeriod == PeriodSearchOption.ThisWeek ? null : PeriodSearchOption.ThisWeek;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionPeriodThisWeeky"
    };
    // Clears only when LastModifyPeriod is already LastWeek; any other current value, including
    // null, is overwritten with LastWeek.
    SearchLastModifyLastWeekCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.LastModifyPeriod =
        ParentViewModel.ProviderViewModel.SearchOptions.LastModifyPeriod == PeriodSearchOption.LastWeek ? null : PeriodSearchOption.LastWeek;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionPeriodLastWeek"
    };
    // The month pair follows the same rule. ThisMonth pressed while LastMonth is set becomes
    // ThisMonth, and pressing ThisMonth again returns the slot to null.
    SearchLastModifyThisMonthCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.LastModifyPeriod =
        ParentViewModel.ProviderViewModel.SearchOptions.LastModifyPeriod == PeriodSearchOption.ThisMonth ? null : PeriodSearchOption.ThisMonth;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionPeriodThisMonth"
    };
    // LastMonth toggle. Its equality test is against LastMonth only, so an active ThisMonth is
    // replaced, not cleared.
    SearchLastModifyLastMonthCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.LastModifyPeriod =
        ParentViewModel.ProviderViewModel.SearchOptions.LastModifyPeriod == PeriodSearchOption.LastMonth ? null : PeriodSearchOption.LastMonth;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionPeriodLastMonth"
    };
    // The year pair closes the group. The eight last-modified commands cover Today, Yesterday,
    // this and last week, month and year, and they all share LastModifyPeriod.
    SearchLastModifyThisYearCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.LastModifyPeriod =
        ParentViewModel.ProviderViewModel.SearchOptions.LastModifyPeriod == PeriodSearchOption.ThisYear ? null : PeriodSearchOption.ThisYear;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionPeriodThisYear"
    };
    // LastYear toggle. After it runs, LastModifyPeriod is either LastYear or null, never two
    // periods at once.
    SearchLastModifyLastYearCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.LastModifyPeriod =
        ParentViewModel.ProviderViewModel.SearchOptions.LastModifyPeriod == PeriodSearchOption.LastYear ? null : PeriodSearchOption.LastYear;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionPeriodLastYear"
    };
    // Created-date toggles write DateCreatedPeriod, a slot separate from LastModifyPeriod, so both
    // filters can be set at once, for example created LastYear and modified Today. Clearing one
    // leaves the other untouched.
    SearchCreatedTodayCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.DateCreatedPeriod =
        ParentViewModel.ProviderViewModel.SearchOptions.DateCreatedPeriod == PeriodSearchOption.Today ? null : PeriodSearchOption.Today;
    })
    {
      // The label keys are the same as in the last-modified group, so both groups show the same
      // button texts; only the property they write tells them apart.
      LabelTranslationKey = "KnitExplorer_SearchOptionPeriodToday"
    };
    // Yesterday for the created date. It compares and writes DateCreatedPeriod only; a Yesterday
    // already set on LastModifyPeriod has no effect here.
    SearchCreatedYesterdayCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.DateCreatedPeriod =
        ParentViewModel.ProviderViewModel.SearchOptions.DateCreatedPeriod == PeriodSearchOption.Yesterday ? null : PeriodSearchOption.Yesterday;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionPeriodYesterday"
    };
    // Same week toggle as the last-modified group, but applied to the created date.
    SearchCreatedThisWeekCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.DateCreatedPeriod =
        ParentViewModel.ProviderViewModel.SearchOptions.DateCreatedPeriod == PeriodSearchOption.ThisWeek ? null : PeriodSearchOption.ThisWeek;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionPeriodThisWeeky"
    };
    // LastWeek for the created date. Pressing it while ThisWeek is set replaces ThisWeek.
    SearchCreatedLastWeekCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.DateCreatedPeriod =
        ParentViewModel.ProviderViewModel.SearchOptions.DateCreatedPeriod == PeriodSearchOption.LastWeek ? null : PeriodSearchOption.LastWeek;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionPeriodLastWeek"
    };
    // ThisMonth for the created date. It follows the same equal-then-null, else-set rule as every
    // period command.
    SearchCreatedThisMonthCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.DateCreatedPeriod =
        ParentViewModel.ProviderViewModel.SearchOptions.DateCreatedPeriod == PeriodSearchOption.ThisMonth ? null : PeriodSearchOption.ThisMonth;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionPeriodThisMonth"
    };
    // LastMonth for the created date. When it is already set, pressing it sets DateCreatedPeriod
    // to null.
    SearchCreatedLastMonthCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.DateCreatedPeriod =
        ParentViewModel.ProviderViewModel.SearchOptions.DateCreatedPeriod == PeriodSearchOption.LastMonth ? null : PeriodSearchOption.LastMonth;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionPeriodLastMonth"
    };
    // ThisYear for the created date. Like the other seven created-date commands, it writes only
    // DateCreatedPeriod.
    SearchCreatedThisYearCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.DateCreatedPeriod =
        ParentViewModel.ProviderViewModel.SearchOptions.DateCreatedPeriod == PeriodSearchOption.ThisYear ? null : PeriodSearchOption.ThisYear;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionPeriodThisYear"
    };
    // Last of the eight created-date toggles. After it runs, DateCreatedPeriod is LastYear or
    // null.
    SearchCreatedLastYearCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.DateCreatedPeriod =
        ParentViewModel.ProviderViewModel.SearchOptions.DateCreatedPeriod == PeriodSearchOption.LastYear ? null : PeriodSearchOption.LastYear;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionPeriodLastYear"
    };
    // Item-type toggles write RepositoryType, again nullable, with null meaning no type filter.
    // Only one repository type can be chosen: picking Link while Directory is set switches to
    // Link, and picking Directory twice clears it.
    SearchTypeDirectoryCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType =
        ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType == RepositoryItemType.Directory ? null : RepositoryItemType.Directory;
    })
    {
      LabelTranslationKey = "KnitExplorer_RepositoryItemTypeDisplayText_Directory"
    };
    // Link toggle. It shares the RepositoryType slot with the other twelve type commands.
    SearchTypeLinkCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType =
        ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType == RepositoryItemType.Link ? null : RepositoryItemType.Link;
    })
    {
      LabelTranslationKey = "KnitExplorer_RepositoryItemTypeDisplayText_Link"
    };
    // Choosing the KnittingElement type here neither sets nor clears ModuleType or ModuleSubType.
    // The knitting-element type and subtype commands further down write their own slots
    // independently of RepositoryType.
    SearchTypeKnittingElementCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType =
        ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType == RepositoryItemType.KnittingElement ? null : RepositoryItemType.KnittingElement;
    })
    {
      LabelTranslationKey = "KnitExplorer_RepositoryItemTypeDisplayText_KnittingElement"
    };
    // PatternElement toggle. Like its neighbours, it replaces any other repository type that is
    // currently set.
    SearchTypePatternElementCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType =
        ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType == RepositoryItemType.PatternElement ? null : RepositoryItemType.PatternElement;
    })
    {
      LabelTranslationKey = "KnitExplorer_RepositoryItemTypeDisplayText_PatternElement"
    };
    // The command is named ColorArrangeElement, but it writes RepositoryItemType.ColorArrangement;
    // the enum member is the value that reaches SearchOptions.
    SearchTypeColorArrangeElementCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType =
        ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType == RepositoryItemType.ColorArrangement ? null : RepositoryItemType.ColorArrangement;
    })
    {
      LabelTranslationKey = "KnitExplorer_RepositoryItemTypeDisplayText_ColorArrangeElement"
    };
    // Machine toggle. The same replace-or-clear rule applies, with null as the cleared state.
    SearchTypeMachineCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType =
        ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType == RepositoryItemType.Machine ? null : RepositoryItemType.Machine;
    })
    {
      LabelTranslationKey = "KnitExplorer_RepositoryItemTypeDisplayText_Machine"
    };
    // LineShape toggle. It sits in the same single-value RepositoryType slot as GradingShape
    // below, so the two cannot both be selected.
    SearchTypeLineShapeCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType =
        ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType == RepositoryItemType.LineShape ? null : RepositoryItemType.LineShape;
    })
    {
      LabelTranslationKey = "KnitExplorer_RepositoryItemTypeDisplayText_LineShape"
    };
    // GradingShape toggle. Selecting it while LineShape is set replaces LineShape.
    SearchTypeGradingShapeCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType =
        ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType == RepositoryItemType.GradingShape ? null : RepositoryItemType.GradingShape;
    })
    {
      LabelTranslationKey = "KnitExplorer_RepositoryItemTypeDisplayText_GradingShape"
    };
    // The command name says knitting arrange element, but the enum member it writes is
    // ModuleArrangement. Trace filter values by the enum member rather than the command name.
    SearchTypeKnittingArrangeElementCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType =
        ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType == RepositoryItemType.ModuleArrangement ? null : RepositoryItemType.ModuleArrangement;
    })
    {
      LabelTranslationKey = "KnitExplorer_RepositoryItemTypeDisplayText_KnittingArrangeElement"
    };
    // NeedleAction toggle. It follows the same equality test against the current RepositoryType.
    SearchTypeNeedleActionCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType =
        ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType == RepositoryItemType.NeedleAction ? null : RepositoryItemType.NeedleAction;
    })
    {
      LabelTranslationKey = "KnitExplorer_RepositoryItemTypeDisplayText_NeedleAction"
    };
    // Writes RepositoryItemType.YarnType, while the command property is named without the Type
    // suffix.
    SearchTypeYarnCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType =
        ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType == RepositoryItemType.YarnType ? null : RepositoryItemType.YarnType;
    })
    {
      LabelTranslationKey = "KnitExplorer_RepositoryItemTypeDisplayText_YarnType"
    };
    // Last of the thirteen repository-type commands, Directory through YarnTexture, all writing
    // RepositoryType.
    SearchTypeYarnTextureCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType =
        ParentViewModel.ProviderViewModel.SearchOptions.RepositoryType == RepositoryItemType.YarnTexture ? null : RepositoryItemType.YarnTexture;
    })
    {
      LabelTranslationKey = "KnitExplorer_RepositoryItemTypeDisplayText_YarnTexture"
    };
    // ModuleType is shared by four commands: DrawingModule, JacquardElement, TechnicModule and
    // StartElement. Selecting one replaces whichever of the others is set.
    SearchKnittingElementTypeDrawingModuleCommand = new ActionRibbonCommand(() =>
    {
      // Knitting-element types reset to ModuleTypes.Undefined rather than null, so None is this slot's
      // "no filter" value. Only one module type is selectable at a time.
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleType =
        ParentViewModel.ProviderViewModel.SearchOptions.ModuleType == ModuleTypes.DrawingModule ? ModuleTypes.Undefined : ModuleTypes.DrawingModule;
    })
    {
      LabelTranslationKey = "EnumToString_KnittingElementTypes_DrawingModule"
    };
    // JacquardElement toggle. Pressed again while active, it writes ModuleTypes.Undefined, not
    // null.
    SearchKnittingElementTypeJacquardElementCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleType =
        ParentViewModel.ProviderViewModel.SearchOptions.ModuleType == ModuleTypes.JacquardElement ? ModuleTypes.Undefined : ModuleTypes.JacquardElement;
    })
    {
      LabelTranslationKey = "EnumToString_KnittingElementTypes_Jacquard"
    };
    // TechnicModule toggle. It changes ModuleType only; RepositoryType and ModuleSubType keep
    // their values.
    SearchKnittingElementTypeTechnicModuleCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleType =
        ParentViewModel.ProviderViewModel.SearchOptions.ModuleType == ModuleTypes.TechnicModule ? ModuleTypes.Undefined : ModuleTypes.TechnicModule;
    })
    {
      LabelTranslationKey = "EnumToString_KnittingElementTypes_TechnicModule"
    };
    // StartElement toggle, the last of the four module-type commands.
    SearchKnittingElementTypeStartElementCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleType =
        ParentViewModel.ProviderViewModel.SearchOptions.ModuleType == ModuleTypes.StartElement ? ModuleTypes.Undefined : ModuleTypes.StartElement;
    })
    {
      LabelTranslationKey = "EnumToString_KnittingElementTypes_StartElement"
    };
    SearchKnittingElementSubTypeIntarsiaKnitInCommand = new ActionRibbonCommand(() =>
    {
      // Subtypes clear to ModuleSubTypes.Undefined, which acts as "no subtype filter" here.
      // Every subtype button writes the same slot, so selecting one replaces any other. Changing
      // the module type above does not clear this slot.
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.IntarsiaKnitIn
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.IntarsiaKnitIn;
    })
    {
      LabelTranslationKey = "KnittingElementSubTypes_IntarsiaKnitIn"
    };
    // IntarsiaKnitOut toggle. Because it shares the subtype slot with IntarsiaKnitIn, moving
    // between the two replaces rather than combines them.
    SearchKnittingElementSubTypeIntarsiaKnitOutCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.IntarsiaKnitOut
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.IntarsiaKnitOut;
    })
    {
      LabelTranslationKey = "KnittingElementSubTypes_IntarsiaKnitOut"
    };
    // Writes IntarsiaNodeStart, but its label key is named for an intarsia knit-in binding. The
    // names differ, so search by the enum member when tracing this filter.
    SearchKnittingElementSubTypeIntarsiaNodeStartCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.IntarsiaNodeStart
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.IntarsiaNodeStart;
    })
    {
      LabelTranslationKey = "KnittingElementSubTypes_IntarsiaKnitInBinding"
    };
    // Writes IntarsiaNodeEnd with a label key named for an intarsia knit-out binding; as with
    // NodeStart, the enum member and the label key have different names.
    SearchKnittingElementSubTypeIntarsiaNodeEndCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.IntarsiaNodeEnd
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.IntarsiaNodeEnd;
    })
    {
      LabelTranslationKey = "KnittingElementSubTypes_IntarsiaKnitOutBinding"
    };
    // IntarsiaNode is a value separate from IntarsiaNodeStart and IntarsiaNodeEnd. The equality
    // test is exact, so pressing IntarsiaNode while NodeStart is set replaces it.
    SearchKnittingElementSubTypeIntarsiaNodeCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.IntarsiaNode
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.IntarsiaNode;
    })
    {
      LabelTranslationKey = "KnittingElementSubTypes_IntarsiaNode"
    };
    // IntarsiaBinding toggle, in the same single subtype slot as the rest.
    SearchKnittingElementSubTypeIntarsiaBindingCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.IntarsiaBinding
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.IntarsiaBinding;
    })
    {
      LabelTranslationKey = "KnittingElementSubTypes_IntarsiaBinding"
    };
    // IntarsiaFeedIn toggle. It is the last of the intarsia family, whose commands all write
    // ModuleSubType.
    SearchKnittingElementSubTypeIntarsiaFeedInCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.IntarsiaFeedIn
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.IntarsiaFeedIn;
    })
    {
      LabelTranslationKey = "KnittingElementSubTypes_IntarsiaFeedIn"
    };
    // Jacquard subtypes use the same ModuleSubType slot as the intarsia subtypes, so at most one
    // subtype of any family is active. The shown code lets a jacquard subtype stay set while
    // ModuleType holds a different type, such as TechnicModule.
    SearchKnittingElementSubTypeJacquardEmptyCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.JacquardEmpty
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.JacquardEmpty;
    })
    {
      // Jacquard subtype labels use JacquardType_ keys rather than the KnittingElementSubTypes_
      // keys of the other subtype commands.
      LabelTranslationKey = "JacquardType_Empty"
    };
    // JacquardNetFull toggle. It replaces any other subtype that is set, intarsia ones included.
    SearchKnittingElementSubTypeJacquardNetFullCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.JacquardNetFull
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.JacquardNetFull;
    })
    {
      LabelTranslationKey = "JacquardType_NetFull"
    };
    // The net variants 1x1 through 1x4 are four distinct subtype values. Moving from Net1x1 to
    // Net1x2 swaps the value rather than adding to it.
    SearchKnittingElementSubTypeJacquardNet1x1Command = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.JacquardNet1x1
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.JacquardNet1x1;
    })
    {
      LabelTranslationKey = "JacquardType_Net1x1"
    };
    SearchKnittingElementSubTypeJacquardNet1x2Command = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.JacquardNet1x2
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.JacquardNet1x2;
    })
    {
      LabelTranslationKey = "JacquardType_Net1x2"
    };
    // Net1x3 toggle. It clears only when ModuleSubType is exactly JacquardNet1x3.
    SearchKnittingElementSubTypeJacquardNet1x3Command = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.JacquardNet1x3
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.JacquardNet1x3;
    })
    {
      LabelTranslationKey = "JacquardType_Net1x3"
    };
    // Net1x4 toggle, last of the numbered net variants.
    SearchKnittingElementSubTypeJacquardNet1x4Command = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.JacquardNet1x4
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.JacquardNet1x4;
    })
    {
      LabelTranslationKey = "JacquardType_Net1x4"
    };
    // JacquardStripeTwill toggle. It follows the same Undefined-when-equal rule.
    SearchKnittingElementSubTypeJacquardStripeTwillCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.JacquardStripeTwill
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.JacquardStripeTwill;
    })
    {
      LabelTranslationKey = "JacquardType_StripeTwill"
    };
    // BorderFixation is a value of its own. It does not match BorderFixationWeft or
    // BorderFixationWeftShorten further down, so pressing it while one of those is set replaces
    // that value.
    SearchKnittingElementSubTypeBorderFixationCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.BorderFixation
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.BorderFixation;
    })
    {
      LabelTranslationKey = "KnittingElementSubTypes_BorderFixation"
    };
    // The protection-row pair, with and without comb, are two values in one slot; choosing one
    // drops the other.
    SearchKnittingElementSubTypeProtectionRowsWithCombCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.ProtectionRowsWithComb
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.ProtectionRowsWithComb;
    })
    {
      LabelTranslationKey = "KnittingElementSubTypes_ProtectionRowsWithComb"
    };
    // ProtectionRowsWithoutComb toggle. Pressed while active, it writes ModuleSubTypes.Undefined.
    SearchKnittingElementSubTypeProtectionRowsWithoutCombCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.ProtectionRowsWithoutComb
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.ProtectionRowsWithoutComb;
    })
    {
      LabelTranslationKey = "KnittingElementSubTypes_ProtectionRowsWithoutComb"
    };
    // YGHome toggle. It uses the same single-slot, exact-equality rule as every subtype command.
    SearchKnittingElementSubTypeYGHomeCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.YGHome
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.YGHome;
    })
    {
      LabelTranslationKey = "KnittingElementSubTypes_YGHome"
    };
    // Three multi-gauge transfer subtypes follow: coarse-to-fine split, coarse-to-fine stitch and
    // fine-to-coarse. Each is a separate value, and each replaces the others.
    SearchKnittingElementSubTypeMultiGaugeTransferCoarseToFineSplitCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.MultiGaugeTransferCoarseToFineSplit
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.MultiGaugeTransferCoarseToFineSplit;
    })
    {
      LabelTranslationKey =
        "KnittingElementSubTypes_MultiGaugeTransferCoarseToFineSplit"
    };
    SearchKnittingElementSubTypeMultiGaugeTransferCoarseToFineStitchCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.MultiGaugeTransferCoarseToFineStitch
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.MultiGaugeTransferCoarseToFineStitch;
    })
    {
      LabelTranslationKey =
        "KnittingElementSubTypes_MultiGaugeTransferCoarseToFineStitch"
    };
    // Fine-to-coarse transfer toggle, the third of the transfer subtypes.
    SearchKnittingElementSubTypeMultiGaugeTransferFineToCoarseCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.MultiGaugeTransferFineToCoarse
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.MultiGaugeTransferFineToCoarse;
    })
    {
      LabelTranslationKey =
        "KnittingElementSubTypes_MultiGaugeTransferFineToCoarse"
    };
    // Four net pickup and net end commands follow, for intarsia and block jacquard. Each writes
    // its own member, so pickup and end cannot be selected together.
    SearchKnittingElementSubTypeNetPickupIntarsiaJacquardCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.NetPickupIntarsiaJacquard
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.NetPickupIntarsiaJacquard;
    })
    {
      LabelTranslationKey =
        "KnittingElementSubTypes_NetPickupIntarsiaJacquard"
    };
    // NetEndIntarsiaJacquard toggle. Its property is declared in a different order from
    // construction, which has no effect on behaviour.
    SearchKnittingElementSubTypeNetEndIntarsiaJacquardCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.NetEndIntarsiaJacquard
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.NetEndIntarsiaJacquard;
    })
    {
      LabelTranslationKey =
        "KnittingElementSubTypes_NetEndIntarsiaJacquard"
    };
    // NetPickupBlockJacquard toggle. It replaces NetPickupIntarsiaJacquard if that is set.
    SearchKnittingElementSubTypeNetPickupBlockJacquardCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.NetPickupBlockJacquard
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.NetPickupBlockJacquard;
    })
    {
      LabelTranslationKey =
        "KnittingElementSubTypes_NetPickupBlockJacquard"
    };
    // NetEndBlockJacquard toggle, the last of the net pickup and end group.
    SearchKnittingElementSubTypeNetEndBlockJacquardCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.NetEndBlockJacquard
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.NetEndBlockJacquard;
    })
    {
      LabelTranslationKey =
        "KnittingElementSubTypes_NetEndBlockJacquard"
    };
    // The comb-yarn and float-and-lock subtypes come in 1-piece and 2-piece members. Each piece
    // count is its own value, so 1Piece and 2Piece replace each other.
    SearchKnittingElementSubTypeCombYarn1PieceCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.CombYarn1Piece
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.CombYarn1Piece;
    })
    {
      LabelTranslationKey = "KnittingElementSubTypes_CombYarn1Piece"
    };
    // CombYarn2Piece toggle. Pressed again while active, it writes ModuleSubTypes.Undefined.
    SearchKnittingElementSubTypeCombYarn2PieceCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.CombYarn2Piece
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.CombYarn2Piece;
    })
    {
      LabelTranslationKey = "KnittingElementSubTypes_CombYarn2Piece"
    };
    // FloatAndLock1Piece toggle. It shares the subtype slot with the comb-yarn values, so it
    // replaces them too.
    SearchKnittingElementSubTypeFloatAndLock1PieceCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.FloatAndLock1Piece
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.FloatAndLock1Piece;
    })
    {
      LabelTranslationKey = "KnittingElementSubTypes_FloatAndLock1Piece"
    };
    // FloatAndLock2Piece toggle. It uses the same exact-equality clear as its 1-piece counterpart.
    SearchKnittingElementSubTypeFloatAndLock2PieceCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.FloatAndLock2Piece
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.FloatAndLock2Piece;
    })
    {
      LabelTranslationKey = "KnittingElementSubTypes_FloatAndLock2Piece"
    };
    // KnitInEmptyRoom2Piece toggle. It has a single member here, with no 1-piece counterpart among
    // these commands.
    SearchKnittingElementSubTypeKnitInEmptyRoom2PieceCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.KnitInEmptyRoom2Piece
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.KnitInEmptyRoom2Piece;
    })
    {
      LabelTranslationKey =
        "KnittingElementSubTypes_KnitInEmptyRoom2Piece"
    };
    // FancyStitchJacquard toggle. Its label uses a KnittingElementSubTypes_ key even though the
    // name mentions jacquard.
    SearchKnittingElementSubTypeFancyStitchJacquardCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.FancyStitchJacquard
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.FancyStitchJacquard;
    })
    {
      LabelTranslationKey =
        "KnittingElementSubTypes_FancyStitchJacquard"
    };
    // JacquardFadeoutBorder toggle. Its label uses a JacquardType_ key, like the other jacquard
    // subtypes above.
    SearchKnittingElementSubTypeJacquardFadeoutBorderCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.JacquardFadeoutBorder
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.JacquardFadeoutBorder;
    })
    {
      LabelTranslationKey =
        "JacquardType_FadeoutBorder"
    };
    // The member access is split across lines after ModuleSubTypes., but both branches still name
    // the single member KnittingTransitionBeltTakeDown.
    SearchKnittingElementSubTypeKnittingTransitionBeltTakeDownCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.
                                                                        KnittingTransitionBeltTakeDown
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.
                                                                          KnittingTransitionBeltTakeDown;
    })
    {
      LabelTranslationKey =
        "KnittingElementSubTypes_KnittingTransitionBeltTakeDown"
    };
    // The 2-piece belt take-down is a separate member from the one above, so it replaces that
    // value rather than matching it.
    SearchKnittingElementSubTypeKnittingTransitionBeltTakeDown2PieceCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.
                                                                        KnittingTransitionBeltTakeDown2Piece
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.
                                                                          KnittingTransitionBeltTakeDown2Piece;
    })
    {
      LabelTranslationKey =
        "KnittingElementSubTypes_KnittingTransitionBeltTakeDown2Piece"
    };
    // BorderFixationWeft toggle. Exact equality means it neither matches nor clears plain
    // BorderFixation.
    SearchKnittingElementSubTypeBorderFixationWeftCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.
                                                                        BorderFixationWeft
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.
                                                                          BorderFixationWeft;
    })
    {
      LabelTranslationKey =
        "KnittingElementSubTypes_BorderFixationWeft"
    };
    // BorderFixationWeftShorten is yet another distinct member; pressing it while
    // BorderFixationWeft is set replaces that value.
    SearchKnittingElementSubTypeBorderFixationWeftShortenCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.
                                                                        BorderFixationWeftShorten
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.
                                                                          BorderFixationWeftShorten;
    })
    {
      LabelTranslationKey =
        "KnittingElementSubTypes_BorderFixationWeftShorten"
    };
    // MultiGauge is a member of its own. Toggling it is unrelated to the three MultiGaugeTransfer
    // values, apart from replacing them because they share the slot.
    SearchKnittingElementSubTypeMultiGaugeCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.MultiGauge
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.MultiGauge;
    })
    {
      LabelTranslationKey =
        "KnittingElementSubTypes_MultiGauge"
    };
    // Five Kw start subtypes follow: all tubulars together, and long or short tubular with or
    // without protection thread. Each is a separate member in the same slot.
    SearchKnittingElementSubTypeKwStartAllTubularsTogetherCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.
                                                                        KwStartAllTubularsTogether
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.
                                                                          KwStartAllTubularsTogether;
    })
    {
      LabelTranslationKey =
        "KnittingElementSubTypes_KwStartAllTubularsTogether"
    };
    // Long tubular with protection thread. The with and without variants are different members, so
    // they replace each other.
    SearchKnittingElementSubTypeKwStartLongTubularWithProtectionThreadCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.
                                                                        KwStartLongTubularWithProtectionThread
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.
                                                                          KwStartLongTubularWithProtectionThread;
    })
    {
      LabelTranslationKey =
        "KnittingElementSubTypes_KwStartLongTubularWithProtectionThread"
    };
    // Long tubular without protection thread. Pressed while active, it writes Undefined.
    SearchKnittingElementSubTypeKwStartLongTubularWithoutProtectionThreadCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.
                                                                        KwStartLongTubularWithoutProtectionThread
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.
                                                                          KwStartLongTubularWithoutProtectionThread;
    })
    {
      LabelTranslationKey =
        "KnittingElementSubTypes_KwStartLongTubularWithoutProtectionThread"
    };
    // Short tubular with protection thread. It follows the same exact-equality toggle.
    SearchKnittingElementSubTypeKwStartShortTubularWithProtectionThreadCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.
                                                                        KwStartShortTubularWithProtectionThread
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.
                                                                          KwStartShortTubularWithProtectionThread;
    })
    {
      LabelTranslationKey =
        "KnittingElementSubTypes_KwStartShortTubularWithProtectionThread"
    };
    // The last subtype command. After it runs, ModuleSubType holds this member or Undefined.
    SearchKnittingElementSubTypeKwStartShortTubularWithoutProtectionThreadCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType = ParentViewModel.ProviderViewModel.SearchOptions.ModuleSubType ==
                                                                      ModuleSubTypes.
                                                                        KwStartShortTubularWithoutProtectionThread
                                                                        ? ModuleSubTypes.Undefined
                                                                        : ModuleSubTypes.
                                                                          KwStartShortTubularWithoutProtectionThread;
    })
    {
      LabelTranslationKey =
        "KnittingElementSubTypes_KwStartShortTubularWithoutProtectionThread"
    };
    // Size toggles write ObjectSize, which is nullable, with null meaning no size filter. Six
    // sizes, Tiny through Giant, share the slot, so at most one is active. Example: Small set,
    // then Medium pressed, gives Medium; Medium pressed again gives null.
    SearchSizeTinyCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ObjectSize = ParentViewModel.ProviderViewModel.SearchOptions.ObjectSize == ObjectSizeSearchOption.Tiny
                                                                     ? null
                                                                     : ObjectSizeSearchOption.Tiny;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionSizeTiny"
    };
    // Small toggle. It clears only when ObjectSize is exactly Small.
    SearchSizeSmallCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ObjectSize = ParentViewModel.ProviderViewModel.SearchOptions.ObjectSize == ObjectSizeSearchOption.Small
                                                                     ? null
                                                                     : ObjectSizeSearchOption.Small;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionSizeSmall"
    };
    // Medium toggle. Any other size, or null, is overwritten with Medium.
    SearchSizeMediumCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ObjectSize = ParentViewModel.ProviderViewModel.SearchOptions.ObjectSize == ObjectSizeSearchOption.Medium
                                                                     ? null
                                                                     : ObjectSizeSearchOption.Medium;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionSizeMedium"
    };
    // Large toggle. It uses the same replace-or-clear rule as the other sizes.
    SearchSizeLargeCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ObjectSize = ParentViewModel.ProviderViewModel.SearchOptions.ObjectSize == ObjectSizeSearchOption.Large
                                                                     ? null
                                                                     : ObjectSizeSearchOption.Large;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionSizeLarge"
    };
    // Huge toggle. It replaces a set Giant or Large rather than widening the range.
    SearchSizeHugeCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ObjectSize = ParentViewModel.ProviderViewModel.SearchOptions.ObjectSize == ObjectSizeSearchOption.Huge
                                                                     ? null
                                                                     : ObjectSizeSearchOption.Huge;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionSizeHuge"
    };
    // Giant toggle, last of the six sizes.
    SearchSizeGiantCommand = new ActionRibbonCommand(() =>
    {
      ParentViewModel.ProviderViewModel.SearchOptions.ObjectSize = ParentViewModel.ProviderViewModel.SearchOptions.ObjectSize == ObjectSizeSearchOption.Giant
                                                                     ? null
                                                                     : ObjectSizeSearchOption.Giant;
    })
    {
      LabelTranslationKey = "KnitExplorer_SearchOptionSizeGiant"
    };
    // Tab commands assign TabType outright instead of toggling, so pressing the active tab's
    // command again keeps it active. They are plain ActionCommand objects with no label or image
    // keys.
    SetHomeTabActiveCommand = new ActionCommand(() => { ParentViewModel.ProviderViewModel.TabType = TabType.Home; });
    SetViewTabActiveCommand = new ActionCommand(() => { ParentViewModel.ProviderViewModel.TabType = TabType.View; });
    // Same direct assignment for the Development tab; as with the other tab commands, there is no
    // null check on ProviderViewModel.
    SetDevelopmentTabActiveCommand =
      new ActionCommand(() => { ParentViewModel.ProviderViewModel.TabType = TabType.Development; });
    SetSearchTabActiveCommand = new ActionCommand(() => { ParentViewModel.ProviderViewModel.TabType = TabType.Search; });
    // Loads the stored separator flag and routes it through the setter. The setter pushes it to
    // the detail view and writes the same value back through InterProcessData, even when it is
    // unchanged.
    IsPatternRowSeparatorVisibleInPreview = InterProcessData.GetIsPatternRowSeparatorVisibleInPreview();
    // The design-rows setter compares against the field's initial false. A stored true is
    // therefore pushed to the detail view and InterProcessData, while a stored false changes
    // nothing.
    IsDesignRowsVisibleInPreview = InterProcessData.GetIsDesignRowsVisibleInPreview();
  }

  /// <summary>
  /// Enabled only in the details view; see its can-execute callback.
  /// </summary>
  public ActionRibbonCommand AddColumnViewOptionCommand { get; }

  /// <summary>
  /// Bound to the Exit ribbon button; runs OnExitCommandExecute.
  /// </summary>
  public ActionRibbonCommand ExitCommand { get; }

  public ActionRibbonCommand OptionsCommand { get; }

  /// <summary>
  /// Set once in the constructor and never replaced. Every command lambda and both preview setters
  /// go through it, so it must be non-null for any of them to run.
  /// </summary>
  public MainWindowKnitExplorerViewModel ParentViewModel { get; }

  /// <summary>
  /// Toggles the preview tool window and records the preview preference; see
  /// OnShowDetailViewCommandExecute.
  /// </summary>
  public ActionRibbonCommand ShowDetailViewCommand { get; }

  /// <summary>
  /// Toggles the navigation tool window's IsOpen.
  /// </summary>
  public ActionRibbonCommand ShowNavigationViewCommand { get; }

  /// <summary>
  /// Opens the help topic for the running edition, falling back to the start page.
  /// </summary>
  public ActionRibbonCommand ShowToolWindowHelpCommand { get; }

  public ActionRibbonCommand SortByCommand { get; }

  /// <summary>
  /// Tab switching commands. Each writes ParentViewModel.ProviderViewModel.TabType to Home, View,
  /// Development or Search.
  /// </summary>
  public ActionCommand SetHomeTabActiveCommand { get; }
  public ActionCommand SetViewTabActiveCommand { get; }
  public ActionCommand SetDevelopmentTabActiveCommand { get; }
  public ActionCommand SetSearchTabActiveCommand { get; }
  
  public ActionCommand Method1Command { get; }

  public ActionCommand Method2Command { get; }

  public ActionCommand Method3Command { get; }

  public ActionCommand Method4Command { get; }
  /// <summary>
  /// Filter toggle commands start here, and each prefix maps to one SearchOptions slot:
  /// SearchLastModify to LastModifyPeriod, SearchCreated to DateCreatedPeriod, SearchType to
  /// RepositoryType, SearchKnittingElementType to ModuleType, SearchKnittingElementSubType to
  /// ModuleSubType, and SearchSize to ObjectSize.
  /// </summary>
  public ActionRibbonCommand SearchLastModifyTodayCommand { get; }
  public ActionRibbonCommand SearchLastModifyYesterdayCommand { get; }
  public ActionRibbonCommand SearchLastModifyThisWeekCommand { get; }
  public ActionRibbonCommand SearchLastModifyLastWeekCommand { get; }
  public ActionRibbonCommand SearchLastModifyThisMonthCommand { get; }
  public ActionRibbonCommand SearchLastModifyLastMonthCommand { get; }
  public ActionRibbonCommand SearchLastModifyThisYearCommand { get; }
  public ActionRibbonCommand SearchLastModifyLastYearCommand { get; }
  public ActionRibbonCommand SearchCreatedTodayCommand { get; }
  public ActionRibbonCommand SearchCreatedYesterdayCommand { get; }
  public ActionRibbonCommand SearchCreatedThisWeekCommand { get; }
  public ActionRibbonCommand SearchCreatedLastWeekCommand { get; }
  public ActionRibbonCommand SearchCreatedThisMonthCommand { get; }
  public ActionRibbonCommand SearchCreatedLastMonthCommand { get; }
  public ActionRibbonCommand SearchCreatedThisYearCommand { get; }
  public ActionRibbonCommand SearchCreatedLastYearCommand { get; }
  public ActionRibbonCommand SearchTypeDirectoryCommand { get; }
  public ActionRibbonCommand SearchTypeLinkCommand { get; }
  public ActionRibbonCommand SearchTypeKnittingElementCommand { get; }
  public ActionRibbonCommand SearchTypePatternElementCommand { get; }
  public ActionRibbonCommand SearchTypeColorArrangeElementCommand { get; }
  public ActionRibbonCommand SearchTypeMachineCommand { get; }
  public ActionRibbonCommand SearchTypeLineShapeCommand { get; }
  public ActionRibbonCommand SearchTypeGradingShapeCommand { get; }
  public ActionRibbonCommand SearchTypeKnittingArrangeElementCommand { get; }
  public ActionRibbonCommand SearchTypeNeedleActionCommand { get; }
  public ActionRibbonCommand SearchTypeYarnCommand { get; }
  public ActionRibbonCommand SearchTypeYarnTextureCommand { get; }
  public ActionRibbonCommand SearchKnittingElementTypeDrawingModuleCommand { get; }
  public ActionRibbonCommand SearchKnittingElementTypeJacquardElementCommand { get; }
  public ActionRibbonCommand SearchKnittingElementTypeTechnicModuleCommand { get; }
  public ActionRibbonCommand SearchKnittingElementTypeStartElementCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeIntarsiaKnitInCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeIntarsiaKnitOutCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeIntarsiaNodeStartCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeIntarsiaNodeEndCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeIntarsiaNodeCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeIntarsiaBindingCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeIntarsiaFeedInCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeJacquardEmptyCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeJacquardNetFullCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeJacquardNet1x1Command { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeJacquardNet1x2Command { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeJacquardNet1x3Command { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeJacquardNet1x4Command { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeJacquardStripeTwillCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeBorderFixationCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeProtectionRowsWithCombCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeProtectionRowsWithoutCombCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeYGHomeCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeMultiGaugeTransferCoarseToFineSplitCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeMultiGaugeTransferCoarseToFineStitchCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeMultiGaugeTransferFineToCoarseCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeNetPickupIntarsiaJacquardCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeNetPickupBlockJacquardCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeNetEndIntarsiaJacquardCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeNetEndBlockJacquardCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeCombYarn1PieceCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeCombYarn2PieceCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeFloatAndLock1PieceCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeFloatAndLock2PieceCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeKnitInEmptyRoom2PieceCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeFancyStitchJacquardCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeJacquardFadeoutBorderCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeKnittingTransitionBeltTakeDownCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeKnittingTransitionBeltTakeDown2PieceCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeBorderFixationWeftCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeBorderFixationWeftShortenCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeMultiGaugeCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeKwStartAllTubularsTogetherCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeKwStartLongTubularWithProtectionThreadCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeKwStartLongTubularWithoutProtectionThreadCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeKwStartShortTubularWithProtectionThreadCommand { get; }
  public ActionRibbonCommand SearchKnittingElementSubTypeKwStartShortTubularWithoutProtectionThreadCommand { get; }
  public ActionRibbonCommand SearchSizeTinyCommand { get; }
  public ActionRibbonCommand SearchSizeSmallCommand { get; }
  public ActionRibbonCommand SearchSizeMediumCommand { get; }
  public ActionRibbonCommand SearchSizeLargeCommand { get; }
  public ActionRibbonCommand SearchSizeHugeCommand { get; }
  public ActionRibbonCommand SearchSizeGiantCommand { get; }

  /// <summary>
  /// Shows or hides row separators in the preview. Each assignment stores the value, forwards it to
  /// the detail view, persists it through InterProcessData and raises change notification. There is
  /// no equality check, so assigning the current value repeats every step.
  /// </summary>
  public bool IsPatternRowSeparatorVisibleInPreview
  {
    get => isPatternRowSeparatorVisibleInPreview;
    set
    {
      isPatternRowSeparatorVisibleInPreview = value;
      // Forwards the flag under the detail view's own property name,
      // IsRasterImageRowSeparatorVisible, so this ribbon flag and that view property stay equal
      // after every set.
      ParentViewModel.ToolWindowDetailViewModel.IsRasterImageRowSeparatorVisible = value;
      // The matching Set call to the Get the constructor uses to restore this flag.
      InterProcessData.SetIsPatternRowSeparatorVisibleInPreview(value);
      OnAutoPropertyChanged();
    }
  }

  /// <summary>
  /// Shows or hides design rows in the preview. It returns early when the value is unchanged, so a
  /// repeated assignment neither touches the detail view nor writes to InterProcessData nor raises
  /// notification. Example: false to true forwards true, and assigning true again does nothing.
  /// </summary>
  public bool IsDesignRowsVisibleInPreview
  {
    get => isDesignRowsVisibleInPreview;
    set
    {
      if (isDesignRowsVisibleInPreview == value) return;
      isDesignRowsVisibleInPreview = value;
      // Forwarded under the same property name on the detail view model, before the value is
      // persisted.
      ParentViewModel.ToolWindowDetailViewModel.IsDesignRowsVisibleInPreview = value;
      InterProcessData.SetIsDesignRowsVisibleInPreview(value);
      OnAutoPropertyChanged();
    }
  }

  /// <summary>
  /// UsedImplicitly tells JetBrains code analysis that the method is used even though no C# code
  /// calls it. The handler sets IsSearchActive when the search area gains focus, and the null check
  /// skips this when there is no provider yet.
  /// </summary>
  [UsedImplicitly]
  public void OnGotFocusHandler(object sender, RoutedEventArgs e)
  {
    // prevent advanced search window from closing when mouse move very fast
    if (ParentViewModel.ProviderViewModel != null) ParentViewModel.ProviderViewModel.SearchOptions.IsSearchActive = true;
  }

  /// <summary>
  /// Same effect as OnGotFocusHandler, but triggered by mouse capture instead of keyboard focus.
  /// Neither handler ever sets IsSearchActive back to false.
  /// </summary>
  [UsedImplicitly]
  public void OnGotMouseCaptureHandler(object sender, MouseEventArgs e)
  {
    // prevent advanced search window from closing when mouse move very fast
    if (ParentViewModel.ProviderViewModel != null) ParentViewModel.ProviderViewModel.SearchOptions.IsSearchActive = true;
  }

  /// <summary>
  /// Enables the add-column button only while the element tool window's ItemsViewType is
  /// ActiveViewType.Details; any other view type disables it. The command parameter is ignored.
  /// </summary>
  private bool OnAddColumnViewOptionCommandCanExecute(object obj)
  {
    return ParentViewModel.ToolWindowElementViewModel.ItemsViewType ==
           ActiveViewType.Details;
  }

  private void OnAddColumnViewOptionCommandExecute()
  {
  }

  /// <summary>
  /// Closes the main window if there is one; the null-conditional call does nothing when
  /// Application.Current.MainWindow is null. Whether the process then ends depends on the
  /// application's WPF shutdown mode.
  /// </summary>
  private void OnExitCommandExecute()
  {
    Application.Current.MainWindow?.Close();
  }

  /// <summary>
  /// Toggles the preview tool window and records the new state as a preview preference. With either
  /// Ctrl key held, it is stored on the active directory's MetaDataPreviewState; otherwise it
  /// becomes the provider's DefaultPreviewState. Example: with the preview closed, a Ctrl+click
  /// opens it and sets the active directory to On, leaving the default alone.
  /// </summary>
  private void OnShowDetailViewCommandExecute()
  {
    // The toggle runs first because both branches below read IsOpen afterwards, so the stored
    // state is the new one, not the old.
    ParentViewModel.ToolWindowDetailViewModel.IsOpen = !ParentViewModel.ToolWindowDetailViewModel.IsOpen;

    // Sometimes the preview window opens with no details or with wrong but not null details (context bug?)
    // Therefore it is necessary call OnSelectionChanged() manually
    ParentViewModel.ToolWindowDetailViewModel.OnSelectionChanged(this, null);

    // Keyboard.IsKeyDown reads the live key state when the command runs, so the branch follows the
    // modifier held at click time.
    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
    {
      // Without an active directory, the Ctrl path records nothing, though the window has still
      // been toggled.
      if (ParentViewModel.ProviderViewModel?.ActiveDirectory != null)
        ParentViewModel.ProviderViewModel.ActiveDirectory.MetaDataPreviewState = ParentViewModel.ToolWindowDetailViewModel.IsOpen
          ? PreviewStateType.On
          : PreviewStateType.Off;
    }
    else
    {
      // A plain click stores the new state as the provider-wide default; for example, closing the
      // preview sets DefaultPreviewState to Off.
      ParentViewModel.ProviderViewModel.DefaultPreviewState = ParentViewModel.ToolWindowDetailViewModel.IsOpen
        ? PreviewStateType.On
        : PreviewStateType.Off;
    }
  }

  /// <summary>
  /// Flips the navigation tool window's IsOpen. Unlike the preview toggle, this state is not
  /// recorded as a preference anywhere.
  /// </summary>
  private void OnShowNavigationViewCommandExecute()
  {
    ParentViewModel.ToolWindowNavigationViewModel.IsOpen = !ParentViewModel.ToolWindowNavigationViewModel.IsOpen;
  }

  /// <summary>
  /// Prepares local help, then opens one help topic in the browser based on the edition flags.
  /// IsDesign is tested before IsLite, so if both are true the designer topic is opened. Any
  /// exception inside the try falls back to the start page topic, whether it comes from the flag
  /// checks, building the URI or starting the browser.
  /// </summary>
  private void OnShowToolWindowHelpCommandExecute()
  {
    IHelpSystem helpSystem = DependencyInjectionFactory.GetInstance<IHelpSystem>();
    // Runs outside the try, so an exception here is not caught by the start-page fallback below.
    helpSystem.PrepareLocalHelp();
    try
    {
      if (MainWindowKnitExplorerViewModel.IsDesign)
      {
        // open kex design help
        ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.KExDesigner));
      }
      else if (MainWindowKnitExplorerViewModel.IsLite)
      {
        // open kex lite help
        ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.KExLite));
      }
      else
      {
        // open kex xf help
        ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.KExXf));
      }
    }
    catch
    {
      // Start page fallback. If opening this topic throws as well, the exception propagates out of
      // the handler.
      ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.Startpage));
    }
  }

  /// <summary>
  /// Resolves the dialog from the dependency injection container, initialises it with the parent's
  /// ProjectKind, shows it modally over the main window and then calls Cleanup. Init has to come
  /// before DoModal, and Cleanup comes last.
  /// </summary>
  private void OnOptionsCommandExecute()
  {
    IOptionsDialog optionsDialog = DependencyInjectionFactory.GetInstance<IOptionsDialog>();
    optionsDialog.Init(false, ParentViewModel.ProjectKind);
    // A modal call blocks until the dialog closes, so Cleanup on the next line runs only after the
    // user has finished with the dialog.
    optionsDialog.DoModal(Application.Current.MainWindow, false);
    optionsDialog.Cleanup();
  }

  private bool OnSortByCommandCanExecute(object obj)
  {
    return true;
  }

  private void OnSortByCommandExecute()
  {
  }

  private void OnMethod1CommandExecute()
  {
  }

  private void OnMethod2CommandExecute()
  {
  }

  private void OnMethod3CommandExecute()
  {
  }

  private void OnMethod4CommandExecute()
  {
  }
}
