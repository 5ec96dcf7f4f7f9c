/*
 * Backs a table that maps each summarized source color of an imported image to a target pattern
 * color and a needle-assignment state, and lets selected rows be reassigned in bulk. The grid's
 * selection event feeds OnSelectionChanged, which derives a common target color and needle state
 * from the selected rows; setting those properties writes back to every selected row. SaveState
 * snapshots both collections as XML strings into currentState, keeping the prior snapshot in
 * previousState. SetState restores collections from such a snapshot, and IsDirty compares the live
 * target colors against the snapshot. Binary serialization writes the collections as arrays, which
 * are turned back into collections in OnDeserialization.
 */
using Phx.Components.Business.TypeDefinition;
using Phx.Components.Data;
using Phx.Components.Tools.ImageImport.ImageImportInterfaces;
using Phx.Components.Tools.ImageImport.Resources;
using Phx.Components.Tools.ImageImport.Type;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;
using System.Windows.Input;
using System.Xml.Serialization;
using System.IO;

namespace Phx.Components.Tools.ImageImport.ViewModel
{
    /// <summary>
    /// ColorAllocationSettingsViewModel is a viewmodel for the ColorAllocation Table 
    /// </summary>
    [Serializable]
    [HelpTopic(HelpTopicId.ImageCuttingColorAllocation)]
    public class ColorAllocationSettingsViewModel : ImageImportViewModelBase, IPhxCloneable<ColorAllocationSettingsViewModel>, IDeserializationCallback, IUndoRedoStates<ColorAllocationSettingState>
    {
        #region Private Properties
        /// <summary>
        /// Latest XML snapshot taken by SaveState; IsDirty compares the live target colors against
        /// its TargetColorsXml.
        /// </summary>
        private ColorAllocationSettingState currentState;
        /// <summary>
        /// Clone of the snapshot that currentState held before the last SaveState, so only one step
        /// back is kept.
        /// </summary>
        private ColorAllocationSettingState previousState;
        private PatternColor selectedTargetColor;
        private NeedleAssignmentState selectedNeedleState;
        private bool canHaveManualSummeration = true;
        /// <summary>
        /// Filled only by the deserialization constructor and cleared in OnDeserialization once
        /// converted into targetColors.
        /// </summary>
        private PatternColor[] targetColorsArray;
        /// <summary>
        /// Holds the summarized rows between the deserialization constructor and OnDeserialization,
        /// then set back to null.
        /// </summary>
        private SummarizationColorItem[] summerisedColorsArray;

        private ObservableCollection<SummarizationColorItem> summarizedColors = new ObservableCollection<SummarizationColorItem>();
        private ObservableCollection<PatternColor> targetColors = new ObservableCollection<PatternColor>();
        #endregion

