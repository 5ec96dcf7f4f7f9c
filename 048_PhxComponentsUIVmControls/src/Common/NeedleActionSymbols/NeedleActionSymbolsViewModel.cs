/*
 * Builds the needle action symbol palette of a tool window and keeps its selection in step with
 * the global drawing attributes. InitNeedleActions looks up each wanted symbol in the factory's
 * needle action list and wraps it in a NeedleActionSymbolItemViewModel, which fills the standard
 * and additional group collections. A theme change clears both collections and builds them again.
 * Choosing a symbol or running the delete command writes needle action ids into the global status.
 * The DrawingAttributes Changed handler reads those attributes back to set each item's IsSelected
 * and the delete toggle. Cleanup must be called to detach both event handlers.
 */
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.VmControls.Common.NotSunkenSymbols;
using System.Collections.ObjectModel;
using Phx.Components.UI.VmControls.Common.ShapeAttributeSymbols;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.BaseClasses;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Framework;
using Phx.Components.ViewModelFactory.StaticRepositories.NeedleAction;
using Phx.Components.UI;
using Phx.Extensions;
using System;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.VmControls.Common.NeedleActionSymbols;

[HelpTopic(HelpTopicId.KnittingElementNeedleAction_BasicSymbols)]
public class NeedleActionSymbolsViewModel : ToolWindowContentViewModelBase
{
    #region fields

    /// <summary>
    /// Backing field of IsDeleteNeedleActionChecked. Within this class it is written only at the
    /// end of OnGlobalStatusDrawingAttributesChanged.
    /// </summary>
    private bool isDeleteNeedleActionChecked;
#endregion
#region ctors

/// <summary>
/// The order of steps matters here. The collections and DrawingAttributes must exist before the
/// Changed handler is attached, because the handler reads both. InitNeedleActions runs last, once
/// everything it fills is in place.
/// </summary>
public NeedleActionSymbolsViewModel(IGeneralOptionViewModel generalOptionViewModel, IPatternProjectDataViewModel patternProjectDataViewModel)
{
PatternProjectDataViewModel = patternProjectDataViewModel;

GeneralOptionViewModel = generalOptionViewModel;

// Each element of these collections is one group of symbol items. The groups appear in the order
// InitNeedleActions adds them.
StandardNeedleActionGroups = new ObservableCollection<IList<NeedleActionSymbolItemViewModel>>();
AdditionalNeedleActionGroups = new ObservableCollection<IList<NeedleActionSymbolItemViewModel>>();

SelectNeedleActionCommand = new ActionRibbonCommand<NeedleActionSymbolItemViewModel>(SelectNeedleActionCommand_Executed
/* isEnabled: true - enabled anyway (no can-execute check) */);

// Both child view models receive the same project data as this one.
ShapeAttributeSymbolsViewModel = new ShapeAttributeSymbolsViewModel(patternProjectDataViewModel);
NotSunkenSymbolsViewModel = new NotSunkenSymbolsViewModel(patternProjectDataViewModel);

this.DrawingAttributes = DependencyInjectionFactory.GetInstance<IGlobalStatus>().DrawingAttributes;

// The handler is attached but not called here. IsSelected and the delete toggle stay as the items
// were built until the first NeedleActions or SystemModification change arrives.
DependencyInjectionFactory.GetInstance<IGlobalStatus>().DrawingAttributes.Changed += OnGlobalStatusDrawingAttributesChanged;
// This is a static event, so it holds a reference to this instance until Cleanup removes the
// handler.
ActiproSoftware.Windows.Themes.ThemeManager.CurrentThemeChanged += OnCurrentThemeChanged;

// Enumerable.First throws InvalidOperationException when a listed SymbolId is not in the factory's
// items, so construction fails in that case.
InitNeedleActions();
}

#endregion
#region properties

public ObservableCollection<IList<NeedleActionSymbolItemViewModel>> AdditionalNeedleActionGroups { get; }

/// <summary>
/// The setter is private because InitNeedleActions assigns a new command on every run, including
/// each theme change.
/// </summary>
public ActionRibbonCommand DeleteNeedleActionCommand { get; private set; }

public IDictionaryDrawingAttributes DrawingAttributes { get; }

public IGeneralOptionViewModel GeneralOptionViewModel { get; }

public bool IsDeleteNeedleActionChecked
{
get => this.isDeleteNeedleActionChecked;
set
{
// The early return keeps an unchanged value from raising a change notification.
if (IsDeleteNeedleActionChecked == value)
{
return;
}

this.isDeleteNeedleActionChecked = value;
OnAutoPropertyChanged();
}
}

public NotSunkenSymbolsViewModel NotSunkenSymbolsViewModel { get; set; }


public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

public ActionRibbonCommand<NeedleActionSymbolItemViewModel> SelectNeedleActionCommand { get; }

public ShapeAttributeSymbolsViewModel ShapeAttributeSymbolsViewModel { get; set; }


public ObservableCollection<IList<NeedleActionSymbolItemViewModel>> StandardNeedleActionGroups { get; }

#endregion
#region methods

/// <summary>
/// Detaches from the static theme event and from the global drawing attributes. While attached,
/// they keep this instance reachable and keep calling its handlers.
/// </summary>
public override void Cleanup()
{
base.Cleanup();

ActiproSoftware.Windows.Themes.ThemeManager.CurrentThemeChanged -= OnCurrentThemeChanged;

// This uses a fresh lookup rather than the cached DrawingAttributes property, so the handler is
// removed from whatever object the lookup returns.
DependencyInjectionFactory.GetInstance<IGlobalStatus>().DrawingAttributes.Changed -= OnGlobalStatusDrawingAttributesChanged;
}

/// <summary>
/// Every call creates new item view models and a new delete command. Each Add call below is one
/// group, and items keep the order in which they are listed. Any symbol missing from the factory
/// list makes First throw.
/// </summary>
private void InitNeedleActions()
{
// This is the single source of needle action items. Every symbol below is picked from its Items by
// SymbolId.
INeedleActionViewModel needleActionviewModel = ViewModelFactory.ViewModel.Factory.GetNeedleActionViewModel();

#region StandardNeedleActionGroups
this.StandardNeedleActionGroups.Add([
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction1MoveLoopThreadUpUp)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction1MoveLoopThreadDownDown)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction1MoveLoopRightDown)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction1MoveLoopDownRight)),
]);

