using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.UI.VmControls.Common.RowRangeMarkSelection;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

namespace Phx.Components.UI.VmControls.Common.StartConfig
{
    /// <summary>
    /// View model for the start setup of one start data (the start, doubling and inverse doubling
    /// elements, the start's row range marks and the comb and clamp settings), as the new pattern,
    /// design/shape to pattern, replace start and grading shape dialogs use it. The selectors and
    /// the row range mark groups write through to <see cref="StartData"/>; changes of the data made
    /// elsewhere reach them through its Changed event. The tube-based sibling is
    /// <see cref="KwStartConfigControlViewModel"/>.
    /// </summary>
    public class StartConfigRefControlViewModel : ViewModelBase
    {
        private readonly RowRangeMarkSelectionViewModel rowRangeMarkSelectionViewModel = new RowRangeMarkSelectionViewModel();
        private bool isUpdatingRowRangeMarks;
        private bool isDoublingSameValueBothSides;
        private bool isReplaceStartMode;
        private bool isStartAvailable = true;
        private bool isDoublingGksMode;
        private bool canDoublingExceedValues = true;
        private bool canInverseDoublingExceedValues = true;
        private bool isRecalculateDoublingPositionsVisible;
        private KnittingTechnology knittingTechnology;
        private string startTitleTranslationKey = "UserControls_StartConfigControl_ModuleDefinition";

        public StartConfigRefControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, IStartData startData)
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;
            StartData = startData;
            // Kw projects take their elements from the Kw folders, as the Kw start dialogs' defaults
            // (DefaultKwStartModule, DefaultDoublingKwId) come from there.
            bool isKw = patternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw ||
                        patternProjectDataViewModel.ProjectKind == PatternProjectKind.LineShapesKw;

            StartKnittingActionSelectorViewModel = CreateSelector(ModuleTypes.StartElement, isKw ? ConstantId.StartKwFolderId : ConstantId.StartFolderId, StartData.StartElementKeyOrId);
            StartKnittingActionSelectorViewModel.SelectionChanged += OnStartKnittingElementChanged;
            // This version's ModuleTypes holds no doubling module types: the doubling selectors offer
            // every element of their folder.
            DoublingKnittingActionSelectorViewModel = CreateSelector(null, isKw ? ConstantId.DoublingKwFolderId : ConstantId.DoublingFolderId, StartData.DoublingElementKeyOrId);
            DoublingKnittingActionSelectorViewModel.SelectionChanged += OnDoublingKnittingElementChanged;
            InverseDoublingKnittingActionSelectorViewModel = CreateSelector(null, isKw ? ConstantId.InverseDoublingKwFolderId : ConstantId.InverseDoublingFolderId, StartData.InverseDoublingElementKeyOrId);
            InverseDoublingKnittingActionSelectorViewModel.SelectionChanged += OnInverseDoublingKnittingElementChanged;

            CombAndClampSettingsViewModel = new CombAndClampSettingsViewModel(this);

