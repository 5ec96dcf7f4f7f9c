/*
 * Exposes one loaded pattern project to scripts through a Guid that keys a view model in
 * Automation.DataPool. Every member resolves that view model afresh through the
 * PatternCollectionViewModel property, then works through its pattern collection, orders, single
 * patterns, shape collection, machine data and color tables, mostly by taking services from
 * DependencyInjectionFactory. The selection methods hand out PatternAutomation or
 * LineShapeAutomation wrappers that hold only a Guid. They reuse the Guid of a DataPool entry
 * whose value compares equal with == to the target view model, and register a fresh Guid
 * otherwise. When Automation.IsLog is set, each scripted call first writes its name and arguments
 * to the console.
 */
using Phx;
using Phx.Components.Business;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Phx.Components.UI.ApplicationService;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static Phx.Components.Infrastructure.ApplicationSettings;

namespace Cps.Scripting
{
    class ProjectAutomation : IProjectAutomation
    {
        /// <summary>
        /// Key of this project's entry in Automation.DataPool; the wrapper keeps no other state, so
        /// every operation depends on that entry still being present.
        /// </summary>
        private readonly System.Guid id;

        /// <summary>
        /// Internal, so only code in this assembly can build the wrapper, and the Guid it receives
        /// has to be registered in Automation.DataPool.
        /// </summary>
        internal ProjectAutomation(System.Guid id)
        {
            this.id = id;
        }

        /// <summary>
        /// Re-read on every access, so a changed pool entry takes effect at once; the as-cast gives
        /// null for an entry of another type, and any member access on it then throws
        /// NullReferenceException.
        /// </summary>
        private IPatternCollectionViewModel PatternCollectionViewModel => Automation.DataPool[id] as IPatternCollectionViewModel;

        /// <summary>
        /// The help text is built by reflection over the IProjectAutomation interface rather than
        /// over this class.
        /// </summary>
        string IAutomationBase.Help()
        {
            return Automation.HelpByRefelection<IProjectAutomation>();
        }

        bool IProjectAutomation.Save(string filename)
        {
            if (Automation.IsLog)
            {
                System.Console.WriteLine("IProjectAutomation.Save( " + filename + " )");
            }
            // The latest storage schema is loaded before saving so the file is written with it;
            // the result is whatever SaveFile reports.
            IStorageSchema storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            storageSchema.LoadLatestSchema();
            return PatternCollectionViewModel.PatternCollection.SaveFile(filename, storageSchema);
        }

        void IProjectAutomation.Unload()
        {
            if (Automation.IsLog)
            {
                System.Console.WriteLine("IProjectAutomation.Unload()");
            }
            // Only this project's entry is removed; pattern or shape entries that Select or
            // SelectAll registered under other Guids stay in the pool.
            Automation.DataPool.Remove(id);
        }

        /// <summary>
        /// Read-only and taken from the pattern collection's machine data base attributes, not from
        /// the machine data view model that SaveMachine and LoadMachine use.
        /// </summary>
        string IProjectAutomation.MachineName => PatternCollectionViewModel.PatternCollection.MachineData.Attrib.BaseData.FullName;

        /// <summary>
        /// Both the getter and the setter go through the metadata view model.
        /// </summary>
        string IProjectAutomation.Name { get => PatternCollectionViewModel.PatternCollectionMetaDataViewModel.Name; set => PatternCollectionViewModel.PatternCollectionMetaDataViewModel.Name = value; }

        string IProjectAutomation.Description { get => PatternCollectionViewModel.PatternCollectionMetaDataViewModel.Description; set => PatternCollectionViewModel.PatternCollectionMetaDataViewModel.Description = value; }

        void IProjectAutomation.CheckAllKnittingElements()
        {
            if (Automation.IsLog)
            {
                System.Console.WriteLine("IProjectAutomation.CheckAllKnittingElements()");
            }
            // Walks every module host of the project's module collection and checks each module
            // with its own IKECheck obtained from the container, passing true to Check.
            foreach (var module in PatternCollectionViewModel.PatternCollection.PatternProject.ModuleCollection.ModuleRegionHosts.Select(a => a.Module))
            {
                IKECheck keCheck = DependencyInjectionFactory.GetInstance<IKECheck>();
                keCheck.Module = module;
                keCheck.Check(true);
            }
        }

