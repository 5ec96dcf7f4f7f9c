/*
 * Backs a gore-knitting options panel for one shape line, exposing left and right row counts, a
 * bind-off flag, an align-rows flag and a bind-off knitting action picker. In normal mode these
 * values read and write through the line's gore data and, when a mirrored line is found, the
 * mirror's gore data; in template mode the row counts and bind-off flag live in a standalone
 * GoreTemplateItem instead. Setting the shape line looks up its mirrored line, and the main line's
 * half decides which gore data counts as left and which as right. Changes raised by either gore
 * data are relayed as property notifications until Cleanup unsubscribes them, and the template
 * dialog command copies a chosen template through the same setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.Dialogs.Shape.GoreTemplatesSelection;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.ComboBox;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Business;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.UI.VmControls.Shape.GoreKnittingOptions
{
    public class GoreKnittingOptionsControlViewModel : ViewModelBase
    {
        #region fields

        /// <summary>
        /// Created only in template mode and null otherwise, so the getters fall back to it only
        /// after the gore data lookups yield null.
        /// </summary>
        private readonly GoreTemplateItem goreTemplate;
        /// <summary>
        /// Assigned only by UpdateMirroredShapeLine; null means no matching mirrored line exists,
        /// which makes the panel asymmetric.
        /// </summary>
        private ITableItemShapeLineViewModel mirroredTableItemShapeLineViewModel;
        private ActionRibbonCommand openGoreTemplatesSelectionOptionsDialogCommand;
        private ITableItemShapeLineViewModel tableItemShapeLineViewModel;

        #endregion fields

        #region ctor, dtor

        /// <summary>
        /// Initializes a new instance of the <see cref="GoreKnittingOptionsControlViewModel"/> class.
        /// </summary>
        /// <param name="isGks">if set to <c>true</c> [is GKS].</param>
        /// <param name="singleShapeDataViewModel">The single shape data view model.</param>
        /// <param name="shapeLineViewModel">The shape line view model.</param>
        /// <param name="isTemplate">if set to <c>true</c> [is template].</param>
        public GoreKnittingOptionsControlViewModel(bool isGks, ISingleShapeDataViewModel singleShapeDataViewModel, ITableItemShapeLineViewModel shapeLineViewModel, bool isTemplate)
        {
            // SingleShapeDataViewModel must be assigned before TableItemShapeLineViewModel,
            // because that setter runs UpdateMirroredShapeLine, which only resolves a mirror when
            // SingleShapeDataViewModel is not null.
            IsGks = isGks;
            IsTemplate = isTemplate;

            SingleShapeDataViewModel = singleShapeDataViewModel;
            TableItemShapeLineViewModel = shapeLineViewModel;

            // The bind-off picker is built from the project view model and lists an empty entry
            // and a change-directory entry alongside the actions.
            BindOffKnittingActionComboBoxViewModel = new KnittingActionComboBoxViewModel(singleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel)
            {
                KnittingActionSelectorHelper =
                {
                    ShowEmptyEntry = true,
                    AllowedKnittingElementTypes = new List<ModuleTypes>
                        {
                            // ModuleTypes.Stitch, ModuleTypes.KGAnfangenAbketten (other version)
                        },
                    ShowChangeDirectoryEntry = true
                }
            };

            if (false /* SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.MAGIC_X (other version) */ ||
                false /* SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.MAGIC_XL (other version) */)
            {
                BindOffKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId = ConstantId.BindOffFolderId;
            }
            else // KW
            {
                BindOffKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId = ConstantId.BindOffKwVisibleRootFolderId;
            }

            // The picker starts from the line's bind-off default and current key; the handler is
            // attached only afterwards, so any change event raised by this initial SetKeyOrId call
            // is not written back to the line.
            BindOffKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.DefaultKeyOrId = TableItemShapeLineViewModel.BindOffViewModel.DefaultFillingUnionKeyOrId;
            BindOffKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(TableItemShapeLineViewModel.BindOffViewModel.FillingUnionKeyOrId, false, false);
            BindOffKnittingActionComboBoxViewModel.SelectedKnittingElementChanged += (_, _) => BindOffKeComboBoxHelperSelectedKeChanged();

            if (!isTemplate) // No Template
            {
                // Both gore data objects are taken once here from the main and mirrored lines; a
                // missing mirrored line leaves GoreDataMirror null, and later changes to
                // TableItemShapeLineViewModel do not replace these values.
                GoreData = tableItemShapeLineViewModel?.GoreDataForMainLineViewModel;
                GoreDataMirror = mirroredTableItemShapeLineViewModel?.GoreDataForMainLineViewModel;

                // Subscribing to both sides lets edits made to the gore data outside this view
                // model refresh the bound properties through GoreData_ItemChanged.
                if (GoreDataLeft != null)
                {
                    GoreDataLeft.ItemChanged += GoreData_ItemChanged;
                }

                if (GoreDataRight != null)
                {
                    GoreDataRight.ItemChanged += GoreData_ItemChanged;
                }
            }
            else // is template
            {
                // In template mode GoreData and GoreDataMirror stay null, so the left and right
                // lookups return null and the row properties use this item.
                goreTemplate = new GoreTemplateItem();
            }
        }

        #endregion ctor, dtor

        #region properties

        /// <summary>
        /// Its selection is written back to the line's bind-off view model by
        /// BindOffKeComboBoxHelperSelectedKeChanged.
        /// </summary>
        public KnittingActionComboBoxViewModel BindOffKnittingActionComboBoxViewModel { get; }

        /// <summary>
        /// Gets the gore data view model.
        /// </summary>
        public IGoreDataRefViewModel GoreData { get; }

        /// <summary>
        /// Gets the mirrored gore data view model.
        /// </summary>
        public IGoreDataRefViewModel GoreDataMirror { get; }

        /// <summary>
        /// Gets or sets a value indicating whether left and right number of rows should be aligned
        /// </summary>
        public bool IsAlignNumberOfRows
        {
            get
            {
                // Only one side stores the flag: the left side when the left total exceeds the
                // right, otherwise the right side, matching the choice made in the setter; it
                // reads false when either side is missing.
                return GoreDataLeft != null && GoreDataRight != null &&
                       (SummarizeNumberOfRowValues() > 0
                           ? GoreDataLeft.IsAlignNumberOfRows
                           : GoreDataRight.IsAlignNumberOfRows);
            }

            set
            {
                if (GoreDataLeft != null && GoreDataRight != null)
                {
                    // Example: left 10 in gore plus 2 additional gives 12, right 11 plus 0 gives
                    // 11, so the difference is 1 and the left side receives the flag while the
                    // right is cleared; a difference of 0 or less selects the right side.
                    if (SummarizeNumberOfRowValues() > 0)
                    {
                        GoreDataLeft.IsAlignNumberOfRows = value;
                        GoreDataRight.IsAlignNumberOfRows = false;
                    }
                    else
                    {
                        GoreDataLeft.IsAlignNumberOfRows = false;
                        GoreDataRight.IsAlignNumberOfRows = value;
                    }

                    OnAutoPropertyChanged(nameof(IsAlignNumberOfRows));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether bind off is enabled.
        /// </summary>
        public bool IsBindOff
        {
            get
            {
                // Without gore data this reads the template item, which exists only in template
                // mode.
                return GoreData?.IsBindOff ?? goreTemplate.IsBindOff;
            }

            set
            {
                if (IsBindOff != value)
                {
                    if (GoreData != null)
                    {
                        GoreData.IsBindOff = value;

                        // A symmetric panel keeps both halves in step, so the mirror gets the same
                        // bind-off value as the main line.
                        if (IsSymmetric)
                        {
                            GoreDataMirror.IsBindOff = value;
                        }
                    }
                    else
                    {
                        goreTemplate.IsBindOff = value;
                    }

                    OnAutoPropertyChanged(nameof(IsBindOff));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the command Align number of rows is enabled.
        /// </summary>
        public bool IsEnabledAlignNumberOfRows
        {
            // Alignment is offered only when both halves exist and their totals differ by exactly
            // one row, for example 12 against 11 or 11 against 12, but not 12 against 12 or 13
            // against 11.
            get { return (GoreData != null && GoreDataMirror != null && Math.Abs(SummarizeNumberOfRowValues()) == 1); }
        }

        public bool IsEnabledLeftLines
        {
            get
            {
                // Templates have no real lines, so line editing is off for them; otherwise it is
                // on exactly when the left line exists.
                return IsTemplate ? false : ShapeLineLeft != null ? true : false;
            }
        }

        public bool IsEnabledRightLines
        {
            get
            {
                return IsTemplate ? false : ShapeLineRight != null ? true : false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is from project GKS.
        /// </summary>
        public bool IsGks { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is symmetric.
        /// </summary>
        public bool IsSymmetric
        {
            // If mirrorShapeLine is null => asymetric
            get { return GoreDataMirror != null; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is template.
        /// </summary>
        public bool IsTemplate { get; }

        /// <summary>
        /// Gets the label left lines.
        /// </summary>
        public string LabelLeftLines
        {
            get
            {
                // The label text is looked up on every read, and with the SecurityRights.Entw
                // right granted it is followed by the line's key in brackets.
                string labelLeftLines = Translation["GoreKnittingOptionsControl_Label_LinesLeft"].ToString();
                if (AccessSecurity.IsRightGranted(SecurityRights.Entw))
                {
                    if (ShapeLineLeft != null)
                    {
                        labelLeftLines += $" [{ShapeLineLeft.Key}]";
                    }
                }

                return labelLeftLines;
            }
        }

        /// <summary>
        /// Gets the label right lines.
        /// </summary>
        public string LabelRightLines
        {
            get
            {
                string labelRightLines = Translation["GoreKnittingOptionsControl_Label_LinesRight"].ToString();
                if (AccessSecurity.IsRightGranted(SecurityRights.Entw))
                {
                    if (ShapeLineRight != null)
                    {
                        labelRightLines += $" [{ShapeLineRight.Key}]";
                    }
                }

                return labelRightLines;
            }
        }

        /// <summary>
        /// Gets the mirrored shape line view model.
        /// </summary>
        public ITableItemShapeLineViewModel MirroredTableItemShapeLineViewModel
        {
            get { return mirroredTableItemShapeLineViewModel; }

            // Stores the value without raising a property change.
            private set
            {
                if (MirroredTableItemShapeLineViewModel != value)
                {
                    mirroredTableItemShapeLineViewModel = value;
                }
            }
        }

        /// <summary>
        /// Gets the number of additional rows left.
        /// </summary>
        public short NumberOfRowsAdditionalLeft
        {
            get
            {
                // Resolution order is the left gore data, then the template item, then 0.
                return GoreDataLeft?.NumberOfRowsAdditional ?? goreTemplate?.NumberOfRowsAdditionalLeft ?? 0;
            }

            set
            {
                // Writes go to the left gore data when present, otherwise to the template item;
                // with neither, the value is dropped.
                if (NumberOfRowsAdditionalLeft != value)
                {
                    if (GoreDataLeft != null)
                    {
                        GoreDataLeft.NumberOfRowsAdditional = value;
                    }
                    else if (goreTemplate != null)
                    {
                        goreTemplate.NumberOfRowsAdditionalLeft = value;
                    }

                    // Once the totals no longer differ by exactly one, a stored align flag would
                    // be stale, so it is cleared; in template mode the IsAlignNumberOfRows setter
                    // changes nothing because both sides are null.
                    if (Math.Abs(SummarizeNumberOfRowValues()) != 1)
                    {
                        IsAlignNumberOfRows = false;
                    }

                    OnAutoPropertyChanged(nameof(NumberOfRowsAdditionalLeft));
                    // Both align properties depend on the row totals, so they are re-raised after
                    // every row count change.
                    OnPropertyChanged(() => IsEnabledAlignNumberOfRows);
                    OnPropertyChanged(() => IsAlignNumberOfRows);
                }
            }
        }

        /// <summary>
        /// Gets the number of additional rows right.
        /// </summary>
        public short NumberOfRowsAdditionalRight
        {
            get
            {
                return GoreDataRight?.NumberOfRowsAdditional ?? goreTemplate?.NumberOfRowsAdditionalRight ?? 0;
            }

            set
            {
                // Same flow as the left additional rows, applied to the right gore data or the
                // template's right value.
                if (NumberOfRowsAdditionalRight != value)
                {
                    if (GoreDataRight != null)
                    {
                        GoreDataRight.NumberOfRowsAdditional = value;
                    }
                    else if (goreTemplate != null)
                    {
                        goreTemplate.NumberOfRowsAdditionalRight = value;
                    }

                    if (Math.Abs(SummarizeNumberOfRowValues()) != 1)
                    {
                        IsAlignNumberOfRows = false;
                    }

                    OnAutoPropertyChanged(nameof(NumberOfRowsAdditionalRight));
                    OnPropertyChanged(() => IsEnabledAlignNumberOfRows);
                    OnPropertyChanged(() => IsAlignNumberOfRows);
                }
            }
        }

        /// <summary>
        /// Gets the number of rows in gore left.
        /// </summary>
        public short NumberOfRowsInGoreLeft
        {
            get
            {
                return GoreDataLeft?.NumberOfRowsInGore ?? goreTemplate?.NumberOfRowsInGoreLeft ?? 0;
            }

            set
            {
                // Same flow as the additional row setters, writing the left in-gore count.
                if (NumberOfRowsInGoreLeft != value)
                {
                    if (GoreDataLeft != null)
                    {
                        GoreDataLeft.NumberOfRowsInGore = value;
                    }
                    else if (goreTemplate != null)
                    {
                        goreTemplate.NumberOfRowsInGoreLeft = value;
                    }

                    if (Math.Abs(SummarizeNumberOfRowValues()) != 1)
                    {
                        IsAlignNumberOfRows = false;
                    }

                    OnAutoPropertyChanged(nameof(NumberOfRowsInGoreLeft));
                    OnPropertyChanged(() => IsEnabledAlignNumberOfRows);
                    OnPropertyChanged(() => IsAlignNumberOfRows);
                }
            }
        }

        /// <summary>
        /// Gets the number of rows in gore right.
        /// </summary>
        public short NumberOfRowsInGoreRight
        {
            get
            {
                return GoreDataRight?.NumberOfRowsInGore ?? goreTemplate?.NumberOfRowsInGoreRight ?? 0;
            }

            set
            {
                // Same flow, writing the right in-gore count; any of these four setters can clear
                // the align flag.
                if (NumberOfRowsInGoreRight != value)
                {
                    if (GoreDataRight != null)
                    {
                        GoreDataRight.NumberOfRowsInGore = value;
                    }
                    else if (goreTemplate != null)
                    {
                        goreTemplate.NumberOfRowsInGoreRight = value;
                    }

                    if (Math.Abs(SummarizeNumberOfRowValues()) != 1)
                    {
                        IsAlignNumberOfRows = false;
                    }

                    OnAutoPropertyChanged(nameof(NumberOfRowsInGoreRight));
                    OnPropertyChanged(() => IsEnabledAlignNumberOfRows);
                    OnPropertyChanged(() => IsAlignNumberOfRows);
                }
            }
        }

        /// <summary>
        /// Gets the open gore templates selection options dialog command.
        /// </summary>
        public ActionRibbonCommand OpenGoreTemplatesSelectionDialogCommand
        {
            get
            {
                // The command is created on first read and the same instance is returned
                // afterwards.
                return openGoreTemplatesSelectionOptionsDialogCommand ?? (openGoreTemplatesSelectionOptionsDialogCommand =
                    new ActionRibbonCommand(OpenGoreTemplatesSelectionDialogCommandExecute));
            }
        }

        /// <summary>
        /// Gets the single shape data view model.
        /// </summary>
        public ISingleShapeDataViewModel SingleShapeDataViewModel { get; }

        public ITableItemShapeLineViewModel TableItemShapeLineViewModel
        {
            get { return tableItemShapeLineViewModel; }

            set
            {
                if (tableItemShapeLineViewModel != value)
                {
                    tableItemShapeLineViewModel = value;
                    // The mirror is recomputed before notifying, so bindings that react to the
                    // change see the matching mirrored line.
                    UpdateMirroredShapeLine();

                    OnAutoPropertyChanged(nameof(TableItemShapeLineViewModel));
                }
            }
        }

        /// <summary>
        /// Gets the gore data left.
        /// </summary>
        internal IGoreDataRefViewModel GoreDataLeft
        {
            get
            {
                // When the main line lies in the left half, GoreData is left and the mirror is
                // right; for any other location the two swap, for example a right-half main line
                // puts its own gore data on the right.
                return TableItemShapeLineViewModel.LineLocationForMainLine != LineLocation.LeftHalf ? GoreDataMirror : GoreData;
            }
        }

        /// <summary>
        /// Gets the gore data right.
        /// </summary>
        internal IGoreDataRefViewModel GoreDataRight
        {
            get
            {
                return TableItemShapeLineViewModel.LineLocationForMainLine != LineLocation.LeftHalf ? GoreData : GoreDataMirror;
            }
        }

        /// <summary>
        /// Gets the shape line left.
        /// </summary>
        internal ITableItemShapeLineViewModel ShapeLineLeft
        {
            get
            {
                // Uses the same half-based mapping as GoreDataLeft, applied to the shape lines
                // instead of their gore data.
                return TableItemShapeLineViewModel.LineLocationForMainLine != LineLocation.LeftHalf
                    ? MirroredTableItemShapeLineViewModel
                    : TableItemShapeLineViewModel;
            }
        }

        /// <summary>
        /// Gets the shape line right.
        /// </summary>
        internal ITableItemShapeLineViewModel ShapeLineRight
        {
            get
            {
                return TableItemShapeLineViewModel.LineLocationForMainLine != LineLocation.LeftHalf
                    ? TableItemShapeLineViewModel
                    : MirroredTableItemShapeLineViewModel;
            }
        }

        #endregion properties

        #region ViewModelBase overrides

        public override void Cleanup()
        {
            // Left and right resolve to GoreData and GoreDataMirror in some order, so these two
            // removals undo both subscriptions made in the constructor.
            if (GoreDataLeft != null)
            {
                GoreDataLeft.ItemChanged -= GoreData_ItemChanged;
            }

            if (GoreDataRight != null)
            {
                GoreDataRight.ItemChanged -= GoreData_ItemChanged;
            }

            base.Cleanup();
        }

        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            // The labels are built from Translation on each read, so raising them is enough to
            // show the new language.
            OnPropertyChanged(() => LabelLeftLines);
            OnPropertyChanged(() => LabelRightLines);
        }

        #endregion ViewModelBase overrides

        #region methods

        /// <summary>
        /// Each value goes through its property setter, so it is stored in the gore data or
        /// template item, may clear the align flag and raises notifications; a null item is
        /// ignored. Because the values are set one by one, an intermediate total can differ by more
        /// than one and clear the align flag even if the final totals differ by exactly one.
        /// </summary>
        public void UpdateFromTemplate(GoreTemplateItem item)
        {
            if (item != null)
            {
                NumberOfRowsAdditionalLeft = item.NumberOfRowsAdditionalLeft;
                NumberOfRowsAdditionalRight = item.NumberOfRowsAdditionalRight;

                NumberOfRowsInGoreLeft = item.NumberOfRowsInGoreLeft;
                NumberOfRowsInGoreRight = item.NumberOfRowsInGoreRight;

                IsBindOff = item.IsBindOff;
            }
        }

        #endregion methods

        #region helpers

        private void BindOffKeComboBoxHelperSelectedKeChanged()
        {
            // A null KeyOrId leaves the line's stored bind-off key unchanged.
            if (BindOffKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId != null)
            {
                tableItemShapeLineViewModel.BindOffViewModel.FillingUnionKeyOrId =
                    BindOffKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId.Value;
            }
        }

        private void GoreData_ItemChanged(object sender, EventArgs<GoreDataRefProperties> eventArgs)
        {
            // The sender is matched against the current left gore data to decide which side's row
            // property to raise.
            bool isLeftGoreData = sender == GoreDataLeft;

            switch (eventArgs.Argument)
            {
                case GoreDataRefProperties.IsBindOff:
                    OnPropertyChanged(() => IsBindOff);
                    break;
                case GoreDataRefProperties.IsAlignNumberOfRows:
                    OnPropertyChanged(() => IsAlignNumberOfRows);
                    break;
                case GoreDataRefProperties.NumberOfRowsInGore:
                    if (isLeftGoreData)
                    {
                        OnPropertyChanged(() => NumberOfRowsInGoreLeft);
                    }
                    else
                    {
                        OnPropertyChanged(() => NumberOfRowsInGoreRight);
                    }
                    // Row count changes can move the totals into or out of a one-row difference,
                    // so the enable state is re-raised as well.
                    OnPropertyChanged(() => IsEnabledAlignNumberOfRows);
                    break;
                case GoreDataRefProperties.NumberOfRowsAdditional:
                    if (isLeftGoreData)
                    {
                        OnPropertyChanged(() => NumberOfRowsAdditionalLeft);
                    }
                    else
                    {
                        OnPropertyChanged(() => NumberOfRowsAdditionalRight);
                    }

                    OnPropertyChanged(() => IsEnabledAlignNumberOfRows);
                    break;
                default:
                    // Any GoreDataRefProperties value not handled above raises
                    // ArgumentOutOfRangeException.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OpenGoreTemplatesSelectionDialogCommandExecute()
        {
            IGoreTemplatesSelectionDialog goreTemplateSelectionDialog = Phx.DependencyInjectionFactory.GetInstance<IGoreTemplatesSelectionDialog>();
            
            // The dialog is told the shape has teeth when any shape element is a tooth.
            bool templateWithTeeth = SingleShapeDataViewModel.ShapeElementCollection.Any(elem => elem.ShapeElementType == ShapeElementType.Tooth);
            if (!templateWithTeeth)
            {
                IShapeElementDataViewModel parentShapeElement = this.TableItemShapeLineViewModel.ShapeElementDataViewModel;
                // Without a tooth element, the maximum Y of non-sub lines is taken, with 0
                // appended so Max has an element and the result is at least 0; Last still needs at
                // least one non-sub line.
                double maxPositionY = parentShapeElement.TableItemShapeLineCollection.Where(itm => !itm.IsSubLine).Select(line => line.AbsolutePositionYInCm).Concat(new double[] { 0 }).Max();
                // Example: non-sub lines at Y 5, 12 and 8 give a maximum of 12, and the last line
                // at 8 plus 0.1 is below 12, so this counts as teeth; a last line within 0.1 cm of
                // the highest does not.
                templateWithTeeth = parentShapeElement.TableItemShapeLineCollection.Last(itm => !itm.IsSubLine).AbsolutePositionYInCm + 0.1 < maxPositionY;
            }
            
            goreTemplateSelectionDialog.Init(this.IsGks, this.SingleShapeDataViewModel, tableItemShapeLineViewModel, templateWithTeeth, true);
            goreTemplateSelectionDialog.DoModal(System.Windows.Application.Current.MainWindow, true);

            // Only an OK exit applies the selected template; other exits leave the values
            // untouched.
            if (goreTemplateSelectionDialog.ExitState == DialogExitState.OK)
            {
                this.UpdateFromTemplate(goreTemplateSelectionDialog.SelectedItem);
            }

            // Cleanup runs after the dialog closes, whether or not a template was applied.
            goreTemplateSelectionDialog.Cleanup();
        }

        private int SummarizeNumberOfRowValues()
        {
            // The signed difference between total row counts (gore plus additional rows), left
            // minus right. Its sign decides which side holds the align flag, and its magnitude
            // decides whether alignment is allowed.
            return (NumberOfRowsInGoreLeft + NumberOfRowsAdditionalLeft) - (NumberOfRowsInGoreRight + NumberOfRowsAdditionalRight);
        }

        private void UpdateMirroredShapeLine()
        {
            // Stays the empty key unless one of the lookups below yields a mirrored line key.
            Key16 mirrorShapeLineKey = Key16.Empty;

            if (tableItemShapeLineViewModel != null)
            {
                // For GKS the mirror comes from the grading business; a shaping base that is not
                // IShapingGrading throws ArgumentException.
                if (this.IsGks)
                {
                    var shaping = (DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase as IShapingGrading);
                    if (shaping == null)
                    {
                        throw new ArgumentException("ShapeingBase is not ShapingGrading");
                    }
                    ITableItemShapeLineViewModel mirrorShapeLine = shaping.SingleShapeBusiness.GetMirroredOverOriginShapeLine(tableItemShapeLineViewModel);
                    if (mirrorShapeLine != null)
                    {
                        mirrorShapeLineKey = mirrorShapeLine.Key;
                    }
                }
                else if (tableItemShapeLineViewModel.ShapeLineMirroredKey.Key != Key16.Empty.Key)
                {
                    // Outside GKS the line's own stored mirrored key is used, but only when it is
                    // not empty.
                    mirrorShapeLineKey = tableItemShapeLineViewModel.ShapeLineMirroredKey;
                }
            }

            if (mirrorShapeLineKey.Key != Key16.Empty.Key && SingleShapeDataViewModel != null)
            {
                // Get correct mirrored shape line.
                IShapeElementDataViewModel parentShapeElement = this.TableItemShapeLineViewModel.ShapeElementDataViewModel;
                // The key is accepted only when a line with it exists in the same shape element's
                // line collection, matched on the Key field.
                if (parentShapeElement.TableItemShapeLineCollection.Any(itm => itm.Key.Key == mirrorShapeLineKey.Key))
                {
                    this.MirroredTableItemShapeLineViewModel = parentShapeElement.TableItemShapeLineCollection.FirstOrDefault(itm => itm.Key.Key == mirrorShapeLineKey.Key);
                    return;
                }
            }

            // A null table item, an empty key or a key with no matching line all leave the panel
            // without a mirror.
            this.MirroredTableItemShapeLineViewModel = null;
        }

        #endregion helpers
    }
}
