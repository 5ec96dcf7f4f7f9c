/*
 * Backs a tool-window panel that edits the widening, narrowing, jacquard picture side and active
 * region of the knitting element held in the shared global status. Every handler reads the
 * attribute fresh from globalStatus.DrawingAttributes through the Gs… getters, so this class keeps
 * no separate copy of the selection. CanExecute handlers set a ribbon toggle's check state from
 * the encoded form flags and enable it from option lists that UpdateKnittingElement copies out of
 * the active regionized module. Execute handlers rewrite the flags or picture side and add the
 * attribute back under its kind. Each Changed event of the global status runs
 * UpdateKnittingElement again, and Cleanup must detach that handler because the event keeps this
 * instance reachable until then.
 */
using System;
using Phx;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using JetBrains.Annotations;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList;

/// <summary>
/// Represents a view model for knitting element global state.
/// </summary>
[HelpTopic(HelpTopicId.HT12288)]
public class KnittingElementGlobalStateViewModel : ViewModelBase
{
    #region Private Fields

    /// <summary>
    /// Shared status store resolved from the dependency-injection container. Its DrawingAttributes
    /// map, keyed by DrawingAttributeKind, is what every Gs… getter reads from and every Execute
    /// handler writes back to.
    /// </summary>
    private readonly IGlobalStatus globalStatus;
    /// <summary>
    /// Backing field of ModuleViewModelBase. It is only assigned through that property, so the
    /// derived flags get their change notifications. It is null while no element with a region host
    /// is selected.
    /// </summary>
    private IModuleViewModelBase? moduleViewModelBase;

    /// <summary>
    /// Option lists copied from the active regionized module by UpdateKnittingElement. While one is
    /// null, the commands that test it report that they cannot execute. They are only replaced when
    /// the module is a form module, so after a non-form module is selected they hold the lists of
    /// the last form module seen.
    /// </summary>
    private IList<ShapeNarrowingLook>? shapeNarrowingLooksInKe;
    private IList<ShapeOverlapWidthNarrowing>? shapeNarrowingOverlapWidthsInKe;
    private IList<ShapeOverlapWidthWidening>? shapeWideningOverlapWidthsInKe;
    /// <summary>
    /// Picture sides the active jacquard region allows. It is refreshed only when the resolved
    /// module type is JacquardElement, and CheckPictureSide enables a picture-side toggle only for
    /// sides in this list.
    /// </summary>
    private IList<JacquardPictureSide>? possibleJacquardPictureSides;

    public BitmapSource? AllNeedleMirroredRegionImage { get; }
    /// <summary>
    /// Module types that IsFormModule tests the current module type against.
    /// </summary>
    private readonly List<ModuleTypes> formModuleTypes = [];

    #endregion // Private Fields

    #region Constructor

    /// <summary>
    /// Creates the ribbon commands over their handlers below and follows the global status: each
    /// change of its drawing attributes updates the shown knitting element (unhooked in Cleanup).
    /// </summary>
    public KnittingElementGlobalStateViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
    {
        // Kept for UpdateKnittingElement, which looks up the module view model of the selected
        // element in this object's repository collection.
        PatternProjectDataViewModel = patternProjectDataViewModel;
        globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

        // Ribbon toggles use ActionRibbonCommand. When their CanExecute handlers below get an
        // ICheckableCommandParameter, one call sets both the toggle's check state and its enabled
        // state.
        WideningAutoCommand = new ActionRibbonCommand(WideningAutoCommand_Executed, WideningAutoCommand_CanExecute);
        WideningLeftCommand = new ActionRibbonCommand(WideningLeftCommand_Executed, WideningLeftCommand_CanExecute);
        WideningRightCommand = new ActionRibbonCommand(WideningRightCommand_Executed, WideningRightCommand_CanExecute);
        WideningCoverWidth1Command = new ActionRibbonCommand(WideningCoverWidth1Command_Executed, WideningCoverWidth1Command_CanExecute);
        WideningCoverWidth2Command = new ActionRibbonCommand(WideningCoverWidth2Command_Executed, WideningCoverWidth2Command_CanExecute);
        WideningCoverWidthAutoCommand = new ActionRibbonCommand(WideningCoverWidthAutoCommand_Executed, WideningCoverWidthAutoCommand_CanExecute);
        NarrowingAboveAutoCommand = new ActionRibbonCommand(OnNarrowingAboveAutoCommandExecute, OnNarrowingAboveAutoCommandCanExecute);
        NarrowingAboveLeftCommand = new ActionRibbonCommand(NarrowingAboveLeftCommand_Executed, NarrowingAboveLeftCommand_CanExecute);
        NarrowingAboveRightCommand = new ActionRibbonCommand(NarrowingAboveRightCommand_Executed, NarrowingAboveRightCommand_CanExecute);
        NarrowingCoverWidth1Command = new ActionRibbonCommand(NarrowingCoverWidth1Command_Executed, NarrowingCoverWidth1Command_CanExecute);
        NarrowingCoverWidth2Command = new ActionRibbonCommand(NarrowingCoverWidth2Command_Executed, NarrowingCoverWidth2Command_CanExecute);
        NarrowingCoverWidth3Command = new ActionRibbonCommand(NarrowingCoverWidth3Command_Executed, NarrowingCoverWidth3Command_CanExecute);
        NarrowingCoverWidth4Command = new ActionRibbonCommand(NarrowingCoverWidth4Command_Executed, NarrowingCoverWidth4Command_CanExecute);
        NarrowingCoverWidth5Command = new ActionRibbonCommand(NarrowingCoverWidth5Command_Executed, NarrowingCoverWidth5Command_CanExecute);
        NarrowingCoverWidth6Command = new ActionRibbonCommand(NarrowingCoverWidth6Command_Executed, NarrowingCoverWidth6Command_CanExecute);
        NarrowingCoverWidthAutoCommand = new ActionRibbonCommand(NarrowingCoverWidthAutoCommand_Executed, NarrowingCoverWidthAutoCommand_CanExecute);
        JacquardFrontAndRearCommand = new ActionRibbonCommand(OnJacquardFrontAndRearCommandExecute, OnJacquardFrontAndRearCommandCanExecute);
        JacquardFrontCommand = new ActionRibbonCommand(OnJacquardFrontCommandExecute, OnJacquardFrontCommandCanExecute);
        JacquardRearCommand = new ActionRibbonCommand(OnJacquardRearCommandExecute, OnJacquardRearCommandCanExecute);
        NarrowingUnderneathAutoCommand = new ActionRibbonCommand(NarrowingUnderneathAutoCommand_Executed, NarrowingUnderneathAutoCommand_CanExecute);
        NarrowingUnderneathLeftCommand = new ActionRibbonCommand(NarrowingUnderneathLeftCommand_Executed, NarrowingUnderneathLeftCommand_CanExecute);
        NarrowingUnderneathRightCommand = new ActionRibbonCommand(NarrowingUnderneathRightCommand_Executed, NarrowingUnderneathRightCommand_CanExecute);
        // The region buttons use plain ActionCommand. Their CanExecute handlers ignore the
        // parameter and only report whether the target region is available.
        RegionIdOneByOneLeftCommand = new ActionCommand(OnRegionIdOneByOneLeftCommandExecute, OnRegionIdOneByOneLeftCommandCanExecute);
        RegionIdOneByOneRightCommand = new ActionCommand(OnRegionIdOneByOneRightCommandExecute, OnRegionIdOneByOneRightCommandCanExecute);
        RegionIdStandardLeftCommand = new ActionCommand(OnRegionIdStandardLeftCommandExecute, OnRegionIdStandardLeftCommandCanExecute);
        RegionIdStandardRightCommand = new ActionCommand(OnRegionIdStandardRightCommandExecute, OnRegionIdStandardRightCommandCanExecute);
        RegionKwL0LeftCommand = new ActionCommand(OnRegionKwL0LeftCommandExecute, OnRegionKwL0LeftCommandCanExecute);
        RegionKwL1LeftCommand = new ActionCommand(OnRegionKwL1LeftCommandExecute, OnRegionKwL1LeftCommandCanExecute);
        RegionKwL0RightCommand = new ActionCommand(OnRegionKwL0RightCommandExecute, OnRegionKwL0RightCommandCanExecute);
        RegionKwL1RightCommand = new ActionCommand(OnRegionKwL1RightCommandExecute, OnRegionKwL1RightCommandCanExecute);

        // The handler is attached before the first update, so any change of the global status
        // after this point reaches UpdateKnittingElement. Cleanup removes it again.
        globalStatus.DrawingAttributes.Changed += OnGlobalStatusDrawingAttributesChanged;
        // A knitting element already picked when the window is made is shown at once.
        UpdateKnittingElement();
    }

