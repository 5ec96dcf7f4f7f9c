/*
 * Finds XML template files on disk that match the current machine, gauge, clamp, belt take-down
 * and document kind, and loads them into pattern, element, arrangement and shape data. Each public
 * entry point first copies machine facts into the private fields, then calls the file search
 * routines, which read only those fields, so every search depends on the field values the last
 * caller left behind. Most entry points turn off the global data-change event flag while loading
 * and restore the saved value afterwards. Other routines build shape templates from setter
 * classes, merge template tables into existing projects, switch gauges and fetch single missing
 * table items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Templates;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Extensions;


namespace Phx.Components.Data
{
    /// <summary>
    ///     Provides functionality to load templates.
    /// </summary>
    internal class TemplateManager : ITemplateManager
    {
        /// <summary>
        /// Gauge id that the file searches pass to GaugeDefinition.Find to build the gauge part of
        /// a file name. Entry points set it from the machine, from the grading definition, from a
        /// caller option or to zero. Methods that don't set it, such as ReloadTemplateValues and
        /// the single-table loaders, reuse whatever value the previous call left.
        /// </summary>
        private byte gaugeId;
        /// <summary>
        /// Starts as true, so a search that runs before any machine-based call never tries the
        /// "_without_clamp" names. It is only ever set from the machine's clamp attribute, so
        /// element, module and arrangement loads keep the clamp state of the last machine that was
        /// seen.
        /// </summary>
        private bool isClamp = true;
        /// <summary>
        /// Selects the "kw" prefixed file names in both search routines. The collection-based entry
        /// points set it to false, element, module, colour arrangement and shape loads take it from
        /// FabricType.Kw, and SearchAndLoadMissingTableItem takes it from its caller. The module
        /// arrangement load leaves it unchanged.
        /// </summary>
        private bool isKw;
        /// <summary>
        /// Belt take-down variant. Only the configuration search reads it, where it decides which
        /// belt take-down file variants are accepted, through the countdown in
        /// GetOtherFileThanDefaultFor and GetDefaultFor.
        /// </summary>
        private BeltTakeDownType beltTakeDownType;
        /// <summary>
        /// Set only by LoadDefaultControlDataOfRegion. It is read only in the shape branch of the
        /// configuration search, to require a 1x1 file when the technology is OneXOne, so that
        /// branch sees whatever value the last region load stored.
        /// </summary>
        private KnittingTechnology knittingTec;
        /// <summary>
        /// Machine class number, printed after "dk_" in file names and matched against the
        /// class-to-gauge map of parsed configuration file names. Element, module and arrangement
        /// loads set it to zero, which makes the searches try "dk_0" names.
        /// </summary>
        private ushort mcKlassificationNo;
        /// <summary>
        /// Machine template type from GetMcType, used as a file-name stem when neither knitting
        /// element nor shape names apply. SearchAndLoadMissingTableItem overwrites it with each
        /// numeric value from 0 to 5 in turn and leaves the last one set.
        /// </summary>
        private McTemplateType mcType;

        /// <summary>
        /// Document kind that picks which special file name is tried first (knittingelement,
        /// colorarrangement, knittingarrangement), whether the shape/knitting-element or the
        /// machine-type fallback branch runs, and which tables LoadParameterTables skips.
        /// </summary>
        private enum DocumentType : byte
        {
            typePattern = 0,
            typeDesign,
            typeKnittingElement,
            typeColorArrangeElement,
            typeKnittingArrangeElement,
            typeShape
        }

        /// <summary>
        ///     All the table types that will be inititated when creating a new
        ///     <see cref="IPatternProjectData" />.
        /// </summary>
        private static readonly TableKind[] ParameterTableKinds =
        {
            // Color
            TableKind.Color,
            TableKind.ColorParameter,

            // Cycle
            TableKind.CarriageSpeed,
            TableKind.Cycle,
            TableKind.GlobalSintralFunctionCall,
            TableKind.PlatingColor,
            TableKind.RackingCorrection,
            TableKind.PresserFootCorrection,
            TableKind.Reclaiming,
            TableKind.RowSintralFunctionCall,
            TableKind.SintralPrint,
            TableKind.StitchLength,
            // TableKind.StitchLengthGauge, (other version: TableKind holds no such table)
            TableKind.StitchLengthSecond,
            TableKind.TakeDownMain,
            TableKind.TakeDownAuxiliary,

            // Yarn
            TableKind.Yarn,
            TableKind.Ydi,
            TableKind.Ypi,
            TableKind.Yci,
            TableKind.YarnMeasureWheel,
            TableKind.YarnToColorAssignment,

            // Miscellaneous
            TableKind.SfoInit,
            TableKind.NeedleBedDistance,
            TableKind.Ycli,
            TableKind.ColumnCycle,
        };

        /// <summary>
        ///     All table types that will be inititated when creating a new <see cref="IShapeCollection" />.
        /// </summary>
        private static readonly TableKind[] GradingTableKinds =
        {
            TableKind.StitchDensity,
            TableKind.KnittingRangeType
        };

        /// <summary>
        ///     Create instance of <see cref="IDefaultControlDataOfState" />.
        /// </summary>
        /// <param name="singlePattern">
        ///     The <see cref="SinglePatternData" /> the returned
        ///     <see cref="IDefaultControlDataOfState" /> shall match.
        /// </param>
        public bool LoadDefaultControlDataOfRegion(ISinglePatternData singlePattern, out IDefaultControlDataOfState controlData)
        {
            // The global flag is saved and turned off, so filling the control data raises no
            // change events. Both return paths below put back the saved value rather than true, so
            // a caller that had already turned events off still finds them off afterwards.
            bool tempLock = ApplicationConfiguration.IsDataChangeEventEnabled;
            ApplicationConfiguration.IsDataChangeEventEnabled = false;
            // The out parameter gets a fresh container instance before any file work. The caller
            // therefore always receives an object, even when the method returns false and the
            // object was never loaded.
            controlData = DependencyInjectionFactory.GetInstance<IDefaultControlDataOfState>();

            // This is the only place that sets the knitting technology. Later configuration
            // searches for shapes keep using this value until the next region load.
            this.knittingTec = singlePattern.KnittingTechnology;
            IPatternCollection patternCollection = singlePattern.Order.PatternCollection;
            this.gaugeId = patternCollection.MachineData.Attrib.Gauges.GaugeId;
            // The class number is narrowed to ushort and then printed as a decimal in names such
            // as "dk_" + number + "_e" + gauge.
            this.mcKlassificationNo = (ushort)patternCollection.MachineData.Attrib.BaseData.DkNo;
            this.isClamp = patternCollection.MachineData.Attrib.Clamp.IsClampPossible;
            // GetMcType picks a single template type from the machine's attributes. The type is
            // used only when no class-specific file exists.
            this.mcType = GetMcType(patternCollection.MachineData);
            // With isKw false, the searches below never try the "kw" or "kw_dk_" file names for a
            // region load.
            this.isKw = false; // patternCollection.PatternProject.ProjectKind == PatternProjectKind.KwDesign (other version: another product line's project kind)
            // Without band take-down the type is None. With it, a comb of type CombForBeltTakeDown
            // gives Bc, a pseudo comb gives B, and any other comb gives None.
            // LoadTemplateConfiguration and ReloadParameterTablesForNewMachine use the same rule,
            // while LoadTemplates for a collection derives the value from the configured comb
            // usage.
            if (patternCollection.MachineData.Attrib.BandTakeDown.IsAvailable == false)
                this.beltTakeDownType = BeltTakeDownType.None;
            else
            {
                this.beltTakeDownType = patternCollection.MachineData.Attrib.Comb.TypeId == CombType.CombForBeltTakeDown
                    ? BeltTakeDownType.Bc
                    : (patternCollection.MachineData.Attrib.Comb.TypeId == CombType.CombPseudoForBeltTakeDown 
                        ? BeltTakeDownType.B 
                        : BeltTakeDownType.None);
            }
            

            // Searches the "controldata" subfolder for ".cdtpl" files as a pattern document. That
            // means class plus gauge, then class, then the machine-type stem, then the kw and
            // clamp variants, and finally "default".
            string xmlFile = this.FindTemplateByHierachie(
                Directories.TemplateDirectory,
                "controldata",
                ".cdtpl",
                DocumentType.typePattern);
            // No matching file and a failed Load both lead to false. The empty check runs first,
            // so YDocument.Load is never called with an empty path.
            if (string.IsNullOrEmpty(xmlFile) || controlData.Load(YDocument.Load(xmlFile).Root) == false)
            {
                ApplicationConfiguration.IsDataChangeEventEnabled = tempLock;
                return false;
            }


            ApplicationConfiguration.IsDataChangeEventEnabled = tempLock;
            return true;
        }

        #region ITemplateManager Members

        /// <summary>
        /// Loads control data from the "controldata" templates only when the target has not been
        /// initialized yet. Already initialized data is left untouched and counts as success, so a
        /// reload never overwrites user changes. The docType picks the file names tried first, for
        /// example "knittingelement.cdtpl" for typeKnittingElement.
        /// </summary>
        private bool LoadDefaultControlData(IDefaultControlDataOfState data, DocumentType docType)
        {
            if (!data.IsInitialized)
            {
                string xmlFile = this.FindTemplateByHierachie(
                    Directories.TemplateDirectory,
                    "controldata",
                    ".cdtpl",
                    docType);
                // The && short-circuits, so when no file is found the data is not touched and the
                // result is false.
                return !string.IsNullOrEmpty(xmlFile) && data.Load(YDocument.Load(xmlFile).Root);
            }
            return true;
        }

        /// <summary>
        /// Loads every template a new pattern collection needs. It sets the machine fields, then
        /// loads the parameter tables, the control data of the first single pattern, the
        /// configuration and the grading tables. After that it fills the yarn carrier, plating and
        /// multi-system tables and adapts take-down rows for belt machines. A failed step makes the
        /// result false, but every following step still runs.
        /// </summary>
        public bool LoadTemplates(IPatternCollection patternCollection)
        {
            bool tempLock = ApplicationConfiguration.IsDataChangeEventEnabled;
            ApplicationConfiguration.IsDataChangeEventEnabled = false;

            // These four fields must be set before any search below, because
            // FindTemplateByHierachie and the configuration search read only the fields, not the
            // collection.
            this.gaugeId = patternCollection.MachineData.Attrib.Gauges.GaugeId;
            this.mcKlassificationNo = (ushort)patternCollection.MachineData.Attrib.BaseData.DkNo;
            this.isClamp = patternCollection.MachineData.Attrib.Clamp.IsClampPossible;
            this.mcType = GetMcType(patternCollection.MachineData);

            bool lRet = true;
            // isKw is forced to false, so a collection never loads the "kw" prefixed templates.
            this.isKw = false; // patternCollection.PatternProject.ProjectKind == PatternProjectKind.KwDesign (other version: another product line's project kind)

            // Here the belt variant comes from the project configuration's comb usage, not from
            // the machine's comb type. With band take-down, Comb gives Bc and every other usage
            // gives B. Without band take-down it stays None.
            this.beltTakeDownType = BeltTakeDownType.None;
            if (patternCollection.MachineData.Attrib.BandTakeDown.IsAvailable)
            {
                this.beltTakeDownType = patternCollection.PatternConfiguration.CombUsage == CombUsage.Comb
                    ? BeltTakeDownType.Bc
                    : BeltTakeDownType.B;
            }

            // The condition is the constant false, so docType is always typeDesign. In the file
            // search this takes the machine-type branch, the same as typePattern, and
            // LoadParameterTables skips no table kind for it.
            var docType = false /* patternCollection.PatternProject.ProjectKind == PatternProjectKind.StandardDesign (other version: another product line's project kind) */
                ? DocumentType.typePattern
                : DocumentType.typeDesign;

            // The parameter tables are loaded first, because the plating and multi-system
            // initialisation further down copies keys from the colour table that is filled here.
            if (!this.LoadParameterTables(patternCollection.PatternProject, docType))
            {
                lRet = false;
            }

            // Only the design state of the first order's first single pattern receives template
            // control data. If there are no orders or patterns, the null-conditional chain yields
            // null and this step is skipped without affecting the result.
            IDesignStateData designStateData = patternCollection.Orders.FirstOrDefault()?.SinglePatterns.FirstOrDefault()?.DesignState;
            if (designStateData != null && !this.LoadDefaultControlData(designStateData.DefaultControlData, docType))
            {
                lRet = false;
            }

            // LoadConfiguration loads only into a configuration that is not initialized yet, and
            // keeps the comb, clamp and cast-off settings the user already chose.
            if (!this.LoadConfiguration(patternCollection.PatternConfiguration))
            {
                lRet = false;
            }

            // Grading tables are loaded only when the project has a shape collection with grading
            // data. A missing shape collection is not a failure.
            IGradingData grading = patternCollection.PatternProject.ShapeCollection?.Grading;
            if (grading != null && !this.LoadGradingTables(grading))
            {
                lRet = false;
            }

            // Carrier keys are ensured for every order's table and the machine's table, without
            // clearing items that already exist.
            this.CreateItemsOfAllYcTables(patternCollection);
            // Plating and multi-system rows are created for colour entries of the matching colour
            // type. Existing rows are kept.
            InitializePlatingTable(patternCollection.PatternProject);
            InitializeMultiSystemTable(patternCollection.PatternProject);

            // This check comes after the tables are loaded, so the take-down main rows it converts
            // already hold the template values.
            if (patternCollection.MachineData.Attrib.BandTakeDown.IsAvailable)
            {
                AdjustTableDataForMachineWithBeltTakeDown(patternCollection.PatternProject);
            }

            // The saved event flag is restored only here. Every step above therefore runs with
            // change events off.
            ApplicationConfiguration.IsDataChangeEventEnabled = tempLock;
            return lRet;
        }

        /// <summary>
        ///     Loads parameter tables and design state control status for specified pattern element.
        /// </summary>
        /// <param name="patternElement"> Pattern element whose templates should be loaded. </param>
        /// <param name="gaugeIdOption"> The optional gauge id which should be used. </param>
        /// <returns> True if the operation was successful in otherwise case false. </returns>
        public bool LoadTemplates(IPatternElementData patternElement, byte? gaugeIdOption)
        {
            // Holds the instance lock for the whole call, so two calls of this overload on the
            // same instance can't interleave their writes to the shared search fields.
            lock (this)
            {
                bool tempLock = ApplicationConfiguration.IsDataChangeEventEnabled;
                if (true /* patternElement.MetaData.Source != PatternElementSource.Unkown (other version: PatternElementSource holds no unknown source) */)
                {
                    ApplicationConfiguration.IsDataChangeEventEnabled = false;
                }

                // A class number of zero makes the searches try "dk_0" names. A missing gauge
                // option becomes gauge id 0 through GetValueOrDefault. The clamp flag and machine
                // type keep their previous values.
                this.mcKlassificationNo = 0;
                this.gaugeId = gaugeIdOption.GetValueOrDefault();

                // The control data search runs before isKw is updated on the next line, so it uses
                // the isKw value left by the previous call. The parameter tables further down use
                // this element's fabric type.
                bool lRet = this.LoadDefaultControlData(
                    patternElement.StateData.DefaultControlData,
                    DocumentType.typeKnittingElement);
                this.isKw = patternElement.MetaData.FabricType == FabricType.Kw;
                // lRet starts as the control data result and becomes true when the parameter
                // tables load. The overload therefore reports success when either part succeeded:
                // false plus true gives true, and true plus false stays true.
                if (this.LoadParameterTables(patternElement.PatternProject, DocumentType.typePattern))
                {
                    lRet = true;
                }

                // Plating and multi-system rows are filled after the colour table is loaded,
                // because they mirror its keys.
                InitializePlatingTable(patternElement.PatternProject);
                InitializeMultiSystemTable(patternElement.PatternProject);
                if (true /* patternElement.MetaData.Source != PatternElementSource.Unkown (other version: PatternElementSource holds no unknown source) */)
                {
                    ApplicationConfiguration.IsDataChangeEventEnabled = tempLock;
                }

                return lRet;
            }
        }

        /// <summary>
        ///     Loads parameter tables and design state control status for specified module.
        /// </summary>
        /// <param name="module"> Module whose templates should be loaded. </param>
        /// <returns> True if the operation was successful in otherwise case false. </returns>
        bool ITemplateManager.LoadTemplates(IModuleData module)
        {
            // Module load: the data-change events are turned off, the class number and gauge are
            // set to zero, and then control data, parameter tables and the row range mark table
            // are loaded.
            bool tempLock = ApplicationConfiguration.IsDataChangeEventEnabled;
            ApplicationConfiguration.IsDataChangeEventEnabled = false;

            this.mcKlassificationNo = 0;
            this.gaugeId = 0;

            // As with pattern elements, the control data search runs before isKw is taken from
            // this module, so it uses the previous isKw value.
            bool result = this.LoadDefaultControlData(module.StateData.DefaultControlData, DocumentType.typeKnittingElement);
            this.isKw = module.MetaData.FabricType == FabricType.Kw;
            // With &= every load runs even after an earlier failure, and the result is true only
            // if all three succeed.
            result &= this.LoadParameterTables(module.PatternProject, DocumentType.typeKnittingElement);
            // The row range mark table is not in ParameterTableKinds, so it is loaded separately.
            // LoadSpezificTemplate searches with the default typePattern document kind, so the
            // "knittingelement" file name is not tried for it.
            result &= this.LoadSpezificTemplate(module.TableRowRangeMark);

            InitializePlatingTable(module.PatternProject);
            InitializeMultiSystemTable(module.PatternProject);
            ApplicationConfiguration.IsDataChangeEventEnabled = tempLock;
            return result;
        }

        /// <summary>
        ///     Loads parameter tables and design state control status for specified color arrangement.
        /// </summary>
        /// <param name="ca"> Color arrangement whose templates should be loaded. </param>
        /// <returns> True if the operation was successful in otherwise case false. </returns>
        public bool LoadTemplates(IColorArrangementData ca)
        {
            // Colour arrangement load: the class number and gauge are zeroed, so the searches
            // start with "colorarrangement" names and then try "dk_0" names.
            bool tempLock = ApplicationConfiguration.IsDataChangeEventEnabled;
            ApplicationConfiguration.IsDataChangeEventEnabled = false;

            this.mcKlassificationNo = 0;
            this.gaugeId = 0;

            // The control data search runs before isKw is taken from this arrangement, so it uses
            // the isKw value left by the previous call.
            bool lRet = this.LoadDefaultControlData(ca.StateData.DefaultControlData, DocumentType.typeColorArrangeElement);
            this.isKw = ca.MetaData.FabricType == FabricType.Kw;
            // For colour arrangements, LoadParameterTables skips the colour parameter, Yci, Ydi,
            // global Sintral call, yarn and measure wheel tables.
            lRet &= this.LoadParameterTables(ca.PatternProject, DocumentType.typeColorArrangeElement);
            InitializePlatingTable(ca.PatternProject);
            InitializeMultiSystemTable(ca.PatternProject);
            ApplicationConfiguration.IsDataChangeEventEnabled = tempLock;
            return lRet;
        }


        /// <summary>
        /// Module arrangements are loaded with the colour arrangement document kind, so the
        /// "colorarrangement" file names apply. isKw is not set here and keeps its previous value.
        /// </summary>
        public bool LoadTemplates(IModuleArrangementData ka)
        {
            bool tempLock = ApplicationConfiguration.IsDataChangeEventEnabled;
            ApplicationConfiguration.IsDataChangeEventEnabled = false;

            this.mcKlassificationNo = 0;
            this.gaugeId = 0;
            // The non-short-circuit & runs both loads even when the first fails. The result is
            // true only if both succeed.
            bool lRet = this.LoadDefaultControlData(ka.StateData.DefaultControlData, DocumentType.typeColorArrangeElement) & this.LoadParameterTables(ka.PatternProject, DocumentType.typeColorArrangeElement);
            InitializePlatingTable(ka.PatternProject);
            InitializeMultiSystemTable(ka.PatternProject);
            ApplicationConfiguration.IsDataChangeEventEnabled = tempLock;
            return lRet;
        }

        /// <summary>
        /// Shape load: the gauge comes from the grading definition, the grading tables are loaded,
        /// and then the shape parameter tables are loaded. The class number, clamp flag and machine
        /// type keep their values from the previous call. Only the multi-system table is
        /// initialised afterwards, not the plating table.
        /// </summary>
        public bool LoadTemplates(IShapeCollection shapeCollection)
        {
            bool lRet = true;
            bool tempLock = ApplicationConfiguration.IsDataChangeEventEnabled;
            ApplicationConfiguration.IsDataChangeEventEnabled = false;
            this.gaugeId = shapeCollection.Grading.GradingDefinition.GaugeId;

            IGradingData grading = shapeCollection.Grading;
            // The grading search runs before isKw is taken from the shape's fabric type on the
            // next lines, so it uses the previous isKw value.
            if (!this.LoadGradingTables(grading))
            {
                lRet = false;
            }

            // isKw becomes true only for Kw fabric. The value is needed before the parameter
            // search so that "kw" names apply to the shape tables.
            this.isKw = shapeCollection.MetaData.FabricType == FabricType.Kw || false; // shapeCollection.PatternProject.ProjectKind == PatternProjectKind.KwShape (other version: another product line's project kind)
            // typeShape skips eight table kinds in LoadParameterTables. When no knitting element
            // or shape file matches, the search falls back to "default", or "kw" for Kw shapes.
            lRet &= this.LoadParameterTables(shapeCollection.PatternProject, DocumentType.typeShape);
            InitializeMultiSystemTable(shapeCollection.PatternProject);

            ApplicationConfiguration.IsDataChangeEventEnabled = tempLock;
            return lRet;
        }

        /// <summary>
        /// Refreshes only the RGB colour of existing entries from the colour template found for the
        /// current fields. Entries missing from the template are left alone, and template entries
        /// missing from the table are not added. The result is false when no template file exists
        /// or it fails to load.
        /// </summary>
        bool ITemplateManager.ReloadColortableRGBs(ITableRefColor colorTable)
        {
            // Loading the bos parameter table
            var bosFile = this.GetTemplateYElementForTableKind(colorTable.Kind);
            if (bosFile == null)
            {
                return false;
            }

            // The template is loaded into the colour table of a new shape collection used as
            // scratch space, so the caller's table is changed only through the copy loop below.
            var bosColorTable = DependencyInjectionFactory.GetInstance<IShapeCollection>().PatternProject.TableColor;
            if (!bosColorTable.Load(bosFile))
            {
                return false;
            }

            foreach (var bosColor in bosColorTable)
            {
                if (colorTable.ContainsKey(bosColor.Key))
                {
                    var colorTableItem = colorTable[bosColor.Key];
                    // The colour is assigned only when it differs, so entries that already match
                    // are not written again.
                    if (colorTableItem.ItemColor != bosColor.ItemColor)
                    {
                        colorTableItem.ItemColor = bosColor.ItemColor;
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Replaces the carrier values of the given Ydi table with those from the Ydi template,
        /// which is loaded into the table of a new pattern collection first. The result is false
        /// when no file exists or it fails to load.
        /// </summary>
        bool ITemplateManager.ReloadYdValues(ITableRefYdi tableYdi)
        {
            // Loading the bos parameter table
            var bosFile = this.GetTemplateYElementForTableKind(tableYdi.Kind);

            if (bosFile == null)
            {
                return false;
            }

            var bosYdiTable = DependencyInjectionFactory.GetInstance<IPatternCollection>().PatternProject.TableYdi;

            if (!bosYdiTable.Load(bosFile))
            {
                return false;
            }

            // Copies the scratch table's values into the caller's table with false passed as the
            // second argument.
            bosYdiTable.Yd.CopyTo(tableYdi.Yd, false);
            return true;
        }


        /// <summary>
        /// Loads the colour template that the current search fields select, as a pattern document,
        /// directly into the given table. The result is false when no file is found, otherwise it
        /// is the table's own LoadTemplate result.
        /// </summary>
        public bool LoadSpezificTemplate(ITableRefColor tableColor)
        {
            var tableFile = this.GetTemplateYElementForTableKind(tableColor.Kind);

            if (tableFile == null)
            {
                return false;
            }

            return tableColor.LoadTemplate(tableFile, false);
        }
        /// <summary>
        /// Loads the row range mark template for the current fields. The module load uses it
        /// because that table is not part of ParameterTableKinds.
        /// </summary>
        public bool LoadSpezificTemplate(ITableRefRowRangeMark tableRowRangeMark)
        {
            var tableFile = this.GetTemplateYElementForTableKind(tableRowRangeMark.Kind);

            if (tableFile == null)
            {
                return false;
            }

            return tableRowRangeMark.LoadTemplate(tableFile, false);
        }

        /// <summary>
        ///     Loads the optimized template file for the table kind from a template or if not available from the userdata folder.
        /// </summary>
        /// <param name="tableStitchDensity"> The ITableRefStitchDensity which should be filled with the values from the file. </param>
        public bool LoadSpezificTemplate(ITableRefStitchDensity tableStitchDensity)
        {
            // The search uses the default pattern document kind, not typeShape, so the knitting
            // element and shape fallbacks do not apply here, unlike in LoadGradingTables.
            var tableFile = this.GetTemplateYElementForTableKind(tableStitchDensity.Kind);

            if (tableFile == null)
            {
                return false;
            }

            return tableStitchDensity.LoadTemplate(tableFile, false);
        }

        /// <summary>
        /// Same pattern as the other single-table loaders, but for the stitch length table. It uses
        /// the plain LoadTemplate without a gauge argument, unlike the gauge-aware load in
        /// LoadParameterTables.
        /// </summary>
        public bool LoadSpezificTemplateForOptionDialog(ITableRefStitchLength tableRefStitchLength)
        {
            var templateFile = this.GetTemplateYElementForTableKind(tableRefStitchLength.Kind);

            if (templateFile == null)
            {
                return false;
            }

            return tableRefStitchLength.LoadTemplate(templateFile, false);
        }

        /// <summary>
        ///     Changes the gauge (<paramref name="newGaugeId" />) for the specified <see cref="IPatternProjectData" />.<para />
        ///     This also loads the stitch length templates of the new gauge, but unlike the normal stitch length it does not
        ///     overwrite and add the
        ///     values for the new gauge while keeping the old ones to switch back and forth without losing informations.<para />
        ///     There will be a new message type which will send a closing message for the old gauge and an opening message for the
        ///     new gauge.<para />
        ///     There will be no messages sent for the stitch length of the new gauge, but the messages of the normal stitch length vary for the
        ///     gauge.
        /// </summary>
        /// <param name="patternProjectData">The pattern project data.</param>
        /// <param name="newGaugeId">The new gauge id.</param>
        public void ChangeGauge(IPatternProjectData patternProjectData, byte newGaugeId)
        {
            // A new pattern collection serves as scratch space for the stitch length template of
            // the new gauge, so its values can be picked per item without touching the project's
            // other items.
            IPatternCollection tmpCollection = DependencyInjectionFactory.GetInstance<IPatternCollection>();
            // The new gauge stays in the field, so later searches by this instance also use it.
            this.gaugeId = newGaugeId;
            string templateFilename = this.FindTemplateByHierachie(
                Directories.TemplateDirectory,
                nameof(TableKind.StitchLength),
                GetTemplateExtension(TableKind.StitchLength),
                DocumentType.typePattern);

            if (string.IsNullOrEmpty(templateFilename) == false)
            {
                YDocument xmlDoc = YDocument.Load(templateFilename);
                if (xmlDoc.Root != null)
                {
                    // The gauge-aware LoadTemplate overload fills the scratch table for the new
                    // gauge. If no file is found or the root is null, the scratch table stays
                    // empty, and every item below takes the fallback path.
                    tmpCollection.PatternProject.TableStitchLength.LoadTemplate(xmlDoc.Root, this.gaugeId, false);
                }
            }

            ITableRefStitchLength tmpTable = tmpCollection.PatternProject.TableStitchLength;
            IMcAttribStitchLength stitchLengthAttrib = patternProjectData.PatternCollection.MachineData.Attrib.StitchLength;

            // Each project item ends up with a value for the new gauge, taken from the first
            // source that has one: the item's own entry, then the template entry, then the item's
            // first existing entry, and otherwise a zero pair.
            foreach (ITableItemRefStitchLength item in patternProjectData.TableStitchLength)
            {
                IStitchLengthGaugeNpMmValue stitchLengthOfGauge = item.MainNode.GaugeNpMmValues.FirstOrDefault(lengthGaugeNpMmValue => lengthGaugeNpMmValue.GaugeId == newGaugeId);
                // The item already holds a value for the new gauge, so the entries for other
                // gauges are cleared and the NP-to-MM derivation at the end of the loop applies.
                if (stitchLengthOfGauge != null)
                {
                    item.ClearNpMmPairsExcept(newGaugeId);
                }
                else
                {
                    if (tmpTable.ContainsKey(item.Key))
                    {
                        // Looks for a template entry with the same key that carries a value for
                        // the new gauge.
                        var tmpItemStitchLength = tmpTable[item.Key].MainNode.GaugeNpMmValues.FirstOrDefault(
                            lengthGaugeNpMmValue => lengthGaugeNpMmValue.GaugeId == newGaugeId);
                        if (tmpItemStitchLength != null)
                        {
                            // The template's values go into a new gauge entry on the item, and the
                            // entries for other gauges are then cleared.
                            var newGaugeValue = item.MainNode.CreateGaugeNpMmValue(newGaugeId);
                            tmpItemStitchLength.CopyTo(newGaugeValue);
                            item.MainNode.AddGaugeNpMmValue(newGaugeValue);
                            item.ClearNpMmPairsExcept(newGaugeId);

                            // Without a stitch length attribute on the machine, no MM value can be
                            // derived from NP, so the item is finished here.
                            if (stitchLengthAttrib == null)
                                continue;

                            // After clearing, the first entry is the one for the new gauge. An MM
                            // value is only filled in when NP is set and MM is missing or zero.
                            var nonSecondStitchLength = item.MainNode.GaugeNpMmValues.First();
                            if (nonSecondStitchLength.NpValue.HasValue == false
                                || (nonSecondStitchLength.MmValue.HasValue && nonSecondStitchLength.MmValue != 0))
                            {
                                // NPs are not set or MMs are already set, leave them as they are
                                continue;
                            }

                            // NPs are set, set MMs accordingly
                            nonSecondStitchLength.MmValue = stitchLengthAttrib.SearchWithNp(nonSecondStitchLength.NpValue.Value)
                                .MM;
                            // The continue skips the fallback and the shared derivation at the end
                            // of the loop, because both were already handled in this branch.
                            continue;
                        }
                    }

                    // No template value exists, so the item's first existing entry, whatever gauge
                    // it belongs to, is copied to the new gauge.
                    var defaultStitchLength = item.MainNode.GaugeNpMmValues.FirstOrDefault();
                    if (defaultStitchLength == null)
                    {
                        // An item without any entries gets a new-gauge pair of NP 0 and MM 0.
                        // Because NP then has a value and MM is zero, the derivation below
                        // replaces MM with SearchWithNp(0).MM when the machine has a stitch length
                        // attribute.
                        var newGaugeNpMmPairs = item.MainNode.CreateGaugeNpMmValue(newGaugeId);
                        newGaugeNpMmPairs.MmValue = 0;
                        newGaugeNpMmPairs.NpValue = 0;
                        item.MainNode.AddGaugeNpMmValue(newGaugeNpMmPairs);
                    }
                    else
                    {
                        var newGaugeValue = item.MainNode.CreateGaugeNpMmValue(newGaugeId);
                        defaultStitchLength.CopyTo(newGaugeValue);
                        item.MainNode.AddGaugeNpMmValue(newGaugeValue);
                        item.ClearNpMmPairsExcept(newGaugeId);
                    }
                }

                if (stitchLengthAttrib == null)
                    continue;

                // Shared derivation: for example, an entry with NP set to 12 and MM empty or 0
                // gets MM from SearchWithNp(12), while an entry that already has a non-zero MM
                // keeps it.
                var firstStitchLength = item.MainNode.GaugeNpMmValues.First();
                if (firstStitchLength.NpValue.HasValue == false
                    || (firstStitchLength.MmValue.HasValue && firstStitchLength.MmValue != 0))
                {
                    // NPs are not set or MMs are already set, leave them as they are
                    continue;
                }

                // NPs are set, set MMs accordingly
                firstStitchLength.MmValue = stitchLengthAttrib.SearchWithNp(firstStitchLength.NpValue.Value).MM;
            }

            // Ikat system split row needs to be updated because we changed the NPs
            UpdateConfigurationIkatSetting(patternProjectData.PatternCollection.PatternConfiguration);
        }

        /// <summary>
        ///     Loads the configuration template file for the specified machine class and stores the information in the specified <see cref="IConfigurationData" />.
        /// </summary>
        /// <param name="patternCollection">Optional <see cref="IPatternCollection" />, used to identify the machine class and at the same time the <see cref="IConfigurationData" /> will be stored in <see cref="IProjectConfigurationData" /></param>
        /// <returns>The loaded configuration, or null if no template could be loaded.</returns>
        public IConfigurationData LoadTemplateConfiguration(IPatternCollection patternCollection = null)
        {
            // Without a collection, the search uses the field values left by the last caller. With
            // a collection, the machine fields are refreshed first, using the comb-type rule for
            // the belt variant.
            if (patternCollection != null)
            {
                this.gaugeId = patternCollection.MachineData.Attrib.Gauges.GaugeId;
                this.mcKlassificationNo = (ushort)patternCollection.MachineData.Attrib.BaseData.DkNo;
                this.isClamp = patternCollection.MachineData.Attrib.Clamp.IsClampPossible;
                this.mcType = GetMcType(patternCollection.MachineData);
                // isKw is reset to false here, so configuration templates for a machine never come
                // from the kw variants.
                this.isKw = false; // patternCollection.PatternProject.ProjectKind == PatternProjectKind.KwDesign (other version: another product line's project kind)
                if (patternCollection.MachineData.Attrib.BandTakeDown.IsAvailable == false)
                    this.beltTakeDownType = BeltTakeDownType.None;
                else
                {
                    this.beltTakeDownType = patternCollection.MachineData.Attrib.Comb.TypeId == CombType.CombForBeltTakeDown
                        ? BeltTakeDownType.Bc
                        : (patternCollection.MachineData.Attrib.Comb.TypeId == CombType.CombPseudoForBeltTakeDown 
                            ? BeltTakeDownType.B 
                            : BeltTakeDownType.None);
                }
            }

            // A new configuration object is created on every call. It is returned only when a file
            // was found and Load succeeded, otherwise the result is null.
            IConfigurationData templateConfig = DependencyInjectionFactory.GetInstance<IConfigurationData>();
            // Uses the configuration search, which parses file names in the "configuration" folder
            // instead of testing fixed names.
            string xmlFile = this.FindTemplateByHierachieForConfiguration(
                Directories.TemplateDirectory,
                "configuration",
                ".cotpl",
                DocumentType.typePattern);
            if (string.IsNullOrEmpty(xmlFile) == false && templateConfig.Load(YDocument.Load(xmlFile).Root))
            {
                return templateConfig;
            }

            return null;
        }

        /// <summary>
        ///     Reloads all parameter tables from templates and replaces the old entries in pattern collection.
        /// </summary>
        /// <param name="patternProjectData">Data of the current pattern project.</param>
        public void ReloadParameterTablesForNewMachine(IPatternProjectData patternProjectData)
        {
            if (patternProjectData == null || true /* patternProjectData.ProjectKind != PatternProjectKind.StandardDesign (other version: another product line's project kind) */)
            {
                return;
            }

            // The template for each table is loaded into a scratch project from a new pattern
            // collection, and the live tables are then merged item by item, so entries in use are
            // never replaced.
            IMachineData machineData = patternProjectData.PatternCollection.MachineData;
            IPatternProjectData tmpProjData = DependencyInjectionFactory.GetInstance<IPatternCollection>()
                .PatternProject;

            // The machine fields are refreshed from the project's machine before any search, using
            // the comb-type rule for the belt variant.
            this.gaugeId = machineData.Attrib.Gauges.GaugeId;
            this.mcKlassificationNo = (ushort)machineData.Attrib.BaseData.DkNo;
            this.isClamp = machineData.Attrib.Clamp.IsClampPossible;
            this.mcType = GetMcType(machineData);
            this.beltTakeDownType = machineData.Attrib.BandTakeDown.IsAvailable == false
                ? BeltTakeDownType.None
                : (machineData.Attrib.Comb.TypeId == CombType.CombForBeltTakeDown
                    ? BeltTakeDownType.Bc 
                    : (machineData.Attrib.Comb.TypeId == CombType.CombPseudoForBeltTakeDown 
                        ? BeltTakeDownType.B 
                        : BeltTakeDownType.None));

            foreach (TableKind tableKind in ParameterTableKinds)
            {
                // These kinds are never merged. Colour, plating, stitch length, Yci and the yarn
                // tables keep their project entries when the machine changes.
                if (tableKind == TableKind.Color 
                    || tableKind == TableKind.ColorParameter 
                    || tableKind == TableKind.PlatingColor 
                    // || tableKind == TableKind.StitchLengthGauge (other version: TableKind holds no such table)
                    || tableKind == TableKind.StitchLength
                    || tableKind == TableKind.Yci
                    || tableKind == TableKind.RowRangeMark
                    || tableKind == TableKind.Yarn
                    || tableKind == TableKind.YarnToColorAssignment
                    || tableKind == TableKind.YarnMeasureWheel)
                {
                    continue;
                }

                // Each table is searched as a pattern document, with the extension for its kind.
                string xmlFile = this.FindTemplateByHierachie(
                    Directories.TemplateDirectory,
                    tableKind.ToString(),
                    GetTemplateExtension(tableKind),
                    DocumentType.typePattern);
                if (!string.IsNullOrEmpty(xmlFile))
                {
                    ITableRefBase newTable = tmpProjData.GetTable(tableKind);
                    ITableRefBase oldTable = patternProjectData.GetTable(tableKind);

                    // Merging only happens when both the scratch and the live project expose a
                    // table of this kind.
                    if (newTable != null && oldTable != null)
                    {
                        YElement root = YDocument.Load(xmlFile).Root;
                        // Events are off only while the scratch table loads. The changes made to
                        // the live table afterwards run with the caller's event setting.
                        bool tempLock = ApplicationConfiguration.IsDataChangeEventEnabled;
                        ApplicationConfiguration.IsDataChangeEventEnabled = false;
                        newTable.Load(root);
                        ApplicationConfiguration.IsDataChangeEventEnabled = tempLock;

                        // Keys present in the live table but missing from the new template are
                        // collected now, before the loop below adds template keys to the live
                        // table.
                        var changedKeys = new HashSet<Key16>(oldTable.Keys.Except(newTable.Keys));
                        foreach (var itemKey in newTable.Keys)
                        {
                            if (oldTable.ContainsKey(itemKey))
                            {
                                bool isInUse;
                                // For global Sintral function calls, "in use" means the existing
                                // entry is active. For every other kind, the project's usage
                                // information for that key is asked.
                                if (tableKind == TableKind.GlobalSintralFunctionCall)
                                {
                                    isInUse = ((ITableRefGlobalSintralFunctionCall)oldTable)[itemKey].IsActive;
                                }
                                else
                                {
                                    isInUse = patternProjectData.UsedInformation.IsTableKeyUsed(oldTable.Kind, itemKey);
                                    // Key 1 of the Ydi table counts as unused even when it is
                                    // referenced, so it is always refreshed from the template.
                                    if (isInUse
                                        && tableKind == TableKind.Ydi
                                        && itemKey.Key == 1)
                                    {
                                        isInUse = false;
                                    }
                                }

                                if (isInUse)
                                    continue;

                                // Entries in use keep their values. An unused entry is updated in
                                // place when CanCopyTo allows it. Otherwise it is removed and
                                // rebuilt from the table's base item with a full copy.
                                if (newTable[itemKey].CanCopyTo(oldTable[itemKey]))
                                {
                                    newTable[itemKey].CopyTo(oldTable[itemKey], false);
                                }
                                else
                                {
                                    oldTable.Remove(itemKey);
                                    var newItem = oldTable.CreateItemFromBase();
                                    newTable[itemKey].CopyTo(newItem, true);
                                    oldTable.Add(newItem);
                                }
                            }
                            else
                            {
                                // Template keys that the live table lacks are added as new items
                                // built from the table's base item.
                                var newItem = oldTable.CreateItemFromBase();
                                newTable[itemKey].CopyTo(newItem, true);
                                oldTable.Add(newItem);
                            }
                        }

                        // Live-only keys are removed when they are unused and either aren't
                        // parameter items or are overwritable. Global Sintral function calls are
                        // never removed, because the continue at 721 skips the removal for them.
                        foreach (var itemKey in changedKeys)
                        {
                            // Remove only if this DkNo or this Machine has no need of it.
                            if (oldTable.ContainsKey(itemKey))
                            {
                                bool isInUse = false;
                                if (tableKind == TableKind.GlobalSintralFunctionCall)
                                {
                                    isInUse = ((ITableRefGlobalSintralFunctionCall)oldTable)[itemKey].IsActive;
                                }
                                else if (tableKind != TableKind.Yarn &&
                                    tableKind != TableKind.YarnMeasureWheel &&
                                    tableKind != TableKind.YarnToColorAssignment)
                                {
                                    isInUse = patternProjectData.UsedInformation.IsTableKeyUsed(oldTable.Kind, itemKey);
                                }

                                if (isInUse == false
                                    && (oldTable[itemKey] is not ITableItemRefParameterBase referenceBaseTableItem
                                        || referenceBaseTableItem.IsOverwritable))
                                {
                                    if (tableKind == TableKind.GlobalSintralFunctionCall)
                                        continue;
                                    oldTable.Remove(itemKey);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Creates the items of yc table.
        /// </summary>
        public void CreateItemsOfAllYcTables(IPatternCollection patternCollection)
        {
            // Each order's carrier table is ensured first, then the machine base data's table.
            // Items that already exist are kept, because false is passed for cleaning.
            foreach (IOrderData orderData in patternCollection.Orders)
            {
                this.CreateItemsOfYcTable(orderData.TableYc, false);
            }

            this.CreateItemsOfYcTable(patternCollection.MachineData.Attrib.BaseData.TableYc, false);
        }



        /// <summary>
        ///     Creates the items of yc table.
        /// </summary>
        public void CreateItemsOfYcTable(ITableRefYc tableYc, bool isCleanBeforeInit)
        {
            // Creates an item for a key and gives keys up to 128 a base position that repeats
            // every four keys from 65. For example, 65 gives LL, 66 gives L, 67 gives R, 68 gives
            // RR, and 69 starts again at LL. Keys above 128 keep the position CreateItem gave
            // them.
            ITableItemRefYc CreateYcTableItem(Key16 newKey)
            {
                var newYci = tableYc.CreateItem(newKey);
                if (newKey.Key <= 128)
                {
                    int remainder = newKey.Key - 65;
                    if (remainder % 4 == 0)
                    {
                        newYci.BasePosition = BasePosition.LL;
                    }
                    if (remainder % 4 == 1)
                    {
                        newYci.BasePosition = BasePosition.L;
                    }
                    if (remainder % 4 == 2)
                    {
                        newYci.BasePosition = BasePosition.R;
                    }
                    if (remainder % 4 == 3)
                    {
                        newYci.BasePosition = BasePosition.RR;
                    }
                }

                return newYci;
            }

            // Removal iterates over a ToList snapshot, so the table can be changed while it is
            // being emptied.
            if (isCleanBeforeInit)
            {
                // remove all items from table
                foreach (ITableItemRefYc item in tableYc.ToList())
                {
                    tableYc.Remove(item);
                }
            }

            // The knit-in setting is read from the order's pattern configuration. It is null when
            // the table has no order, and then the flag below becomes true only if the enum's
            // default value is On.
            var knitInType = tableYc.Order?.PatternCollection.PatternConfiguration.KnitInBeforeStart;

            // Keys 65 through 168 inclusive, 104 keys in all, are ensured. Existing keys are
            // skipped, so their settings survive repeated calls.
            Key16 key = new Key16((ushort)65);
            while (key.Key <= 168)
            {
                if (!tableYc.ContainsKey(key))
                {
                    var newYcTableItem = CreateYcTableItem(key);
                    if (false /* tableYc.Order?.PatternProject.ProjectKind == PatternProjectKind.MagicDesignHeel (other version: another product line's project kind) */
                        && key.Key <= 128
                        && newYcTableItem.Track > 8)
                    {
                        // Only for Magic heel: YCs on tracks above 8 are invalid by default
                        newYcTableItem.IsValidForCurrentMachine = false;
                    }
                    // New carriers start as automatic, with cabinet width 0 and both engaging
                    // widths 0.
                    newYcTableItem.SetTypeAndCabinetWidth(YcType.Automatic, 0);
                    newYcTableItem.EngagingWidthLeft = newYcTableItem.EngagingWidthRight = 0;

                    newYcTableItem.IsKnitInBeforeStart = knitInType.GetValueOrDefault() == KnitInBeforeStartKind.On;
                }

                key.Key += 1;
            }

            // The technic colour table attached to the carrier table is cleaned and filled the
            // same way.
            var technicColorTable = tableYc.TableTechnicColor;
            if (isCleanBeforeInit)
            {
                // remove all items from table
                foreach (ITableItemRefTechnicColor item in technicColorTable.ToList())
                {
                    technicColorTable.Remove(item);
                }
            }


            // Keys 201 through 216 inclusive, 16 keys, are ensured. New items get only what
            // CreateItem gives them.
            key = new Key16((ushort)201);
            while (key.Key <= 216)
            {
                if (!technicColorTable.ContainsKey(key))
                {
                    technicColorTable.CreateItem(key);
                }

                key.Key += 1;
            }
        }

        /// <summary>
        /// Overwrites one item with its template value, found with the current search fields, while
        /// keeping its Sintral usage flag. Nothing happens when there is no template file, the load
        /// fails, or the template lacks the item's key.
        /// </summary>
        public void ReloadTemplateValues(IPatternProjectData patternProjectData, ITableItemRefBase dataItem)
        {
            // Only knitting element projects switch to the knitting element document kind. Every
            // other project kind searches as a pattern document.
            DocumentType docType = DocumentType.typePattern;
            switch (patternProjectData.ProjectKind)
            {
                // case PatternProjectKind.StandardDesign: (other version: another product line's project kind)
                    // docType = DocumentType.typePattern;
                    // // Standard and heel designs take the gauge from their machine, or 0 when there
                    // // is no collection. Other kinds keep the gauge from the previous call.
                    // this.gaugeId = patternProjectData.PatternCollection?.MachineData.Attrib.Gauges.GaugeId ?? 0;
                    // break;
                // case PatternProjectKind.FillData: (other version: another product line's project kind)
                    // docType = DocumentType.typePattern;
                    // break;
                // case PatternProjectKind.StandardShape: (other version: another product line's project kind)
                // case PatternProjectKind.EsDesign: (other version: another product line's project kind)
                    // docType = DocumentType.typeShape;
                    // break;
                case PatternProjectKind.KnittingElement:
                    docType = DocumentType.typeKnittingElement;
                    break;
                // case PatternProjectKind.MagicDesignHeel: (other version: another product line's project kind)
                    // docType = DocumentType.typeDesign;
                    // this.gaugeId = patternProjectData.PatternCollection?.MachineData.Attrib.Gauges.GaugeId ?? 0;
                    // break;

            }

            YElement xmlFile = this.GetTemplateYElementForTableKind(dataItem.Kind, docType);
            if (xmlFile == null)
            {
                return;
            }

            // The template is loaded into a table of a new pattern collection, so only the single
            // item below is copied into the project.
            IPatternCollection tmpProjData = DependencyInjectionFactory.GetInstance<IPatternCollection>();
            bool result = false;
            ITableRefBase table = null;
            // Stitch length for pattern documents is loaded gauge-aware with the current gauge
            // field. Any other kind uses the scratch project's table of the same kind, and a
            // missing table leaves the result false.
            if (dataItem.Kind == TableKind.StitchLength && docType == DocumentType.typePattern)
            {
                table = tmpProjData.PatternProject.TableStitchLength;
                result = tmpProjData.PatternProject.TableStitchLength.LoadTemplate(xmlFile, this.gaugeId, false);
            }
            else
            {
                ITableRefBase tmpData = tmpProjData.PatternProject.GetTable(dataItem.Kind);
                if (tmpData != null)
                {
                    result = tmpData.Load(xmlFile);
                    table = tmpData;
                }
            }

            if (result)
            {
                if (table.ContainsKey(dataItem.Key))
                {
                    ITableItemRefBase refItem = table[dataItem.Key];
                    // IsUsedInSintralFunction is saved before the copy and written back after it,
                    // so a template value never clears or sets that flag.
                    bool paVal = false;

                    var tempParamItem = dataItem as ITableItemRefParameterBase;
                    if (tempParamItem != null)
                    {
                        paVal = tempParamItem.IsUsedInSintralFunction;
                    }
                    refItem.CopyTo(dataItem, false);
                    if (tempParamItem != null)
                    {
                        tempParamItem.IsUsedInSintralFunction = paVal;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        ///     Search in hierachie order for the available file:
        ///     1. {machineclass}_{gauge}.{fileExtension}
        ///     2. {machineclass}.{fileExtension}
        ///     3. default.{fileExtension}
        /// </summary>
        /// <param name="loadExactForPatternType">
        ///     If set stop the search before
        ///     loading the default template for pattern or design.
        ///     In this case empty string is returned.
        /// </param>
        /// <returns>
        ///     The path (templates) or name (userdata) of the file.
        /// </returns>
        private string FindTemplateByHierachie(
            string templateDirectory,
            string directoryHierachie1,
            string fileExtension,
            DocumentType docType,
            bool loadExactForPatternType = false)
        {
            // Builds candidate names in a fixed order and returns the first that exists. The order
            // is: document kind name, class plus gauge, class, then either default and every
            // machine type stem or the current machine type stem, then kw, the clamp-only name,
            // and finally default. An empty string means nothing matched.
            string filename;
            // Paths are joined with a backslash, so templateDirectory must end with a separator
            // for the folder to resolve.
            string path = templateDirectory + directoryHierachie1 + @"\";
            // "E" is kept when the gauge id is unknown to GaugeDefinition. Since the names add
            // "_e" before it, such a search tries names like "dk_5_eE".
            string gaugeString = "E";
            var tmpData = GaugeDefinition.Find(this.gaugeId);
            if (tmpData != null)
            {
                gaugeString = tmpData.Gauge;
            }

            // A machine without a clamp tries every "_without_clamp" variant before the plain name
            // at the same level.
            string clampString = string.Empty;
            if (this.isClamp == false)
            {
                clampString = "_without_clamp";
            }

            // Element and arrangement documents first try one fixed name in the folder, for
            // example "knittingelement.cdtpl", before any machine-specific file.
            if (docType == DocumentType.typeKnittingElement)
            {
                //1. "knittingelement"
                filename = path + "knittingelement" + fileExtension;
                if (File.Exists(filename))
                {
                    return filename;
                }
            }

            if (docType == DocumentType.typeColorArrangeElement)
            {
                //1. "colorarrangement"
                filename = path + "colorarrangement" + fileExtension;
                if (File.Exists(filename))
                {
                    return filename;
                }
            }

            if (docType == DocumentType.typeKnittingArrangeElement)
            {
                //1. "knittingarrangement"
                filename = path + "knittingarrangement" + fileExtension;
                if (File.Exists(filename))
                {
                    return filename;
                }
            }

            // Without a clamp, the class plus gauge plus clamp name comes first. For class 5,
            // gauge string 12 and extension .cdtpl this is "dk_5_e12_without_clamp.cdtpl", or
            // "kw_dk_5_e12_without_clamp.cdtpl" for Kw.
            if (this.isClamp == false)
            {
                if (this.isKw)
                {
                    //1. "kw_DklassificationNo_{gauge}_{clampString}"
                    filename = path + "kw_dk_" + this.mcKlassificationNo + "_e" + gaugeString + clampString + fileExtension;
                }
                else
                {
                    //1. "DklassificationNo_{gauge}_{clampString}"
                    filename = path + "dk_" + this.mcKlassificationNo + "_e" + gaugeString + clampString + fileExtension;
                }

                if (File.Exists(filename))
                {
                    return filename;
                }
            }

            // Class plus gauge without the clamp suffix, for example "dk_5_e12.cdtpl".
            if (this.isKw)
            {
                //1. "kw_DklassificationNo_{gauge}"
                filename = path + "kw_dk_" + this.mcKlassificationNo + "_e" + gaugeString + fileExtension;
            }
            else
            {
                //1. "DklassificationNo_{gauge}"
                filename = path + "dk_" + this.mcKlassificationNo + "_e" + gaugeString + fileExtension;
            }

            if (File.Exists(filename))
            {
                return filename;
            }

            // Without a clamp, the class-only name with the clamp suffix comes next, for example
            // "dk_5_without_clamp.cdtpl".
            if (this.isClamp == false)
            {
                if (this.isKw)
                {
                    //2. "kw_DklassificationNo_{clampString}"
                    filename = path + "kw_dk_" + this.mcKlassificationNo + clampString + fileExtension;
                }
                else
                {
                    //2. "DklassificationNo_{clampString}"
                    filename = path + "dk_" + this.mcKlassificationNo + clampString + fileExtension;
                }

                if (File.Exists(filename))
                {
                    return filename;
                }
            }

            // Class-only name, for example "dk_5.cdtpl", the last class-specific candidate.
            if (this.isKw)
            {
                //2. "kw_DklassificationNo"
                filename = path + "kw_dk_" + this.mcKlassificationNo + fileExtension;
            }
            else
            {
                //2. "DklassificationNo"
                filename = path + "dk_" + this.mcKlassificationNo + fileExtension;
            }

            if (File.Exists(filename))
            {
                return filename;
            }

            // Knitting element and shape documents try "default" (or "kw") before any machine type
            // stem, and then every stem. Other documents try only the current machine's stem.
            if (docType == DocumentType.typeKnittingElement
                || docType == DocumentType.typeShape)
            {
                if (this.isKw)
                {
                    //3. "kw"
                    filename = path + "kw" + fileExtension;
                }
                else
                {
                    //3. "default"
                    filename = path + "default" + fileExtension;
                }

                if (File.Exists(filename))
                {
                    return filename;
                }

                // Walks every template type except unspecific in the order Enum.GetValues returns
                // them. The first stem file found, with the clamp suffix when the machine has no
                // clamp, wins.
                foreach (McTemplateType templateType in Enum.GetValues(typeof(McTemplateType)))
                {
                    if (templateType == McTemplateType.unspecific)
                    {
                        continue;
                    }

                    if (this.isKw)
                    {
                        //4. "kw_McTemplateType_{clampString}"
                        filename = path + "kw_" + templateType + clampString + fileExtension;
                    }
                    else
                    {
                        //4. "McTemplateType_{clampString}"
                        filename = path + templateType + clampString + fileExtension;
                    }

                    if (File.Exists(filename))
                    {
                        return filename;
                    }
                }
            }
            else
            {
                // Pattern, design and arrangement documents try the stem of the machine's own
                // type, such as "type_s" + clamp suffix + extension. An unspecific type skips this
                // step.
                string mcTypeName = this.mcType != McTemplateType.unspecific
                   ? this.mcType.ToString()
                   : string.Empty;

                if (this.mcType != McTemplateType.unspecific)
                {
                    if (this.isKw)
                    {
                        //3. "kw_McTemplateType_{clampString}"
                        filename = path + "kw_" + mcTypeName + clampString + fileExtension;

                        if (File.Exists(filename))
                        {
                            return filename;
                        }
                    }
                    else
                    {
                        //3. "McTemplateType_{clampString}"
                        filename = path + mcTypeName + clampString + fileExtension;

                        if (File.Exists(filename))
                        {
                            return filename;
                        }
                    }
                }
            }

            // Kw documents fall back to "kw_without_clamp" and then "kw" before the generic names.
            if (this.isKw)
            {
                if (this.isClamp == false)
                {
                    //5. "kw_{clampString}"
                    filename = path + "kw" + clampString + fileExtension;
                    if (File.Exists(filename))
                    {
                        return filename;
                    }
                }

                //6. "kw"
                filename = path + "kw" + fileExtension;
                if (File.Exists(filename))
                {
                    return filename;
                }
            }

            // With loadExactForPatternType set, a Kw search stops here with an empty string and
            // never reaches the clamp-only or default names.
            if (this.isKw && loadExactForPatternType)
            {
                return string.Empty;
            }

            // The clamp-only name is the suffix alone, which gives a file named "_without_clamp"
            // plus the extension.
            if (this.isClamp == false)
            {
                //7. "{clampString}"
                filename = path + clampString + fileExtension;
                if (File.Exists(filename))
                {
                    return filename;
                }
            }

            //8. "default"
            filename = path + "default" + fileExtension;
            // Last candidate. Reaching the end without a match returns an empty string, which
            // callers treat as "no template".
            if (File.Exists(filename))
            {
                return filename;
            }

            return string.Empty;
        }


        /// <summary>
        /// Chooses a configuration template from the names actually present in the folder, parsed
        /// by TemplateFileInfo. It prefers class plus gauge, then class, then shape or machine type
        /// files, then kw, and finally the generic default, each with the clamp variant tried first
        /// when the machine has no clamp. The belt variant is matched through the countdown in the
        /// helper methods. An empty string means no match.
        /// </summary>
        private string FindTemplateByHierachieForConfiguration(
            string templateDirectory,
            string directoryHierachie1,
            string fileExtension,
            DocumentType docType)
        {
            // The same backslash join as in FindTemplateByHierachie, so the directory must end
            // with a separator.
            string path = templateDirectory + directoryHierachie1 + @"\";

            var knownFiles = new List<TemplateFileInfo>();

            // Directory.EnumerateFiles throws when the folder does not exist. Each full path has
            // the folder prefix cut off before parsing, and names that Parse rejects with null are
            // ignored.
            Directory.EnumerateFiles(path).Where(dir => dir.EndsWith(fileExtension)).ForEach(d =>
            {
                TemplateFileInfo info = TemplateFileInfo.Parse(d[path.Length..], fileExtension);
                if (info != null)
                {
                    knownFiles.Add(info);
                }
            });

            // Unlike the other search, the "e" is part of the gauge string here, giving for
            // example "e12", because it is compared with the gauge entries parsed from file names.
            string gaugeString = "E";
            var tmpData = GaugeDefinition.Find(this.gaugeId);
            if (tmpData != null)
            {
                gaugeString = "e" + tmpData.Gauge;
            }

            // Knitting element configuration still uses a fixed "knittingelement" name tested on
            // disk, before the parsed names are considered.
            if (DocumentType.typeKnittingElement == docType)
            {
                //1. "knittingelement"
                string filename = path + "knittingelement" + fileExtension;
                if (File.Exists(filename))
                {
                    return filename;
                }
            }

            string result;
            TemplateFileInfo tFileInfo;

            // Without a clamp, a clamp-specific file for this class that lists this gauge is tried
            // first.
            if (!this.isClamp)
            {
                //1. "kw_DklassificationNo_{gaugeString}_{clampString}"
                //1. "DklassificationNo_{gaugeString}_{clampString}"
                tFileInfo = GetOtherFileThanDefaultFor(knownFiles, this.isKw, false, true, this.beltTakeDownType, McTemplateType.unspecific, this.mcKlassificationNo, gaugeString);
                if (tFileInfo != null)
                {
                    result = path + tFileInfo.FileName;
                    return result;
                }
            }

            //1. "kw_DklassificationNo_{gaugeString}"
            //1. "DklassificationNo_{gaugeString}"
            tFileInfo = GetOtherFileThanDefaultFor(knownFiles, this.isKw, false, false, this.beltTakeDownType, McTemplateType.unspecific, this.mcKlassificationNo, gaugeString);
            // Any file for this class and gauge, without the clamp marker.
            if (tFileInfo != null)
            {
                result = path + tFileInfo.FileName;
                return result;
            }


            // Class-specific files without a gauge filter: with a null gauge string the helper
            // accepts any file that lists the class.
            if (!this.isClamp)
            {
                //2. "kw_DklassificationNo_{clampString}"
                //2. "DklassificationNo_{clampString}"
                tFileInfo = GetOtherFileThanDefaultFor(knownFiles, this.isKw, false, true, this.beltTakeDownType, McTemplateType.unspecific, this.mcKlassificationNo);
                if (tFileInfo != null)
                {
                    result = path + tFileInfo.FileName;
                    return result;
                }
            }

            //2. "kw_DklassificationNo"
            //2. "DklassificationNo"
            tFileInfo = GetOtherFileThanDefaultFor(knownFiles, this.isKw, false, false, this.beltTakeDownType, McTemplateType.unspecific, this.mcKlassificationNo);
            if (tFileInfo != null)
            {
                result = path + tFileInfo.FileName;
                return result;
            }

            // Knitting element and shape documents fall back to generic files. Other documents
            // look for a file of the machine's template type.
            if (DocumentType.typeKnittingElement == docType
                || DocumentType.typeShape == docType)
            {
                if (DocumentType.typeShape == docType)
                {

                    // For shapes, a generic file whose 1x1 flag matches the OneXOne technology
                    // and whose 1x1 gauge equals the gauge string is preferred. knittingTec is set
                    // only by LoadDefaultControlDataOfRegion, so it keeps its last value.
                    tFileInfo = knownFiles.FirstOrDefault(info => !info.IsDefault && info.IsKw == this.isKw && info.Is1x1 == (this.knittingTec == KnittingTechnology.OneXOne) && info.GaugeIdFor1x1.Equals(gaugeString) && info.McTemplateType == McTemplateType.unspecific && info.DkWithGaugeIds == null);
                    if (tFileInfo != null)
                    {
                        result = path + tFileInfo.FileName;
                        return result;
                    }
                }

                //3. "default"
                string filename = path + "default" + fileExtension;
                // When "default" plus the extension exists on disk, this branch returns nothing,
                // so the GetDefaultFor lookups at the end pick it up. Otherwise any non-default
                // generic file without belt take-down is used.
                if (!File.Exists(filename))
                {
                    tFileInfo = GetOtherFileThanDefaultFor(knownFiles, this.isKw, false, !this.isClamp, BeltTakeDownType.None);
                    if (tFileInfo != null)
                    {
                        result = path + tFileInfo.FileName;
                        return result;
                    }
                }
            }
            else
            {

                // Machine type files are matched with the clamp marker set exactly to "no clamp".
                // They are not matched by class, because the class number defaults to 0.
                tFileInfo = GetOtherFileThanDefaultFor(knownFiles, this.isKw, false, !this.isClamp, this.beltTakeDownType, this.mcType);
                if (tFileInfo != null)
                {
                    result = path + tFileInfo.FileName;
                    return result;
                }
            }

            // Kw machines try generic kw files, with the clamp variant first.
            if (this.isKw)
            {
                if (!this.isClamp)
                {
                    //5. "kw_"{clampString}"
                    tFileInfo = GetOtherFileThanDefaultFor(knownFiles, this.isKw, false, true, this.beltTakeDownType);
                    if (tFileInfo != null)
                    {
                        result = path + tFileInfo.FileName;
                        return result;
                    }
                }

                //6. "kw"
                tFileInfo = GetOtherFileThanDefaultFor(knownFiles, this.isKw, false, false, this.beltTakeDownType);
                if (tFileInfo != null)
                {
                    result = path + tFileInfo.FileName;
                    return result;
                }
            }

            // The final lookups ask for a non-Kw default file, first with the clamp marker when
            // the machine has no clamp, then without it.
            if (!this.isClamp)
            {
                //5. "{clampString}"
                tFileInfo = GetDefaultFor(knownFiles, false, false, true, this.beltTakeDownType);
                if (tFileInfo != null)
                {
                    result = path + tFileInfo.FileName;
                    return result;
                }
            }

            //5. "{clampString}"
            tFileInfo = GetDefaultFor(knownFiles, false, false, false, this.beltTakeDownType);
            // With no default file of an acceptable belt variant, the search returns an empty
            // string, and callers then report failure.
            if (tFileInfo == null)
            {
                return string.Empty;
            }

            result = path + tFileInfo.FileName;
            return result;
        }

        /// <summary>
        /// Returns the first parsed non-default file whose Kw, 1x1, clamp, machine type and belt
        /// variant flags all match and whose class-to-gauge map fits. With a class number of 0,
        /// only files without such a map match. Otherwise the map must contain the class and, when
        /// a gauge string is given, list that gauge. The result is null when no file fits.
        /// </summary>
        private static TemplateFileInfo GetOtherFileThanDefaultFor(List<TemplateFileInfo> knownFiles, bool isKw, bool is1x1, bool isWithoutClamp,
            BeltTakeDownType beltTakeDownType = BeltTakeDownType.None, 
            McTemplateType mcType = McTemplateType.unspecific, 
            ushort mcKlassificationNo = 0,
            string gaugeString = null)
        {
            // The loop starts at the numeric value of the requested belt type and counts down to
            // 0, looking each step up in this map. A start of 2 tries Bc, then B, then None.
            var loadOrder = new Dictionary<int, BeltTakeDownType>{ { 0, BeltTakeDownType.None }, { 1, BeltTakeDownType.B}, { 2, BeltTakeDownType.Bc } };
            for (sbyte loadCounter = (sbyte)beltTakeDownType; loadCounter >= 0; loadCounter--)
            {
                var currentBeltTakeDown = loadOrder[loadCounter];
                // For a belt machine, the None step is skipped when a class number or a specific
                // machine type is requested, so only generic lookups fall back to files without a
                // belt variant.
                if ((beltTakeDownType == BeltTakeDownType.B || beltTakeDownType == BeltTakeDownType.Bc) && (mcKlassificationNo > 0 || mcType != McTemplateType.unspecific) && currentBeltTakeDown == BeltTakeDownType.None)
                    continue;

                foreach (var info in knownFiles)
                {
                    if (!info.IsDefault && info.IsKw == isKw && info.Is1x1 == is1x1 && info.IsWithoutClamp == isWithoutClamp && info.McTemplateType == mcType && info.BeltTakeDownType == currentBeltTakeDown)
                    {
                        // A class number of 0 accepts only files that carry no class-to-gauge map.
                        if (mcKlassificationNo == 0 && info.DkWithGaugeIds == null)
                        {
                            return info;
                        }

                        if (info.DkWithGaugeIds != null && info.DkWithGaugeIds.ContainsKey(mcKlassificationNo))
                        {
                            if (string.IsNullOrEmpty(gaugeString))
                            {
                                return info;
                            }

                            // With a gauge string, the gauge list for this class must exist and
                            // contain it. For example, class 5 with "e12" needs a file whose map
                            // lists "e12" under 5.
                            if (info.DkWithGaugeIds[mcKlassificationNo] != null && info.DkWithGaugeIds[mcKlassificationNo].Contains(gaugeString))
                            {
                                return info;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first parsed default file with matching Kw, 1x1 and clamp flags, no machine
        /// type and no class map, trying the belt variants from the requested one down to None with
        /// the same map as above. The result is null when none fits.
        /// </summary>
        private static TemplateFileInfo GetDefaultFor(List<TemplateFileInfo> knownFiles, bool isKw, bool is1x1, bool isWithoutClamp, BeltTakeDownType beltTakeDownType = BeltTakeDownType.None)
        {
            var loadOrder = new Dictionary<int, BeltTakeDownType> { { 0, BeltTakeDownType.None }, { 1, BeltTakeDownType.B }, { 2, BeltTakeDownType.Bc } };
            for (sbyte loadCounter = (sbyte)beltTakeDownType; loadCounter >= 0; loadCounter--)
            {
                var currentBeltTakeDown = loadOrder[loadCounter];

                foreach (var info in knownFiles)
                {
                    if (info.IsDefault && info.IsKw == isKw && info.Is1x1 == is1x1 && info.IsWithoutClamp == isWithoutClamp && info.BeltTakeDownType == currentBeltTakeDown && info.McTemplateType == McTemplateType.unspecific && info.DkWithGaugeIds == null)
                    {
                        return info;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the type of the mc.
        /// </summary>
        /// <param name="machineData">The machine data object.</param>
        private static McTemplateType GetMcType(IMachineData machineData)
        {
            // So we only use them only templates \Classification\templates\dk_<mcKlassificationNo>_e<gaugeId>[_without_clamp].bftpl - dependent of conditions.
            var mcType = McTemplateType.unspecific;

            // Checks are made in this order and the first match wins: second stitch length
            // together with reclaiming, then Autarc carriers, then needle pre-selection, then more
            // than two needle beds. A machine with all of these properties is therefore type_s.
            if (machineData.Attrib.System.IsSecondStitchLength
                && machineData.Attrib.System.IsReclaiming)
            {
                return McTemplateType.type_s;
            }

            if (machineData.Attrib.SupportedYc.IsYcTypeAutarc == true)
            {
                return McTemplateType.type_a;
            }

            if (machineData.Attrib.BaseData.NeedleSelection == NeedleSelectionType.WithPreSelection)
            {
                return McTemplateType.type_b;
            }

            // Only machines with more than two beds can be type_r or type_t. A divisible
            // additional bed takes precedence over a positive rear racking of the additional bed.
            if (machineData.Attrib.NeedleBed.Count > 2)
            {
                double maxRackAdditionalBedRear = machineData.Attrib.NeedleBed.MaxRackAdditionalBedRear;

                if (machineData.Attrib.NeedleBed.IsAdditionalBedDivisible)
                {
                    // Machines with a normal needle bed and a divisible additional bed
                    return McTemplateType.type_r;
                }

                if (maxRackAdditionalBedRear > 0)
                {
                    return McTemplateType.type_t;
                }
            }

            return mcType;
        }

        /// <summary>
        ///     Gets the file extension for the specified table kind.
        /// </summary>
        private static string GetTemplateExtension(TableKind kind)
        {
            // Maps each table kind that has a template to its file extension. Every other kind
            // gets an empty string, so the searches then test names without an extension.
            switch (kind)
            {
                case TableKind.CarriageSpeed:
                    return ".cstpl";
                case TableKind.Color:
                    return ".cttpl";
                case TableKind.ColorParameter:
                    return ".cptpl";
                case TableKind.Cycle:
                    return ".cytpl";
                case TableKind.GlobalSintralFunctionCall:
                    return ".gstpl";
                case TableKind.KnittingRangeType:
                    return ".prtpl";
                case TableKind.PlatingColor:
                    return ".pctpl";
                case TableKind.RackingCorrection:
                    return ".rctpl";
                case TableKind.PresserFootCorrection:
                    return ".esctpl";
                case TableKind.Reclaiming:
                    return ".retpl";
                case TableKind.RowRangeMark:
                    return ".rmtpl";
                case TableKind.RowSintralFunctionCall:
                    return ".rstpl";
                case TableKind.SintralPrint:
                    return ".sptpl";
                case TableKind.StitchDensity:
                    return ".sdtpl";
                case TableKind.StitchLength:
                    return ".nptpl";
                case TableKind.StitchLengthSecond:
                    return ".nstpl";
                // case TableKind.StitchLengthGauge: (other version: TableKind holds no such table)
                    // return ".npgtpl";
                case TableKind.TakeDownAuxiliary:
                    return ".tatpl";
                case TableKind.TakeDownMain:
                    return ".tdtpl";
                case TableKind.Yarn:
                    return ".yntpl";
                case TableKind.Yci:
                    return ".yctpl";
                case TableKind.Ydi:
                    return ".ydtpl";
                case TableKind.Ypi:
                    return ".yptpl";
                case TableKind.YarnMeasureWheel:
                    return ".ymwtpl";
                case TableKind.YarnToColorAssignment:
                    return ".ytctpl";
                case TableKind.SfoInit:
                    return ".sfotpl";
                case TableKind.NeedleBedDistance:
                    return ".nbdtpl";
                case TableKind.Ycli:
                    return ".ycltpl";
                case TableKind.ColumnCycle:
                    return ".cocytpl";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        ///     Gets the template for the specified table kind.
        /// </summary>
        /// <param name="tableKind"> Table kind whose template (and file extension) should be returned. </param>
        /// <param name="documentType">
        ///     The document type used to search for
        ///     matching templates (pattern, shape etc.).
        /// </param>
        /// <param name="loadExactForPatternType">
        ///     If set stop the search before
        ///     loading the default template for pattern or design.
        ///     In this case null is returned.
        /// </param>
        private YElement GetTemplateYElementForTableKind(TableKind tableKind, DocumentType documentType = DocumentType.typePattern, bool loadExactForPatternType = false)
        {
            // The table kind's name is the template subfolder and its extension the file suffix.
            // An empty search result gives null instead of a parsed element.
            string xmlFile = this.FindTemplateByHierachie(Directories.TemplateDirectory, tableKind.ToString(), GetTemplateExtension(tableKind), documentType, loadExactForPatternType);
            if (!string.IsNullOrEmpty(xmlFile))
            {
                return YDocument.Load(xmlFile).Root;
            }

            return null;
        }

        /// <summary>
        ///     Initialize the MultiSytemColor table of the pattern project.
        /// </summary>
        /// <param name="patternProjectData"> The pattern project. </param>
        private static void InitializeMultiSystemTable(IPatternProjectData patternProjectData)
        {
            // Adds a multi-system row for every colour of type MultiSystemColor that lacks one.
            // Existing rows, and rows for colours that no longer exist, are left as they are.
            ITableRefMultiSystemColor table = patternProjectData.TableMultiSystemColor;
            foreach (ITableItemRefColor tableFile in patternProjectData.TableColor.Where(c => c.ColorType == TableColorTypes.MultiSystemColor))
            {
                if (!table.ContainsKey(tableFile.Key))
                {
                    ITableItemRefMultiSystemColor item = table.CreateItem();
                    item.Key = tableFile.Key;
                    table.Add(item);
                }
            }
        }

        /// <summary>
        ///     Initialize the PlatingColor table of the pattern project.
        /// </summary>
        /// <param name="patternProjectData"> The pattern project. </param>
        private static void InitializePlatingTable(IPatternProjectData patternProjectData)
        {
            // Same as the multi-system routine, but for colours of type PlatingColor and the
            // plating table.
            ITableRefPlatingColor table = patternProjectData.TablePlatingColor;
            foreach (ITableItemRefColor tableFile in patternProjectData.TableColor.Where(c => c.ColorType == TableColorTypes.PlatingColor))
            {
                if (!table.ContainsKey(tableFile.Key))
                {
                    ITableItemRefPlatingColor item = table.CreateItem();
                    item.Key = tableFile.Key;
                    table.Add(item);
                }
            }
        }

        /// <summary>
        /// Loads the configuration template only into an uninitialized configuration. An
        /// initialized one is left alone and counts as success.
        /// </summary>
        private bool LoadConfiguration(IProjectConfigurationData patternConfiguration)
        {
            if (!patternConfiguration.IsConfigurationInitialized)
            {
                // Comb usage and the two clamp settings are saved before Load and written back
                // afterwards, even when Load fails, so the template can't overwrite choices that
                // were already made.
                var combUsage = patternConfiguration.CombUsage;
                bool useClamp = patternConfiguration.UseClamp;
                bool isClampingAtCastOff = patternConfiguration.IsClampingAtCastOff;

                // The configuration search reads the machine fields, so it relies on the caller
                // having set them first, as LoadTemplates for a collection does.
                string xmlFile = this.FindTemplateByHierachieForConfiguration(
                    Directories.TemplateDirectory,
                    "configuration",
                    ".cotpl",
                    DocumentType.typePattern);
                bool status = !string.IsNullOrEmpty(xmlFile) && patternConfiguration.Load(YDocument.Load(xmlFile).Root);

                patternConfiguration.CombUsage = combUsage;
                patternConfiguration.UseClamp = useClamp;
                patternConfiguration.IsClampingAtCastOff = isClampingAtCastOff;

                // The Ikat split count is recomputed after every attempt, including a failed one.
                UpdateConfigurationIkatSetting(patternConfiguration);

                return status;
            }

            return true;
        }

        /// <summary>
        ///     Loads the grading tables from the template files.
        /// </summary>
        /// <param name="grading"> The grading data to be filled. </param>
        /// <returns> True if the operation was successful otherwise false. </returns>
        private bool LoadGradingTables(IGradingData grading)
        {
            // Loads the stitch density and knitting range templates with the shape document kind.
            // Any failed table load makes the result false, but a missing file for a kind is not
            // counted as a failure.
            bool lRet = true;
            foreach (TableKind tableKind in GradingTableKinds)
            {
                string fullName = FindTemplateByHierachie(Directories.TemplateDirectory, tableKind.ToString(), GetTemplateExtension(tableKind), DocumentType.typeShape);

                if (!string.IsNullOrEmpty(fullName))
                {
                    YDocument xmlDoc = YDocument.Load(fullName);
                    if (xmlDoc.Root != null)
                    {
                        switch (tableKind)
                        {
                            case TableKind.StitchDensity:
                                {
                                    // Items whose key is already in initilizedKeys are not
                                    // rescaled by the loop below.
                                    var initilizedKeys = grading.TableStitchDensity.Keys;
                                    if (grading.TableStitchDensity.LoadTemplate(xmlDoc.Root, false) == false)
                                    {
                                        lRet = false;
                                    }

                                    // Template densities are given per 10 units. When the grading
                                    // range ends at a different value, each other item is
                                    // rescaled, for example 40 needles with StitchDensityTo 5
                                    // becomes 40 / 10 × 5 = 20.
                                    double stitchDensityTo = grading.GradingProperties.StitchDensityTo;
                                    if (!stitchDensityTo.Equals(10.0))
                                    {
                                        foreach (var stitchDensity in grading.TableStitchDensity)
                                        {
                                            if (initilizedKeys.Contains(stitchDensity.Key))
                                                continue;

                                            stitchDensity.Needles = (stitchDensity.Needles / 10.0) * stitchDensityTo;
                                            stitchDensity.Rows = (stitchDensity.Rows / 10.0) * stitchDensityTo;
                                        }
                                    }
                                }

                                break;

                            case TableKind.KnittingRangeType:
                                // The knitting range template loads without any adjustment.
                                if (grading.TableKnittingRange.LoadTemplate(xmlDoc.Root, false) == false)
                                {
                                    lRet = false;
                                }

                                break;
                        }
                    }
                }
            }

            return lRet;
        }

        /// <summary>
        ///     Loads the parameter tables from the template files.
        /// </summary>
        /// <param name="patternProjectData"> The target where the tables should be stored. </param>
        /// <param name="docType">
        ///     Tabletypes may have more than one version.
        ///     This depends on which kind of document it should be loaded for.
        /// </param>
        /// <returns> True if the operation was successful otherwise false. </returns>
        private bool LoadParameterTables(IPatternProjectData patternProjectData, DocumentType docType)
        {
            // Loads each parameter table kind's template into the project, skipping kinds that the
            // document kind excludes. The result is the result of the last table that was found
            // and loaded, and false when no template file was found at all.
            bool bRet = false;
            foreach (TableKind tableKind in ParameterTableKinds)
            {
                // Element and arrangement documents skip six kinds. Shapes skip eight. Pattern and
                // design documents skip none.
                switch (docType)
                {
                    case DocumentType.typeKnittingElement:
                    case DocumentType.typeColorArrangeElement:
                    case DocumentType.typeKnittingArrangeElement:
                        if (tableKind == TableKind.ColorParameter ||
                            tableKind == TableKind.Yci ||
                            tableKind == TableKind.Ydi ||
                            tableKind == TableKind.GlobalSintralFunctionCall ||
                            tableKind == TableKind.Yarn ||
                            tableKind == TableKind.YarnMeasureWheel)
                        {
                            continue;
                        }

                        break;

                    case DocumentType.typeShape:
                        if (tableKind == TableKind.ColorParameter ||
                            tableKind == TableKind.Yci ||
                            tableKind == TableKind.Ydi ||
                            tableKind == TableKind.Ypi ||
                            tableKind == TableKind.GlobalSintralFunctionCall ||
                            tableKind == TableKind.YarnMeasureWheel ||
                            tableKind == TableKind.NeedleBedDistance ||
                            tableKind == TableKind.Ycli)
                        {
                            continue;
                        }

                        break;
                }

                string fullName = this.FindTemplateByHierachie(
                    Directories.TemplateDirectory,
                    tableKind.ToString(),
                    GetTemplateExtension(tableKind),
                    docType);
                if (!string.IsNullOrEmpty(fullName))
                {
                    YDocument xmlDoc = YDocument.Load(fullName);
                    if (xmlDoc.Root != null)
                    {
                        // Stitch length for pattern documents goes through the gauge-aware
                        // overload with the current gauge. For shapes it uses the plain load in
                        // the switch below.
                        if (tableKind == TableKind.StitchLength && docType == DocumentType.typePattern
                                                                /* for typeShape nothing special is done by design */
                           )
                        {
                            bRet = patternProjectData.TableStitchLength.LoadTemplate(xmlDoc.Root, this.gaugeId, false);
                        }
                        else
                        {
                            switch (tableKind)
                            {
                                case TableKind.CarriageSpeed:
                                    bRet = patternProjectData.TableCarriageSpeed.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.Yarn:
                                    bRet = patternProjectData.TableYarn.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.Color:
                                    bRet = patternProjectData.TableColor.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.ColorParameter:
                                    bRet = patternProjectData.TableColorParameter.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.Cycle:
                                    bRet = patternProjectData.TableCycle.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.GlobalSintralFunctionCall:
                                    bRet = patternProjectData.TableGlobalSintralFunctionCall.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.PlatingColor:
                                    bRet = patternProjectData.TablePlatingColor.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.RackingCorrection:
                                    bRet = patternProjectData.TableRackingCorrection.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.PresserFootCorrection:
                                    bRet = patternProjectData.TablePresserFootCorrection.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.Reclaiming:
                                    bRet = patternProjectData.TableReclaiming.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.RowSintralFunctionCall:
                                    bRet = patternProjectData.TableRowSintralFunctionCall.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.SintralPrint:
                                    bRet = patternProjectData.TableSintralPrint.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.StitchLength:
                                    bRet = patternProjectData.TableStitchLength.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.StitchLengthSecond:
                                    bRet = patternProjectData.TableStitchLengthSecond.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.TakeDownAuxiliary:
                                    bRet = patternProjectData.TableTakeDownAuxiliary.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.TakeDownMain:
                                    bRet = patternProjectData.TableTakeDownMain.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.YarnMeasureWheel:
                                    bRet = patternProjectData.TableYarnMeasureWheel.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.YarnToColorAssignment:
                                    bRet = patternProjectData.TableYarnToColorAssignment.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.Yci:
                                    bRet = patternProjectData.TableYci.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.Ydi:
                                    bRet = patternProjectData.TableYdi.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.Ypi:
                                    bRet = patternProjectData.TableYpi.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.SfoInit:
                                    bRet = patternProjectData.TableSfoInit.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.NeedleBedDistance:
                                    bRet = patternProjectData.TableNeedleBedDistance.LoadTemplate(xmlDoc.Root, false);
                                    // The template is always loaded. The gap values below are only
                                    // applied when the machine has an adjustable needle bed gap
                                    // and distances for the current gauge exist. The continue
                                    // moves on to the next table kind.
                                    if (patternProjectData.PatternCollection == null
                                        || patternProjectData.PatternCollection.MachineData.Attrib.BaseData.IsNeedleBedGapAdjustable == false)
                                    {
                                        continue;
                                    }

                                    IMcAttribBase.NeedlebedDistances distances = patternProjectData.PatternCollection.MachineData.Attrib.BaseData.NeedlebedDistancesForCurrentGauge;
                                    if (distances == null)
                                    {
                                        continue;
                                    }

                                    // Keys 1, 2 and 3 take the small, medium and large comb gaps
                                    // times 100, with half of that value on each side. A gap of
                                    // 1.5 gives 150 in total and 75 front and rear. The ushort
                                    // cast drops fractions, so 1.25 gives 125 and 62.
                                    patternProjectData.TableNeedleBedDistance[(Key16)1].DistanceComplete = (ushort)(distances.CombGapSmall * 100);
                                    patternProjectData.TableNeedleBedDistance[(Key16)1].DistanceFront = (ushort)(distances.CombGapSmall * 100 / 2);
                                    patternProjectData.TableNeedleBedDistance[(Key16)1].DistanceRear = (ushort)(distances.CombGapSmall * 100 / 2);
                                    patternProjectData.TableNeedleBedDistance[(Key16)2].DistanceComplete = (ushort)(distances.CombGapMedium * 100);
                                    patternProjectData.TableNeedleBedDistance[(Key16)2].DistanceFront = (ushort)(distances.CombGapMedium * 100 / 2);
                                    patternProjectData.TableNeedleBedDistance[(Key16)2].DistanceRear = (ushort)(distances.CombGapMedium * 100 / 2);
                                    patternProjectData.TableNeedleBedDistance[(Key16)3].DistanceComplete = (ushort)(distances.CombGapLarge * 100);
                                    patternProjectData.TableNeedleBedDistance[(Key16)3].DistanceFront = (ushort)(distances.CombGapLarge * 100 / 2);
                                    patternProjectData.TableNeedleBedDistance[(Key16)3].DistanceRear = (ushort)(distances.CombGapLarge * 100 / 2);
                                    break;
                                case TableKind.Ycli:
                                    bRet = patternProjectData.TableYcli.LoadTemplate(xmlDoc.Root, false);
                                    break;
                                case TableKind.ColumnCycle:
                                    bRet = patternProjectData.TableColumnCycle.LoadTemplate(xmlDoc.Root, false);
                                    break;
                            }
                        }
                    }
                }
            }

            return bRet;
        }

        /// <summary>
        /// Recomputes the Ikat split needle count from the machine density and makes every single
        /// pattern inherit it again from the project configuration.
        /// </summary>
        private static void UpdateConfigurationIkatSetting(IProjectConfigurationData patternConfigurationData)
        {
            IPatternCollection patternCollection = patternConfigurationData.PatternProject.PatternCollection;
            // Density times 2 minus 1, cast to ushort. For example, density 7 gives 13, and 7.5
            // gives 14.
            patternConfigurationData.IkatNeedleCountForSystemSplit = (ushort)(patternCollection.MachineData.Attrib.Gauges.Density * 2.0 - 1.0);
            patternCollection.Orders.ForEach(
                                             d =>
                                             {
                                                 // Each single pattern's own setting is reset to the
                                                 // parent's, so the value just computed applies
                                                 // everywhere.
                                                 d.SinglePatterns.ForEach(
                                                                          x =>
                                                                          {
                                                                              x.Configuration.ResetToParent(ConfigurationProperties.IkatNeedleCountForSystemSplit);
                                                                          });
                                             });
        }

        private void AdjustTableDataForMachineWithBeltTakeDown(IPatternProjectData patternProject)
        {
            // Rows W1/W2 with VALUE (direct values) are not supported because of constant elements "B-Start" and "BcDra".
            // In this case we need an index (CONSTx); automatically change such rows
            foreach (ITableItemRefTakeDownMain takeDown in patternProject.TableTakeDownMain)
            {
                // Every direct-value row is switched to index type. Its value field is not changed
                // here.
                if (takeDown.IsDirectValue)
                {
                    takeDown.ItemType = TableItemTakeDownMainType.Index;
                }
            }
        }

        /// <summary>
        ///     Load the specified stitch collection tempate by creating and using given template.
        ///     To define the correct template the string templateType is parsed. There are special parts within this string like:
        ///     TemplateTypeTemplateBasicData or TemplateTypeVariation = templateTypeVariationID or TemplateTypeVariation =
        ///     templateTypeVariationID + shapeTypeControl.
        /// </summary>
        bool ITemplateManager.LoadGksTemplate(IShapeCollection shapeData, FabricType fabricType, Guid templateType, Dictionary<Guid, Guid> variations, Guid[] variationOrder)
        {
            // fill with gradient shape by default
            shapeData.CreateGradientShape();

            // 1) Load base type
            if (this.LoadTemplateSetterPart(templateType.ToString(), shapeData) == false)
            {
                // unknown template type
                return false;
            }

            // create all needed variations from "enum"  
            foreach (var variationGuid in variationOrder)
            {
                // Variation parts are keyed by the template id string directly followed by the
                // variation id string, with no separator, in the order given by variationOrder.
                string typeVal = templateType + variationGuid.ToString();

                // 2) Load variation members that are not specified.
                if (!variations.ContainsKey(variationGuid))
                {
                    // A variation the caller didn't specify loads its base part, but the result is
                    // ignored, so an unknown key is not an error.
                    this.LoadTemplateSetterPart(typeVal, shapeData);
                }
                // 3) Load variation member default or used variation
                else if (variations[variationGuid] != Guid.Empty)
                {
                    // A specified non-empty choice appends its id as well. An unknown key here
                    // aborts the whole load with false, after the earlier parts have already
                    // changed shapeData. An empty choice loads nothing.
                    string typeValVar = typeVal + variations[variationGuid];
                        
                    if (this.LoadTemplateSetterPart(typeValVar, shapeData) == false)
                    {
                        // unknown template type
                        return false;
                    }
                }
            }

            // After all parts are set, the normal shape table loading runs with this overload. Its
            // result is not checked.
            this.LoadTemplates(shapeData);

            //We take the measurmentSequence from the metadata and order the measurements in the shape by it
            List<Key16> mSeq = (List<Key16>)shapeData.MetaData.GetCustomMetaData("MeasurementSequence").Value;
            var measurementTable = shapeData.Grading.TableMeasurement;
            var formulaTable = shapeData.Grading.TableFormula;

            //We assign the indizes for all keys. If an old key isnt in the MeasurementSequence, it doesnt get an index.
            foreach (var key in mSeq)
            {
                // Each key gets its position in the sequence. A key present in both tables is
                // indexed only in the measurement table.
                if (measurementTable.ContainsKey(key))
                {
                    measurementTable[key].Index = mSeq.IndexOf(key);
                }
                else if (formulaTable.ContainsKey(key))
                {
                    formulaTable[key].Index = mSeq.IndexOf(key);
                }
            }

            //We assem the indizes so there are no gaps left.
            int tempCounter = 0;
            // Renumbers the indices by their current order to 0, 1, 2 and so on. For example, 0, 3
            // and 7 become 0, 1 and 2.
            foreach (ITableItemRefMeasurement m in shapeData.Grading.TableMeasurement.OrderBy(itm => itm.Index))
            {
                m.Index = tempCounter;
                tempCounter++;
            }

            tempCounter = 0;
            foreach (ITableItemRefFormula f in shapeData.Grading.TableFormula.OrderBy(itm => itm.Index))
            {
                f.Index = tempCounter;
                tempCounter++;
            }

            // The sequence metadata has been used and is removed, so it is not saved with the
            // shape.
            shapeData.MetaData.RemoveCustomMetaData("MeasurementSequence");

            var dimensioningTable = shapeData.Grading.TableDimensioning;
            var measurementTabl = shapeData.Grading.TableMeasurement;
            var formulaTabl = shapeData.Grading.TableFormula;
            var typeGradingPointTable = shapeData.Grading.TableGradingPoint;

            //Check if the linked measurements or formulas exist and create a new method to check the grading positions of the contained dimensions
            foreach (var dimensioning in dimensioningTable.ToList())
            {
                // A dimensioning entry is dropped when its fabric piece, its linked measurement or
                // its linked formula no longer exists.
                if (!shapeData.Grading.TableFabricPiece.ContainsKey(dimensioning.FabricPieceKey))
                    dimensioningTable.Remove(dimensioning.Key);
                else if (dimensioning.MeasurementKey != null && !measurementTabl.ContainsKey((Key16)dimensioning.MeasurementKey))
                    dimensioningTable.Remove(dimensioning.Key);
                else if (dimensioning.FormulaKey != null && !formulaTabl.ContainsKey((Key16)dimensioning.FormulaKey))
                    dimensioningTable.Remove(dimensioning.Key);
                else
                {
                    // Each concrete dimension whose start or end grading point is missing is
                    // removed. Earlier removals are already gone when IndexOf runs, so the first
                    // surviving entry becomes the master dimension.
                    foreach (var cdd in dimensioning.ConcreteDimensioningDataCollection.ToList())
                    {
                        if (!typeGradingPointTable.ContainsKey(cdd.StartGradingPointKey) || !typeGradingPointTable.ContainsKey(cdd.EndGradingPointKey))
                            dimensioning.RemoveConcreteDimensioningData(cdd);
                        else
                            cdd.IsMasterDimension = dimensioning.ConcreteDimensioningDataCollection.ToList().IndexOf(cdd) == 0;
                    }

                    //Remove if all cdds are removed
                    if (!dimensioning.ConcreteDimensioningDataCollection.Any())
                        dimensioningTable.Remove(dimensioning as ITableItemRefDimensioning);
                }
            }

            // The fabric type and the template id are recorded in the grading configuration for
            // this shape.
            shapeData.Grading.GradingConfiguration.FabricType = fabricType;
            shapeData.Grading.GradingConfiguration.ShapeId = templateType;

            // After loading the templates check for the Prolongation Variation and adjust some shape aspects accordingly
            var prolongationId = Guid.Parse("021fa0a2-34b0-4735-a01f-0255ead87d86");
            var bindOffNeckId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            // As long as there is only one single 'sizes' - change sortindex to be in first place
            var tmpSSD = shapeData.ShapeSizes.First();
            // First throws when the shape has no sizes. The first size is given sort index 1.
            tmpSSD.SortIndex = 1;

            // When any chosen variation equals prolongationId, the gore lines of the single shapes
            // with fabric piece keys 51 or 52 are adjusted.
            if (variations.Values.Contains(prolongationId))
            {
                // can only be one basic fabric and one prolongated basic fabric (BLR and BRR)
                foreach (ISingleShapeData tmpSSIsh in tmpSSD.SingleShapes.Where(sish => sish.FabricPieceKey.Key == 51 || sish.FabricPieceKey.Key == 52))
                {
                    var tmptssl = tmpSSIsh.TableShapeLine;

                    // remove bind off for bandquette tail
                    foreach (var bandquettePartStart in tmptssl.Where(li => false /* li.ShapeLineFunctionType == ShapeLineFunctionType.BlankLine (other version: ShapeLineFunctionType holds no blank line) */
                             && shapeData.Grading.TableGradingPoint[li.GradingPointKey].ShapeTypeControlId == bindOffNeckId
                             && li.LineSizeYInStitches == 0 && li.IsSubItem == false))
                    {
                        bandquettePartStart.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    }

                    // search for dummy lines whether its left/right and set them to bind off and check to set stepping
                    foreach (var bandquettePartEnd in tmptssl.Where(li => li.ShapeLineFunctionType == ShapeLineFunctionType.Gore
                             && shapeData.Grading.TableGradingPoint[li.GradingPointKey].ShapeTypeControlId != bindOffNeckId
                             && li.LineSizeYInStitches > 0 && li.IsSubItem == false))
                    {
                        // Matching gore lines get the stepping option and bind-off. Two additional
                        // rows are set, with 0 rows in the gore for the left half and 1 for every
                        // other location.
                        bandquettePartEnd.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnLeftEvenOnRightOddNumberedRows;
                        bandquettePartEnd.GoreDataForMainLine.IsBindOff = true;

                        if (bandquettePartEnd.LineLocationForMainLine == LineLocation.LeftHalf)
                        {
                            bandquettePartEnd.GoreDataForMainLine.NumberOfRowsAdditional = 2;
                            bandquettePartEnd.GoreDataForMainLine.NumberOfRowsInGore = 0;
                        }
                        else
                        {
                            bandquettePartEnd.GoreDataForMainLine.NumberOfRowsAdditional = 2;
                            bandquettePartEnd.GoreDataForMainLine.NumberOfRowsInGore = 1;
                        }
                    }
                }
            }

            // load variations to shapecontroltables after all settings
            foreach (var variation in variations)
            {
                // Every variation is stored in the grading configuration, including those mapped
                // to Guid.Empty.
                shapeData.Grading.GradingConfiguration.SetShapeTypeControlValue(variation.Key, variation.Value);
            }

            return true;
        }

        /// <summary>
        ///     Searches and loads the corresponding setter class to load the stitch collection part.
        /// </summary>
        /// <param name="partString">Template type as string.</param>
        /// <param name="shapeData">Shape collection needed as parameter to call the setup part methods.</param>
        /// <returns>true if find corresponding class and this class loads template data successfull, otherwise false.</returns>
        private bool LoadTemplateSetterPart(string partString, IShapeCollection shapeData)
        {
            // Here we can get any template type by finding the exact string.
            // The strings are lower cased.
            // Readded the searchPartDictionary as it seems to work better,
            // due to easier handling when adding new Shape formatgroups.
            var searchPartDictionary = new Dictionary<string, string>
            {
                {"13a68841-3e2c-419e-afa2-ae35aba5abb2b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5", "GksTemplateSetter1"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb2", "GksTemplateSetter2basicData"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb20e56a142-affb-47d9-a11e-4ef98d9c9af70bfae4e1-15ac-4574-a7fb-30f75dd68576", "GksTemplateSetter3"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb20e56a142-affb-47d9-a11e-4ef98d9c9af7354e1283-d72b-4725-a406-380192c1ab52", "GksTemplateSetter4"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb20e56a142-affb-47d9-a11e-4ef98d9c9af7b9596960-6b6b-4e4b-9a2a-27df22121ebd", "GksTemplateSetter5"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb224511bf5-20a4-4eb9-b365-3423b0fbb0e3aeabe540-c6a5-4899-b1e7-c6676ea383ec", "GksTemplateSetter6"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb224511bf5-20a4-4eb9-b365-3423b0fbb0e3be86676b-8a4b-4b24-84e1-e17644b038ac", "GksTemplateSetter7"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb239f52eac-5cfe-4cdd-87ff-65f9ca0511bb4b7a4df5-5712-45aa-ae3e-c081199bf123", "GksTemplateSetter8"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb239f52eac-5cfe-4cdd-87ff-65f9ca0511bb7b6c9449-6138-4461-802b-64582aaa4269", "GksTemplateSetter9"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb239f52eac-5cfe-4cdd-87ff-65f9ca0511bb89363914-5582-45e2-a170-0534c9687521", "GksTemplateSetter10"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb239f52eac-5cfe-4cdd-87ff-65f9ca0511bbeee045f4-37b7-48dd-9a25-3ed016680287", "GksTemplateSetter11"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb24131fbd1-cf92-491f-859a-f42863e67e952280399c-7787-4468-8c4b-e03020f18fec", "GksTemplateSetter12"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb24131fbd1-cf92-491f-859a-f42863e67e95d115c49f-2e8e-4ee5-a3a4-161e27e8738f", "GksTemplateSetter13"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb2bed19400-f0e6-436d-807e-9c9100a12f9d578113d9-f756-493b-b246-6e97a0bd3cc6", "GksTemplateSetter14"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb2bed19400-f0e6-436d-807e-9c9100a12f9d59e31d3d-cbb5-4df7-9a8e-69bd1b383cf7", "GksTemplateSetter15"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb2bed19400-f0e6-436d-807e-9c9100a12f9db0211b6e-4fb1-4927-aa18-ad7e6c9c7093", "GksTemplateSetter16"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb2bed19400-f0e6-436d-807e-9c9100a12f9de41ebfe6-b72b-40dd-90d8-366def4919cc", "GksTemplateSetter17"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb2c55d49dd-62f5-4963-80cb-562d9f50f73d8f733c3f-8d67-42e2-864b-cce25e912cbc", "GksTemplateSetter18"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb2c55d49dd-62f5-4963-80cb-562d9f50f73da9d8144d-d70e-4e92-b18a-d4fbbe04b9e9", "GksTemplateSetter19"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb2c55d49dd-62f5-4963-80cb-562d9f50f73dbb28ebe6-8ab7-404c-8fac-40e945b1a192", "GksTemplateSetter20"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb2c55d49dd-62f5-4963-80cb-562d9f50f73decba72d1-4cab-45d6-92f7-ee859b8a89f4", "GksTemplateSetter21"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb2c7f2d339-b3a8-4122-9e8e-b33a28f7b109021fa0a2-34b0-4735-a01f-0255ead87d86", "GksTemplateSetter22"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb2c7f2d339-b3a8-4122-9e8e-b33a28f7b109723a4394-f28a-4ad5-a4c0-b7a7cbfa57ea", "GksTemplateSetter23"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb2c7f2d339-b3a8-4122-9e8e-b33a28f7b10982032a1c-ab9b-49ce-ade3-73a4b1ea1235", "GksTemplateSetter24"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb2c7f2d339-b3a8-4122-9e8e-b33a28f7b109df4e421f-e6cf-4002-9ffd-46ff4eb84682", "GksTemplateSetter25"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb2c7f2d339-b3a8-4122-9e8e-b33a28f7b109e909c1cd-1a7f-4b62-93ee-854f2799d2dc", "GksTemplateSetter26"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb2c7f2d339-b3a8-4122-9e8e-b33a28f7b109f2f19b2b-d95d-481f-855f-39f89406355c", "GksTemplateSetter27"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb2f6bcde64-103f-4960-ac87-be4b45ee56d3583c4123-a389-413c-8f71-7e63eecb51ba", "GksTemplateSetter28"},
                {"13a68841-3e2c-419e-afa2-ae35aba5abb2f6bcde64-103f-4960-ac87-be4b45ee56d38895bc17-bcd5-465c-a359-b4f0a646b83e", "GksTemplateSetter29"},
                {"25e03650-be72-4869-9e6b-df72e084e60cb8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5", "GksTemplateSetter30"},
                {"25e03650-be72-4869-9e6b-df72e084e60c", "GksTemplateSetter31basicData"},
                {"25e03650-be72-4869-9e6b-df72e084e60c0e56a142-affb-47d9-a11e-4ef98d9c9af70bfae4e1-15ac-4574-a7fb-30f75dd68576", "GksTemplateSetter32"},
                {"25e03650-be72-4869-9e6b-df72e084e60c0e56a142-affb-47d9-a11e-4ef98d9c9af7354e1283-d72b-4725-a406-380192c1ab52", "GksTemplateSetter33"},
                {"25e03650-be72-4869-9e6b-df72e084e60c0e56a142-affb-47d9-a11e-4ef98d9c9af7b9596960-6b6b-4e4b-9a2a-27df22121ebd", "GksTemplateSetter34"},
                {"25e03650-be72-4869-9e6b-df72e084e60c1162e547-aeb8-4b8f-8188-a3c59f7072944a3602b1-a11b-40e6-825c-d05469414977", "GksTemplateSetter35"},
                {"25e03650-be72-4869-9e6b-df72e084e60c1162e547-aeb8-4b8f-8188-a3c59f70729472647e83-80ff-4d1c-9809-eecee80aded7", "GksTemplateSetter36"},
                {"25e03650-be72-4869-9e6b-df72e084e60c1162e547-aeb8-4b8f-8188-a3c59f707294c51c967b-f2f4-493e-9b5e-7c8e9ceb44a3", "GksTemplateSetter37"},
                {"25e03650-be72-4869-9e6b-df72e084e60c4131fbd1-cf92-491f-859a-f42863e67e952280399c-7787-4468-8c4b-e03020f18fec", "GksTemplateSetter38"},
                {"25e03650-be72-4869-9e6b-df72e084e60c4131fbd1-cf92-491f-859a-f42863e67e95d115c49f-2e8e-4ee5-a3a4-161e27e8738f", "GksTemplateSetter39"},
                {"25e03650-be72-4869-9e6b-df72e084e60cbed19400-f0e6-436d-807e-9c9100a12f9d578113d9-f756-493b-b246-6e97a0bd3cc6", "GksTemplateSetter40"},
                {"25e03650-be72-4869-9e6b-df72e084e60cbed19400-f0e6-436d-807e-9c9100a12f9d59e31d3d-cbb5-4df7-9a8e-69bd1b383cf7", "GksTemplateSetter41"},
                {"25e03650-be72-4869-9e6b-df72e084e60cbed19400-f0e6-436d-807e-9c9100a12f9db0211b6e-4fb1-4927-aa18-ad7e6c9c7093", "GksTemplateSetter42"},
                {"25e03650-be72-4869-9e6b-df72e084e60cbed19400-f0e6-436d-807e-9c9100a12f9de41ebfe6-b72b-40dd-90d8-366def4919cc", "GksTemplateSetter43"},
                {"25e03650-be72-4869-9e6b-df72e084e60cc55d49dd-62f5-4963-80cb-562d9f50f73d8f733c3f-8d67-42e2-864b-cce25e912cbc", "GksTemplateSetter44"},
                {"25e03650-be72-4869-9e6b-df72e084e60cc55d49dd-62f5-4963-80cb-562d9f50f73da9d8144d-d70e-4e92-b18a-d4fbbe04b9e9", "GksTemplateSetter45"},
                {"25e03650-be72-4869-9e6b-df72e084e60cc55d49dd-62f5-4963-80cb-562d9f50f73dbb28ebe6-8ab7-404c-8fac-40e945b1a192", "GksTemplateSetter46"},
                {"25e03650-be72-4869-9e6b-df72e084e60cc55d49dd-62f5-4963-80cb-562d9f50f73decba72d1-4cab-45d6-92f7-ee859b8a89f4", "GksTemplateSetter47"},
                {"25e03650-be72-4869-9e6b-df72e084e60cc7f2d339-b3a8-4122-9e8e-b33a28f7b109723a4394-f28a-4ad5-a4c0-b7a7cbfa57ea", "GksTemplateSetter48"},
                {"25e03650-be72-4869-9e6b-df72e084e60cc7f2d339-b3a8-4122-9e8e-b33a28f7b10982032a1c-ab9b-49ce-ade3-73a4b1ea1235", "GksTemplateSetter49"},
                {"25e03650-be72-4869-9e6b-df72e084e60cc7f2d339-b3a8-4122-9e8e-b33a28f7b109df4e421f-e6cf-4002-9ffd-46ff4eb84682", "GksTemplateSetter50"},
                {"25e03650-be72-4869-9e6b-df72e084e60cc7f2d339-b3a8-4122-9e8e-b33a28f7b109e909c1cd-1a7f-4b62-93ee-854f2799d2dc", "GksTemplateSetter51"},
                {"25e03650-be72-4869-9e6b-df72e084e60cc7f2d339-b3a8-4122-9e8e-b33a28f7b109f2f19b2b-d95d-481f-855f-39f89406355c", "GksTemplateSetter52"},
                {"25e03650-be72-4869-9e6b-df72e084e60cf6bcde64-103f-4960-ac87-be4b45ee56d3583c4123-a389-413c-8f71-7e63eecb51ba", "GksTemplateSetter53"},
                {"25e03650-be72-4869-9e6b-df72e084e60cf6bcde64-103f-4960-ac87-be4b45ee56d38895bc17-bcd5-465c-a359-b4f0a646b83e", "GksTemplateSetter54"},
                {"5b668885-dbd4-43e7-9299-832036c02e33", "GksTemplateSetter56basicData"},
                {"5b668885-dbd4-43e7-9299-832036c02e337259ee9b-c2db-46cb-a1e2-906e010c60f6", "GksTemplateSetter55"},
                {"5b668885-dbd4-43e7-9299-832036c02e33d3ebdb74-c807-4923-9d95-242f6814a105", "GksTemplateSetter57"},
                {"5b668885-dbd4-43e7-9299-832036c02e330e56a142-affb-47d9-a11e-4ef98d9c9af70bfae4e1-15ac-4574-a7fb-30f75dd68576", "GksTemplateSetter58"},
                {"5b668885-dbd4-43e7-9299-832036c02e330e56a142-affb-47d9-a11e-4ef98d9c9af7354e1283-d72b-4725-a406-380192c1ab52", "GksTemplateSetter59"},
                {"5b668885-dbd4-43e7-9299-832036c02e330e56a142-affb-47d9-a11e-4ef98d9c9af7b9596960-6b6b-4e4b-9a2a-27df22121ebd", "GksTemplateSetter60"},
                {"5b668885-dbd4-43e7-9299-832036c02e3339f52eac-5cfe-4cdd-87ff-65f9ca0511bb4b7a4df5-5712-45aa-ae3e-c081199bf123", "GksTemplateSetter61"},
                {"5b668885-dbd4-43e7-9299-832036c02e3339f52eac-5cfe-4cdd-87ff-65f9ca0511bb7b6c9449-6138-4461-802b-64582aaa4269", "GksTemplateSetter62"},
                {"5b668885-dbd4-43e7-9299-832036c02e3339f52eac-5cfe-4cdd-87ff-65f9ca0511bb89363914-5582-45e2-a170-0534c9687521", "GksTemplateSetter63"},
                {"5b668885-dbd4-43e7-9299-832036c02e3339f52eac-5cfe-4cdd-87ff-65f9ca0511bbeee045f4-37b7-48dd-9a25-3ed016680287", "GksTemplateSetter64"},
                {"5b668885-dbd4-43e7-9299-832036c02e33bed19400-f0e6-436d-807e-9c9100a12f9d578113d9-f756-493b-b246-6e97a0bd3cc6", "GksTemplateSetter65"},
                {"5b668885-dbd4-43e7-9299-832036c02e33bed19400-f0e6-436d-807e-9c9100a12f9d59e31d3d-cbb5-4df7-9a8e-69bd1b383cf7", "GksTemplateSetter66"},
                {"5b668885-dbd4-43e7-9299-832036c02e33bed19400-f0e6-436d-807e-9c9100a12f9db0211b6e-4fb1-4927-aa18-ad7e6c9c7093", "GksTemplateSetter67"},
                {"5b668885-dbd4-43e7-9299-832036c02e33bed19400-f0e6-436d-807e-9c9100a12f9de41ebfe6-b72b-40dd-90d8-366def4919cc", "GksTemplateSetter68"},
                {"5b668885-dbd4-43e7-9299-832036c02e33c55d49dd-62f5-4963-80cb-562d9f50f73d8f733c3f-8d67-42e2-864b-cce25e912cbc", "GksTemplateSetter69"},
                {"5b668885-dbd4-43e7-9299-832036c02e33c55d49dd-62f5-4963-80cb-562d9f50f73da9d8144d-d70e-4e92-b18a-d4fbbe04b9e9", "GksTemplateSetter70"},
                {"5b668885-dbd4-43e7-9299-832036c02e33c55d49dd-62f5-4963-80cb-562d9f50f73dbb28ebe6-8ab7-404c-8fac-40e945b1a192", "GksTemplateSetter71"},
                {"5b668885-dbd4-43e7-9299-832036c02e33c55d49dd-62f5-4963-80cb-562d9f50f73decba72d1-4cab-45d6-92f7-ee859b8a89f4", "GksTemplateSetter72"},
                {"5b668885-dbd4-43e7-9299-832036c02e33c7f2d339-b3a8-4122-9e8e-b33a28f7b109723a4394-f28a-4ad5-a4c0-b7a7cbfa57ea", "GksTemplateSetter73"},
                {"5b668885-dbd4-43e7-9299-832036c02e33c7f2d339-b3a8-4122-9e8e-b33a28f7b10982032a1c-ab9b-49ce-ade3-73a4b1ea1235", "GksTemplateSetter74"},
                {"5b668885-dbd4-43e7-9299-832036c02e33c7f2d339-b3a8-4122-9e8e-b33a28f7b109df4e421f-e6cf-4002-9ffd-46ff4eb84682", "GksTemplateSetter75"},
                {"5b668885-dbd4-43e7-9299-832036c02e33c7f2d339-b3a8-4122-9e8e-b33a28f7b109e909c1cd-1a7f-4b62-93ee-854f2799d2dc", "GksTemplateSetter76"},
                {"5b668885-dbd4-43e7-9299-832036c02e33c7f2d339-b3a8-4122-9e8e-b33a28f7b109f2f19b2b-d95d-481f-855f-39f89406355c", "GksTemplateSetter77"},
                {"af9dc1f8-1699-4d4e-a0cd-97f2c4649341", "GksTemplateSetter78basicData"},
                {"af9dc1f8-1699-4d4e-a0cd-97f2c4649341d3ebdb74-c807-4923-9d95-242f6814a105", "GksTemplateSetter79"},
                {"af9dc1f8-1699-4d4e-a0cd-97f2c46493410e56a142-affb-47d9-a11e-4ef98d9c9af70bfae4e1-15ac-4574-a7fb-30f75dd68576", "GksTemplateSetter80"},
                {"af9dc1f8-1699-4d4e-a0cd-97f2c46493410e56a142-affb-47d9-a11e-4ef98d9c9af7354e1283-d72b-4725-a406-380192c1ab52", "GksTemplateSetter81"},
                {"af9dc1f8-1699-4d4e-a0cd-97f2c46493410e56a142-affb-47d9-a11e-4ef98d9c9af7b9596960-6b6b-4e4b-9a2a-27df22121ebd", "GksTemplateSetter82"},
                {"af9dc1f8-1699-4d4e-a0cd-97f2c4649341399f79c6-c7cc-49f2-8640-af0d529c2f1e2c61ccb8-8cd3-42e4-bc87-8c9269d7a644", "GksTemplateSetter83"},
                {"af9dc1f8-1699-4d4e-a0cd-97f2c4649341399f79c6-c7cc-49f2-8640-af0d529c2f1e4a7e52e5-0610-4607-bfe0-3fd83e683b04", "GksTemplateSetter84"},
                {"af9dc1f8-1699-4d4e-a0cd-97f2c4649341bed19400-f0e6-436d-807e-9c9100a12f9d578113d9-f756-493b-b246-6e97a0bd3cc6", "GksTemplateSetter85"},
                {"af9dc1f8-1699-4d4e-a0cd-97f2c4649341bed19400-f0e6-436d-807e-9c9100a12f9d59e31d3d-cbb5-4df7-9a8e-69bd1b383cf7", "GksTemplateSetter86"},
                {"af9dc1f8-1699-4d4e-a0cd-97f2c4649341bed19400-f0e6-436d-807e-9c9100a12f9db0211b6e-4fb1-4927-aa18-ad7e6c9c7093", "GksTemplateSetter87"},
                {"af9dc1f8-1699-4d4e-a0cd-97f2c4649341bed19400-f0e6-436d-807e-9c9100a12f9de41ebfe6-b72b-40dd-90d8-366def4919cc", "GksTemplateSetter88"},
                {"af9dc1f8-1699-4d4e-a0cd-97f2c4649341c7f2d339-b3a8-4122-9e8e-b33a28f7b10982032a1c-ab9b-49ce-ade3-73a4b1ea1235", "GksTemplateSetter89"},
                {"af9dc1f8-1699-4d4e-a0cd-97f2c4649341c7f2d339-b3a8-4122-9e8e-b33a28f7b109df4e421f-e6cf-4002-9ffd-46ff4eb84682", "GksTemplateSetter90"},
                {"c729bd38-647c-44c6-8ed9-7333e5f47716", "GksTemplateSetter91basicData"},
                {"e759d515-6124-4ead-b1e8-b2ef17fe5d9b", "GksTemplateSetter92basicData"},
                {"e759d515-6124-4ead-b1e8-b2ef17fe5d9b1fb4dbc6-4b1a-4ef5-a13b-940a7931c6ca6ebeb14c-0ae5-4fc8-bef7-bff63891d9e7", "GksTemplateSetter93"},
                {"e759d515-6124-4ead-b1e8-b2ef17fe5d9b1fb4dbc6-4b1a-4ef5-a13b-940a7931c6cabf5c992a-ab76-48c0-87c7-228cec613797", "GksTemplateSetter94"},
                {"e8e24268-e48a-4e3a-a15a-6bc7fc4aa7a5", "GksTemplateSetter95basicData"},
                {"e8e24268-e48a-4e3a-a15a-6bc7fc4aa7a5d31d66d1-23c7-4500-802f-c34e0df7ef55", "GksTemplateSetter96"},
                {"e8e24268-e48a-4e3a-a15a-6bc7fc4aa7a50e56a142-affb-47d9-a11e-4ef98d9c9af70bfae4e1-15ac-4574-a7fb-30f75dd68576", "GksTemplateSetter97"},
                {"e8e24268-e48a-4e3a-a15a-6bc7fc4aa7a50e56a142-affb-47d9-a11e-4ef98d9c9af7354e1283-d72b-4725-a406-380192c1ab52", "GksTemplateSetter98"},
                {"e8e24268-e48a-4e3a-a15a-6bc7fc4aa7a50e56a142-affb-47d9-a11e-4ef98d9c9af7b9596960-6b6b-4e4b-9a2a-27df22121ebd", "GksTemplateSetter99"},
                {"e8e24268-e48a-4e3a-a15a-6bc7fc4aa7a539f52eac-5cfe-4cdd-87ff-65f9ca0511bb4b7a4df5-5712-45aa-ae3e-c081199bf123", "GksTemplateSetter100"},
                {"e8e24268-e48a-4e3a-a15a-6bc7fc4aa7a539f52eac-5cfe-4cdd-87ff-65f9ca0511bb7b6c9449-6138-4461-802b-64582aaa4269", "GksTemplateSetter101"},
                {"e8e24268-e48a-4e3a-a15a-6bc7fc4aa7a539f52eac-5cfe-4cdd-87ff-65f9ca0511bb89363914-5582-45e2-a170-0534c9687521", "GksTemplateSetter102"},
                {"e8e24268-e48a-4e3a-a15a-6bc7fc4aa7a539f52eac-5cfe-4cdd-87ff-65f9ca0511bbeee045f4-37b7-48dd-9a25-3ed016680287", "GksTemplateSetter103"},
                {"e8e24268-e48a-4e3a-a15a-6bc7fc4aa7a5c55d49dd-62f5-4963-80cb-562d9f50f73d8f733c3f-8d67-42e2-864b-cce25e912cbc", "GksTemplateSetter104"},
                {"e8e24268-e48a-4e3a-a15a-6bc7fc4aa7a5c55d49dd-62f5-4963-80cb-562d9f50f73da9d8144d-d70e-4e92-b18a-d4fbbe04b9e9", "GksTemplateSetter105"},
                {"e8e24268-e48a-4e3a-a15a-6bc7fc4aa7a5c55d49dd-62f5-4963-80cb-562d9f50f73dbb28ebe6-8ab7-404c-8fac-40e945b1a192", "GksTemplateSetter106"},
                {"e8e24268-e48a-4e3a-a15a-6bc7fc4aa7a5c55d49dd-62f5-4963-80cb-562d9f50f73decba72d1-4cab-45d6-92f7-ee859b8a89f4", "GksTemplateSetter107"},
                {"e8e24268-e48a-4e3a-a15a-6bc7fc4aa7a5c7f2d339-b3a8-4122-9e8e-b33a28f7b109723a4394-f28a-4ad5-a4c0-b7a7cbfa57ea", "GksTemplateSetter108"},
                {"e8e24268-e48a-4e3a-a15a-6bc7fc4aa7a5c7f2d339-b3a8-4122-9e8e-b33a28f7b10982032a1c-ab9b-49ce-ade3-73a4b1ea1235", "GksTemplateSetter109"},
                {"e8e24268-e48a-4e3a-a15a-6bc7fc4aa7a5c7f2d339-b3a8-4122-9e8e-b33a28f7b109df4e421f-e6cf-4002-9ffd-46ff4eb84682", "GksTemplateSetter110"},
                {"e8e24268-e48a-4e3a-a15a-6bc7fc4aa7a5c7f2d339-b3a8-4122-9e8e-b33a28f7b109e909c1cd-1a7f-4b62-93ee-854f2799d2dc", "GksTemplateSetter111"},
                {"e8e24268-e48a-4e3a-a15a-6bc7fc4aa7a5c7f2d339-b3a8-4122-9e8e-b33a28f7b109f2f19b2b-d95d-481f-855f-39f89406355c", "GksTemplateSetter112"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a56", "GksTemplateSetter113basicData"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a56d3ebdb74-c807-4923-9d95-242f6814a105", "GksTemplateSetter114"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a560e56a142-affb-47d9-a11e-4ef98d9c9af70bfae4e1-15ac-4574-a7fb-30f75dd68576", "GksTemplateSetter115"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a560e56a142-affb-47d9-a11e-4ef98d9c9af7354e1283-d72b-4725-a406-380192c1ab52", "GksTemplateSetter116"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a560e56a142-affb-47d9-a11e-4ef98d9c9af7b9596960-6b6b-4e4b-9a2a-27df22121ebd", "GksTemplateSetter117"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a561162e547-aeb8-4b8f-8188-a3c59f7072944a3602b1-a11b-40e6-825c-d05469414977", "GksTemplateSetter118"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a561162e547-aeb8-4b8f-8188-a3c59f707294c51c967b-f2f4-493e-9b5e-7c8e9ceb44a3", "GksTemplateSetter119"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a5639f52eac-5cfe-4cdd-87ff-65f9ca0511bb4b7a4df5-5712-45aa-ae3e-c081199bf123", "GksTemplateSetter120"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a5639f52eac-5cfe-4cdd-87ff-65f9ca0511bb7b6c9449-6138-4461-802b-64582aaa4269", "GksTemplateSetter121"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a5639f52eac-5cfe-4cdd-87ff-65f9ca0511bb89363914-5582-45e2-a170-0534c9687521", "GksTemplateSetter122"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a5639f52eac-5cfe-4cdd-87ff-65f9ca0511bbeee045f4-37b7-48dd-9a25-3ed016680287", "GksTemplateSetter123"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a564131fbd1-cf92-491f-859a-f42863e67e952280399c-7787-4468-8c4b-e03020f18fec", "GksTemplateSetter124"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a564131fbd1-cf92-491f-859a-f42863e67e95d115c49f-2e8e-4ee5-a3a4-161e27e8738f", "GksTemplateSetter125"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a56bed19400-f0e6-436d-807e-9c9100a12f9d578113d9-f756-493b-b246-6e97a0bd3cc6", "GksTemplateSetter126"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a56bed19400-f0e6-436d-807e-9c9100a12f9d59e31d3d-cbb5-4df7-9a8e-69bd1b383cf7", "GksTemplateSetter127"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a56bed19400-f0e6-436d-807e-9c9100a12f9db0211b6e-4fb1-4927-aa18-ad7e6c9c7093", "GksTemplateSetter128"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a56bed19400-f0e6-436d-807e-9c9100a12f9de41ebfe6-b72b-40dd-90d8-366def4919cc", "GksTemplateSetter129"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a56c55d49dd-62f5-4963-80cb-562d9f50f73d8f733c3f-8d67-42e2-864b-cce25e912cbc", "GksTemplateSetter130"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a56c55d49dd-62f5-4963-80cb-562d9f50f73da9d8144d-d70e-4e92-b18a-d4fbbe04b9e9", "GksTemplateSetter131"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a56c55d49dd-62f5-4963-80cb-562d9f50f73dbb28ebe6-8ab7-404c-8fac-40e945b1a192", "GksTemplateSetter132"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a56c55d49dd-62f5-4963-80cb-562d9f50f73decba72d1-4cab-45d6-92f7-ee859b8a89f4", "GksTemplateSetter133"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a56c7f2d339-b3a8-4122-9e8e-b33a28f7b109021fa0a2-34b0-4735-a01f-0255ead87d86", "GksTemplateSetter134"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a56c7f2d339-b3a8-4122-9e8e-b33a28f7b109723a4394-f28a-4ad5-a4c0-b7a7cbfa57ea", "GksTemplateSetter135"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a56c7f2d339-b3a8-4122-9e8e-b33a28f7b10982032a1c-ab9b-49ce-ade3-73a4b1ea1235", "GksTemplateSetter136"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a56c7f2d339-b3a8-4122-9e8e-b33a28f7b109df4e421f-e6cf-4002-9ffd-46ff4eb84682", "GksTemplateSetter137"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a56c7f2d339-b3a8-4122-9e8e-b33a28f7b109e909c1cd-1a7f-4b62-93ee-854f2799d2dc", "GksTemplateSetter138"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a56c7f2d339-b3a8-4122-9e8e-b33a28f7b109f2f19b2b-d95d-481f-855f-39f89406355c", "GksTemplateSetter139"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a56f6bcde64-103f-4960-ac87-be4b45ee56d3583c4123-a389-413c-8f71-7e63eecb51ba", "GksTemplateSetter140"},
                {"fab3e5c5-d239-47f2-90cf-18e681800a56f6bcde64-103f-4960-ac87-be4b45ee56d38895bc17-bcd5-465c-a359-b4f0a646b83e", "GksTemplateSetter141"}
            };

            // The lookup uses the lower-cased part string. Guid.ToString already yields lower-case
            // text, and unknown strings return false without creating anything.
            if (searchPartDictionary.ContainsKey(partString.ToLower()) == false)
            {
                return false;
            }

            // The setter's class name is built from the namespace plus the table value, and then
            // looked up in the assembly that holds IGksTemplateSetter.
            string nameVal = "Phx.Components.Data.Templates." + searchPartDictionary[partString.ToLower()];

            var type = typeof(IGksTemplateSetter).Assembly.GetType(nameVal);

            if (type != null)
            {
                // Call init for found type
                if (Activator.CreateInstance(type) is not IGksTemplateSetter templateSetter)
                {
                    // A type that exists but isn't a template setter is logged with Trace and
                    // reported as false. A type name not found in the assembly is handled the same
                    // way below.
                    System.Diagnostics.Trace.TraceError("Failed to create instance of " + type.FullName);
                    return false;
                }

                // The setter writes its template data into the shape collection. Its own success
                // is not reported back.
                templateSetter.SetTemplateData(shapeData);
            }
            else
            {
                System.Diagnostics.Trace.TraceError("Failed to create instance of " + nameVal);
                return false;
            }

            return true;
        }



        #region Needle order routines

        /// <summary>
        /// Copies one table item by key into the project from the templates. It tries each machine
        /// template type with numeric values 0 through 5, checking the scratch collection's table
        /// first and loading the type's template into it when the key is missing. The first hit is
        /// cloned and added, and true is returned. False means no pass found the key, or the table
        /// kind is not handled.
        /// </summary>
        public bool SearchAndLoadMissingTableItem(IPatternProjectData patternProject, ref IPatternCollection tmpPatternCollection, TableKind tableKind,
            Key16 keyOfItemToLoad, bool isKwEnty)
        {
            // The scratch collection is created once and handed back through ref, so later calls
            // can reuse the templates already loaded into it.
            if (tmpPatternCollection == null)
            {
                tmpPatternCollection = DependencyInjectionFactory.GetInstance<IPatternCollection>();
                tmpPatternCollection.CreatePattern(1, 1);
            }


            // calculate all possible machine types
            this.isKw = isKwEnty;

            // This flag is passed as the exact-search argument of the file search. It is true for
            // passes 0 to 4 and false for pass 5, so only the last pass lets a Kw search fall back
            // to the clamp-only and default names.
            bool showMessage = true;

            for (byte mcType = 0; mcType <= 5; mcType++)
            {
                if (mcType == 5)
                    showMessage = false;

                // The mcType field is overwritten on each pass and stays at the last value tried,
                // which also affects later searches by this instance.
                this.mcType = (McTemplateType)mcType;

                YElement fullName;
                // Only the listed kinds are handled. Any other kind runs six empty passes and
                // returns false.
                switch (tableKind)
                {
                    case TableKind.StitchLength:
                        {
                            ITableRefStitchLength tmpSl = tmpPatternCollection.PatternProject.TableStitchLength;
                            ITableRefStitchLength tableSl = patternProject.TableStitchLength;
                            ITableItemRefStitchLength refTableSl;
                            // A key already in the scratch table is cloned without loading
                            // anything.
                            if (tmpSl.TryGetValue(keyOfItemToLoad, out refTableSl))
                            {
                                // The clone is marked as favourite and firmware, and its matching
                                // name is cleared, before it is added to the project table.
                                ITableItemRefStitchLength cloneItem = refTableSl.PhxClone();
                                cloneItem.IsFavorite = true;
                                cloneItem.IsFirmware = true;
                                cloneItem.MatchingName = string.Empty;
                                tableSl.Add(cloneItem);
                                return true;
                            }

                            // Loads the stitch length template for the current pass's machine type
                            // into the scratch table and checks the key again.
                            fullName = this.GetTemplateYElementForTableKind(TableKind.StitchLength, DocumentType.typePattern, showMessage);
                            if (fullName != null)
                            {
                                tmpSl.LoadTemplate(fullName, false);
                                if (tmpSl.TryGetValue(keyOfItemToLoad, out refTableSl))
                                {
                                    ITableItemRefStitchLength cloneItem = refTableSl.PhxClone();
                                    cloneItem.IsFavorite = true;
                                    cloneItem.IsFirmware = true;
                                    cloneItem.MatchingName = string.Empty;
                                    tableSl.Add(cloneItem);
                                    return true;
                                }
                            }

                            break;
                        }
                    // Same steps for carriage speed: scratch lookup, clone with the same flags,
                    // otherwise load this pass's template and retry.
                    case TableKind.CarriageSpeed:
                        {
                            ITableRefCarriageSpeed tmpCs = tmpPatternCollection.PatternProject.TableCarriageSpeed;
                            ITableRefCarriageSpeed tableCs = patternProject.TableCarriageSpeed;
                            ITableItemRefCarriageSpeed refTableCs;
                            if (tmpCs.TryGetValue(keyOfItemToLoad, out refTableCs))
                            {
                                ITableItemRefCarriageSpeed cloneItem = refTableCs.PhxClone();
                                cloneItem.IsFavorite = true;
                                cloneItem.IsFirmware = true;
                                cloneItem.MatchingName = string.Empty;
                                tableCs.Add(cloneItem);
                                return true;
                            }

                            fullName = this.GetTemplateYElementForTableKind(TableKind.CarriageSpeed, DocumentType.typePattern, showMessage);
                            if (fullName != null)
                            {
                                tmpCs.LoadTemplate(fullName, false);
                                if (tmpCs.TryGetValue(keyOfItemToLoad, out refTableCs))
                                {
                                    ITableItemRefCarriageSpeed cloneItem = refTableCs.PhxClone();
                                    cloneItem.IsFavorite = true;
                                    cloneItem.IsFirmware = true;
                                    cloneItem.MatchingName = string.Empty;
                                    tableCs.Add(cloneItem);
                                    return true;
                                }
                            }

                            break;
                        }
                    // Same steps for racking correction items.
                    case TableKind.RackingCorrection:
                        {
                            ITableRefRackingCorrection tmpRc = tmpPatternCollection.PatternProject.TableRackingCorrection;
                            ITableRefRackingCorrection tableRc = patternProject.TableRackingCorrection;
                            ITableItemRefRackingCorrection refTableRc;
                            if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                            {
                                ITableItemRefRackingCorrection cloneItem = refTableRc.PhxClone();
                                cloneItem.IsFavorite = true;
                                cloneItem.IsFirmware = true;
                                cloneItem.MatchingName = string.Empty;
                                tableRc.Add(cloneItem);
                                return true;
                            }

                            fullName = this.GetTemplateYElementForTableKind(TableKind.RackingCorrection, DocumentType.typePattern, showMessage);
                            if (fullName != null)
                            {
                                tmpRc.LoadTemplate(fullName, false);
                                if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                                {
                                    ITableItemRefRackingCorrection cloneItem = refTableRc.PhxClone();
                                    cloneItem.IsFavorite = true;
                                    cloneItem.IsFirmware = true;
                                    cloneItem.MatchingName = string.Empty;
                                    tableRc.Add(cloneItem);
                                    return true;
                                }
                            }

                            break;
                        }
                    // Same steps for presser foot correction items.
                    case TableKind.PresserFootCorrection:
                        {
                            ITableRefPresserFootCorrection tmpRc =
                                tmpPatternCollection.PatternProject.TablePresserFootCorrection;
                            ITableRefPresserFootCorrection tableRc = patternProject.TablePresserFootCorrection;
                            ITableItemRefPresserFootCorrection refTableRc;
                            if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                            {
                                ITableItemRefPresserFootCorrection cloneItem = refTableRc.PhxClone();
                                cloneItem.IsFavorite = true;
                                cloneItem.IsFirmware = true;
                                cloneItem.MatchingName = string.Empty;
                                tableRc.Add(cloneItem);
                                return true;
                            }

                            fullName = this.GetTemplateYElementForTableKind(TableKind.PresserFootCorrection, DocumentType.typePattern, showMessage);
                            if (fullName != null)
                            {
                                tmpRc.LoadTemplate(fullName, false);
                                if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                                {
                                    ITableItemRefPresserFootCorrection cloneItem = refTableRc.PhxClone();
                                    cloneItem.IsFavorite = true;
                                    cloneItem.IsFirmware = true;
                                    cloneItem.MatchingName = string.Empty;
                                    tableRc.Add(cloneItem);
                                    return true;
                                }
                            }

                            break;
                        }
                    // Same steps for reclaiming items.
                    case TableKind.Reclaiming:
                        {
                            ITableRefReclaiming tmpRc = tmpPatternCollection.PatternProject.TableReclaiming;
                            ITableRefReclaiming tableRc = patternProject.TableReclaiming;
                            ITableItemRefReclaiming refTableRc;
                            if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                            {
                                ITableItemRefReclaiming cloneItem = refTableRc.PhxClone();
                                cloneItem.IsFavorite = true;
                                cloneItem.IsFirmware = true;
                                cloneItem.MatchingName = string.Empty;
                                tableRc.Add(cloneItem);
                                return true;
                            }

                            fullName = this.GetTemplateYElementForTableKind(TableKind.Reclaiming, DocumentType.typePattern, showMessage);
                            if (fullName != null)
                            {
                                tmpRc.LoadTemplate(fullName, false);
                                if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                                {
                                    ITableItemRefReclaiming cloneItem = refTableRc.PhxClone();
                                    cloneItem.IsFavorite = true;
                                    cloneItem.IsFirmware = true;
                                    cloneItem.MatchingName = string.Empty;
                                    tableRc.Add(cloneItem);
                                    return true;
                                }
                            }

                            break;
                        }
                    // Same steps for second stitch length items. Unlike the stitch length case,
                    // the template is searched without gauge-specific loading.
                    case TableKind.StitchLengthSecond:
                        {
                            ITableRefStitchLengthSecond tmpRc = tmpPatternCollection.PatternProject.TableStitchLengthSecond;
                            ITableRefStitchLengthSecond tableRc = patternProject.TableStitchLengthSecond;
                            ITableItemRefStitchLengthSecond refTableRc;
                            if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                            {
                                ITableItemRefStitchLengthSecond cloneItem = refTableRc.PhxClone();
                                cloneItem.IsFavorite = true;
                                cloneItem.IsFirmware = true;
                                cloneItem.MatchingName = string.Empty;
                                tableRc.Add(cloneItem);
                                return true;
                            }

                            fullName = this.GetTemplateYElementForTableKind(TableKind.StitchLengthSecond, DocumentType.typePattern, showMessage);
                            if (fullName != null)
                            {
                                tmpRc.LoadTemplate(fullName, false);
                                if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                                {
                                    ITableItemRefStitchLengthSecond cloneItem = refTableRc.PhxClone();
                                    cloneItem.IsFavorite = true;
                                    cloneItem.IsFirmware = true;
                                    cloneItem.MatchingName = string.Empty;
                                    tableRc.Add(cloneItem);
                                    return true;
                                }
                            }

                            break;
                        }
                    // Same steps for cycle items.
                    case TableKind.Cycle:
                        {
                            ITableRefCycle tmpRc = tmpPatternCollection.PatternProject.TableCycle;
                            ITableRefCycle tableRc = patternProject.TableCycle;
                            ITableItemRefCycle refTableRc;
                            if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                            {
                                ITableItemRefCycle cloneItem = refTableRc.PhxClone();
                                cloneItem.IsFavorite = true;
                                cloneItem.IsFirmware = true;
                                cloneItem.MatchingName = string.Empty;
                                tableRc.Add(cloneItem);
                                return true;
                            }

                            fullName = this.GetTemplateYElementForTableKind(TableKind.Cycle, DocumentType.typePattern, showMessage);
                            if (fullName != null)
                            {
                                tmpRc.LoadTemplate(fullName, false);
                                if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                                {
                                    ITableItemRefCycle cloneItem = refTableRc.PhxClone();
                                    cloneItem.IsFavorite = true;
                                    cloneItem.IsFirmware = true;
                                    cloneItem.MatchingName = string.Empty;
                                    tableRc.Add(cloneItem);
                                    return true;
                                }
                            }

                            break;
                        }
                    // Same steps for column cycle items.
                    case TableKind.ColumnCycle:
                        {
                            ITableRefColumnCycle tmpRc = tmpPatternCollection.PatternProject.TableColumnCycle;
                            ITableRefColumnCycle tableRc = patternProject.TableColumnCycle;
                            ITableItemRefColumnCycle refTableRc;
                            if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                            {
                                ITableItemRefColumnCycle cloneItem = refTableRc.PhxClone();
                                cloneItem.IsFavorite = true;
                                cloneItem.IsFirmware = true;
                                cloneItem.MatchingName = string.Empty;
                                tableRc.Add(cloneItem);
                                return true;
                            }

                            fullName = this.GetTemplateYElementForTableKind(TableKind.ColumnCycle, DocumentType.typePattern, showMessage);
                            if (fullName != null)
                            {
                                tmpRc.LoadTemplate(fullName, false);
                                if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                                {
                                    ITableItemRefColumnCycle cloneItem = refTableRc.PhxClone();
                                    cloneItem.IsFavorite = true;
                                    cloneItem.IsFirmware = true;
                                    cloneItem.MatchingName = string.Empty;
                                    tableRc.Add(cloneItem);
                                    return true;
                                }
                            }

                            break;
                        }
                    // Same steps for auxiliary take-down items.
                    case TableKind.TakeDownAuxiliary:
                        {
                            ITableRefTakeDownAuxiliary tmpRc = tmpPatternCollection.PatternProject.TableTakeDownAuxiliary;
                            ITableRefTakeDownAuxiliary tableRc = patternProject.TableTakeDownAuxiliary;
                            ITableItemRefTakeDownAuxiliary refTableRc;
                            if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                            {
                                ITableItemRefTakeDownAuxiliary cloneItem = refTableRc.PhxClone();
                                cloneItem.IsFavorite = true;
                                cloneItem.IsFirmware = true;
                                cloneItem.MatchingName = string.Empty;
                                tableRc.Add(cloneItem);
                                return true;
                            }

                            fullName = this.GetTemplateYElementForTableKind(TableKind.TakeDownAuxiliary, DocumentType.typePattern, showMessage);
                            if (fullName != null)
                            {
                                tmpRc.LoadTemplate(fullName, false);
                                if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                                {
                                    ITableItemRefTakeDownAuxiliary cloneItem = refTableRc.PhxClone();
                                    cloneItem.IsFavorite = true;
                                    cloneItem.IsFirmware = true;
                                    cloneItem.MatchingName = string.Empty;
                                    tableRc.Add(cloneItem);
                                    return true;
                                }
                            }

                            break;
                        }
                    // Same steps for main take-down items. The belt take-down conversion to index
                    // rows is not applied to items added here.
                    case TableKind.TakeDownMain:
                        {
                            ITableRefTakeDownMain tmpRc = tmpPatternCollection.PatternProject.TableTakeDownMain;
                            ITableRefTakeDownMain tableRc = patternProject.TableTakeDownMain;
                            ITableItemRefTakeDownMain refTableRc;
                            if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                            {
                                ITableItemRefTakeDownMain cloneItem = refTableRc.PhxClone();
                                cloneItem.IsFavorite = true;
                                cloneItem.IsFirmware = true;
                                cloneItem.MatchingName = string.Empty;
                                tableRc.Add(cloneItem);
                                return true;
                            }

                            fullName = this.GetTemplateYElementForTableKind(TableKind.TakeDownMain, DocumentType.typePattern, showMessage);
                            if (fullName != null)
                            {
                                tmpRc.LoadTemplate(fullName, false);
                                if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                                {
                                    ITableItemRefTakeDownMain cloneItem = refTableRc.PhxClone();
                                    cloneItem.IsFavorite = true;
                                    cloneItem.IsFirmware = true;
                                    cloneItem.MatchingName = string.Empty;
                                    tableRc.Add(cloneItem);
                                    return true;
                                }
                            }

                            break;
                        }
                    // Same steps for Sintral print items.
                    case TableKind.SintralPrint:
                        {
                            ITableRefSintralPrint tmpRc = tmpPatternCollection.PatternProject.TableSintralPrint;
                            ITableRefSintralPrint tableRc = patternProject.TableSintralPrint;
                            ITableItemRefSintralPrint refTableRc;
                            if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                            {
                                ITableItemRefSintralPrint cloneItem = refTableRc.PhxClone();
                                cloneItem.IsFavorite = true;
                                cloneItem.IsFirmware = true;
                                cloneItem.MatchingName = string.Empty;
                                tableRc.Add(cloneItem);
                                return true;
                            }

                            fullName = this.GetTemplateYElementForTableKind(TableKind.SintralPrint, DocumentType.typePattern, showMessage);
                            if (fullName != null)
                            {
                                tmpRc.LoadTemplate(fullName, false);
                                if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                                {
                                    ITableItemRefSintralPrint cloneItem = refTableRc.PhxClone();
                                    cloneItem.IsFavorite = true;
                                    cloneItem.IsFirmware = true;
                                    cloneItem.MatchingName = string.Empty;
                                    tableRc.Add(cloneItem);
                                    return true;
                                }
                            }

                            break;
                        }
                    // Same steps for row Sintral function call items.
                    case TableKind.RowSintralFunctionCall:
                        {
                            ITableRefRowSintralFunctionCall tmpRc = tmpPatternCollection.PatternProject.TableRowSintralFunctionCall;
                            ITableRefRowSintralFunctionCall tableRc = patternProject.TableRowSintralFunctionCall;
                            ITableItemRefRowSintralFunctionCall refTableRc;
                            if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                            {
                                ITableItemRefRowSintralFunctionCall cloneItem = refTableRc.PhxClone();
                                cloneItem.IsFavorite = true;
                                cloneItem.IsFirmware = true;
                                cloneItem.MatchingName = string.Empty;
                                tableRc.Add(cloneItem);
                                return true;
                            }

                            fullName = this.GetTemplateYElementForTableKind(TableKind.RowSintralFunctionCall, DocumentType.typePattern, showMessage);
                            if (fullName != null)
                            {
                                tmpRc.LoadTemplate(fullName, false);
                                if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                                {
                                    ITableItemRefRowSintralFunctionCall cloneItem = refTableRc.PhxClone();
                                    cloneItem.IsFavorite = true;
                                    cloneItem.IsFirmware = true;
                                    cloneItem.MatchingName = string.Empty;
                                    tableRc.Add(cloneItem);
                                    return true;
                                }
                            }

                            break;
                        }
                    // Same steps for Yci items.
                    case TableKind.Yci:
                        {
                            ITableRefYci tmpRc = tmpPatternCollection.PatternProject.TableYci;
                            ITableRefYci tableRc = patternProject.TableYci;
                            ITableItemRefYci refTableRc;
                            if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                            {
                                ITableItemRefYci cloneItem = refTableRc.PhxClone();
                                cloneItem.IsFavorite = true;
                                cloneItem.IsFirmware = true;
                                cloneItem.MatchingName = string.Empty;
                                tableRc.Add(cloneItem);
                                return true;
                            }

                            fullName = this.GetTemplateYElementForTableKind(TableKind.Yci, DocumentType.typePattern, showMessage);
                            if (fullName != null)
                            {
                                tmpRc.LoadTemplate(fullName, false);
                                if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                                {
                                    ITableItemRefYci cloneItem = refTableRc.PhxClone();
                                    cloneItem.IsFavorite = true;
                                    cloneItem.IsFirmware = true;
                                    cloneItem.MatchingName = string.Empty;
                                    tableRc.Add(cloneItem);
                                    return true;
                                }
                            }

                            break;
                        }
                    // Same steps for Ydi items.
                    case TableKind.Ydi:
                        {
                            ITableRefYdi tmpRc = tmpPatternCollection.PatternProject.TableYdi;
                            ITableRefYdi tableRc = patternProject.TableYdi;
                            ITableItemRefYdi refTableRc;
                            if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                            {
                                ITableItemRefYdi cloneItem = refTableRc.PhxClone();
                                cloneItem.IsFavorite = true;
                                cloneItem.IsFirmware = true;
                                cloneItem.MatchingName = string.Empty;
                                tableRc.Add(cloneItem);
                                return true;
                            }

                            fullName = this.GetTemplateYElementForTableKind(TableKind.Ydi, DocumentType.typePattern, showMessage);
                            if (fullName != null)
                            {
                                tmpRc.LoadTemplate(fullName, false);
                                if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                                {
                                    ITableItemRefYdi cloneItem = refTableRc.PhxClone();
                                    cloneItem.IsFavorite = true;
                                    cloneItem.IsFirmware = true;
                                    cloneItem.MatchingName = string.Empty;
                                    tableRc.Add(cloneItem);
                                    return true;
                                }
                            }

                            break;
                        }
                    // Same steps for Ypi items.
                    case TableKind.Ypi:
                        {
                            ITableRefYpi tmpRc = tmpPatternCollection.PatternProject.TableYpi;
                            ITableRefYpi tableRc = patternProject.TableYpi;
                            ITableItemRefYpi refTableRc;
                            if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                            {
                                ITableItemRefYpi cloneItem = refTableRc.PhxClone();
                                cloneItem.IsFavorite = true;
                                cloneItem.IsFirmware = true;
                                cloneItem.MatchingName = string.Empty;
                                tableRc.Add(cloneItem);
                                return true;
                            }

                            fullName = this.GetTemplateYElementForTableKind(TableKind.Ypi, DocumentType.typePattern, showMessage);
                            if (fullName != null)
                            {
                                tmpRc.LoadTemplate(fullName, false);
                                if (tmpRc.TryGetValue(keyOfItemToLoad, out refTableRc))
                                {
                                    ITableItemRefYpi cloneItem = refTableRc.PhxClone();
                                    cloneItem.IsFavorite = true;
                                    cloneItem.IsFirmware = true;
                                    cloneItem.MatchingName = string.Empty;
                                    tableRc.Add(cloneItem);
                                    return true;
                                }
                            }

                            break;
                        }
                }
            }

            // Reached after all six passes failed to find the key, or when the table kind has no
            // case above.
            return false;
        }
        #endregion
    }
}