        /// <summary>
        /// Built once on first read and cached in columnSource; the three columns bind to
        /// SummarizationColorItem members for source color, target color key and needle state.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<ColumnPropertyWrapper> ColumnsSource
        {
            get
            {
                if (columnSource == null)
                {
                    // These default (null) instances exist only so the lambdas handed to
                    // Property.NameOf can name member paths.
                    var dummyItem = default(SummarizationColorItem);
                    var dummyItem2 = default(PatternColor);
                    this.columnSource = new ObservableCollection<ColumnPropertyWrapper>
                    {
                        new IconColumnPropertyWrapper(ColumnName.OriginalColor)
                        {                            
                            // The source color column is read-only, while the target color and
                            // needle state columns below allow editing.
                            Binding = UI.BasicControls.Helpers.Property.NameOf(() => dummyItem.SourceColor.OriginalColorBrush),                            
                            BorderThickness = 1,
                            CellProperties =
                            {
                                CanUserEdit = false
                            },
                            ColumnProperties =
                            {
                                CanUserResize = false,
                                CanCopyContent = false,
                                TranslationKey = "OriginalColorImageImportDialogTableHeader",
                                TranslationToolTipKey = "OriginalColorImageImportDialogTableTooltip",
                                SortMemberPath = Property.NameOf(()=>dummyItem.SouceColorSortIndex)
                            }
                        },
                        new ComboBoxColumnPropertyWrapper(ColumnName.TargetColor)
                        {
                            Binding = Property.NameOf(()=>dummyItem.TargetColorKey),
                            SelectedValuePath = UI.BasicControls.Helpers.Property.NameOf(()=>dummyItem2.Key),
                            ComboBoxItemTemplateSelector = ComboBoxSelectorResource.TargetColorComboBoxDataTemplateSelector,
                            ItemsSourceBindingPath = Property.NameOf(()=>dummyItem.ParentViewModel.ColorAllocationSettingsViewModel.TargetColors),
                            CellProperties =
                            {
                                CanUserEdit = true
                            },
                            ColumnProperties =
                            {
                                CanUserResize = false,
                                CanCopyContent = false,
                                TranslationKey = "TargetColorImageImportDialogTableHeader",
                                TranslationToolTipKey = "TargetColorImageImportDialogTableTooltip",
                                SortMemberPath = Property.NameOf(()=>dummyItem.TargetColorSortIndex)
                            }
                        },
                        new ComboBoxColumnPropertyWrapper(ColumnName.NeedleAssignmentState)
                        {
                            Binding = Property.NameOf(()=>dummyItem.NeedleAssignmentStateForDataGrid),
                            ComboBoxItemTemplateSelector = ComboBoxSelectorResource.NeedleAssignmentComboBoxDataTemplateSelector,
                            ItemsSourceBindingPath = Property.NameOf(()=>dummyItem.NeedleAssignmentStateValues),
                            CellProperties =
                            {
                                CanUserEdit = true,
                                ToolTipBindingPath = Property.NameOf(()=>dummyItem.NeedleAssignmentStateTooltip)
                            },
                            ColumnProperties =
                            {
                                CanUserResize = false,
                                CanCopyContent = false,
                                TranslationKey = "ColorProperty_ImageImportDialogTableHeader",
                                TranslationToolTipKey = "ColorProperty_ImageImportDialogTableTooltip",
                                SortMemberPath = Property.NameOf(()=>dummyItem.NeedleAssignmentStateSortIndex)
                            }
                        }
                    };
                }
                return columnSource;
            }
        }

        #region Public Properties
        /// <summary>
        /// Set only by the two public constructors; the deserialization constructor leaves it
        /// unassigned.
        /// </summary>
        public ImageImportViewModel ParentViewModel
        {
            get;
        }

        /// <summary>
        /// Bound to the grid's selection event, which passes an EventCommandParameter to
        /// OnSelectionChanged.
        /// </summary>
        public ICommand SelectionCommand
        {
            get;
        }

        public PatternColor SelectedTargetColor
        {
            get
            {
                return selectedTargetColor;
            }
            set
            {
                // Assigning a new color only raises change notification; rows are updated later by
                // SetTargetColorsAndNeedleStates, unlike SelectedNeedleState.
                if (selectedTargetColor != value)
                {
                    selectedTargetColor = value;
                    this.OnPropertyChanged(() => SelectedTargetColor);
                }
            }
        }

        public NeedleAssignmentState SelectedNeedleState
        {
            get
            {
                return selectedNeedleState;
            }
            set
            {

                if (selectedNeedleState != value)
                {

                    selectedNeedleState = value;
                    // Assigning a new state immediately pushes it onto every currently selected
                    // row before notifying.
                    SetNeedleAssignmentState(value);
                    OnPropertyChanged(() => SelectedNeedleState);
                }
            }
        }

        /// <summary>
        /// True as soon as at least one summarized row has IsSelected set.
        /// </summary>
        public bool CanApplyColor => summarizedColors.Count(item => item.IsSelected) > 0;

        public ObservableCollection<SummarizationColorItem> SummarizedColors
        {
            get
            {
                return this.summarizedColors;
            }
            set
            {
                this.summarizedColors = value;
            }
        }