        void IProjectAutomation.UpdateAllKnittingElements()
        {
            if (Automation.IsLog)
            {
                System.Console.WriteLine("IProjectAutomation.UpdateAllKnittingElements()");
            }
            // Both services are fetched once and shared by all modules in the loop below.
            var repositoryHost = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
            var keEditorService = DependencyInjectionFactory.GetInstance<IKeEditorCloseApply>();
            var column = PatternCollectionViewModel.PatternCollection.PatternProject.ModuleCollection;
            foreach (var module in column.ModuleRegionHosts.Select(a => a.Module))
            {
                // Modules whose Id gives no IRepositoryModule from the repository provider are
                // skipped and keep their current knitting element data.
                if (repositoryHost.GetItem(module.Id) is IRepositoryModule repositoryModule)
                {
                    // The repository module data is localized against this project's module
                    // collection, producing new module data through the out parameter.
                    DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(repositoryModule.ModuleData, column, out var newModuleData, false);
                    // The project module's Key is copied onto the localized data, so the applied
                    // data carries the project module's key rather than the repository's.
                    newModuleData.Key = module.Key;
                    keEditorService.Apply(newModuleData, true, ApplyMode.CloseAndApply);
                }
            }
       }

        ILineShapeAutomation IProjectAutomation.Select(ShapeClass kind)
        {
            if (Automation.IsLog)
            {
                System.Console.WriteLine($"IProjectAutomation.Select( ShapeClass {kind} )");
            }
            // FirstOrDefault on the pool yields a default pair, whose Key is Guid.Empty, when no
            // entry matches; that is the case the else branch handles.
            var shape = Automation.DataPool.FirstOrDefault(a => a.Value == PatternCollectionViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.ShapeCollection);
            if (shape.Key != System.Guid.Empty)
            {
                return new LineShapeAutomation(shape.Key);
            }
            else
            {
                // With no existing entry, the shape collection view model is registered under a
                // new Guid, and the wrapper refers to it by that Guid.
                var newId = System.Guid.NewGuid();
                Automation.DataPool[newId] = PatternCollectionViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel;
                return new LineShapeAutomation(newId);
            }
        }

        IPatternAutomation[] IProjectAutomation.SelectAll()
        {
            if (Automation.IsLog)
            {
                System.Console.WriteLine("IProjectAutomation.SelectAll()");
            }
            var retval = new List<IPatternAutomation>();
            // Results follow the order of OrderCollection, and within each order the order of its
            // SinglePatternCollection.
            foreach (var singlePatternViewModel in PatternCollectionViewModel.OrderCollection.SelectMany(a => a.SinglePatternCollection))
            {
                // A single pattern already in the pool keeps its Guid, so repeated calls do not
                // add duplicate entries for the same view model.
                var shape = Automation.DataPool.FirstOrDefault(a => a.Value == singlePatternViewModel);
                if (shape.Key != System.Guid.Empty)
                {
                    retval.Add(new PatternAutomation(shape.Key));
                }
                else
                {
                    var newId = System.Guid.NewGuid();
                    Automation.DataPool[newId] = singlePatternViewModel;
                    retval.Add(new PatternAutomation(newId));
                }
            }
            return retval.ToArray();
        }

