namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl
{
  using System;
  using Phx.Components.Data;
  using Phx.Components.Data.PatternData.Machine;
  using Phx.Components.Data.PatternData.State;
  using Phx.Components.UI.BasicControls.BaseClasses;
  using Phx.Components.UI.VmControls.Pattern.Products.Data;
  using Phx.Framework;

  /// <summary>
  /// Represents a single state of a cam modification. Is either <c>ToLeft</c> or <c>ToRight</c>
  /// </summary>
  public class CamModificationStateViewModel : BindingBase
  {
    private bool isCollapsed = true;

    /// <summary> Initializes a new instance of the <see cref="CamModificationStateViewModel"/> class. </summary>
    /// <param name="parentViewModel"> The parent view model. </param>
    /// <param name="camModification"> The cam modification for this view model. </param>
    /// <param name="needleBed"> The needle bed. </param>
    public CamModificationStateViewModel( CamModificationItemViewModel parentViewModel, CamModification camModification, IControlDataEnums.NeedleBed needleBed )
    {
      this.ParentViewModel = parentViewModel;
      this.CamModification = camModification;
      this.NeedleBed = needleBed;
      // Both direction items are created once and never replaced, so bindings to ToLeftState and
      // ToRightState stay valid.
      this.ToLeftState = new CamModificationStateItemViewModel(this, this.CamModification, this.NeedleBed, CarriageDirection.RightToLeft);
      this.ToRightState = new CamModificationStateItemViewModel(this, this.CamModification, this.NeedleBed, CarriageDirection.LeftToRight);
    }

    /// <summary> Gets the parent view model. </summary>
    /// <value> The parent view model. </value>
    public CamModificationItemViewModel ParentViewModel
    {
      get;
    }

    /// <summary> Gets the cam modification this view model is edited for. </summary>
    /// <value> The cam modification. </value>
    public CamModification CamModification
    {
      get;
    }

    /// <summary> Gets the needle bed this view model represents. </summary>
    /// <value> The needle bed this view model represents. </value>
    public IControlDataEnums.NeedleBed NeedleBed
    {
      get;
    }

    /// <summary>
    /// Gets the state of this cam modification to the right side
    /// </summary>
    /// <value>
    /// The state of this cam modification to the right side
    /// </value>
    public CamModificationStateItemViewModel ToRightState
    {
      get;
    }

    /// <summary>
    /// Gets the state of this cam modification to the left side
    /// </summary>
    /// <value>
    /// The state of this cam modification to the left side
    /// </value>
    public CamModificationStateItemViewModel ToLeftState
    {
      get;
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is collapsed.
    /// </summary>
    /// <value>
    /// 	<c>True</c> if collapsed; otherwise, <c>False</c>.
    /// </value>
    public bool IsCollapsed
    {
      get
      {
        return this.isCollapsed;
      }

      set
      {
        ///-V3009
        if (this.isCollapsed != value)
        {
          this.isCollapsed = value;
          this.OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether the cam modification is valid on the opend machine
    /// </summary>
    /// <value>
    ///   <c>true</c> if the cam modification is valid on the machine; otherwise, <c>false</c>.
    /// </value>
    public bool IsValidOnMachine
    {
      get
      {
        // Only Short, Wide and Special depend on the machine; every other modification is always
        // valid.
        if (true) // other version: this.CamModification != CamModification.Short && != CamModification.Wide && != CamModification.Special (no such modifications here)
        {
          return true;
        }

        ///By feature we can transform a double axis machine to a Single axis machine -> so delete cam modification in that case!
        if (false) // other version: this.CamModification == CamModification.Short
        {
          // Short on the front bed is valid only when the feature is enabled and the machine can
          // be converted; the per-direction checks are not consulted here.
          if (this.NeedleBed == IControlDataEnums.NeedleBed.Front)
          {
            if (Features.IsFeatureEnabled(FeatureKind.IKA10469_CowlCamModificationValidation) && this.ParentViewModel.ParentViewModel.ParentViewModel.MachineData.Attrib.CamModification.CanMachineBeModificatedToDevoreOneSystem)
            {
              return true;
            }

            return false;
          }

          // Short on any other bed, and Wide or Special on every bed, need both directions to be
          // valid on the machine.
          return this.ToLeftState.IsValidOnMachine && this.ToRightState.IsValidOnMachine;
        }

        return this.ToLeftState.IsValidOnMachine && this.ToRightState.IsValidOnMachine;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the camModification state of ToRight and ToLeft of this ViewModel is both active.
    /// </summary>
    /// <value>
    /// True if both states are active. False if both states are inactive. Null if the states are not equal
    /// </value>
    public bool? CamModificationCollectiveState
    {
      get
      {
        // Equal directions give true only when both are active, so two inactive directions give
        // false rather than null.
        if (this.ToLeftState.IsActive == this.ToRightState.IsActive)
        {
          return this.ToLeftState.IsActive && this.ToRightState.IsActive;
        }

        return null;
      }

      set
      {
        // Compares against the computed state, so setting the value it already has does nothing
        // and opens no transaction.
        var currentState = this.CamModificationCollectiveState;
        if (currentState != value)
        {
          // Enabling a mixed pair turns both directions on in one undoable step; otherwise both
          // flip together, so true becomes false and false becomes true.
          using (var transaction = new TransactionUnit((TransactionId)60151, true))
          {
            // When the directions differ the collective state is null, so any new value lands here
            // and the result is always both active.
            if (this.ToLeftState.IsActive != this.ToRightState.IsActive)
            {
              this.ToLeftState.IsActive = true;
              this.ToRightState.IsActive = true;
            }
            else
            {
              this.ToLeftState.IsActive = !this.ToLeftState.IsActive;
              this.ToRightState.IsActive = !this.ToRightState.IsActive;
            }
          }

          ///To get the value changed after entering a new value.
          this.OnAutoPropertyChanged();
          this.OnPropertyChanged(() => this.IsValidOnMachine);
        }
      }
    }

    /// <summary>
    /// Gets the direction state.
    /// </summary>
    /// <param name="carriageDirection">The carriage direction.</param>
    /// <returns>The direction cam modification state</returns>
    /// <exception cref="System.ArgumentOutOfRangeException">carriageDirection - null</exception>
    public CamModificationStateItemViewModel GetDirectionState( CarriageDirection carriageDirection )
    {
      switch (carriageDirection)
      {
        case CarriageDirection.LeftToRight:
          return this.ToRightState;
        case CarriageDirection.RightToLeft:
          return this.ToLeftState;
        default:
          // Only Left and Right have an item; any other value is rejected.
          throw new ArgumentOutOfRangeException(nameof(carriageDirection), carriageDirection, null);
      }
    }

    /// <summary>
    /// Called when cam modification state changed.
    /// </summary>
    /// <param name="camModificationInfo"> The cam modification information. </param>
    internal void OnCamModificationStateChanged( CamModificationInfo camModificationInfo )
    {
      // Stamps the bed here because the direction item does not set it; the info is a struct copy,
      // so the caller's value is left unchanged.
      camModificationInfo.NeedleBed = this.NeedleBed;
      this.ParentViewModel.OnCamModificationStateChanged(camModificationInfo);

      // A change in one direction can move the collective state between true, false and null and
      // can change validity, so both are re-raised.
      this.OnPropertyChanged(() => this.CamModificationCollectiveState);
      this.OnPropertyChanged(() => this.IsValidOnMachine);
    }

    /// <summary>
    /// Updates the is valid on machine.
    /// </summary>
    internal void UpdateIsValidOnMachine()
    {
      // Lets the parent ask for validity to be re-read when machine data changes outside this view
      // model.
      this.OnPropertyChanged(() => this.IsValidOnMachine);
    }
  }
}
