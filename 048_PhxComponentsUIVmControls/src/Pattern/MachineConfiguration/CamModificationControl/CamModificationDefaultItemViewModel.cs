/*
 * View model for one cam modification row that holds separate nullable front and rear modification
 * states and reports each real change to its parent MachineCamModificationsViewModel. The two
 * state setters share one re-entrancy flag, so a set made while either setter is still running is
 * dropped. The display text is looked up from the resource key in Translation, and the parent is
 * expected to call OnLanguageChanged so bindings reread it.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl;

public class CamModificationDefaultItemViewModel : BindingBase
{
    #region Fields
    private string resourceKey;
    /// <summary>
    /// Nullable, so each side can hold null as a third state next to true and false.
    /// </summary>
    private bool? modificationStateOfRearSystems;
    private bool? modificationStateOfFrontSystems;
    /// <summary>
    /// Shared by both state setters: while one of them runs, a nested set of either state, for
    /// example from a change handler or from the parent callback, is ignored entirely rather than
    /// deferred.
    /// </summary>
    private bool iAmChanging;
    private bool isFrontModificationEnabled;
    private bool isRearModificationEnabled;
    #endregion

    #region CTor

    public CamModificationDefaultItemViewModel(MachineCamModificationsViewModel parentViewModel, CamModification camModification, string resourceKey)
    {
        ParentViewModel = parentViewModel;
        CamModification = camModification;
        ResourceKey = resourceKey;
    }
    #endregion

    #region Properties
    public MachineCamModificationsViewModel ParentViewModel { get; }

    public CamModification CamModification { get; }

    public string ResourceKey
    {
        get => resourceKey;
        set
        {
            if (resourceKey != value)
            {
                resourceKey = value;
                OnAutoPropertyChanged(nameof(ResourceKey));
            }
        }
    }

    public string SystemDescription
    {
        get
        {
            // Only the empty key short-circuits to an empty description; a null key is not
            // filtered here and goes straight to the Translation indexer.
            if (resourceKey != string.Empty)
            {
               return Translation[resourceKey].ToString();
            }
            return string.Empty;
        }
    }

    public bool? ModificationStateOfRearSystems
    {
        get => modificationStateOfRearSystems;
        set
        {
            // A set arriving during another state update is discarded, so the value a caller
            // assigns then is lost rather than queued.
            if (!iAmChanging)
            {
                iAmChanging = true;
                if (modificationStateOfRearSystems != value)
                {
                    modificationStateOfRearSystems = value;
                    
                    if (false) // other version: CamModification == CamModification.CamLiftsystem
                    {
                        modificationStateOfFrontSystems = value;
                        OnPropertyChanged(() => ModificationStateOfFrontSystems);
                    }
                    
                    // The notification comes before the parent callback, so anything the parent
                    // triggers already sees the new value bound.
                    OnAutoPropertyChanged(nameof(ModificationStateOfRearSystems));
                    ParentViewModel.OnCamModificationDefaultItemChanged(this);
                }
                // Cleared whether or not the value changed, so the next outside set is always
                // processed.
                iAmChanging = false;
            }
        }
    }

    public bool? ModificationStateOfFrontSystems
    {
        get => modificationStateOfFrontSystems;
        set
        {
            if (!iAmChanging)
            {
                iAmChanging = true;
                if (modificationStateOfFrontSystems != value)
                {
                    modificationStateOfFrontSystems = value;

                    if (false) // other version: CamModification == CamModification.CamLiftsystem
                    {
                        modificationStateOfRearSystems = value;
                        OnPropertyChanged(() => ModificationStateOfRearSystems);
                    }
                    
                    OnAutoPropertyChanged(nameof(ModificationStateOfFrontSystems));
                    ParentViewModel.OnCamModificationDefaultItemChanged(this);
                }
                iAmChanging = false;
            }
        }
    }

    /// <summary>
    /// A plain notified flag: unlike the state setters it does not call the parent when it changes.
    /// </summary>
    public bool IsFrontModificationEnabled
    {
        get => isFrontModificationEnabled;
        set
        {
            if (isFrontModificationEnabled != value)
            {
                isFrontModificationEnabled = value;
                OnAutoPropertyChanged(nameof(IsFrontModificationEnabled));
            }
        }
    }

    public bool IsRearModificationEnabled
    {
        get => isRearModificationEnabled;
        set
        {
            if (isRearModificationEnabled != value)
            {
                isRearModificationEnabled = value;
                OnAutoPropertyChanged(nameof(IsRearModificationEnabled));
            }
        }
    }
    #endregion

    /// <summary>
    /// Nothing here reacts to a language switch on its own; raising SystemDescription makes
    /// bindings call the getter again and pick up the new translation.
    /// </summary>
    public void OnLanguageChanged()
    {
        OnPropertyChanged(() => SystemDescription);
        OnPropertyChanged(() => Translation);

    }

}
