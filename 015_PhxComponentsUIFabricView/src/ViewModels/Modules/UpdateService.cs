/*
 * Keeps the native fabric view and its rendering in step with the pattern data exposed by the
 * surrounding view models. Init runs the native initialization inside a progress-bar process and
 * derives the view-model flags from its result. FabricViewIsReady then subscribes handlers to the
 * expanded state, the stitch density, stitch length, color and yarn-to-color tables, the
 * single-pattern data, the grading properties and the yarn elements, and Cleanup removes those
 * subscriptions again. Each handler filters its event down to the properties that matter and
 * forwards the change to a native update call. It then invalidates the transformation handler, the
 * DirectX wrapper or both, so the view is redrawn. CurrentState remembers which expanded state was
 * subscribed, so that exactly that object is unhooked later.
 */
using System;

using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Registries.SystemRegistry;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using Phx.Components.Native.Rendering.DirectX.DirectXFramework;
using Phx.Components.Native.Types;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.Dialogs.Common.ProgressBar;
using Phx.Components.UI.FabricView.Rendering;
using Phx.Components.UI.FabricView.Tables.ViewModels;
using Phx.Components.UI.FabricView.ViewModels.Grading;
using Phx.Components.UI.FabricView.ViewModels.Needles;
using Phx.Components.UI.RasterViews.Interactivity;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnToColorAssignmentRef;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;
using Phx.Plugins.Common;

namespace Phx.Components.UI.FabricView.ViewModels.Modules;

/// <summary>
/// Apart from CurrentState it keeps no data of its own; every handler reads through
/// FabricViewViewModel, so that view model's tables and state must be reachable whenever an attach,
/// detach or handler runs.
/// </summary>
public class UpdateService
{
    public UpdateService(FabricViewViewModel fabricViewViewModelBase)
    {
        FabricViewViewModel = fabricViewViewModelBase;
    }

    public FabricViewViewModel FabricViewViewModel { get; }
    /// <summary>
    /// Set only by AttachToExpandedState and reset to null by DetachToState; it stays null when the
    /// state is not expanded, and then no state subscription exists.
    /// </summary>
    public ISinglePatternStateDataBase CurrentState { get; private set; }

    /// <summary>
    /// Both lambdas go to the progress-bar service under the OpenFabricView process: the first does
    /// the initialization work, the second reports the native progress as a (current, total) pair.
    /// </summary>
    public void Init(ISinglePatternStateDataBase stateData, DisplayParameterCpp startUpDisplayOption)
    {
        // These locals are captured by the progress lambda and passed by ref, so each time that
        // lambda runs the native call overwrites them and the returned tuple carries the latest
        // values.
        double currentProgress = 0;
        int    totalProgress   = 0;
        
        IApplicationService service = DependencyInjectionFactory.GetInstance<IApplicationService>();
        service.ProcessProgressBarService.StartProgress(
            ProcessName.OpenFabricView,
            SubProcesses_OpenFabricView.InitAndReadData,
            () =>
            {
                // Native initialization has to come first, because the dropped-pattern and
                // needle-count flags read next are queried from the native view after it has
                // processed stateData.
                FabricViewViewModel.FabricViewCpp.Init(stateData, startUpDisplayOption);
                FabricViewViewModel.IsPatternDropped      = FabricViewViewModel.FabricViewCpp.GetIsPatternDropped();
                FabricViewViewModel.HasPatternToManyNeedles = FabricViewViewModel.FabricViewCpp.GetHasPatternToManyNeedles();
                // Seeds the transformation handler's cm flag from the current grading input unit;
                // later unit changes refresh it through UpdateStitchDensity.
                UpdateStitchDensityInputUnit();
                // Computes HasMissingColorCombination once at start;
                // OnTableYarnToColorAssignmentItemChanged runs it again whenever a yarn reference
                // changes.
                CheckCorruptYarnData();
            },
            () =>
            {
                FabricViewViewModel.FabricViewCpp.GetProgressbarValues(
                    ref currentProgress,
                    ref totalProgress);
                return (currentProgress, totalProgress);
            });       
    }
    