        public ObservableCollection<PatternColor> TargetColors
        {
            get
            {
                return this.targetColors;
            }
            set
            {
                // Compares references, so assigning the same collection instance raises no
                // notification.
                if (this.TargetColors != value)
                {
                    this.targetColors = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }
        #endregion

        #region Constructor
        public ColorAllocationSettingsViewModel(ImageImportViewModel parentViewModel)
        {
            this.ParentViewModel = parentViewModel;
            // Takes the initial snapshot of the still-empty collections and refreshes all
            // bindings.
            this.RefreshColorAllocationSettings();
            SelectionCommand = new ActionCommand<object>(OnSelectionChanged);
        }

        public ColorAllocationSettingsViewModel(ImageImportViewModel parentViewModel, ColorAllocationSettingState state)
        {
            this.ParentViewModel = parentViewModel;
            // Restores both collections from the snapshot; state must not be null, since SetState
            // reads its properties.
            this.SetState(state);
            SelectionCommand = new ActionCommand<object>(OnSelectionChanged);
        }

        /// <summary>
        /// Reads the three values written by GetObjectData under the same names; building the
        /// collections from the arrays is deferred to OnDeserialization.
        /// </summary>
        protected ColorAllocationSettingsViewModel(SerializationInfo info, StreamingContext context)
        {
            targetColorsArray = (PatternColor[])info.GetValue("TargetColors", typeof(PatternColor[]));
            summerisedColorsArray = (SummarizationColorItem[])info.GetValue("SummerisedColors", typeof(SummarizationColorItem[]));
            canHaveManualSummeration = info.GetBoolean("CanHaveManualSummeration");
            // The state is saved in OnDeserialization, once the arrays have been copied over.
            SelectionCommand = new ActionCommand<object>(OnSelectionChanged);
        }
        #endregion

        #region IUndoRedoStates Members 
        /// <summary>
        /// Both properties expose the snapshots that SaveState rotates; they are null until the
        /// first SaveState call.
        /// </summary>
        public ColorAllocationSettingState CurrentState => currentState;

        public ColorAllocationSettingState PreviousState => previousState;
        #endregion

        /// <summary>
        /// Only the target color list is compared, so edits confined to the summarized rows do not
        /// make this true. The comparison is an exact string match against the XML stored by the
        /// last SaveState.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                XmlSerializer serializer = UtilityClass.CreateXmlSerializer(typeof(ObservableCollection<PatternColor>));
                using (StringWriter writer = new StringWriter())
                {
                    serializer.Serialize(writer, this.targetColors);
                    return writer.ToString() != currentState.TargetColorsXml;
                }
            }
        }

        #region Methods
        /// <summary>
        /// The names written here must match those read by the deserialization constructor.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("CanHaveManualSummeration", this.canHaveManualSummeration);
            info.AddValue("TargetColors", this.targetColors.ToArray());
            info.AddValue("SummerisedColors", this.summarizedColors.ToArray());
        }

        /// <summary>
        /// Both lists are copied into fresh collections and no snapshot is taken, so IsDirty
        /// afterwards reflects the new target colors against the older currentState.
        /// </summary>
        public void UpdateSummerisationAndTargetColors(IList<SummarizationColorItem> summarisedColors, IList<PatternColor> targetColors)
        {
            this.summarizedColors = new ObservableCollection<SummarizationColorItem>(summarisedColors);
            this.targetColors = new ObservableCollection<PatternColor>(targetColors);
            this.OnPropertyChanged(() => this.SummarizedColors);
            this.OnPropertyChanged(() => this.TargetColors);
        }

        /// <summary>
        /// The clone is rebuilt from currentState, so changes made since the last SaveState are not
        /// carried over.
        /// </summary>
        public ColorAllocationSettingsViewModel PhxClone() => new ColorAllocationSettingsViewModel(this.ParentViewModel, currentState);

        /// <summary>
        /// Runs after the whole object graph is deserialized, when the arrays from the
        /// deserialization constructor are filled; it then takes the first snapshot from the
        /// restored collections.
        /// </summary>
        public void OnDeserialization(object sender)
        {
            this.targetColors = new ObservableCollection<PatternColor>(targetColorsArray);
            this.summarizedColors = new ObservableCollection<SummarizationColorItem>(summerisedColorsArray);
            targetColorsArray = null;
            summerisedColorsArray = null;
            this.SaveState();
        }

        /// <summary>
        /// Does nothing unless a target color is chosen; then every selected row gets both the
        /// chosen color and the chosen needle state.
        /// </summary>
        public void SetTargetColorsAndNeedleStates()
        {
            if (selectedTargetColor != null)
            {
                foreach (var item in summarizedColors.Where(itm => itm.IsSelected))
                {
                    item.TargetColor = this.SelectedTargetColor;
                    item.NeedleAssignmentState = this.SelectedNeedleState;
                }
                this.OnPropertyChanged(() => SelectedTargetColor);
            }
        }

