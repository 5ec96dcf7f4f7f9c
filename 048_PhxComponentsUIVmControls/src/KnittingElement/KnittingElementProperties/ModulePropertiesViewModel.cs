using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementSubTypes;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementProperties;

/// <summary>
/// Exposes a module's subtype settings for editing; every read and write goes through
/// ModuleViewModel, so this class keeps no state of its own.
/// </summary>
public class ModulePropertiesViewModel : ViewModelBase
{
  #region Constructors

  public ModulePropertiesViewModel(IModuleLocalViewModel moduleViewModel)
  {
    ModuleViewModel = moduleViewModel;
  }

  #endregion Constructors

  #region Properties

  public IModuleLocalViewModel ModuleViewModel { get; }

  public bool IsMultiGaugeModule
  {
    get => ModuleViewModel.ModuleSubType == ModuleSubTypes.MultiGauge;
    set
    {
      // Only RaschelBatt modules are switched; for any other type the setter changes nothing but
      // still raises the change notification.
      // other version (no RaschelBatt module type and no Standard subtype here):
      // if (ModuleViewModel.ModuleType == ModuleTypes.RaschelBatt)
      // {
      //   // The subtype write runs inside a transaction unit, which is disposed as the using block
      //   // ends.
      //   using (new TransactionUnit())
      //     ModuleViewModel.ModuleData.ModuleSubType = value ? ModuleSubTypes.MultiGauge : ModuleSubTypes.Standard;
      // }

      OnAutoPropertyChanged();
    }
  }

  public ModuleSubTypes ModuleSubType
  {
    get => ModuleViewModel.ModuleSubType;
    set
    {
      // Setting the current value returns early, so no transaction is opened and no notification
      // is raised.
      if (ModuleSubType == value)
        return;

      // Unlike IsMultiGaugeModule, this write is recorded under the knitting element subtype
      // transaction id.
      TransactionManagerHelper.UseTransaction(TransactionId.KnittingElement_KnittingElementSubType_Changed, () => ModuleViewModel.ModuleData.ModuleSubType = value);

      OnAutoPropertyChanged();
    }
  }

  /// <summary>
  /// Keep this list in step with ModuleSubTypeItems: every type allowed here should have its own
  /// subtype list there.
  /// </summary>
  public bool CanEditSubType
  {
    get
    {
      switch (ModuleViewModel.ModuleType)
      {
        case ModuleTypes.DesignTechnicModule:
          return true;

        case ModuleTypes.JacquardElement:
          return true;

        // case ModuleTypes.AuxiliaryYarnCarriers: (other version: no such module type here)
        //   return true;

        default:
          // WidElement and StartDuplex modules are editable only in knitwear fabrics; everything
          // else falls through to false.
          if (ModuleViewModel.MetaDataViewModel.FabricType == FabricType.Kw)
          {
            if (ModuleViewModel.ModuleType == ModuleTypes.WideningFormModule)
            {
              return true;
            }
            if (ModuleViewModel.ModuleType == ModuleTypes.StartElement)
            {
              return true;
            }
          }
          return false;
      }
    }
  }
  /// <summary>
  /// A new list is built on each read for the default case; the Jacquard, DesignTechnic and
  /// knitwear lists are returned as the factory provides them.
  /// </summary>
  public IReadOnlyList<IModuleSubTypesItemViewModel> ModuleSubTypeItems
  {
    get
    {
      IModuleSubTypesViewModel enumViewModels = Factory.GetModuleSubTypesViewModel();
      switch (ModuleViewModel.ModuleType)
      {
        case ModuleTypes.JacquardElement:
          return enumViewModels.JacquardTypes;
        case ModuleTypes.DesignTechnicModule:
          return enumViewModels.DesignTechnicTypes;
        default:

          if (ModuleViewModel.MetaDataViewModel.FabricType == FabricType.Kw)
          {
            if (ModuleViewModel.ModuleType == ModuleTypes.WideningFormModule)
            {
              return enumViewModels.KwWideningTypes;
            }
            if (ModuleViewModel.ModuleType == ModuleTypes.StartElement)
            {
              return enumViewModels.KwWStartTypes;
            }
          }
          // Copied into a fresh list so removing ToolProgram leaves the shared TechnicTypes
          // untouched.
          var result = new List<IModuleSubTypesItemViewModel>();

          result.AddRange(enumViewModels.TechnicTypes);

          // ToolProgram is offered only to users who hold the FunctionToolProgram right.
          if (AccessSecurity.IsRightGranted(SecurityRights.FunctionToolProgram) == false)
          {
            var itemToRemove = result.FirstOrDefault(itm => false /* other version: itm.Value == ModuleSubTypes.ToolProgram (no such subtype here) */);
            if (itemToRemove is not null)
              result.Remove(itemToRemove);
          }

          return result;
      }
    }
  }

  #endregion Properties
}
