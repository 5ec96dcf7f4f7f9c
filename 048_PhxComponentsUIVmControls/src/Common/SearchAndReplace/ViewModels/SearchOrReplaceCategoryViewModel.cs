/*
 * Represents one category in a search-and-replace dialog: a drawing attribute kind paired with a
 * criteria type, hosted by a parent SearchAndReplaceViewModel. The public constructor records the
 * parent and attribute, then fills Items and builds the list collection views from them. Display
 * values (background colour, name, icon) come from Repository when it is an IRepositoryBase, with
 * fixed fallbacks otherwise. NeedleDataKind is looked up through the parent's global status, and
 * the flag and Items setters report changes through OnAutoPropertyChanged so bindings refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Enums.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Utils;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Vision.ProjectStatus;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public partial class SearchOrReplaceCategoryViewModel : BindingBase, Phx.Components.Infrastructure.ICleanup
    {
        /// <summary>
        /// Fixed once by the protected constructor; being readonly, it cannot change for the
        /// object's lifetime.
        /// </summary>
        private readonly bool isSearchOption;
        /// <summary>
        /// Backing fields for the three element flags below; each setter writes the field and then
        /// raises a change notification.
        /// </summary>
        private bool isKnittingElement;
        private bool isColorArrangeElement;
        private bool isKnittingArrangeElement;
        /// <summary>
        /// Backing store for Items, replaced as a whole through the property setter rather than
        /// edited in place here.
        /// </summary>
        private ObservableCollection<IRepositoryBindingBase> items;

        #region Constructors

        /// <summary>
        /// Chaining to the protected constructor sets CriteriaType and isSearchOption first.
        /// ParentViewModel and DrawingAttribute are then assigned before GenerateItems and
        /// InitListCollectionViews run, so both calls see a fully populated category, and the views
        /// are built only after Items holds the generated collection.
        /// </summary>
        public SearchOrReplaceCategoryViewModel(SearchAndReplaceViewModel parentViewModel, DrawingAttributeKind drawingAttribute, CriteriaType criteriaType, bool isSearchOption)
        : this(criteriaType, isSearchOption)
        {
            ParentViewModel = parentViewModel;
            DrawingAttribute = drawingAttribute;
            // Assigning through the property rather than the field raises a change notification
            // for Items.
            Items = GenerateItems();
            InitListCollectionViews();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Set only by the public constructor. Objects built through the protected constructor
        /// leave it null, and NeedleDataKind and DebuggerDisplay dereference it.
        /// </summary>
        public SearchAndReplaceViewModel ParentViewModel { get; }

        /// <summary>
        /// Sets only CriteriaType and isSearchOption. ParentViewModel, Items and the views stay
        /// null, and DrawingAttribute keeps its enum default.
        /// </summary>
        protected SearchOrReplaceCategoryViewModel(CriteriaType criteriaType, bool isSearchOption)
        {
            this.CriteriaType = criteriaType;
            this.isSearchOption = isSearchOption;
        }

        /// <summary>
        /// Evaluated by the debugger through the DebuggerDisplay attribute. Building it reads
        /// NeedleDataKind and ControlDataKind, so it depends on ParentViewModel being set.
        /// </summary>
        public string DebuggerDisplay => $"{nameof(SearchOrReplaceCategoryViewModel)} {nameof(CriteriaType)} : {CriteriaType} \t {nameof(NeedleDataKind)} : {NeedleDataKind} \t {nameof(ControlDataKind)} : {ControlDataKind}";

        public System.Windows.Media.Color BackgroundColor
        {
            get
            {
                switch (DrawingAttribute)
                {
                    // other version: case DrawingAttributeKind.PatternAreaIntarsiaDevicesColor:
                    //     return ApplicationSettings.DefaultColors.ColorGroupIntarsia;

                    // other version: case DrawingAttributeKind.PatternAreaTransferDevices:
                    //     return ApplicationSettings.DefaultColors.ColorGroupTransfer;

                    default:
                        // The pattern match covers both a null Repository and one that is not an
                        // IRepositoryBase; in either case the colour is Transparent.
                        return Repository as IRepositoryBase is { } r ? r.BackgroundColor : System.Windows.Media.Colors.Transparent;
                }
            }
        }

        /// <summary>
        /// Recomputed on every read from DrawingAttribute; a null result means no control data kind
        /// applies to this attribute.
        /// </summary>
        public ControlDataKind? ControlDataKind => GetControlDataKind(this.DrawingAttribute);

        public CriteriaType CriteriaType { get; }

        /// <summary>
        /// A null Repository short-circuits to a literal text before any translation lookup.
        /// Otherwise the listed racking, hold-down, system-function and SymbolId attributes get
        /// translated labels, and the rest take the repository's own name.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (Repository != null)
                {
                    switch (this.DrawingAttribute)
                    {
                        // other version: case DrawingAttributeKind.PatternAreaColorInformation:
                        //     return this.Translation["ShowTablePatternColorRibbonCommand"].ToString();
                        // other version: case DrawingAttributeKind.StitchlengthFrontCd:
                        //     return this.Translation["ShowStitchlengthFrontCdSubContextRowBar"].ToString();
                        // other version: case DrawingAttributeKind.StitchlengthRearCd:
                        //     return this.Translation["ShowStitchlengthRearCdSubContextRowBar"].ToString();
                        // other version: case DrawingAttributeKind.NpsFrontCd:
                        //     return this.Translation["ShowNpsFrontCdSubContextRowBar"].ToString();
                        // other version: case DrawingAttributeKind.NpsRearCd:
                        //     return this.Translation["ShowNpsRearCdSubContextRowBar"].ToString();
                        // other version: case DrawingAttributeKind.BorderColor:
                        //     return this.Translation["FormBorderColor_ToolWindowTitle"].ToString();
                        // other version: case DrawingAttributeKind.Marks:
                        //     return this.Translation["FormMarks_ToolWindowTitle"].ToString();
                        // other version: case DrawingAttributeKind.ReclaimingFrontCd:
                        //     return this.Translation["ShowReclaimingFrontCdSubContextRowBar"].ToString();
                        // other version: case DrawingAttributeKind.ReclaimingRearCd:
                        //     return this.Translation["ShowReclaimingRearCdSubContextRowBar"].ToString();
                        case DrawingAttributeKind.RackingAdditionalFrontValue:
                            // Each case indexes Translation with a fixed key and converts the
                            // result with ToString, so the label follows the current translation
                            // table.
                            return this.Translation["RackingAdditionalFrontValue"].ToString();
                        case DrawingAttributeKind.RackingAdditionalRearValue:
                            return this.Translation["RackingAdditionalRearValue"].ToString();
                        case DrawingAttributeKind.RackingRearValue:
                            return this.Translation["RackingRearValue"].ToString();
                        case DrawingAttributeKind.HoldDownFront:
                            return this.Translation["HoldDownFront"].ToString();
                        case DrawingAttributeKind.HoldDownRear:
                            return this.Translation["HoldDownRear"].ToString();
                        case DrawingAttributeKind.SystemFunction:
                            return this.Translation["ShowSystemFunctionCdSubContextRowBar"].ToString();
                        // other version: case DrawingAttributeKind.PatternAreaIntarsiaDevicesColor:
                        //     return this.Translation["ShowCaCdSubContextRowBar"].ToString();
                        // other version: case DrawingAttributeKind.PatternAreaTransferDevices:
                        //     return this.Translation["ShowMaCdSubContextRowBar"].ToString();
                        // other version: case DrawingAttributeKind.DrawModuleExpanderFlags:
                        //     return this.Translation["DrawModuleExpander_ToolwinKe"].ToString();
                        case DrawingAttributeKind.SymbolId:
                            if (false /* other version: this.ParentViewModel.SearchTargetStateData.StateKind == StateKind.JacquardElement */)
                            {
                                return Translation["SearchOrReplace_Label_CASymboldIdRepository"].ToString();
                            }
                            return Translation["SearchOrReplace_Label_SymboldIdRepository"].ToString();
                        // other version: case DrawingAttributeKind.PatternAreaCarrierArrangementControlData:
                        //     return this.Translation["YarnCarrierPresetting_ControlDataFindReplaceDialog"].ToString();
                        default:
                            // Falls back to an empty string when Repository is set but is not an
                            // IRepositoryBase.
                            return Repository is IRepositoryBase r ? r.DisplayName : string.Empty;
                    }
                }
                else
                {
                    return "no Repository set";
                }
            }
        }

        /// <summary>
        /// With only the discard arm present, this yields false for every DrawingAttribute value.
        /// </summary>
        public bool DoSupportMultiusage => this.DrawingAttribute switch
        {
            // other version: DrawingAttributeKind.PatternAreaDensityAndTightness or DrawingAttributeKind.PatternAreaTrickDensity or DrawingAttributeKind.PatternAreaKnittingArrangement or DrawingAttributeKind.DrawModuleModifiers or DrawingAttributeKind.PatternAreaCarrierArrangementControlData or DrawingAttributeKind.DrawModuleExpanderNoChange or DrawingAttributeKind.CutPatternDrawModuleExpander or DrawingAttributeKind.PatternAreaColorArrangement or DrawingAttributeKind.PatternAreaYarnCarrierArrangement => true,
            _ => false,
        };

        public DrawingAttributeKind DrawingAttribute { get; }

        /// <summary>
        /// SymbolId always takes the parent's static icon lookup. Any other attribute uses that
        /// lookup only while Repository is null, then the repository's icon if it is an
        /// IRepositoryBase, and otherwise an empty string. For example, SymbolId with a repository
        /// set still resolves through GetIconResourceString.
        /// </summary>
        public string IconResource => this.DrawingAttribute is /* other version: DrawingAttributeKind.StitchlengthFrontCd or DrawingAttributeKind.StitchlengthRearCd or DrawingAttributeKind.NpsFrontCd or DrawingAttributeKind.NpsRearCd or DrawingAttributeKind.ReclaimingFrontCd or DrawingAttributeKind.ReclaimingRearCd or DrawingAttributeKind.DrawModuleExpanderFlags or */ DrawingAttributeKind.SymbolId /* other version: or DrawingAttributeKind.BorderColor or DrawingAttributeKind.Marks or DrawingAttributeKind.PatternAreaIntarsiaDevicesColor or DrawingAttributeKind.PatternAreaTransferDevices */
            ? SearchAndReplaceViewModel.GetIconResourceString(this.DrawingAttribute)
            : Repository is null ? SearchAndReplaceViewModel.GetIconResourceString(this.DrawingAttribute) : Repository is IRepositoryBase r ? r.IconResource : string.Empty;

        /// <summary>
        /// Plain auto-property with no change notification, so bindings will not see updates made
        /// after they first read it.
        /// </summary>
        public int Index { get; set; }

        public bool IsKnittingElement
        {
            get { return isKnittingElement; }
            // Raises the notification on every assignment, even when the new value equals the old
            // one.
            set
            {
                isKnittingElement = value;
                OnAutoPropertyChanged(nameof(IsKnittingElement));
            }
        }

        public bool IsColorArrangeElement
        {
            get { return isColorArrangeElement; }
            set
            {
                isColorArrangeElement = value;
                OnAutoPropertyChanged(nameof(IsColorArrangeElement));
            }
        }

        public bool IsKnittingArrangeElement
        {
            get { return isKnittingArrangeElement; }
            set
            {
                isKnittingArrangeElement = value;
                OnAutoPropertyChanged(nameof(IsKnittingArrangeElement));
            }
        }

        public ObservableCollection<IRepositoryBindingBase> Items
        {
            get { return items; }
            set
            {
                items = value;
                OnAutoPropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// Delegates to the parent's global drawing-attribute table for this category's attribute
        /// and throws if ParentViewModel is null.
        /// </summary>
        public NeedleDataKind? NeedleDataKind => this.ParentViewModel.GlobalStatus.DrawingAttributes.GetNeedleDataKind(this.DrawingAttribute);

        /// <summary>
        /// All the view properties have private setters, so only this class assigns them; they stay
        /// null until the views are initialised.
        /// </summary>
        public System.Windows.Data.ListCollectionView ReplaceControlDataView { get; private set; }

        public System.Windows.Data.ListCollectionView ReplaceNeedleDataView { get; private set; }

        /// <summary>
        /// Only this class can assign it. BackgroundColor, DisplayName and IconResource each handle
        /// it being null or not an IRepositoryBase.
        /// </summary>
        public IRepositoryBindingBase Repository { get; private set; }

        public System.Windows.Data.ListCollectionView SearchControlDataView { get; private set; }

        public System.Windows.Data.ListCollectionView SearchNeedleDataView { get; private set; }

        /// <summary>
        /// The exchange views follow the same pattern as the search and replace views: only this
        /// class assigns them, and they are null until initialised.
        /// </summary>
        public System.Windows.Data.ListCollectionView ExchangeControlDataView { get; private set; }
        public System.Windows.Data.ListCollectionView ExchangeNeedleDataView { get; private set; }

        #endregion Properties
    }
}
