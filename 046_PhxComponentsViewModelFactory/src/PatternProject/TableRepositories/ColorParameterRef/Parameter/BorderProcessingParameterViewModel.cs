/*
 * Wraps an IBorderProcessingParameterRef data object so a table row's border step values and three
 * knitting-element references can be edited through bindable properties. Setters write through to
 * ParameterData inside a TransactionUnit tied to the table's UndoGroupId. Each knitting element
 * also gets a lazily built KnittingActionIdentifierWithInheritanceViewModel that pairs the stored
 * value with the default inherited from the main or default row. When ParameterData reports a
 * change, OnParameterChanged first refreshes the matching property and wrapper. It then asks
 * BaseParameterViewModel.OnKnittingElementChanged to recompute the inherited defaults of dependent
 * rows, and finally notifies local subscribers and the parent collection.
 */
using System;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.Infrastructure;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter
{
  public class BorderProcessingParameterViewModel : Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter.BaseParameterViewModel, IBorderProcessingParameterViewModel
  {
    #region Fields
    /// <summary>
    /// These wrappers stay null until their getter first runs, and Cleanup resets them to null.
    /// </summary>
    private Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel leftCorrectingUnionKeKeyOrIdViewModel;
    private Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel multiGaugeUnionKeKeyOrIdViewModel;
    private Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel rightCorrectingUnionKeKeyOrIdViewModel;

    /// <summary>
    /// Holds the ParameterChanged subscribers. The event's accessors route through it and Cleanup
    /// empties it.
    /// </summary>
    readonly Phx.Components.Infrastructure.UiWeakEvent parameterChangedUiWeakEvent = new Phx.Components.Infrastructure.UiWeakEvent();

    #endregion
    #region Create and Destroy
    public BorderProcessingParameterViewModel(Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.TableItemColorParameterViewModel internParentViewModel, Phx.Components.Data.PatternData.Tables.IBorderProcessingParameterRef parameterData) : base(internParentViewModel)
    {
        ParameterData = parameterData;
        // Subscribing here is what drives OnParameterChanged. It must be undone by Cleanup.
        ParameterData.Changed += OnParameterChanged;
    }
    #endregion

    #region Properties

    public Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.IKnittingActionIdentifierWithInheritanceViewModel LeftCorrectingKnittingActionIdentifierWithInheritanceViewModel
    {
        get
        {
            if (leftCorrectingUnionKeKeyOrIdViewModel == null)
            {
                // Built on first access from the repository collection three parent levels up, the
                // current stored value, and the default resolved by GetDefaultKnittingElement.
                // Later value and default updates are written onto this same instance by
                // OnParameterChanged rather than rebuilding it.
                leftCorrectingUnionKeKeyOrIdViewModel = new Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel(InternParentViewModel.ParentViewModel.ParentViewModel.RepositoryCollectionViewModel, LeftCorrectingKnittingElement, GetDefaultKnittingElement(itm => itm.BorderProcessingViewModel.LeftCorrectingKnittingElement));
            }
            return leftCorrectingUnionKeKeyOrIdViewModel;
        }
    }
    public Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.IKnittingActionIdentifierWithInheritanceViewModel MultiGaugeKnittingActionIdentifierWithInheritanceViewModel
    {
        get {
            if (multiGaugeUnionKeKeyOrIdViewModel == null)
            {
                // Created on first access like the left-correcting wrapper, from
                // MultiGaugeKnittingElement and its resolved default.
                multiGaugeUnionKeKeyOrIdViewModel = new Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel(InternParentViewModel.ParentViewModel.ParentViewModel.RepositoryCollectionViewModel, MultiGaugeKnittingElement, GetDefaultKnittingElement(itm => itm.BorderProcessingViewModel.MultiGaugeKnittingElement));
            }
            return multiGaugeUnionKeKeyOrIdViewModel; 
        }
    }
    public Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.IKnittingActionIdentifierWithInheritanceViewModel RightCorrectingKnittingActionIdentifierWithInheritanceViewModel
    {
        get
        {
            if (rightCorrectingUnionKeKeyOrIdViewModel == null)
            {
                // Created on first access like the left-correcting wrapper, from
                // RightCorrectingKnittingElement and its resolved default.
                rightCorrectingUnionKeKeyOrIdViewModel = new Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel(InternParentViewModel.ParentViewModel.ParentViewModel.RepositoryCollectionViewModel, RightCorrectingKnittingElement, GetDefaultKnittingElement(itm => itm.BorderProcessingViewModel.RightCorrectingKnittingElement));
            }
            return rightCorrectingUnionKeKeyOrIdViewModel; 
        }
    }
    public Phx.Components.Data.PatternData.UnionKeKeyOrId? LeftCorrectingKnittingElement
    {
        get { return ParameterData.LeftCorrectingKnittingElement; }
        set
        {
            // Each setter in this class follows the same pattern. An equal value, including null
            // against null, is ignored; otherwise the write happens inside a TransactionUnit scope
            // using the table's UndoGroupId. The wrapper view models are not touched here; they
            // are updated when ParameterData raises Changed.
            if (LeftCorrectingKnittingElement != value)
            {
                using (new Phx.Components.Data.TransactionUnit(Phx.Components.Data.TransactionId.DefaultChangeValue, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.LeftCorrectingKnittingElement = value;
                }
            }
        }
    }

    public Phx.Components.Data.PatternData.UnionKeKeyOrId? MultiGaugeKnittingElement
    {
        get { return ParameterData.MultiGaugeKnittingElement; }
        set
        {
            if (MultiGaugeKnittingElement != value)
            {
                using (new Phx.Components.Data.TransactionUnit(Phx.Components.Data.TransactionId.DefaultChangeValue, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.MultiGaugeKnittingElement = value;
                }
            }
        }
    }
    public Phx.Components.Data.PatternData.Tables.IBorderProcessingParameterRef ParameterData
    {
        get;
    }
    public Phx.Components.Data.PatternData.UnionKeKeyOrId? RightCorrectingKnittingElement
    {
        get { return ParameterData.RightCorrectingKnittingElement; }
        set
        {
            if (RightCorrectingKnittingElement != value)
            {
                using (new Phx.Components.Data.TransactionUnit(Phx.Components.Data.TransactionId.DefaultChangeValue, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.RightCorrectingKnittingElement = value;
                }
            }
        }
    }
    public byte? StepLeft
    {
        get { return ParameterData.StepLeft; }
        set
        {
            if (StepLeft != value)
            {
                using (new Phx.Components.Data.TransactionUnit(Phx.Components.Data.TransactionId.DefaultChangeValue, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.StepLeft = value;
                }
            }
        }
    }
    /// <summary>
    /// These properties only expose the bounds from ValueRanges for binding. The step setters pass
    /// their values to ParameterData as given.
    /// </summary>
    public byte ValueRangeMinimumStepLeft => Phx.Components.Infrastructure.ValueRanges.Table_ColorParameter_LeftBorderStep_MinValue;
    public byte ValueRangeMaximumStepLeft => Phx.Components.Infrastructure.ValueRanges.Table_ColorParameter_LeftBorderStep_MaxValue;
    public byte ValueRangeMinimumStepMultiGauge => Phx.Components.Infrastructure.ValueRanges.Table_ColorParameter_StepMultiGauge_MinValue;
    public byte ValueRangeMaximumStepMultiGauge => Phx.Components.Infrastructure.ValueRanges.Table_ColorParameter_StepMultiGauge_MaxValue;
    public byte ValueRangeMinimumStepRight => Phx.Components.Infrastructure.ValueRanges.Table_ColorParameter_RightBorderStep_MinValue;
    public byte ValueRangeMaximumStepRight => Phx.Components.Infrastructure.ValueRanges.Table_ColorParameter_RightBorderStep_MaxValue;
    public byte? StepMultiGauge
    {
        get { return ParameterData.StepMultiGauge; }
        set
        {
            if (StepMultiGauge != value)
            {
                using (new Phx.Components.Data.TransactionUnit(Phx.Components.Data.TransactionId.DefaultChangeValue, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.StepMultiGauge = value;
                }
            }
        }
    }
    public byte? StepRight
    {
        get { return ParameterData.StepRight; }
        set
        {
            if (StepRight != value)
            {
                using (new Phx.Components.Data.TransactionUnit(Phx.Components.Data.TransactionId.DefaultChangeValue, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.StepRight = value;
                }
            }
        }
    }

    #endregion

    #region Events

    /// <summary>
    /// This event is raised when a value of a parameter is changed.
    /// </summary>
    public event EventHandler<EventArgs<Phx.Components.Data.PatternData.Tables.BorderProcessingParameterRefProperties>> ParameterChanged
    {
      add { parameterChangedUiWeakEvent.Add(value); }
      remove { parameterChangedUiWeakEvent.Remove(value); }
    }

    #endregion

    #region BaseObject methods

    /// <summary>
    /// This method is called when the ViewModel is destroyed.
    /// </summary>
    public override void Cleanup()
    {
      // Detaches from the data object first so no further Changed callback reaches this instance.
      // It then drops all ParameterChanged handlers.
      ParameterData.Changed -= OnParameterChanged;
      parameterChangedUiWeakEvent.Clear();
      // Releasing the wrappers means a getter called after Cleanup would build a fresh wrapper
      // from the current data.
      leftCorrectingUnionKeKeyOrIdViewModel = null;
      multiGaugeUnionKeKeyOrIdViewModel = null;
      rightCorrectingUnionKeKeyOrIdViewModel = null;
    }

    #endregion

    #region private methods
    private void OnParameterChanged(object sender, EventArgs<Phx.Components.Data.PatternData.Tables.BorderProcessingParameterRefProperties> e)
    {
      // The step cases only raise a property notification. The knitting-element cases also update
      // their wrapper and the inherited defaults of dependent rows.
      switch(e.Argument)
      {
        case Phx.Components.Data.PatternData.Tables.BorderProcessingParameterRefProperties.StepLeft:
            OnPropertyChanged(() => StepLeft);
            break;
        case Phx.Components.Data.PatternData.Tables.BorderProcessingParameterRefProperties.StepRight:
            OnPropertyChanged(() => StepRight);
            break;
        case Phx.Components.Data.PatternData.Tables.BorderProcessingParameterRefProperties.LeftCorrectingKnittingElement:
            // After notifying bindings, the wrapper's UnionKeKeyOrId is set to the new stored
            // value. Reading the wrapper property here creates the wrapper if it did not exist
            // yet.
            OnPropertyChanged(() => LeftCorrectingKnittingElement);
            ((Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel)LeftCorrectingKnittingActionIdentifierWithInheritanceViewModel).UnionKeKeyOrId = LeftCorrectingKnittingElement;

            // The first callback recomputes the default for a dependent row p by running p's own
            // GetDefaultKnittingElement chain. The cast to the concrete class is needed to reach
            // that protected method through the interface-typed BorderProcessingViewModel. The
            // second callback writes the result into DefaultUnionKeKeyOrId of p's left-correcting
            // wrapper. Both casts throw if p's objects are of another type.
            OnKnittingElementChanged(p => ((BorderProcessingParameterViewModel)p.BorderProcessingViewModel).GetDefaultKnittingElement(itm => itm.BorderProcessingViewModel.LeftCorrectingKnittingElement),
               (p,id) => ((Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel)((BorderProcessingParameterViewModel) p.BorderProcessingViewModel).LeftCorrectingKnittingActionIdentifierWithInheritanceViewModel).DefaultUnionKeKeyOrId = id);

            break;
        case Phx.Components.Data.PatternData.Tables.BorderProcessingParameterRefProperties.RightCorrectingKnittingElement:
            OnPropertyChanged(() => RightCorrectingKnittingElement);
            ((Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel)RightCorrectingKnittingActionIdentifierWithInheritanceViewModel).UnionKeKeyOrId = RightCorrectingKnittingElement;

            // The same pair of callbacks as for the left side, but the recomputed default is read
            // from and written to the right-correcting wrapper of each dependent row.
            OnKnittingElementChanged(p => ((BorderProcessingParameterViewModel)p.BorderProcessingViewModel).GetDefaultKnittingElement(itm => itm.BorderProcessingViewModel.RightCorrectingKnittingElement),
              (p, id) => ((Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel)((BorderProcessingParameterViewModel) p.BorderProcessingViewModel).RightCorrectingKnittingActionIdentifierWithInheritanceViewModel).DefaultUnionKeKeyOrId = id);

            break;
        case Phx.Components.Data.PatternData.Tables.BorderProcessingParameterRefProperties.StepMultiGauge:
            OnPropertyChanged(() => StepMultiGauge);
            break;
        case Phx.Components.Data.PatternData.Tables.BorderProcessingParameterRefProperties.MultiGaugeKnittingElement:
            // The multi-gauge case updates its wrapper and the defaults of dependent rows exactly
            // like the two correcting elements.
            OnPropertyChanged(() => MultiGaugeKnittingElement);
            ((Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel)MultiGaugeKnittingActionIdentifierWithInheritanceViewModel).UnionKeKeyOrId = MultiGaugeKnittingElement;

            OnKnittingElementChanged(p => ((BorderProcessingParameterViewModel)p.BorderProcessingViewModel).GetDefaultKnittingElement(itm => itm.BorderProcessingViewModel.MultiGaugeKnittingElement),
             (p, id) => ((Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel)((BorderProcessingParameterViewModel)p.BorderProcessingViewModel).MultiGaugeKnittingActionIdentifierWithInheritanceViewModel).DefaultUnionKeKeyOrId = id);

            break;
      }
      // Runs for every argument, including ones not matched above. Local subscribers are notified
      // before the parent collection's FireParameterEvent.
      parameterChangedUiWeakEvent.FireEvent(this, new EventArgs<Phx.Components.Data.PatternData.Tables.BorderProcessingParameterRefProperties>(e.Argument));

      // Enstehende Änderung im Pattern.
      InternParentViewModel.ParentViewModel.FireParameterEvent(this, e.Argument);
    }

    #endregion
  }




}
