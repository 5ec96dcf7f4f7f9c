/*
 * Drives a tool window of toggle buttons that edit shape attribute symbols held in the shared
 * global status's DrawingAttributes collection. Each shape toggle property sets or clears
 * FormFlags bits on an IDrawingAttributeFormNeedleData, stores the result in FormFlags and
 * publishes the attribute under ShapeAttribute through SetShapeAttributeInGlobalStatus. When
 * nothing would be left set, the toggle removes that entry instead. Inside/outside form, form
 * border color and form marks are kept as separate attribute kinds with their own entries.
 * Whenever the collection raises Changed, GsChanged re-reads every entry into the backing fields,
 * and a blanket property-change notification refreshes all bindings. The ribbon commands built in
 * InitOthers only flip these properties, so every click goes through the same setter logic.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Help;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;

namespace Phx.Components.UI.VmControls.Common.ShapeAttributeSymbols;

[HelpTopic(HelpTopicId.ShapeAttributeSymbols)]
public class ShapeAttributeSymbolsViewModel : ToolWindowContentViewModelBase
{
    //===========================================================================
    //
    // PRIVATE FIELDS
    //
    //===========================================================================

    private readonly IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
    /// <summary>
    /// Set once in the constructor from the project kind and exposed to the view only through the
    /// IsKw visibility property. It stays false in design mode because the constructor returns
    /// before assigning it.
    /// </summary>
    private readonly bool isKw;

    /// <summary>
    /// These bool fields back the toggle properties. A setter writes its field before touching the
    /// global status, and GsChanged overwrites them directly from the stored attributes. After each
    /// Changed event the fields therefore follow the stored state rather than only the last click.
    /// </summary>
    private bool isAlignLeftChecked;

    private bool isAlignRightChecked;

    private bool isBorderStitchLengthFrontChecked;

    private bool isBorderStitchLengthRearChecked;

    private bool isDeleteChecked;

    private bool isFadeoutChecked;

    private bool isFormBorderColor;

    private bool isFormMarks;

    private bool isGoreChecked;

    private bool isInsideForm;

    private bool isKnitThroughNeckLeftChecked;

    private bool isKnitThroughNeckRightChecked;

    private bool isOutsideForm;

    private bool isSeparateChecked;

    private bool isSuspendBottomChecked;

    private bool isSuspendTopChecked;
    //===========================================================================
    //
    // CONSTRUCTORS
    //
    //===========================================================================

    public ShapeAttributeSymbolsViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
    {
        // Assigned before the design-mode check, so the property is set even for designer
        // instances.
        PatternProjectDataViewModel = patternProjectDataViewModel;

        // Subscribed before the design-mode return, so designer instances listen as well. Cleanup
        // detaches this handler.
        this.globalStatus.DrawingAttributes.Changed += this.GlobalStatus_DrawingAttributesChanged;

        // In the designer the project kind is not read and InitOthers is skipped, which leaves
        // every command property null.
        if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
        {
            return;
        }

        this.isKw = patternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw;

        // The commands capture this instance and flip its properties, so the setters below hold
        // all the behaviour.
        this.InitOthers();
    }
    //===========================================================================
    //
    // COMMAND PROPERTIES
    //
    //===========================================================================

    public ActionRibbonCommand AlignLeftCommand
    {
        get;
        private set;
    }

    public ActionRibbonCommand AlignRightCommand
    {
        get;
        private set;
    }

    public ActionRibbonCommand BorderStitchLengthFrontCommand
    {
        get;
        private set;
    }

    public ActionRibbonCommand BorderStitchLengthRearCommand
    {
        get;
        private set;
    }

    public ActionRibbonCommand DeleteShapeSymbolsCommand
    {
        get;
        private set;
    }

    public ActionRibbonCommand FadeoutCommand
    {
        get;
        set;
    }

    public ActionRibbonCommand FormBorderColorCommand
    {
        get;
        private set;
    }

    /// <summary>
    /// Holds the flags set up by the most recent toggle setter, or read back by GsChanged.
    /// SetShapeAttributeInGlobalStatus takes its value from here, so a setter must assign it before
    /// calling that method. Assigning it raises no change notification.
    /// </summary>
    public FormFlags FormFlags
    {
        get;
        set;
    }

    public ActionRibbonCommand FormMarksCommand
    {
        get;
        private set;
    }

    public ActionRibbonCommand GoreCommand
    {
        get;
        private set;
    }

    public ActionRibbonCommand InsideFormCommand
    {
        get;
        private set;
    }

    public bool IsAlignLeftChecked
    {
        get
        {
            return this.isAlignLeftChecked;
        }

        set
        {
            if (value == this.isAlignLeftChecked)
            {
                return;
            }

            this.isAlignLeftChecked = value;

            // Without Ctrl held this is a fresh factory instance, so the edit starts from that
            // instance's flags. With Ctrl held it is the stored attribute, so the new symbol
            // combines with those already set.
            var drawingAttribute = this.GetShapeAttributeOfGlobalStatus();

            var shapeFlags = drawingAttribute.FormFlags;

            if (value == false)
            {
                // Unchecking when left docking is the only flag, or nothing is set, clears the
                // whole ShapeAttribute entry instead of publishing an empty attribute, unless the
                // attribute is marked for deletion. For example, fetched flags BasicDockingLeft
                // with DoDelete false remove the entry. With DoDelete true the bit is cleared and
                // the attribute is still published.
                if (shapeFlags == FormFlags.None ||
                    shapeFlags == FormFlags.BasicDockingLeft)
                {
                    if (!drawingAttribute.DoDelete)
                    {
                        this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.ShapeAttribute);
                        return;
                    }
                }

                FormFlagsEncoder.RemoveDockingLeft(ref shapeFlags);
            }
            else
            {
                // Adds the docking bit on top of whatever the fetched attribute already carries.
                FormFlagsEncoder.AddDockingLeft(ref shapeFlags);
            }

            // Must come before SetShapeAttributeInGlobalStatus, which reads FormFlags rather than
            // this local copy.
            this.FormFlags = shapeFlags;

            // This goes through the property rather than the field. When DoDelete differs from the
            // current toggle, the IsDeleteChecked setter runs its own fetch-and-publish path
            // before this setter continues.
            this.IsDeleteChecked = drawingAttribute.DoDelete;

            // Publishes the attribute with FormFlags and the delete toggle applied. Any Changed
            // event the collection raises then re-syncs all fields through GsChanged.
            this.SetShapeAttributeInGlobalStatus(drawingAttribute);
        }
    }

    public bool IsAlignRightChecked
    {
        get
        {
            return this.isAlignRightChecked;
        }

        set
        {
            if (value == this.isAlignRightChecked)
            {
                return;
            }

            this.isAlignRightChecked = value;
            var drawingAttribute = this.GetShapeAttributeOfGlobalStatus();

            var shapeFlags = drawingAttribute.FormFlags;

            if (value == false)
            {
                // Same rule as left alignment, with BasicDockingRight as the single flag whose
                // removal empties the entry unless DoDelete is set.
                if (shapeFlags == FormFlags.None ||
                    shapeFlags == FormFlags.BasicDockingRight)
                {
                    if (!drawingAttribute.DoDelete)
                    {
                        this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.ShapeAttribute);
                        return;
                    }
                }

                FormFlagsEncoder.RemoveDockingRight(ref shapeFlags);
            }
            else
            {
                FormFlagsEncoder.AddDockingRight(ref shapeFlags);
            }

            this.FormFlags = shapeFlags;

            this.IsDeleteChecked = drawingAttribute.DoDelete;
            this.SetShapeAttributeInGlobalStatus(drawingAttribute);
        }
    }

    public bool IsBorderStitchLengthFrontChecked
    {
        get
        {
            return this.isBorderStitchLengthFrontChecked;
        }

        set
        {
            if (value == this.isBorderStitchLengthFrontChecked)
            {
                return;
            }

            this.isBorderStitchLengthFrontChecked = value;
            var drawingAttribute = this.GetShapeAttributeOfGlobalStatus();

            var shapeFlags = drawingAttribute.FormFlags;

            if (value == false)
            {
                // Unlike the alignment toggles, unchecking here removes the ShapeAttribute entry
                // whenever only this flag or none is set, without consulting DoDelete. The delete
                // toggle is not re-synced afterwards.
                if (shapeFlags == FormFlags.None ||
                    shapeFlags == FormFlags.BorderStitchLengthFront)
                {
                    this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.ShapeAttribute);
                    return;
                }

                FormFlagsEncoder.RemoveBorderStitchLengthFront(ref shapeFlags);
            }
            else
            {
                FormFlagsEncoder.AddBorderStitchLengthFront(ref shapeFlags);

                // Checking this symbol drops an existing inside/outside entry only when it is the
                // outside variant. An inside variant is left in place.
                if (this.globalStatus.DrawingAttributes
                        .TryGetValue<IDrawingAttributeInsideOutsideForm>(DrawingAttributeKind.InsideOutsideForm,
                            out var insideOutside) &&
                    insideOutside.IsOutsideForm)
                {
                    this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.InsideOutsideForm);
                }
            }

            this.FormFlags = shapeFlags;
            this.SetShapeAttributeInGlobalStatus(drawingAttribute);
        }
    }

    public bool IsBorderStitchLengthRearChecked
    {
        get
        {
            return this.isBorderStitchLengthRearChecked;
        }

        set
        {
            if (value == this.isBorderStitchLengthRearChecked)
            {
                return;
            }

            this.isBorderStitchLengthRearChecked = value;
            var drawingAttribute = this.GetShapeAttributeOfGlobalStatus();

            var shapeFlags = drawingAttribute.FormFlags;

            if (value == false)
            {
                // Mirrors the front variant for BorderStitchLengthRear: removal ignores DoDelete,
                // and checking drops an outside-form entry.
                if (shapeFlags == FormFlags.None ||
                    shapeFlags == FormFlags.BorderStitchLengthRear)
                {
                    this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.ShapeAttribute);
                    return;
                }

                FormFlagsEncoder.RemoveBorderStitchLengthRear(ref shapeFlags);
            }
            else
            {
                FormFlagsEncoder.AddBorderStitchLengthRear(ref shapeFlags);

                if (this.globalStatus.DrawingAttributes
                        .TryGetValue<IDrawingAttributeInsideOutsideForm>(DrawingAttributeKind.InsideOutsideForm,
                            out var insideOutside) &&
                    insideOutside.IsOutsideForm)
                {
                    this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.InsideOutsideForm);
                }
            }

            this.FormFlags = shapeFlags;
            this.SetShapeAttributeInGlobalStatus(drawingAttribute);
        }
    }

    public bool IsDeleteChecked
    {
        get
        {
            return this.isDeleteChecked;
        }

        set
        {
            if (value == this.isDeleteChecked)
            {
                return;
            }

            this.isDeleteChecked = value;

            // Turning delete off removes the entry only when the fetched attribute has no flags
            // and no ModuleRegionHost. Otherwise an attribute with neither flags, region host nor
            // delete would be published.
            if (value == false)
            {
                var insideDrawingAttribute = this.GetShapeAttributeOfGlobalStatus();

                if (insideDrawingAttribute.FormFlags == FormFlags.None &&
                    insideDrawingAttribute.ModuleRegionHost == null)
                {
                    this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.ShapeAttribute);
                    return;
                }
            }

            // Fetched again. With Ctrl held this is the same stored instance as above; without
            // Ctrl it is another fresh one. FormFlags is copied from it rather than changed, so
            // only DoDelete differs in what gets published.
            var drawingAttribute = this.GetShapeAttributeOfGlobalStatus();
            this.FormFlags = drawingAttribute.FormFlags;
            this.SetShapeAttributeInGlobalStatus(drawingAttribute);
        }
    }

    public bool IsFadeoutChecked
    {
        get
        {
            return this.isFadeoutChecked;
        }

        set
        {
            if (value == this.isFadeoutChecked)
            {
                return;
            }

            this.isFadeoutChecked = value;
            var drawingAttribute = this.GetShapeAttributeOfGlobalStatus();

            var shapeFlags = drawingAttribute.FormFlags;

            if (value == false)
            {
                // Removal follows the alignment rule and respects DoDelete. Checking, like the
                // border stitch length, knit-through and separation toggles, also drops an
                // outside-form entry.
                if (shapeFlags == FormFlags.None ||
                    shapeFlags == FormFlags.Fadeout)
                {
                    if (!drawingAttribute.DoDelete)
                    {
                        this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.ShapeAttribute);
                        return;
                    }
                }

                FormFlagsEncoder.RemoveFadeout(ref shapeFlags);
            }
            else
            {
                FormFlagsEncoder.AddFadeout(ref shapeFlags);

                if (this.globalStatus.DrawingAttributes
                        .TryGetValue<IDrawingAttributeInsideOutsideForm>(DrawingAttributeKind.InsideOutsideForm,
                            out var insideOutside) &&
                    insideOutside.IsOutsideForm)
                {
                    this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.InsideOutsideForm);
                }
            }

            this.FormFlags = shapeFlags;

            this.IsDeleteChecked = drawingAttribute.DoDelete;
            this.SetShapeAttributeInGlobalStatus(drawingAttribute);
        }
    }

    public bool IsFormBorderColor
    {
        get
        {
            return this.isFormBorderColor;
        }

        set
        {
            if (value == this.isFormBorderColor)
            {
                return;
            }

            this.isFormBorderColor = value;
            // Notifies here because SetIsFormBorderColor can switch this back to false when no
            // border color exists. That path adds nothing to the collection, so no Changed-driven
            // refresh would follow.
            this.OnAutoPropertyChanged();
        }
    }

    public bool IsFormMarks
    {
        get
        {
            return this.isFormMarks;
        }

        set
        {
            if (value == this.IsFormMarks)
            {
                return;
            }

            this.isFormMarks = value;
            // Notifies for the same reason as IsFormBorderColor: SetIsFormMarkings may reset it
            // without changing the collection.
            this.OnAutoPropertyChanged();
        }
    }

    public bool IsGoreChecked
    {
        get
        {
            return this.isGoreChecked;
        }

        set
        {
            if (value == this.isGoreChecked)
            {
                return;
            }

            this.isGoreChecked = value;
            var drawingAttribute = this.GetShapeAttributeOfGlobalStatus();

            var shapeFlags = drawingAttribute.FormFlags;

            if (value == false)
            {
                // Removal respects DoDelete, as for alignment. Checking gore does not touch the
                // inside/outside entry.
                if (shapeFlags == FormFlags.None ||
                    shapeFlags == FormFlags.BasicGore)
                {
                    if (!drawingAttribute.DoDelete)
                    {
                        this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.ShapeAttribute);
                        return;
                    }
                }

                FormFlagsEncoder.RemoveGore(ref shapeFlags);
            }
            else
            {
                // Masking with BasicSeparation keeps only the bits of BasicSeparation. For
                // example, BasicDockingLeft | BasicSeparation becomes BasicSeparation before the
                // gore bit is added.
                shapeFlags &= FormFlags.BasicSeparation; // Für Gore darf keine Form Flag gesetzt sein
                FormFlagsEncoder.AddGore(ref shapeFlags);
            }

            this.FormFlags = shapeFlags;

            this.IsDeleteChecked = drawingAttribute.DoDelete;
            this.SetShapeAttributeInGlobalStatus(drawingAttribute);
        }
    }

    public bool IsInsideForm
    {
        get
        {
            return this.isInsideForm;
        }

        set
        {
            if (value == this.isInsideForm)
            {
                return;
            }

            this.isInsideForm = value;
            // Inside and outside share the single InsideOutsideForm key. The factory argument
            // (true here, false in IsOutsideForm) picks the variant, and unchecking removes that
            // key whichever variant it holds. Unlike IsOutsideForm, this setter raises no
            // notification of its own.
            if (this.isInsideForm)
            {
                var inside = DependencyInjectionFactory
                    .GetInstance<IDrawingAttributeInsideOutsideForm>(true);
                this.globalStatus.DrawingAttributes.Add(DrawingAttributeKind.InsideOutsideForm, inside);
            }
            else
            {
                this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.InsideOutsideForm);
            }
        }
    }

    public bool IsKnitThroughNeckLeftChecked
    {
        get
        {
            return this.isKnitThroughNeckLeftChecked;
        }

        set
        {
            if (value == this.isKnitThroughNeckLeftChecked)
            {
                return;
            }

            this.isKnitThroughNeckLeftChecked = value;
            var drawingAttribute = this.GetShapeAttributeOfGlobalStatus();

            var shapeFlags = drawingAttribute.FormFlags;

            if (value == false)
            {
                // Removal respects DoDelete. Checking drops an outside-form entry, the same as for
                // the right-hand variant.
                if (shapeFlags == FormFlags.None ||
                    shapeFlags == FormFlags.BasicKnitThroughNeckLeft)
                {
                    if (!drawingAttribute.DoDelete)
                    {
                        this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.ShapeAttribute);
                        return;
                    }
                }

                FormFlagsEncoder.RemoveKnitThroughNeckLeft(ref shapeFlags);
            }
            else
            {
                FormFlagsEncoder.AddKnitThroughNeckLeft(ref shapeFlags);

                if (this.globalStatus.DrawingAttributes
                        .TryGetValue<IDrawingAttributeInsideOutsideForm>(DrawingAttributeKind.InsideOutsideForm,
                            out var insideOutside) &&
                    insideOutside.IsOutsideForm)
                {
                    this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.InsideOutsideForm);
                }
            }

            this.FormFlags = shapeFlags;

            this.IsDeleteChecked = drawingAttribute.DoDelete;
            this.SetShapeAttributeInGlobalStatus(drawingAttribute);
        }
    }

    public bool IsKnitThroughNeckRightChecked
    {
        get
        {
            return this.isKnitThroughNeckRightChecked;
        }

        set
        {
            if (value == this.isKnitThroughNeckRightChecked)
            {
                return;
            }

            this.isKnitThroughNeckRightChecked = value;
            var drawingAttribute = this.GetShapeAttributeOfGlobalStatus();

            var shapeFlags = drawingAttribute.FormFlags;

            if (value == false)
            {
                // Same rules as the left-hand variant, keyed on BasicKnitThroughNeckRight.
                if (shapeFlags == FormFlags.None ||
                    shapeFlags == FormFlags.BasicKnitThroughNeckRight)
                {
                    if (!drawingAttribute.DoDelete)
                    {
                        this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.ShapeAttribute);
                        return;
                    }
                }

                FormFlagsEncoder.RemoveKnitThroughNeckRight(ref shapeFlags);
            }
            else
            {
                FormFlagsEncoder.AddKnitThroughNeckRight(ref shapeFlags);

                if (this.globalStatus.DrawingAttributes
                        .TryGetValue<IDrawingAttributeInsideOutsideForm>(DrawingAttributeKind.InsideOutsideForm,
                            out var insideOutside) &&
                    insideOutside.IsOutsideForm)
                {
                    this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.InsideOutsideForm);
                }
            }

            this.FormFlags = shapeFlags;

            this.IsDeleteChecked = drawingAttribute.DoDelete;
            this.SetShapeAttributeInGlobalStatus(drawingAttribute);
        }
    }

    /// <summary>
    /// Collapses the bound elements unless the project kind is PatternKw.
    /// </summary>
    public Visibility IsKw => this.isKw ? Visibility.Visible : Visibility.Collapsed;

    public bool IsOutsideForm
    {
        get
        {
            return this.isOutsideForm;
        }

        set
        {
            if (value == this.isOutsideForm)
            {
                return;
            }

            this.isOutsideForm = value;
            if (this.isOutsideForm)
            {
                var outside = DependencyInjectionFactory
                    .GetInstance<IDrawingAttributeInsideOutsideForm>(false);
                this.globalStatus.DrawingAttributes.Add(DrawingAttributeKind.InsideOutsideForm, outside);
            }
            else
            {
                this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.InsideOutsideForm);
            }

            this.OnAutoPropertyChanged();
        }
    }

    public bool IsSeparateChecked
    {
        get
        {
            return this.isSeparateChecked;
        }

        set
        {
            if (value == this.isSeparateChecked)
            {
                return;
            }

            this.isSeparateChecked = value;
            var drawingAttribute = this.GetShapeAttributeOfGlobalStatus();

            var shapeFlags = drawingAttribute.FormFlags;

            if (value == false)
            {
                // Same removal and outside-form rules as fadeout, keyed on BasicSeparation.
                if (shapeFlags == FormFlags.None ||
                    shapeFlags == FormFlags.BasicSeparation)
                {
                    if (!drawingAttribute.DoDelete)
                    {
                        this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.ShapeAttribute);
                        return;
                    }
                }

                FormFlagsEncoder.RemoveSeparation(ref shapeFlags);
            }
            else
            {
                FormFlagsEncoder.AddSeparation(ref shapeFlags);

                if (this.globalStatus.DrawingAttributes
                        .TryGetValue<IDrawingAttributeInsideOutsideForm>(DrawingAttributeKind.InsideOutsideForm,
                            out var insideOutside) &&
                    insideOutside.IsOutsideForm)
                {
                    this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.InsideOutsideForm);
                }
            }

            this.FormFlags = shapeFlags;

            this.IsDeleteChecked = drawingAttribute.DoDelete;
            this.SetShapeAttributeInGlobalStatus(drawingAttribute);
        }
    }

    public bool IsSuspendBottomChecked
    {
        get
        {
            return this.isSuspendBottomChecked;
        }

        set
        {
            if (value == this.isSuspendBottomChecked)
            {
                return;
            }

            this.isSuspendBottomChecked = value;
            var drawingAttribute = this.GetShapeAttributeOfGlobalStatus();

            var shapeFlags = drawingAttribute.FormFlags;

            if (value == false)
            {
                // Removal respects DoDelete. Checking does not touch the inside/outside entry.
                if (shapeFlags == FormFlags.None ||
                    shapeFlags == FormFlags.BasicSuspendDown)
                {
                    if (!drawingAttribute.DoDelete)
                    {
                        this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.ShapeAttribute);
                        return;
                    }
                }

                // Clears the BasicSuspendDown bit with a mask instead of an encoder call.
                shapeFlags &= ~FormFlags.BasicSuspendDown;
            }
            else
            {
                FormFlagsEncoder.AddSuspendDown(ref shapeFlags);
            }

            this.FormFlags = shapeFlags;
            this.IsDeleteChecked = drawingAttribute.DoDelete;
            this.SetShapeAttributeInGlobalStatus(drawingAttribute);
        }
    }

    public bool IsSuspendTopChecked
    {
        get
        {
            return this.isSuspendTopChecked;
        }

        set
        {
            if (value == this.isSuspendTopChecked)
            {
                return;
            }

            this.isSuspendTopChecked = value;

            var drawingAttribute = this.GetShapeAttributeOfGlobalStatus();

            var shapeFlags = drawingAttribute.FormFlags;

            if (value == false)
            {
                // Same rules as suspend bottom, keyed on BasicSuspendUp.
                if (shapeFlags == FormFlags.None || shapeFlags == FormFlags.BasicSuspendUp)
                {
                    if (!drawingAttribute.DoDelete)
                    {
                        this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.ShapeAttribute);
                        return;
                    }
                }

                FormFlagsEncoder.RemoveSuspendUp(ref shapeFlags);
            }
            else
            {
                FormFlagsEncoder.AddSuspendUp(ref shapeFlags);
            }

            this.FormFlags = shapeFlags;
            this.IsDeleteChecked = drawingAttribute.DoDelete;
            this.SetShapeAttributeInGlobalStatus(drawingAttribute);
        }
    }

    public ActionRibbonCommand KnitThroughNeckLeftCommand
    {
        get;
        private set;
    }

    public ActionRibbonCommand KnitThroughNeckRightCommand
    {
        get;
        private set;
    }

    public ActionRibbonCommand OutsideFormCommand
    {
        get;
        private set;
    }

    /// <summary>
    /// Read only to reach the current pattern's border color and form marks tables when no item has
    /// been selected. That lookup tolerates nulls along the way.
    /// </summary>
    public IPatternProjectDataViewModel PatternProjectDataViewModel
    {
        get;
    }

    public ActionRibbonCommand SeparateCommand
    {
        get;
        private set;
    }

    /// <summary>
    /// Receives a table item view model as the command parameter; see the executed handlers for how
    /// a null parameter is handled.
    /// </summary>
    public ActionRibbonCommand<ITableItemFormBorderColorViewModel> SetCurrentSelectedFormBorderColorCommand
    {
        get;
        set;
    }

    public ActionRibbonCommand<ITableItemFormMarksViewModel> SetCurrentSelectedFormMarksCommand
    {
        get;
        set;
    }

    public ActionRibbonCommand ShapeSeparationCommand
    {
        get;
        private set;
    }

    public ActionRibbonCommand SuspendBottomCommand
    {
        get;
        private set;
    }

    public ActionRibbonCommand SuspendTopCommand
    {
        get;
        private set;
    }

    /// <summary>
    /// The last border color chosen from the table or read back from the status. It is kept while
    /// the toggle is off, so switching the toggle on again reuses it.
    /// </summary>
    private ITableItemRefFormBorderColor CurrentSelectedFormBorderColorDataItem
    {
        get;
        set;
    }

    /// <summary>
    /// The last form mark chosen or read back. It is kept while the toggle is off and reused when
    /// the toggle is switched on again.
    /// </summary>
    private ITableItemRefFormMarks CurrentSelectedFormMarksDataItem
    {
        get;
        set;
    }
    //===========================================================================
    //
    // METHODS
    //
    //===========================================================================

    public override void Cleanup()
    {
        // Detaches the handler added in the constructor. Without this, the collection's reference
        // to the handler would keep this instance reachable and still reacting to changes.
        this.globalStatus.DrawingAttributes.Changed -= this.GlobalStatus_DrawingAttributesChanged;
        base.Cleanup();
    }

    public void GsChanged(EventArgs<DrawingAttributeKind> eventArgs)
    {
        // Rebuilds the whole toggle state from the collection whatever kind changed; the argument
        // is not consulted. Fields are written directly, so the setters' publishing logic does not
        // run again in response to its own change.
        if (this.globalStatus.DrawingAttributes.TryGetValue<object>(DrawingAttributeKind.ShapeAttribute,
                out var drawingAttribute))
        {
            // If the stored entry is not a needle-data attribute, the toggle fields keep their
            // previous values. Otherwise each toggle is one bit test; for example,
            // BasicDockingLeft | BasicSuspendUp turns on only left alignment and suspend top.
            if (drawingAttribute is IDrawingAttributeFormNeedleData dawingAttributeFormNeedleData)
            {
                this.FormFlags = dawingAttributeFormNeedleData.FormFlags;
                this.isAlignLeftChecked = (dawingAttributeFormNeedleData.FormFlags & FormFlags.BasicDockingLeft) != 0;
                this.isAlignRightChecked = (dawingAttributeFormNeedleData.FormFlags & FormFlags.BasicDockingRight) != 0;
                this.isSuspendTopChecked = (dawingAttributeFormNeedleData.FormFlags & FormFlags.BasicSuspendUp) != 0;
                this.isSuspendBottomChecked = (dawingAttributeFormNeedleData.FormFlags & FormFlags.BasicSuspendDown) != 0;
                this.isSeparateChecked = (dawingAttributeFormNeedleData.FormFlags & FormFlags.BasicSeparation) != 0;
                this.isGoreChecked = (dawingAttributeFormNeedleData.FormFlags & FormFlags.BasicGore) != 0;
                this.isKnitThroughNeckLeftChecked =
                    (dawingAttributeFormNeedleData.FormFlags & FormFlags.BasicKnitThroughNeckLeft) != 0;
                this.isKnitThroughNeckRightChecked =
                    (dawingAttributeFormNeedleData.FormFlags & FormFlags.BasicKnitThroughNeckRight) != 0;
                // Delete comes from the attribute's DoDelete property, not from a flag bit.
                this.isDeleteChecked = dawingAttributeFormNeedleData.DoDelete;
                this.isFadeoutChecked = (dawingAttributeFormNeedleData.FormFlags & FormFlags.Fadeout) != 0;
                this.isFadeoutChecked = (dawingAttributeFormNeedleData.FormFlags & FormFlags.Fadeout) != 0;
                this.isBorderStitchLengthFrontChecked =
                    (dawingAttributeFormNeedleData.FormFlags & FormFlags.BorderStitchLengthFront) != 0;
                this.isBorderStitchLengthRearChecked =
                    (dawingAttributeFormNeedleData.FormFlags & FormFlags.BorderStitchLengthRear) != 0;
            }
        }
        else
        {
            // No shape entry means every symbol toggle is off. FormFlags itself is left unchanged.
            this.isAlignLeftChecked = false;
            this.isAlignRightChecked = false;
            this.isSuspendTopChecked = false;
            this.isSuspendBottomChecked = false;
            this.isSeparateChecked = false;
            this.isGoreChecked = false;
            this.isKnitThroughNeckLeftChecked = false;
            this.isKnitThroughNeckRightChecked = false;
            this.isDeleteChecked = false;
            this.isFadeoutChecked = false;
            this.isBorderStitchLengthFrontChecked = false;
            this.isBorderStitchLengthRearChecked = false;
        }

        // Both inside and outside are read from the one shared entry and are both cleared when it
        // is absent.
        if (this.globalStatus.DrawingAttributes
            .TryGetValue<object>(DrawingAttributeKind.InsideOutsideForm, out var insideOutsideDrawingAttribute))
        {
            if (insideOutsideDrawingAttribute is IDrawingAttributeInsideOutsideForm insideOutsideForm)
            {
                this.isInsideForm = insideOutsideForm.IsInsideForm;
                this.isOutsideForm = insideOutsideForm.IsOutsideForm;
            }
        }
        else
        {
            this.isInsideForm = false;
            this.isOutsideForm = false;
        }

        // The presence of the entry alone turns the toggle on. The selection is updated only when
        // the entry has the table-item type, and when the entry is absent the previous selection
        // is kept for later reuse.
        if (this.globalStatus.DrawingAttributes.TryGetValue<object>(DrawingAttributeKind.FormBorderColor,
                out var formBorderColorDrawingAttribute))
        {
            this.isFormBorderColor = true;

            if (formBorderColorDrawingAttribute is ITableItemRefFormBorderColor
                    iTableItemRefFormBorderColorDrawingAttribute)
            {
                this.CurrentSelectedFormBorderColorDataItem = iTableItemRefFormBorderColorDrawingAttribute;
            }
        }
        else
        {
            this.isFormBorderColor = false;
        }

        // Same handling as the border color entry, for the FormMark kind.
        if (this.globalStatus.DrawingAttributes.TryGetValue<object>(DrawingAttributeKind.FormMark,
                out var formMarksDrawingAttribute))
        {
            this.isFormMarks = true;

            if (formMarksDrawingAttribute is ITableItemRefFormMarks iTableItemFormMarksDrawingAttribute)
            {
                this.CurrentSelectedFormMarksDataItem = iTableItemFormMarksDrawingAttribute;
            }
        }
        else
        {
            this.isFormMarks = false;
        }
    }

    /// <summary>
    /// Builds every ribbon command. Each plain command flips one property, so the behaviour lives
    /// in the setters. The image and screen-tip strings are resource keys passed through unchanged.
    /// </summary>
    internal void InitOthers()
    {
        this.AlignLeftCommand = new ActionRibbonCommand(() => { this.IsAlignLeftChecked = !this.IsAlignLeftChecked; })
        {
            ImageSourceSmallKey = "AllignLeftToolwin21",
            ScreenTipDescriptionTranslationKey = "AlignLeftToolwinIcon"
        };

        this.AlignRightCommand = new ActionRibbonCommand(() => { this.IsAlignRightChecked = !this.IsAlignRightChecked; })
        {
            ImageSourceSmallKey = "AllignRightToolwin21",
            ScreenTipDescriptionTranslationKey = "AlignRightToolwinIcon"
        };

        this.SuspendTopCommand = new ActionRibbonCommand(() => { this.IsSuspendTopChecked = !this.IsSuspendTopChecked; })
        {
            ImageSourceSmallKey = "SuspendBottomToolwin16",
            ScreenTipDescriptionTranslationKey = "SuspendTopToolwinIcon"
        };

        this.SuspendBottomCommand = new ActionRibbonCommand(() =>
        {
            this.IsSuspendBottomChecked = !this.IsSuspendBottomChecked;
        })
        {
            ImageSourceSmallKey = "SuspendTopToolwin16",
            ScreenTipDescriptionTranslationKey = "SuspendBottomToolwinIcon"
        };

        this.GoreCommand = new ActionRibbonCommand(() => { this.IsGoreChecked = !this.IsGoreChecked; })
        {
            ImageSourceSmallKey = "GoreToolwinIcon21",
            ScreenTipDescriptionTranslationKey = "GoreToolwinIcon"
        };

        this.SeparateCommand = new ActionRibbonCommand(() => { this.IsSeparateChecked = !this.IsSeparateChecked; })
        {
            ImageSourceSmallKey = "SeparateToolwinIcon21",
            ScreenTipDescriptionTranslationKey = "SeparateToolwinIcon"
        };

        this.KnitThroughNeckLeftCommand = new ActionRibbonCommand(() =>
        {
            this.IsKnitThroughNeckLeftChecked = !this.IsKnitThroughNeckLeftChecked;
        })
        {
            ImageSourceSmallKey = "KnitThroughNeckLeft21",
            ScreenTipDescriptionTranslationKey = "ShapeAttributeSymbolsControl_KnitThroughNeckTooltip"
        };

        this.KnitThroughNeckRightCommand = new ActionRibbonCommand(() =>
        {
            this.IsKnitThroughNeckRightChecked = !this.IsKnitThroughNeckRightChecked;
        })
        {
            ImageSourceSmallKey = "KnitThroughNeckRight21",
            ScreenTipDescriptionTranslationKey = "ShapeAttributeSymbolsControl_KnitThroughNeckTooltip"
        };

        this.DeleteShapeSymbolsCommand = new ActionRibbonCommand(() => { this.IsDeleteChecked = !this.IsDeleteChecked; })
        {
            ImageSourceSmallKey = "DeleteShapeSymbol16",
            ScreenTipDescriptionTranslationKey = "DeleteShapeSymbolToolwinIcon"
        };

        this.FadeoutCommand = new ActionRibbonCommand(() => { this.IsFadeoutChecked = !this.IsFadeoutChecked; })
        {
            ImageSourceSmallKey = "FadeoutToolwinIcon21",
            ScreenTipDescriptionTranslationKey = "ShapeAttributeSymbolsControl_FadeoutTooltip"
        };

        this.BorderStitchLengthFrontCommand = new ActionRibbonCommand(() =>
        {
            this.IsBorderStitchLengthFrontChecked = !this.IsBorderStitchLengthFrontChecked;
        })
        {
            ImageSourceSmallKey = "BorderStitchLengthFrontToolwinIcon21",
            ScreenTipDescriptionTranslationKey = "ShapeAttributeSymbolsControl_BorderStitchLengthFrontTooltip"
        };

        this.BorderStitchLengthRearCommand = new ActionRibbonCommand(() =>
        {
            this.IsBorderStitchLengthRearChecked = !this.IsBorderStitchLengthRearChecked;
        })
        {
            ImageSourceSmallKey = "BorderStitchLengthRearToolwinIcon21",
            ScreenTipDescriptionTranslationKey = "ShapeAttributeSymbolsControl_BorderStitchLengthRearTooltip"
        };

        this.InsideFormCommand = new ActionRibbonCommand(() => { this.IsInsideForm = !this.IsInsideForm; })
        {
            ImageSourceSmallKey = "InsideForm21",
            ScreenTipDescriptionTranslationKey = "ShapeAttributeSymbolsControl_InsideFormTooltip"
        };

        this.OutsideFormCommand = new ActionRibbonCommand(() => { this.IsOutsideForm = !this.IsOutsideForm; })
        {
            ImageSourceSmallKey = "OutsideForm21",
            ScreenTipDescriptionTranslationKey = "ShapeAttributeSymbolsControl_OutsideFormTooltip"
        };

        // Border color and form marks each have two commands. One switches the feature on or off;
        // the other takes a table item view model and makes it the current selection.
        this.FormBorderColorCommand = new ActionRibbonCommand(this.SetIsFormBorderColor)
        {
            ImageSourceSmallKey = "FormBorderColors21",
            ScreenTipDescriptionTranslationKey = "SymbolView_ShowRasterformBorderColors"
        };
        this.SetCurrentSelectedFormBorderColorCommand =
            new ActionRibbonCommand<ITableItemFormBorderColorViewModel>(
                this.SetCurrentSelectedFormBorderColorCommand_Executed)
            {
                ImageSourceSmallKey = "FormBorderColors21",
                ScreenTipDescriptionTranslationKey = "SymbolView_ShowRasterformBorderColors"
            };
        
        this.FormMarksCommand = new ActionRibbonCommand(this.SetIsFormMarkings)
        {
            ImageSourceSmallKey = "ShapeMarkings21",
            ScreenTipDescriptionTranslationKey = "FormMarks_ToolWindowTitle"
        };
        this.SetCurrentSelectedFormMarksCommand =
            new ActionRibbonCommand<ITableItemFormMarksViewModel>(this.SetCurrentSelectedFormMarksCommand_Executed)
            {
                ImageSourceSmallKey = "ShapeMarkings21",
                ScreenTipDescriptionTranslationKey = "FormMarks_ToolWindowTitle"
            };
    }

    /// <summary>
    /// Returns the stored ShapeAttribute only while a Ctrl key is held and the entry exists; in
    /// every other case it returns a new factory instance. Callers change the returned object and
    /// republish it. A Ctrl-click therefore extends the existing symbols, while a plain click
    /// starts over from a fresh attribute.
    /// </summary>
    private IDrawingAttributeFormNeedleData GetShapeAttributeOfGlobalStatus()
    {
        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
        {
            if (this.globalStatus.DrawingAttributes.TryGetValue<object>(DrawingAttributeKind.ShapeAttribute,
                    out var drawingAttribute))
            {
                // The as-cast falls back to a new instance if the stored entry has another type,
                // so the setters still get a needle-data object.
                return drawingAttribute as IDrawingAttributeFormNeedleData ??
                       DependencyInjectionFactory.GetInstance<IDrawingAttributeFormNeedleData>();
            }

            return DependencyInjectionFactory.GetInstance<IDrawingAttributeFormNeedleData>();
        }

        return DependencyInjectionFactory.GetInstance<IDrawingAttributeFormNeedleData>();
    }

    private void GlobalStatus_DrawingAttributesChanged(object sender, EventArgs<DrawingAttributeKind> e)
    {
        // GsChanged runs first so the fields are current. The empty property name then tells WPF
        // bindings that all properties changed.
        this.GsChanged(e);
        this.OnPropertyChanged(string.Empty);
    }

    private void SetCurrentSelectedFormBorderColorCommand_Executed(
        ITableItemFormBorderColorViewModel tableItemFormBorderColorViewModel)
    {
        // A null item is ignored. The DataItem is both published under FormBorderColor and
        // remembered, so SetIsFormBorderColor can republish it later. isFormBorderColor itself is
        // left for GsChanged to set.
        if (tableItemFormBorderColorViewModel != null)
        {
            this.globalStatus.DrawingAttributes.Add(DrawingAttributeKind.FormBorderColor,
                tableItemFormBorderColorViewModel.DataItem);
            this.CurrentSelectedFormBorderColorDataItem = tableItemFormBorderColorViewModel.DataItem;
        }
    }

    private void SetCurrentSelectedFormMarksCommand_Executed(
        ITableItemFormMarksViewModel tableItemFormMarksViewModel)
    {
        // Same flow as for border colors, publishing under FormMark and remembering the item for
        // SetIsFormMarkings.
        if (tableItemFormMarksViewModel != null)
        {
            this.globalStatus.DrawingAttributes.Add(DrawingAttributeKind.FormMark,
                tableItemFormMarksViewModel.DataItem);
            this.CurrentSelectedFormMarksDataItem = tableItemFormMarksViewModel.DataItem;
        }
    }

    private void SetIsFormBorderColor()
    {
        // Flips the toggle first, then makes the collection match it. When on, it adds the
        // remembered item, or else the first row of the current pattern's border color table. When
        // off, it removes the entry.
        this.IsFormBorderColor = !this.IsFormBorderColor;
        if (this.IsFormBorderColor)
        {
            if (this.CurrentSelectedFormBorderColorDataItem != null)
            {
                this.globalStatus.DrawingAttributes.Add(DrawingAttributeKind.FormBorderColor,
                    this.CurrentSelectedFormBorderColorDataItem);
            }
            else
            {
                // If none was selected take the first one
                var firstFormBorderColor = this.PatternProjectDataViewModel?.PatternCollectionViewModel
                    ?.CurrentSinglePatternDataViewModel?.TableFormBorderColorViewModel
                    ?.Items.FirstOrDefault();

                // A null link anywhere in the chain, or an empty table, arrives here as null. The
                // toggle is then switched back off and nothing is added, so the button does not
                // stay on without an entry.
                if (firstFormBorderColor != null)
                {
                    this.CurrentSelectedFormBorderColorDataItem = firstFormBorderColor.DataItem;
                    this.globalStatus.DrawingAttributes.Add(DrawingAttributeKind.FormBorderColor,
                        this.CurrentSelectedFormBorderColorDataItem);
                }
                else
                {
                    this.CurrentSelectedFormBorderColorDataItem = null;
                    this.IsFormBorderColor = false;
                }
            }
        }
        else
        {
            this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.FormBorderColor);
        }
    }

    private void SetIsFormMarkings()
    {
        // Same flow as SetIsFormBorderColor, for the FormMark kind and the current pattern's form
        // marks table.
        this.IsFormMarks = !this.IsFormMarks;
        if (this.IsFormMarks)
        {
            if (this.CurrentSelectedFormMarksDataItem != null)
            {
                this.globalStatus.DrawingAttributes.Add(DrawingAttributeKind.FormMark,
                    this.CurrentSelectedFormMarksDataItem);
            }
            else
            {
                // If none was selected take the first one
                var firstFormMarks = this.PatternProjectDataViewModel?.PatternCollectionViewModel
                    ?.CurrentSinglePatternDataViewModel?.TableFormMarksViewModel
                    ?.Items.FirstOrDefault();

                // A null link or an empty table resets the selection and switches the toggle back
                // off without adding an entry.
                if (firstFormMarks != null)
                {
                    this.CurrentSelectedFormMarksDataItem = firstFormMarks.DataItem;
                    this.globalStatus.DrawingAttributes.Add(DrawingAttributeKind.FormMark,
                        this.CurrentSelectedFormMarksDataItem);
                }
                else
                {
                    this.CurrentSelectedFormMarksDataItem = null;
                    this.IsFormMarks = false;
                }
            }
        }
        else
        {
            this.globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.FormMark);
        }
    }

    private void SetShapeAttributeInGlobalStatus(IDrawingAttributeFormNeedleData drawingAttributeForm)
    {
        // The single publishing point for shape toggles. It passes FormFlags to the attribute's
        // CheckAndSetShapeFlags, copies the delete toggle into DoDelete, then adds the attribute
        // under ShapeAttribute. Because both values come from the view model's state, callers
        // assign FormFlags and, where needed, IsDeleteChecked first.
        drawingAttributeForm.CheckAndSetShapeFlags(this.FormFlags);
        drawingAttributeForm.DoDelete = this.IsDeleteChecked;

        this.globalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeForm);
    }
}
