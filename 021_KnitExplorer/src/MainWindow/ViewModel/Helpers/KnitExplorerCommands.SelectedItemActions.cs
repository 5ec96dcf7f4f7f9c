/*
 * Handles the commands that act on the explorer's active directory and its selected items: paste,
 * paste as link, delete, rename, properties, opening an item's path and sending a file to a
 * machine. The handlers read shared state through providerViewModel: ActiveDirectory,
 * SelectedItems, SearchOptions and RepositoryProvider. Each can-execute method refuses work in the
 * recycle bin, in quick access, during a search, or in a team repository that is offline or needs
 * synchronisation. Clipboard-based checks decide which data formats are acceptable. Execute
 * methods show a wait cursor while they work and restore it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using KnitExplorer.RepositoryProviderViewModels;
using KnitExplorer.RepositoryProviderViewModels.Items;
using Microsoft.Win32;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.Repository;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.SendToMachine;

namespace KnitExplorer.MainWindow.ViewModel.Helpers
{
    public partial class KnitExplorerCommands : BindingBase
    {
        /// <summary>
        /// Checks run in a fixed order: directory kind and search, then team share state, then
        /// clipboard formats. Which clipboard formats are accepted depends on whether the active
        /// directory is a machine folder. Non-machine folders take element, arrangement, yarn,
        /// shape and repository-item formats. Machine folders take machine formats or repository
        /// items.
        /// </summary>
        private bool OnPasteCommandCanExecute(object obj)
        {
            // Test für alle nicht unterstützten Verzeichnistypen
            if (providerViewModel.ActiveDirectory?.UiDirectoryKind == ExplorerDirectoryKind.RecycleBin ||
                providerViewModel.ActiveDirectory?.UiDirectoryKind == ExplorerDirectoryKind.QuickAccess ||
                providerViewModel.SearchOptions.IsSearchActive)
            {
                return false;
            }

            // The null-conditional yields null when no directory is active, and null never equals
            // RepositoryKind.Team, so this block is skipped in that case.
            if (providerViewModel.ActiveDirectory?.RepositoryItem.RepositoryKind == RepositoryKind.Team)
            {
                if (providerViewModel.RepositoryProvider.IsShareOffline
                    || providerViewModel.RepositoryProvider.IsShareSynchonizeRequired)
                {
                    return false;
                }
            }

            if (!providerViewModel.IsMachineFolder())
            {
                // Switching on a bool with "case true when" guards tests the guards top to bottom.
                // When ActiveDirectory is null, no case matches and default returns false.
                switch (providerViewModel.ActiveDirectory != null)
                {
                    case true when Clipboard.ContainsData("KnittingElement"):
                    case true when Clipboard.ContainsData("KnittingElementCollection"):
                    case true when Clipboard.ContainsData("PatternElement"):
                    case true when Clipboard.ContainsData("PatternElementCollection"):
                    case true when Clipboard.ContainsData("RepositoryItem"):
                    case true when Clipboard.ContainsData("RepositoryItemCollection"):
                    case true when Clipboard.ContainsData("ColorArrangeElement"):
                    case true when Clipboard.ContainsData("ColorArrangeElementCollection"):
                    case true when Clipboard.ContainsData("ModuleArrangeElement"):
                    case true when Clipboard.ContainsData("ModuleArrangeElementCollection"):
                    case true when Clipboard.ContainsData("YarnType"):
                    case true when Clipboard.ContainsData("YarnTypeCollection"):
                    case true when Clipboard.ContainsData("YarnTexture"):
                    case true when Clipboard.ContainsData("YarnTextureCollection"):
                    case true when Clipboard.ContainsData("YarnElementCollection"):
                    case true when Clipboard.ContainsData("LineShape"):
                    case true when Clipboard.ContainsData("ShapeCollection"):
                    case true when Clipboard.ContainsData("GradingShape"):
                        return true;

                    // This case is reached only when none of the formats above are present.
                    // Grading shape collections are then accepted only if no machine data shares
                    // the clipboard.
                    case true when Clipboard.ContainsData("ShapeCollectionGrading"):

                        return !Clipboard.ContainsData("Machine") && !Clipboard.ContainsData("MachineCollection");

                    default:
                        return false;
                }
            }
            else
            {
                // Machine, MachineCollection and RepositoryItem are accepted outright.
                // RepositoryItemCollection is accepted only when no element or shape format
                // accompanies it. Example: RepositoryItemCollection together with
                // KnittingElementCollection gives false, but the same clipboard plus Machine gives
                // true, because the Machine case matches first.
                switch (providerViewModel.ActiveDirectory != null)
                {
                    case true when Clipboard.ContainsData("Machine"):
                    case true when Clipboard.ContainsData("MachineCollection"):
                    case true when Clipboard.ContainsData("RepositoryItem"):
                    case true when Clipboard.ContainsData("RepositoryItemCollection") &&
                                   !Clipboard.ContainsData("KnittingElement") &&
                                   !Clipboard.ContainsData("KnittingElementCollection") &&
                                   !Clipboard.ContainsData("PatternElement") &&
                                   !Clipboard.ContainsData("PatternElementCollection") &&
                                   !Clipboard.ContainsData("ColorArrangeElement") &&
                                   !Clipboard.ContainsData("ColorArrangeElementCollection") &&
                                   !Clipboard.ContainsData("ModuleArrangeElement") &&
                                   !Clipboard.ContainsData("ModuleArrangeElementCollection") &&
                                   !Clipboard.ContainsData("YarnType") &&
                                   !Clipboard.ContainsData("YarnTypeCollection") &&
                                   !Clipboard.ContainsData("YarnTexture") &&
                                   !Clipboard.ContainsData("YarnTextureCollection") &&
                                   !Clipboard.ContainsData("GradingShape") &&
                                   !Clipboard.ContainsData("ShapeCollectionGrading") &&
                                   !Clipboard.ContainsData("LineShape") && !Clipboard.ContainsData("ShapeCollection") &&
                                   !Clipboard.ContainsData("YarnElementCollection"):
                        return true;

                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Pastes only the first clipboard format found, in the order of this else-if chain. Single
        /// formats hold one serialized string; collection formats hold a List&lt;string&gt;. If
        /// GetData returns another type, or no branch matches, succeed stays false and the warning
        /// below is shown. For collections, succeed reflects the last paste, and the loop stops at
        /// the first failure.
        /// </summary>
        private async void OnPasteAsLinkCommandExecute()
        {
            if (providerViewModel.ActiveDirectory != null)
            {
                // The previous override cursor is kept so it can be restored after all branches,
                // rather than resetting to null.
                var oldCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;

                var succeed = false;
                if (Clipboard.ContainsData("KnittingElement"))
                {
                    if (Clipboard.GetData("KnittingElement") is string serializedElement)
                    {
                        succeed = providerViewModel.PasteKnittingElementAsLinkFromXml(serializedElement);
                    }
                }
                else if (Clipboard.ContainsData("KnittingElementCollection"))
                {
                    if (Clipboard.GetData("KnittingElementCollection") is List<string> serializedElements)
                    {
                        foreach (var serializedElement in serializedElements)
                        {
                            succeed = providerViewModel.PasteKnittingElementAsLinkFromXml(serializedElement);
                            if (!succeed)
                            {
                                break;
                            }
                            // Awaiting between items returns control to the UI thread's dispatcher
                            // so the window stays responsive. Because WPF's synchronization
                            // context is captured, the loop continues on the UI thread, where the
                            // Clipboard and the view model are used.
                            await Task.Delay(25);
                        }
                    }
                }
                else if (Clipboard.ContainsData("PatternElement"))
                {
                    if (Clipboard.GetData("PatternElement") is string serializedElement)
                    {
                        succeed = providerViewModel.PastePatternElementAsLinkFromXml(serializedElement);
                    }
                }
                else if (Clipboard.ContainsData("PatternElementCollection"))
                {
                    if (Clipboard.GetData("PatternElementCollection") is List<string> serializedElements)
                    {
                        foreach (var serializedElement in serializedElements)
                        {
                            succeed = providerViewModel.PastePatternElementAsLinkFromXml(serializedElement);
                            if (!succeed)
                            {
                                break;
                            }
                            await Task.Delay(25);
                        }
                    }
                }
                else if (Clipboard.ContainsData("ColorArrangeElement"))
                {
                    if (Clipboard.GetData("ColorArrangeElement") is string serializedElement)
                    {
                        succeed = providerViewModel.PasteColorArrangeElementAsLinkFromXml(serializedElement);
                    }
                }
                else if (Clipboard.ContainsData("ColorArrangeElementCollection"))
                {
                    if (Clipboard.GetData("ColorArrangeElementCollection") is List<string> serializedElements)
                    {
                        foreach (var serializedElement in serializedElements)
                        {
                            succeed = providerViewModel.PasteColorArrangeElementAsLinkFromXml(serializedElement);
                            if (!succeed)
                            {
                                break;
                            }
                            await Task.Delay(25);
                        }
                    }
                }
                else if (Clipboard.ContainsData("ModuleArrangeElement"))
                {
                    if (Clipboard.GetData("ModuleArrangeElement") is string serializedElement)
                    {
                        // Module arrangement elements go through the knitting-arrange paste
                        // method; there is no separate module method here.
                        succeed = providerViewModel.PasteKnittingArrangeElementAsLinkFromXml(serializedElement);
                    }
                }
                else if (Clipboard.ContainsData("ModuleArrangeElementCollection"))
                {
                    if (Clipboard.GetData("ModuleArrangeElementCollection") is List<string> serializedElements)
                    {
                        foreach (var serializedElement in serializedElements)
                        {
                            succeed = providerViewModel.PasteKnittingArrangeElementAsLinkFromXml(serializedElement);
                            if (!succeed)
                            {
                                break;
                            }
                            await Task.Delay(25);
                        }
                    }
                }
                else if (Clipboard.ContainsData("YarnType"))
                {
                    if (Clipboard.GetData("YarnType") is string serializedElement)
                    {
                        // Only single yarn types and textures are handled here. A clipboard
                        // holding only YarnTypeCollection or YarnTextureCollection matches no
                        // branch and ends in the warning.
                        succeed = providerViewModel.PasteYarnTypeAsLinkFromXml(serializedElement);
                    }
                }
                else if (Clipboard.ContainsData("YarnTexture"))
                {
                    if (Clipboard.GetData("YarnTexture") is string serializedElement)
                    {
                        succeed = providerViewModel.PasteYarnTextureAsLinkFromXml(serializedElement);
                    }
                }
                else if (Clipboard.ContainsData("Machine"))
                {
                    if (Clipboard.GetData("Machine") is string serializedElement)
                    {
                        succeed = providerViewModel.PasteMachineAsLinkFromXml(serializedElement);
                    }
                }
                else if (Clipboard.ContainsData("MachineCollection"))
                {
                    if (Clipboard.GetData("MachineCollection") is List<string> serializedElements)
                    {
                        foreach (var serializedElement in serializedElements)
                        {
                            succeed = providerViewModel.PasteMachineAsLinkFromXml(serializedElement);
                            if (!succeed)
                            {
                                break;
                            }
                            await Task.Delay(25);
                        }
                    }
                }
                else if (Clipboard.ContainsData("LineShape"))
                {
                    if (Clipboard.GetData("LineShape") is string serializedElement)
                    {
                        succeed = providerViewModel.PasteLineShapeAsLinkFromXml(serializedElement);
                    }
                }
                else if (Clipboard.ContainsData("ShapeCollection"))
                {
                    if (Clipboard.GetData("ShapeCollection") is List<string> serializedElements)
                    {
                        foreach (var serializedElement in serializedElements)
                        {
                            succeed = providerViewModel.PasteLineShapeAsLinkFromXml(serializedElement);
                            if (!succeed)
                            {
                                break;
                            }
                            await Task.Delay(25);
                        }
                    }
                }
                else if (Clipboard.ContainsData("GradingShape"))
                {
                    if (Clipboard.GetData("GradingShape") is string serializedElement)
                    {
                        succeed = providerViewModel.PasteGradingShapeAsLinkFromXml(serializedElement);
                    }
                }
                else if (Clipboard.ContainsData("ShapeCollectionGrading"))
                {
                    if (Clipboard.GetData("ShapeCollectionGrading") is List<string> serializedElements)
                    {
                        foreach (var serializedElement in serializedElements)
                        {
                            succeed = providerViewModel.PasteGradingShapeAsLinkFromXml(serializedElement);
                            if (!succeed)
                            {
                                break;
                            }
                            await Task.Delay(25);
                        }
                    }
                }
                else if (Clipboard.ContainsData("RepositoryItem"))
                {
                    if (Clipboard.GetData("RepositoryItem") is string serializedItem)
                    {
                        // Repository items are stored as XML text. They are parsed into an
                        // XElement and loaded as a Telegram before pasting, instead of going
                        // through an element-specific XML paste.
                        succeed = providerViewModel.PasteClipboardContentAsLinkFromTelegram(
                            Telegram.LoadTelegram(System.Xml.Linq.XElement.Parse(serializedItem)));
                    }
                }
                else if (Clipboard.ContainsData("RepositoryItemCollection"))
                {
                    if (Clipboard.GetData("RepositoryItemCollection") is List<string> serializedItems)
                    {
                        // Unlike the other collection loops, this one pastes repository items back
                        // to back without a delay.
                        foreach (var serializedItem in serializedItems)
                        {
                            succeed = providerViewModel.PasteClipboardContentAsLinkFromTelegram(
                                Telegram.LoadTelegram(System.Xml.Linq.XElement.Parse(serializedItem)));
                            if (!succeed)
                            {
                                break;
                            }
                        }
                    }
                }

                Mouse.OverrideCursor = oldCursor;

                // The cursor is restored before the warning appears, so the message box is not
                // shown under the wait cursor.
                if (!succeed)
                {
                    PhxMessageBox.Show(Translation["KnitExplorer_MessageBox_DescriptionErrorPasteAsLink"].ToString(),
                        Translation["KnitExplorer_MessageBox_TitleErrorPasteAsLink"].ToString(), MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Unlike plain paste, this refuses team repositories whatever their online state. It also
        /// does not inspect the clipboard, so the command stays enabled with unsupported content,
        /// and execution then reports failure through the warning.
        /// </summary>
        private bool OnPasteAsLinkCommandCanExecute(object obj)
        {
            if (providerViewModel.ActiveDirectory?.RepositoryItem.RepositoryKind == RepositoryKind.Team)
            {
                return false;
            }

            // checks for all not allowed directory types
            if (providerViewModel.ActiveDirectory == null ||
                providerViewModel.ActiveDirectory.UiDirectoryKind == ExplorerDirectoryKind.RecycleBin ||
                providerViewModel.ActiveDirectory.UiDirectoryKind == ExplorerDirectoryKind.QuickAccess ||
                providerViewModel.SearchOptions.IsSearchActive)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Assumes ActiveDirectory is set, since it is dereferenced without a null check. Team
        /// repositories always ask once and then delete permanently. Local repositories delete
        /// permanently only on Shift or inside the recycle bin; otherwise they delete without
        /// asking.
        /// </summary>
        private void OnDeleteSelectedItemsCommandExecute()
        {
            if (providerViewModel.ActiveDirectory.RepositoryItem.RepositoryKind == RepositoryKind.Team)
            {
                if (PhxMessageBox.Show(
                        Translation["KnitExplorer_DeleteMessageBox_DeleteQuestionDeletePermanentTeamDepot"].ToString(),
                        Translation["KnitExplorer_DeleteMessageBox_DeleteQuestionTitle"].ToString(),
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    var oldCursor = Mouse.OverrideCursor;
                    Mouse.OverrideCursor = Cursors.Wait;

                    // Iterates over a copy of the selection so deletions during the loop do not
                    // change the sequence being enumerated. The false argument is the same value
                    // the local branch passes for permanent deletion.
                    foreach (RepositoryItemBaseViewModel d in providerViewModel.SelectedItems.ToList())
                    {
                        providerViewModel.DeleteItemFromRepository(d, false);
                    }

                    Mouse.OverrideCursor = oldCursor;
                }
            }
            else
            {
                var inRecycleBin = providerViewModel.ActiveDirectory.UiDirectoryKind == ExplorerDirectoryKind.RecycleBin;

                // Shift makes the deletion permanent. Inside the recycle bin, deletion is always
                // permanent, because items there can only be removed for good.
                var deletePermanent = (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) || inRecycleBin;

                // Starts as Yes so that non-permanent deletions proceed without a dialog. Only the
                // permanent case can turn it into No.
                var deletePermanentResult = MessageBoxResult.Yes;
                if (deletePermanent)
                {
                    deletePermanentResult = PhxMessageBox.Show(
                        Translation["KnitExplorer_DeleteMessageBox_DeleteQuestionDeletePermanent"].ToString(),
                        Translation["KnitExplorer_DeleteMessageBox_DeleteQuestionTitle"].ToString(),
                        MessageBoxButton.YesNo, MessageBoxImage.Question);
                }

                // The wait cursor is set even if the user answered No, and is restored at the end
                // either way.
                var oldCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;

                if (deletePermanentResult == MessageBoxResult.Yes)
                {
                    var deleteViaQuickAccess = new List<RepositoryItemBaseViewModel>();
                    // Firmware items in the selection are skipped and never deleted. The ToList
                    // snapshot protects the enumeration from changes to SelectedItems.
                    foreach (var item in providerViewModel.SelectedItems
                                 .Where(d => !d.IsFirmware).ToList())
                    {
                        // Looks for a quick access link whose target has the same ItemId as the
                        // item being deleted. Only the first such link per item is found, and
                        // non-link entries never match.
                        var deleteQuickAccess = providerViewModel.QuickAccessDirectory.RepositoryItems.FirstOrDefault(
                            delegate(RepositoryItemBaseViewModel x)
                            {
                                if (x is RepositoryLinkViewModel link)
                                {
                                    return link.LinkTargetViewModel?.ItemId == item.ItemId;
                                }
                                return false;
                            });
                        if (deleteQuickAccess != null)
                        {
                            deleteViaQuickAccess.Add(deleteQuickAccess);
                        }

                        // The second argument is the inverse of deletePermanent. Example: Shift
                        // held gives deletePermanent true, so false is passed; a normal delete
                        // passes true.
                        providerViewModel.DeleteItemFromRepository(item, !deletePermanent);
                    }


                    // Quick access links are removed only after all selected items, using the same
                    // permanence flag as the items they pointed to.
                    foreach (var d in deleteViaQuickAccess.ToList())
                    {
                        providerViewModel.DeleteItemFromRepository(d, !deletePermanent);
                    }
                }

                Mouse.OverrideCursor = oldCursor;
            }
        }

        /// <summary>
        /// An empty selection gives false, because Any() fails. Otherwise every selected item must
        /// be removable and none may be read-only, on top of the team share check.
        /// </summary>
        private bool OnDeleteSelectedItemsCommandCanExecute(object obj)
        {
            if (providerViewModel.ActiveDirectory?.RepositoryItem.RepositoryKind == RepositoryKind.Team)
            {
                if (providerViewModel.RepositoryProvider.IsShareOffline
                    || providerViewModel.RepositoryProvider.IsShareSynchonizeRequired)
                {
                    return false;
                }
            }

            if (providerViewModel.SelectedItems.Any(x => x.IsReadOnly))
            {
                return false;
            }

            return providerViewModel.SelectedItems.Any() && providerViewModel.SelectedItems.All(d => d.CanBeRemoved);
        }

        private void OnRenameSelectedItemCommandExecute()
        {
            // First() would throw on an empty selection. The can-execute check rules that out by
            // requiring exactly one selected item.
            providerViewModel.SelectedItems.First().BaseCanEditDisplayName = true;
        }

        /// <summary>
        /// Rename needs exactly one selected item that is not firmware. The item must not be
        /// read-only, must not be an invalid link, and must not be the shared machines folder. It
        /// must also sit outside the recycle bin and outside an offline or unsynchronised team
        /// share.
        /// </summary>
        private bool OnRenameSelectedItemCommandCanExecute(object obj)
        {
            if (providerViewModel.ActiveDirectory?.UiDirectoryKind == ExplorerDirectoryKind.RecycleBin)
            {
                return false;
            }

            // For deleted items, their source should exist
            if (providerViewModel.SelectedItems.OfType<RepositoryLinkViewModel>()
                .Any(x => !x.IsLinkValid))
            {
                return false;
            }

            // When any item is readonly, no rename allowed.
            if (providerViewModel.SelectedItems.Any(x => x.IsReadOnly))
            {
                return false;
            }

            if (providerViewModel.ActiveDirectory?.RepositoryItem.RepositoryKind == RepositoryKind.Team)
            {
                if (providerViewModel.RepositoryProvider.IsShareOffline
                    || providerViewModel.RepositoryProvider.IsShareSynchonizeRequired)
                {
                    return false;
                }
            }

            // Example: a single selected item whose ItemId equals ConstantId.ShareMachinesFolderId
            // is rejected here. The same folder inside a multi-selection already fails the count
            // check below.
            if (providerViewModel.SelectedItems.Count == 1
                && providerViewModel.SelectedItems[0].ItemId == ConstantId.ShareMachinesFolderId)
            {
                return false;
            }

            return providerViewModel.SelectedItems.Count == 1 && !providerViewModel.SelectedItems[0].IsFirmware;
        }

        /// <summary>
        /// Only the first selected item is used. It is tested against each concrete view model type
        /// in this order, and the first match opens its property editor. An item of any other type,
        /// or an empty selection, does nothing.
        /// </summary>
        private void OnOpenPropertiesCommandExecute()
        {
            var selectedItem = providerViewModel.SelectedItems.FirstOrDefault();

            if (selectedItem is RepositoryColorArrangementViewModel viewModel)
            {
                viewModel.EditProperties();
            }
            else if (selectedItem is RepositoryKnittingArrangeElementViewModel viewModel1)
            {
                viewModel1.EditProperties();
            }
            else if (selectedItem is RepositoryKnittingElementViewModel viewModel2)
            {
                viewModel2.EditProperties();
            }
            else if (selectedItem is RepositoryPatternElementViewModel viewModel3)
            {
                viewModel3.EditProperties();
            }
            else if (selectedItem is RepositoryYarnTypeViewModel viewModel4)
            {
                viewModel4.EditProperties();
            }
            else if (selectedItem is RepositoryYarnTextureViewModel viewModel5)
            {
                viewModel5.EditProperties();
            }
            else if (selectedItem is RepositoryMachineViewModel viewModel6)
            {
                viewModel6.EditProperties();
            }
            else if (selectedItem is RepositoryLineShapeViewModel viewModel7)
            {
                viewModel7.EditProperties();
            }
            else if (selectedItem is RepositoryGradingShapeViewModel viewModel8)
            {
                viewModel8.EditProperties();
            }
        }

        /// <summary>
        /// Requires exactly one selected item whose CanEditProperties is true. The null check
        /// covers an empty selection, where FirstOrDefault returns null.
        /// </summary>
        private bool OnOpenPropertiesCommandCanExecute(object obj)
        {
            if (providerViewModel.ActiveDirectory?.UiDirectoryKind == ExplorerDirectoryKind.RecycleBin)
            {
                return false;
            }


            var selectedItem = providerViewModel.SelectedItems.FirstOrDefault();
            return providerViewModel.SelectedItems.Count == 1 && selectedItem != null && selectedItem.CanEditProperties;
        }

        private void OnOpenItemPathCommandExecute()
        {
            // Acts only on a single selection, matching the can-execute rule.
            if (providerViewModel.SelectedItems.Count == 1)
            {
                RepositoryItemBaseViewModel iteml = providerViewModel.SelectedItems.FirstOrDefault();
                if (iteml != null)
                {
                    // Outside a search, only items whose RepositoryItemType is Directory are
                    // opened. During a search, any single item is opened, and the search is
                    // switched off before OpenPath runs.
                    if (iteml.RepositoryItemType == RepositoryItemType.Directory || providerViewModel.SearchOptions.IsSearchActive)
                    {
                        if (providerViewModel.SearchOptions.IsSearchActive == true)
                        {
                            providerViewModel.SearchOptions.IsSearchActive = false;
                        }

                        iteml.OpenPath();
                    }
                }
            }
        }

        /// <summary>
        /// With exactly one selected item, this is enabled for a link that has a target view model,
        /// or for any item while a search is active. The "as" cast yields null for non-link items,
        /// so those need an active search.
        /// </summary>
        private bool OnOpenItemPathCommandCanExecute(object obj)
        {
            if (providerViewModel.ActiveDirectory?.UiDirectoryKind == ExplorerDirectoryKind.RecycleBin)
            {
                return false;
            }


            var item = providerViewModel.SelectedItems.FirstOrDefault() as RepositoryLinkViewModel;
            if (providerViewModel.SelectedItems.Count == 1)
            {
                return item?.LinkTargetViewModel != null || providerViewModel.SearchOptions.IsSearchActive;
            }

            return false;
        }

        /// <summary>
        /// Takes the first selected item as a machine view model and lets the user pick a file,
        /// with the filter limited to *.zip. It then shows the send dialog modally over the main
        /// window. Only on a positive exit does it start the external send process with the file,
        /// the machine's IP address and online ID, and the two dialog options.
        /// </summary>
        private void OnSendToMachineCommandExecute()
        {
            var ViewModel = providerViewModel.SelectedItems.FirstOrDefault() as RepositoryMachineViewModel;
            OpenFileDialog opnDlg = new OpenFileDialog()
            {
                Filter = "Muster-Zip-Dateien|*.zip||"
            };
            if (opnDlg.ShowDialog() == true)
            {
                string FileName = opnDlg.FileName;
                var dialog = DependencyInjectionFactory.GetInstance<ISendToMachineDialog>();
                dialog.DoModal(Application.Current.MainWindow, false);
                if (dialog.ExitState == DialogExitState.Positive)
                {
                    // Both options are read from the dialog after it closes and are passed through
                    // unchanged to the process starter.
                    var selectedOptionEALL = dialog.IsEALL;
                    var selectedOptionEAY = dialog.IsEAY;

                    try
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        ProcessStarter.StartSendToMachine(FileName, ViewModel.RepositoryMachine.IPAddress, ViewModel.RepositoryMachine.OnlineId, selectedOptionEALL, selectedOptionEAY);
                    }
                    finally
                    {
                        // The finally block clears the override cursor to null even if starting
                        // the process throws, rather than restoring an earlier cursor.
                        Mouse.OverrideCursor = null;
                    }
                }
            }
        }

    }
}
