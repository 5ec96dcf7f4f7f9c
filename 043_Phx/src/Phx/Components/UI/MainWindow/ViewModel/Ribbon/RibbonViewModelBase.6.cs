/*
 * Runs one line typed into the ribbon toolbar either as a built-in diagnostic or editing command
 * or as a C# script statement. The first whitespace-separated word picks the command. Copy, open,
 * used, update, feature, gdihandles and !trace report or act on the project, the repository,
 * deployment and feature flags. Removerange, insertrange and search edit the active design view's
 * state inside a transaction. Every recognised command returns early, so only unrecognised text
 * reaches the scripting host. The script state is kept in a field and continued on each later
 * call, so variables defined by one entry stay visible to the next.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Phx.Components.Business;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Framework;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon
{
    public abstract partial class RibbonViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Handles one toolbar entry. Built-in results go to Trace and script results go to
        /// Console. As an async void handler it awaits only the script run at the end, so any
        /// exception not caught below surfaces on the caller's synchronization context.
        /// </summary>
        private async void OnExecuteToolbarCommand(object sender, EventArgs<string> e)
        {
            // Trimming first keeps leading spaces from producing an empty first token, so "  help"
            // still matches. Empty input gives a single empty token, falls to the default case and
            // runs as an empty script.
            var commandParameter = e.Argument.Trim();
            // Split() with no arguments splits on any whitespace and keeps empty entries. "copy
            // kedb" with two spaces gives ["copy", "", "kedb"], so the subcommand read from index
            // 1 is empty and reports a syntax error.
            var cmdParameters = commandParameter.Split();
            // Only the command word is lowercased, so "COPY kedb" is accepted. Subcommands of
            // copy, open and update are compared as typed, so "copy KEDB" falls to their default
            // branch.
            switch (cmdParameters[0].ToLower())
            {
                // Prints the command summary to Trace and returns, so "help" is never passed to
                // the script engine.
                case "help":
                    {
                        Trace.WriteLine("copy [templates][kedb][layouts][mcdb][registry]");
                        Trace.WriteLine("gdihandles");
                        Trace.WriteLine("insertrange [left|right|down|up]   OR   ir [l|r|d|u]");
                        Trace.WriteLine("kill");
                        Trace.WriteLine("feature [kind]");
                        Trace.WriteLine("open [workdir][yc][shapemarks]");
                        Trace.WriteLine("removerange [left|right|down|up]   OR   rr [l|r|d|u]");
                        Trace.WriteLine("search");
                        Trace.WriteLine("update [ke]");
                        Trace.WriteLine("used [nodes]");
                        Trace.WriteLine("!trace");

                        return;
                    }
                case "copy":
                    {
                        // A bare "copy" returns with no message, unlike open, which reports a
                        // syntax error.
                        if (cmdParameters.Length < 2)
                        {
                            return;
                        }

                        switch (cmdParameters[1])
                        {
                            case "kedb":
                                {
                                    // Each copy subcommand resolves the deployment service afresh
                                    // from the container and turns its boolean result into "ok" or
                                    // "failed".
                                    if (DependencyInjectionFactory.GetInstance<ICopyDeployment>().CopyRepository())
                                    {
                                        Trace.WriteLine("ok");
                                    }
                                    else
                                    {
                                        Trace.WriteLine("failed");
                                    }

                                    break;
                                }
                            case "layouts":
                                {
                                    if (DependencyInjectionFactory.GetInstance<ICopyDeployment>().CopyPrintLayouts())
                                    {
                                        Trace.WriteLine("ok");
                                    }
                                    else
                                    {
                                        Trace.WriteLine("failed");
                                    }

                                    break;
                                }
                            case "registry":
                                {
                                    if (DependencyInjectionFactory.GetInstance<ICopyDeployment>().InstallRegistry())
                                    {
                                        Trace.WriteLine("ok");
                                    }
                                    else
                                    {
                                        Trace.WriteLine("failed");
                                    }

                                    break;
                                }
                            default:
                                {
                                    Trace.WriteLine("Syntax Error");
                                    break;
                                }
                        }
                        // Every built-in case ends in return, which keeps command words such as
                        // "copy" from also being compiled as script text below.
                        return;
                    }
                case "kill":
                    {
                        switch (string.Empty[1])
                        {
                            default:
                                {
                                    break;
                                }
                        }
                        return;
                    }
                case "used":
                    {
                        // "used nodes" builds the per-node HTML report. Any other or missing
                        // second word builds the report of all used items. Both cast the current
                        // project data to IUsedInformationPresenter, so that interface must be
                        // implemented.
                        if (cmdParameters.Length > 1 && cmdParameters[1] == "nodes")
                        {
                            ((IUsedInformationPresenter)GlobalStatus.PatternProjectDataViewModel.PatternProjectData).UsedInformation.CreateHtmlReportOfUsedItemsPerNode();
                        }
                        else
                        {
                            ((IUsedInformationPresenter)GlobalStatus.PatternProjectDataViewModel.PatternProjectData).UsedInformation.CreateHtmlReportOfAllUsedItems();
                        }
                        return;
                    }
                case "open":
                    {
                        // Open needs a target word: workdir, yc or shapemarks.
                        if (cmdParameters.Length < 2)
                        {
                            Trace.WriteLine("Syntax Error");
                            return;
                        }
                        switch (cmdParameters[1])
                        {
                            case "workdir":
                                {
                                    // Opens Windows Explorer on the working directory of the
                                    // parent view model's project.
                                    ProcessStarter.StartWindowsExplorer(ParentViewModel.PatternProjectDataViewModel.WorkingDirectory);
                                    break;
                                }
                            case "yc":
                                {
                                    ApplicationService.TechnicService.ShowYc(ParentViewModel.PatternProjectDataViewModel.PatternProjectData);
                                    break;
                                }
                            case "shapemarks":
                                {
                                    // The shape size name comes from the third token, so a name
                                    // containing spaces cannot be matched because Split breaks it
                                    // apart.
                                    IShapeCollectionViewModel shapes = ParentViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel;
                                    if(cmdParameters.Length < 3)
                                    {
                                        Trace.WriteLine("Syntax Error");
                                        break;
                                    }
                                    // Names are compared ordinal and case-insensitively, and the
                                    // first matching shape size wins. "open shapemarks m" finds a
                                    // size named "M".
                                    IShapeSizeDataViewModel shape = shapes.ShapeSizeCollection.FirstOrDefault((IShapeSizeDataViewModel s) => { return String.Compare(s.Name, cmdParameters[2], StringComparison.OrdinalIgnoreCase) == 0; });
                                    if (shape == null )
                                    {
                                        Trace.WriteLine("Shapesize not found");
                                        break;
                                    }
                                    Trace.WriteLine("Dump free shape markings:");
                                    // Writes one heading per single shape, naming its fabric
                                    // piece, and then one indented line per shape mark in that
                                    // shape's mark table.
                                    foreach (var singleShape in shape.SingleShapeCollection)
                                    {
                                        Trace.WriteLine($"   SingleShape: {singleShape.FabricPieceViewModel.Name}");

                                        foreach(var sm in singleShape.TableShapeMarkViewModel.Items)
                                        {
                                            // Each mark line shows the key, the knitting element,
                                            // the position on the shape line, and the X and Y
                                            // offsets in units with the stitch offset in
                                            // parentheses, followed by the alignment.
                                            Trace.WriteLine($"      #{sm.Key}, KE:{sm.KnittingElement}, Pos:{sm.PositionAtShapeLine}, X:{sm.OffsetInUnitAtShapeLine.X} ({sm.OffsetInStitchesAtShapeLine.X}), Y:{sm.OffsetInUnitAtShapeLine.Y} ({sm.OffsetInStitchesAtShapeLine.Y}), Align:{sm.Alignment}");
                                        }
                                    }
                                    break;
                                }
                            default:
                                {
                                    Trace.WriteLine("Syntax Error");
                                    break;
                                }
                        }
                        return;
                    }
                case "update":
                    {
                        // A bare "update" returns silently; only "update ke" is handled.
                        if (cmdParameters.Length < 2)
                        {
                            return;
                        }

                        switch (cmdParameters[1])
                        {
                            case "ke":
                                {
                                    // "update ke" walks every module region host of the current
                                    // project and reapplies the repository version of each module
                                    // found there.
                                    IModuleCollection mc = GlobalStatus.PatternProjectDataViewModel.PatternProjectData.ModuleCollection;
                                    IRepositoryProvider irp = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
                                    foreach (IModuleRegionHost irh in mc.ModuleRegionHosts)
                                    {
                                        // Looks the module up in the repository by its host id. A
                                        // start element that is not found there gets a second
                                        // lookup by its MinimizedStartOriginalId. Any other module
                                        // type missing from the repository is skipped.
                                        IRepositoryModule orm = irp.GetItem(irh.Id) as IRepositoryModule;
                                        if (orm == null)
                                        {
                                            if (irh.Module.ModuleType != ModuleTypes.StartElement)
                                            {
                                                continue;
                                            }
                                            IStartModuleData sd = (IStartModuleData)irh.Module;
                                            orm = irp.GetItem(sd.MinimizedStartOriginalId) as IRepositoryModule;
                                            if (orm == null)
                                            {
                                                continue;
                                            }
                                        }
                                        // Only the localization and the key copy run while the
                                        // transaction manager is paused. It is resumed before
                                        // Apply, so the apply step runs with transactions active
                                        // again.
                                        TransactionManagerInstance.PauseTransaction();
                                        var localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
                                        IModuleData data;
                                        // The repository module data is localized against this
                                        // project's module collection into a new data object,
                                        // returned through the out parameter.
                                        localizer.LocalizeKnittingElement(orm.ModuleData, mc, out data, false);
                                        // The localized copy takes the key of the module already
                                        // placed in the project, which ties the applied data to
                                        // that existing module.
                                        data.Key = irh.Module.Key;
                                        TransactionManagerInstance.ResumeTransaction();
                                        // Applies with ApplyMode.CloseAndApply and reports success
                                        // or failure per module by its metadata name, so one
                                        // failure does not stop the loop.
                                        if (DependencyInjectionFactory.GetInstance<IKeEditorCloseApply>().Apply(data, true, ApplyMode.CloseAndApply))
                                        {
                                            Trace.WriteLine($"updated {data.MetaData.Name}");
                                        }
                                        else
                                        {
                                            Trace.WriteLine($"update failed { data.MetaData.Name}");
                                        }
                                    }
                                    break;
                                }
                            default:
                                {
                                    Trace.WriteLine("Syntax Error");
                                    break;
                                }
                        }
                        return;
                    }
                case "removerange":
                case "rr":
                    {
                        // The state comes from whichever design view is active. The plain design
                        // view supplies StateData and the Kw design view supplies DesignStateData.
                        // Any other window leaves it null and the command does nothing.
                        IStateDataBase state = null;

                        if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDesignViewViewModel)
                        {
                            DocumentWindowDesignViewViewModel viewModel = ParentViewModel.CurrentActiveDocumentWindow as DocumentWindowDesignViewViewModel;
                            if (viewModel != null && viewModel.StateData != null)
                            {
                                state = viewModel.StateData;
                            }
                        }
                        if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDesignKwViewViewModel)
                        {
                            DocumentWindowDesignKwViewViewModel viewModel = ParentViewModel.CurrentActiveDocumentWindow as DocumentWindowDesignKwViewViewModel;
                            if (viewModel != null && viewModel.DesignStateData != null)
                            {
                                state = viewModel.DesignStateData;
                            }
                        }

                        if (state == null)
                        {
                            return;
                        }

                        // For this one-dimensional array GetLength(0) equals Length, so this
                        // checks that a direction word was given.
                        if (cmdParameters.GetLength(0) > 1)
                        {
                            ITransactionManager transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();

                            // Each direction starts a transaction with its matching TransactionId
                            // and a task, then removes the range on the current selection in that
                            // direction. "rr l" and "removerange LEFT" behave the same, because
                            // the direction word is lowercased.
                            switch (cmdParameters[1].ToLower())
                            {
                                case "left":
                                case "l":
                                    transactionManager.StartTransaction(TransactionId.RemoveRangeLeft);
                                    transactionManager.StartTask();
                                    state.RemoveRangeOnSelection(StateDirection.Left);
                                    break;
                                case "right":
                                case "r":
                                    transactionManager.StartTransaction(TransactionId.RemoveRangeRight);
                                    transactionManager.StartTask();
                                    state.RemoveRangeOnSelection(StateDirection.Right);
                                    break;
                                case "up":
                                case "u":
                                    transactionManager.StartTransaction(TransactionId.RemoveRangeUp);
                                    transactionManager.StartTask();
                                    state.RemoveRangeOnSelection(StateDirection.Up);
                                    break;
                                case "down":
                                case "d":
                                    transactionManager.StartTransaction(TransactionId.RemoveRangeDown);
                                    transactionManager.StartTask();
                                    state.RemoveRangeOnSelection(StateDirection.Down);
                                    break;
                            }

                            // Reached after every direction branch, so each started transaction is
                            // closed once its removal has run.
                            transactionManager.CloseTransaction();
                        }
                        else
                        {
                            // With no direction word, the removal is skipped and the global
                            // insert-range options are cleared instead.
                            GlobalStatus.CurrentInsertRangeOptions = null;
                        }
                        return;
                    }
                case "insertrange":
                case "ir":
                    {
                        // Uses the same state lookup as removerange, so insertrange also needs an
                        // active design or Kw design view.
                        IStateDataBase state = null;

                        if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDesignViewViewModel)
                        {
                            DocumentWindowDesignViewViewModel viewModel = ParentViewModel.CurrentActiveDocumentWindow as DocumentWindowDesignViewViewModel;
                            if (viewModel != null && viewModel.StateData != null)
                            {
                                state = viewModel.StateData;
                            }
                        }
                        if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDesignKwViewViewModel)
                        {
                            DocumentWindowDesignKwViewViewModel viewModel = ParentViewModel.CurrentActiveDocumentWindow as DocumentWindowDesignKwViewViewModel;
                            if (viewModel != null && viewModel.DesignStateData != null)
                            {
                                state = viewModel.DesignStateData;
                            }
                        }

                        if (state == null)
                        {
                            return;
                        }

                        if (cmdParameters.GetLength(0) > 1)
                        {
                            ITransactionManager transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();

                            // Mirrors removerange with the insert transaction ids and
                            // InsertRangeOnSelection. "ir d" inserts downward in its own
                            // transaction.
                            switch (cmdParameters[1].ToLower())
                            {
                                case "left":
                                case "l":
                                    transactionManager.StartTransaction(TransactionId.InsertRangeLeft);
                                    transactionManager.StartTask();
                                    state.InsertRangeOnSelection(StateDirection.Left);
                                    break;
                                case "right":
                                case "r":
                                    transactionManager.StartTransaction(TransactionId.InsertRangeRight);
                                    transactionManager.StartTask();
                                    state.InsertRangeOnSelection(StateDirection.Right);
                                    break;
                                case "up":
                                case "u":
                                    transactionManager.StartTransaction(TransactionId.InsertRangeUp);
                                    transactionManager.StartTask();
                                    state.InsertRangeOnSelection(StateDirection.Up);
                                    break;
                                case "down":
                                case "d":
                                    transactionManager.StartTransaction(TransactionId.InsertRangeDown);
                                    transactionManager.StartTask();
                                    state.InsertRangeOnSelection(StateDirection.Down);
                                    break;
                                // An unknown direction word clears the global insert-range
                                // options, just as a missing direction word does.
                                default:
                                    GlobalStatus.CurrentInsertRangeOptions = null;
                                    break;
                            }

                            transactionManager.CloseTransaction();
                        }
                        else
                        {
                            GlobalStatus.CurrentInsertRangeOptions = null;
                        }
                        return;
                    }
                case "feature":
                    {
                        // Enum.TryParse is case-sensitive here and also accepts numeric strings,
                        // so "feature 2" parses even when no member has that value. A failed parse
                        // or a missing kind returns silently.
                        if (cmdParameters.Length < 2 || !Enum.TryParse<FeatureKind>(cmdParameters[1], out FeatureKind option))
                        {
                            return;
                        }

                        if (Features.IsFeatureEnabled(option))
                        {
                            Trace.WriteLine("enabled");
                        }
                        else
                        {
                            Trace.WriteLine("disabled");
                        }
                        return;
                    }
                case "gdihandles":
                    {
                        // Reads a GUI resource count for the current process handle and prints it
                        // as the number of GDI handles in use.
                        var result = GetGuiResources(Process.GetCurrentProcess().Handle, 0);
                        Trace.WriteLine($"Current used gdi handles: {result}");
                        return;
                    }
                case "search":
                    {
                        // Both casts are tried because the active window may be either design view
                        // type. If both yield state, the Kw view's DesignStateData overrides the
                        // other.
                        var stateData = (ParentViewModel.CurrentActiveDocumentWindow) as DocumentWindowDesignViewViewModel;
                        var stateDataKws = (ParentViewModel.CurrentActiveDocumentWindow) as DocumentWindowDesignKwViewViewModel;

                        IDesignStateData sd = null;

                        if (stateData?.StateData != null)
                        {
                            sd = stateData?.StateData;
                        }

                        if (stateDataKws?.DesignStateData != null)
                        {
                            sd = stateDataKws?.DesignStateData;
                        }

                        if (sd != null)
                        {
                            ISearchQueryParser parser = DependencyInjectionFactory.GetInstance<ISearchQueryParser>();
                            // The parser searches the active state's rows and receives the whole
                            // entry, including the word "search", as its query.
                            parser.SourceRows = sd.Rows.ToArray();
                            // The result holds one BitArray per row, with one bit per node. A null
                            // result ends the command without starting a transaction.
                            BitArray[] hits = parser.SearchNd(commandParameter);
                            if (hits == null)
                            {
                                return;
                            }
                            // Tracks whether a match has been seen yet, so that only the first
                            // matching node moves the view.
                            bool firstHit = true;
                            ITransactionManager tm = DependencyInjectionFactory.GetInstance<ITransactionManager>();
                            // All selection changes are grouped into a single Search transaction,
                            // which is closed after every row has been processed.
                            tm.StartTransaction(TransactionId.Search);
                            tm.StartTask();

                            // Hit row r is paired with the state row returned by GetRowByIndex(r),
                            // so the hit array is expected to follow the order of the rows given
                            // to the parser.
                            for (int r = 0; r < hits.Length; r++)
                            {
                                IRowData rd = sd.GetRowByIndex(r);
                                // Takes a writable copy of the row's selection data. Changes to it
                                // count only once it is stored back with rd.Set after the node
                                // loop.
                                INeedleDataSelectionRw nodes = rd.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).GetWriteable();
                                for (int n = 0; n < nodes.Length; n++)
                                {
                                    if (hits[r].Get(n))
                                    {
                                        // The Selection flag is ORed in, so nodes that were
                                        // already selected stay selected and other flag bits are
                                        // kept.
                                        nodes[n] = nodes[n] | SelectionKind.Selection;
                                        if (firstHit)
                                        {
                                            if (stateData != null)
                                            {
                                                // The view centers on the first hit, using the row's
                                                // own RowIndex and the node index n as the position.
                                                stateData.CenterView(new Position<int>(rd.RowIndex, n));
                                            }

                                            if (stateDataKws != null)
                                            {
                                                stateDataKws.CenterView(new Position<int>(rd.RowIndex, n));
                                            }
                                            firstHit = false;
                                        }
                                    }
                                }

                                // Stores the updated selection for every row, including rows that
                                // had no hits.
                                rd.Set(NeedleDataKind.Selection, nodes);
                            }
                            tm.CloseTransaction();
                        }
                        else
                        {
                            Trace.WriteLine("... no search in state!");
                        }

                        return;
                    }
                case "!trace":
                    {
                        // Lists the variables of the running script session. It prints nothing
                        // before any script has run, because the state is still null.
                        if(scriptState == null)
                        {
                            return;
                        }
                        foreach(var v in scriptState.Variables)
                        {
                            // Each variable is printed as its name, current value and declared
                            // type, one per line.
                            Trace.WriteLine($"{v.Name} = {v.Value} of type {v.Type}");
                        }
                        return;
                    }
                default:
                    {
                        // Text after the first carriage return is dropped. "x = 5\r\ny" runs only
                        // "x = 5".
                        if (commandParameter.IndexOf('\r') >= 0)
                        {
                            commandParameter = commandParameter.Substring(0, commandParameter.IndexOf('\r'));
                        }
                        break;
                    }
            }

            try
            {
                // The globals host object is created once and reused for every later script run.
                cpsScript ??= new Cps.Scripting.ScriptingHostStub();
                if (scriptState == null)
                {
                    // The first script run compiles the entry with the host object as globals and
                    // keeps the resulting state.
                    scriptState = await CSharpScript.RunAsync(commandParameter, globals: cpsScript);
                }
                else
                {
                    // Later entries continue from the previous state, so "var a = 2" followed by
                    // "a * 3" returns 6.
                    scriptState = await scriptState.ContinueWithAsync(commandParameter);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // Prints the return value of the current state. After a failed entry, this repeats the
            // previous successful result.
            if (scriptState != null)
                Console.WriteLine(scriptState.ReturnValue);

        }
    }
}
