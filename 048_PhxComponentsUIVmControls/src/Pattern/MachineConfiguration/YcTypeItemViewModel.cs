/*
 * Wraps one yarn carrier type row and keeps its check box in step with the machine's list of
 * possible yarn carrier types. SetValues derives IsChecked and IsEnabled from that list at
 * construction and whenever the supported yarn carrier data raises DataChanged, with
 * IsInitializing set around the work. A check or uncheck by the user goes through
 * SavePossibleYarnCarriers, which writes a new list sorted by type back to the machine data.
 * Removing a type while used in configuration also clears carriers of that type in the current
 * order and marks the patterns' technic states out of date. Cleanup detaches the handler the
 * constructor attached.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.StaticRepositories.YcType;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration;

public class YcTypeItemViewModel : BindingBase, IRepositoryItem, ICleanup
{
    private bool isChecked;
    private bool isEnabled;
    /// <summary>
    /// While true, IsChecked changes made by SetValues do not write the possible type list back to
    /// the machine data.
    /// </summary>
    private bool isInitializing;

    public YcTypeItemViewModel(IYcTypeItemViewModel iycItemViewModel, 
        IMachineData machineData, 
        bool isUsedInConfiguration)
    {
        IsInitializing = true;
        
        InnerYcTypeItemViewModel = iycItemViewModel;
        MachineData = machineData;
        IsUsedInConfiguration = isUsedInConfiguration;
        
        MachineData.Attrib.SupportedYc.DataChanged += SupportedYcOnDataChanged;
        
        SetValues();
        
        IsInitializing = false;
    }

    /// <summary>Gets the item_ viewmodel.</summary>
    public IYcTypeItemViewModel InnerYcTypeItemViewModel { get; }
    
    /// <summary>Gets the machine data.</summary>
    public IMachineData MachineData { get; }

    /// <summary>Gets a value indicating whether this instance is used in configuration.</summary>
    public bool IsUsedInConfiguration { get; }

    /// <summary>Gets or sets a value indicating whether this instance is checked.</summary>
    /// <value><c>true</c> if this instance is checked; otherwise, <c>false</c>.</value>
    public bool IsChecked
    {
        get => isChecked;
        set
        {
            if (IsChecked != value)
            {
                isChecked = value;

                // The field is set before the save step and the notification comes after it, so
                // listeners are told only once the machine data has been handled.
                SavePossibleYarnCarriers(value);
                
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>Gets or sets a value indicating whether this instance is initializing.</summary>
    public bool IsInitializing
    {
        get => isInitializing;
        set
        {
            if (IsInitializing != value)
            {
                isInitializing = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>Gets or sets a value indicating whether this instance is enabled.</summary>
    /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
    public bool IsEnabled
    {
        get => isEnabled;
        set
        {
            if (IsEnabled != value)
            {
                isEnabled = value;
            
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>Gets the possible yarn carriers.</summary>
    /// <value>The possible yarn carriers.</value>
    public ICollection<YcType> PossibleYarnCarriers
    {
        get
        {
            // A new list of plain YcType values is built on every read.
            ICollection<YcType> ycTypes = new List<YcType>();

            foreach (var item in MachineData.Attrib.SupportedYc.PossibleYcTypes)
            {
                ycTypes.Add( item.YcType );
            }

            return ycTypes;
        }
    }

    #region IStaticRepositoryItem

    /// <summary>Gets the display text.</summary>
    public string DisplayText => InnerYcTypeItemViewModel.DisplayText;

    #endregion

    #region IIndicatorViewModel

    /// <summary>Gets the indicator color.</summary>
    public System.Windows.Media.Color IndicatorColor => InnerYcTypeItemViewModel.IndicatorColor;

    #endregion

    #region IIndicatorWithIconResourceViewModel

    /// <summary>Gets the indicator icon resource.</summary>
    public string IndicatorIconResource => InnerYcTypeItemViewModel.IndicatorIconResource;

    /// <summary>Gets the indicator text.</summary>
    public string IndicatorText => InnerYcTypeItemViewModel.IndicatorText;

    #endregion

    public void ChangeLanguage()
    {
    }

    private void SupportedYcOnDataChanged(object sender, System.EventArgs<SupportedYcProperties> e)
    {
        // Setting the flag around SetValues keeps this refresh from rewriting the list that has
        // just changed.
        IsInitializing = true;
        SetValues();
        IsInitializing = false;
    }

    private void SetValues()
    {
        // Without a list there is nothing to compare against, so the current checked and enabled
        // state stays as it is.
        if (MachineData.Attrib.SupportedYc.PossibleYcTypes == null)
            return;
        
        if (PossibleYarnCarriers.Contains(InnerYcTypeItemViewModel.Value))
        {
            IsChecked = true;

            // The last remaining type cannot be unchecked: with possible types {A}, Count is 1 and
            // the row is disabled; with {A, B} both rows stay enabled.
            IsEnabled = MachineData.Attrib.SupportedYc.PossibleYcTypes.Count != 1;
    
            return;
        }
        
        // Types outside the list start unchecked and enabled; the two auxiliary intarsia types are
        // then narrowed by the drive type.
        IsChecked = false;
        IsEnabled = true;

        if (InnerYcTypeItemViewModel.Value == YcType.YcTypeAux2 &&
            !PossibleYarnCarriers.Contains(YcType.YcTypeAux2))
        {
            // Aux2 can be offered only with the TwoMi drive; any other drive disables it.
            if (MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType != IntarsiaYarnCarrierDriveType.TwoMi)
            {
                IsEnabled = false;
                
                return;
            }
            
        }
        else if (InnerYcTypeItemViewModel.Value == YcType.YcTypeAuxIntarsia && 
                 !PossibleYarnCarriers.Contains(YcType.YcTypeAuxIntarsia))
        {
            // AuxIntarsia can be offered only with the OneMi drive, the same pairing
            // CheckIfIntarsiaIsPossible applies when adding.
            if (MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType != IntarsiaYarnCarrierDriveType.OneMi)
            {
                IsEnabled = false;
            }
        }
    }

    private void SavePossibleYarnCarriers(bool value)
    {
        if (!value)
        {
            // Looked up before any change, so it is null when the type is not currently possible
            // and the order cleanup below does nothing; that is the case whenever SetValues
            // unchecks a type missing from the list.
            var invalidYcItem = MachineData.Attrib.SupportedYc.PossibleYcTypes.FirstOrDefault(x => x.YcType == InnerYcTypeItemViewModel.Value);
            
            if (IsUsedInConfiguration)
            {
                // The order is reached through the global status, the current pattern project, its
                // pattern collection and the current single pattern; any missing link yields null
                // and skips the cleanup.
                var patternProjectDataViewModel = DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel
                    ?.PatternProjectData;
                
                var orderDataViewModel = Factory.GetPatternProjectDataViewModel(patternProjectDataViewModel)
                    ?.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel?.OrderDataViewModel;

                if (orderDataViewModel != null && invalidYcItem != null)
                {
                    if (IsUsedInConfiguration)
                    {
                        var yarnCarrierKeysList = orderDataViewModel.TableYc.Where(item => item.YarnCarrierType == invalidYcItem.YcType)
                            .Select(item => item.Key).ToList();
                        
                        // Technic states are marked before the carriers are reset, so
                        // IsValidForCurrentMachine is read while each carrier still has its old
                        // type.
                        SetTechnicStateInvalid(yarnCarrierKeysList, orderDataViewModel);
                        
                        yarnCarrierKeysList.ForEach(ycKey =>
                        {
                            orderDataViewModel.TableYcViewModel.DataTable[ycKey].SetTypeAndCabinetWidth(YcType.YcTypeNone, 0);
                            // The recolor table, when present, has the same key cleared so both
                            // tables agree.
                            orderDataViewModel.RecolorSlimStateViewModel?.TableYcViewModel.DataTable[ycKey].SetTypeAndCabinetWidth(YcType.YcTypeNone, 0);
                        });
                    }
                }
            }
            
            var ycItem = MachineData.Attrib.SupportedYc.PossibleYcTypes.FirstOrDefault(x => x.YcType == InnerYcTypeItemViewModel.Value);

            var configuration = MachineData.Attrib.SupportedYc.PossibleYcTypes;
            
            // The list is rewritten only for an entry that is present and only outside
            // initialization.
            if (configuration.Contains(ycItem) && !IsInitializing)
            {
                var possibleYarnCarriers = new List<IMcAttribSupportedYcItem>();
                
                possibleYarnCarriers.AddRange(configuration);
                // A copy is edited and assigned as a whole, sorted by YcType, so the property
                // receives a new list rather than an in-place change.
                possibleYarnCarriers.Remove(ycItem);

                MachineData.Attrib.SupportedYc.PossibleYcTypes = possibleYarnCarriers.OrderBy(x => x.YcType).ToList();
                
                return;
            }
        }
        else
        {
            // The entry comes from AllSupportedYcTypes, since a type that is not yet possible is
            // absent from PossibleYcTypes.
            var ycItem = MachineData.Attrib.SupportedYc.AllSupportedYcTypes.FirstOrDefault(x => x.YcType == InnerYcTypeItemViewModel.Value);
            
            var currentConfiguration = MachineData.Attrib.SupportedYc.PossibleYcTypes;

            // Adding needs the type to be absent, the drive type to allow it and no initialization
            // running; a null entry is rejected by CheckIfIntarsiaIsPossible.
            if (!currentConfiguration.Contains(ycItem)
                && CheckIfIntarsiaIsPossible(ycItem)
                && !IsInitializing)
            {
                var possibleYarnCarriers = new List<IMcAttribSupportedYcItem>();
                possibleYarnCarriers.AddRange(currentConfiguration);
                possibleYarnCarriers.Add(ycItem);

                MachineData.Attrib.SupportedYc.PossibleYcTypes = possibleYarnCarriers.OrderBy(x => x.YcType).ToList();
            }
        }
    }

    /// <summary>Sets the technic state invalid for the current machine.</summary>
    private void SetTechnicStateInvalid(List<Key16> keyList, ViewModelFactory.PatternProject.PatternCollection.Order.IOrderDataViewModel orderDataViewModel)
    {
        keyList.ForEach(ycKey =>
        {
            var yarnCarrier = orderDataViewModel.TableYcViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(ycKey));
            
            if (yarnCarrier != null && yarnCarrier.IsValidForCurrentMachine)
            {
                // One valid carrier is enough to mark every single pattern of the order; states
                // already out of date are left alone.
                foreach (var singlePatternViewModel in orderDataViewModel.SinglePatternCollection)
                {
                    if (singlePatternViewModel?.TechnicState != null && !singlePatternViewModel.TechnicState.IsOutOfDate)
                    {
                        singlePatternViewModel.TechnicState.IsOutOfDate = true;
                    }
                }
            }
        });
    }

    /// <summary>Checks whether the item can be activated for the current intarsia drive type (only 1mi and 2mi).</summary>
    /// <param name="ycItem">The item that should be activated.</param>
    private bool CheckIfIntarsiaIsPossible(IMcAttribSupportedYcItem ycItem)
    {
        // Null means the type is not among all supported types, so it cannot be added.
        if (ycItem == null)
            return false;

        if ((MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType == IntarsiaYarnCarrierDriveType.OneMi) &&
            (ycItem.YcType == YcType.YcTypeAuxIntarsia))
        {
            return true;
        }
        
        if ((MachineData.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType == IntarsiaYarnCarrierDriveType.TwoMi) &&
            (ycItem.YcType == YcType.YcTypeAux2))
        {
            return true;
        }
        
        // Every other type is allowed regardless of drive type; YcTypeAux2 with a OneMi drive
        // fails all three checks and returns false.
        if (ycItem.YcType != YcType.YcTypeAuxIntarsia && ycItem.YcType != YcType.YcTypeAux2)
        {
            return true;
        }

        return false;
    }

    #region ICleanup

    /// <summary>Cleanup resource.</summary>
    public void Cleanup()
    {
        // Detaches the handler attached in the constructor, so the machine data no longer calls
        // back into this row.
        MachineData.Attrib.SupportedYc.DataChanged -= SupportedYcOnDataChanged;
    }

    #endregion
}
