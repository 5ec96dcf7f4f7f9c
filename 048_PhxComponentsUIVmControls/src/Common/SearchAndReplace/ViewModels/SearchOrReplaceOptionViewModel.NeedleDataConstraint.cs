#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.InsideOutsideForm;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleAction;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleRangeMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.StepMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Symbol;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.SystemModification;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;

using KwLayer = Phx.Components.Data.PatternData.State.KwLayer;

#endregion

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels
{
  public partial class SearchOrReplaceOptionViewModel : BindingBase, ICleanup
  {
    /// <summary>
    /// Turns one needle-data constraint into a search, exchange or replace rule on
    /// SearchAndReplaceBusiness. Which of the three it becomes is decided by IsSearchOption first,
    /// then IsExchange, and otherwise replace. StepMark (for stop and cut types),
    /// SystemModification and KnittingElement register their own rule and return early.
    /// HasConstraints is then not raised for them. Every other kind falls through to the shared add
    /// at the end.
    /// </summary>
    private void AddSearchConstraintNeedleData(SearchOrReplaceConstraintViewModel constraint)
    {
      // Set only on the replace path, when the result constraints fail the replace check. It
      // suppresses only the final replace add. Search and exchange adds below ignore it.
      var exitAdd = false;
      var isInvert = constraint.IsInvert;
      var drawingAttribute = constraint.SelectedCategoryViewModel.DrawingAttribute;
      var item = constraint.SelectedItem;
      var key = 0;
      // Stays null unless a kind carries a second value. That choice decides which overload of the
      // final add is called.
      int? secondKey = null;
      // A remove item keeps key 0 and no second key, except for the kinds adjusted below.
      if (item is RemoveSearchAndReplaceItemViewModel)
      {
        if (drawingAttribute == DrawingAttributeKind.NeedleActions)
        {
          // Needle actions always go out as a pair, so removal sends front 0 and rear 0.
          secondKey = 0;
        }

        if (false /* other version: drawingAttribute == DrawingAttributeKind.StepMark */)
        {
          // Step-mark removal is encoded as -1 for both keys rather than 0.
          key = -1;
          secondKey = -1;
        }
      }
      else
      {
        switch (drawingAttribute)
        {
          // other version: case DrawingAttributeKind.StitchLength:
          // other version: case DrawingAttributeKind.FreeLength:
          //   if (item is ITableItemStitchLengthViewModel tableItemStitchLengthViewModel)
          //   {
          //     key = tableItemStitchLengthViewModel.Key.Key;
          //   }
          //   break;
          // other version: case DrawingAttributeKind.StitchLengthSecond:
          // other version: case DrawingAttributeKind.FreeLengthSecond:
          //   if (item is ITableItemStitchLengthSecondViewModel tableItemStitchLengthSecondViewModel)
          //   {
          //     key = tableItemStitchLengthSecondViewModel.Key.Key;
          //   }
          //   break;
          // other version: case DrawingAttributeKind.PrintColor:
          //   if (item is ColorSelectionViewModel colorSelectionViewModel)
          //   {
          //     key = colorSelectionViewModel.SelectedKey.Key;
          //     // A print-colour key of 0 adds no search rule. It only returns early for search;
          //     // replace and exchange still send key 0.
          //     if (key == 0 && IsSearchOption)
          //     {
          //       return;
          //     }
          //   }
          //   break;
          case DrawingAttributeKind.FormBorderColor:
            // Clears any earlier form-border-colour rule of the same mode first, so at most one is
            // kept.
            if (IsSearchOption)
            {
              ParentViewModel.SearchAndReplaceBusiness.RemoveSearchConstraintNeedleDataItem(NeedleDataKind.FormBorderColorKey);
            }
            else if (IsExchange)
            {
              ParentViewModel.SearchAndReplaceBusiness.RemoveExchangeConstraintNeedleDataItem(NeedleDataKind.FormBorderColorKey);
            }
            else
            {
              ParentViewModel.SearchAndReplaceBusiness.RemoveReplaceConstraintNeedleDataItem(NeedleDataKind.FormBorderColorKey);
            }
            if (item is ITableItemFormBorderColorViewModel tableItemFormBorderColorViewModel)
            {
              key = tableItemFormBorderColorViewModel.Key.Key;
            }
            // Replace only: the first form-border-colour constraint among the result constraints
            // is passed to GetValidDrawingAttributesToReplace. If fewer attributes come back than
            // were passed in, the value cannot be replaced. The constraint is then removed and the
            // final add is skipped.
            if (!IsSearchOption && !IsExchange)
            {
              var attributesToReplace = new List<KeyValuePair<DrawingAttributeKind, object>>();
              if (ParentViewModel.ResultOptionViewModel.NeedleDataConstraints.Any(itm => itm.SelectedCategoryViewModel != null && itm.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.FormBorderColor))
              {
                var borderColorConstraints = ParentViewModel.ResultOptionViewModel.NeedleDataConstraints.Where(itm => itm.SelectedCategoryViewModel != null && itm.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.FormBorderColor).ToList();
                if (borderColorConstraints.Any())
                {
                  attributesToReplace.Add(new KeyValuePair<DrawingAttributeKind, object>(DrawingAttributeKind.FormBorderColor, borderColorConstraints.First().SelectedItem));
                }
              }
              var drawingAttributesToReplace = ParentViewModel.GetValidDrawingAttributesToReplace(attributesToReplace, out _);
              if (attributesToReplace.Count != drawingAttributesToReplace.Count)
              {
                exitAdd = true;
                OnRemoveConstraintCommandExecute(constraint);
              }
            }
            break;
          // other version: case DrawingAttributeKind.MarkForm:
            // Clears any earlier form-mark rule of the same mode first, so at most one is kept.
          //   if (IsSearchOption)
          //   {
          //     ParentViewModel.SearchAndReplaceBusiness.RemoveSearchConstraintNeedleDataItem(NeedleDataKind.FormBorderSpecialMarkColor);
          //   }
          //   else if (IsExchange)
          //   {
          //     ParentViewModel.SearchAndReplaceBusiness.RemoveExchangeConstraintNeedleDataItem(NeedleDataKind.FormBorderSpecialMarkColor);
          //   }
          //   else
          //   {
          //     ParentViewModel.SearchAndReplaceBusiness.RemoveReplaceConstraintNeedleDataItem(NeedleDataKind.FormBorderSpecialMarkColor);
          //   }
          //   if (item is ITableItemFormMarksViewModel tableItemFormMarksViewModel)
          //   {
          //     key = tableItemFormMarksViewModel.Key.Key;
          //   }

          //   // Replace only. At most one attribute is checked, but the count is compared with every
          //   // MarkForm constraint that has a selected item. With two such constraints the counts
          //   // can never match, so this one is removed.
          //   if (!IsSearchOption && !IsExchange)
          //   {
          //     var attributesToReplace = new List<KeyValuePair<DrawingAttributeKind, object>>();
          //     var selectedMarkFormConstraints = ParentViewModel.ResultOptionViewModel.NeedleDataConstraints.Where(itm => itm.SelectedCategoryViewModel != null && itm.SelectedItem != null && false /* other version: itm.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.MarkForm */).ToList();
          //     if (ParentViewModel.ResultOptionViewModel.NeedleDataConstraints.Any(itm => itm.SelectedCategoryViewModel != null && false /* other version: itm.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.MarkForm */))
          //     {
          //       var markFormConstraints = ParentViewModel.ResultOptionViewModel.NeedleDataConstraints.Where(itm => itm.SelectedCategoryViewModel != null && false /* other version: itm.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.MarkForm */).ToList();
          //       if (markFormConstraints.Any())
          //       {
          //         attributesToReplace.Add(new KeyValuePair<DrawingAttributeKind, object>(DrawingAttributeKind.MarkForm, markFormConstraints.First().SelectedItem));
          //       }
          //     }
          //     var drawingAttributesToReplace = ParentViewModel.GetValidDrawingAttributesToReplace(attributesToReplace, out _);
          //     if (selectedMarkFormConstraints.Count != drawingAttributesToReplace.Count)
          //     {
          //       exitAdd = true;
          //       OnRemoveConstraintCommandExecute(constraint);
          //     }
          //   }
          //   break;
          // other version: case DrawingAttributeKind.SymbolsByDrawIn:
          //   if (item is SymbolItemViewModel symbolItemViewModel)
          //   {
          //     key = (int)symbolItemViewModel.InnerSymbolItemViewModel.Value;
          //   }
          //   break;
          case DrawingAttributeKind.NeedleRangeMarks:
            if (item is NeedleRangeMarkItemViewModel needleRangeMarkItemViewModel)
            {
              key = (int)needleRangeMarkItemViewModel.InnerSymbolItemViewModel.NeedleRangeMark;
            }
            break;
          case DrawingAttributeKind.InsideOutsideForm:
            if (IsSearchOption)
            {
              // other version: ParentViewModel.SearchAndReplaceBusiness.RemoveSearchConstraintNeedleDataItem(NeedleDataKind.FormBorderInsideOutside);
            }
            else if (IsExchange)
            {
              // other version: ParentViewModel.SearchAndReplaceBusiness.RemoveExchangeConstraintNeedleDataItem(NeedleDataKind.FormBorderInsideOutside);
            }
            else
            {
              // other version: ParentViewModel.SearchAndReplaceBusiness.RemoveReplaceConstraintNeedleDataItem(NeedleDataKind.FormBorderInsideOutside);
            }
            // An item of any other type keeps key 0. An inside item gives 0 and an outside item
            // gives 3.
            if (item is InsideOutsideFormRepositoryItemViewModel insideOutsideFormRepositoryItemViewModel)
            {
              key = 0;
              if (insideOutsideFormRepositoryItemViewModel.DrawingAttributeInsideOutsideForm.IsOutsideForm)
              {
                key = 3;
              }
            }
            break;
          // other version: case DrawingAttributeKind.StepMark:
          //   if (item is StepMarkItemViewModel stepMarkItemViewModel)
          //   {
          //     key = (int)stepMarkItemViewModel.GetShapeFlag();
          //     // Replace only: every shape-flag step mark among the result constraints is OR-ed
          //     // together. Each listed flag that is set in that union is then checked as its own
          //     // attribute.
          //     if (!IsSearchOption && !IsExchange)
          //     {
          //       var shapeFlagAttributes = new List<KeyValuePair<DrawingAttributeKind, object>>();
          //       var shapeFlagItems = ParentViewModel.ResultOptionViewModel.NeedleDataConstraints.Where(itm =>
          //       {
          //         if (itm.SelectedCategoryViewModel != null && itm.SelectedItem != null && false /* other version: itm.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.StepMark */)
          //         {
          //           return (itm.SelectedItem as StepMarkItemViewModel)?.IsShapeFlagItem == true;
          //         }
          //         return false;
          //       }).Select(itm => itm.SelectedItem as StepMarkItemViewModel).ToList();
          //       if (stepMarkItemViewModel.IsShapeFlagItem)
          //       {
          //         var shapeFlags = shapeFlagItems.Select(itm => itm.GetShapeFlag()).ToList();
          //         if (shapeFlags.Any())
          //         {
          //           var formFlags = FormFlags.None;
          //           foreach (var shapeFlag in shapeFlags)
          //           {
          //             formFlags |= shapeFlag;
          //           }
          //           if (formFlags != FormFlags.None)
          //           {
          //             // The shape bits are masked out so that only the option flags listed next
          //             // are checked. The result of GetValidDrawingAttributesToReplace is not used
          //             // here, so this check never blocks the add.
          //             var value = formFlags & ~FormFlags.ShapeMask;
          //             FormFlags[] flagsToCheck = [FormFlags.Unify, FormFlags.AccordingInstructions, FormFlags.AccordingSystems, FormFlags.Temporary, FormFlags.Possible, FormFlags.NewElements, FormFlags.NoKnittingLengthAllowed, FormFlags.NoReplacingPossible, FormFlags.CheckFormInColumn, FormFlags.DoNotExtendKnittingTechnology, FormFlags.DoNotChangeKnittingTechnology];
          //             foreach (FormFlags flag in flagsToCheck)
          //             {
          //               if ((value & flag) == flag)
          //               {
          //                 var drawingAttributeShape = DependencyInjectionFactory.GetInstance<IDrawingAttributeFormNeedleData>();
          //                 drawingAttributeShape.CheckAndSetShapeFlags(flag);
          //                 shapeFlagAttributes.Add(new KeyValuePair<DrawingAttributeKind, object>(DrawingAttributeKind.StepMark, drawingAttributeShape));
          //               }
          //             }
          //           }
          //         }
          //         ParentViewModel.GetValidDrawingAttributesToReplace(shapeFlagAttributes, out _);
          //       }
          //     }

          //     // These step-mark types build their own rule and return. Other step-mark types fall
          //     // through to the shared add, with key set to the shape flag and no second key.
          //     switch (stepMarkItemViewModel.StepMarkType)
          //     {
          //       // other version: case StepMarkType.MultiFormatStop:
          //       // other version: case StepMarkType.Stop:
          //       // other version: case StepMarkType.CutGroup:
          //       // other version: case StepMarkType.CutKnittingElement:
          //       // other version: case StepMarkType.CutForm:
          //         if (IsSearchOption)
          //         {
          //           var stepMarkKey = stepMarkItemViewModel.UnionKeyOrId.Key.Key;
          //           // A stop or cut mark whose key is 0 adds no search rule.
          //           if (stepMarkKey == 0)
          //           {
          //             return;
          //           }
          //           // The search key carries extra high bits over the 16-bit key. 0x4000 marks an
          //           // Intach-technology key. For Dobby projects the layer then sets the bits and
          //           // overrides that: front gives 0x8000 and rear gives 0xC000, each OR-ed onto
          //           // the plain key. Example: key 5 on the rear layer becomes 0xC005.
          //           if (false /* other version: stepMarkItemViewModel.UnionKeyOrId.KnittingTechnology == KnittingTechnology.IntachTechnology */)
          //           {
          //             stepMarkKey = new Key16((ushort)(stepMarkItemViewModel.UnionKeyOrId.Key.Key | 0x4000)).Key;
          //           }

          //           if (false /* other version: ParentViewModel.GlobalStatus.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Dobby */)
          //           {
          //             var knittingLayer = stepMarkItemViewModel.UnionKeyOrId.KnittingLayer;
          //             if (knittingLayer.HasValue)
          //             {
          //               knittingLayer = stepMarkItemViewModel.UnionKeyOrId.KnittingLayer;
          //               var kwLayer = KwLayer.L0;
          //               if (knittingLayer.GetValueOrDefault() == kwLayer && knittingLayer.HasValue)
          //               {
          //                 stepMarkKey = new Key16((ushort)(stepMarkItemViewModel.UnionKeyOrId.Key.Key | 0x8000)).Key;
          //               }

          //               knittingLayer = stepMarkItemViewModel.UnionKeyOrId.KnittingLayer;
          //               kwLayer = KwLayer.L1;
          //               if (knittingLayer.GetValueOrDefault() == kwLayer && knittingLayer.HasValue)
          //               {
          //                 stepMarkKey = new Key16((ushort)(stepMarkItemViewModel.UnionKeyOrId.Key.Key | 0xC000)).Key;
          //               }
          //             }
          //           }

          //           ParentViewModel.SearchAndReplaceBusiness.AddSearchConstraintNeedleDataItem(DrawingAttributeKind.StepMark, key, stepMarkKey, isInvert);
          //         }
          //         else if (IsExchange)
          //         {
          //           // For exchange and replace, the selected knitting element is cut to its
          //           // current region and sent together with the shape flag. Without an element
          //           // with a module, no rule is added.
          //           if (stepMarkItemViewModel.KnittingActionSelectorHelper.SelectedKnittingAction is KnittingElementSelectionItemViewModel exchangeElement && exchangeElement.ModuleViewModelBase != null)
          //           {
          //             var region = SearchAndReplaceViewModel.GetCurrentKnittingElementRegion(exchangeElement);
          //             var moduleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
          //             moduleRegionHost.Module = exchangeElement.ModuleViewModelBase.ModuleData;
          //             var regionizedModule = moduleRegionHost.GetRegionizedModule(region);
          //             ParentViewModel.SearchAndReplaceBusiness.AddExchangeConstraintNeedleDataItem(DrawingAttributeKind.StepMark, (FormFlags)key, regionizedModule);
          //           }
          //         }
          //         else if (stepMarkItemViewModel.KnittingActionSelectorHelper.SelectedKnittingAction is KnittingElementSelectionItemViewModel replaceElement && replaceElement.ModuleViewModelBase != null)
          //         {
          //           var region = SearchAndReplaceViewModel.GetCurrentKnittingElementRegion(replaceElement);
          //           var moduleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
          //           moduleRegionHost.Module = replaceElement.ModuleViewModelBase.ModuleData;
          //           var regionizedModule = moduleRegionHost.GetRegionizedModule(region);
          //           ParentViewModel.SearchAndReplaceBusiness.AddReplaceConstraintNeedleDataItem(DrawingAttributeKind.StepMark, (FormFlags)key, regionizedModule);
          //         }
          //         return;
          //     }
          //   }
          //   break;
          case DrawingAttributeKind.NeedleActions:
            if (item is NeedleActionItemViewModel needleActionItemViewModel)
            {
              key = (int)needleActionItemViewModel.InnerNeedleActionItemViewModel.NeedleActionIds.Front;
              secondKey = (int)needleActionItemViewModel.InnerNeedleActionItemViewModel.NeedleActionIds.Rear;
            }
            else if (item is DefaultNeedleActionItemViewModel defaultNeedleActionItemViewModel)
            {
              key = (int)defaultNeedleActionItemViewModel.NeedleActionIds.Front;
              secondKey = (int)defaultNeedleActionItemViewModel.NeedleActionIds.Rear;
            }

            break;
          case DrawingAttributeKind.SystemModification:
            if (item is SystemModificationRepositoryItemViewModel systemModificationRepositoryItemViewModel)
            {
              // Replace only: the front and rear values of all system-modification constraints are
              // OR-ed into one attribute and checked. The result is not used, so the add below
              // always runs.
              if (!IsSearchOption && !IsExchange)
              {
                var systemModificationItems = ParentViewModel.ResultOptionViewModel.NeedleDataConstraints.Where(itm => itm.SelectedCategoryViewModel != null && itm.SelectedItem != null && itm.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.SystemModification && itm.SelectedItem is SystemModificationRepositoryItemViewModel).Select(itm => itm.SelectedItem as SystemModificationRepositoryItemViewModel);
                var attributesToReplace = new List<KeyValuePair<DrawingAttributeKind, object>>();
                var systemModificationData = DependencyInjectionFactory.GetInstance<IDrawingAttributeSystemModificationNeedleData>();
                foreach (var systemModificationItem in systemModificationItems)
                {
                  systemModificationData.Front |= systemModificationItem.SystemModificationItemViewModel.Value.Item1;
                  systemModificationData.Rear |= systemModificationItem.SystemModificationItemViewModel.Value.Item2;
                }
                attributesToReplace.Add(new KeyValuePair<DrawingAttributeKind, object>(DrawingAttributeKind.SystemModification, systemModificationData));
                ParentViewModel.GetValidDrawingAttributesToReplace(attributesToReplace, out _);
              }

              if (IsSearchOption)
              {
                ParentViewModel.SearchAndReplaceBusiness.AddSearchConstraintNeedleDataItem(DrawingAttributeKind.SystemModification, (int)systemModificationRepositoryItemViewModel.SystemModificationItemViewModel.Value.Item1, (int)systemModificationRepositoryItemViewModel.SystemModificationItemViewModel.Value.Item2, isInvert);
              }
              else if (IsExchange)
              {
                ParentViewModel.SearchAndReplaceBusiness.AddExchangeConstraintNeedleDataItem(DrawingAttributeKind.SystemModification, (int)systemModificationRepositoryItemViewModel.SystemModificationItemViewModel.Value.Item1, (int)systemModificationRepositoryItemViewModel.SystemModificationItemViewModel.Value.Item2);
              }
              else
              {
                ParentViewModel.SearchAndReplaceBusiness.AddReplaceConstraintNeedleDataItem(DrawingAttributeKind.SystemModification, (int)systemModificationRepositoryItemViewModel.SystemModificationItemViewModel.Value.Item1, (int)systemModificationRepositoryItemViewModel.SystemModificationItemViewModel.Value.Item2);
              }
            }

            // Returns for any item type, so HasConstraints is not raised for this kind.
            return;
          case DrawingAttributeKind.KnittingElement:
            if (item is KnittingElementSelectionItemViewModel knittingElementSelectionItemViewModel && knittingElementSelectionItemViewModel.ModuleViewModelBase != null)
            {
              var moduleData = knittingElementSelectionItemViewModel.ModuleViewModelBase.ModuleData;
              // Elements with connections are refused with a warning and no rule is added in any
              // mode.
              if (moduleData.MetaData.HasConnections)
              {
                PhxMessageBox.Show(Translation["SearchAndReplace_NotSupport_ElementWithConnections"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
              }

              if (IsSearchOption)
              {
                // DjPro projects get no knitting-element search rule. Exchange and replace still
                // apply there.
                if (true /* other version: ParentViewModel.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.DjPro */)
                {
                  var region = SearchAndReplaceViewModel.GetCurrentKnittingElementRegion(knittingElementSelectionItemViewModel);
                  var moduleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
                  moduleRegionHost.Module = moduleData;
                  var regionizedModule = moduleRegionHost.GetRegionizedModule(region);
                  var cutModules = constraint.SearchCutModules;
                  ParentViewModel.SearchAndReplaceBusiness.AddSearchConstraintKnittingElementItem(regionizedModule, isInvert, cutModules);
                }
              }
              else if (IsExchange)
              {
                var region = SearchAndReplaceViewModel.GetCurrentKnittingElementRegion(knittingElementSelectionItemViewModel);
                var moduleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
                moduleRegionHost.Module = moduleData;
                var regionizedModule = moduleRegionHost.GetRegionizedModule(region);
                var canReplaceMultiple = constraint.CanReplaceMultiple;
                var offsetY = constraint.KnittingElementOffsetY;
                var offsetX = constraint.KnittingElementOffsetX;
                ParentViewModel.SearchAndReplaceBusiness.AddExchangeConstraintKnittingElementItem(regionizedModule, canReplaceMultiple, offsetY, offsetX);
              }
              else
              {
                var region = SearchAndReplaceViewModel.GetCurrentKnittingElementRegion(knittingElementSelectionItemViewModel);
                var moduleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
                moduleRegionHost.Module = moduleData;
                var regionizedModule = moduleRegionHost.GetRegionizedModule(region);
                var canReplaceMultiple = constraint.CanReplaceMultiple;
                var offsetY = constraint.KnittingElementOffsetY;
                var offsetX = constraint.KnittingElementOffsetX;
                ParentViewModel.SearchAndReplaceBusiness.AddReplaceConstraintKnittingElementItem(regionizedModule, canReplaceMultiple, offsetY, offsetX);
              }
            }
            // Returns even when no element or module is selected, so HasConstraints is not raised
            // for this kind.
            return;
        }
      }

      if (IsSearchOption)
      {
        if (secondKey.HasValue)
        {
          ParentViewModel.SearchAndReplaceBusiness.AddSearchConstraintNeedleDataItem(drawingAttribute, key, secondKey.Value, isInvert);
        }
        else
        {
          ParentViewModel.SearchAndReplaceBusiness.AddSearchConstraintNeedleDataItem(drawingAttribute, key, isInvert);
        }
      }
      else if (IsExchange)
      {
        if (secondKey.HasValue)
        {
          ParentViewModel.SearchAndReplaceBusiness.AddExchangeConstraintNeedleDataItem(drawingAttribute, key, secondKey.Value);
        }
        else
        {
          ParentViewModel.SearchAndReplaceBusiness.AddExchangeConstraintNeedleDataItem(drawingAttribute, key);
        }
      }
      else if (!exitAdd)
      {
        if (secondKey.HasValue)
        {
          ParentViewModel.SearchAndReplaceBusiness.AddReplaceConstraintNeedleDataItem(drawingAttribute, key, secondKey.Value);
        }
        else
        {
          ParentViewModel.SearchAndReplaceBusiness.AddReplaceConstraintNeedleDataItem(drawingAttribute, key);
        }
      }
      OnPropertyChanged(() => HasConstraints);
    }

  }
}
