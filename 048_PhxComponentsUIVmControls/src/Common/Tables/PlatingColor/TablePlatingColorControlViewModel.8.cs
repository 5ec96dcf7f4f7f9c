/*
 * Builds the weft-yarn option list for the plating color table, adds a plating color together with
 * a matching color-table entry, and assigns a yarn reference to one slot of the selected row.
 * InitWeftYarnCollection filters the items of the weft yarn flags view model by project kind,
 * feature flag, the machine's supported yarn carriers and presser foot type, and stores the result
 * in WeftYarnCollection. OnAddItemCommandExecute creates two linked items under one key.
 * OnAssignYpiCommandExecute writes to a row only when the selected cells belong to exactly one
 * row, then closes the related drop-downs.
 */
using GongSolutions.Wpf.DragDrop;
using Phx.Common.FilterExpressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.ItemBehaviour;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.Base.Data;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;
using Phx.Framework;
using Phx.Framework.WpfControls.Controls;
using System;
using System.Linq;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Common.Tables.PlatingColor
{
    public partial class TablePlatingColorControlViewModel : TableBaseControlViewModel<ITableItemRefColor>
    {
        /// <summary>
        /// Only Ombre and Plating projects get a filtered list; every other project kind gets the
        /// full flag list. For Ombre or Plating with neither SupportWeftYarn nor SupportYpi set, no
        /// branch runs and WeftYarnCollection keeps its previous value.
        /// </summary>
        private void InitWeftYarnCollection()
        {

            var weftYarnFlagsViewModel = (Phx.Components.ViewModelFactory.ViewModel.Factory.GetWeftYarnFlagsViewModel());

            if (PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Ombre ||
                PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Plating)
            {
                var patternCollection = PatternProjectDataViewModel.PatternCollectionViewModel;

                // When PatternCollectionViewModel is null, the null-conditional comparison yields
                // false, so both presser foot flags are false and the stricter non-jacquard
                // filters are used.
                bool isPresserFootFlatJacquardCam =
                    patternCollection?.MachineDataViewModel.MachineData.Attrib.System.PresserFootType == PresserFootType.FlatJacquard;

                bool isPresserFootFloatJacquardCam =
                    patternCollection?.MachineDataViewModel.MachineData.Attrib.System.PresserFootType == PresserFootType.Jacquard;

                // The two SupportWeftYarn branches differ in one way: with the feature enabled
                // N2N2 stays in the list, without it N2N2 is always removed.
                if (SupportWeftYarn && Features.IsFeatureEnabled(FeatureKind._003_01_109_100))
                {
                    // A null pattern collection also gives null here, which is treated the same as
                    // a machine without the YjNormalCam carrier type.
                    var yjNormalCam = PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel.MachineData.Attrib.SupportedYc.AllSupportedYcTypes
                                                              .FirstOrDefault(x => x.YcType == YcType.YjNormalCam);

                    // Without YjNormalCam, Ypi3, Ypi4, Ypi5 and Ypi3Ypi7 are removed; Ypi2 is kept
                    // only when the presser foot is FlatJacquard or Jacquard.
                    if (yjNormalCam == null)
                    {
                        if (isPresserFootFlatJacquardCam || isPresserFootFloatJacquardCam)
                        {
                            this.WeftYarnCollection = new System.Windows.Data.ListCollectionView(
                         weftYarnFlagsViewModel.Items.Where(itm => itm.Value != WeftYarnFlags.Ypi3 && itm.Value != WeftYarnFlags.Ypi4 && itm.Value != WeftYarnFlags.Ypi5 && itm.Value != WeftYarnFlags.Ypi3Ypi7).ToList());
                        }
                        else
                        {
                            this.WeftYarnCollection = new System.Windows.Data.ListCollectionView(
                         weftYarnFlagsViewModel.Items.Where(itm => itm.Value != WeftYarnFlags.Ypi3 && !(itm.Value == WeftYarnFlags.Ypi2) && itm.Value != WeftYarnFlags.Ypi4 && itm.Value != WeftYarnFlags.Ypi5 && itm.Value != WeftYarnFlags.Ypi3Ypi7).ToList());
                        }
                        
                    }
                    else
                    {
                        // A machine with YjNormalCam, with the feature enabled, offers every flag
                        // unfiltered.
                        this.WeftYarnCollection = new System.Windows.Data.ListCollectionView(weftYarnFlagsViewModel.Items);
                    }
                }
                else if (SupportWeftYarn && !Features.IsFeatureEnabled(FeatureKind._003_01_109_100))
                {
                    var yjNormalCam = PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel.MachineData.Attrib.SupportedYc.AllSupportedYcTypes
                                                            .FirstOrDefault(x => x.YcType == YcType.YjNormalCam);

                    // Same carrier and presser foot rules as the enabled branch, with N2N2 removed
                    // on top in every case.
                    if (yjNormalCam == null)
                    {
                        if (isPresserFootFlatJacquardCam || isPresserFootFloatJacquardCam)
                        {
                            this.WeftYarnCollection = new System.Windows.Data.ListCollectionView(
                         weftYarnFlagsViewModel.Items.Where(itm => itm.Value != WeftYarnFlags.N2N2 && itm.Value != WeftYarnFlags.Ypi3 && itm.Value != WeftYarnFlags.Ypi4 && itm.Value != WeftYarnFlags.Ypi5 && itm.Value != WeftYarnFlags.Ypi3Ypi7).ToList());
                        }
                        else
                        {
                            this.WeftYarnCollection = new System.Windows.Data.ListCollectionView(
                         weftYarnFlagsViewModel.Items.Where(itm => itm.Value != WeftYarnFlags.N2N2 && itm.Value != WeftYarnFlags.Ypi3 
                         && itm.Value != WeftYarnFlags.Ypi2 && itm.Value != WeftYarnFlags.Ypi4 
                         && itm.Value != WeftYarnFlags.Ypi5 && itm.Value != WeftYarnFlags.Ypi3Ypi7).ToList());
                        }
                        
                    }
                    else
                    {
                        // With YjNormalCam present, N2N2 is the only flag removed.
                        this.WeftYarnCollection = new System.Windows.Data.ListCollectionView(
                        weftYarnFlagsViewModel.Items.Where(itm => itm.Value != WeftYarnFlags.N2N2).ToList() );
            
                    }
                }
                
                else if (SupportYpi == true)
                {
                    this.WeftYarnCollection = new System.Windows.Data.ListCollectionView(
                    weftYarnFlagsViewModel.Items.Where(itm => itm.Value == WeftYarnFlags.Ypi1 || itm.Value == WeftYarnFlags.N1).ToList());
                }
            }
            else
            {
                this.WeftYarnCollection = new System.Windows.Data.ListCollectionView(weftYarnFlagsViewModel.Items);
            }
        }


        /// <summary>
        /// Both new items are created and added inside one TransactionUnit scope tagged
        /// AddPlatingColor, which is disposed after the second AddItem.
        /// </summary>
        private void OnAddItemCommandExecute()
        {
            using (TransactionUnit unit = new TransactionUnit(TransactionId.AddPlatingColor))
            {
                ITableItemRefPlatingColor tableItem = TablePlatingColorViewModel.CreateItem();
                // The key is taken from the color table's data so that the plating item and its
                // color entry can share it; for example, if the next free key is 12, both items
                // get Key 12.
                tableItem.Key = this.PatternProjectDataViewModel.TableColorViewModel.DataTable.GetNextFreePlatingColorKey();

                ITableItemRefColor tableItemColor = this.PatternProjectDataViewModel.TableColorViewModel.CreateItem();
                tableItemColor.Key = tableItem.Key;
                // The color entry is added before the plating item, so the shared key already
                // exists in the color table when the plating item is added.
                this.PatternProjectDataViewModel.TableColorViewModel.AddItem(tableItemColor);
                TablePlatingColorViewModel.AddItem(tableItem);
            }
        }
        /// <summary>
        /// obj pairs the chosen yarn view model with a slot number from 1 to 8. A null argument
        /// returns at once and leaves every drop-down as it is.
        /// </summary>
        private void OnAssignYpiCommandExecute(Tuple<ViewModelFactory.PatternProject.TableRepositories.YpiRef.ITableItemYpiViewModel, int> obj)
        {
            if (obj == null)
            {
                return;
            }
            // Cells are reduced to distinct row view models: three selected cells in one plating
            // color row give one item, while cells spread over two rows give two items and nothing
            // is assigned. Rows of other wrapper types are dropped by OfType.
            var list = this.SelectedDataGridCells
                .GroupBy(cell => cell.Item).ToList()                         
                .Select(group => group.Key)                                 
                .OfType<TableItemPlatingColorWrapperViewModel>()            
                .Select(row => row.ItemViewModel)                           
                .GroupBy(_cell => _cell)                                    
                .Select(_cell => _cell.Key).ToList();
            if (list.Count == 1)
            {
                var item = list[0];
                // A slot number outside 1 to 8 matches no case, so no key changes, but the
                // drop-downs below are still closed.
                switch (obj.Item2)
                {
                    case 1:
                        // Setting a slot's yarn key also clears that slot's weft yarn flags to
                        // Empty, so a slot does not keep flags from a previous assignment.
                        item.Ypi1Key = obj.Item1.Key;
                        item.WeftYarnFlags1 = WeftYarnFlags.Empty;
                        break;
                    case 2:
                        item.Ypi2Key = obj.Item1.Key;
                        item.WeftYarnFlags2 = WeftYarnFlags.Empty;
                        break;
                    case 3:
                        item.Ypi3Key = obj.Item1.Key;
                        item.WeftYarnFlags3 = WeftYarnFlags.Empty;
                        break;
                    case 4:
                        item.Ypi4Key = obj.Item1.Key;
                        item.WeftYarnFlags4 = WeftYarnFlags.Empty;
                        break;
                    case 5:
                        item.Ypi5Key = obj.Item1.Key;
                        item.WeftYarnFlags5 = WeftYarnFlags.Empty;
                        break;
                    case 6:
                        item.Ypi6Key = obj.Item1.Key;
                        item.WeftYarnFlags6 = WeftYarnFlags.Empty;
                        break;
                    case 7:
                        item.Ypi7Key = obj.Item1.Key;
                        item.WeftYarnFlags7 = WeftYarnFlags.Empty;
                        break;
                    case 8:
                        item.Ypi8Key = obj.Item1.Key;
                        item.WeftYarnFlags8 = WeftYarnFlags.Empty;
                        break;
                }
                // All eight slot drop-downs of the current selection item are closed, whichever
                // slot was assigned; this happens only when exactly one row was selected.
                currentColorSelectionItem.IsSlot1DropDownOpen = false;
                currentColorSelectionItem.IsSlot2DropDownOpen = false;
                currentColorSelectionItem.IsSlot3DropDownOpen = false;
                currentColorSelectionItem.IsSlot4DropDownOpen = false;
                currentColorSelectionItem.IsSlot5DropDownOpen = false;
                currentColorSelectionItem.IsSlot6DropDownOpen = false;
                currentColorSelectionItem.IsSlot7DropDownOpen = false;
                currentColorSelectionItem.IsSlot8DropDownOpen = false;
            }
            // The color selection drop-down closes for every non-null argument, including when
            // zero or several rows were selected and nothing was assigned.
            ColorSelectionViewModel.IsDropDownOpen = false;
        }
    }
}