        /// <summary>
        /// When the snapshot has no summarized-colors XML, the collections are left as they are and
        /// only a new snapshot of them is taken.
        /// </summary>
        public void SetState(ColorAllocationSettingState state)
        {
            if (!string.IsNullOrEmpty(state.SummerisedColorsXml))
            {
                XmlSerializer serializer = UtilityClass.CreateXmlSerializer(typeof(ObservableCollection<SummarizationColorItem>));
                using (StringReader reader = new StringReader(state.SummerisedColorsXml))
                {
                    this.SummarizedColors = new ObservableCollection<SummarizationColorItem>(serializer.Deserialize(reader) as IEnumerable<SummarizationColorItem>);
                }
                // Deserialized rows carry no parent link, so each is pointed back at this view
                // model's parent for its bindings.
                this.SummarizedColors?.ForEach(itm => itm.UpdateParentViewModel(ParentViewModel));

                serializer = UtilityClass.CreateXmlSerializer(typeof(ObservableCollection<PatternColor>));
                using (StringReader reader = new StringReader(state.TargetColorsXml))
                {
                    this.TargetColors = new ObservableCollection<PatternColor>(serializer.Deserialize(reader) as IEnumerable<PatternColor>);
                }

                this.OnPropertyChanged(() => this.SummarizedColors);
                this.OnPropertyChanged(() => this.TargetColors);
                // An empty property name tells WPF bindings that all properties changed.
                this.OnPropertyChanged(string.Empty);
            }
            // Runs in both branches, so the restored state becomes currentState and the state
            // before it moves to previousState.
            SaveState();
        }

