/*
 * Builds a minimal pattern project with one shape size, one order, one single shape and one
 * drawing module. It exposes the tables that hang off that project by TableKind, so that table
 * data stored in the older per-table XML layout can be read into them. CreateRefTable maps a kind
 * to the table owned by the project, its grading, its first shape, first shape size, first order
 * or first module, and caches the result; TableOfRef and every load path go through it. Load,
 * LoadTemplate and LoadTemporary all end in one private loader, which first creates each table its
 * elements name and then fills them: version 3 elements one by one, version 4 elements
 * concurrently with Yc2 last. Problems in the file are recorded through FileReportWriter, and a
 * failed table load makes the whole load return false.
 */
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Phx.Components.Infrastructure;
namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Tables are created lazily: none exist after construction, and a kind enters the cache only
    /// when TableOfRef, CreateRefTable or a load asks for it.
    /// </summary>
    internal class OldTableDataEmulator
    {
        /// <summary>
        /// Project built by the constructor; every table that CreateRefTable returns belongs to it
        /// or to an object inside it.
        /// </summary>
        readonly PatternProjectData patternProject;
        /// <summary>
        /// Cache of the tables resolved so far, keyed by kind. CreateRefTable locks on it for its
        /// check and its store; the other readers here read it without the lock, and the version 4
        /// parallel loop only reads it after the first pass has filled it.
        /// </summary>
        readonly Dictionary<TableKind, ITableRefBase> tablesRef = new Dictionary<TableKind, ITableRefBase>();

        public OldTableDataEmulator()
        {
            patternProject = new PatternCollection().PatternProject;
            // CreateShapeSize is passed null, and the size it returns is the one the single shape
            // below is built from.
            var shapeSizeData = patternProject.ShapeCollection.CreateShapeSize(null);
            // CreateRefTable reaches the order and single shape made here through Orders.First()
            // and GetSingleShapesOfAllGroups().First(), so those lookups rely on them.
            patternProject.PatternCollection.CreateOrder();
            patternProject.ShapeCollection.CreateNewSingleShape(shapeSizeData);
            var module = patternProject.ModuleCollection.CreateModule(KnittingElements.ModuleTypes.DrawingModule);
            // The module gets a fresh Guid, the arguments 1 and 1, and all-needles technology
            // before it is added; RowRangeMark is later taken from the first module region host.
            module.Create(Guid.NewGuid(), 1, 1, KnittingTechnology.AllNeedles);
            patternProject.ModuleCollection.AddModule(module);
        }

        /// <summary>
        /// Returns a new array of the tables cached so far; kinds that were never requested are
        /// absent.
        /// </summary>
        public ITableRefBase[] TablesRef => tablesRef.Values.ToArray();

        /// <summary>
        /// Returns the cached table or creates it. For a kind that CreateRefTable has no case for,
        /// the result is null cast to T, and the cast throws if the table is not of type T.
        /// </summary>
        public T TableOfRef<T>(TableKind kind) where T : ITableRefBase => (T)(tablesRef.ContainsKey(kind) ? tablesRef[kind] : CreateRefTable(kind));

        public ITableRefBase CreateRefTable(TableKind kind)
        {
            // The lock covers only this check and the final store, so two threads asking for the
            // same new kind can both resolve it; the later store replaces the earlier entry.
            lock (tablesRef)
            {
                if (tablesRef.ContainsKey(kind)) return tablesRef[kind]; // Die Tabelle ist bereits erstellt worden.
            }
            ITableRefBase tableRef;
            // Each kind maps to the table of the object that owns it. Shape mark and shape line
            // come from the first single shape, background images from the first shape size, and
            // the yarn carrier and Yc tables from the first order.
            switch (kind)
            {
                case TableKind.ShapeMark:
                    var firstShapeSingle = patternProject.ShapeCollection.GetSingleShapesOfAllGroups().First();
                    tableRef = firstShapeSingle.TableShapeMark;
                    break;
                case TableKind.ShapeLine:
                    var firstShapeLine = patternProject.ShapeCollection.GetSingleShapesOfAllGroups().First();
                    tableRef = firstShapeLine.TableShapeLine;
                    break;
                case TableKind.BackgroundImages:
                    var firstPicture = patternProject.ShapeCollection.ShapeSizes.First();
                    tableRef = firstPicture.TableBackgroundImage;
                    break;
                case TableKind.StitchDensity:
                    tableRef = patternProject.ShapeCollection.Grading.TableStitchDensity;
                    break;
                case TableKind.FabricPiece:
                    tableRef = patternProject.ShapeCollection.Grading.TableFabricPiece;
                    break;
                case TableKind.Measurement2:
                    tableRef = patternProject.ShapeCollection.Grading.TableMeasurement;
                    break;
                case TableKind.Formula:
                    tableRef = patternProject.ShapeCollection.Grading.TableFormula;
                    break;
                case TableKind.Dimensioning:
                    tableRef = patternProject.ShapeCollection.Grading.TableDimensioning;
                    break;
                case TableKind.ControlDimensioning:
                    tableRef = patternProject.ShapeCollection.Grading.TableControlDimensioning;
                    break;
                case TableKind.KnittingRangeType:
                    tableRef = patternProject.ShapeCollection.Grading.TableKnittingRange;
                    break;
                case TableKind.GradingPoint:
                    tableRef = patternProject.ShapeCollection.Grading.TableGradingPoint;
                    break;
                case TableKind.GradingPointGrouping:
                    tableRef = patternProject.ShapeCollection.Grading.TableGradingPointGrouping;
                    break;
                case TableKind.Cycle:
                    tableRef = patternProject.TableCycle;
                    break;
                case TableKind.TakeDownMain:
                    tableRef = patternProject.TableTakeDownMain;
                    break;
                case TableKind.TakeDownAuxiliary:
                    tableRef = patternProject.TableTakeDownAuxiliary;
                    break;
                case TableKind.CarriageSpeed:
                    tableRef = patternProject.TableCarriageSpeed;
                    break;
                case TableKind.StitchLength:
                    tableRef = patternProject.TableStitchLength;
                    break;
                case TableKind.SintralPrint:
                    tableRef = patternProject.TableSintralPrint;
                    break;
                case TableKind.GlobalSintralFunctionCall:
                    tableRef = patternProject.TableGlobalSintralFunctionCall;
                    break;
                case TableKind.RowSintralFunctionCall:
                    tableRef = patternProject.TableRowSintralFunctionCall;
                    break;
                case TableKind.RackingCorrection:
                    tableRef = patternProject.TableRackingCorrection;
                    break;
                case TableKind.StitchLengthSecond:
                    tableRef = patternProject.TableStitchLengthSecond;
                    break;
                case TableKind.Reclaiming:
                    tableRef = patternProject.TableReclaiming;
                    break;
                case TableKind.Ypi:
                    tableRef = patternProject.TableYpi;
                    break;
                case TableKind.Ydi:
                    tableRef = patternProject.TableYdi;
                    break;
                case TableKind.Yci:
                    tableRef = patternProject.TableYci;
                    break;
                case TableKind.RowRangeMark:
                    tableRef = patternProject.ModuleCollection.ModuleRegionHosts.First().Module.TableRowRangeMark;
                    break;
                case TableKind.Yarn:
                    tableRef = patternProject.TableYarn;
                    break;
                case TableKind.YarnMeasureWheel:
                    tableRef = patternProject.TableYarnMeasureWheel;
                    break;
                case TableKind.PlatingYarnCarrier:
                    tableRef = patternProject.PatternCollection.Orders.First().TablePlatingYarnCarrier;
                    break;
                case TableKind.MultiSystemYarnCarrier:
                    tableRef = patternProject.PatternCollection.Orders.First().TableMultiSystemYarnCarrier;
                    break;
                case TableKind.Yc:
                    tableRef = patternProject.PatternCollection.Orders.First().TableYc;
                    break;
                case TableKind.Jacquard:
                    tableRef = patternProject.TableJacquard;
                    break;
                case TableKind.YarnToColorAssignment:
                    tableRef = patternProject.TableYarnToColorAssignment;
                    break;
                case TableKind.YcTrack:
                    tableRef = patternProject.PatternCollection.Orders.First().TableYcTrack;
                    break;
                case TableKind.Color:
                    tableRef = patternProject.TableColor;
                    break;
                case TableKind.PlatingColor:
                    tableRef = patternProject.TablePlatingColor;
                    break;
                case TableKind.MultiSystemColor:
                    tableRef = patternProject.TableMultiSystemColor;
                    break;
                case TableKind.ColorParameter:
                    tableRef = patternProject.TableColorParameter;
                    break;
                // Kinds without a case, including undefined values that Enum.TryParse produced
                // from numeric text, return null and are not cached, so IsExisting stays false for
                // them.
                default:
                    return null;
            }
            lock (tablesRef)
            {
                tablesRef[kind] = tableRef;
            }
            return tableRef;
        }

        /// <summary>
        /// Reads the cache without taking the lock; it is true only for kinds that CreateRefTable
        /// has resolved.
        /// </summary>
        public bool IsExisting(TableKind kind) => tablesRef.ContainsKey(kind);

        public bool LoadTemporary(string workingDirectory)
        {
            // The path is plain concatenation, so workingDirectory needs a trailing separator:
            // "work/" gives "work/TableData.xml". A missing file counts as a successful load.
            if (!File.Exists(workingDirectory + TemporaryFileName)) return true;
            var root = YDocument.Load(workingDirectory + TemporaryFileName).Root;
            // Loads with overwriteExisting set to true; a document without a root returns true
            // through the null check in Load.
            return Load(root);
        }

        public bool Load(YElement node) => Load(node, true);

        /// <summary>
        /// A null node is treated as nothing to load and returns true. Any other node goes to the
        /// private loader without a gauge id, so StitchLength uses its plain Load.
        /// </summary>
        public bool Load(YElement node, bool overwriteExisting) => node == null || Load(node, overwriteExisting, null);

        /// <summary>
        /// Works like Load but passes gaugeId, which the stitch length table hands to its own
        /// LoadTemplate.
        /// </summary>
        public bool LoadTemplate(YElement node, bool overwriteExisting, byte gaugeId)
        {
            // The flag is set only if it was not already set, and cleared only in that case, so a
            // template load nested inside a running load or clone leaves the outer flag on.
            var isLoadingOrCloningActive = IoStatus.IsLoadingOrCloningActive;
            if (!isLoadingOrCloningActive) IoStatus.IsLoadingOrCloningActive = true;
            var res = Load(node, overwriteExisting, gaugeId);
            if (!isLoadingOrCloningActive) IoStatus.IsLoadingOrCloningActive = false;
            return res;
        }

        bool Load(YElement node, bool overwriteExisting, byte? gaugeId)
        {
            // A version of -1 is reported as a wrong node and fails. Versions other than -1, 3 and
            // 4 are reported as unsupported, but the method still returns true.
            switch (node.VersionAttribute())
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode);
                    return false;
                case 3:
                    // Records the kinds already loaded, so only the first element for each kind is
                    // read; later duplicates are skipped without a report.
                    ConcurrentDictionary<TableKind, byte> usedTables = new ConcurrentDictionary<TableKind, byte>();
                    // First pass: creates every table named by a d1 attribute before any table is
                    // loaded. Elements without d1 are ignored, and names that are not a kind,
                    // other than RangeAttribute, are reported as invalid tables.
                    foreach (var element in node.Elements())
                    {
                        var attrTable = element.Attribute("d1");
                        if (attrTable == null) continue;
                        if (Enum.TryParse(attrTable.Value, out TableKind kind))
                        {
                            if (!tablesRef.ContainsKey(kind)) CreateRefTable(kind);
                            continue;
                        }
                        if (attrTable.Value != "RangeAttribute") FileReportWriter.AddError(node.Name.LocalName, attrTable.Value, FileReport.ErrorType.InvalidTable);
                    }

                    // Second pass: loads in document order and returns at the first failed table
                    // load, and the tables loaded before it keep their data.
                    foreach (var element in node.Elements())
                    {
                        var attrTable = element.Attribute("d1");
                        if (attrTable == null) continue;
                        if (Enum.TryParse(attrTable.Value, out TableKind kind))
                        {
                            if (!usedTables.ContainsKey(kind))
                            {
                                usedTables.TryAdd(kind, 0);
                                if (Load(element, kind) == false) return false;
                            }
                            continue;
                        }

                        if (attrTable.Value == "RangeAttribute")
                        {
                            // Range attribute items go to the first single shape. Each child that
                            // Convert rejects is dropped without a report, and nothing is added if
                            // there is no shape collection.
                            var singleShape = patternProject.ShapeCollection?.GetSingleShapesOfAllGroups().First();
                            if (singleShape != null)
                            {
                                foreach (var childElement in element.Elements())
                                {
                                    var rangeItem = singleShape.CreateRangeAttributeItem();
                                    if (rangeItem.Convert(childElement)) singleShape.AddRangeAttributeItem(rangeItem);
                                }
                            }
                        }
                        else if (attrTable.Value != "Order")
                        {
                            // Order elements are skipped here without a report; any other unknown
                            // name is reported.
                            FileReportWriter.AddError(node.Name.LocalName, attrTable.Value, FileReport.ErrorType.InvalidTable);
                        }
                    }

                    break;
                case 4:
                    // This first pass works as in version 3, except that Yc2 also creates the Yc
                    // table, and Order and RangeAttribute are not reported.
                    foreach (var element in node.Elements())
                    {
                        var attrTable = element.Attribute("d1");
                        if (attrTable == null) continue;
                        if (Enum.TryParse(attrTable.Value, out TableKind kind))
                        {
                            if (!tablesRef.ContainsKey(kind)) CreateRefTable(kind);
                            continue;
                        }
                        else if (attrTable.Value == "Yc2")
                        {
                            if (!tablesRef.ContainsKey(TableKind.Yc)) CreateRefTable(TableKind.Yc);
                            continue;
                        }
                        if (attrTable.Value != "RangeAttribute" && attrTable.Value != "Order") FileReportWriter.AddError(node.Name.LocalName, attrTable.Value, FileReport.ErrorType.InvalidTable);
                    }

                    // Elements other than Yc2 are loaded concurrently and in no fixed order. This is why the
                    // first pass must create every referenced table: here the dictionary is only
                    // read. state.Stop() ends the loop after a failure, IsCompleted is then false,
                    // and the method returns false. Tables already loaded by other iterations keep
                    // their data.
                    var parallelLoopResult = Parallel.ForEach(node.Elements().Where(e => e.Attribute("d1")?.Value != "Yc2"), (element, state) =>
                     {
                         if (LoadEntry(element) == false) state.Stop();
                     });
                    if (!parallelLoopResult.IsCompleted) return false;
                    // Yc2 elements load into the Yc table one at a time after the parallel loop
                    // has completed, so they follow the load of the Yc element itself.
                    foreach (var element in node.Elements().Where(e => e.Attribute("d1")?.Value == "Yc2"))
                    {
                        if (LoadEntry(element) == false) return false;
                    }
                    return true;

                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }

            // Reached after version 3 has loaded and after an unsupported version has been
            // reported.
            return true;

            // Loads one element into its table for version 3. StitchLength is fetched through the
            // indexer, so it relies on the first pass having created it. Other kinds use
            // TryGetValue: with no table, as for an undefined numeric kind, table is null, null ==
            // false is false, and the element counts as loaded.
            bool Load(YElement element, TableKind kind)
            {
                if (kind == TableKind.StitchLength)
                {
                    var table = (TableRefStitchLength)tablesRef[kind];
                    // With a gauge id, the stitch length table loads through LoadTemplate for that
                    // gauge; otherwise it uses its plain Load.
                    if (gaugeId != null)
                    {
                        if (table.LoadTemplate(element, gaugeId.Value, overwriteExisting) == false) return false;
                    }
                    else if (table.Load(element, overwriteExisting) == false)
                    {
                        return false;
                    }
                }
                else
                {
                    var table = (TableRefBase)(tablesRef.TryGetValue(kind, out var found) ? found : null);
                    if (table?.Load(element, overwriteExisting) == false) return false;
                }

                return true;
            }

            // Loads one element for version 4 and may run on several threads at once. Each table
            // is locked while it loads, so two elements naming the same kind load one after the
            // other, in no fixed order; unlike version 3, duplicates are not skipped.
            bool LoadEntry(YElement element)
            {
                var attrTable = element.Attribute("d1");
                if (attrTable != null)
                {
                    if (Enum.TryParse(attrTable.Value, out TableKind kind))
                    {
                        if (kind == TableKind.StitchLength)
                        {
                            var table = (TableRefStitchLength)tablesRef[kind];
                            lock (table)
                            {
                                if (gaugeId != null)
                                {
                                    if (table.LoadTemplate(element, gaugeId.Value, overwriteExisting) == false) return false;
                                }
                                else if (table.Load(element, overwriteExisting) == false)
                                {
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            var table = (TableRefBase)(tablesRef.TryGetValue(kind, out var found) ? found : null);
                            if (table != null)
                            {
                                lock (table)
                                {
                                    if (table.Load(element, overwriteExisting) == false) return false;
                                }
                            }
                        }
                    }
                    else if (attrTable.Value == "RangeAttribute")
                    {
                        // Range attributes are handled as in version 3, and no lock is taken here.
                        var singleShape = patternProject.ShapeCollection?.GetSingleShapesOfAllGroups().First();
                        if (singleShape != null)
                        {
                            foreach (var childElement in element.Elements())
                            {
                                var rangeItem = singleShape.CreateRangeAttributeItem();
                                if (rangeItem.Convert(childElement)) singleShape.AddRangeAttributeItem(rangeItem);
                            }
                        }
                    }
                    else if (attrTable.Value != "Order")
                    {
                        if (attrTable.Value == "Yc2")
                        {
                            // Only reached from the sequential loop after the parallel one; it
                            // reads the Yc table that the first pass created for Yc2.
                            var tableRef = (TableRefBase)tablesRef[TableKind.Yc];
                            if (tableRef?.Load(element, overwriteExisting) == false) return false;
                        }
                        else
                        {
                            FileReportWriter.AddError(node.Name.LocalName, attrTable.Value, FileReport.ErrorType.InvalidTable);
                        }
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// The file that LoadTemporary looks for.
        /// </summary>
        static string TemporaryFileName => nameof(PatternDataContainer.TableData) + ".xml";
    }
}
