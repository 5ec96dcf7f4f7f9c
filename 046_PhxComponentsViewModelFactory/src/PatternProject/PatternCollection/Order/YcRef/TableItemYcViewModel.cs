/*
 * Wraps one yarn carrier row of an order's carrier table as a bindable view model, reading every
 * value from the wrapped data item and sending each edit back through a transaction. Setters only
 * write to the data item. UI notifications come back through OnTableItemChanged, which the
 * constructor subscribes to the data item's change event and Cleanup unsubscribes. That handler
 * maps each changed data property to one or more PropertyChanged notifications and drops cached
 * lookups that depend on it. It then forwards the change to this item's own ItemChanged
 * subscribers and to the parent table view model. Carrier names and numbers are derived from which
 * referenced carriers share this carrier's track.
 */
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurGroupRef;
using Phx.Components.ViewModelFactory.StaticRepositories.YcType;
using static Phx.Components.ViewModelFactory.ViewModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;


namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef
{
    /// <summary>
    /// The debugger shows the DebuggerDisplay string, and ToString returns the same text, so logs
    /// and the debugger show identical labels.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemYcViewModel : TableItemRefBaseViewModel<TableYcViewModel, ITableItemRefYc>, ITableItemYcViewModel
    {
        /// <summary>
        /// Backs the ItemChanged event so that subscribers are held weakly. Cleanup clears it, and
        /// OnTableItemChanged fires it after the property notifications.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// The base constructor receives the data item first, so DataItem is available for the
        /// subscription and for the child view models built here. Each child is created as its
        /// concrete type, and ChangeLanguage and Cleanup later cast back to that type.
        /// </summary>
        public TableItemYcViewModel(TableYcViewModel parentViewModel, ITableItemRefYc tableDataItem)
            : base(parentViewModel, tableDataItem)
        {
            // Without this subscription no property of this view model would ever raise
            // PropertyChanged, because the setters below never raise it themselves.
            DataItem.TableItemChanged += OnTableItemChanged;
            TechnicYarnDataViewModel = new TechnicYarnDataViewModel(this);
            YcDataViewModel = new YcDataViewModel(this, DataItem.YcData);
            MainNodeViewModel = new TableItemNodeYcViewModel(this, tableDataItem.MainNode);
        }

        public bool IsUsed => DataItem.IsUsed;
        public ITableItemNodeYcViewModel MainNodeViewModel { get; }

        /// <summary>
        /// Builds the label from the indicator text, the key and the machine-validity flag, for
        /// example "TableItemYcViewModel Y1 Key : 3 IsValidForCurrentMachine : True".
        /// </summary>
        public string DebuggerDisplay => $"{nameof(TableItemYcViewModel)} {IndicatorText}   \t {nameof(Key)} : {Key.Key}  \t{nameof(IsValidForCurrentMachine)} : {IsValidForCurrentMachine}";

        #region IndicatorContets
        /// <summary>
        /// Falls back to an empty string when no colour row matches this carrier's key, or when the
        /// colour table is missing, so bindings never receive null.
        /// </summary>
        public string IndicatorText => YarnCarrierColorViewModel?.IndicatorText ?? string.Empty;
        #endregion

        #region BorderFixation,                     TableYc   
        #region BorderFixation Right
        /// <summary>
        /// The data item holds the value, and the identifier view model below is kept in step with
        /// it by OnTableItemChanged rather than by this setter.
        /// </summary>
        public UnionKeKeyOrId BorderFixationRightKnittingElement
        {
            get => DataItem.BorderFixationRightKnittingElement;
            set
            {
                if (BorderFixationRightKnittingElement != value)
                {
                    // Each setter first compares with the current value, so assigning an unchanged
                    // value opens no TableYcChanged transaction. The write itself happens inside
                    // the transaction lambda.
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () =>
                        DataItem.BorderFixationRightKnittingElement = value);
                }
            }
        }
        #endregion

        #region BorderFixation Left
        public UnionKeKeyOrId BorderFixationLeftKnittingElement
        {
            get => DataItem.BorderFixationLeftKnittingElement;
            set
            {
                if (BorderFixationLeftKnittingElement != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () =>
                        DataItem.BorderFixationLeftKnittingElement = value);
                }
            }
        }
        #endregion

        /// <summary>
        /// Both identifier view models are created lazily on first read and are set back to null in
        /// Cleanup. While null, change notifications skip updating them.
        /// </summary>
        private KnittingActionIdentifierViewModel borderFixationKnittingElementIdentifierViewModel;
        private KnittingActionIdentifierViewModel borderFixationLeftKnittingElementIdentifierViewModel;

        /// <summary>
        /// Built once from the right-side element value current at first access. Later changes
        /// reach it only through the BorderFixationRightKnittingElement case in OnTableItemChanged.
        /// </summary>
        public IKnittingActionIdentifierViewModel BorderFixationKnittingElementIdentifierViewModel
        {
            get
            {
                if (borderFixationKnittingElementIdentifierViewModel == null)
                {
                    borderFixationKnittingElementIdentifierViewModel = new KnittingActionIdentifierViewModel(ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel, BorderFixationRightKnittingElement, false, false);
                }
                return borderFixationKnittingElementIdentifierViewModel;
            }
        }


        /// <summary>
        /// Mirrors the right-side property but is seeded from, and later synced to, the left-side
        /// knitting element.
        /// </summary>
        public IKnittingActionIdentifierViewModel BorderFixationLeftKnittingElementIdentifierViewModel
        {
            get
            {
                if (borderFixationLeftKnittingElementIdentifierViewModel == null)
                {
                    borderFixationLeftKnittingElementIdentifierViewModel = new KnittingActionIdentifierViewModel(ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel, BorderFixationLeftKnittingElement, false, false);
                }
                return borderFixationLeftKnittingElementIdentifierViewModel;
            }
        }

        /// <summary>
        /// Its notification arrives through the BorderFixationDistance case of OnTableItemChanged.
        /// </summary>
        public ushort BorderFixationDistance
        {
            get => DataItem.BorderFixationDistance;
            set
            {
                if (BorderFixationDistance != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () =>
                        DataItem.BorderFixationDistance = value);
                }
            }
        }

        /// <summary>
        /// These expose the configured bounds from ValueRanges so the UI can limit input. The
        /// distance setter itself compares only for equality.
        /// </summary>
        public ushort ValueRangeMinimumBorderFixationDistance => ValueRanges.Table_Yc_BorderFixationDistance_MinValue;
        public ushort ValueRangeMaximumBorderFixationDistance => ValueRanges.Table_Yc_BorderFixationDistance_MaxValue;

        #endregion


        #region YcData
        public IYcDataViewModel YcDataViewModel { get; }
        #endregion

        #region TechniYarn
        public ITechnicYarnDataViewModel TechnicYarnDataViewModel { get; }
        #endregion

        #region AssignedYarnColor
        /// <summary>
        /// Key16 is compared with Equals. When the value changes, the cached colour view model
        /// below is reset only when the data item reports AssignedYarnColor.
        /// </summary>
        public Key16 AssignedYarnColor
        {
            get => DataItem.AssignedYarnColor;
            set
            {
                if (!AssignedYarnColor.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () =>
                        DataItem.AssignedYarnColor = value);
                }
            }
        }
        /// <summary>
        /// Holds the colour-table row whose key equals AssignedYarnColor. OnTableItemChanged sets
        /// it to null when the assigned colour changes, and Cleanup clears it too.
        /// </summary>
        private ITableItemColorViewModel assignedYarnColorViewModel;
        /// <summary>
        /// The null-coalescing assignment caches only a found row. While no colour matches, every
        /// read searches the colour table again and returns null.
        /// </summary>
        public ITableItemColorViewModel AssignedYarnColorViewModel =>
            assignedYarnColorViewModel
             ?? (assignedYarnColorViewModel = ParentViewModel.PatternProjectDataViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(AssignedYarnColor)));
        #endregion AssignedYarnColor

        #region Fournisseurgroup
        /// <summary>
        /// The nullable key is compared with Equals, so null to null counts as unchanged and opens
        /// no transaction.
        /// </summary>
        public Key16? FournisseurGroup
        {
            get => DataItem.FournisseurGroup;
            set
            {
                if (!FournisseurGroup.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () => DataItem.FournisseurGroup = value);
                }
            }
        }
        #endregion Fournisseurgroup


        #region YarmMeasureWheelNumber
        /// <summary>
        /// Wheel number 0 skips the availability check and is always written. For any other number,
        /// a number already held by a carrier in the parent table is refused with a message, and
        /// the stored value stays as it was.
        /// </summary>
        public byte YarnMeasureWheelNumber
        {
            get => DataItem.YarnMeasureWheelNumber;
            set
            {
                if (YarnMeasureWheelNumber != value)
                {
                    if (CheckMeasureWheelAvailability(value))
                    {
                        TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () => DataItem.YarnMeasureWheelNumber = value);
                    }
                    else
                    {
                        // The translated text is a format string whose first placeholder receives
                        // the rejected wheel number.
                        PhxMessageBox.Show(string.Format(Translation["TableYc_MeasureWheel_AlreadyUsed"].ToString(), value), MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
        }
        #endregion YarmMeasureWheelNumber

        /// <summary>
        /// Resolved on every read, with no caching, from the order's fournisseur group table. It
        /// returns null when no group is assigned or when no row carries the stored key.
        /// </summary>
        [CanBeNull]
        public ITableItemFournisseurGroupViewModel FournisseurGroupViewModel
        {
            get
            {
                if (FournisseurGroup == null) return null;
                return ParentViewModel.OrderDataViewModel.TableFournisseurGroupViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(FournisseurGroup));
            }
            set
            {
                // The comparison uses the current lookup result. Setting the row that is already
                // selected does nothing, and setting null clears the stored key.
                if (FournisseurGroupViewModel != value)
                {
                    // Only the key is stored on the data item. The row object is looked up again
                    // on the next read.
                    FournisseurGroup = value == null ? null : (Key16?)value.Key;
                    // Raised here as well as through OnTableItemChanged, so the binding refreshes
                    // even before the data item reports the FournisseurGroup change.
                    OnAutoPropertyChanged(nameof(FournisseurGroupViewModel));
                }
            }
        }
        /// <summary>
        /// Gives the full group list as choices. It is re-announced together with
        /// FournisseurGroupViewModel whenever the group changes.
        /// </summary>
        public IEnumerable<ITableItemFournisseurGroupViewModel> SelectableFournisseurGroups => ParentViewModel.OrderDataViewModel.TableFournisseurGroupViewModel.Items;

        #region BasePosition
        /// <summary>
        /// This value is also used by GetYarnCarrierName, both as an index into its occupancy array
        /// and as the upper bound of its counting loop.
        /// </summary>
        public BasePosition BasePosition
        {
            get => DataItem.BasePosition;
            set
            {
                if (BasePosition != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () => DataItem.BasePosition = value);
                }
            }
        }
        #endregion BasePosition

        #region BasePositionSEN2
        /// <summary>
        /// Each of the three extra base positions, like the rail values further down, is stored and
        /// notified on its own, without affecting the other fields.
        /// </summary>
        public BasePosition BasePositionSEN2
        {
            get => DataItem.BasePositionSEN2;
            set
            {
                if (BasePositionSEN2 != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () => DataItem.BasePositionSEN2 = value);
                }
            }
        }
        #endregion BasePositionSEN2

        #region BasePositionSEN3
        public BasePosition BasePositionSEN3
        {
            get => DataItem.BasePositionSEN3;
            set
            {
                if (BasePositionSEN3 != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () => DataItem.BasePositionSEN3 = value);
                }
            }
        }
        #endregion BasePositionSEN3

        #region BasePositionSEN4
        public BasePosition BasePositionSEN4
        {
            get => DataItem.BasePositionSEN4;
            set
            {
                if (BasePositionSEN4 != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () => DataItem.BasePositionSEN4 = value);
                }
            }
        }
        #endregion BasePositionSEN4

        #region CabinetWidth and CabinetWidthInMm
        /// <summary>
        /// Read-only here. The only write path is SetTypeAndCabinetWidth, which sets carrier type
        /// and width together.
        /// </summary>
        public int CabinetWidth => DataItem.CabinetWidth;

        /// <summary>
        /// CabinetWidth is in thirty-seconds of an inch, so the millimetre value is width / 32 *
        /// mm-per-inch, truncated. For example, 64 gives 2 inches, which is 50.8 and truncates to
        /// 50 mm.
        /// </summary>
        public int CabinetWidthInMm
        {
            get => (int)(CabinetWidth / 32.0 * LengthConverter.OneInchInMillimeter);
            set
            {
                // Comparing in millimetres ignores edits that would round back to the same
                // displayed value, so no transaction starts for them.
                var cabWidthInMm = (int)(CabinetWidth / 32.0 * LengthConverter.OneInchInMillimeter);
                if (cabWidthInMm != value)
                {
                    // Converts back to thirty-seconds with truncation. For example, entering 51 mm
                    // gives 51 / 25.4 * 32 = 64.25, which becomes 64.
                    var cabWidthInNic32 = (int)(value / LengthConverter.OneInchInMillimeter * 32.0);
                    // 64 converts back to 50 mm, which is below 51, so the count is raised to 65
                    // (51.59, shown as 51). A single step in either direction corrects the
                    // truncation so the displayed millimetres come back as entered where one step
                    // suffices.
                    if ((int)(cabWidthInNic32 / 32.0 * LengthConverter.OneInchInMillimeter) > value)
                    {
                        cabWidthInNic32--;
                    }
                    else if ((int)(cabWidthInNic32 / 32.0 * LengthConverter.OneInchInMillimeter) < value)
                    {
                        cabWidthInNic32++;
                    }

                    // Keeps the current carrier type and changes only the width, through the
                    // combined call on the data item.
                    SetTypeAndCabinetWidth(YarnCarrierType, cabWidthInNic32);
                }
            }
        }
        #endregion CabinetWidth

        #region EngagingWidthLeft
        /// <summary>
        /// The stored value is in tenths of a millimetre. The InMM property below converts it.
        /// </summary>
        public short EngagingWidthLeft
        {
            get => DataItem.EngagingWidthLeft;
            set
            {
                if (EngagingWidthLeft != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () => DataItem.EngagingWidthLeft = value);
                }
            }
        }

        /// <summary>
        /// Divides by ten, so a stored 25 reads as 2.5 mm.
        /// </summary>
        public double EngagingWidthLeftInMM
        {
            get => ((double)EngagingWidthLeft / 10.0);
            set
            {
                if (!EngagingWidthLeftInMM.Equals(value))
                {
                    // Multiplies by ten and truncates to short. For example, 2.57 becomes 25,
                    // which reads back as 2.5. Values whose product lies outside the short range
                    // cannot be represented.
                    EngagingWidthLeft = (short)(value * 10.0);
                }
            }
        }
        #endregion EngagingWidthLeft

        #region EngagingWidthRight
        public short EngagingWidthRight
        {
            get => DataItem.EngagingWidthRight;
            set
            {
                if (EngagingWidthRight != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () => DataItem.EngagingWidthRight = value);
                }
            }
        }

        /// <summary>
        /// Same tenths-of-a-millimetre scaling as the left side. For example, a stored 40 reads as
        /// 4.0 mm.
        /// </summary>
        public double EngagingWidthRightInMM
        {
            get => ((double)EngagingWidthRight / 10.0);
            set
            {
                if (!EngagingWidthRightInMM.Equals(value))
                {
                    EngagingWidthRight = (short)(value * 10.0);
                }
            }
        }
        #endregion EngagingWidthRight

        #region IsFloatFFTransition
        public bool IsFloatFFTransition
        {
            get => DataItem.IsFloatFFTransition;
            set
            {
                if (IsFloatFFTransition != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () =>
                        DataItem.IsFloatFFTransition = value);
                }
            }
        }
        #endregion IsFloatFFTransition

        #region IsForceUseForMachine
        public bool IsForceUseForMachine
        {
            get => DataItem.IsForceUseForMachine;
            set
            {
                if (IsForceUseForMachine != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () =>
                        DataItem.IsForceUseForMachine = value);
                }
            }
        }
        #endregion IsForceUseForMachine

        #region IsFullyFashionBasePosition
        public bool IsFullyFashionBasePosition
        {
            get => DataItem.IsFullyFashionBasePosition;
            set
            {
                if (IsFullyFashionBasePosition != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () =>
                        DataItem.IsFullyFashionBasePosition = value);
                }
            }
        }
        #endregion IsFullyFashionBasePosition

        #region IsKnitInBeforeStart
        public bool IsKnitInBeforeStart
        {
            get => DataItem.IsKnitInBeforeStart;
            set
            {
                if (IsKnitInBeforeStart != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () =>
                        DataItem.IsKnitInBeforeStart = value);
                }
            }
        }
        #endregion IsKnitInBeforeStart

        #region IsKnitInOppositeSide
        public bool IsKnitInOppositeSide
        {
            get => DataItem.IsKnitInOppositeSide;
            set
            {
                if (IsKnitInOppositeSide != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () =>
                        DataItem.IsKnitInOppositeSide = value);
                }
            }
        }
        #endregion IsKnitInOppositeSide

        #region IsValidForCurrentMachine
        /// <summary>
        /// The value also appears in DebuggerDisplay, and it has its own change case in
        /// OnTableItemChanged.
        /// </summary>
        public bool IsValidForCurrentMachine
        {
            get => DataItem.IsValidForCurrentMachine;
            set
            {
                if (IsValidForCurrentMachine != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () => DataItem.IsValidForCurrentMachine = value);
                }
            }
        }
        #endregion IsValidForCurrentMachine

        #region KnitInSetting
        public KnitInSetting KnitInSetting
        {
            get => DataItem.KnitInSetting;
            set
            {
                if (KnitInSetting != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () => DataItem.KnitInSetting = value);
                }
            }
        }
        #endregion KnitInSetting

        #region NCCValue
        public short NCCValue
        {
            get => DataItem.NCCValue;
            set
            {
                if (NCCValue != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () => DataItem.NCCValue = value);
                }
            }
        }
        #endregion NCCValue

        #region IsExcludingYcForClamping
        public bool IsExcludingYcForClamping
        {
            get => DataItem.IsExcludingYcForClamping;
            set
            {
                if (IsExcludingYcForClamping != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () => DataItem.IsExcludingYcForClamping = value);
                }
            }
        }
        #endregion IsExcludingYcForClamping

        #region IsYRall
        public bool IsYRall
        {
            get => DataItem.IsYRall;
            set
            {
                if (IsYRall != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () => DataItem.IsYRall = value);
                }
            }
        }
        #endregion IsYRall

        #region RailInSEN2
        public byte RailInSEN2
        {
            get => DataItem.RailInSEN2;
            set
            {
                if (RailInSEN2 != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () => DataItem.RailInSEN2 = value);
                }
            }
        }
        #endregion RailInSEN2

        #region RailInSEN3
        public byte RailInSEN3
        {
            get => DataItem.RailInSEN3;
            set
            {
                if (RailInSEN3 != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () => DataItem.RailInSEN3 = value);
                }
            }
        }
        #endregion RailInSEN3

        #region RailInSEN4
        public byte RailInSEN4
        {
            get => DataItem.RailInSEN4;
            set
            {
                if (RailInSEN4 != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () => DataItem.RailInSEN4 = value);
                }
            }
        }
        #endregion RailInSEN4

        #region Track
        /// <summary>
        /// Track has no setter here. GetYarnCarrierName uses it to select same-track carriers and
        /// to compute the carrier number.
        /// </summary>
        public byte Track => DataItem.Track;
        #endregion Track

        #region YarnCarrierColorViewModel
        /// <summary>
        /// Looks up the colour-table row whose key equals this carrier's own Key, not
        /// AssignedYarnColor. IndicatorText is read from this row.
        /// </summary>
        public ITableItemColorViewModel YarnCarrierColorViewModel
        {
            get
            {
                // Reads the cached field into a local once, so the check and the return see the
                // same reference.
                var colorViewModel = yarnCarrierColorViewModel;
                if (colorViewModel != null)
                {
                    return colorViewModel;
                }
                // The colour table may be absent. In that case the property returns null without
                // caching anything.
                if (ParentViewModel.PatternProjectDataViewModel.TableColorViewModel != null)
                {
                    // Caches whatever is found. A null result is stored too, but the cached null
                    // is re-checked on the next read, so the search runs again until a row
                    // matches. A key change clears the cache.
                    return yarnCarrierColorViewModel = ParentViewModel.PatternProjectDataViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(Key));
                }

                return null;
            }
        }
        private ITableItemColorViewModel yarnCarrierColorViewModel;
        #endregion YarnCarrierColorViewModel

        #region YarnCarrierType and YarnCarrierTypeViewModel
        /// <summary>
        /// Read-only. The type changes only through SetTypeAndCabinetWidth, and OnTableItemChanged
        /// then also refreshes YarnCarrierTypeViewModel.
        /// </summary>
        public YcType YarnCarrierType => DataItem.YarnCarrierType;

        /// <summary>
        /// Searched on every read in the factory's carrier-type list by matching Value. It returns
        /// null when the type has no entry there.
        /// </summary>
        public IYcTypeItemViewModel YarnCarrierTypeViewModel => ViewModel.Factory.GetYcTypeViewModel().Items.FirstOrDefault(itm => itm.Value == YarnCarrierType);
        #endregion YarnCarrierType

        #region YarnType
        /// <summary>
        /// Get the YarnType of the yarn carrier. If the yarn carrier has a techni yarn assigned, this one will be used instead.
        /// </summary>
        public char? YarnType
        {
            // A technic-colour row whose AssignedYarnCarrierKey matches this carrier's key takes
            // precedence over the carrier's own yarn type.
            get
            {
                var technicYarnAssignedToMe = ParentViewModel.OrderDataViewModel.OrderData.TableTechnicColor.FirstOrDefault(x => x.AssignedYarnCarrierKey.Key == Key.Key);
                if (technicYarnAssignedToMe != null)
                {
                    return technicYarnAssignedToMe.YarnType;
                }
                // The carrier's own yarn type is read from the order's TableYc row with the same
                // key, rather than from DataItem.
                var ycToCheck = ParentViewModel.OrderDataViewModel.OrderData.TableYc.FirstOrDefault(x => x.Key.Key == Key.Key);
                if (ycToCheck != null)
                {
                    return ycToCheck.YcData.YarnType;
                }
                // Null only when neither a technic-colour row nor a carrier row carries this key.
                return null;
            }
            set
            {
                // The nullable chars are compared as nullable ints, so null and null count as
                // equal and no write happens.
                if ((int?)YarnType != (int?)value)
                {
                    // The setter writes only to an assigned technic-colour row. When none exists,
                    // the assignment is ignored, and the getter keeps returning the carrier's own
                    // type.
                    var itemVm = ParentViewModel.OrderDataViewModel.OrderData.TableTechnicColor.FirstOrDefault(x => x.AssignedYarnCarrierKey.Key == Key.Key);
                    if (itemVm != null)
                    {
                        TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () => itemVm.YarnType = value);
                    }
                }
            }
        }
        #endregion YarnType

        #region ClampUnit
        /// <summary>
        /// Uses its own TableYcClampUnit transaction id instead of the shared TableYcChanged id.
        /// </summary>
        public CollectionClampUnit ClampUnit
        {
            get => DataItem.ClampUnit;
            set
            {
                if (ClampUnit != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcClampUnit, () => DataItem.ClampUnit = value);
                }
            }
        }
        #endregion ClampUnit

        #region YarnCarrierSintralName
        /// <summary>
        /// Written under the YcSintralName transaction id. When non-empty, it overrides the
        /// computed name shown by YarnCarrierName.
        /// </summary>
        public string YarnCarrierSintralName
        {
            get => DataItem.YarnCarrierSintralName;
            set
            {
                if (YarnCarrierSintralName != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.YcSintralName, () => DataItem.YarnCarrierSintralName = value);
                }
            }
        }
        #endregion YarnCarrierSintralName

        #region IsKnitToInterspace
        public bool IsKnitToInterspace
        {
            get => DataItem.IsKnitToInterspace;
            set
            {
                if (IsKnitToInterspace != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYcChanged, () => DataItem.IsKnitToInterspace = value);
                }
            }
        }
        #endregion IsKnitToInterspace

        #region YarnCarrierName
        /// <summary>
        /// Returns the stored name when one is set. Otherwise it computes a track letter name such
        /// as "Y-2B", discarding the number.
        /// </summary>
        public string YarnCarrierName
        {
            get
            {
                if (string.IsNullOrEmpty(DataItem.YarnCarrierSintralName))
                {
                    return GetYarnCarrierName(out byte _);
                }

                return DataItem.YarnCarrierSintralName;
            }
        }
        #endregion YarnCarrierName

        #region CanEditEngagingWidth
        /// <summary>
        /// The attributes map must contain an entry for the current carrier type, because the
        /// lookup is indexed directly.
        /// </summary>
        public bool CanEditEngagingWidth
        {
            get
            {
                var ycType = YarnCarrierType;

                var paAttr = ParentViewModel.machineAttributesOfYcTypes[ycType];

                return paAttr.CanEditEngagingWidth;
            }
        }
        #endregion CanEditEngagingWidth

        #region IsCabinetWidthEnabled
        public bool IsCabinetWidthEnabled
        {
            get
            {
                // (Another version's YcType.None,) a type with no attributes entry, and a type that forbids editing
                // all disable the cabinet width.
                if ((true /* YarnCarrierType != YcType.None: other version */)
                    && ParentViewModel.machineAttributesOfYcTypes.ContainsKey(YarnCarrierType)
                    && ParentViewModel.machineAttributesOfYcTypes[YarnCarrierType].CanEditCabinetWidth)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion IsCabinetWidthEnabled

        #region EngagingWidthInMM
        /// <summary>
        /// Reads the fixed engaging width for the current carrier type from the same attributes
        /// map, which must contain that type.
        /// </summary>
        public int EngagingWidthInMM => ParentViewModel.machineAttributesOfYcTypes[YarnCarrierType].EngagingWidthInMM;
        #endregion EngagingWidthInMM

        /// <summary>
        /// Get the name of the YarnCarrier and it's number. (100 is symbolic for an empty track).
        /// </summary>
        /// <param name="number">YarnCarrier number between 1 and 100. Empty Track = 100.</param>
        /// <returns>YarnCarrier name</returns>
        public string GetYarnCarrierName(out byte number)
        {
            // One slot per base-position value. A referenced carrier on the same track marks its
            // BasePosition slot, so base positions must stay below 20.
            var occupension = new byte[20];
            string yarnCarrierName = null;

            // Counts only referenced carriers from the parent's Items on this track. The int
            // overload reads InternalItems instead.
            foreach (var ycVm in ParentViewModel.Items.Where(e => e.Track == Track && e.IsReferenced))
            {
                occupension[(int)ycVm.BasePosition] = 1;
            }

            // Starts at 1, and each occupied position below this carrier's own BasePosition adds
            // one. For example, with carriers at positions 0 and 3, the carrier at 3 gets position
            // 2.
            int yarnCarrierTrackPosition = 1;
            for (int i = 0; i < (int)BasePosition; i++)
            {
                if (occupension[i] != 0)
                {
                    yarnCarrierTrackPosition++;
                }
            }

            // Four positions per track. Track 2 with position 2 gives (2 - 1) * 4 + 2 = 6. A track
            // position above 4 still yields a number but no letter.
            number = (byte)(((Track - 1) * 4) + yarnCarrierTrackPosition);
            // Positions 1 to 4 map to the letters A to D. Any larger position leaves the name
            // null.
            if (yarnCarrierTrackPosition == 1)
            {
                yarnCarrierName = $"Y-{Track}A";
            }
            if (yarnCarrierTrackPosition == 2)
            {
                yarnCarrierName = $"Y-{Track}B";
            }
            if (yarnCarrierTrackPosition == 3)
            {
                yarnCarrierName = $"Y-{Track}C";
            }
            if (yarnCarrierTrackPosition == 4)
            {
                yarnCarrierName = $"Y-{Track}D";
            }
            return yarnCarrierName;
        }


        /// <summary>
        /// Carriers of this type are ordered by their numeric key. Any other object is handed to
        /// the base comparison.
        /// </summary>
        public override int CompareTo(object obj)
        {
            var vm = obj as TableItemYcViewModel;
            if (vm != null)
            {
                return Key.Key.CompareTo(vm.Key.Key);
            }
            return base.CompareTo(obj);
        }
        /// <summary>
        /// Explicit accessors route subscriptions through the weak-event holder, so handlers do not
        /// keep their subscribers alive.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefYcProperties>> ItemChanged
        {
            add { itemChangedUiWeakEvent.Add(value); }
            remove { itemChangedUiWeakEvent.Remove(value); }
        }

        /// <summary>
        /// Type and width go to the data item in one call. The CabinetWidthInMm setter uses this
        /// with the unchanged type.
        /// </summary>
        public void SetTypeAndCabinetWidth(YcType type, int cabWidthInNic32)
        {
            DataItem.SetTypeAndCabinetWidth(type, cabWidthInNic32);
        }


        /// <summary>
        /// The casts succeed because the constructor created the children as these concrete types.
        /// The children are switched before the base class.
        /// </summary>
        public override void ChangeLanguage()
        {
            ((TechnicYarnDataViewModel)TechnicYarnDataViewModel).ChangeLanguage();
            ((YcDataViewModel)YcDataViewModel).ChangeLanguage();
            ((TableItemNodeYcViewModel)MainNodeViewModel).ChangeLanguage();
            base.ChangeLanguage();
        }

        /// <summary>
        /// Unsubscribing first keeps late data-item changes from reaching a view model whose caches
        /// and children are being torn down.
        /// </summary>
        public override void Cleanup()
        {
            DataItem.TableItemChanged -= OnTableItemChanged;

            ((TechnicYarnDataViewModel)TechnicYarnDataViewModel).Cleanup();
            ((YcDataViewModel)YcDataViewModel).Cleanup();
            ((TableItemNodeYcViewModel)MainNodeViewModel).Cleanup();
            // Dropping the cached lookups and lazy identifiers releases the row view models they
            // reference.
            assignedYarnColorViewModel = null;
            yarnCarrierColorViewModel = null;
            borderFixationKnittingElementIdentifierViewModel = null;
            borderFixationLeftKnittingElementIdentifierViewModel = null;
            // Clearing the weak event removes all ItemChanged subscribers at once.
            itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Same computation as the byte overload, but the number is returned as an int and the
        /// same-track carriers come from InternalItems rather than Items.
        /// </summary>
        public string GetYarnCarrierName(out int number)
        {
            var occupension = new byte[20];
            string yarnCarrierName = null;

            // The occupancy marking and the position counting follow the same rule as above. For
            // example, track 3 with one lower occupied slot gives position 2.
            foreach (var ycVm in ParentViewModel.InternalItems.Where(e => e.Track == Track && e.IsReferenced))
            {
                occupension[(int)ycVm.BasePosition] = 1;
            }

            int yarnCarrierTrackPosition = 1;
            for (int i = 0; i < (int)BasePosition; i++)
            {
                if (occupension[i] != 0)
                {
                    yarnCarrierTrackPosition++;
                }
            }

            // No byte cast here, so larger track values keep their full number. For example, track
            // 70 at position 1 gives 277.
            number = ((Track - 1) * 4) + yarnCarrierTrackPosition;
            if (yarnCarrierTrackPosition == 1)
            {
                yarnCarrierName = $"Y-{Track}A";
            }
            if (yarnCarrierTrackPosition == 2)
            {
                yarnCarrierName = $"Y-{Track}B";
            }
            if (yarnCarrierTrackPosition == 3)
            {
                yarnCarrierName = $"Y-{Track}C";
            }
            if (yarnCarrierTrackPosition == 4)
            {
                yarnCarrierName = $"Y-{Track}D";
            }
            return yarnCarrierName;
        }

        /// <summary>
        /// Reuses the debugger label, so list and log output match the debugger view.
        /// </summary>
        public override string ToString()
        {
            return DebuggerDisplay;
        }


        #region --- private

        /// <summary>
        /// checks if the measure wheel with the given number ist already used with an other yarn carrier or not
        /// </summary>
        /// <param name="measureWheelKey">test value</param>
        /// <returns>check result: true : not already used,  false: otherwise</returns>
        private bool CheckMeasureWheelAvailability(byte measureWheelKey)
        {
            // Zero is always treated as available, so any number of carriers can hold wheel 0.
            if (measureWheelKey == 0) { return true; }

            // Scans every item of the parent table, this carrier included, for the requested wheel
            // number.
            if(ParentViewModel.Items.FirstOrDefault(x => x.YarnMeasureWheelNumber == measureWheelKey) != null)
            {
                // there is already an item with the number
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs for each change reported by the data item. First it raises the matching view-model
        /// notifications, then it forwards the property identifier to both listener chains.
        /// </summary>
        private void OnTableItemChanged(object sender, EventArgs<TableItemRefYcProperties> eventArgs)
        {
            switch (eventArgs.Argument)
            {
                // A key change also changes which colour row matches, so the cached colour is
                // dropped before announcing it. The next read then searches again.
                case TableItemRefYcProperties.Key:
                    OnPropertyChanged(() => Key);
                    yarnCarrierColorViewModel = null;
                    OnPropertyChanged(() => YarnCarrierColorViewModel);
                    break;
                case TableItemRefYcProperties.IsValidForCurrentMachine:
                    OnPropertyChanged(() => IsValidForCurrentMachine);
                    break;
                case TableItemRefYcProperties.BasePosition:
                    OnPropertyChanged(() => BasePosition);
                    break;
                // The type view model is derived from the type, so both properties are announced.
                case TableItemRefYcProperties.YarnCarrierType:
                    OnPropertyChanged(() => YarnCarrierType);
                    OnPropertyChanged(() => YarnCarrierTypeViewModel);
                    break;
                // The millimetre value is derived from CabinetWidth, so it is announced as well.
                case TableItemRefYcProperties.CabinetWidth:
                    OnPropertyChanged(() => CabinetWidth);
                    OnPropertyChanged(() => CabinetWidthInMm);
                    break;
                case TableItemRefYcProperties.IsFullyFashionBasePosition:
                    OnPropertyChanged(() => IsFullyFashionBasePosition);
                    break;
                case TableItemRefYcProperties.EngagingWidthLeft:
                    OnPropertyChanged(() => EngagingWidthLeft);
                    OnPropertyChanged(() => EngagingWidthLeftInMM);
                    break;
                case TableItemRefYcProperties.EngagingWidthRight:
                    OnPropertyChanged(() => EngagingWidthRight);
                    OnPropertyChanged(() => EngagingWidthRightInMM);
                    break;
                case TableItemRefYcProperties.NCCValue:
                    OnPropertyChanged(() => NCCValue);
                    break;
                case TableItemRefYcProperties.KnitInSetting:
                    OnPropertyChanged(() => KnitInSetting);
                    break;
                case TableItemRefYcProperties.IsForceUseForMachine:
                    OnPropertyChanged(() => IsForceUseForMachine);
                    break;
                // The cache is reset before the notification. Otherwise a binding re-reading
                // AssignedYarnColorViewModel would get the row for the old colour.
                case TableItemRefYcProperties.AssignedYarnColor:
                    OnPropertyChanged(() => AssignedYarnColor);
                    assignedYarnColorViewModel = null;
                    OnPropertyChanged(() => AssignedYarnColorViewModel);
                    break;
                case TableItemRefYcProperties.RailInSEN2:
                    OnPropertyChanged(() => RailInSEN2);
                    break;
                case TableItemRefYcProperties.RailInSEN3:
                    OnPropertyChanged(() => RailInSEN3);
                    break;
                case TableItemRefYcProperties.RailInSEN4:
                    OnPropertyChanged(() => RailInSEN4);
                    break;
                case TableItemRefYcProperties.BasePositionSEN2:
                    OnPropertyChanged(() => BasePositionSEN2);
                    break;
                case TableItemRefYcProperties.BasePositionSEN3:
                    OnPropertyChanged(() => BasePositionSEN3);
                    break;
                case TableItemRefYcProperties.BasePositionSEN4:
                    OnPropertyChanged(() => BasePositionSEN4);
                    break;
                case TableItemRefYcProperties.IsKnitInOppositeSide:
                    OnPropertyChanged(() => IsKnitInOppositeSide);
                    break;
                case TableItemRefYcProperties.IsFloatFFTransition:
                    OnPropertyChanged(() => IsFloatFFTransition);
                    break;
                case TableItemRefYcProperties.IsKnitInBeforeStart:
                    OnPropertyChanged(() => IsKnitInBeforeStart);
                    break;
                case TableItemRefYcProperties.YarnType:
                    OnPropertyChanged(() => YarnType);
                    break;
                // The lazily created identifier is updated only if it already exists. Otherwise it
                // is created later from the current value.
                case TableItemRefYcProperties.BorderFixationRightKnittingElement:
                    OnPropertyChanged(() => BorderFixationRightKnittingElement);
                    if (borderFixationKnittingElementIdentifierViewModel != null)
                    {
                        borderFixationKnittingElementIdentifierViewModel.UnionKeKeyOrId = this.BorderFixationRightKnittingElement;
                    }
                    break;
                case TableItemRefYcProperties.BorderFixationLeftKnittingElement:
                    OnPropertyChanged(() => BorderFixationLeftKnittingElement);
                    if (borderFixationLeftKnittingElementIdentifierViewModel != null)
                    {
                        borderFixationLeftKnittingElementIdentifierViewModel.UnionKeKeyOrId = this.BorderFixationLeftKnittingElement;
                    }
                    break;
                case TableItemRefYcProperties.BorderFixationDistance:
                    OnPropertyChanged(() => BorderFixationDistance);
                    break;
                case TableItemRefYcProperties.ClampUnit:
                    OnPropertyChanged(() => ClampUnit);
                    break;
                case TableItemRefYcProperties.YarnCarrierSintralName:
                    OnPropertyChanged(() => YarnCarrierSintralName);
                    break;
                case TableItemRefYcProperties.IsYRall:
                    OnPropertyChanged(() => IsYRall);
                    break;
                // Both the selected row and the selectable list are re-announced, so a combo box
                // bound to them refreshes.
                case TableItemRefYcProperties.FournisseurGroup:
                    OnPropertyChanged(() => FournisseurGroup);
                    OnPropertyChanged(() => FournisseurGroupViewModel);
                    OnPropertyChanged(() => SelectableFournisseurGroups);
                    break;
                case TableItemRefYcProperties.YarnMeasureWheelNumber:
                    OnPropertyChanged(() => YarnMeasureWheelNumber);
                    break;
                case TableItemRefYcProperties.IsKnitToInterspace:
                    OnPropertyChanged(() => IsKnitToInterspace);
                    break;
                case TableItemRefYcProperties.IsExcludingYcForClamping:
                    OnPropertyChanged(() => IsExcludingYcForClamping);
                    break;
            }

            // Item-level subscribers are notified first, then the parent, each with a fresh
            // EventArgs carrying the same property identifier. Unlisted properties skip the switch
            // but are still forwarded here.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefYcProperties>(eventArgs.Argument));
            ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefYcProperties>(eventArgs.Argument));
        }

        #region Event SubscriptionHandler for YCData

        /// <summary>
        /// Lets the child YcDataViewModel report its changes to the parent table, re-wrapping the
        /// argument in a new EventArgs.
        /// </summary>
        internal void FireItemChangeEvent(YcDataViewModel ycDataViewModel, EventArgs<YcProperties> eventArgs)
        {
            ParentViewModel.FireItemChangeEvent(ycDataViewModel, new EventArgs<YcProperties>(eventArgs.Argument));
        }
        #endregion Event SubscriptionHandler for YCData

        #region Event SubscriptionHandler for TechniYarn
        /// <summary>
        /// Same forwarding for the child TechnicYarnDataViewModel, so the parent receives technic
        /// colour property changes along with carrier ones.
        /// </summary>
        internal void FireItemChangeEvent(TechnicYarnDataViewModel technicYarnDataViewModel, EventArgs<TableItemRefTechnicColorProperties> eventArgs)
        {
            ParentViewModel.FireItemChangeEvent(technicYarnDataViewModel, new EventArgs<TableItemRefTechnicColorProperties>(eventArgs.Argument));
        }
        #endregion Event SubscriptionHandler for TechniYarn

        #endregion private
    } // end of TableItemYcViewModel
} // end of ns