        /// <summary>
        /// Serializes SummarizedColors and TargetColors to XML strings with separate serializers,
        /// then rotates: previousState gets a clone of the old currentState, and currentState gets
        /// the new snapshot. Two calls with no change in between leave both snapshots equal.
        /// </summary>
        public void SaveState()
        {
            ColorAllocationSettingState state = new ColorAllocationSettingState();

            System.Xml.Serialization.XmlSerializer serializer = UtilityClass.CreateXmlSerializer(typeof(ObservableCollection<SummarizationColorItem>));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, this.SummarizedColors);
                state.SummerisedColorsXml = writer.ToString();
            }

            serializer = UtilityClass.CreateXmlSerializer(typeof(ObservableCollection<PatternColor>));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, this.TargetColors);
                state.TargetColorsXml = writer.ToString();
            }

            this.previousState = this.currentState.PhxClone();
            this.currentState = state;
        }

        /// <summary>
        /// Makes the current collections the baseline, so IsDirty reads false right afterwards.
        /// </summary>
        public void RefreshColorAllocationSettings()
        {
            this.SaveState();
            this.OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Selects exactly the rows whose needle state is TransparentColorIgnore and clears the
        /// selection on all others.
        /// </summary>
        public void SelectSummerisedColorsByNeedleAssignmentTransparent()
        {
            // The backing field is replaced by a copy of itself without change notification, so
            // the rows are the same objects as before.
            this.summarizedColors = new ObservableCollection<SummarizationColorItem>(this.summarizedColors);
            foreach (var item in this.SummarizedColors)
            {
                item.IsSelected = item.NeedleAssignmentState == NeedleAssignmentState.TransparentColorIgnore;
            }
        }

        /// <summary>
        /// Selects exactly the rows in the AutoMeasureNone state and deselects every other row.
        /// </summary>
        public void SelectSummerisedColorsByNeedleAssignmentNoAction()
        {
            foreach (var item in this.SummarizedColors)
            {
                item.IsSelected = item.NeedleAssignmentState == NeedleAssignmentState.AutoMeasureNone;
            }
        }

        /// <summary>
        /// Selects rows whose target color maps to the given color; see SelectSummarizedColors.
        /// </summary>
        public void SelectSummerisedColorsByTargetColor(Color color)
        {
            this.SelectSummarizedColors(color);
        }

        /// <summary>
        /// Selects rows whose original source color equals the given color and returns the mapped
        /// pattern color of the first selected row.
        /// </summary>
        public Color SelectSummerisedColorsBySourceColor(Color color)
        {
            foreach (var item in this.SummarizedColors)
            {
                item.IsSelected = item.SourceColor.OriginalColor == color;
            }
            // ElementAt(0) needs at least one matching row; with no match it throws
            // ArgumentOutOfRangeException.
            return this.SummarizedColors.Where(item => item.IsSelected).ElementAt(0).TargetColor.MappedPatternColor;
        }

        /// <summary>
        /// A null color leaves every row unchanged; otherwise only selected rows get the color.
        /// </summary>
        public void SetTargetColor(PatternColor color)
        {
            if (color != null)
            {
                foreach (var item in this.summarizedColors.Where(sci => sci.IsSelected))
                {
                    item.TargetColor = color;
                }
            }
        }

        /// <summary>
        /// Applies the state to each selected row; with no selection nothing changes.
        /// </summary>
        public void SetNeedleAssignmentState(NeedleAssignmentState needleState)
        {
            foreach (var item in this.summarizedColors.Where(sci => sci.IsSelected))
            {
                item.NeedleAssignmentState = needleState;
            }
        }

        private void SelectSummarizedColors(Color color)
        {
            foreach (var item in this.SummarizedColors)
            {
                // Every row is reassigned, so rows that do not match lose any earlier selection.
                item.IsSelected = item.TargetColor.MappedPatternColor == color;
            }
        }

        private void OnSelectionChanged(object parameter)
        {
            var eventArgs = (EventCommandParameter)parameter;
            // Reacts only when the event was raised by the grid itself rather than bubbled up from
            // a child element inside it, and only when there are rows.
            if (eventArgs.EventArgs.OriginalSource == eventArgs.Sender && summarizedColors.Count > 0)
            {
                var activeSelection = summarizedColors.Where(item => item.IsSelected).ToList();

                // Key16.Empty marks "no key seen yet". For example, rows with target keys A, A, B
                // set the key to A, skip the second A, then hit B and flag a mixed selection.
                var targetColorKey = Key16.Empty;
                bool multiSelection = false;

                foreach (var item in activeSelection)
                {
                    if (!targetColorKey.Equals(Key16.Empty))
                    {
                        if (!targetColorKey.Equals(item.TargetColor.Key))
                        {
                            multiSelection = true;
                            break;
                        }
                        else continue;
                    }
                    targetColorKey = item.TargetColor.Key;
                }

                if (multiSelection)
                {
                    SelectedTargetColor = null;
                }
                else
                {
                    // With no row selected the key stays Key16.Empty, and SelectedTargetColor
                    // becomes null unless some target color has that key.
                    var selectedTargetColorItem = targetColors.Where(pc => pc.Key.Equals(targetColorKey)).ToList();
                    if (selectedTargetColorItem.Any())
                    {
                        SelectedTargetColor = selectedTargetColorItem.ElementAt(0);
                    }
                    else
                    {
                        SelectedTargetColor = null;
                    }
                }

                // -2 means "no row seen yet" and -1 marks a mixed selection; both are sentinel
                // values outside the first row's state.
                var needleAssignmentKey = -2;
                foreach (var item in activeSelection)
                {
                    if (needleAssignmentKey == -2)
                    {
                        needleAssignmentKey = (int)item.NeedleAssignmentState;
                    }
                    else
                    {
                        if (needleAssignmentKey != (int)item.NeedleAssignmentState)
                        {
                            needleAssignmentKey = -1;
                            break;
                        }
                    }
                }

                // Covers both an empty selection (still -2) and a mixed one (-1) whenever these
                // numbers are not enum members; then the fallback state is shown.
                if (Enum.IsDefined(typeof(NeedleAssignmentState), needleAssignmentKey))
                {
                    // Writes the field rather than the property, so the derived state is displayed
                    // without being pushed back onto the selected rows through
                    // SetNeedleAssignmentState.
                    selectedNeedleState = (NeedleAssignmentState)needleAssignmentKey;
                }
                else
                {
                    selectedNeedleState = NeedleAssignmentState.AutoMeasureAutoNonePrecise;
                }
                OnPropertyChanged(() => SelectedNeedleState);
            }
        }
        #endregion

        /// <summary>
        /// Lazily filled cache behind ColumnsSource.
        /// </summary>
        private ObservableCollection<ColumnPropertyWrapper> columnSource;
        /// <summary>
        /// Identifies each of the three grid columns passed to the column wrappers in
        /// ColumnsSource.
        /// </summary>
        private enum ColumnName
        {
            OriginalColor,
            TargetColor,
            NeedleAssignmentState
        }
    }
}