    #endregion // Constructor

    #region Commands for widening settings

    /// <summary>
    /// Widening toggles: three for the stepping direction and three for the overlap width. Each
    /// pair of handlers reads or writes one field of the form flags.
    /// </summary>
    public ActionRibbonCommand WideningAutoCommand { get; }
    public ActionRibbonCommand WideningLeftCommand { get; }
    public ActionRibbonCommand WideningRightCommand { get; }
    public ActionRibbonCommand WideningCoverWidth1Command { get; }
    public ActionRibbonCommand WideningCoverWidth2Command { get; }
    public ActionRibbonCommand WideningCoverWidthAutoCommand { get; }

    /// <summary>
    /// Checks the toggle when the encoded widening stepping direction is Automatic. Every path
    /// returns true, so the button stays enabled even when no shape attribute is selected; Execute
    /// then does nothing.
    /// </summary>
    private bool WideningAutoCommand_CanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            // The null test must come first. The getter queries the global status on each access,
            // and without a ShapeAttribute entry there are no flags to decode.
            parameter.IsChecked = GsDrawingAttributeFormNeedleData != null &&
                                  FormFlagsEncoder.GetWideningSteppingDirection(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeSteppingDirection.Automatic;
            parameter.Handled = true;

            if (ModuleViewModelBase != null)
            {
                var canExecute = true /* other version: ModuleViewModelBase.ModuleType != ModuleTypes.FormModuleWideningPerimeterWearAndKnitRightAndLeft (no such module type here) */;
                
                if (!canExecute)
                {
                    parameter.IsChecked = false;
                }
                
                return canExecute;
            }
        }

