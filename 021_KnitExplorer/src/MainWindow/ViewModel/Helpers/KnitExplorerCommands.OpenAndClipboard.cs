/*
 * Runs the explorer's open, create-pattern, cut, copy and paste commands on the provider view
 * model's current selection. Open and create-pattern first swap a link for its target, when the
 * target is known. They then start a separate app process with a start option and the item id;
 * their CanExecute methods allow only a single selection outside design mode and the recycle bin.
 * Cut and copy turn each selected item into a telegram and place its XML on the clipboard: a
 * single string under "RepositoryItem", or a list of strings under "RepositoryItemCollection".
 * Paste takes the first clipboard format present in a fixed order and passes its XML to the
 * matching paste method of the provider view model. If the last paste attempt did not succeed, it
 * shows an error box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI;
using Phx.Components.Data;
using KnitExplorer.MainWindow.ViewModel.MainWindow;
using KnitExplorer.RepositoryProviderViewModels;
using KnitExplorer.RepositoryProviderViewModels.Items;
using Phx.Components.Infrastructure;
using System.IO;
using KnitExplorer.RepositoryProviderViewModels.Helpers;
using System.Windows.Data;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.Data.Repository;
using System.Windows;
using System.Xml.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace KnitExplorer.MainWindow.ViewModel.Helpers;

public partial class KnitExplorerCommands : BindingBase
{
    /// <summary>
    /// Uses only the first selected item. A link is replaced by its target view model so that
    /// opening a link opens what it points to, while a link without a known target keeps its own
    /// item type. Each item type that has an editor or viewer starts the app with an argument built
    /// as a dash, a StartOptions value, a colon and the item id.
    /// </summary>
    private void OnOpenSelectedItemCommandExecute()
    {
        var selectedItem = providerViewModel.SelectedItems.FirstOrDefault();
        if (selectedItem != null)
        {
        if (selectedItem is RepositoryLinkViewModel linkViewModel)
            {
            if (linkViewModel.LinkTargetViewModel != null)
                {
                    selectedItem = linkViewModel.LinkTargetViewModel;
                }
            }

        switch (selectedItem.RepositoryItemType)
            {
                // other version: case RepositoryItemType.ProgramKnittingElement: (no such item type here)
                // other version: case RepositoryItemType.KnittingArrangeElement: (its ModuleArrangement is edited below)
                case RepositoryItemType.Machine:
                // Machine, yarn type and yarn texture items reach an empty break, so opening them
                // does nothing, although CanExecute already refuses these types.
                case RepositoryItemType.YarnType:
                case RepositoryItemType.YarnTexture:
                    break;
                case RepositoryItemType.KnittingElement:
                    // The item id is the only data passed to the started process; it has to load
                    // the element itself from that id.
                    ProcessStarter.StartPhxApp($"-{StartOptions.KnittingElementEdit}:{selectedItem.ItemId}");
                    break;
                case RepositoryItemType.PatternElement:
                    ProcessStarter.StartPhxApp($"-{StartOptions.PatternDraftEdit}:{selectedItem.ItemId}");
                    break;
                case RepositoryItemType.ColorArrangement:
                    ProcessStarter.StartPhxApp($"-{StartOptions.ColorArrangementEdit}:{selectedItem.ItemId}");
                    break;
                case RepositoryItemType.ModuleArrangement:
                    ProcessStarter.StartPhxApp($"-{StartOptions.ModuleArrangeEdit}:{selectedItem.ItemId}");
                    break;
                case RepositoryItemType.LineShape:
                    ProcessStarter.StartPhxApp($"-{StartOptions.LineShapeViewer}:{selectedItem.ItemId}");
                    break;
                case RepositoryItemType.GradingShape:
                    ProcessStarter.StartPhxApp($"-{StartOptions.GradingShapeViewer}:{selectedItem.ItemId}");
                    break;
                    case RepositoryItemType.Directory:
                        // A directory starts no process; instead it is selected in the tree, and
                        // its parent is expanded so that the selected node can be seen.
                        if (selectedItem is RepositoryDirectoryViewModel directoryViewModel)
                        {
                            directoryViewModel.IsSelectedTreeViewItem = true;
                            var parent = directoryViewModel.GetParentViewModel();
                            // A directory at the top of the tree has no parent view model, so
                            // nothing is expanded for it.
                            if (parent != null) { parent.IsExpanded = true; }
                        }
                        break;
                }        
        }
    }

    /// <summary>
    /// Resolves a link to its target like the open command. It then starts pattern creation only
    /// for line and grading shapes, and any other item type does nothing.
    /// </summary>
    private void OnCreatePatternFromSelectedShapeCommandExecute()
    {
        var selectedItem = providerViewModel.SelectedItems.FirstOrDefault();
        if (selectedItem != null)
        {
            if (selectedItem is RepositoryLinkViewModel linkViewModel)
            {
                if (linkViewModel.LinkTargetViewModel != null)
                {
                    selectedItem = linkViewModel.LinkTargetViewModel;
                }
            }

            switch (selectedItem.RepositoryItemType)
            {
                case RepositoryItemType.LineShape:
                case RepositoryItemType.GradingShape:
                    ProcessStarter.StartPhxApp($"-{StartOptions.CreatePatternFromShape}:{selectedItem.ItemId}");
                    break;
            }
        }
    }

    /// <summary>
    /// Returns true only when exactly one item is selected, design mode is off and the active
    /// directory is not the recycle bin. The link is resolved first, as in the execute method, so
    /// the check applies to the item that would actually be opened. Directories and shapes are
    /// always allowed. File-based element types are refused when their view model reports an
    /// incompatible file version. Every other type reaches the final false.
    /// </summary>
    private bool OnOpenSelectedItemCommandCanExecute(object obj)
    {
        if (MainWindowKnitExplorerViewModel.IsDesign) { return false; }
        if (providerViewModel.ActiveDirectory?.UiDirectoryKind == ExplorerDirectoryKind.RecycleBin) { return false; }

        if (providerViewModel.SelectedItems.Count == 1)
        {
        var selectedItem = providerViewModel.SelectedItems.First();
        if (selectedItem is RepositoryLinkViewModel linkViewModel)
            {
            if (linkViewModel.LinkTargetViewModel != null)
                {
                    selectedItem = linkViewModel.LinkTargetViewModel;
                }
            }

        if (selectedItem != null)
            {
        switch (selectedItem.RepositoryItemType)
                {
                    case RepositoryItemType.Directory:
                        return true;
                    case RepositoryItemType.KnittingElement:
                        if (MainWindowKnitExplorerViewModel.IsDesign) { return false; }
                        // The pattern match fails when the item is not of the expected view model
                        // type, and then the negation makes the result true. For example, a
                        // KnittingElement item of another view model class is allowed.
                        return !(selectedItem is RepositoryKnittingElementViewModel programViewModel && programViewModel.IsFileVersionIncompatible);
                    case RepositoryItemType.PatternElement:
                        return !(selectedItem is RepositoryPatternElementViewModel patternViewModel && patternViewModel.IsFileVersionIncompatible);
                    case RepositoryItemType.ColorArrangement:
                        return !(selectedItem is RepositoryColorArrangementViewModel colorwayViewModel && colorwayViewModel.IsFileVersionIncompatible);
                    case RepositoryItemType.ModuleArrangement:
                        return !(selectedItem is RepositoryKnittingArrangeElementViewModel moduleArrangeViewModel && moduleArrangeViewModel.IsFileVersionIncompatible);
                    case RepositoryItemType.LineShape:
                    case RepositoryItemType.GradingShape:
                        return true;
                }
        }

        }
        return false;
    }

    /// <summary>
    /// Applies the same single-selection, design-mode and recycle-bin gates as the open check, but
    /// it accepts only line and grading shapes, the two types the execute method acts on.
    /// </summary>
    private bool OnCreatePatternFromSelectedShapeCommandCanExecute(object obj)
    {
        if (MainWindowKnitExplorerViewModel.IsDesign) { return false; }
        if (providerViewModel.ActiveDirectory?.UiDirectoryKind == ExplorerDirectoryKind.RecycleBin) { return false; }

        if (providerViewModel.SelectedItems.Count == 1)
        {
        var selectedItem = providerViewModel.SelectedItems.First();
        if (selectedItem is RepositoryLinkViewModel linkViewModel)
            {
            if (linkViewModel.LinkTargetViewModel != null)
                {
                    selectedItem = linkViewModel.LinkTargetViewModel;
                }
            }

        if (selectedItem != null)
            {
            switch (selectedItem.RepositoryItemType)
                {
                    case  RepositoryItemType.GradingShape:
                    case RepositoryItemType.LineShape:
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Clears the clipboard, then turns the selected items into telegrams one after another,
    /// passing true where copy passes false. One item is stored as a single XML string under
    /// "RepositoryItem". Several items are stored as a list of XML strings under
    /// "RepositoryItemCollection", in selection order, and items without a telegram are skipped.
    /// </summary>
    private async void OnCutCommandExecute()
    {
        if (providerViewModel.SelectedItems.Any())
        {
            Clipboard.Clear();
            if (providerViewModel.SelectedItems.Count <= 1)
            {
                var telegram = await providerViewModel.GetTelegramOf
                                                            (providerViewModel.SelectedItems.FirstOrDefault(), true);
                // The clipboard was cleared above, so a single item without a telegram leaves the
                // clipboard empty.
                if (telegram != null)
                {
                    Clipboard.SetData("RepositoryItem", telegram.GetXml().ToString());
                }
            }
            else
            {
                List<string> repositoryItemList = new List<string>();
                foreach (var selectedNode in providerViewModel.SelectedItems)
                {
                    var telegram = await providerViewModel.GetTelegramOf(selectedNode, true);
                    if (telegram != null)
                    {
                        repositoryItemList.Add(telegram.GetXml().ToString());
                    }
                }

                Clipboard.SetData("RepositoryItemCollection", repositoryItemList);
            }
        }
    }

    /// <summary>
    /// Refused when any selected link is invalid, when the selection holds the shared machines
    /// folder, or when any item is read-only. It is also refused when the active directory lies in
    /// a share that is offline or needs synchronizing. After those checks it allows only a
    /// non-empty selection with no firmware item and no invalid file version.
    /// </summary>
    private bool OnCutCommandCanExecute(object obj)
    {
        if (providerViewModel.SelectedItems.OfType<RepositoryLinkViewModel>().Any(x => !x.IsLinkValid))
        {
            return false;
        }

        if (providerViewModel.SelectedItems.Any())
        {
            if (providerViewModel.SelectedItems.FirstOrDefault(x => x.ItemId == ConstantId.ShareMachinesFolderId) != null)
            {
                return false;
            }
        }


        if (providerViewModel.SelectedItems.Any(x => x.IsReadOnly))
        {
            return false;
        }

        // The share check applies only when the active directory's repository is of kind Share;
        // local repositories skip it.
        if (providerViewModel.ActiveDirectory?.RepositoryItem.RepositoryKind == RepositoryKind.Share)
        {
            if (providerViewModel.RepositoryProvider.IsShareOffline ||
                providerViewModel.RepositoryProvider.IsShareSynchonizeRequired)
            {
                return false;
            }
        }

        if (providerViewModel.SelectedItems.Any())
        {
            if (providerViewModel.SelectedItems.All(d => !d.IsFirmware))
            {
                return !IsFileVersionInvalidForSelection();
            }
        }
        return false;
    }

    /// <summary>
    /// Builds a telegram for each selected item on a separate thread pool task, so the items are
    /// fetched in parallel. The method then writes the clipboard in the same formats that cut uses.
    /// </summary>
    private async void OnCopyCommandExecute()
    {
        // other version: await providerViewModel.ActiveRepositoryViewModel.LockUiTreeViewUpdates(); (no repository view model that holds back tree view updates here)

        List<Task> tasks = new List<Task>();
        List<Telegram> lTelegram = new List<Telegram>();

        foreach (var selectedItem in providerViewModel.SelectedItems)
        {
            tasks.Add(Task.Run(async () =>
            {
                var telegram = await providerViewModel.GetTelegramOf(selectedItem, false);

                if (telegram != null)
                {
                    // The tasks run on different threads and List is not thread-safe, so each add
                    // is made under a lock on the list itself. Tasks can finish in any order, so
                    // the list order may differ from the selection order.
                    lock (lTelegram) { lTelegram.Add(telegram); }
                }
            }));
        }

        // An await in a command started from the UI thread resumes on that thread's context, so
        // the Clipboard calls below run on the UI thread.
        await Task.WhenAll(tasks);

        // Exactly one telegram goes in as a single string, and any other count goes in as the
        // collection format.
        if (lTelegram.Count == 1)
        {
            var xmlElement = lTelegram.FirstOrDefault().GetXml();
            Clipboard.SetData("RepositoryItem", xmlElement.ToString());
        }
        else
        {
            List<string> repositoryItemList = new List<string>();
            foreach (var telegram in lTelegram)
            {
                repositoryItemList.Add(telegram.GetXml().ToString());
            }

            Clipboard.SetData("RepositoryItemCollection", repositoryItemList);
        }

        // other version: await providerViewModel.ActiveRepositoryViewModel.UnlockUiTreeViewUpdates();
    }

    /// <summary>
    /// Refused in the recycle bin, for a selection holding the shared machines folder, and for a
    /// single item whose BaseCanEditDisplayName is true. It is also refused for invalid links, for
    /// an empty selection and when IsFileVersionInvalidForSelection reports true. Unlike cut,
    /// read-only items, firmware items and items in an offline share still pass.
    /// </summary>
    private bool OnCopyCommandCanExecute(object obj)
    {
        if (providerViewModel.ActiveDirectory?.UiDirectoryKind == ExplorerDirectoryKind.RecycleBin)
        {
            return false;
        }

        if (providerViewModel.SelectedItems.Any())
        {
            if (providerViewModel.SelectedItems.FirstOrDefault(x => x.ItemId == ConstantId.ShareMachinesFolderId) != null)
            {
                return false;
            }
        }

        if(providerViewModel.SelectedItems.Count == 1)
        {
            if(providerViewModel.SelectedItems.First().BaseCanEditDisplayName)
            {
                return false;
            }
        }

        if (providerViewModel.SelectedItems.OfType<RepositoryLinkViewModel>().Any(x => !x.IsLinkValid))
        {
            return false;
        }
        return ((providerViewModel.SelectedItems.Any()) && (!IsFileVersionInvalidForSelection()));
    }

    /// <summary>
    /// Does nothing without an active directory to paste into. Clipboard formats are tested in a
    /// fixed order and only the first one present is pasted, so the type-specific formats are
    /// checked before the generic "RepositoryItem" formats that cut and copy write. A wait cursor
    /// overrides the previous one for the whole paste and is restored at the end.
    /// </summary>
    private async void OnPasteCommandExecute()
    {
        if (providerViewModel.ActiveDirectory == null)
        {
            return;
        }

        // Stays false when no known format is on the clipboard, so that case also ends in the
        // error box.
        bool succeed = false;
        Cursor oldCursor = Mouse.OverrideCursor;
        Mouse.OverrideCursor = Cursors.Wait;

        // Each single format holds one XML string. A value that is not a string casts to null and
        // is skipped, which leaves succeed false.
        if (Clipboard.ContainsData("KnittingElement"))
        {
            var xml = Clipboard.GetData("KnittingElement") as string;
            if (xml != null)
            {
                succeed = providerViewModel.PasteKnittingElementFromXml(xml);
            }
        }
        else if (Clipboard.ContainsData("KnittingElementCollection"))
        {
            // Each collection format holds a list of XML strings, pasted one at a time. The loop
            // stops at the first failure, so succeed reports the last item tried. The 25 ms delay
            // between items returns control to the UI thread so it can handle pending messages
            // while a long list is pasted.
            var xmlList = Clipboard.GetData("KnittingElementCollection") as List<string>;
            if (xmlList != null)
            {
                foreach (var xml in xmlList)
                {
                    succeed = providerViewModel.PasteKnittingElementFromXml(xml);
                    if (!succeed)
                    {
                        break;
                    }
                    await Task.Delay(25);
                }
            }
        }
        else if (Clipboard.ContainsData("PatternElement"))
        {
            var xml = Clipboard.GetData("PatternElement") as string;
            if (xml != null)
            {
                succeed = providerViewModel.PastePatternElementFromXml(xml);
            }
        }
        else if (Clipboard.ContainsData("PatternElementCollection"))
        {
            var xmlList = Clipboard.GetData("PatternElementCollection") as List<string>;
            if (xmlList != null)
            {
                foreach (var xml in xmlList)
                {
                    succeed = providerViewModel.PastePatternElementFromXml(xml);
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
            var xml = Clipboard.GetData("ColorArrangeElement") as string;
            if (xml != null)
            {
                succeed = providerViewModel.PasteColorArrangeElementFromXml(xml);
            }
        }
        else if (Clipboard.ContainsData("ColorArrangeElementCollection"))
        {
            var xmlList = Clipboard.GetData("ColorArrangeElementCollection") as List<string>;
            if (xmlList != null)
            {
                foreach (var xml in xmlList)
                {
                    succeed = providerViewModel.PasteColorArrangeElementFromXml(xml);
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
            var xml = Clipboard.GetData("ModuleArrangeElement") as string;
            if (xml != null)
            {
                // Module arrangements are pasted through the knitting arrange method of the
                // provider view model.
                succeed = providerViewModel.PasteKnittingArrangeElementFromXml(xml);
            }
        }
        else if (Clipboard.ContainsData("ModuleArrangeElementCollection"))
        {
            var xmlList = Clipboard.GetData("ModuleArrangeElementCollection") as List<string>;
            if (xmlList != null)
            {
                foreach (var xml in xmlList)
                {
                    succeed = providerViewModel.PasteKnittingArrangeElementFromXml(xml);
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
            var xml = Clipboard.GetData("YarnType") as string;
            if (xml != null)
            {
                succeed = providerViewModel.PasteYarnTypeFromXml(xml);
            }
        }
        else if (Clipboard.ContainsData("YarnTypeCollection"))
        {
            var xmlList = Clipboard.GetData("YarnTypeCollection") as List<string>;
            if (xmlList != null)
            {
                foreach (var xml in xmlList)
                {
                    succeed = providerViewModel.PasteYarnTypeFromXml(xml);
                    if (!succeed)
                    {
                        break;
                    }
                    await Task.Delay(25);
                }
            }
        }
        else if (Clipboard.ContainsData("YarnTexture"))
        {
            var xml = Clipboard.GetData("YarnTexture") as string;
            if (xml != null)
            {
                succeed = providerViewModel.PasteYarnTextureFromXml(xml);
            }
        }
        else if (Clipboard.ContainsData("YarnTextureCollection"))
        {
            var xmlList = Clipboard.GetData("YarnTextureCollection") as List<string>;
            if (xmlList != null)
            {
                foreach (var xml in xmlList)
                {
                    succeed = providerViewModel.PasteYarnTextureFromXml(xml);
                    if (!succeed)
                    {
                        break;
                    }
                    await Task.Delay(25);
                }
            }
        }
        else if (Clipboard.ContainsData("YarnElementCollection"))
        {
            var xmlList = Clipboard.GetData("YarnElementCollection") as List<string>;
            if (xmlList != null)
            {
                foreach (var xml in xmlList)
                {
                    // Yarn types and textures share this format and are told apart by the local
                    // name of each XML root element. A root with any other name is skipped and
                    // leaves succeed unchanged.
                    var xmlElement = XElement.Parse(xml);
                    switch (xmlElement.Name.LocalName)
                    {
                        case "YarnType":
                            succeed = providerViewModel.PasteYarnTypeFromXml(xml);
                            break;
                        case "YarnTexture":
                            succeed = providerViewModel.PasteYarnTextureFromXml(xml);
                            break;
                    }
                }
                await Task.Delay(25);
            }
        }
        else if (Clipboard.ContainsData("Machine"))
        {
            var xml = Clipboard.GetData("Machine") as string;
            if (xml != null)
            {
                succeed = providerViewModel.PasteMachineFromXml(xml);
            }
        }
        else if (Clipboard.ContainsData("MachineCollection"))
        {
            var xmlList = Clipboard.GetData("MachineCollection") as List<string>;
            if (xmlList != null)
            {
                foreach (var xml in xmlList)
                {
                    succeed = providerViewModel.PasteMachineFromXml(xml);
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
            var xml = Clipboard.GetData("LineShape") as string;
            if (xml != null)
            {
                succeed = providerViewModel.PasteLineShapeFromXml(xml);
            }
        }
        else if (Clipboard.ContainsData("ShapeCollection"))
        {
            // This format carries line shapes. Grading shapes use "ShapeCollectionGrading" below,
            // which is tested only after the line shape formats.
            var xmlList = Clipboard.GetData("ShapeCollection") as List<string>;
            if (xmlList != null)
            {
                foreach (var xml in xmlList)
                {
                    succeed = providerViewModel.PasteLineShapeFromXml(xml);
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
            var xml = Clipboard.GetData("GradingShape") as string;
            if (xml != null)
            {
                succeed = providerViewModel.PasteGradingShapeFromXml(xml);
            }
        }
        else if (Clipboard.ContainsData("ShapeCollectionGrading"))
        {
            var xmlList = Clipboard.GetData("ShapeCollectionGrading") as List<string>;
            if (xmlList != null)
            {
                foreach (var xml in xmlList)
                {
                    succeed = providerViewModel.PasteGradingShapeFromXml(xml);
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
            var xml = Clipboard.GetData("RepositoryItem") as string;
            if (xml != null)
            {
                // The single generic item is rebuilt from its XML into a telegram before it is
                // pasted into the active directory.
                succeed = providerViewModel.PasteRepositoryItemFromTelegram(Telegram.LoadTelegram(XElement.Parse(xml)));
            }
        }
        else if (Clipboard.ContainsData("RepositoryItemCollection"))
        {
            // The collection format is not read here: the provider view model supplies the items
            // as a copy tree, and each one is pasted by its slim item in tree order. An empty tree
            // leaves succeed false.
            var copyTree = providerViewModel.GetCopyTreeFromClipboard();
            foreach (var slimItem in copyTree)
            {
                succeed = providerViewModel.PasteBySlimItem(slimItem);
                if (!succeed)
                {
                    break;
                }
                await Task.Delay(25);
            }
        }

        // The cursor is restored before any message box, so the dialog is not shown under the wait
        // cursor.
        Mouse.OverrideCursor = oldCursor;

        if (!succeed)
        {
            // The title and the message come from the Translation lookup, so both follow the
            // user's language.
            PhxMessageBox.Show(Translation["KnitExplorer_MessageBox_ErrorPasteRepositoryItem"].ToString(),
            Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