this.StandardNeedleActionGroups.Add([
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction1MoveLoopDownLeft)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction1MoveLoopLeftDown)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction1MoveLoopUpDown)),
]);

this.StandardNeedleActionGroups.Add([
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction1MoveLoopThreadUp)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction1MoveLoopRight)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction1MoveLoopDown)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction1MoveLoopLeft)),
]);

this.StandardNeedleActionGroups.Add([
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction1MoveLoopThreadDown)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction1MoveLoopUp)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction1MoveLoopThreadDownUp)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction1MoveLoopThreadUpDown)),
]);

this.StandardNeedleActionGroups.Add([
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction1MoveLoopThreadLeft)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction1MoveLoopLeftUp)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction1MoveLoopRightUp)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction1MoveLoopUpRight)),
]);

this.StandardNeedleActionGroups.Add([
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction17FrontHooked)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction18RearHooked)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction23BufferingHookedFront)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction25SpreadingHookedFront)),
]);

this.StandardNeedleActionGroups.Add([
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction2FrontRightRearRight)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction2FrontLeftRearLeft)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction2FrontLeftRearRight)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction2FrontRightRearLeft)),
]);

this.StandardNeedleActionGroups.Add([
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction3YarnOverFrontTwisted)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction3YarnOverRear)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction3YarnOverFrontTransferedToRear)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction3YarnOverRearTransferedToFront)),
]);

this.StandardNeedleActionGroups.Add([
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction4PurlFront)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction4PurlRear)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionNeedleSectorLeft)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionNeedleSectorRight)),
]);

this.StandardNeedleActionGroups.Add([
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction3YarnOverFrontCrossed)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleAction3YarnOverRearCrossed))
]);

this.StandardNeedleActionGroups.Add([
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionRackingNeedlebed)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionNeedlebedSpread)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionTurnNeedlebedHome))
]);

// Built as a List rather than a collection expression, but the effect is the same: one more
// standard group, here with two items.
var list1 = new List<NeedleActionSymbolItemViewModel>
{
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionCableEye)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionSlider)),
};

this.StandardNeedleActionGroups.Add(list1);
#endregion
#region AdditionalNeedleActionGroups
// The additional groups follow the same pattern in a separate collection.
this.AdditionalNeedleActionGroups.Add([
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionCammingFtoR)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionCammingFtoR9GG)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionCammingRtoF)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionCammingRtoF7G))
]);

this.AdditionalNeedleActionGroups.Add([
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionRTransfer)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionFTransfer))
]);

this.AdditionalNeedleActionGroups.Add([
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionAssistFeeder)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionSinkerWhaleF)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionInactiveFeeder)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionSinkerE))
]);

this.AdditionalNeedleActionGroups.Add([
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionGleaveFeeder)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionSinkerPush)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionSinkerPull)),
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionSinkerPushPull))
]);

// The extra single-item group is added only while this feature is enabled. When it is off, there
// are four additional groups.
if (Features.IsFeatureEnabled(FeatureKind.CpsEditorManager))
{
this.AdditionalNeedleActionGroups.Add([
new(needleActionviewModel.Items.First(a => a.NeedleActionIds.SymbolId == SymbolId.NeedleActionRemoveOverfedCam))
]);
}

