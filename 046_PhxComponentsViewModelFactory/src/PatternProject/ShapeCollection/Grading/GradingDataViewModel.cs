/*
 * Builds the view model tree for a shape collection's grading data. The constructor creates nine
 * table view models, one for each grading table in the model. Three further child view models and
 * the selected shape size are created or looked up lazily on first read and cached in fields.
 * Cleanup and ChangeLanguage pass down to every table and to whichever lazy children already
 * exist. Model Changed events come back out as ItemChanged, and a change of the selected shape
 * size id also clears the cached shape size lookup.
 */
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.StitchDensity;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading
{
    public class GradingDataViewModel : RepositoryBindingBase, IGradingDataViewModel
    {
        /// <summary>
        /// Listeners added through ItemChanged are held here and cleared in Cleanup.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
        /// <summary>
        /// These four fields stay null until their property is first read; Cleanup sets them back
        /// to null.
        /// </summary>
        private GradingConfigurationViewModel gradingConfigurationViewModel;
        private GradingDefinitionViewModel gradingDefinitionViewModel;
        private GradingPropertiesDataViewModel gradingPropertiesDataViewModel;
        /// <summary>
        /// Holds the result of searching the parent's ShapeSizeCollection for SelectedShapeSizeId;
        /// OnGradingDataChanged clears it when the id changes.
        /// </summary>
        private IShapeSizeDataViewModel selectedShapeSizeDataViewModel;

        public GradingDataViewModel(ShapeCollectionViewModel parentViewModel, IGradingData gradingData)
        {
            ParentViewModel = parentViewModel;
            GradingData = gradingData;

            // Cleanup removes this handler; until then the model keeps this view model reachable.
            GradingData.Changed += OnGradingDataChanged;

            // Each table view model gets this object as its parent and the matching table from
            // GradingData. They are created once and never replaced, so Cleanup and ChangeLanguage
            // can cast them back to their concrete types.
            TableMeasurementViewModel = new TableMeasurementViewModel(this, GradingData.TableMeasurement);
            TableFormulaViewModel = new TableFormulaViewModel(this, GradingData.TableFormula);
            TableDimensioningViewModel = new TableDimensioningViewModel(this, GradingData.TableDimensioning);
            TableFabricPieceViewModel = new TableFabricPieceViewModel(this, GradingData.TableFabricPiece);
            TableGradingPointViewModel = new TableGradingPointViewModel(this, GradingData.TableGradingPoint);
            TableGradingPointGroupingViewModel = new TableGradingPointGroupingViewModel(this, GradingData.TableGradingPointGrouping);
            TableStitchDensityViewModel = new TableStitchDensityViewModel(this, GradingData.TableStitchDensity);
            TableControlDimensioningViewModel = new TableControlDimensioningViewModel(this, GradingData.TableControlDimensioning);
            TableKnittingRangeViewModel = new TableKnittingRangeViewModel(this, GradingData.TableKnittingRange);
        }

        internal ShapeCollectionViewModel ParentViewModel { get; }

        /// <summary>
        /// The child is built on first read. If Cleanup has set the field to null, the next read
        /// builds a new child instead of returning the cleaned one.
        /// </summary>
        public IGradingConfigurationViewModel GradingConfigurationViewModel =>
            gradingConfigurationViewModel ?? (gradingConfigurationViewModel = new GradingConfigurationViewModel(this, GradingData.GradingConfiguration));

        public IGradingData GradingData { get; }

        public IGradingDefinitionViewModel GradingDefinitionViewModel =>
            gradingDefinitionViewModel ?? (gradingDefinitionViewModel = new GradingDefinitionViewModel(this, GradingData.GradingDefinition));

        public IGradingPropertiesDataViewModel GradingPropertiesDataViewModel =>
            gradingPropertiesDataViewModel ?? (gradingPropertiesDataViewModel = new GradingPropertiesDataViewModel(this, GradingData.GradingProperties));

        /// <summary>
        /// FirstOrDefault gives null when no size has the selected id. A null result is not cached,
        /// so every read repeats the search until a matching size exists.
        /// </summary>
        public IShapeSizeDataViewModel SelectedShapeSizeDataViewModel =>
            selectedShapeSizeDataViewModel ??
            (selectedShapeSizeDataViewModel = ParentViewModel.ShapeSizeCollection.FirstOrDefault(itm => itm.Id == SelectedShapeSizeId));

        public Guid SelectedShapeSizeId
        {
            get
            {
                return GradingData.SelectedShapeSizeId;
            }
            set
            {
                // Assigning the current id returns before any transaction is opened.
                if (SelectedShapeSizeId == value)
                {
                    return;
                }

                // The selection is recorded as a plain value change, as the other item view models
                // record theirs.
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                                                        () => GradingData.SelectedShapeSizeId = value);
            }
        }

        /// <summary>
        /// Exposes the same parent object through its interface type.
        /// </summary>
        public IShapeCollectionViewModel ShapeCollectionViewModel => ParentViewModel;

        public ITableControlDimensioningViewModel TableControlDimensioningViewModel { get; }
        public ITableDimensioningViewModel TableDimensioningViewModel { get; }
        public ITableFabricPieceViewModel TableFabricPieceViewModel { get; }
        public ITableFormulaViewModel TableFormulaViewModel { get; }
        public ITableGradingPointViewModel TableGradingPointViewModel { get; }
        public ITableGradingPointGroupingViewModel TableGradingPointGroupingViewModel { get; }
        public ITableKnittingRangeViewModel TableKnittingRangeViewModel { get; }
        public ITableMeasurementViewModel TableMeasurementViewModel { get; }
        public ITableStitchDensityViewModel TableStitchDensityViewModel { get; }

        public event EventHandler<EventArgs<GradingDataProperties>> ItemChanged
        {
            add
            {
                itemChangedUiWeakEvent.Add(value);
            }
            remove
            {
                itemChangedUiWeakEvent.Remove(value);
            }
        }

        /// <summary>
        /// Unsubscribing first stops model changes from reaching OnGradingDataChanged while the
        /// children are torn down.
        /// </summary>
        public override void Cleanup()
        {
            GradingData.Changed -= OnGradingDataChanged;
            // The null-conditional calls skip lazy children that were never read. The table casts
            // that follow cannot fail, because the constructor always creates those exact concrete
            // types.
            gradingDefinitionViewModel?.Cleanup();
            gradingPropertiesDataViewModel?.Cleanup();
            gradingConfigurationViewModel?.Cleanup();
            ((TableMeasurementViewModel)TableMeasurementViewModel).Cleanup();
            ((TableFormulaViewModel)TableFormulaViewModel).Cleanup();
            ((TableDimensioningViewModel)TableDimensioningViewModel).Cleanup();
            ((TableFabricPieceViewModel)TableFabricPieceViewModel).Cleanup();
            ((TableGradingPointViewModel)TableGradingPointViewModel).Cleanup();
            ((TableGradingPointGroupingViewModel)TableGradingPointGroupingViewModel).Cleanup();
            ((TableStitchDensityViewModel)TableStitchDensityViewModel).Cleanup();
            ((TableControlDimensioningViewModel)TableControlDimensioningViewModel).Cleanup();
            ((TableKnittingRangeViewModel)TableKnittingRangeViewModel).Cleanup();

            // Clearing the caches makes any later read build or look up fresh objects rather than
            // returning cleaned-up ones.
            gradingDefinitionViewModel = null;
            gradingPropertiesDataViewModel = null;
            gradingConfigurationViewModel = null;
            selectedShapeSizeDataViewModel = null;

            // Listeners are cleared last, after every child has been cleaned up.
            itemChangedUiWeakEvent.Clear();
        }

        public override void ChangeLanguage()
        {
            // Lazy children that were never built are skipped; when they are built later, they
            // start with the current language.
            gradingDefinitionViewModel?.ChangeLanguage();
            gradingPropertiesDataViewModel?.ChangeLanguage();
            gradingConfigurationViewModel?.ChangeLanguage();
            ((TableMeasurementViewModel)TableMeasurementViewModel).ChangeLanguage();
            ((TableFormulaViewModel)TableFormulaViewModel).ChangeLanguage();
            ((TableDimensioningViewModel)TableDimensioningViewModel).ChangeLanguage();
            ((TableFabricPieceViewModel)TableFabricPieceViewModel).ChangeLanguage();
            ((TableGradingPointViewModel)TableGradingPointViewModel).ChangeLanguage();
            ((TableGradingPointGroupingViewModel)TableGradingPointGroupingViewModel).ChangeLanguage();
            ((TableStitchDensityViewModel)TableStitchDensityViewModel).ChangeLanguage();
            ((TableControlDimensioningViewModel)TableControlDimensioningViewModel).ChangeLanguage();
            ((TableKnittingRangeViewModel)TableKnittingRangeViewModel).ChangeLanguage();

            // This object's own Translation is re-notified after all children have switched.
            OnPropertyChanged(() => Translation);
        }

        private void OnGradingDataChanged(object sender, EventArgs<GradingDataProperties> e)
        {
            // SelectedShapeSizeId is the only property that gets its own notification here; every
            // other argument is just forwarded.
            if (e.Argument == GradingDataProperties.SelectedShapeSizeId)
            {
                OnPropertyChanged(() => SelectedShapeSizeId);
                // The cache is cleared before the next notification, so a binding that re-reads
                // SelectedShapeSizeDataViewModel in response searches again with the new id
                // instead of getting the old size.
                selectedShapeSizeDataViewModel = null;
                OnPropertyChanged(() => SelectedShapeSizeDataViewModel);
            }

            // Listeners receive a new args object that carries the same argument, with this view
            // model as the sender.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<GradingDataProperties>(e.Argument));
        }
    }
}
