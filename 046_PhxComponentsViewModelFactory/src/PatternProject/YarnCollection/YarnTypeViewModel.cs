/*
 * Presents one yarn type to the UI. It mirrors the data's plies as a list of plie view models and
 * owns child view models for stitch geometry and yarn colors. Its scalar settings write inside a
 * default-change transaction through UpdateYarn and skip values equal to the current one. Data
 * events come back through OnYarnTypeChanged and OnPlieCollectionChanged, which raise property
 * notifications. Where appearance is affected, they call UpdateBitmap, which invalidates the yarn
 * texture and tells listeners and the parent collection. Child plie view models report their own
 * changes through PlieChanged, PlieModelChanged and PlieStartChanged. ApplyPlieLayout places every
 * plie start evenly around the core after the plie order or rotation model changes and when a plie
 * is added or removed.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Common;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Data.PatternData.Yarn.Elements.PlieModels;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.PlieModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection
{
    public class YarnTypeViewModel : YarnElementViewModel, IYarnTypeViewModel
    {
        /// <summary>
        /// Two weak events: one for data property changes, one saying the preview bitmap is out of
        /// date.
        /// </summary>
        private readonly UiWeakEvent changedUiWeakEvent = new UiWeakEvent();
        private readonly UiWeakEvent bitmapChanged = new UiWeakEvent();

        public YarnTypeViewModel(YarnElementCollectionViewModel parentViewModel, IYarnTypeData yarnType) : base(parentViewModel, yarnType)
        {
            YarnTypeData = yarnType;
            // Data events are subscribed before the plie list exists. The plie view models are
            // then created in the data's order and numbered by UpdatePlieIndices.
            YarnTypeData.Changed += OnYarnTypeChanged;
            YarnTypeData.PliesCollectionChanged += OnPlieCollectionChanged;
            PlieItems = new ObservableCollection<IYarnPlieViewModel>();
            foreach (var plie in YarnTypeData.Plies)
            {
                var yarnPlieViewModel = new YarnPlieViewModel(this, plie);
                PlieItems.Add(yarnPlieViewModel);
            }

            // Read-only view over PlieItems, so adds and removes on PlieItems show through it.
            PlieCollection = new ReadOnlyObservableCollection<IYarnPlieViewModel>(PlieItems);
            UpdatePlieIndices();
            StitchGeometryViewModel = new StitchGeometryViewModel(parentViewModel, this, YarnTypeData.StitchGeometryData);
            StitchGeometryViewModel.Changed += OnStitchGeometryChanged;
            YarnColorCollectionViewModelInternal = new YarnColorCollectionViewModel(ParentViewModel, this, YarnTypeData.YarnColorCollectionData);
            YarnColorCollectionViewModelInternal.YarnColorCollectionChanged += OnYarnColorCollectionChanged;
        }
        public YarnColorCollectionViewModel YarnColorCollectionViewModelInternal { get; }

        private void OnYarnColorCollectionChanged(object sender, EventArgs e)
        {
            // Any change to the color collection counts as a visual change.
            UpdateBitmap();
        }

        public IYarnColorCollectionViewModel YarnColorCollectionViewModel => YarnColorCollectionViewModelInternal;

        public IStitchGeometryViewModel StitchGeometryViewModel { get; }

        public DataColor PreviewColor
        {
            get
            {
                return YarnTypeData.PreviewColor;
            }

            set
            {
                // An equal value opens no transaction. PropertyChanged for this and the other
                // settings is raised later, from OnYarnTypeChanged, once the data reports the
                // change.
                if (PreviewColor != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                        UpdateYarn(() =>
                        {
                            YarnTypeData.PreviewColor = value;
                        }));
                }
            }
        }

        public event EventHandler<EventArgs<YarnTypeDataProperties>> Changed
        {
            add { changedUiWeakEvent.Add(value); }
            remove { changedUiWeakEvent.Remove(value); }
        }

        public event EventHandler<EventArgs> BitmapChanged
        {
            add => bitmapChanged.Add(value);
            remove => bitmapChanged.Remove(value);
        }

        public ObservableCollection<IYarnPlieViewModel> PlieItems { get; }

        public IYarnTypeData YarnTypeData { get; private set; }

        public PlieOrderModel PlieOrderModel
        {
            get
            {
                return YarnTypeData.PlieOrderModel;
            }

            set
            {
                if (PlieOrderModel != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                        UpdateYarn(() =>
                        {
                            YarnTypeData.PlieOrderModel = value;
                            // The layout is recomputed inside the same UpdateYarn call, so the new
                            // order and the new radii, distances and angles are written as one
                            // change.
                            ApplyPlieLayout();
                        }));
                }
            }
        }

        public ReadOnlyObservableCollection<IYarnPlieViewModel> PlieCollection { get; }

        public int YarnRotation
        {
            get
            {
                return YarnTypeData.YarnRotation;
            }

            set
            {
                if (YarnRotation != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                        UpdateYarn(() =>
                        {
                            YarnTypeData.YarnRotation = value;
                        }));
                }
            }
        }

        public bool UsePreviewColorTable
        {
            get
            {
                return YarnTypeData.UsePreviewColorTable;
            }

            set
            {
                if (UsePreviewColorTable != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                        UpdateYarn(() =>
                        {
                            YarnTypeData.UsePreviewColorTable = value;
                        }));
                }
            }
        }

        public bool InvertRotationDirection
        {
            get
            {
                return YarnTypeData.InvertRotationDirection;
            }

            set
            {
                if (InvertRotationDirection != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                        UpdateYarn(() =>
                        {
                            YarnTypeData.InvertRotationDirection = value;
                        }));
                }
            }
        }

        /// <summary>
        /// ApplyPlieLayout reads PlieCollection, so the new plie is placed only if its view model
        /// already exists. OnPlieCollectionChanged creates it when the data reports Added.
        /// </summary>
        public void AddNewPlie()
        {
            TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                UpdateYarn(() =>
                {
                    var plieData = YarnTypeData.CreateNewYarnPlie();
                    plieData.InitDefaults();
                    YarnTypeData.AddYarnPlie(plieData);
                    ApplyPlieLayout();
                }));
        }

        public void RemovePlie(IYarnPlieViewModel yarnPlieViewModel)
        {
            TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                UpdateYarn(() =>
                {
                    // The data plie is found through the view model's Plie. The view model itself
                    // is dropped by OnPlieCollectionChanged when the data reports Removed.
                    YarnTypeData.RemoveYarnPlie(yarnPlieViewModel.Plie);
                    ApplyPlieLayout();
                }));
        }

        public YarnRotationModel YarnRotationModel
        {
            get
            {
                return YarnTypeData.YarnRotationModel;
            }

            set
            {
                if (YarnRotationModel != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                        UpdateYarn(() =>
                        {
                            YarnTypeData.YarnRotationModel = value;
                            // As with the plie order, a new rotation model triggers a layout pass
                            // in the same call.
                            ApplyPlieLayout();
                        }));
                }
            }
        }

        public YarnQualityUnit WeightUnit
        {
            get
            {
                return YarnTypeData.WeightUnit;
            }

            set
            {
                if (WeightUnit != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                        UpdateYarn(() =>
                       {
                           YarnTypeData.WeightUnit = value;
                       }));
                }
            }
        }

        public double Weight
        {
            get
            {
                return YarnTypeData.Weight;
            }

            set
            {
                // Any difference larger than the smallest positive double counts as a change.
                if (Math.Abs(Weight - value) > double.Epsilon)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                        UpdateYarn(() =>
                       {
                           YarnTypeData.Weight = value;
                       }));
                }
            }
        }

        /// <summary>
        /// Shown as a percent of the stored value: a stored 0.3 reads as 30, and setting 45 stores
        /// 0.45. The change check compares percent values.
        /// </summary>
        public float CoreRadius
        {
            get
            {
                return YarnTypeData.CoreRadius * 100.0f;
            }

            set
            {
                if (Math.Abs(CoreRadius - value) > float.Epsilon)
                {
                    var val = value / 100.0f;

                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                        UpdateYarn(() =>
                       {
                           YarnTypeData.CoreRadius = val;
                       }));
                }
            }
        }

        /// <summary>
        /// Each read calls the thumbnail generator with the current data.
        /// </summary>
        public override BitmapSource LargePreview => LargeThumbnailGenerator.CreateBitmapSource(YarnTypeData, -1);

        public override void Cleanup()
        {
            // YarnTypeData is set to null below, so on a second call this block is skipped. After
            // Cleanup, members that read YarnTypeData cannot be used.
            if (YarnTypeData != null)
            {
                YarnTypeData.Changed -= OnYarnTypeChanged;
                YarnTypeData.PliesCollectionChanged -= OnPlieCollectionChanged;

                foreach (var item in PlieItems)
                {
                    ((YarnPlieViewModel)item).Cleanup();
                }

                YarnTypeData = null;
            }

            if (StitchGeometryViewModel != null)
            {
                ((StitchGeometryViewModel)StitchGeometryViewModel)?.Cleanup();
                StitchGeometryViewModel.Changed -= OnStitchGeometryChanged;
            }

            if (YarnColorCollectionViewModel != null)
            {
                ((YarnColorCollectionViewModel)YarnColorCollectionViewModel).YarnColorCollectionChanged -=
                    OnYarnColorCollectionChanged;
                ((YarnColorCollectionViewModel)YarnColorCollectionViewModel).Cleanup();
            }

            YarnTypeData = null;
        }

        public void PlieChanged(YarnPlieViewModel yarnPlieViewModel, YarnPlieDataProperties argument)
        {
            if (false /* argument == YarnPlieDataProperties.Depth: other version */)
            {
                UpdateBitmap();
            }
        }

        protected void UpdateBitmap()
        {
            // The texture is invalidated before any listener is told. The local listeners hear
            // first, then the parent collection.
            YarnTextureCoordinator.InvalidateYarnTexture(this);
            bitmapChanged.FireEvent(this, EventArgs.Empty);
            ParentViewModel?.FireBitmapChangedEvent(this);
        }

        /// <summary>
        /// Only plies currently in Standard mode are considered. Properties outside the listed
        /// cases do not redraw.
        /// </summary>
        public void PlieModelChanged(
            YarnPlieViewModel yarnPlieViewModel, YarnPlieModelStandardDataProperties changedProperty)
        {
            if (yarnPlieViewModel.PlieModel != PlieModelKind.Standard)
            {
                return;
            }

            switch (changedProperty)
            {
                // case YarnPlieModelStandardDataProperties.FibreOrientationAngle: (other version)
                // case YarnPlieModelStandardDataProperties.LayingAngle: (other version)
                // case YarnPlieModelStandardDataProperties.LogarithmicConeFactor: (other version)
                case YarnPlieModelStandardDataProperties.NumberOfLines:
                case YarnPlieModelStandardDataProperties.CenterDistance:
                case YarnPlieModelStandardDataProperties.RadiusMax:
                // case YarnPlieModelStandardDataProperties.CenterConeSlope: (other version)
                case YarnPlieModelStandardDataProperties.Randomness:
                    UpdateBitmap();
                    break;
            }
        }

        /// <summary>
        /// Ignored unless the reporting plie is in Rope mode. Each listed rope property triggers a
        /// redraw.
        /// </summary>
        public void PlieModelChanged(
            YarnPlieViewModel yarnPlieViewModel, YarnPlieModelRopeDataProperties changedProperty)
        {
            if (yarnPlieViewModel.PlieModel != PlieModelKind.Rope)
            {
                return;
            }

            switch (changedProperty)
            {
                case YarnPlieModelRopeDataProperties.FibreThickness:
                case YarnPlieModelRopeDataProperties.CenterDistance:
                case YarnPlieModelRopeDataProperties.Radius:
                case YarnPlieModelRopeDataProperties.FibreRotationPerTotalTexture:
                case YarnPlieModelRopeDataProperties.NumberOfLines:
                case YarnPlieModelRopeDataProperties.InvertRotationDirection:
                    UpdateBitmap();
                    break;
            }
        }

        /// <summary>
        /// Any change to a plie's start collection redraws, whatever its kind.
        /// </summary>
        public void PlieChanged(
            YarnPlieViewModel yarnPlieViewModel, YarnPlieDataStartsCollectionChangeType eFirstArgument)
        {
            UpdateBitmap();
        }

        public void PlieStartChanged(
            YarnPlieViewModel yarnPlieViewModel,
            PlieParameter.PlieStartParameterViewModel plieStartParameterViewModel)
        {
            // Every change to a start parameter redraws.
            UpdateBitmap();
        }

        internal void ExchangeData()
        {
            UpdateBitmap();
        }

        /// <summary>
        /// The helper runs the action and returns the keys of the yarns it changed. With a parent
        /// collection, all of those bitmaps are refreshed there. Without one, only this yarn's
        /// preview is refreshed, and only if its key is in the returned set; a null set refreshes
        /// nothing.
        /// </summary>
        internal override void UpdateYarn(Action action)
        {
            var changedYarns = YarnTextureHelper.HandleTransactionAndGetChangedYarns(
                YarnTextureCoordinator, action);

            if (ParentViewModel != null)
            {
                ParentViewModel.UpdateYarnBitmaps(changedYarns);
            }
            else if (changedYarns != null && changedYarns.Contains(YarnKey))
            {
                UpdatePreview();
            }
        }

        /// <summary>
        /// This spreads every start of every plie evenly around the core. Each layout slot i is
        /// assigned to the pair (plies[i], starts[i]). (Another version's Loop rotation model kept its layout
        /// untouched; there is none here.)
        /// </summary>
        internal void ApplyPlieLayout()
        {
            if (false /* YarnRotationModel == YarnRotationModel.Loop: other version */)
            {
                return;
            }

            // The layout has one slot per plie start across all plies, so both index arrays have
            // exactly as many entries as there are starts.
            var layout = CalculateLayout();
            var plies = new int[layout.Count];
            var starts = new int[layout.Count];
            // Sequential (ply by ply) fills consecutive slots with all starts of one plie before moving to the
            // next plie. For example, plies with 2 and 1 starts give (0,0), (0,1), (1,0).
            if (PlieOrderModel == PlieOrderModel.Sequential)
            {
                // The counter ends at the total start count, matching the slot count.
                var counter = 0;
                for (var i = 0; i < PlieCollection.Count; ++i)
                {
                    var item = PlieCollection[i];
                    for (var j = 0; j < item.PlieStartCollection.Count; ++j)
                    {
                        plies[counter] = i;
                        starts[counter] = j;
                        ++counter;
                    }
                }
            }
            else if (PlieOrderModel == PlieOrderModel.Interleaved)
            {
                // Interleaved (start by start) deals slots round-robin across the plies, skipping any plie whose
                // starts are used up. With 2 and 1 starts this gives (0,0), (1,0), (0,1).
                var pliePointer = 0;
                // Holds, for each plie, the index of its next unused start.
                var startPointer = new List<int>();
                for (var i = 0; i < PlieCollection.Count; ++i)
                {
                    startPointer.Add(0);
                }

                for (var i = 0; i < startPointer.Count; ++i)
                {
                    startPointer[i] = 0;
                }

                var counter = 0;
                while (true)
                {
                    plies[counter] = pliePointer;
                    starts[counter] = startPointer[pliePointer];
                    // The loop stops right after the last slot is filled, before pointers move.
                    // The search below therefore never runs once every start is used.
                    if (counter + 1 == layout.Count)
                    {
                        break;
                    }

                    ++startPointer[pliePointer];
                    ++pliePointer;
                    if (pliePointer >= PlieCollection.Count)
                    {
                        pliePointer = 0;
                    }

                    // Skips plies whose starts are all used. While slots remain unfilled, at least
                    // one plie still has a spare start, so this loop ends.
                    while (PlieCollection[pliePointer].PlieStartCollection.Count <= startPointer[pliePointer])
                    {
                        ++pliePointer;
                        if (pliePointer >= PlieCollection.Count)
                        {
                            pliePointer = 0;
                        }
                    }

                    ++counter;
                }
            }

            for (var i = 0; i < plies.Length; ++i)
            {
                // Slot i sets the radius of plie plies[i] and the distance and angle of its start
                // starts[i]. The writes go through the view model setters, so each one follows
                // their transaction and UpdateYarn path inside the caller's UpdateYarn.
                var plie = PlieCollection[plies[i]];
                switch (plie.PlieModel)
                {
                    case PlieModelKind.Standard:
                        plie.YarnPlieModelStandardViewModel.RadiusMax = layout[i].radius;
                        break;
                    case PlieModelKind.Rope:
                        // Plies in any other model keep their radius, but their start is still
                        // positioned below.
                        plie.YarnPlieModelRopeViewModel.Radius = layout[i].radius;
                        break;
                    // case PlieModelKind.Filament: (other version)
                    //     // do nothing
                    //     break;
                }

                var start = plie.PlieStartCollection[starts[i]];
                start.CenterDistance = layout[i].centerDistance;
                start.StartAngle = layout[i].startAngle;
            }
        }

        /// <summary>
        /// One layout slot: the plie radius, the start angle in radians, and the distance from the
        /// yarn center. All are on a scale where a single start fills radius 1.
        /// </summary>
        private sealed class YarnPlieLayoutInformation
        {
            public float radius;
            public float startAngle;
            public float centerDistance;
        }

        /// <summary>
        /// N is the total number of starts across plies. For zero, one or two starts, fixed values
        /// are returned. Two starts are a special case because the general formula divides by 1 -
        /// sin(π/N), which is zero when N is 2.
        /// </summary>
        private List<YarnPlieLayoutInformation> CalculateLayout()
        {
            var res = new List<YarnPlieLayoutInformation>();

            var numberOfPliesAndStarts = 0;
            for (var i = 0; i < PlieCollection.Count; ++i)
            {
                numberOfPliesAndStarts += PlieCollection[i].PlieStartCollection.Count;
            }

            if (numberOfPliesAndStarts == 0)
            {
                return res;
            }

            if (numberOfPliesAndStarts == 1)
            {
                // A single start sits centered and fills the whole radius.
                res.Add(new YarnPlieLayoutInformation { radius = 1.0f, startAngle = 0.0f, centerDistance = 0.0f });
                return res;
            }

            if (numberOfPliesAndStarts == 2)
            {
                res.Add(new YarnPlieLayoutInformation { radius = 0.5f, startAngle = 0.0f, centerDistance = 0.5f});
                res.Add(new YarnPlieLayoutInformation { radius = 0.5f, startAngle = (float)Math.PI, centerDistance = 0.5f});
                return res;
            }

            // For N of 3 or more, the angular step is 2π/N and s = sin(π/N). The remaining lines
            // reduce to radius s/(1+s) and center distance 1/(1+s). Each circle then touches its
            // two neighbours and the outer circle of radius 1.
            var spaceFilledByOnePly = 2.0f * (float)Math.PI / numberOfPliesAndStarts;
            var spaceFilledBySemicircle = (float)Math.Sin(spaceFilledByOnePly / 2f);
            var consumedMaxRadiusFactorPerPly = spaceFilledBySemicircle / (1f - spaceFilledBySemicircle) * 1f;
            var normalRadiusRelativeToMax = 1f / (1f + 2f * consumedMaxRadiusFactorPerPly);
            var normalRadius = consumedMaxRadiusFactorPerPly * normalRadiusRelativeToMax;
            // Example for N = 3: s is about 0.866, the radius about 0.464 and the distance about
            // 0.536. For N = 4: radius about 0.414, distance about 0.586.
            var normalCenterDistance = 1f - normalRadius;

            for (var i = 0; i < numberOfPliesAndStarts; ++i)
            {
                // Angles start at 0 and step evenly, so slot i sits at i·2π/N.
                res.Add(new YarnPlieLayoutInformation 
                { 
                    radius = normalRadius, 
                    startAngle = i * spaceFilledByOnePly, 
                    centerDistance = normalCenterDistance
                });
            }

            return res;
        }
        private void OnYarnTypeChanged(object sender, EventArgs<YarnTypeDataProperties> e)
        {
            // Weight and its unit only refresh bindings. Every other listed property also redraws
            // the bitmap.
            switch (e.Argument)
            {
                case YarnTypeDataProperties.YarnRotation:
                    OnPropertyChanged(() => YarnRotation);
                    UpdateBitmap();
                    break;
                case YarnTypeDataProperties.UsePreviewColorTable:
                    OnPropertyChanged(() => UsePreviewColorTable);
                    UpdateBitmap();
                    break;
                case YarnTypeDataProperties.YarnRotationModel:
                    OnPropertyChanged(() => YarnRotationModel);
                    UpdateBitmap();
                    break;
                case YarnTypeDataProperties.InvertRotationDirection:
                    OnPropertyChanged(() => InvertRotationDirection);
                    UpdateBitmap();
                    break;
                case YarnTypeDataProperties.PlieOrderModel:
                    OnPropertyChanged(() => PlieOrderModel);
                    UpdateBitmap();
                    break;
                case YarnTypeDataProperties.CoreRadius:
                    OnPropertyChanged(() => CoreRadius);
                    UpdateBitmap();
                    break;
                case YarnTypeDataProperties.WeightUnit:
                    OnPropertyChanged(() => WeightUnit);
                    break;
                case YarnTypeDataProperties.Weight:
                    OnPropertyChanged(() => Weight);
                    break;
                case YarnTypeDataProperties.PreviewColor:
                    OnPropertyChanged(() => PreviewColor);
                    UpdateBitmap();
                    break;
            }

            // Listeners hear every property, including values that match no case above.
            changedUiWeakEvent.FireEvent(this, new EventArgs<YarnTypeDataProperties>(e.Argument));
        }

        private void OnPlieCollectionChanged(
            object sender, EventArgs<YarnTypeDataPliesCollectionChangeType, IYarnPlieData> e)
        {
            switch (e.FirstArgument)
            {
                case YarnTypeDataPliesCollectionChangeType.Added:
                    // The new view model is appended with an index equal to the count before
                    // adding. UpdatePlieIndices below renumbers it by its position in the data.
                    var yarnPlieViewModel =
                        new YarnPlieViewModel(this, e.SecondArgument) { Index = PlieItems.Count };
                    PlieItems.Add(yarnPlieViewModel);
                    break;
                case YarnTypeDataPliesCollectionChangeType.Removed:
                    var foundViewModel =
                        PlieItems.FirstOrDefault(itm => itm.Plie == e.SecondArgument);
                    if (foundViewModel != null)
                    {
                        ((YarnPlieViewModel)foundViewModel).Cleanup();
                        PlieItems.Remove(foundViewModel);
                    }

                    break;
            }

            // Any change type renumbers the plies and redraws the bitmap.
            UpdatePlieIndices();
            UpdateBitmap();
        }

        private void OnStitchGeometryChanged(object sender, EventArgs<StitchGeometryDataProperties> e)
        {
            switch (e.Argument)
            {
                // case StitchGeometryDataProperties.Normalized: (other version)
                // case StitchGeometryDataProperties.TexCreationMode:
                // case StitchGeometryDataProperties.ChainNumberOfPoints:
                // case StitchGeometryDataProperties.ChainMutation:
                // case StitchGeometryDataProperties.ChainPathWidth:
                // case StitchGeometryDataProperties.ChainLoopHeight:
                // case StitchGeometryDataProperties.ChainLoopWidth:
                //     UpdateBitmap();
                //     return;
                // A switch to or from the default geometry is also reported to the parent, because
                // that changes which geometry model applies.
                // case StitchGeometryDataProperties.UseDefaultGeometry: (other version)
                //     ParentViewModel?.FireStitchGeometryModelChangedEvent(this);
                //     UpdateBitmap();
                //     return;
            }
        }

        private void UpdatePlieIndices()
        {
            // Each plie's Index follows its position in YarnTypeData.Plies, not its position in
            // PlieItems. A view model with no matching data plie keeps its old index. Each data
            // plie costs one linear search of PlieItems.
            for (var i = 0; i < YarnTypeData.Plies.Count; ++i)
            {
                var plieViewModel = PlieItems.FirstOrDefault(itm => itm.Plie == YarnTypeData.Plies[i]) as YarnPlieViewModel;
                if (plieViewModel != null)
                {
                    plieViewModel.Index = i;
                }
            }
        }
    }
}