            rowRangeMarkSelectionViewModel.Changed += OnRowRangeMarkSelectionChanged;
            UpdateStartRowRangeMarks();
            StartData.Changed += OnStartDataChanged;
        }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        public IStartData StartData { get; }

        public CombAndClampSettingsViewModel CombAndClampSettingsViewModel { get; }

        public KnittingActionSelectorViewModel StartKnittingActionSelectorViewModel { get; }

        public KnittingActionSelectorViewModel DoublingKnittingActionSelectorViewModel { get; }

        public KnittingActionSelectorViewModel InverseDoublingKnittingActionSelectorViewModel { get; }

        /// <summary>
        /// The single shape whose start this is, when the control edits one; multi-step table edits
        /// are announced for it. Null in the dialogs.
        /// </summary>
        public ISingleShapeDataViewModel SingleShapeDataViewModel { get; set; }

        /// <summary>
        /// One group per row range mark group of the start element (head and items); a group's
        /// selection is the start's row range mark key of that group.
        /// </summary>
        public ObservableCollection<RowRangeMarkGroupViewModel> StartRowRangeMarks => rowRangeMarkSelectionViewModel.RowRangeMarks;

        public Key16[] DefaultRowRangeMarkKeysForDesign => StartData.DefaultRowRangeMarkKeysForDesign;

        /// <summary>
        /// Offers the empty entry in the start element selector (no start).
        /// </summary>
        public bool ShowEmptyStartKnittingElementEntries
        {
            get => StartKnittingActionSelectorViewModel.ShowEmptyEntry;
            set => StartKnittingActionSelectorViewModel.ShowEmptyEntry = value;
        }

        /// <summary>
        /// Doubling and inverse doubling exclude each other, as in the Kw sibling.
        /// </summary>
        public bool UseDoubling
        {
            get => StartData.UseDoubling;
            set
            {
                if (UseDoubling == value) return;
                StartData.UseDoubling = value;
                if (value)
                {
                    UseInverseDoubling = false;
                }

                OnAutoPropertyChanged();
            }
        }

        public bool UseInverseDoubling
        {
            get => StartData.UseInverseDoubling;
            set
            {
                if (UseInverseDoubling == value) return;
                StartData.UseInverseDoubling = value;
                if (value)
                {
                    UseDoubling = false;
                }

                OnAutoPropertyChanged();
            }
        }

        public ushort DesignHeightInRows
        {
            get => StartData.DesignHeightInRows;
            set
            {
                if (DesignHeightInRows == value) return;
                StartData.DesignHeightInRows = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Turning this on copies the left doubling width to the right at once.
        /// </summary>
        public bool IsDoublingSameValueBothSides
        {
            get => isDoublingSameValueBothSides;
            set
            {
                if (isDoublingSameValueBothSides == value) return;
                isDoublingSameValueBothSides = value;
                if (value)
                {
                    StartData.DoublingWidthRight = StartData.DoublingWidthLeft;
                }

                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// A doubling width of exactly 1 on either side is valid only with the overlap width
        /// "Always" (the Kw sibling's rule); ShapeOverlapWidthNarrowing holds no such value here, so
        /// a width of 1 is always an error.
        /// </summary>
        public bool HasValidationError =>
            (StartData.DoublingWidthLeft == 1 || StartData.DoublingWidthRight == 1) &&
            true /* StartData.DoublingShapeOverlapWidthNarrowing != ShapeOverlapWidthNarrowing.Always (other version) */;

        public bool IsReplaceStartMode
        {
            get => isReplaceStartMode;
            set
            {
                if (isReplaceStartMode == value) return;
                isReplaceStartMode = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsStartAvailable
        {
            get => isStartAvailable;
            set
            {
                if (isStartAvailable == value) return;
                isStartAvailable = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsDoublingGksMode
        {
            get => isDoublingGksMode;
            set
            {
                if (isDoublingGksMode == value) return;
                isDoublingGksMode = value;
                OnAutoPropertyChanged();
            }
        }

        public bool CanDoublingExceedValues
        {
            get => canDoublingExceedValues;
            set
            {
                if (canDoublingExceedValues == value) return;
                canDoublingExceedValues = value;
                OnAutoPropertyChanged();
            }
        }

        public bool CanInverseDoublingExceedValues
        {
            get => canInverseDoublingExceedValues;
            set
            {
                if (canInverseDoublingExceedValues == value) return;
                canInverseDoublingExceedValues = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsRecalculateDoublingPositionsVisible
        {
            get => isRecalculateDoublingPositionsVisible;
            set
            {
                if (isRecalculateDoublingPositionsVisible == value) return;
                isRecalculateDoublingPositionsVisible = value;
                OnAutoPropertyChanged();
            }
        }

        public KnittingTechnology KnittingTechnology
        {
            get => knittingTechnology;
            set
            {
                if (knittingTechnology == value) return;
                knittingTechnology = value;
                OnAutoPropertyChanged();
            }
        }

        public string StartTitle => Translation[StartTitleTranslationKey].ToString();

        public string StartTitleTranslationKey
        {
            get => startTitleTranslationKey;
            set
            {
                if (startTitleTranslationKey == value) return;
                startTitleTranslationKey = value;
                OnPropertyChanged(() => StartTitle);
                OnAutoPropertyChanged();
            }
        }

        public void SetMachineConfiguration(IMcAttribClampItem clampConfiguration, CombType combType)
        {
            CombAndClampSettingsViewModel.SetMachineConfiguration(clampConfiguration, combType);
        }

        public ICombAndClampData GetCombAndClampData() => CombAndClampSettingsViewModel.GetCombAndClampData();

        public override void OnLanguageChanged()
        {
            OnPropertyChanged(() => StartTitle);
            CombAndClampSettingsViewModel.ChangeLanguage();
            StartKnittingActionSelectorViewModel.OnLanguageChanged();
            DoublingKnittingActionSelectorViewModel.OnLanguageChanged();
            InverseDoublingKnittingActionSelectorViewModel.OnLanguageChanged();
            base.OnLanguageChanged();
        }

        public override void Cleanup()
        {
            StartData.Changed -= OnStartDataChanged;
            StartKnittingActionSelectorViewModel.SelectionChanged -= OnStartKnittingElementChanged;
            StartKnittingActionSelectorViewModel.Cleanup();
            DoublingKnittingActionSelectorViewModel.SelectionChanged -= OnDoublingKnittingElementChanged;
            DoublingKnittingActionSelectorViewModel.Cleanup();
            InverseDoublingKnittingActionSelectorViewModel.SelectionChanged -= OnInverseDoublingKnittingElementChanged;
            InverseDoublingKnittingActionSelectorViewModel.Cleanup();
            CombAndClampSettingsViewModel.Cleanup();
            rowRangeMarkSelectionViewModel.Changed -= OnRowRangeMarkSelectionChanged;
            rowRangeMarkSelectionViewModel.Cleanup();
            base.Cleanup();
        }

        private KnittingActionSelectorViewModel CreateSelector(ModuleTypes? moduleType, Guid folderId, UnionKeKeyOrId keyOrId)
        {
            var selector = new KnittingActionSelectorViewModel(PatternProjectDataViewModel);
            if (moduleType.HasValue)
            {
                selector.AllowedKnittingElementTypes = new List<ModuleTypes> { moduleType.Value };
            }

            selector.SetFolderId(folderId, true, false);
            selector.KeyOrId = keyOrId;
            return selector;
        }

        /// <summary>
        /// The empty entry (null) stands for no start.
        /// </summary>
        private void OnStartKnittingElementChanged(object sender, UnionKeKeyOrId? e)
        {
            var keyOrId = e ?? new UnionKeKeyOrId();
            if (StartData.StartElementKeyOrId != keyOrId)
            {
                StartData.StartElementKeyOrId = keyOrId;
            }
        }

        private void OnDoublingKnittingElementChanged(object sender, UnionKeKeyOrId? e)
        {
            if (e != null && StartData.DoublingElementKeyOrId != e.Value)
            {
                StartData.DoublingElementKeyOrId = e.Value;
            }
        }

        private void OnInverseDoublingKnittingElementChanged(object sender, UnionKeKeyOrId? e)
        {
            if (e != null && StartData.InverseDoublingElementKeyOrId != e.Value)
            {
                StartData.InverseDoublingElementKeyOrId = e.Value;
            }
        }

        private void OnStartDataChanged(object sender, EventArgs<StartDataProperties> e)
        {
            // The data may change off the UI thread; the selectors and groups are bound.
            if (!ApplicationSettings.UIDispatcher.CheckAccess())
            {
                ApplicationSettings.UIDispatcher.BeginInvoke(new Action(() => OnStartDataChanged(sender, e)));
                return;
            }

            switch (e.Argument)
            {
                case StartDataProperties.StartElementKeyOrId:
                    StartKnittingActionSelectorViewModel.KeyOrId = StartData.StartElementKeyOrId;
                    UpdateStartRowRangeMarks();
                    break;
                case StartDataProperties.StartRowRangeMarkKeys:
                    rowRangeMarkSelectionViewModel.InitializeRowRangeMarks(StartData.StartRowRangeMarkKeys ?? Array.Empty<Key16>());
                    break;
                case StartDataProperties.DoublingElementKeyOrId:
                    DoublingKnittingActionSelectorViewModel.KeyOrId = StartData.DoublingElementKeyOrId;
                    break;
                case StartDataProperties.InverseDoublingElementKeyOrId:
                    InverseDoublingKnittingActionSelectorViewModel.KeyOrId = StartData.InverseDoublingElementKeyOrId;
                    break;
                case StartDataProperties.UseDoubling:
                    OnPropertyChanged(() => UseDoubling);
                    break;
                case StartDataProperties.UseInverseDoubling:
                    OnPropertyChanged(() => UseInverseDoubling);
                    break;
                case StartDataProperties.DesignHeightInRows:
                    OnPropertyChanged(() => DesignHeightInRows);
                    break;
                case StartDataProperties.DoublingWidthLeft:
                case StartDataProperties.DoublingWidthRight:
                case StartDataProperties.DoublingShapeOverlapWidthNarrowing:
                    OnPropertyChanged(() => HasValidationError);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the row range mark groups from the start element's module and selects the
        /// start data's keys in them. Without a start element (or one that is no module) there are
        /// no groups.
        /// </summary>
        private void UpdateStartRowRangeMarks()
        {
            isUpdatingRowRangeMarks = true;
            var module = StartData.StartElementKeyOrId.IsEmpty
                ? null
                : PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(StartData.StartElementKeyOrId) as IModuleViewModelBase;
            if (module?.ModuleData != null)
            {
                rowRangeMarkSelectionViewModel.ModuleData = module.ModuleData;
                rowRangeMarkSelectionViewModel.InitializeRowRangeMarks(StartData.StartRowRangeMarkKeys ?? Array.Empty<Key16>());
            }
            else
            {
                rowRangeMarkSelectionViewModel.Cleanup();
            }

            isUpdatingRowRangeMarks = false;
        }

        /// <summary>
        /// A selection made in a group becomes the start data's row range mark keys (the non-empty
        /// selections of all groups).
        /// </summary>
        private void OnRowRangeMarkSelectionChanged(object sender, EventArgs e)
        {
            if (isUpdatingRowRangeMarks) return;
            StartData.StartRowRangeMarkKeys = StartRowRangeMarks.Select(group => group.SelectedRowRangeMark)
                                                                .Where(key => !key.Equals(Key16.Empty))
                                                                .ToArray();
        }
    }
}