        IPatternAutomation IProjectAutomation.Select(string name)
        {
            if (Automation.IsLog)
            {
                System.Console.WriteLine("IProjectAutomation.Select( " + name + " )");
            }
            ISinglePatternDataViewModel target = null;
            // The first single pattern wins whose translated name, looked up through its Name GID,
            // equals the argument in an ordinal case-insensitive comparison.
            foreach (var singlePatternData in PatternCollectionViewModel.AllSinglePatternCollection)
            {
                if (string.Compare(Phx.Translation.TranslationManager.GetTextByGID(singlePatternData.Name), name, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    target = singlePatternData;
                    break;
                }
            }
            if (target != null)
            {
                var pattern = Automation.DataPool.FirstOrDefault(a => a.Value == target);
                if (pattern.Key != System.Guid.Empty)
                {
                    return new PatternAutomation(pattern.Key);
                }
                else
                {
                    var newId = System.Guid.NewGuid();
                    Automation.DataPool[newId] = target;
                    return new PatternAutomation(newId);
                }
            }
            // No pattern matched the name, so null is returned and nothing is added to the pool.
            return null;
        }

        IProjectAutomation IProjectAutomation.SetColorArrangements(bool cleanTarget)
        {
            if (Automation.IsLog)
            {
                System.Console.WriteLine($"IProjectAutomation.SetColorArrangements( {cleanTarget} )");
            }
            if (cleanTarget)
            {
                // ToList takes a snapshot, so removing arrangements does not change the sequence
                // being enumerated.
                foreach (var colorArrangement in PatternCollectionViewModel.PatternProjectDataViewModel.PatternProjectData.ColorArrangementCollection.ColorArrangements.ToList())
                {
                    PatternCollectionViewModel.PatternProjectDataViewModel.PatternProjectData.ColorArrangementCollection.RemoveColorArrangement(colorArrangement);
                }
            }
            var colorArrangementsFromSelection = DependencyInjectionFactory.GetInstance<ICAFromSelection>();
            // Only the first single pattern of the first order is used; First throws
            // InvalidOperationException if there are no orders or the first order has no single
            // patterns.
            foreach (var row in PatternCollectionViewModel.OrderCollection.First().SinglePatternCollection.First().DesignState.Rows)
            {
                // The row is marked selected only while the arrangement is created from the design
                // state, then the flag is cleared so the next row is selected alone.
                row.IsRowSelected = true;
                var retval = colorArrangementsFromSelection.Create(PatternCollectionViewModel.OrderCollection.First().SinglePatternCollection.First().DesignState);
                var ca = row.GetOrDefault<IControlDataCA>(ControlDataKind.CA).GetWriteable();
                // The key of the first tuple returned by Create is written into the row's CA
                // control data; an empty result makes the index throw.
                ca.SetKey(retval[0].Item1.Key);
                row.Set(ControlDataKind.CA, ca);
                row.IsRowSelected = false;
            }
            // Returning this lets a script chain further calls on the same project.
            return this;
        }

        bool IProjectAutomation.SaveMachine(string filename)
        {
            if (Automation.IsLog)
            {
                System.Console.WriteLine("IProjectAutomation.SaveMachine( " + filename + " )");
            }
            var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            storageSchema.LoadLatestSchema();
            // The machine data is written under a new MachineData element as the document root
            // content, using the latest schema as in Save.
            YDocument document = new YDocument();
            document.Root.Add(PatternCollectionViewModel.MachineDataViewModel.MachineData.Save(storageSchema, new YElement("MachineData")));
            document.Save(filename, YElementSaveFormat.Normal);
            // Returns true whenever Save returns; failures while writing show up as exceptions,
            // not as false.
            return true;
        }

        bool IProjectAutomation.LoadMachine(string filename)
        {
            if (Automation.IsLog)
            {
                System.Console.WriteLine("IProjectAutomation.LoadMachine( " + filename + " )");
            }
            var xDocument = YDocument.Load(filename);
            // When MachineData.Load reports failure, the gauge stays unchanged and false is
            // returned.
            if (PatternCollectionViewModel.MachineDataViewModel.MachineData.Load(xDocument.Root))
            {
                // After loading, the project's gauge is changed to the GaugeId of the machine data
                // reached through the pattern collection.
                DependencyInjectionFactory.GetInstance<ITemplateManager>().ChangeGauge(PatternCollectionViewModel.PatternCollection.PatternProject, PatternCollectionViewModel.PatternCollection.MachineData.Attrib.Gauges.GaugeId);
                return true;
            }
            else
            {
                return false;
            }
        }

        bool IProjectAutomation.ImportAndPositionShape(string shapeFileName)
        {
            if (Automation.IsLog)
            {
                System.Console.WriteLine("IProjectAutomation.ImportAndPositionShape( " + shapeFileName + " )");
            }
            IShapeCollection shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollection>();
            // Data-change events are switched off while the shape file loads into its own
            // collection, and the previous value is put back afterwards on both paths.
            bool isDataChangeEventEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
            ApplicationConfiguration.IsDataChangeEventEnabled = false;
            bool isLoaded = shapeCollection.LoadFile(shapeFileName);
            ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabled;
            if (!isLoaded)
            {
                // A shape file that fails to load returns false before the project is changed.
                return false;
            }
            var shapeCollectionVM = PatternCollectionViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel;
            // Pending forms of every single pattern are detached before the shape sizes are
            // cleared and the new shapes imported.
            foreach (var singlePattern in PatternCollectionViewModel.AllSinglePatternCollection)
            {
                for (int i = 0; i < singlePattern.SinglePattern.PendingForms.Count; i++)
                {
                    singlePattern.SinglePattern.DetachPendingForm(singlePattern.SinglePattern.PendingForms[i]);
                }
            }
            if (shapeCollectionVM != null)
            {
                // Each shape size is passed to RemoveShapeSizeWithUnsedShapes before the import.
                for (int i = 0; i < shapeCollectionVM.ShapeSizeCollection.Count; i++)
                {
                    var shapeSize = shapeCollectionVM.ShapeSizeCollection[i];
                    shapeCollectionVM.ShapeCollection.RemoveShapeSizeWithUnsedShapes(shapeSize.ShapeSize);
                }
            }
            // All single shapes of all groups in the loaded file are imported into the project's
            // shape collection.
            DependencyInjectionFactory.GetInstance<IShapingLineShape>().ImportShape(shapeCollection.GetSingleShapesOfAllGroups().ToList(), shapeCollectionVM.ShapeCollection);
            foreach (var shapeSizeViewModel in shapeCollectionVM.ShapeSizeCollection)
            {
                // Each shape size is matched to an order of the same name; a missing order is
                // created and then looked up again by name in OrderCollection to get its view
                // model.
                var orderViewModel = PatternCollectionViewModel.OrderCollection.FirstOrDefault(a => a.Name == shapeSizeViewModel.Name);
                if (orderViewModel == null)
                {
                    var newOrder = PatternCollectionViewModel.PatternCollection.CreateOrder();
                    newOrder.Name = shapeSizeViewModel.Name;
                    orderViewModel = PatternCollectionViewModel.OrderCollection.FirstOrDefault(a => a.Name == newOrder.Name);
                }
                if (orderViewModel == null)
                {
                    // Returning false here leaves earlier steps applied: the shapes are already
                    // imported and earlier sizes already processed.
                    return false;
                }
                foreach (var singleShapeViewModel in shapeSizeViewModel.SingleShapeCollection)
                {
                    // A shape is placed only on the single pattern named like its fabric piece;
                    // shapes without such a pattern are skipped.
                    var singlePatternViewModel = orderViewModel.SinglePatternCollection.FirstOrDefault(a => a.Name == singleShapeViewModel.FabricPieceViewModel.Name);
                    if (singlePatternViewModel != null)
                    {
                        var selectedColorKey = singleShapeViewModel.FabricPieceViewModel.PatternColorKey;
                        var numberOfNeedles = singlePatternViewModel.DesignState.NrOfNeedles;
                        foreach (var row in singlePatternViewModel.DesignState.Rows)
                        {
                            // Front and rear color indices of every row are filled across needles
                            // 0 to NrOfNeedles - 1 with the piece's pattern color key, so 200
                            // needles fill indices 0 through 199.
                            var color = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                            color.Fill(0, numberOfNeedles - 1, selectedColorKey);
                            // GetWriteable gives data to change, and Set writes it back to the
                            // row.
                            row.Set(NeedleDataKind.ColorIndexFront, color);
                            var rearColor = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                            rearColor.Fill(0, numberOfNeedles - 1, selectedColorKey);
                            row.Set(NeedleDataKind.ColorIndexRear, rearColor);
                        }
                        // The shape is attached only after the color fill.
                        DependencyInjectionFactory.GetInstance<IApplicationService>().SinglePatternService.AddSingleShapeToSinglePattern(singleShapeViewModel, singlePatternViewModel, true, true, null);
                    }
                }
            }
            return true;
        }

        bool IProjectAutomation.LoadColorPalette(string paletteFileName)
        {
            if (Automation.IsLog)
            {
                System.Console.WriteLine("IProjectAutomation.LoadColorPalette( " + paletteFileName + " )");
            }
            var dataViewModel = PatternCollectionViewModel.PatternProjectDataViewModel.TableColorViewModel;
            // A project without a table color view model gives false and no palette is loaded.
            if (dataViewModel == null)
            {
                return false;
            }
            return dataViewModel.DataTable.LoadPalette(paletteFileName);
        }

        bool IProjectAutomation.ChangeYcColor(ushort oldYcColor, ushort newYcColor)
        {
            if (Automation.IsLog)
            {
                System.Console.WriteLine($"IProjectAutomation.ChangeYcColor( {oldYcColor}, {newYcColor} )");
            }
            var oldKey = new Key16(oldYcColor);
            var newKey = new Key16(newYcColor);
            // Both values must decode to yarn carrier color keys; otherwise nothing changes and
            // false is returned.
            if (oldKey.GetTableColorType() != TableColorTypes.YarnCarrierColor
                || newKey.GetTableColorType() != TableColorTypes.YarnCarrierColor)
            {
                return false;
            }
            oldKey.GetColorKeyMainAndSubNumber(out ushort oldMain, out ushort oldSubNumber);
            // Only keys with sub-number 0 are accepted, for both the old and the new color.
            if (oldSubNumber > 0)
            {
                return false;
            }
            newKey.GetColorKeyMainAndSubNumber(out ushort newMain, out ushort newSubNumber);
            if (newSubNumber > 0)
            {
                return false;
            }
            IPatternProjectData patternProject;
            IDictionary<Key16, bool> workingColors;
            IYcViewBusiness ycViewService = DependencyInjectionFactory.GetInstance<IYcViewBusiness>();
            patternProject = PatternCollectionViewModel.PatternCollection.PatternProject;
            // The colors currently used across the project are collected first and passed to the
            // change call as its working set.
            workingColors = ycViewService.GetUsedYcColorsFromWholePatternProject(patternProject);
            // The old key is replaced by the new one throughout the whole pattern project, and
            // true is returned once this call completes.
            ycViewService.ChangeYcColorInWholePatternProject(patternProject, oldKey, newKey, true, false, workingColors);
            return true;
        }
    }
}