        return true;
    }

    /// <summary>
    /// Sets the widening stepping direction of the selected shape attribute to Automatic.
    /// </summary>
    private void WideningAutoCommand_Executed()
    {
        // The getter looks the attribute up again on every access. Reading it once into a local
        // makes sure the same object is both changed and stored.
        var drawingAttributeFormNeedleData = GsDrawingAttributeFormNeedleData;
        if (drawingAttributeFormNeedleData == null)
        {
            return;
        }
        
        // SetWideningSteppingDirection returns flags with the widening direction set to Automatic.
        // CheckAndSetShapeFlags then applies them to the attribute object itself.
        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetWideningSteppingDirection(drawingAttributeFormNeedleData.FormFlags, ShapeSteppingDirection.Automatic));
        // Adding the same object back under ShapeAttribute puts the changed attribute into the
        // global status, where all the Gs… getters of this class read it.
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
    }

    /// <summary>
    /// Same pattern for ToLeft: checked only when the widening direction decodes to ToLeft, enabled
    /// in all cases. Example: flags decoding to ToRight leave this toggle unchecked and check
    /// WideningRight instead.
    /// </summary>
    private bool WideningLeftCommand_CanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = GsDrawingAttributeFormNeedleData != null &&
                                  FormFlagsEncoder.GetWideningSteppingDirection(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeSteppingDirection.ToLeft;
            parameter.Handled = true;
        }

        return true;
    }

    /// <summary>
    /// Writes ToLeft into the widening direction and stores the attribute back. With no shape
    /// attribute it returns without any change.
    /// </summary>
    private void WideningLeftCommand_Executed()
    {
        var drawingAttributeFormNeedleData = GsDrawingAttributeFormNeedleData;
        if (drawingAttributeFormNeedleData == null)
        {
            return;
        }
        
        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetWideningSteppingDirection(drawingAttributeFormNeedleData.FormFlags, ShapeSteppingDirection.ToLeft));
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
    }

    /// <summary>
    /// ToRight counterpart of the ToLeft handler: checked for ToRight and enabled in all cases.
    /// </summary>
    private bool WideningRightCommand_CanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = GsDrawingAttributeFormNeedleData != null &&
                                  FormFlagsEncoder.GetWideningSteppingDirection(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeSteppingDirection.ToRight;
            parameter.Handled = true;
        }

        return true;
    }

    /// <summary>
    /// Writes ToRight into the widening direction and stores the attribute back under
    /// ShapeAttribute.
    /// </summary>
    private void WideningRightCommand_Executed()
    {
        var drawingAttributeFormNeedleData = GsDrawingAttributeFormNeedleData;
        if (drawingAttributeFormNeedleData == null)
        {
            return;
        }
        
        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetWideningSteppingDirection(drawingAttributeFormNeedleData.FormFlags, ShapeSteppingDirection.ToRight));
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
    }

    /// <summary>
    /// Checked when the widening overlap width decodes to One. Unlike the direction toggles, it is
    /// enabled only when the active form module lists One among its widening overlap widths,
    /// whether or not a checkable parameter was passed.
    /// </summary>
    private bool WideningCoverWidth1Command_CanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = GsDrawingAttributeFormNeedleData != null &&
                                  FormFlagsEncoder.GetWideningOverlapWidth(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeOverlapWidthWidening.One;
            parameter.Handled = true;
        }
        // A null list, before any form module has been resolved, disables the button. Example: a
        // list of [Automatic, Two] disables this command and enables the Two command.
        return shapeWideningOverlapWidthsInKe != null && shapeWideningOverlapWidthsInKe.Contains(ShapeOverlapWidthWidening.One);
    }

    /// <summary>
    /// Sets the widening overlap width to One and stores the attribute back. The allowed widths are
    /// not checked here, only in CanExecute.
    /// </summary>
    private void WideningCoverWidth1Command_Executed()
    {
        var drawingAttributeFormNeedleData = GsDrawingAttributeFormNeedleData;
        if (drawingAttributeFormNeedleData == null)
        {
            return;
        }
        
        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetWideningOverlapWidth(drawingAttributeFormNeedleData.FormFlags, ShapeOverlapWidthWidening.One));
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
    }

    /// <summary>
    /// Checked for widening overlap width Two and enabled only when the module's widening width
    /// list contains Two.
    /// </summary>
    private bool WideningCoverWidth2Command_CanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = GsDrawingAttributeFormNeedleData != null &&
                                  FormFlagsEncoder.GetWideningOverlapWidth(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeOverlapWidthWidening.Two;
            parameter.Handled = true;
        }
        return shapeWideningOverlapWidthsInKe != null && shapeWideningOverlapWidthsInKe.Contains(ShapeOverlapWidthWidening.Two);
    }

    /// <summary>
    /// Sets the widening overlap width to Two, keeping the other flag fields as
    /// SetWideningOverlapWidth returns them.
    /// </summary>
    private void WideningCoverWidth2Command_Executed()
    {
        var drawingAttributeFormNeedleData = GsDrawingAttributeFormNeedleData;
        if (drawingAttributeFormNeedleData == null)
        {
            return;
        }
        
        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetWideningOverlapWidth(drawingAttributeFormNeedleData.FormFlags, ShapeOverlapWidthWidening.Two));
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
    }

    /// <summary>
    /// Checked when the widening overlap width is Automatic. Unlike One and Two, it is enabled in
    /// all cases and does not depend on the option list.
    /// </summary>
    private bool WideningCoverWidthAutoCommand_CanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = GsDrawingAttributeFormNeedleData != null &&
                                  FormFlagsEncoder.GetWideningOverlapWidth(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeOverlapWidthWidening.Automatic;
            parameter.Handled = true;
        }
        return true /* other version: ModuleViewModelBase?.ModuleType != ModuleTypes.FormModuleWideningPerimeterWearAndKnitRightAndLeft (no such module type here) */;
    }

    /// <summary>
    /// Sets the widening overlap width to Automatic and stores the attribute back.
    /// </summary>
    private void WideningCoverWidthAutoCommand_Executed()
    {
        var drawingAttributeFormNeedleData = GsDrawingAttributeFormNeedleData;
        if (drawingAttributeFormNeedleData == null)
        {
            return;
        }
        
        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetWideningOverlapWidth(drawingAttributeFormNeedleData.FormFlags, ShapeOverlapWidthWidening.Automatic));
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
    }

    #endregion // Commands for widening settings

    #region Commands for narrowing settings

    /// <summary>
    /// Narrowing toggles. The above and underneath groups each combine a stepping direction with a
    /// narrowing look, and the cover-width group sets the narrowing overlap width.
    /// </summary>
    public ActionRibbonCommand NarrowingAboveAutoCommand { get; }
    public ActionRibbonCommand NarrowingAboveLeftCommand { get; }
    public ActionRibbonCommand NarrowingAboveRightCommand { get; }
    public ActionRibbonCommand NarrowingCoverWidth1Command { get; }
    public ActionRibbonCommand NarrowingCoverWidth2Command { get; }
    public ActionRibbonCommand NarrowingCoverWidth3Command { get; }
    public ActionRibbonCommand NarrowingCoverWidth4Command { get; }
    public ActionRibbonCommand NarrowingCoverWidth5Command { get; }
    public ActionRibbonCommand NarrowingCoverWidth6Command { get; }
    public ActionRibbonCommand NarrowingCoverWidthAutoCommand { get; }
    /// <summary>
    /// Jacquard picture-side toggles. Each one is enabled only for sides the active region allows.
    /// </summary>
    public ActionRibbonCommand JacquardFrontAndRearCommand { get; }
    public ActionRibbonCommand JacquardFrontCommand { get; }
    public ActionRibbonCommand JacquardRearCommand { get; }

    /// <summary>
    /// Shared by the three jacquard CanExecute handlers. Both outputs start false, so with no
    /// jacquard attribute, or one without a ModuleRegionHost, the toggle is disabled and unchecked.
    /// Otherwise the side is enabled when it is in the allowed list, and it is checked only if it
    /// is enabled and equal to the stored side. Example: with allowed [Front, Back] and stored
    /// Back, Rear is checked, Front is enabled but unchecked, and FrontAndBack is disabled.
    /// </summary>
    private void CheckPictureSide(JacquardPictureSide pictureSide, out bool isChecked, out bool canExecute)
    {
        isChecked = false;
        canExecute = false;

        if (GsDrawingAttributeJacquard?.ModuleRegionHost == null)
        {
            return;
        }

        canExecute = possibleJacquardPictureSides.Contains(pictureSide);
        isChecked = canExecute && GsDrawingAttributeJacquard.PictureSide == pictureSide;
    }

    /// <summary>
    /// When no checkable parameter is passed it returns true, so only the toggle form of the
    /// command applies the picture-side list.
    /// </summary>
    private bool OnJacquardFrontAndRearCommandCanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            CheckPictureSide(JacquardPictureSide.FrontAndBack, out var isChecked, out var canExecute);
            parameter.IsChecked = isChecked;
            parameter.Handled = true;

            return canExecute;
        }

        return true;
    }

    /// <summary>
    /// Sets FrontAndBack on the jacquard attribute object and stores it back under the Jacquard
    /// kind. The allowed sides are only checked in CanExecute, not here.
    /// </summary>
    private void OnJacquardFrontAndRearCommandExecute()
    {
        var gsDrawingAttributeJacquard = GsDrawingAttributeJacquard;
        if (gsDrawingAttributeJacquard == null)
        {
            return;
        }
        
        gsDrawingAttributeJacquard.PictureSide = JacquardPictureSide.FrontAndBack;
        // The getter is read again here. It returns the object changed above as long as the
        // Jacquard entry has not been replaced in between.
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.Jacquard, GsDrawingAttributeJacquard!);
    }

    /// <summary>
    /// Front side toggle, using the same CheckPictureSide test with JacquardPictureSide.Front.
    /// </summary>
    private bool OnJacquardFrontCommandCanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            CheckPictureSide(JacquardPictureSide.Front, out var isChecked, out var canExecute);
            parameter.IsChecked = isChecked;
            parameter.Handled = true;

            return canExecute;
        }

        return true;
    }

    /// <summary>
    /// Sets the Front picture side and stores the jacquard attribute back.
    /// </summary>
    private void OnJacquardFrontCommandExecute()
    {
        var gsDrawingAttributeJacquard = GsDrawingAttributeJacquard;
        if (gsDrawingAttributeJacquard == null)
        {
            return;
        }
        
        gsDrawingAttributeJacquard.PictureSide = JacquardPictureSide.Front;
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.Jacquard, GsDrawingAttributeJacquard!);
    }

    /// <summary>
    /// Rear toggle. It maps to JacquardPictureSide.Back, so its check state follows a stored Back
    /// side.
    /// </summary>
    private bool OnJacquardRearCommandCanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            CheckPictureSide(JacquardPictureSide.Back, out var isChecked, out var canExecute);
            parameter.IsChecked = isChecked;
            parameter.Handled = true;

            return canExecute;
        }

        return true;
    }

    /// <summary>
    /// Sets the Back picture side and stores the jacquard attribute back under the Jacquard kind.
    /// </summary>
    private void OnJacquardRearCommandExecute()
    {
        var gsDrawingAttributeJacquard = GsDrawingAttributeJacquard;
        if (gsDrawingAttributeJacquard == null)
        {
            return;
        }
        
        gsDrawingAttributeJacquard.PictureSide = JacquardPictureSide.Back;
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.Jacquard, GsDrawingAttributeJacquard!);
    }

    /// <summary>
    /// Underneath narrowing toggles, the Underlying-look counterparts of the above group.
    /// </summary>
    public ActionRibbonCommand NarrowingUnderneathAutoCommand { get; }
    public ActionRibbonCommand NarrowingUnderneathLeftCommand { get; }
    public ActionRibbonCommand NarrowingUnderneathRightCommand { get; }

    /// <summary>
    /// Checked only when the narrowing direction is Automatic and the narrowing look is Overlying;
    /// neither field alone is enough. Example: Automatic with Underlying checks
    /// NarrowingUnderneathAuto instead. It is enabled when the module's possible looks contain
    /// Overlying, so all three above toggles share one enabled state.
    /// </summary>
    private bool OnNarrowingAboveAutoCommandCanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = GsDrawingAttributeFormNeedleData != null &&
                                  FormFlagsEncoder.GetNarrowingSteppingDirection(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeSteppingDirection.Automatic &&
                                  FormFlagsEncoder.GetNarrowingLook(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeNarrowingLook.Overlying;
            parameter.Handled = true;
        }

        return shapeNarrowingLooksInKe != null && shapeNarrowingLooksInKe.Contains(ShapeNarrowingLook.Overlying);
    }

    /// <summary>
    /// Selects automatic direction with the Overlying look for narrowing.
    /// </summary>
    private void OnNarrowingAboveAutoCommandExecute()
    {
        var drawingAttributeFormNeedleData = GsDrawingAttributeFormNeedleData;
        if (drawingAttributeFormNeedleData == null)
        {
            return;
        }
        
        // The direction is set first and its result is passed into SetNarrowingLook. Both fields
        // therefore change in a single CheckAndSetShapeFlags call, and the attribute never holds
        // the new direction with the old look.
        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetNarrowingLook(
                                          FormFlagsEncoder.SetNarrowingSteppingDirection(drawingAttributeFormNeedleData.FormFlags, ShapeSteppingDirection.Automatic),
                                          ShapeNarrowingLook.Overlying));
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
    }

    /// <summary>
    /// Checked for direction ToLeft combined with look Overlying, and enabled when Overlying is an
    /// allowed look.
    /// </summary>
    private bool NarrowingAboveLeftCommand_CanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = GsDrawingAttributeFormNeedleData != null &&
                                  FormFlagsEncoder.GetNarrowingSteppingDirection(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeSteppingDirection.ToLeft &&
                                  FormFlagsEncoder.GetNarrowingLook(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeNarrowingLook.Overlying;
            parameter.Handled = true;
        }

        return shapeNarrowingLooksInKe != null && shapeNarrowingLooksInKe.Contains(ShapeNarrowingLook.Overlying);
    }

    /// <summary>
    /// Writes ToLeft and Overlying together. Example: flags holding Automatic with Underlying
    /// become ToLeft with Overlying.
    /// </summary>
    private void NarrowingAboveLeftCommand_Executed()
    {
        var drawingAttributeFormNeedleData = GsDrawingAttributeFormNeedleData;
        if (drawingAttributeFormNeedleData == null)
        {
            return;
        }
        
        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetNarrowingLook(
                                          FormFlagsEncoder.SetNarrowingSteppingDirection(drawingAttributeFormNeedleData.FormFlags, ShapeSteppingDirection.ToLeft),  
                                          ShapeNarrowingLook.Overlying));
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
    }

    /// <summary>
    /// Checked for direction ToRight combined with look Overlying, with the same enabling rule as
    /// the other above toggles.
    /// </summary>
    private bool NarrowingAboveRightCommand_CanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = GsDrawingAttributeFormNeedleData != null &&
                                  FormFlagsEncoder.GetNarrowingSteppingDirection(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeSteppingDirection.ToRight &&
                                  FormFlagsEncoder.GetNarrowingLook(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeNarrowingLook.Overlying;
            parameter.Handled = true;
        }

        return shapeNarrowingLooksInKe != null && shapeNarrowingLooksInKe.Contains(ShapeNarrowingLook.Overlying);
    }

    /// <summary>
    /// Writes ToRight and Overlying in one flag update and stores the attribute back.
    /// </summary>
    private void NarrowingAboveRightCommand_Executed()
    {
        var drawingAttributeFormNeedleData = GsDrawingAttributeFormNeedleData;
        if (drawingAttributeFormNeedleData == null)
        {
            return;
        }
        
        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetNarrowingLook(
                                          FormFlagsEncoder.SetNarrowingSteppingDirection(drawingAttributeFormNeedleData.FormFlags, ShapeSteppingDirection.ToRight),
                                          ShapeNarrowingLook.Overlying));
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
    }

    /// <summary>
    /// Narrowing overlap widths One to Six follow one pattern: checked when the decoded narrowing
    /// width matches, and enabled when shapeNarrowingOverlapWidthsInKe lists that width.
    /// </summary>
    private bool NarrowingCoverWidth1Command_CanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = GsDrawingAttributeFormNeedleData != null &&
                                  FormFlagsEncoder.GetNarrowingOverlapWidth(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeOverlapWidthNarrowing.One;
            parameter.Handled = true;
        }
        
        // Example: a form module listing [Automatic, One, Three] enables widths One and Three,
        // while Two, Four, Five and Six stay disabled. If the flags already hold Two, that toggle
        // shows as checked but disabled.
        return shapeNarrowingOverlapWidthsInKe != null && shapeNarrowingOverlapWidthsInKe.Contains(ShapeOverlapWidthNarrowing.One);
    }

    /// <summary>
    /// Sets the narrowing overlap width to One and stores the attribute back.
    /// </summary>
    private void NarrowingCoverWidth1Command_Executed()
    {
        var drawingAttributeFormNeedleData = GsDrawingAttributeFormNeedleData;
        if (drawingAttributeFormNeedleData == null)
        {
            return;
        }
        
        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetNarrowingOverlapWidth(drawingAttributeFormNeedleData.FormFlags, ShapeOverlapWidthNarrowing.One));
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
    }

    /// <summary>
    /// Width Two: checked on a match, enabled only if the narrowing width list contains Two.
    /// </summary>
    private bool NarrowingCoverWidth2Command_CanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = GsDrawingAttributeFormNeedleData != null &&
                                  FormFlagsEncoder.GetNarrowingOverlapWidth(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeOverlapWidthNarrowing.Two;
            parameter.Handled = true;
        }
        return shapeNarrowingOverlapWidthsInKe != null && shapeNarrowingOverlapWidthsInKe.Contains(ShapeOverlapWidthNarrowing.Two);
    }

    /// <summary>
    /// Sets the narrowing overlap width to Two.
    /// </summary>
    private void NarrowingCoverWidth2Command_Executed()
    {
        var drawingAttributeFormNeedleData = GsDrawingAttributeFormNeedleData;
        if (drawingAttributeFormNeedleData == null)
        {
            return;
        }
        
        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetNarrowingOverlapWidth(drawingAttributeFormNeedleData.FormFlags, ShapeOverlapWidthNarrowing.Two));
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
    }

    /// <summary>
    /// Width Three, the same test against ShapeOverlapWidthNarrowing.Three.
    /// </summary>
    private bool NarrowingCoverWidth3Command_CanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = GsDrawingAttributeFormNeedleData != null &&
                                  FormFlagsEncoder.GetNarrowingOverlapWidth(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeOverlapWidthNarrowing.Three;
            parameter.Handled = true;
        }
        return shapeNarrowingOverlapWidthsInKe != null && shapeNarrowingOverlapWidthsInKe.Contains(ShapeOverlapWidthNarrowing.Three);
    }

    /// <summary>
    /// Sets the narrowing overlap width to Three.
    /// </summary>
    private void NarrowingCoverWidth3Command_Executed()
    {
        var drawingAttributeFormNeedleData = GsDrawingAttributeFormNeedleData;
        if (drawingAttributeFormNeedleData == null)
        {
            return;
        }
        
        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetNarrowingOverlapWidth(drawingAttributeFormNeedleData.FormFlags, ShapeOverlapWidthNarrowing.Three));
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
    }

    /// <summary>
    /// Width Four, the same test against ShapeOverlapWidthNarrowing.Four.
    /// </summary>
    private bool NarrowingCoverWidth4Command_CanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = GsDrawingAttributeFormNeedleData != null &&
                                  FormFlagsEncoder.GetNarrowingOverlapWidth(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeOverlapWidthNarrowing.Four;
            parameter.Handled = true;
        }
        return shapeNarrowingOverlapWidthsInKe != null && shapeNarrowingOverlapWidthsInKe.Contains(ShapeOverlapWidthNarrowing.Four);
    }

    /// <summary>
    /// Sets the narrowing overlap width to Four.
    /// </summary>
    private void NarrowingCoverWidth4Command_Executed()
    {
        var drawingAttributeFormNeedleData = GsDrawingAttributeFormNeedleData;
        if (drawingAttributeFormNeedleData == null)
        {
            return;
        }
        
        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetNarrowingOverlapWidth(drawingAttributeFormNeedleData.FormFlags, ShapeOverlapWidthNarrowing.Four));
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
    }

    /// <summary>
    /// Width Five, the same test against ShapeOverlapWidthNarrowing.Five.
    /// </summary>
    private bool NarrowingCoverWidth5Command_CanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = GsDrawingAttributeFormNeedleData != null &&
                                  FormFlagsEncoder.GetNarrowingOverlapWidth(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeOverlapWidthNarrowing.Five;
            parameter.Handled = true;
        }
        return shapeNarrowingOverlapWidthsInKe != null && shapeNarrowingOverlapWidthsInKe.Contains(ShapeOverlapWidthNarrowing.Five);
    }

    /// <summary>
    /// Sets the narrowing overlap width to Five.
    /// </summary>
    private void NarrowingCoverWidth5Command_Executed()
    {
        var drawingAttributeFormNeedleData = GsDrawingAttributeFormNeedleData;
        if (drawingAttributeFormNeedleData == null)
        {
            return;
        }
        
        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetNarrowingOverlapWidth(drawingAttributeFormNeedleData.FormFlags, ShapeOverlapWidthNarrowing.Five));
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
    }

    /// <summary>
    /// Width Six, the same test against ShapeOverlapWidthNarrowing.Six.
    /// </summary>
    private bool NarrowingCoverWidth6Command_CanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = GsDrawingAttributeFormNeedleData != null &&
                                  FormFlagsEncoder.GetNarrowingOverlapWidth(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeOverlapWidthNarrowing.Six;
            parameter.Handled = true;
        }
        
        return shapeNarrowingOverlapWidthsInKe != null && shapeNarrowingOverlapWidthsInKe.Contains(ShapeOverlapWidthNarrowing.Six);
    }

    /// <summary>
    /// Sets the narrowing overlap width to Six.
    /// </summary>
    private void NarrowingCoverWidth6Command_Executed()
    {
        var drawingAttributeFormNeedleData = GsDrawingAttributeFormNeedleData;
        if (drawingAttributeFormNeedleData == null)
        {
            return;
        }
        
        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetNarrowingOverlapWidth(drawingAttributeFormNeedleData.FormFlags, ShapeOverlapWidthNarrowing.Six));
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
    }

    /// <summary>
    /// The Auto narrowing width is checked on Automatic and enabled in all cases, independent of
    /// the option list.
    /// </summary>
    private bool NarrowingCoverWidthAutoCommand_CanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = GsDrawingAttributeFormNeedleData != null &&
                                  FormFlagsEncoder.GetNarrowingOverlapWidth(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeOverlapWidthNarrowing.Automatic;
            parameter.Handled = true;
        }
        return true /* other version: ModuleViewModelBase?.ModuleType != ModuleTypes.FormModuleNarrowingWithKarusselRightAndLeft (no such module type here) */;
    }

    /// <summary>
    /// Sets the narrowing overlap width to Automatic and stores the attribute back.
    /// </summary>
    private void NarrowingCoverWidthAutoCommand_Executed()
    {
        var drawingAttributeFormNeedleData = GsDrawingAttributeFormNeedleData;
        if (drawingAttributeFormNeedleData == null)
        {
            return;
        }
        
        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetNarrowingOverlapWidth(drawingAttributeFormNeedleData.FormFlags, ShapeOverlapWidthNarrowing.Automatic));
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
    }

    /// <summary>
    /// Checked for direction Automatic with look Underlying. It is enabled when the module allows
    /// the Underlying look, as are the other two underneath toggles.
    /// </summary>
    private bool NarrowingUnderneathAutoCommand_CanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = GsDrawingAttributeFormNeedleData != null &&
                                  FormFlagsEncoder.GetNarrowingSteppingDirection(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeSteppingDirection.Automatic &&
                                  FormFlagsEncoder.GetNarrowingLook(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeNarrowingLook.Underlying;
            parameter.Handled = true;
        }

        return shapeNarrowingLooksInKe != null && shapeNarrowingLooksInKe.Contains(ShapeNarrowingLook.Underlying);
    }

    private void NarrowingUnderneathAutoCommand_Executed()
    {
        var drawingAttributeFormNeedleData = GsDrawingAttributeFormNeedleData;
        if (drawingAttributeFormNeedleData == null)
        {
            return;
        }
        
        // Writes Automatic and Underlying together, so an above setting switches to its underneath
        // counterpart in one step. Example: ToLeft with Overlying becomes Automatic with
        // Underlying.
        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetNarrowingLook(
                                          FormFlagsEncoder.SetNarrowingSteppingDirection(drawingAttributeFormNeedleData.FormFlags, ShapeSteppingDirection.Automatic),
                                          ShapeNarrowingLook.Underlying));
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
    }

    /// <summary>
    /// Checked for direction ToLeft with look Underlying, and enabled when Underlying is an allowed
    /// look.
    /// </summary>
    private bool NarrowingUnderneathLeftCommand_CanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = GsDrawingAttributeFormNeedleData != null &&
                                  FormFlagsEncoder.GetNarrowingSteppingDirection(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeSteppingDirection.ToLeft &&
                                  FormFlagsEncoder.GetNarrowingLook(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeNarrowingLook.Underlying;
            parameter.Handled = true;
        }

        return shapeNarrowingLooksInKe != null && shapeNarrowingLooksInKe.Contains(ShapeNarrowingLook.Underlying);
    }

    /// <summary>
    /// Writes ToLeft and Underlying in one flag update.
    /// </summary>
    private void NarrowingUnderneathLeftCommand_Executed()
    {
        var drawingAttributeFormNeedleData = GsDrawingAttributeFormNeedleData;
        if (drawingAttributeFormNeedleData == null)
        {
            return;
        }
        
        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetNarrowingLook(
                                          FormFlagsEncoder.SetNarrowingSteppingDirection(drawingAttributeFormNeedleData.FormFlags, ShapeSteppingDirection.ToLeft),
                                          ShapeNarrowingLook.Underlying));
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
    }

    /// <summary>
    /// Checked for direction ToRight with look Underlying, and enabled when Underlying is an
    /// allowed look.
    /// </summary>
    private bool NarrowingUnderneathRightCommand_CanExecute(object? commandParameter)
    {
        if (commandParameter is ICheckableCommandParameter parameter)
        {
            parameter.IsChecked = GsDrawingAttributeFormNeedleData != null &&
                                  FormFlagsEncoder.GetNarrowingSteppingDirection(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeSteppingDirection.ToRight &&
                                  FormFlagsEncoder.GetNarrowingLook(GsDrawingAttributeFormNeedleData.FormFlags) ==
                                  ShapeNarrowingLook.Underlying;
            parameter.Handled = true;
        }

        return shapeNarrowingLooksInKe != null && shapeNarrowingLooksInKe.Contains(ShapeNarrowingLook.Underlying);
    }

    /// <summary>
    /// Writes ToRight and Underlying in one flag update and stores the attribute back.
    /// </summary>
    private void NarrowingUnderneathRightCommand_Executed()
    {
        var drawingAttributeFormNeedleData = GsDrawingAttributeFormNeedleData;
        if (drawingAttributeFormNeedleData == null)
        {
            return;
        }
        
        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetNarrowingLook(
                                          FormFlagsEncoder.SetNarrowingSteppingDirection(drawingAttributeFormNeedleData.FormFlags, ShapeSteppingDirection.ToRight),
                                          ShapeNarrowingLook.Underlying));
        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
    }
    #endregion // Commands for narrowing settings

    #region region id actions

    public BitmapSource? RegionKwL0LeftImage { get; }
    public BitmapSource? RegionKwL1LeftImage { get; }
    public BitmapSource? RegionKwL0RightImage { get; }
    public BitmapSource? RegionKwL1RightImage { get; }
    public BitmapSource? AllNeedleRegionImage { get; }

    /// <summary>
    /// The jacquard attribute of the global status, or null when the Jacquard entry is missing or
    /// holds another type. It is read fresh on each access.
    /// </summary>
    [CanBeNull]
    public IDrawingAttribute.IDrawingAttributeJacquard? GsDrawingAttributeJacquard
    {
        get
        {
            // The boolean result is not needed, because the as-cast below yields null for anything
            // that is not a jacquard attribute.
            globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.Jacquard,
                                                       out var value);
            return value as IDrawingAttribute.IDrawingAttributeJacquard;
        }
    }

    /// <summary>
    /// Resolves the selected element through three entries in a fixed order: KnittingElement, then
    /// form-needle data under ShapeAttribute, then the jacquard attribute. The first non-null match
    /// is returned. Example: with only a Jacquard entry, the first two steps give null and the
    /// jacquard attribute is returned as a knitting element.
    /// </summary>
    [CanBeNull]
    public IDrawingAttribute.IDrawingAttributeKnittingElement? GsDrawingAttributeKnittingElement
    {
        get
        {
            globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement,
                                                       out var value);
            return (value as IDrawingAttribute.IDrawingAttributeKnittingElement) ??
                   (globalStatus.DrawingAttributes.TryGetValue<object>(DrawingAttributeKind.ShapeAttribute,
                                                                       out value) ?
                        (IDrawingAttribute.IDrawingAttributeKnittingElement?)(value as IDrawingAttribute.IDrawingAttributeFormNeedleData) : null) ??
                   (globalStatus.DrawingAttributes.TryGetValue<object>(DrawingAttributeKind.Jacquard,
                                                                       out value) ?
                        value as IDrawingAttribute.IDrawingAttributeJacquard : null);
        }
    }

    /// <summary>
    /// The shape attribute as form-needle data, or null. Every widening and narrowing handler
    /// starts from this getter.
    /// </summary>
    [CanBeNull]
    public IDrawingAttribute.IDrawingAttributeFormNeedleData? GsDrawingAttributeFormNeedleData
    {
        get
        {
            globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.ShapeAttribute,
                                                       out var value);
            return value as IDrawingAttribute.IDrawingAttributeFormNeedleData;
        }
    }

    /// <summary>
    /// The module region host of the selected element, looked up in the same order as
    /// GsDrawingAttributeKnittingElement, or null when none of the three entries matches. Each
    /// access repeats the lookups, so code that reads it several times queries the store each time.
    /// </summary>
    [CanBeNull]
    public IModuleRegionHost? GsModuleRegionHost
    {
        get
        {
            globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement,
                                                       out var value);
            // An entry of another type under KnittingElement is not an error; the lookup falls
            // through to the next kind.
            if (value is IDrawingAttribute.IDrawingAttributeKnittingElement knittingElement)
            {
                return knittingElement.ModuleRegionHost;
            }

            globalStatus.DrawingAttributes.TryGetValue<object>(DrawingAttributeKind.ShapeAttribute,
                                                               out value);
            if (value is IDrawingAttribute.IDrawingAttributeFormNeedleData formNeedleData)
            {
                return ((IDrawingAttribute.IDrawingAttributeKnittingElement)formNeedleData).ModuleRegionHost;
            }

            globalStatus.DrawingAttributes.TryGetValue<object>(DrawingAttributeKind.Jacquard,
                                                               out value);
            return ((IDrawingAttribute.IDrawingAttributeKnittingElement?)(value as IDrawingAttribute.IDrawingAttributeJacquard))?.ModuleRegionHost;
        }
    }

    /// <summary>
    /// The module view model of the selected element, set by UpdateKnittingElement. All derived
    /// flags read it, so a change raises notifications for each of them.
    /// </summary>
    public IModuleViewModelBase? ModuleViewModelBase
    {
        get => moduleViewModelBase;
        set
        {
            // Assigning the same reference raises nothing, so repeated updates that resolve the
            // same module cause no notifications.
            if (ModuleViewModelBase != value)
            {
                moduleViewModelBase = value;
                OnPropertyChanged(() => IsFormModule);
                OnPropertyChanged(() => IsValid);
                OnPropertyChanged(() => IsChecked);
                OnPropertyChanged(() => IsModuleTypeWidening);
                OnPropertyChanged(() => IsModuleTypeNarrowing);
                OnPropertyChanged(() => ShowFullyFashionRegions);
                OnPropertyChanged(() => ShowKnitAndWearRegions);

                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// True only for a module whose fabric type is FullyFashion, and false when no module is set.
    /// </summary>
    public bool ShowFullyFashionRegions
    {
        get => ModuleViewModelBase != null &&
               ModuleViewModelBase.ModuleData.MetaData.FabricType == FabricType.FullyFashion;
    }

    /// <summary>
    /// The same test for the Kw fabric type. Since a module has a single fabric type, at most one
    /// of the two flags is true.
    /// </summary>
    public bool ShowKnitAndWearRegions
    {
        get => ModuleViewModelBase != null &&
               ModuleViewModelBase.ModuleData.MetaData.FabricType == FabricType.Kw;
    }

    public bool IsModuleTypeWidening
    {
        get => ModuleViewModelBase != null && false /* other version: (ModuleViewModelBase.ModuleType == ModuleTypes.FormModuleWideningWithKarusselRightAndLeft ||
                                               ModuleViewModelBase.ModuleType == ModuleTypes.FormModuleWideningPerimeterWearAndKnitRightAndLeft) (no such module types here) */;
    }

    public bool IsModuleTypeNarrowing
    {
        get => ModuleViewModelBase != null && false /* other version: (ModuleViewModelBase.ModuleType == ModuleTypes.FormModuleNarrowingRightAndLeft ||
                                               ModuleViewModelBase.ModuleType == ModuleTypes.FormModuleNarrowingWithKarusselRightAndLeft) (no such module types here) */;
    }

    /// <summary>
    /// Compares ValidOfVersion with zero, while IsValid requires a positive value. Example: -1
    /// makes IsChecked true and IsValid false, 0 makes both false, and 3 makes both true.
    /// </summary>
    public bool IsChecked
    {
        get => ModuleViewModelBase != null && ModuleViewModelBase.ModuleData.MetaData.ValidOfVersion != 0;
    }

    /// <summary>
    /// Compares the current module type against formModuleTypes; false when no module is set.
    /// </summary>
    public bool IsFormModule => ModuleViewModelBase != null && formModuleTypes.Contains(ModuleViewModelBase.ModuleType);

    public bool IsValid => ModuleViewModelBase != null && ModuleViewModelBase.ModuleData.MetaData.ValidOfVersion > 0;

    public BitmapSource? OneByOneTechnicMirroredRegionImage { get; }

    public BitmapSource? OneByOneTechnicRegionImage { get; }

    public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

    public ActionCommand RegionIdOneByOneLeftCommand { get; }
    public ActionCommand RegionIdOneByOneRightCommand { get; }
    public ActionCommand RegionIdStandardLeftCommand { get; }
    public ActionCommand RegionIdStandardRightCommand { get; }
    public ActionCommand RegionKwL0LeftCommand { get; }
    public ActionCommand RegionKwL1LeftCommand { get; }
    public ActionCommand RegionKwL0RightCommand { get; } 
    public ActionCommand RegionKwL1RightCommand { get; }

    /// <summary>
    /// The region kind of the current module view model, or the enum default when none is set. The
    /// region Execute handlers compare against it to skip a region that is already active.
    /// </summary>
    private ModuleRegionKind ActiveRegion => ModuleViewModelBase?.ActiveRegionKind ?? default;

    #endregion // region id actions

    /// <summary>
    /// Any change of any attribute kind triggers a full update; the kind in the event args is not
    /// inspected.
    /// </summary>
    private void OnGlobalStatusDrawingAttributesChanged(object? sender, EventArgs<DrawingAttributeKind> e)
    {
        UpdateKnittingElement();
    }

    /// <summary>
    /// Detaches from the global status before the base cleanup. Without this, the status would keep
    /// this view model reachable and keep calling UpdateKnittingElement.
    /// </summary>
    public override void Cleanup()
    {
        globalStatus.DrawingAttributes.Changed -= OnGlobalStatusDrawingAttributesChanged;

        base.Cleanup();
    }

    #region Action implement

    // ReSharper disable once UnusedParameter.Local
    private bool OnRegionIdOneByOneLeftCommandCanExecute(object? obj)
    {
        // Enabled only when the selected element has a region host that offers Region1x1L1Right,
        // the same kind the matching Execute selects. Each button is therefore enabled exactly for
        // the region it would switch to.
        return GsModuleRegionHost != null &&
               GsModuleRegionHost.IsRegionAvailable(ModuleRegionKind.Region1x1L1Right);
    }

    // ReSharper disable once UnusedParameter.Local
    private bool OnRegionKwL0LeftCommandCanExecute(object? obj)
    {
        // Tests availability of RegionKwL0Right, the kind that OnRegionKwL0LeftCommandExecute
        // selects.
        return GsModuleRegionHost != null &&
               GsModuleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionKwL0Right);
    }

    // ReSharper disable once UnusedParameter.Local
    private bool OnRegionKwL1LeftCommandCanExecute(object? obj)
    {
        // Tests availability of RegionKwL1Right, the kind that OnRegionKwL1LeftCommandExecute
        // selects.
        return GsModuleRegionHost != null &&
               GsModuleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionKwL1Right);
    }

    // ReSharper disable once UnusedParameter.Local
    private bool OnRegionKwL0RightCommandCanExecute(object? obj)
    {
        // Tests availability of RegionKwL0Left, the kind that OnRegionKwL0RightCommandExecute
        // selects.
        return GsModuleRegionHost != null &&
               GsModuleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionKwL0Left);
    }

    // ReSharper disable once UnusedParameter.Local
    private bool OnRegionKwL1RightCommandCanExecute(object? obj)
    {
        // Tests availability of RegionKwL1Left, the kind that OnRegionKwL1RightCommandExecute
        // selects.
        return GsModuleRegionHost != null &&
               GsModuleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionKwL1Left);
    }

    /// <summary>
    /// Does nothing when Region1x1L1Right is already active, so pressing the button again does not
    /// write the attribute back a second time.
    /// </summary>
    private void OnRegionIdOneByOneLeftCommandExecute()
    {
        if (ActiveRegion != ModuleRegionKind.Region1x1L1Right)
            SetRegionizedKnittingElementInGlobalStatus(ModuleRegionKind.Region1x1L1Right);
    }

    // ReSharper disable once UnusedParameter.Local
    private bool OnRegionIdOneByOneRightCommandCanExecute(object? obj)
    {
        return GsModuleRegionHost != null &&
               GsModuleRegionHost.IsRegionAvailable(ModuleRegionKind.Region1x1L1Left);
    }

    /// <summary>
    /// Selects Region1x1L1Left unless it is already the active region.
    /// </summary>
    private void OnRegionIdOneByOneRightCommandExecute()
    {
        if (ActiveRegion != ModuleRegionKind.Region1x1L1Left)
            SetRegionizedKnittingElementInGlobalStatus(ModuleRegionKind.Region1x1L1Left);
    }

    // ReSharper disable once UnusedParameter.Local
    private bool OnRegionIdStandardLeftCommandCanExecute(object? obj)
    {
        return GsModuleRegionHost != null &&
               GsModuleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionStandardRight);
    }

    /// <summary>
    /// Selects RegionStandardRight unless it is already the active region.
    /// </summary>
    private void OnRegionIdStandardLeftCommandExecute()
    {
        if (ActiveRegion != ModuleRegionKind.RegionStandardRight)
            SetRegionizedKnittingElementInGlobalStatus(ModuleRegionKind.RegionStandardRight);
    }

    /// <summary>
    /// Selects RegionKwL0Right unless it is already the active region.
    /// </summary>
    private void OnRegionKwL0LeftCommandExecute()
    {
        if (ActiveRegion != ModuleRegionKind.RegionKwL0Right)
            SetRegionizedKnittingElementInGlobalStatus(ModuleRegionKind.RegionKwL0Right);
    }

    private void OnRegionKwL1LeftCommandExecute()
    {
        if (ActiveRegion != ModuleRegionKind.RegionKwL1Right)
            SetRegionizedKnittingElementInGlobalStatus(ModuleRegionKind.RegionKwL1Right);
    }

    /// <summary>
    /// Selects RegionKwL0Left unless it is already the active region.
    /// </summary>
    private void OnRegionKwL0RightCommandExecute()
    {
        if (ActiveRegion != ModuleRegionKind.RegionKwL0Left)
            SetRegionizedKnittingElementInGlobalStatus(ModuleRegionKind.RegionKwL0Left);
    }

    private void OnRegionKwL1RightCommandExecute()
    {
        if (ActiveRegion != ModuleRegionKind.RegionKwL1Left)
            SetRegionizedKnittingElementInGlobalStatus(ModuleRegionKind.RegionKwL1Left);
    }

    // ReSharper disable once UnusedParameter.Local
    private bool OnRegionIdStandardRightCommandCanExecute(object? obj)
    {
        return GsModuleRegionHost != null &&
               GsModuleRegionHost.IsRegionAvailable(ModuleRegionKind.RegionStandardLeft);
    }

    /// <summary>
    /// Selects RegionStandardLeft unless it is already the active region.
    /// </summary>
    private void OnRegionIdStandardRightCommandExecute()
    {
        if (ActiveRegion != ModuleRegionKind.RegionStandardLeft)
            SetRegionizedKnittingElementInGlobalStatus(ModuleRegionKind.RegionStandardLeft);
    }

    /// <summary>
    /// Switches the selected element to another region and writes its attribute back. With no
    /// region host nothing happens. When the host does not offer the region, the KnittingElement,
    /// ShapeAttribute and Jacquard entries are all removed, which clears the selection.
    /// </summary>
    private void SetRegionizedKnittingElementInGlobalStatus(ModuleRegionKind regionKind)
    {
        if (GsModuleRegionHost != null)
        {
            if (!GsModuleRegionHost.IsRegionAvailable(regionKind))
            {
                globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.KnittingElement);
                globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.ShapeAttribute);
                globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.Jacquard);
                return;
            }

            // The active region is written into the module metadata first, so the attribute stored
            // below is added while the new region is already set.
            GsModuleRegionHost.Module.MetaData.ActiveRegionKind = regionKind;
            // Only one attribute kind is written back, checked in the order jacquard, shape,
            // knitting element; later kinds are skipped once one is found.
            if (GsDrawingAttributeJacquard != null)
            {
                // The jacquard branch requires ModuleViewModelBase and its active regionized
                // module view model to be set whenever a jacquard attribute exists.
                var possiblePictureSides = ModuleViewModelBase!.ActiveRegionizedModuleViewModel!.ModuleJacquardInfoViewModel.PossiblePictureSides;
                if (!possiblePictureSides.Contains(GsDrawingAttributeJacquard!.PictureSide))
                {
                    // A picture side the new region does not allow is replaced with the first
                    // allowed side, or with the enum default when the list is empty. Example: a
                    // stored FrontAndBack with allowed [Front, Back] becomes Front.
                    GsDrawingAttributeJacquard.PictureSide = possiblePictureSides.FirstOrDefault();
                }

                globalStatus.DrawingAttributes.Add(DrawingAttributeKind.Jacquard, GsDrawingAttributeJacquard);
            }
            else if (GsDrawingAttributeFormNeedleData != null)
            {
                globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, GsDrawingAttributeFormNeedleData);
            }
            else if (GsDrawingAttributeKnittingElement != null)
            {
                // GsDrawingAttributeKnittingElement would fall back to the shape and jacquard
                // entries, but both tested null above, so here it returns the KnittingElement
                // entry itself.
                globalStatus.DrawingAttributes.Add(DrawingAttributeKind.KnittingElement, GsDrawingAttributeKnittingElement);
            }
        }
    }

    #endregion // Action implement

    #region Support

    /// <summary>
    /// Brings this view model in line with the global status: it resolves the module view model of
    /// the selected element and refreshes the option lists the CanExecute handlers read. It runs
    /// from the constructor and on every Changed event.
    /// </summary>
    private void UpdateKnittingElement()
    {
        if (GsModuleRegionHost != null)
        {
            // Looks up by module Key first, then by Id when the key finds no module view model.
            // Example: an item registered only under its Id is still resolved by the second
            // lookup.
            ModuleViewModelBase = PatternProjectDataViewModel.RepositoryCollectionViewModel
                                                                .GetKnittingActionItemViewModel(GsModuleRegionHost.Module.Key) as IModuleViewModelBase;
            ModuleViewModelBase ??= PatternProjectDataViewModel.RepositoryCollectionViewModel
                                                                  .GetKnittingActionItemViewModel(GsModuleRegionHost.Module.Id) as IModuleViewModelBase;

            // The property pattern both tests for null and names the regionized view model.
            // Without an active regionized module the option lists keep their current values.
            if (ModuleViewModelBase?.ActiveRegionizedModuleViewModel is { } regionizedModuleViewModel)
            {
                // Only form modules supply the narrowing looks and both overlap-width lists.
                if (regionizedModuleViewModel.RegionizedModule.IsFormModule)
                {
                    shapeNarrowingLooksInKe = regionizedModuleViewModel.ModuleNarrowingInfoViewModel.PossibleShapeNarrowingLook;
                    shapeNarrowingOverlapWidthsInKe = regionizedModuleViewModel.ModuleNarrowingInfoViewModel.PossibleShapeOverlapWidthNarrowing;
                    shapeWideningOverlapWidthsInKe = regionizedModuleViewModel.ModuleWideningInfoViewModel.PossibleShapeOverlapWidthWidening;
                }

                // The picture sides are refreshed only for jacquard modules. A stored picture side
                // that the region does not allow is replaced with the first allowed one (or the
                // enum's default value when none is allowed) before any CanExecute reads it.
                if (ModuleViewModelBase.ModuleType == ModuleTypes.JacquardElement)
                {
                    // The picture sides are refreshed only for jacquard modules. A stored picture
                    // side that the region does not allow is replaced with the first allowed one,
                    // or the enum's default value when none is allowed, before any CanExecute
                    // reads it.
                    possibleJacquardPictureSides = regionizedModuleViewModel.ModuleJacquardInfoViewModel.PossiblePictureSides;
                    if (GsDrawingAttributeJacquard != null && !possibleJacquardPictureSides.Contains(GsDrawingAttributeJacquard.PictureSide))
                    {
                        GsDrawingAttributeJacquard.PictureSide = possibleJacquardPictureSides.FirstOrDefault();
                    }
                }
            }
        }
        else
        {
            // No region host means nothing is selected. Clearing the module view model makes all
            // the module-based flags false through the property's notifications.
            ModuleViewModelBase = null;
        }
    }

    #endregion // Support
}
