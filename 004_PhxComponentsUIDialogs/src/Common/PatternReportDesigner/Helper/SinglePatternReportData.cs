/*
 * Collects everything a report shows for one single pattern: a PatternInformation summary (name,
 * thumbnail, size, run time, shape, yarn consumption, comment) and optional statistics sections
 * picked by SelectedPatternReportItems. The constructor builds a StatisticsToolViewModel first,
 * because several section objects read their container view models from it while they are being
 * constructed. Each section keeps a Parent back-reference to the SinglePatternReportData that
 * created it. The YG and yarn feeding sections are filled by private methods that run right after
 * their objects are assigned, since those methods write into them. YarnFeedingDataItem is a flat
 * row of text and numbers for the yarn feeding table.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.XtraPrinting;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.Dialogs.Common.PatternReport;
using Phx.Components.UI.VmControls.Common.StatisticsTool;
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YarnFeeding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner.Helper
{
    /// <summary>
    /// One instance is built per single pattern, and all of its work happens in the constructor;
    /// afterwards only the get-only properties are read.
    /// </summary>
    public class SinglePatternReportData
    {
        #region Constructor

        /// <summary>
        /// Steps run in this order: Parent is set first because the statistics tool reads
        /// Parent.PatternProjectDataViewModel, then the sections are built, and then
        /// PatternInformation is filled whether or not any section was selected.
        /// </summary>
        public SinglePatternReportData(PatternReportDataSource patternReportDataSource, ISinglePatternDataViewModel singlePatternDataViewModel, SelectedPatternReportItems selectedPatternReportItems)
        {
            Parent = patternReportDataSource;
            SinglePatternDataViewModel = singlePatternDataViewModel;
            // The two boolean arguments are flags whose meaning is defined by
            // StatisticsToolViewModel. This object must exist before any section is created,
            // because the take-down, yarn carrier and stitch length sections read their containers
            // from it in their constructors.
            StatisticsToolViewModel = new VmControls.Common.StatisticsTool.StatisticsToolViewModel(Parent.PatternProjectDataViewModel, SinglePatternDataViewModel.TechnicState, false, true);

            // The pattern's entry in SinglePatternKeys must be true for any section to be created;
            // otherwise every section property stays null.
            if (selectedPatternReportItems.SinglePatternKeys[singlePatternDataViewModel.Key])
            {
                // A section is created for each key present in IncludeStatistics. The dictionary
                // value only sets ShowStatistics, so a key mapped to false still creates the
                // section and, for YG and yarn feeding, still fills its data.
                foreach (var key in selectedPatternReportItems.IncludeStatistics.Keys)
                {
                    switch (key)
                    {
                        // YG is assigned before InitializeYGReport runs, because that method adds
                        // entries to YG.YarnCarriersInfos and passes YG to each
                        // YarnCarrierTrackInformation it creates.
                        case StatisticItemType.YG:
                            // The nested initializer sets ShowStatistics on the ReportOptions
                            // instance the section already holds; it does not replace that
                            // instance.
                            YG = new YGData(this)
                            {
                                ReportOptions =
                                {
                                    ShowStatistics = selectedPatternReportItems.IncludeStatistics[key]
                                }
                            };
                            InitializeYGReport(SinglePatternDataViewModel);
                            break;
                        // YarnFeedingData is assigned before the table is filled, because
                        // InitializeYarnFeedingTable appends rows to
                        // YarnFeedingData.YarnFeedingDataItems.
                        case StatisticItemType.YarnFeeding:
                            YarnFeedingData = new YarnFeedingData(this)
                            {
                                ReportOptions =
                                {
                                    ShowStatistics = selectedPatternReportItems.IncludeStatistics[key]
                                }
                            };
                            InitializeYarnFeedingTable(SinglePatternDataViewModel.OrderDataViewModel.TableYarnFeedingViewModel.Items);
                            break;
                        // No further filling is needed here; the TakeDownData constructor takes
                        // the take-down container from StatisticsToolViewModel. The same holds for
                        // the yarn carriers and stitch length cases below.
                        case StatisticItemType.TakeDown:
                            TakeDownData = new TakeDownData(this)
                            {
                                ReportOptions =
                                {
                                    ShowStatistics = selectedPatternReportItems.IncludeStatistics[key]
                                }
                            };
                            break;
                        case StatisticItemType.YarnCarriers:
                            YarnCarriersData = new YarnCarriersData(this)
                            {
                                ReportOptions =
                                {
                                    ShowStatistics = selectedPatternReportItems.IncludeStatistics[key]
                                }
                            };
                            break;
                        case StatisticItemType.StitchLength:
                            StitchLengthData = new StitchLengthData(this)
                            {
                                ReportOptions =
                                {
                                    ShowStatistics = selectedPatternReportItems.IncludeStatistics[key]
                                }
                            };
                            break;
                        case StatisticItemType.Speed:
                            CarriageSpeedData = new CarriageSpeedData(this)
                            {
                                ReportOptions =
                                {
                                    ShowStatistics = selectedPatternReportItems.IncludeStatistics[key]
                                }
                            };
                            break;
                        case StatisticItemType.CycleCounters:
                            CycleCountersData = new CycleCountersData(this)
                            {
                                ReportOptions =
                                {
                                    ShowStatistics = selectedPatternReportItems.IncludeStatistics[key]
                                }
                            };
                            break;
                        case StatisticItemType.Racking:
                            RackingData = new RackingData(this)
                            {
                                ReportOptions =
                                {
                                    ShowStatistics = selectedPatternReportItems.IncludeStatistics[key]
                                }
                            };
                            break;
                        case StatisticItemType.Fournisseur:
                            FeedWheelData = new FeedWheelData(this)
                            {
                                ReportOptions =
                                {
                                    ShowStatistics = selectedPatternReportItems.IncludeStatistics[key]
                                }
                            };
                            break;
                        case StatisticItemType.PresserFoot:
                            PresserFootData = new PresserFootData(this)
                            {
                                ReportOptions =
                                {
                                    ShowStatistics = selectedPatternReportItems.IncludeStatistics[key]
                                }
                            };
                            break;
                        case StatisticItemType.NeedleData:
                            NeedleData = new NeedleData(this)
                            {
                                ReportOptions =
                                {
                                    ShowStatistics = selectedPatternReportItems.IncludeStatistics[key]
                                }
                            };
                            break;
                        case StatisticItemType.CA:
                            CaData = new CaData(this)
                            {
                                ReportOptions =
                                {
                                    ShowStatistics = selectedPatternReportItems.IncludeStatistics[key]
                                }
                            };
                            break;
                        case StatisticItemType.MA:
                            MaData = new MaData(this)
                            {
                                ReportOptions =
                                {
                                    ShowStatistics = selectedPatternReportItems.IncludeStatistics[key]
                                }
                            };
                            break;
                        // A StatisticItemType value that has no case here throws
                        // ArgumentOutOfRangeException. Adding a member to that enum therefore
                        // needs a case here, or building the report data for a selected pattern
                        // fails.
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }

            // PatternInformation is always created, even when the pattern is not flagged in
            // SinglePatternKeys.
            PatternInformation = new PatternInformation
            {
                PatternName = SinglePatternDataViewModel.Name
            };
            // extract Thumbnail
            var thumbnailSize = new Dimension<int>(128, 128);
            // The color thumbnail is rendered from DesignState at 128 by 128 and stored as a byte
            // array on PatternInformation.
            PatternInformation.Thumbnail = SinglePatternDataViewModel.DesignState.CreateColorThumbnail(thumbnailSize).ToByteArray();

            // Width is taken as the needle count and height as the number of visual rows, both
            // from the design state view model.
            PatternInformation.PatternWidth = SinglePatternDataViewModel.DesignStateViewModel.Needles;
            PatternInformation.PatternHeight = SinglePatternDataViewModel.DesignStateViewModel.VisualRows;

            // TechnicalRows and RunTime are set only when their sources are non-null; otherwise
            // they keep whatever default PatternInformation gives them.
            if (SinglePatternDataViewModel.TechnicStateViewModel != null)
            {
                PatternInformation.TechnicalRows = SinglePatternDataViewModel.TechnicStateViewModel.Rows;
            }
            if (SinglePatternDataViewModel.Runtime != null)
            {
                PatternInformation.RunTime = (TimeSpan)SinglePatternDataViewModel.Runtime;
            }

            // Only the first pending form's fabric piece name is used as the shape name, even when
            // several forms are pending.
            if (SinglePatternDataViewModel.PendingForms.Any())
            {
                PatternInformation.ShapeName = SinglePatternDataViewModel.PendingForms.First().SingleShape.TableItemFabricPiece.Name;
            }

            // The same consumption service is asked twice: once for consumption keyed by yarn, and
            // once for a dictionary whose keys are matched below against the yarn carrier table
            // TableYc.
            var yarnColorConsumptionDict = DependencyInjectionFactory.GetInstance<Phx.Components.Business.ICalculateYarnConsumption>().GetYarnConsumption(SinglePatternDataViewModel.SinglePattern);
            var yarnColorConsumptionDictWithoutYarnDefiniton = DependencyInjectionFactory.GetInstance<Phx.Components.Business.ICalculateYarnConsumption>().GetColorConsumptionForYcWithoutYarnDefiniton(SinglePatternDataViewModel.SinglePattern);
            var yarnCollectionTable = SinglePatternDataViewModel.OrderDataViewModel.TableYc;
            var technicColorTable = SinglePatternDataViewModel.OrderDataViewModel.TableYc.TableTechnicColor;
            // For each carrier entry, the color to show is resolved first. By default it is the
            // carrier key itself, but a used technic color assigned to that carrier takes its
            // place. Example: for carrier key K and a used technic color T with
            // AssignedYarnCarrierKey.Key equal to K.Key, the color table is searched by T.Key;
            // without such a T it is searched by K.Key.
            foreach (var colorConsumptionItem in yarnColorConsumptionDictWithoutYarnDefiniton)
            {
                // Entries whose key is not in TableYc are skipped without adding anything.
                if (yarnCollectionTable.ContainsKey(colorConsumptionItem.Key))
                {
                    var keyFromColorTable = colorConsumptionItem.Key;

                    // If several technic colors point at the same carrier, only the first one
                    // found is considered.
                    var technicColor = technicColorTable.FirstOrDefault(x => x.AssignedYarnCarrierKey.Key == colorConsumptionItem.Key.Key);
                    if (technicColor != null && technicColor.IsUsed)
                    {
                        keyFromColorTable = technicColor.Key;
                    }

                    var colorItemViewModel = SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.TableColorViewModel.Items.FirstOrDefault(it => it.Key.Key == keyFromColorTable.Key);
                    // A row is added only when a matching project color exists and the knit
                    // program's Sintral check is not out of date. The yarn loop below uses the
                    // same check, so while the program is out of date YarnConsumptionList gets no
                    // entries here.
                    if (colorItemViewModel != null && SinglePatternDataViewModel.KnitProgramDataViewModel.IsKnitProgramSintralCheckOutOfDate == false)
                    {
                        var yarnConsumption = new SinglePatternYarnConsumptionViewModel(colorItemViewModel, colorConsumptionItem.Value, SinglePatternDataViewModel.SinglePattern);
                        PatternInformation.YarnConsumptionList.Add(yarnConsumption);
                    }
                }
            }

            // Yarn-keyed rows are appended after the color-based rows, so in YarnConsumptionList
            // all color entries come before all yarn entries. Yarns not found in the project yarn
            // table are dropped.
            foreach (var yarnConsumptionItem in yarnColorConsumptionDict)
            {
                var yarnItemViewModel = SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.TableYarnViewModel.Items.FirstOrDefault(it => it.Key.Key == yarnConsumptionItem.Key.Key);
                if (yarnItemViewModel != null && SinglePatternDataViewModel.KnitProgramDataViewModel.IsKnitProgramSintralCheckOutOfDate == false)
                {
                    var yarnConsumption = new SinglePatternYarnConsumptionViewModel(yarnItemViewModel, yarnConsumptionItem.Value, SinglePatternDataViewModel.SinglePattern);
                    PatternInformation.YarnConsumptionList.Add(yarnConsumption);
                }
            }
            PatternInformation.Comment = SinglePatternDataViewModel.Description;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The pattern view model supplies every value read in the constructor and in both
        /// initializer methods.
        /// </summary>
        public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

        /// <summary>
        /// Shared by the section objects that read their containers from it: take-down, yarn
        /// carriers and stitch length.
        /// </summary>
        public StatisticsToolViewModel StatisticsToolViewModel { get; }

        /// <summary>
        /// Gives access to project-level data, which the statistics tool uses when it is
        /// constructed.
        /// </summary>
        public PatternReportDataSource Parent { get; }

        public PatternInformation PatternInformation { get; }

        /// <summary>
        /// This property and each section property below are set only in the constructor. Each
        /// stays null when its statistic type is missing from IncludeStatistics or the pattern is
        /// not flagged, so readers must check for null.
        /// </summary>
        public YGData YG { get; }

        public YarnFeedingData YarnFeedingData { get; }
        public TakeDownData TakeDownData { get; }

        public YarnCarriersData YarnCarriersData { get; }

        public StitchLengthData StitchLengthData { get; }

        public CarriageSpeedData CarriageSpeedData { get; }

        public CycleCountersData CycleCountersData { get; }

        public RackingData RackingData { get;  }

        public FeedWheelData FeedWheelData { get; }

        public PresserFootData PresserFootData { get; }

        public NeedleData NeedleData { get; }

        public CaData CaData { get; }

        public MaData MaData { get; }

        #endregion

        #region Private Methods
        /// <summary>
        /// Builds one YarnCarrierTrackInformation per track from 1 through TrackCount, placing each
        /// used carrier in the slot for its base position. Tracks with no used carrier still get an
        /// empty entry carrying the track number, so the list ends up with exactly TrackCount
        /// entries, in descending track order after the final reversal. Example: with TrackCount 4,
        /// the entries are for tracks 4, 3, 2, 1.
        /// </summary>
        private void InitializeYGReport(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            var yarnColorAssignmentWrapperViewModel = singlePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.TableYarnToColorAssignmentViewModel;
            var tableYcViewModel = singlePatternDataViewModel.OrderDataViewModel.TableYcViewModel;
            var trackCount = singlePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineTrackYcConfigViewModel.TrackCount;
            // Track numbers are 1-based and the upper bound is inclusive; a TrackCount of 0 adds
            // no entries.
            for (var track = 1; track <= trackCount; track++)
            {
                // Only carriers on this track with IsUsed set are shown; unused carriers leave
                // their slot empty.
                List<ITableItemYcViewModel> yarnCarriersInfoWrapperViewModels = tableYcViewModel.Items.Where(x => x.Track == track && x.IsUsed).ToList();
                if (yarnCarriersInfoWrapperViewModels.Count != 0)
                {
                    var yarnCarrierTrackInformation = new YarnCarrierTrackInformation(YG);
                    foreach (var yc in yarnCarriersInfoWrapperViewModels)
                    {
                        // The yarn-to-color assignment is matched by the carrier's assigned color
                        // key. It may be null, and it is passed on to GetYarnData in that state.
                        var yarnCarrierToYarnWrapper = yarnColorAssignmentWrapperViewModel.Items.FirstOrDefault(x => x.Key.Key == yc.AssignedYarnColor.Key);
                        // When the Sintral name is null or empty, the carrier name falls back to
                        // the track number and base position joined by a hyphen.
                        var yarnInfo = new YarnCarriersInfo()
                        {
                            YarnFeeding = new YarnFeeding(),
                            YarnData = new YarnData(),
                            YarnCarrierName = string.IsNullOrEmpty(yc.YarnCarrierSintralName) ? $"{yc.Track}-{yc.BasePosition}" : yc.YarnCarrierSintralName,
                            YarnCarrierDescription = yc.MainNodeViewModel.Description,
                            YarnCarrierImage = SinglePatternReportDataHelper.SinglePatternReportDataHelper.GetYarnCarrierImage(yc, singlePatternDataViewModel)

                        };
                        // The YarnData created in the initializer above is replaced here by the
                        // helper's result.
                        yarnInfo.YarnData = SinglePatternReportDataHelper.SinglePatternReportDataHelper.GetYarnData(singlePatternDataViewModel, yarnCarrierToYarnWrapper, yarnColorAssignmentWrapperViewModel, yc);



                        // Each base position maps to one slot. If two used carriers on one track
                        // share a position, the later one overwrites the earlier one, and an
                        // unlisted position throws.
                        switch (yc.BasePosition)
                        {
                            case BasePosition.LLLL:
                                yarnCarrierTrackInformation.LLLL = yarnInfo;
                                break;
                            case BasePosition.LLL:
                                yarnCarrierTrackInformation.LLL = yarnInfo;
                                break;
                            case BasePosition.LL:
                                yarnCarrierTrackInformation.LL = yarnInfo;
                                break;
                            case BasePosition.L:
                                yarnCarrierTrackInformation.L = yarnInfo;
                                break;
                            case BasePosition.R:
                                yarnCarrierTrackInformation.R = yarnInfo;
                                break;
                            case BasePosition.RR:
                                yarnCarrierTrackInformation.RR = yarnInfo;
                                break;
                            case BasePosition.RRR:
                                yarnCarrierTrackInformation.RRR = yarnInfo;
                                break;
                            case BasePosition.RRRR:
                                yarnCarrierTrackInformation.RRRR = yarnInfo;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                    // The track number is set after all slots are filled, for both non-empty and
                    // empty tracks.
                    yarnCarrierTrackInformation.TrackNumber = track;
                    YG.YarnCarriersInfos.Add(yarnCarrierTrackInformation);
                }
                else
                {
                    var trackInfo = new YarnCarrierTrackInformation(YG)
                    {
                        TrackNumber = track
                    };

                    YG.YarnCarriersInfos.Add(trackInfo);
                }

            }

            // needed because report's pie chart area renders clockwise from top. 
            YG.YarnCarriersInfos.Reverse();
        }


        /// <summary>
        /// Adds one table row per yarn feeding item, in collection order. The direction text and
        /// the yarn are looked up per item, and null-conditional access turns a missing match into
        /// a null field instead of an exception.
        /// </summary>
        private void InitializeYarnFeedingTable(ReadOnlyObservableCollection<ITableItemYarnFeedingViewModel> yarnFeedingWrapperViewModels)
        {
            // The direction list is fetched once before the loop and is searched by each item's
            // Direction value.
            var yarnFeedingDirectionViewModel = ViewModelFactory.ViewModel.Factory.GetYarnFeedingDirectionViewModel();
            var yarnRepositoryViewModel = SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.TableYarnViewModel.Items;
            foreach (var tableItemYarnFeedingWrapperViewModel in yarnFeedingWrapperViewModels)
            {
                var yarnFeedingDirectionItem = yarnFeedingDirectionViewModel.Items.FirstOrDefault(x => x.Value == tableItemYarnFeedingWrapperViewModel.Direction);
                var yarnWrapper = yarnRepositoryViewModel.FirstOrDefault(x => x.Key.Key == tableItemYarnFeedingWrapperViewModel.YarnKey.Key);
                // Joined fields never end up null. For example, with no selected carrier,
                // YarnCarrier becomes a single space, and with no matching yarn, Yarn also becomes
                // a single space. Several columns take source properties with other names:
                // YCUNumber from FKENumber, YarnBrake from FKEBrake, ReciprocationTension from
                // FKEBackStrength, PermanentBrake from BrakeValue, TakeUpPath from BrakeBackWay,
                // and SecondReciprocationTension from BrakeBackStrength.
                var yarnFeedingDataItem = new YarnFeedingDataItem
                {
                    YarnCarrierIndicatorText = yarnWrapper?.YarnNumber,
                    YarnCarrier = tableItemYarnFeedingWrapperViewModel.SelectedYarnCarrier?.Track + " " + tableItemYarnFeedingWrapperViewModel.SelectedYarnCarrier?.BasePosition,
                    Yarn = yarnWrapper?.ShortDescription + " " + yarnWrapper?.Description,
                    YarnFeeding = yarnFeedingDirectionItem?.DisplayText,
                    FeedWheel = tableItemYarnFeedingWrapperViewModel.FeedWheelFirstName,
                    YCUNumber = tableItemYarnFeedingWrapperViewModel.FKENumber,
                    YarnBrake = tableItemYarnFeedingWrapperViewModel.FKEBrake,
                    ReciprocationTension = tableItemYarnFeedingWrapperViewModel.FKEBackStrength,
                    SecondFeedWheel = tableItemYarnFeedingWrapperViewModel.FeedWheelSecondName,
                    PermanentBrake = tableItemYarnFeedingWrapperViewModel.BrakeValue,
                    TakeUpPath = tableItemYarnFeedingWrapperViewModel.BrakeBackWay,
                    SecondReciprocationTension = tableItemYarnFeedingWrapperViewModel.BrakeBackStrength,
                    Bypass = tableItemYarnFeedingWrapperViewModel.ByPass,
                    Comment = tableItemYarnFeedingWrapperViewModel.Comment
                };
                // This relies on YarnFeedingData being non-null, which holds because the
                // constructor assigns it just before calling this method.
                YarnFeedingData.YarnFeedingDataItems.Add(yarnFeedingDataItem);
            }

        }

        #endregion
    }

    /// <summary>
    /// Connects the stitch length section to the parent's statistics tool.
    /// Parent.StatisticsToolViewModel must already be set when this constructor runs.
    /// </summary>
    public class StitchLengthData
    {
        /// <summary>
        /// Starts as a fresh instance, so the creator's nested initializer can set ShowStatistics
        /// on it without a null reference.
        /// </summary>
        public ReportOptions ReportOptions { get; set; } = new ReportOptions();


        public StitchLengthData(SinglePatternReportData singlePatternReportData)
        {
            Parent = singlePatternReportData;
            StitchLengthContainerViewModel = Parent.StatisticsToolViewModel.StitchLengthContainerViewModel;
        }

        public SinglePatternReportData Parent { get; }

        public StitchLengthContainerViewModel StitchLengthContainerViewModel { get; }
    }

    /// <summary>
    /// Connects the take-down section to the take-down container of the parent's statistics tool,
    /// which must exist before construction.
    /// </summary>
    public class TakeDownData
    {
        public ReportOptions ReportOptions { get; set; } = new ReportOptions();

        public TakeDownData(SinglePatternReportData singlePatternReportData)
        {
            Parent = singlePatternReportData;
            TakeDownContainerViewModel = Parent.StatisticsToolViewModel.TakeDownContainerViewModel;
        }

        public SinglePatternReportData Parent { get; }

        public TakeDownContainerViewModel TakeDownContainerViewModel { get; }
    }

    /// <summary>
    /// Connects the yarn carriers section to the yarn carrier container of the parent's statistics
    /// tool, which must exist before construction.
    /// </summary>
    public class YarnCarriersData
    {
        public ReportOptions ReportOptions { get; set; } = new ReportOptions();

        public YarnCarriersData(SinglePatternReportData singlePatternReportData)
        {
            Parent = singlePatternReportData;
            YarnCarrierContainerViewModel = Parent.StatisticsToolViewModel.YarnCarrierContainerViewModel;
        }

        public SinglePatternReportData Parent { get; }

        public YarnCarrierContainerViewModel YarnCarrierContainerViewModel { get; }
    }

    /// <summary>
    /// Holds the yarn feeding rows. Its constructor stores only the parent; the rows are added
    /// afterwards by SinglePatternReportData.InitializeYarnFeedingTable.
    /// </summary>
    public class YarnFeedingData
    {
        /// <summary>
        /// The list is get-only and created up front, so rows can be added without a null check.
        /// </summary>
        public List<YarnFeedingDataItem> YarnFeedingDataItems { get; } = new List<YarnFeedingDataItem>();
        public ReportOptions ReportOptions { get; set; } = new ReportOptions();
        public YarnFeedingData(SinglePatternReportData singlePatternReportData)
        {
            Parent = singlePatternReportData;
        }

        public SinglePatternReportData Parent { get; }

        /// <summary>
        /// The header is a fixed literal string, not a value computed from the data.
        /// </summary>
        public string Header => "Yarn Feeding";
    }

    /// <summary>
    /// One row of the yarn feeding table. Most fields are text, while ReciprocationTension and
    /// TakeUpPath are nullable short and SecondReciprocationTension is nullable double, each copied
    /// unchanged from the source feeding item.
    /// </summary>
    public class YarnFeedingDataItem
    {
        /// <summary>
        /// Filled with the matched yarn's YarnNumber, or null when no yarn matches.
        /// </summary>
        public string YarnCarrierIndicatorText { get; set; }

        /// <summary>
        /// The carrier's track and base position separated by a space, or a single space when no
        /// carrier is selected.
        /// </summary>
        public string YarnCarrier { get; set; }

        /// <summary>
        /// The yarn's short description and description separated by a space.
        /// </summary>
        public string Yarn { get; set; }

        /// <summary>
        /// The display text of the matching feeding direction, or null when none matches.
        /// </summary>
        public string YarnFeeding { get; set; }

        public string FeedWheel { get; set; }

        public string YCUNumber { get; set; }

        public string YarnBrake { get; set; }

        public short? ReciprocationTension { get; set; }

        public string SecondFeedWheel { get; set; }

        public string PermanentBrake { get; set; }

        public short? TakeUpPath { get; set; }

        public double? SecondReciprocationTension { get; set; }

        public string Bypass { get; set; }

        public string Comment { get; set; }
    }

}