// Delete is expressed by setting Undefined (no needle action) on both front and rear through the global status,
// not by a separate flag.
this.DeleteNeedleActionCommand = new ActionRibbonCommand(() =>
{
GlobalStatusHelper.SetNeedleActionToGlobalStatus(new NeedleActionIds(NeedleActionId.Undefined, NeedleActionId.Undefined));
})
{
ImageSourceSmallKey = "DeleteNeedleAction16",
ScreenTipDescriptionTranslationKey = "NeedleActionToolwindow_DeleteNeedleActionAndKnittingElementSymbol" 
};
#endregion
}

/// <summary>
/// Discards every item and the delete command, then rebuilds them. No selection is reapplied here,
/// so the new items keep their constructed IsSelected until the next NeedleActions or
/// SystemModification change.
/// </summary>
private void OnCurrentThemeChanged(object sender, EventArgs e)
{
this.StandardNeedleActionGroups.Clear();
this.AdditionalNeedleActionGroups.Clear();
InitNeedleActions();

}

/// <summary>
/// Mirrors the current global drawing attributes into the palette: it marks the matching symbol
/// items and sets the delete toggle.
/// </summary>
private void OnGlobalStatusDrawingAttributesChanged(object? sender, EventArgs<DrawingAttributeKind> eventArgs)
{
// Changes of any other attribute kind leave the palette untouched.
if ((eventArgs.Argument != DrawingAttributeKind.NeedleActions) && (eventArgs.Argument != DrawingAttributeKind.SystemModification))
{
return;
}

// Both flags start false. If a NeedleActions entry exists but is not
// IDrawingAttributeNeedleActions, neither branch below sets them, item selection stays as it was,
// and the toggle ends up false.
bool isDeleteNeedleActionChecked = false;
bool isDeleteSystemModificationNeedlePatternEditorChecked = false;

// The value is fetched as object and then type-tested, so an entry of another type is ignored
// rather than treated as missing.
if (DrawingAttributes.TryGetValue<object>(DrawingAttributeKind.NeedleActions, out var daNeedleAction))
{
if (daNeedleAction is IDrawingAttributeNeedleActions daNeedleActions)
{
// Items are compared with Equals on NeedleActionIds. Every item whose ids equal the global ids is
// selected, not just the first one, and all other items are deselected. For example, ids taken
// from the PurlFront item select that item and clear the rest.
StandardNeedleActionGroups.SelectMany(a => a.ToList()).ForEach(a => a.IsSelected = a.NeedleActionItemViewModel.NeedleActionIds.Equals(daNeedleActions.NeedleActionIds));
AdditionalNeedleActionGroups.SelectMany(a => a.ToList()).ForEach(a => a.IsSelected = a.NeedleActionItemViewModel.NeedleActionIds.Equals(daNeedleActions.NeedleActionIds));

// The delete state of the needle action attribute feeds the toggle directly.
isDeleteNeedleActionChecked = daNeedleActions.DoDelete;
}
}
else
{
//Clear
StandardNeedleActionGroups.SelectMany(a => a.ToList()).ForEach(a => a.IsSelected = false);
// This branch runs when there is no NeedleActions entry at all. Every item is deselected, and the
// delete flag can then come only from the SystemModification attribute.
AdditionalNeedleActionGroups.SelectMany(a => a.ToList()).ForEach(a => a.IsSelected = false);

if (DrawingAttributes.TryGetValue<IDrawingAttributeSystemModificationNeedleData>(DrawingAttributeKind.SystemModification, out var drawingAttributeShape))
{
isDeleteSystemModificationNeedlePatternEditorChecked = drawingAttributeShape.DoDelete;
}
}

// Looks for an item whose front and rear are both Undefined, the same pair the delete command
// writes. None of the standard groups built here uses that pair, so this lookup finds nothing
// unless the groups gain such an entry.
var foo = StandardNeedleActionGroups.SelectMany(a => a.ToList()).FirstOrDefault(a => a.NeedleActionItemViewModel.NeedleActionIds.Front == NeedleActionId.Undefined && a.NeedleActionItemViewModel.NeedleActionIds.Rear == NeedleActionId.Undefined);
// FirstOrDefault returns null when no item has that pair, and then no item is touched.
if (foo != null)
{
foo.IsSelected = isDeleteNeedleActionChecked || isDeleteSystemModificationNeedlePatternEditorChecked;
}

// Either source turns the toggle on. For example, with no NeedleActions entry and a
// SystemModification attribute whose DoDelete is true, all items end deselected and the toggle is
// true.
this.IsDeleteNeedleActionChecked = isDeleteNeedleActionChecked || isDeleteSystemModificationNeedlePatternEditorChecked;
}

/// <summary>
/// Only writes the chosen ids to the global status. IsSelected is assigned nowhere else but in
/// OnGlobalStatusDrawingAttributesChanged, so the highlight follows the global state rather than
/// the click.
/// </summary>
private void SelectNeedleActionCommand_Executed(NeedleActionSymbolItemViewModel needleActionSymbolItemViewModel)
{
GlobalStatusHelper.SetNeedleActionToGlobalStatus(needleActionSymbolItemViewModel.NeedleActionItemViewModel.NeedleActionIds);
}

#endregion
}