    /// <summary>
    /// Recomputes HasMissingColorCombination from scratch: it ends true when at least one used
    /// yarn-to-color assignment points at a yarn texture or yarn type whose color collection
    /// reports the combination for that yarn key as invalid. For example, with one item holding
    /// YarnKey.Empty, one unused item and one used item whose collection returns false, only the
    /// third is checked and the flag ends true.
    /// </summary>
    private void CheckCorruptYarnData()
    {
        IYarnElementCollectionViewModel yarnElementCollectionViewModel    = FabricViewViewModel.PatternProjectDataViewModel.YarnElementCollectionViewModel;
        ITableYarnToColorAssignmentViewModel tableYarnToColorAssignmentViewModel = FabricViewViewModel.PatternProjectDataViewModel.TableYarnToColorAssignmentViewModel;

        // Reset first because the method runs again after edits; without it a combination that has
        // become valid would leave the flag stuck at true.
        FabricViewViewModel.HasMissingColorCombination = false;
        
        foreach (ITableItemYarnToColorAssignmentViewModel colorAssignmentViewModels in tableYarnToColorAssignmentViewModel.Items)
        {
            // Assignments without a yarn reference are skipped, so they can never raise the flag.
            if (colorAssignmentViewModels.YarnReferenceKey == YarnKey.Empty)
            {
                continue;
            }
            
            // Only assignments the pattern actually uses count; usage is looked up by the
            // assignment's own Key, not by its yarn key.
            if (FabricViewViewModel.StateData.UsedInformation.IsTableKeyUsed(TableKind.YarnToColorAssignment, colorAssignmentViewModels.Key))
            {
                IYarnElementViewModel yarnElementViewModel = yarnElementCollectionViewModel.GetYarnElementViewModel(colorAssignmentViewModels.YarnReferenceKey);

                // A yarn key with no matching yarn element is passed over rather than counted as a
                // missing combination.
                if (yarnElementViewModel != null)
                {
                    IYarnColorCollectionViewModel colorCollection = null;
                    // Only textures and types supply a color collection; any other element kind
                    // leaves colorCollection null and is skipped by the check below.
                    switch (yarnElementViewModel)
                    {
                        case IYarnTextureViewModel yarnTexture:
                            colorCollection = yarnTexture.YarnColorCollectionViewModel;
                            break;
                        case IYarnTypeViewModel type:
                            colorCollection = type.YarnColorCollectionViewModel;
                            break;
                    }

                    // The flag is only ever raised inside the loop, so one invalid item is enough
                    // and later valid items do not clear it.
                    if (colorCollection != null && !colorCollection.GetIsColorCombinationValidByYarnKey(colorAssignmentViewModels.YarnReferenceKey))
                    {
                        FabricViewViewModel.HasMissingColorCombination = true;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Unhooks what FabricViewIsReady hooked; the state detach goes through CurrentState, so it
    /// unhooks only an expanded state that was actually attached.
    /// </summary>
    internal void Cleanup()
    {
        DetachToState();
        DetachToStitchDensityTable();
        DetachToStitchLengthTable();
        DetachToSinglePattern();
        DetachToColorTable();
        DetachToGradingProperties();
        DetachToYarnToColorTable();
        DetachToYarnElements();
    }

    /// <summary>
    /// Subscribes the change handlers once the view is ready; Cleanup undoes each subscription made
    /// here.
    /// </summary>
    internal void FabricViewIsReady()
    {
        // Only an expanded state is observed; for other kinds CurrentState stays null and state
        // changes never reach UpdateStatData.
        if (FabricViewViewModel.StateData.StateKind == StateKind.Expanded)
        {
            // The as-cast yields null if the object does not implement IExpandedStateData, and
            // AttachToExpandedState then attaches nothing.
            AttachToExpandedState(FabricViewViewModel.StateData as IExpandedStateData);
        }

        AttachToStitchDensityTable();
        AttachToStitchLengthTable();
        AttachToSinglePattern();
        AttachToColorTable();
        AttachToGradingProperties();
        AttachToYarnToColorTable();
        AttachToYarnElements();
    }

    #region FabricView ViewModel
    
    private void DetachToYarnToColorTable()
    {
        if (FabricViewViewModel != null)
        {
            FabricViewViewModel.PatternProjectDataViewModel.TableYarnToColorAssignmentViewModel.ItemChanged -= OnTableYarnToColorAssignmentItemChanged;
        }
    }
    private void AttachToYarnToColorTable()
    {
        if (FabricViewViewModel != null)
        {
            FabricViewViewModel.PatternProjectDataViewModel.TableYarnToColorAssignmentViewModel.ItemChanged += OnTableYarnToColorAssignmentItemChanged;
        }
    }
    /// <summary>
    /// Reacts only to a changed yarn reference. The native assignment is rebuilt, the scene is
    /// redrawn, and the color-combination flag is recomputed, since the new yarn may bring a
    /// different color collection.
    /// </summary>
    private void OnTableYarnToColorAssignmentItemChanged(object sender, EventArgs<ITableItemYarnToColorAssignmentViewModel, TableItemRefYarnToColorAssignmentProperties> e)
    {
        switch (e.SecondArgument)
        {
            case TableItemRefYarnToColorAssignmentProperties.YarnReferenceKey:
                {
                    FabricViewViewModel.FabricViewCpp.UpdateYarnToColorAssignment();
                    FabricViewViewModel.DirectXWrapper.InvalidateAll();
                    CheckCorruptYarnData();
                    break;
                }
        }
    }
    /// <summary>
    /// Besides Cleanup, UpdateStatData uses this pair of detach and attach calls to renew the two
    /// yarn element subscriptions after a state reload.
    /// </summary>
    private void DetachToYarnElements()
    {
        if (FabricViewViewModel != null)
        {
            IYarnElementCollectionViewModel yarnElementCollectionViewModel = FabricViewViewModel.PatternProjectDataViewModel.YarnElementCollectionViewModel;
        
            yarnElementCollectionViewModel.YarnElementBitmapChanged       -= OnYarnBitmapChanged;
            yarnElementCollectionViewModel.StitchGeometryModelChanged    -= OnYarnStitchGeometryModelChanged;
        }
    }
    
    private void AttachToYarnElements()
    {
        if (FabricViewViewModel != null)
        {
            IYarnElementCollectionViewModel yarnElementCollectionViewModel = FabricViewViewModel.PatternProjectDataViewModel.YarnElementCollectionViewModel;
        
            yarnElementCollectionViewModel.YarnElementBitmapChanged       += OnYarnBitmapChanged;
            yarnElementCollectionViewModel.StitchGeometryModelChanged    += OnYarnStitchGeometryModelChanged;
        }
    }
    /// <summary>
    /// A geometry model change is only forwarded to the native view; no invalidation is issued
    /// here.
    /// </summary>
    private void OnYarnStitchGeometryModelChanged(object sender, EventArgs<IYarnElementViewModel> e)
    {
        if (e.Argument != null)
        {
            FabricViewViewModel.FabricViewCpp.UpdateYarnStitchGeometryModel();
        }
    }
    /// <summary>
    /// A bitmap change needs no native update; invalidating the DirectX wrapper is enough to redraw
    /// with the new yarn image.
    /// </summary>
    private void OnYarnBitmapChanged(object sender, EventArgs<IYarnElementViewModel> e)
    {
        if (e.Argument != null)
        {
            FabricViewViewModel.DirectXWrapper.InvalidateAll();
        }
    }
    #endregion

    #region Grading ViewModel

    /// <summary>
    /// Skipped when the pattern project has no shape collection; grading-driven density updates
    /// then never arrive.
    /// </summary>
    private void AttachToGradingProperties()
    {
        IShapeCollection ShapeCollectionData = FabricViewViewModel.StateData.PatternProject.ShapeCollection;
        if (ShapeCollectionData != null)
        {
            ShapeCollectionData.Grading.GradingProperties.Changed += OnGradingPropertiesChanged;
        }
    }
    
    /// <summary>
    /// Reads the shape collection again from the current state data, so it unhooks from whatever
    /// collection is present when cleanup runs.
    /// </summary>
    private void DetachToGradingProperties()
    {
        IShapeCollection ShapeCollectionData = FabricViewViewModel.StateData.PatternProject.ShapeCollection;
        if (ShapeCollectionData != null)
        {
            ShapeCollectionData.Grading.GradingProperties.Changed -= OnGradingPropertiesChanged;
        }

    }

    #endregion
    
    #region Color Table
    
    /// <summary>
    /// Color-table edits reach OnTableColorItemChanged, which passes only ItemColor changes on to
    /// UpdateColor.
    /// </summary>
    private void AttachToColorTable()
    {
        FabricViewViewModel.PatternProjectDataViewModel.TableColorViewModel.ItemChanged += OnTableColorItemChanged;
    }

    private void DetachToColorTable()
    {
        FabricViewViewModel.PatternProjectDataViewModel.TableColorViewModel.ItemChanged -= OnTableColorItemChanged;
    }

    #endregion

    #region State

    /// <summary>
    /// The object is stored in CurrentState so DetachToState can later unhook the same instance.
    /// </summary>
    private void AttachToExpandedState(IExpandedStateData expandedStateData)
    {
        if (expandedStateData == null)
        {
            return;
        }
        
        expandedStateData.Changed += OnExpandedStateChanged;
        CurrentState              = expandedStateData;
    }

    /// <summary>
    /// Clearing CurrentState afterwards makes a second call a no-op.
    /// </summary>
    private void DetachToState()
    {
        if (CurrentState != null)
        {
            CurrentState.Changed -= OnExpandedStateChanged;
        }

        CurrentState = null;
    }

    #endregion

    #region Single Pattern ViewModel

    /// <summary>
    /// A change of the single pattern's stitch density key triggers a density refresh through
    /// OnSinglePatternDataViewModelChanged.
    /// </summary>
    private void AttachToSinglePattern()
    {
        FabricViewViewModel.SinglePatternDataViewModel.Changed += OnSinglePatternDataViewModelChanged;
    }
    
    private void DetachToSinglePattern()
    {
        FabricViewViewModel.SinglePatternDataViewModel.Changed -= OnSinglePatternDataViewModelChanged;
    }

    #endregion

    #region StitchDensity

    /// <summary>
    /// Changes in this table matter only for the density item the single pattern currently
    /// references; OnTableStitchDensityItemChanged filters by key.
    /// </summary>
    private void AttachToStitchDensityTable()
    {
        FabricViewViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.ItemChanged += OnTableStitchDensityItemChanged;
    }
    
    private void AttachToStitchLengthTable()
    {
        FabricViewViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel.StitchLengthChanged += OnTableStitchLengthItemChanged;
    }

    /// <summary>
    /// Edits to stitch length items that the pattern does not use are ignored, so they cause no
    /// native update or redraw.
    /// </summary>
    private void OnTableStitchLengthItemChanged(object sender, EventArgs<ITableItemNodeStitchLengthGaugeNpMmValueViewModel, StitchLengthGaugeNpMmValueProperties> e)
    {
        if (e.FirstArgument.TableItemNodeStitchLengthViewModel.TableItemStitchLengthViewModel.IsUsed)
        {
            UpdateStitchLength();
        }
    }

    private void DetachToStitchLengthTable()
    {
        FabricViewViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel.StitchLengthChanged -= OnTableStitchLengthItemChanged;
    }

    private void DetachToStitchDensityTable()
    {
        FabricViewViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.ItemChanged -= OnTableStitchDensityItemChanged;
    }

    #endregion

    #region StitchDensity

    /// <summary>
    /// Only a new stitch density key needs a refresh; other single-pattern properties are ignored
    /// here.
    /// </summary>
    private void OnSinglePatternDataViewModelChanged(object? sender, EventArgs<SinglePatternProperties> e)
    {
        switch (e.Argument)
        {
            case SinglePatternProperties.StitchDensityKey:
                UpdateStitchDensity();
                break;
        }
    }

    /// <summary>
    /// Native lengths are updated first; then both the transformation handler and DirectX are
    /// invalidated, so positions and pixels are recomputed from the new values.
    /// </summary>
    private void UpdateStitchLength()
    {
        FabricViewViewModel.FabricViewCpp.UpdateStitchLength();
        FabricViewViewModel.TransformationHandler.InvalidateAll();
        FabricViewViewModel.DirectXWrapper.InvalidateAll();
    }

    /// <summary>
    /// Compares the changed item's key with the single pattern's StitchDensityKey; editing density
    /// item B while the pattern uses A does nothing.
    /// </summary>
    private void OnTableStitchDensityItemChanged(object sender, EventArgs<ITableItemStitchDensityViewModel, TableItemRefStitchDensityProperties> e)
    {
        if (FabricViewViewModel.SinglePatternDataViewModel.StitchDensityKey.Equals(e.FirstArgument.Key))
        {
            UpdateStitchDensity();
        }
    }

    #endregion
    
    #region Grading
    
    private void OnGradingPropertiesChanged(object sender, EventArgs<GradingPropertiesDataProperties> e)
    {
        switch (e.Argument)
        {
            // The user input unit changes how density is interpreted, so it triggers a full
            // density refresh.
            // case GradingPropertiesDataProperties.StepCount: (other version: the grading properties hold no step count)
                // UpdateStitchDensity();
                // break;
            case GradingPropertiesDataProperties.UserInputUnit:
                UpdateStitchDensity();
                break;
        }
    }   
    #endregion
    
    #region State Events

    /// <summary>
    /// Every state change message, whatever its content, reloads the native state.
    /// </summary>
    private void OnExpandedStateChanged(object sender, EventArgs<StateDataChangedMessage> e)
    {
        UpdateStatData();
    }

    /// <summary>
    /// Only the ItemColor property is forwarded; other color-item property changes leave the view
    /// untouched.
    /// </summary>
    private void OnTableColorItemChanged(object sender, EventArgs<ITableItemColorViewModel, TableItemRefColorProperties> e)
    {
        switch (e.SecondArgument)
        {
            case TableItemRefColorProperties.ItemColor:
                {
                    UpdateColor(e.FirstArgument.DataItem);
                    break;
                }
        }
    }

    #endregion

    #region Private

    /// <summary>
    /// Passes the changed color's data item to the native view and repaints; unlike the density and
    /// length updates, the transformation handler is not invalidated.
    /// </summary>
    private void UpdateColor(ITableItemRefColor changedColor)
    {
        FabricViewViewModel.FabricViewCpp.UpdateColorItem(changedColor);
        FabricViewViewModel.DirectXWrapper.InvalidateAll();
    }

    /// <summary>
    /// Shared by the single-pattern, density-table and grading handlers. The input unit flag is
    /// refreshed first, so it is current when the transformation handler is invalidated.
    /// </summary>
    private void UpdateStitchDensity()
    {
        UpdateStitchDensityInputUnit();
        FabricViewViewModel.FabricViewCpp.UpdateStitchDensity();
        FabricViewViewModel.TransformationHandler.InvalidateAll();
        FabricViewViewModel.DirectXWrapper.InvalidateAll();
    }

    private void UpdateStitchDensityInputUnit()
    {
        IShapeCollection ShapeCollectionData = FabricViewViewModel.StateData.PatternProject.ShapeCollection;
        // Falls back to false when there is no shape collection; the flag is true only when the
        // unit is cm.
        FabricViewViewModel.TransformationHandler.IsStitchDensityInCm = ShapeCollectionData != null && ShapeCollectionData.Grading.GradingProperties.UserInputUnit == ShapeInputUnit.cm;
    }
    
    /// <summary>
    /// Repeats the flag reads from Init after the native view reloads its state data, then
    /// invalidates both the transformation and DirectX layers.
    /// </summary>
    private void UpdateStatData()
    {
        FabricViewViewModel.FabricViewCpp.ReloadStateData();
        FabricViewViewModel.IsPatternDropped        = FabricViewViewModel.FabricViewCpp.GetIsPatternDropped();
        FabricViewViewModel.HasPatternToManyNeedles = FabricViewViewModel.FabricViewCpp.GetHasPatternToManyNeedles();
            
        FabricViewViewModel.TransformationHandler.InvalidateAll();
        FabricViewViewModel.DirectXWrapper.InvalidateAll();

        // Detaching before attaching keeps the two yarn element handlers from being added twice to
        // the same collection.
        DetachToYarnElements();
        AttachToYarnElements();
    }

    #endregion
}
