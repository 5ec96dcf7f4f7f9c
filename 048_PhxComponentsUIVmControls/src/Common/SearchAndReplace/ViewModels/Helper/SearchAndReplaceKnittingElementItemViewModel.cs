/*
 * Holds the editable settings for one knitting element in search and replace: its module, a chosen
 * knitting technology and mirror kind, and flags for which element properties may be replaced.
 * Technology choices are limited to the technologies the module lists. Mirror kind choices are
 * limited to those the module reports for the selected technology, so changing the technology
 * refreshes the mirror list and may reselect a mirror kind. GetKeKey16 combines the module key
 * with the current selections. Changes to the selections or to CanReplaceMultiple are pushed to an
 * attached constraint view model when this item is its selected item.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingTechnology;
using Phx.Components.ViewModelFactory.StaticRepositories.MirrorKind;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;

public class SearchAndReplaceKnittingElementItemViewModel : BindingBase, IRepositoryItem
{
    private bool canReplaceColor;
    private bool canReplaceControlData;
    private bool canReplaceFormSymbols;
    private bool canReplaceMultiple;
    private bool canReplaceStitchLength;
    private IKnittingTechnologyItemViewModel selectedKnittingTechnologyViewModel;
    private IMirrorKindItemViewModel selectedMirrorKindViewModel;

    public SearchAndReplaceKnittingElementItemViewModel(IModuleLocalViewModel moduleLocalViewModel)
    {
        KnittingTechnologyViewModel = Factory.GetKnittingTechnologyViewModel();
        MirrorKindViewModel = Factory.GetMirrorKindViewModel();
        ModuleLocalViewModel = moduleLocalViewModel;

        if (false /* other version: ModuleLocalViewModel.PossibleKnittingTechnologies.Contains(KnittingTechnology.None) */)
        {
            SelectedKnittingTechnologyViewModel = KnittingTechnologies.First(itm => false /* other version: itm.Value == KnittingTechnology.None */);
        }
        else
        {
            // Starts with the first technology the module lists. First throws
            // InvalidOperationException when the module lists none, or when no technology item
            // carries that value.
            var technology = ModuleLocalViewModel.PossibleKnittingTechnologies.First();
            SelectedKnittingTechnologyViewModel = KnittingTechnologies.First(itm => itm.Value == technology);
        }

        // Prefers None when the module allows it for the selected technology. Otherwise it takes
        // the first kind the module lists for that technology. First throws if that kind has no
        // item in MirrorKinds.
        if (SelectedKnittingTechnologyViewModel.Value != null)
        {
            if (ModuleLocalViewModel.GetMirrorKind(SelectedKnittingTechnologyViewModel.Value.Value)
                .Contains(MirrorKind.None))
            {
                SelectedMirrorKindViewModel = MirrorKinds.First(itm => itm.Value == MirrorKind.None);
            }
            else
            {
                var kind = ModuleLocalViewModel.GetMirrorKind(SelectedKnittingTechnologyViewModel.Value.Value).First();
                SelectedMirrorKindViewModel = MirrorKinds.First(itm => itm.Value == kind);
            }
        }
    }

    /// <summary>
    /// Builds the key for this element from the module key and the current selections. A selection
    /// item without a value falls back to the default KnittingTechnology and to MirrorKind.None.
    /// Both selection items must be non-null when this is called.
    /// </summary>
    public KeKey16 GetKeKey16()
    {
        KnittingTechnology knittingTechnology = default; // other version: KnittingTechnology.None
        MirrorKind mirrorKind = MirrorKind.None;

        if (SelectedKnittingTechnologyViewModel.Value.HasValue)
        {
            knittingTechnology = SelectedKnittingTechnologyViewModel.Value.Value;
        }

        if (SelectedMirrorKindViewModel.Value.HasValue)
        {
            mirrorKind = SelectedMirrorKindViewModel.Value.Value;
        }

        return new KeKey16(ModuleLocalViewModel.Key.Key, knittingTechnology, mirrorKind);
    }

    public bool CanReplaceColor
    {
        get => canReplaceColor;
        set
        {
            canReplaceColor = value;
            OnAutoPropertyChanged();
        }
    }

    public bool CanReplaceControlData
    {
        get => canReplaceControlData;
        set
        {
            canReplaceControlData = value;
            OnAutoPropertyChanged();
        }
    }

    public bool CanReplaceFormSymbols
    {
        get => canReplaceFormSymbols;
        set
        {
            canReplaceFormSymbols = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Unlike the other flags, this one acts only on a real change. It also asks the constraint
    /// view model to refresh its selected item.
    /// </summary>
    public bool CanReplaceMultiple
    {
        get => canReplaceMultiple;
        set
        {
            if (CanReplaceMultiple != value)
            {
                canReplaceMultiple = value;
                UpdateSearchConstraint();
                OnAutoPropertyChanged();
            }
        }
    }

    public bool CanReplaceStitchLength
    {
        get => canReplaceStitchLength;
        set
        {
            canReplaceStitchLength = value;
            OnAutoPropertyChanged();
        }
    }


    /// <summary>
    /// Returns Region1x1L1Right when the selected mirror kind is Mirrored, and Region1x1L1Left for
    /// any other kind or for no value.
    /// </summary>
    public ModuleRegionKind CurrentModuleRegion
    {
        get
        {
            if (false /* other version: SelectedKnittingTechnologyViewModel.Value == KnittingTechnology.None */)
            {
                var result = ModuleRegionKind.RegionStandardLeft;
                if (SelectedMirrorKindViewModel.Value == MirrorKind.Mirrored)
                {
                    result = ModuleRegionKind.RegionStandardRight;
                }

                return result;
            }
            else
            {
                var result = ModuleRegionKind.Region1x1L1Left;
                if (SelectedMirrorKindViewModel.Value == MirrorKind.Mirrored)
                {
                    result = ModuleRegionKind.Region1x1L1Right;
                }

                return result;
            }
        }
    }

    public IModuleLocalViewModel ModuleLocalViewModel { get; }

    /// <summary>
    /// Evaluated anew on each enumeration. Items without a value, and technologies the module does
    /// not list, are left out.
    /// </summary>
    public IEnumerable<IKnittingTechnologyItemViewModel> KnittingTechnologies => KnittingTechnologyViewModel.Items
        .Where(itm => itm.Value.HasValue && ModuleLocalViewModel.PossibleKnittingTechnologies.Contains(itm.Value.Value));

    public IKnittingTechnologyViewModel KnittingTechnologyViewModel { get; set; }

    /// <summary>
    /// Also evaluated lazily, and yields nothing while the selected technology item has no value.
    /// The list therefore follows whatever technology is selected when it is enumerated.
    /// </summary>
    public IEnumerable<IMirrorKindItemViewModel> MirrorKinds => MirrorKindViewModel.Items.Where(itm =>
    {
        if (itm.Value.HasValue)
        {
            if (SelectedKnittingTechnologyViewModel.Value.HasValue)
            {
                return ModuleLocalViewModel.GetMirrorKind(SelectedKnittingTechnologyViewModel.Value.Value)
                    .Contains(itm.Value.Value);
            }
        }

        return false;
    });

    public IMirrorKindViewModel MirrorKindViewModel { get; set; }

    /// <summary>
    /// Assigned from outside after construction. Until it is set, UpdateSearchConstraint does
    /// nothing.
    /// </summary>
    public SearchOrReplaceConstraintViewModel SearchOrReplaceConstraintViewModel { get; set; }

    public IKnittingTechnologyItemViewModel SelectedKnittingTechnologyViewModel
    {
        get => selectedKnittingTechnologyViewModel;
        set
        {
            if (SelectedKnittingTechnologyViewModel != value)
            {
                selectedKnittingTechnologyViewModel = value;
                UpdateSearchConstraint();
                // The allowed mirror kinds depend on the technology, so the bound list is
                // refreshed here. A selected mirror kind that is no longer in the list is replaced,
                // preferring None.
                OnPropertyChanged(() => MirrorKinds);
                // Example: the new technology allows only Mirrored while None is selected. None is
                // not in the list, so the None lookup returns null and Mirrored is chosen. If the
                // list is empty, the old selection stays. Assigning the mirror kind runs
                // UpdateSearchConstraint a second time.
                if (value?.Value != null && !MirrorKinds.Contains(SelectedMirrorKindViewModel))
                {
                    var mirrorKind = MirrorKinds.FirstOrDefault(itm => itm.Value == MirrorKind.None) ?? MirrorKinds.FirstOrDefault();
                    if (mirrorKind != null)
                    {
                        SelectedMirrorKindViewModel = mirrorKind;
                    }
                }
                OnAutoPropertyChanged();
            }
        }
    }

    public IMirrorKindItemViewModel SelectedMirrorKindViewModel
    {
        get => selectedMirrorKindViewModel;
        set
        {
            if (SelectedMirrorKindViewModel != value)
            {
                selectedMirrorKindViewModel = value;
                UpdateSearchConstraint();
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Raises change notification for all properties so that bindings re-read every value.
    /// </summary>
    public void ChangeLanguage()
    {
        OnAllPropertiesChanged();
    }

    /// <summary>
    /// Only the constraint view model's currently selected item forwards its changes. For any other
    /// item, or with no constraint attached, nothing happens.
    /// </summary>
    private void UpdateSearchConstraint()
    {
        if (SearchOrReplaceConstraintViewModel is not null)
        {
            if (SearchOrReplaceConstraintViewModel.SelectedItem == this)
            {
                SearchOrReplaceConstraintViewModel.ForceUpdateSelectedItem();
            }
        }
    }
}
