/*
 * Wraps an IAdditionalParameterRef data object so a table row's additional parameters can be
 * edited through bindable properties. Each setter writes through to ParameterData inside a
 * TransactionUnit tied to the table's UndoGroupId. The data object's Changed event drives the
 * rest. OnParameterChanged raises the matching property notification, then this class's
 * ParameterChanged event, then the parent collection's FireParameterEvent. The constructor
 * subscribes to the data object and Cleanup unsubscribes, so the two must be paired for every
 * instance.
 */
using System;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Phx.Components.Infrastructure;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter
{
  public class AdditionalParameterViewModel : Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter.BaseParameterViewModel, IAdditionalParameterViewModel
  {
    #region Fields

    /// <summary>
    /// Holds the ParameterChanged subscribers instead of a plain delegate field. The event's add
    /// and remove accessors route through it, and Cleanup empties it.
    /// </summary>
    readonly Phx.Components.Infrastructure.UiWeakEvent parameterChangedUiWeakEvent = new Phx.Components.Infrastructure.UiWeakEvent();


    #endregion

    #region Create and Destroy
    public AdditionalParameterViewModel(Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.TableItemColorParameterViewModel internParentViewModel, Phx.Components.Data.PatternData.Tables.IAdditionalParameterRef parameterData) : base(internParentViewModel)
    {
        ParameterData = parameterData;
        // The subscription keeps this view model attached to the data object until Cleanup removes
        // it. UI notifications come only from data-side changes, not from the setters directly.
        ParameterData.Changed += OnParameterChanged;
    }

    #endregion

    #region Properties

    public Phx.Components.Data.PatternData.Tables.IAdditionalParameterRef ParameterData
    {
        get;
    }
    public Phx.Components.Data.PatternData.Tables.YcBorderPosInstruction? YcBorderPosInstruction
    {
        get { return ParameterData.YcBorderPosInstruction; }
        set
        {
            // Comparing first means an unchanged value, including null to null on the nullable
            // type, opens no transaction and writes nothing to ParameterData.
            if (YcBorderPosInstruction != value)
            {
                // The write runs inside a TransactionUnit scope that is disposed when the using
                // block ends. It carries DefaultChangeValue and the UndoGroupId of the owning
                // table's TableColorParameterViewModel.
                using (new Phx.Components.Data.TransactionUnit(Phx.Components.Data.TransactionId.DefaultChangeValue, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.YcBorderPosInstruction = value;
                }
            }
        }
    }
    /// <summary>
    /// These two properties only expose the bounds from ValueRanges for binding. The
    /// YcBorderPosNeedleOffset setter below passes its value to ParameterData as given.
    /// </summary>
    public short ValueRangeMinimumYcBorderPosNeedleOffset => Phx.Components.Infrastructure.ValueRanges.Table_ColorParameter_SenWPos_MinValue;
    public short ValueRangeMaximumYcBorderPosNeedleOffset => Phx.Components.Infrastructure.ValueRanges.Table_ColorParameter_SenWPos_MaxValue;
    public short? YcBorderPosNeedleOffset
    {
        get { return ParameterData.YcBorderPosNeedleOffset; }
        set
        {
            if (YcBorderPosNeedleOffset != value)
            {
                using (new Phx.Components.Data.TransactionUnit(Phx.Components.Data.TransactionId.DefaultChangeValue, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.YcBorderPosNeedleOffset = value;
                }
            }
        }
    }
    public Phx.Components.Data.PatternData.Tables.YcInSystem? YcInSystem
    {
        get { return ParameterData.YcInSystem; }
        set
        {
            if (YcInSystem != value)
            {
                using (new Phx.Components.Data.TransactionUnit(Phx.Components.Data.TransactionId.DefaultChangeValue, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.YcInSystem = value;
                }
            }
        }
    }

    #endregion

    #region Events

    /// <summary>
    /// This event is raised when a value of a parameter is changed.
    /// </summary>
    public event EventHandler<EventArgs<Phx.Components.Data.PatternData.Tables.AdditionalParameterRefProperties>> ParameterChanged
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
      // Detaching here stops the data object from invoking OnParameterChanged on a destroyed view
      // model. Clearing the weak event drops every handler added through ParameterChanged.
      ParameterData.Changed -= OnParameterChanged;
      parameterChangedUiWeakEvent.Clear();
    }

    #endregion

    #region private methods
    private void OnParameterChanged(object sender, EventArgs<Phx.Components.Data.PatternData.Tables.AdditionalParameterRefProperties> e)
    {
      // Maps the changed data property to its own property notification. A value not listed here
      // skips the switch but is still forwarded by the two calls below.
      switch(e.Argument)
      {
        case Phx.Components.Data.PatternData.Tables.AdditionalParameterRefProperties.YcBorderPosInstruction:
            OnPropertyChanged(() => YcBorderPosInstruction);
            break;
        case Phx.Components.Data.PatternData.Tables.AdditionalParameterRefProperties.YcBorderPosNeedleOffset:
            OnPropertyChanged(() => YcBorderPosNeedleOffset);
            break;
        case Phx.Components.Data.PatternData.Tables.AdditionalParameterRefProperties.YcInSystem:
            OnPropertyChanged(() => YcInSystem);
            break;
      }
      // Local subscribers are notified after the property notifications and before the parent
      // collection. This lets the parent's FireParameterEvent see bindings that have already been
      // refreshed.
      parameterChangedUiWeakEvent.FireEvent(this, new EventArgs<Phx.Components.Data.PatternData.Tables.AdditionalParameterRefProperties>(e.Argument));

      // Enstehende Änderung im Pattern.
      InternParentViewModel.ParentViewModel.FireParameterEvent(this, e.Argument);
    }

    #endregion
  }




}
