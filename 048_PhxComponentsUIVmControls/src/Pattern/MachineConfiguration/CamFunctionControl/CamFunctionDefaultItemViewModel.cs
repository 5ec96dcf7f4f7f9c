/*
 * Holds the default on/off state of one system function for the front and rear sides, each as a
 * tri-state aggregate plus separate left and right values. Setting a rear or front aggregate
 * copies a non-null value into both of its sides and reports to the parent
 * MachineCamFunctionsViewModel through OnCamFunctionDefaultItemChanged. Setting a single side
 * reports through the parent's left or right handler instead. One shared iAmChanging flag makes
 * every function-state setter a no-op while another one on this instance is running, so nested
 * sets made during notifications or parent callbacks are dropped. The description text is looked
 * up from Translation by resource key and re-raised by OnLanguageChanged.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamFunctionControl
{
  public class CamFunctionDefaultItemViewModel : BindingBase
  {
    private string resourceKey;
    private bool? functionStateOfRearSystems;
    private bool? functionStateOfRearLeftSystems;
    private bool? functionStateOfRearRightSystems;
    private bool? functionStateOfFrontSystems;
    private bool? functionStateOfFrontLeftSystems;
    private bool? functionStateOfFrontRightSystems;
    /// <summary>
    /// Re-entrancy guard shared by all six function-state setters; while it is true, any of them
    /// returns without storing or notifying.
    /// </summary>
    private bool iAmChanging;
    private bool isFrontFunctionEnabled;
    private bool isRearFunctionEnabled;

    public CamFunctionDefaultItemViewModel(MachineCamFunctionsViewModel parentViewModel, SysFunction systemFunction, string resourceKey)
    {
      ParentViewModel = parentViewModel;
      SystemFunction = systemFunction;
      ResourceKey = resourceKey;
    }

    public MachineCamFunctionsViewModel ParentViewModel { get; }
    public SysFunction SystemFunction { get; }

    public string ResourceKey
    {
      get => resourceKey;
      set
      {
        if (resourceKey != value)
        {
          resourceKey = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Looked up from Translation with the current key on each read; OnLanguageChanged raises the
    /// change for it after a language switch.
    /// </summary>
    public string SystemDescription => (Translation[resourceKey]).ToString();

    public bool? FunctionStateOfRearSystems
    {
      get => functionStateOfRearSystems;
      set
      {
        // Skipped entirely while another function-state setter on this instance runs, including
        // sets reached through the notification and parent callback below.
        if (!iAmChanging)
        {
          iAmChanging = true;

          if (functionStateOfRearSystems != value)
          {
            functionStateOfRearSystems = value;

            // A null aggregate leaves both sides untouched. True or false is written straight to
            // the side fields, bypassing their setters, so the left and right parent handlers are
            // not called. Example: setting true with left false and right true makes both true and
            // reports only OnCamFunctionDefaultItemChanged.
            if (value != null)
            {
              functionStateOfRearLeftSystems = value.Value;
              functionStateOfRearRightSystems = value.Value;
            }

            OnAutoPropertyChanged();
            ParentViewModel.OnCamFunctionDefaultItemChanged(this);
          }

          // The flag is cleared before the side notifications, and these are raised even when the
          // value did not change, so bound side controls always re-read the fields.
          iAmChanging = false;
          OnPropertyChanged(() => FunctionStateOfRearLeftSystems);
          OnPropertyChanged(() => FunctionStateOfRearRightSystems);
        }
      }
    }


    public bool? FunctionStateOfRearLeftSystems
    {
      get => functionStateOfRearLeftSystems;
      set
      {
        if (!iAmChanging)
        {
          iAmChanging = true;

          // Only this side's field changes; the rear aggregate field is not recomputed here.
          if (functionStateOfRearLeftSystems != value)
          {
            functionStateOfRearLeftSystems = value;

            OnAutoPropertyChanged();
            ParentViewModel.OnCamFunctionDefaultLeftItemChanged(this);
          }

          iAmChanging = false;
        }
      }
    }

    public bool? FunctionStateOfRearRightSystems
    {
      get => functionStateOfRearRightSystems;
      set
      {
        if (!iAmChanging)
        {
          iAmChanging = true;

          if (functionStateOfRearRightSystems != value)
          {
            functionStateOfRearRightSystems = value;

            OnAutoPropertyChanged();
            ParentViewModel.OnCamFunctionDefaultRightItemChanged(this);
          }

          iAmChanging = false;
        }
      }
    }

    public bool? FunctionStateOfFrontSystems
    {
      get => functionStateOfFrontSystems;
      set
      {
        if (!iAmChanging)
        {
          iAmChanging = true;

          if (functionStateOfFrontSystems != value)
          {
            functionStateOfFrontSystems = value;

            if (value != null)
            {
              // Mirrors the rear setter: a non-null value goes to both front sides without their
              // setters running.
              functionStateOfFrontLeftSystems = value;
              functionStateOfFrontRightSystems = value;
            }

            OnAutoPropertyChanged();
            ParentViewModel.OnCamFunctionDefaultItemChanged(this);
          }

          iAmChanging = false;
          OnPropertyChanged(() => FunctionStateOfFrontLeftSystems);
          OnPropertyChanged(() => FunctionStateOfFrontRightSystems);
        }
      }
    }

    public bool? FunctionStateOfFrontLeftSystems
    {
      get => functionStateOfFrontLeftSystems;
      set
      {
        if (!iAmChanging)
        {
          iAmChanging = true;

          if (functionStateOfFrontLeftSystems != value)
          {
            functionStateOfFrontLeftSystems = value;

            OnAutoPropertyChanged();
            // Front-left and rear-left both report through the same parent handler, passing this
            // item.
            ParentViewModel.OnCamFunctionDefaultLeftItemChanged(this);
          }

          iAmChanging = false;
        }
      }
    }

    public bool? FunctionStateOfFrontRightSystems
    {
      get => functionStateOfFrontRightSystems;
      set
      {
        if (!iAmChanging)
        {
          iAmChanging = true;

          if (functionStateOfFrontRightSystems != value)
          {
            functionStateOfFrontRightSystems = value;

            OnAutoPropertyChanged();
            ParentViewModel.OnCamFunctionDefaultRightItemChanged(this);
          }

          iAmChanging = false;
        }
      }
    }

    /// <summary>
    /// Plain flag that notifies only itself; it does not affect the function-state values.
    /// </summary>
    public bool IsFrontFunctionEnabled
    {
      get => isFrontFunctionEnabled;
      set
      {
        if (isFrontFunctionEnabled != value)
        {
          isFrontFunctionEnabled = value;
          OnAutoPropertyChanged();
        }
      }
    }

    public bool IsRearFunctionEnabled
    {
      get => isRearFunctionEnabled;
      set
      {
        if (isRearFunctionEnabled != value)
        {
          isRearFunctionEnabled = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Re-raises SystemDescription and Translation so bindings fetch the text for the new language.
    /// </summary>
    public void OnLanguageChanged()
    {
      OnPropertyChanged(() => SystemDescription);
      OnPropertyChanged(() => Translation);
    }
  }
}
