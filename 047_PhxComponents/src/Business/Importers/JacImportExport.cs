using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Business.Importers;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.NativeExtensions;
using Phx.Components.Technic;
using static Phx.Components.Infrastructure.ApplicationSettings;

namespace Phx.Components.Business.Importers
{
    /// <summary>
    /// Imports and exports a jacquard file.
    /// </summary>
    internal class JacImportExport : IJacImportExport
    {
        /// <summary>
        /// The buffer size for one row in the jac file.
        /// </summary>
        private const int JAC_BUFFER_SIZE = 32 * 1024;

        /// <summary>
        /// The buffer for the import/export of the jacquard data.
        /// </summary>
        private readonly sbyte[] outBuffer = new sbyte[JAC_BUFFER_SIZE];

        /// <summary>
        /// The shared methods for knitting element operations
        /// </summary>
        private readonly IProcessUnitSharedMethods sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();

        /// <summary>
        /// The localizer to generate unused element IDs
        /// </summary>
        private readonly ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();

        /// <summary>
        /// The <see cref="IKEInsert"/> to insert KEs into state.
        /// </summary>
        private readonly IKEInsert ik = DependencyInjectionFactory.GetInstance<IKEInsert>();

        /// <summary>
        /// Map containing pairs between <see cref="IModuleData"/> and corresponding SymbolId values
        /// </summary>
        private Dictionary<SymbolId, IModuleData> symbolKeDictionary = new Dictionary<SymbolId, IModuleData>();

        /// <summary>
        /// Map containing pairs between unique <see cref="KeKey16"/> values and corresponding SymbolId values
        /// </summary>
        private Dictionary<KeKey16, SymbolId> keJacSymbolIdDictionary = new Dictionary<KeKey16, SymbolId>();

        #region BelFast predefinied KE GUIDs

        /// <summary>
        /// Map containing <see cref="SymbolId"/> and corresponding knitting element GUIDs
        /// </summary>
        private readonly Dictionary<SymbolId, Guid> symbolIdDictionary = new Dictionary<SymbolId, Guid>
        {
            {(SymbolId) 2846, Guid.Parse("2A12E6F4-0B18-4103-862A-9ACF4D0C00AA") /*nadel leck elementtyp 1*/}, 
            {(SymbolId) 2865, Guid.Parse("0F699F89-FE30-4D5C-8120-32CDCE2C4CD0") /*nadel leck korg, dunkelblau /rot aktiv*/}, 
            {(SymbolId) 2889, Guid.Parse("ABD3CB33-6C17-42A9-B267-9293B3882145") /*nadel leck korg, dunkelgelb/gelb inaktiv*/}, 
            {(SymbolId) 2884, Guid.Parse("3E59A5BD-98FA-4042-823A-FD571EE451FA") /*nadel leck ring, dunkelgelb/violett aktiv*/}, 
            {(SymbolId) 2842, Guid.Parse("CB10DA9D-A7E2-4298-AA85-4CA98A2649F3") /*nadel leck stift, hellgelb/gelb aktiv*/}, 
            {(SymbolId) 2873, Guid.Parse("E4540B5C-3519-443F-B095-9667871009C0") /*nadel leck stift, magenta/pink aktiv*/}, 
            {(SymbolId) 2843, Guid.Parse("AC4FB85E-0892-40DD-99E1-C9D0F04B4F39") /*nadel stift, rot/hellgelb aktiv*/}, 
            {(SymbolId) 2866, Guid.Parse("1A633ADC-2B33-4DD3-8440-69B885E0612B") /*nadel korg, rot/orange aktiv*/}, 
            {(SymbolId) 2871, Guid.Parse("CB920322-074A-4BBD-864A-89BEBC8F5D75") /*nadel ring, ocker/apricot aktiv*/}, 
            {(SymbolId) 2872, Guid.Parse("D42155B0-42B6-4186-BA60-737FC5D4702A") /*nadel ring, rot/pink aktiv*/}, 
            {(SymbolId) 2879, Guid.Parse("4B0466B4-6888-4115-BE71-C8082BC0A717") /*nadel korg, blau / hellblau aktiv*/}, 
            {(SymbolId) 2887, Guid.Parse("40EBE6F6-DF71-429A-B623-90914BF431FB") /*nadel ring, hellblau/blau aktiv*/}, 
            {(SymbolId) 2890, Guid.Parse("55B89BA5-F219-413F-8558-5750B4B5C5C5") /*nadel ring, hellblau/türkis aktiv*/}, 
            {(SymbolId) 2869, Guid.Parse("EDF3CC9C-9FF5-4ACD-BEA9-4F8A1D1F49D1") /*nadel stift, magenta/rosa aktiv*/}, 
            {(SymbolId) 2875, Guid.Parse("2D9FEB72-8B9A-486B-8C73-174AFFAC1982") /*nadel korg, leck, magenta/pink aktiv*/}, 
            {(SymbolId) 2876, Guid.Parse("438583B6-DD16-48C8-8DCE-77B761733D09") /*nadel korg, leck magenta/rosa aktiv*/}, 
            {(SymbolId) 2877, Guid.Parse("D66A13BB-21C4-4BE9-A116-D3C61C0126BA") /*nadel korg, leck korallenrot/rot aktiv*/}, 
            {(SymbolId) 2880, Guid.Parse("FE19C9A0-659C-4D53-80CA-182761161043") /*nadel korg, leck violett/blau aktiv*/}, 
            {(SymbolId) 2881, Guid.Parse("4DADCFA4-367A-4DD8-B9C4-016D7900DE0E") /*nadel korg, leck violett/lavendel aktiv */}, 
            {(SymbolId) 2897, Guid.Parse("A93A06F4-81BA-441D-A871-C2A780D56F9E") /*nadel leck ring, dunkelgelb/gelb aktiv*/}, 
            {(SymbolId) 2921, Guid.Parse("01B3DA9A-41F9-4A69-A86B-4F1661FEA8CE") /*nadel leck ring, hellgelb/grün aktiv*/}, 
            {(SymbolId) 2916, Guid.Parse("094E5B7D-25C1-402C-8E04-4D6A6A351B4B") /*nadel leck ring, violett/blau aktiv*/}, 
            {(SymbolId) 2905, Guid.Parse("E9E926D5-CB4B-44EC-9C5B-12ED5129DE7C") /*nadel leck korg, magenta/pink aktiv*/}, 
            {(SymbolId) 2898, Guid.Parse("FC7E72FD-C20A-4655-AE64-C0E20B01F8F5") /*nadel leck korg, ocker/apricot aktiv*/}, 
            {(SymbolId) 2903, Guid.Parse("15C69E0B-AF6E-40B9-BBE7-4C6C41984979") /*nadel leck korg, rot/apricot aktiv*/}, 
            {(SymbolId) 2904, Guid.Parse("0E3E1D54-A666-4628-9834-8783FC143350") /*nadel leck korg, rot/pink aktiv*/}, 
            {(SymbolId) 2911, Guid.Parse("71194B09-D967-474C-88AC-51BB4C405620") /*nadel leck korg, hellblau/türkis aktiv*/}, 
            {(SymbolId) 2919, Guid.Parse("24D84758-27E5-4AA8-A9AE-462BF212AC5B") /*nadel leck ring, blau / türkis aktiv*/}, 
            {(SymbolId) 2922, Guid.Parse("5F892E5E-0689-44D2-AB93-3133B9313446") /*nadel leck ring, hellblau/türkis aktiv*/}, 
            {(SymbolId) 2901, Guid.Parse("2E3DC947-89CE-4D9B-A142-CE1D244F560A") /*nadel leck ring, hellgelb/gelb aktiv*/}, 
            {(SymbolId) 2907, Guid.Parse("884A323F-D531-4BF8-A371-9F3AE88F8133") /*nadel leck ring, magenta/pink aktiv*/}, 
            {(SymbolId) 2908, Guid.Parse("CA6B6E07-75E6-48FC-B2A8-D72F69796310") /*nadel leck ring, magenta/rosa aktiv*/}, 
            {(SymbolId) 2909, Guid.Parse("87ACDFC8-F258-4F61-AB97-F2071CCAF9E3") /*nadel leck ring, korallenrot/rot aktiv*/}, 
            {(SymbolId) 2912, Guid.Parse("33B80527-7461-47B5-B369-28D3A15BE04B") /*nadel leck ring, violett/blau aktiv*/}, 
            {(SymbolId) 2913, Guid.Parse("57D07E84-731B-429D-8F6B-4A030BBFD8EE") /*nadel leck ring, violett/lavendel aktiv*/}, 
            {(SymbolId) 2845, Guid.Parse("22E66951-B0A5-4B85-9BF0-FD3C0BA69583") /*nadel stift, pink/rosa inaktiv*/}, 
            {(SymbolId) 2861, Guid.Parse("435EB92B-F90E-41CD-B584-4F69621AC669") /*nadel stift, rot/ orange inaktiv*/}, 
            {(SymbolId) 2878, Guid.Parse("67B051D3-85A9-4509-8E76-5BFAC5FF68D2") /*nadel korg, pink/rosa aktiv*/}, 
            {(SymbolId) 2883, Guid.Parse("C0D0BD89-F0D5-4F69-A8FA-AC1B9E69DD72") /*nadel korg, rot / orange aktiv*/}, 
            {(SymbolId) 2888, Guid.Parse("D0BDB5DD-4080-4512-BFC5-9B5E5D73AEC8")  /*nadel ring, hellblau/blau aktiv*/} 
        };

        /// <summary>
        /// Map containing knitting element GUIDs and corresponding <see cref="SymbolId"/> values
        /// </summary>
        private readonly Dictionary<Guid, SymbolId> idSymbolsDictionary = new Dictionary<Guid, SymbolId>
        {
            {Guid.Parse("2A12E6F4-0B18-4103-862A-9ACF4D0C00AA"), (SymbolId) 2846/*nadel leck elementtyp 1*/}, 
            {Guid.Parse("0F699F89-FE30-4D5C-8120-32CDCE2C4CD0"), (SymbolId) 2865/*nadel leck korg, dunkelblau /rot aktiv*/}, 
            {Guid.Parse("ABD3CB33-6C17-42A9-B267-9293B3882145"), (SymbolId) 2889/*nadel leck korg, dunkelgelb/gelb inaktiv*/}, 
            {Guid.Parse("3E59A5BD-98FA-4042-823A-FD571EE451FA"), (SymbolId) 2884/*nadel leck ring, dunkelgelb/violett aktiv*/}, 
            {Guid.Parse("CB10DA9D-A7E2-4298-AA85-4CA98A2649F3"), (SymbolId) 2842/*nadel leck stift, hellgelb/gelb aktiv*/}, 
            {Guid.Parse("E4540B5C-3519-443F-B095-9667871009C0"), (SymbolId) 2873/*nadel leck stift, magenta/pink aktiv*/}, 
            {Guid.Parse("AC4FB85E-0892-40DD-99E1-C9D0F04B4F39"), (SymbolId) 2843/*nadel stift, rot/hellgelb aktiv*/}, 
            {Guid.Parse("1A633ADC-2B33-4DD3-8440-69B885E0612B"), (SymbolId) 2866/*nadel korg, rot/orange aktiv*/}, 
            {Guid.Parse("CB920322-074A-4BBD-864A-89BEBC8F5D75"), (SymbolId) 2871/*nadel ring, ocker/apricot aktiv*/}, 
            {Guid.Parse("D42155B0-42B6-4186-BA60-737FC5D4702A"), (SymbolId) 2872/*nadel ring, rot/pink aktiv*/}, 
            {Guid.Parse("4B0466B4-6888-4115-BE71-C8082BC0A717"), (SymbolId) 2879/*nadel korg, blau / hellblau aktiv*/}, 
            {Guid.Parse("40EBE6F6-DF71-429A-B623-90914BF431FB"), (SymbolId) 2887/*nadel ring, hellblau/blau aktiv*/}, 
            {Guid.Parse("55B89BA5-F219-413F-8558-5750B4B5C5C5"), (SymbolId) 2890/*nadel ring, hellblau/türkis aktiv*/}, 
            {Guid.Parse("EDF3CC9C-9FF5-4ACD-BEA9-4F8A1D1F49D1"), (SymbolId) 2869/*nadel stift, magenta/rosa aktiv*/}, 
            {Guid.Parse("2D9FEB72-8B9A-486B-8C73-174AFFAC1982"), (SymbolId) 2875/*nadel korg, leck, magenta/pink aktiv*/}, 
            {Guid.Parse("438583B6-DD16-48C8-8DCE-77B761733D09"), (SymbolId) 2876/*nadel korg, leck magenta/rosa aktiv*/}, 
            {Guid.Parse("D66A13BB-21C4-4BE9-A116-D3C61C0126BA"), (SymbolId) 2877/*nadel korg, leck korallenrot/rot aktiv*/}, 
            {Guid.Parse("FE19C9A0-659C-4D53-80CA-182761161043"), (SymbolId) 2880/*nadel korg, leck violett/blau aktiv*/}, 
            {Guid.Parse("4DADCFA4-367A-4DD8-B9C4-016D7900DE0E"), (SymbolId) 2881/*nadel korg, leck violett/lavendel aktiv */}, 
            {Guid.Parse("A93A06F4-81BA-441D-A871-C2A780D56F9E"), (SymbolId) 2897/*nadel leck ring, dunkelgelb/gelb aktiv*/}, 
            {Guid.Parse("01B3DA9A-41F9-4A69-A86B-4F1661FEA8CE"), (SymbolId) 2921/*nadel leck ring, hellgelb/grün aktiv*/}, 
            {Guid.Parse("094E5B7D-25C1-402C-8E04-4D6A6A351B4B"), (SymbolId) 2916/*nadel leck ring, violett/blau aktiv*/}, 
            {Guid.Parse("E9E926D5-CB4B-44EC-9C5B-12ED5129DE7C"), (SymbolId) 2905/*nadel leck korg, magenta/pink aktiv*/}, 
            {Guid.Parse("FC7E72FD-C20A-4655-AE64-C0E20B01F8F5"), (SymbolId) 2898/*nadel leck korg, ocker/apricot aktiv*/}, 
            {Guid.Parse("15C69E0B-AF6E-40B9-BBE7-4C6C41984979"), (SymbolId) 2903/*nadel leck korg, rot/apricot aktiv*/}, 
            {Guid.Parse("0E3E1D54-A666-4628-9834-8783FC143350"), (SymbolId) 2904/*nadel leck korg, rot/pink aktiv*/}, 
            {Guid.Parse("71194B09-D967-474C-88AC-51BB4C405620"), (SymbolId) 2911/*nadel leck korg, hellblau/türkis aktiv*/}, 
            {Guid.Parse("24D84758-27E5-4AA8-A9AE-462BF212AC5B"), (SymbolId) 2919/*nadel leck ring, blau / türkis aktiv*/}, 
            {Guid.Parse("5F892E5E-0689-44D2-AB93-3133B9313446"), (SymbolId) 2922/*nadel leck ring, hellblau/türkis aktiv*/}, 
            {Guid.Parse("2E3DC947-89CE-4D9B-A142-CE1D244F560A"), (SymbolId) 2901/*nadel leck ring, hellgelb/gelb aktiv*/}, 
            {Guid.Parse("884A323F-D531-4BF8-A371-9F3AE88F8133"), (SymbolId) 2907/*nadel leck ring, magenta/pink aktiv*/}, 
            {Guid.Parse("CA6B6E07-75E6-48FC-B2A8-D72F69796310"), (SymbolId) 2908/*nadel leck ring, magenta/rosa aktiv*/}, 
            {Guid.Parse("87ACDFC8-F258-4F61-AB97-F2071CCAF9E3"), (SymbolId) 2909/*nadel leck ring, korallenrot/rot aktiv*/}, 
            {Guid.Parse("33B80527-7461-47B5-B369-28D3A15BE04B"), (SymbolId) 2912/*nadel leck ring, violett/blau aktiv*/}, 
            {Guid.Parse("57D07E84-731B-429D-8F6B-4A030BBFD8EE"), (SymbolId) 2913/*nadel leck ring, violett/lavendel aktiv*/}, 
            {Guid.Parse("22E66951-B0A5-4B85-9BF0-FD3C0BA69583"), (SymbolId) 2845/*nadel stift, pink/rosa inaktiv*/}, 
            {Guid.Parse("435EB92B-F90E-41CD-B584-4F69621AC669"), (SymbolId) 2861/*nadel stift, rot/ orange inaktiv*/}, 
            {Guid.Parse("67B051D3-85A9-4509-8E76-5BFAC5FF68D2"), (SymbolId) 2878/*nadel korg, pink/rosa aktiv*/}, 
            {Guid.Parse("C0D0BD89-F0D5-4F69-A8FA-AC1B9E69DD72"), (SymbolId) 2883/*nadel korg, rot / orange aktiv*/}, 
            {Guid.Parse("D0BDB5DD-4080-4512-BFC5-9B5E5D73AEC8"), (SymbolId) 2888/*nadel ring, hellblau/blau aktiv*/} 
        };

        #endregion

        /// <summary>
        /// State kinds which has to be inserted into the sandbox state.
        /// </summary>
        private const NeedleDataKind KEInsertDataKinds = (NeedleDataKind)0x200FFF; // NeedleDataKind.KeInsertKinds (other version): the kinds McJacImportExport's InsertJacquard inserts

        /// <summary>
        /// Imports a given jacquard file.
        /// </summary>
        /// <param name="fileName">The jac file name.</param>
        /// <returns>
        /// A new <see cref="IPatternCollection"/>.
        /// </returns>
        public IPatternCollection ImportJacToPattern([NotNull] string fileName)
        {
            // current project of pattern editor should be replaced with new patterns
            IPatternCollection patternCollection = DependencyInjectionFactory.GetInstance<IMcJacImportExport>().ImportMcJacToPattern(fileName);
            if (patternCollection == null)
            {
                return null;
            }

            // convenience: if single jac file is selected via pattern editor, knit elements should be already immediately available
            IDesignStateData designState = patternCollection.Orders.First().SinglePatterns.First().DesignState;
            // Only the first single pattern of the first order gets its knitting elements
            // inserted. Any other patterns in the collection are returned without them.
            InsertJacKnittingElements(designState);

            return patternCollection;
        }

        /// <summary>
        /// Imports a given jacquard file as element.
        /// </summary>
        /// <param name="fileName">The jac file name.</param>
        /// <returns>
        /// A new <see cref="IPatternElementData"/> element.
        /// </returns>
        public IPatternElementData ImportJacToPatternElement([NotNull] string fileName)
        {
            // A missing file gives null rather than an exception, so callers must check for null.
            if (!File.Exists(fileName))
            {
                return null;
            }

            //first create pattern element data
            IPatternElementData jacPatternElement = DependencyInjectionFactory.GetInstance<IPatternElementData>();
            // ensure the change notification is disabled, otherwise the jac kes are treaded as imported templates, and the template matching is not executed
            var isDataChangeEventEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
            // Change events stay off until the element is fully built and its project modify flag
            // is reset. With them on, the inserted elements count as imported templates and
            // template matching is skipped. The old value is saved first so that it can be
            // restored afterwards rather than forced back to true.
            ApplicationConfiguration.IsDataChangeEventEnabled = false;

            // Templates are loaded before the state exists, because ReadJacquardToState creates
            // the pattern element through the callback below.
            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(jacPatternElement);

            //then create required length
            var state = DependencyInjectionFactory.GetInstance<IMcJacImportExport>().ReadJacquardToState(fileName, (width, height) =>
            {
                // The callback sizes the element from the file's width and height and hands back
                // its state for the reader to fill.
                jacPatternElement.CreatePatternElement(width, height);

                return jacPatternElement.StateData;
            });
            if (state == null)
            {
                ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabled;
                return null;
            }

            // jac state import requires the nadel leck element as default and empty symbol
            jacPatternElement.StateData.DefaultNeedleData.DefaultSymbolIdValue = (SymbolId)2846;
            jacPatternElement.StateData.DefaultNeedleData.DefaultColorIndexFrontValue = new Key16(1);
            jacPatternElement.StateData.DefaultNeedleData.DefaultColorIndexRearValue = new Key16(1);
            jacPatternElement.StateData.DefaultNeedleData.EmptySymbolIdValue = (SymbolId)2846;
            jacPatternElement.StateData.DefaultNeedleData.EmptyColorIndexFrontValue = new Key16(1);
            jacPatternElement.StateData.DefaultNeedleData.EmptyColorIndexRearValue = new Key16(1);

            // Changes are cleared before undo is enabled, so the imported content is the starting
            // point and not a step that can be undone.
            state.ResetChanges();
            state.IsUndoAbility = true;
            jacPatternElement.MetaData.Name = Path.GetFileNameWithoutExtension(fileName);
            jacPatternElement.MetaData.FilePath = fileName;
            ((IKnittingElementBaseData)jacPatternElement).PatternProject.ResetModify();
            // restore the change notification to its former state
            ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabled;

            // convenience: if single jac file is selected via pattern editor, knit elements should be already immediately available
            InsertJacKnittingElements(state);

            return jacPatternElement;
        }

        /// <summary>
        /// Exports the given <see cref="IStateDataBase"/> to jac-file
        /// </summary>
        /// <param name="jacquardState">The jacquard state.</param>
        /// <param name="fileName">The name of the jac-file</param>
        /// <param name="isUncompressed">Describes, if the file is in the new, uncompressed format</param>
        /// <param name="startLine">Describes the start line index in the export file</param>
        /// <param name="stepSize">Describes increase of the row indexes in the export file</param>
        /// <param name="endLine">Describes end line index in the export file</param>
        /// <returns>
        /// True, when the data export was executed successfully
        /// </returns>
        public bool ExportJac([NotNull] IStateDataBase jacquardState, [NotNull] string fileName, bool isUncompressed, int startLine = -1, int stepSize = -1, int endLine = -1)
        {
            // Update Jacquard module dictionary
            DetermineKeKeysFromJacModules(jacquardState);

            int nrOfNeedles = jacquardState.NrOfNeedles;
            int rowMax = jacquardState.NrOfRows;

            int lastind = -1;
            // In the compressed format, a packed row longer than 126 characters is split over
            // several numbered file lines.
            int rowLength = 126;
            bool first = true;

            int initValue = 0;

            StreamWriter sw = new StreamWriter(fileName);
            char[] outbuffer = new char[nrOfNeedles + 1];

            IMcJacBracket p = DependencyInjectionFactory.GetInstance<IMcJacBracket>();
            // Rows are written from the highest index down to 0, so the last state row comes first
            // in the file.
            for (int idy = rowMax - 1; idy >= 0; idy--)
            {
                IRowData currRow = jacquardState.GetRowByIndex(idy);
                SymbolId[] symbolIds = currRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).ToArray();
                
                // Symbol IDs taken from the row are overwritten from the row's KE keys. The
                // exported letters therefore follow the placed modules, not the stored symbols.
                GetSymbolIdsFromKeKeys(currRow, ref symbolIds);

                // A row without a stored number uses -1, which the compressed path raises to one
                // past the last number written (0 for the first row).
                int rowNr = currRow.GetOrDefault<IControlDataJacquardNumber>(ControlDataKind.JacquardNumber).GetWriteable().Number ?? -1;

                // Automatic numbering applies only when both startLine and stepSize are set. For
                // example, startLine 10 and stepSize 5 number the rows 10, 15, 20 and so on, and
                // with endLine 18 every row after 15 gets 18.
                if ((startLine >= 0) && stepSize > 0)
                {
                    // Neue automatische Zeilennummernvergabe
                    if (first)
                    {
                        // This starts one step below startLine, so that the increment below makes
                        // the first row exactly startLine.
                        initValue = startLine - stepSize;
                        first = false;
                    }

                    initValue += stepSize;
                    rowNr = initValue;

                    if ((endLine > 0) && (rowNr > endLine))
                    {
                        rowNr = endLine;
                    }
                }

                for (var n = 0; n < nrOfNeedles; n++)
                {
                    // Each case must match an entry in symbolIdDictionary and idSymbolsDictionary.
                    // Any symbol not listed, including the empty symbol 2846, is written as '.'.
                    switch ((ushort)symbolIds[n])
                    {
                        case 2846:
                            outbuffer[n] = '.';
                            break;
                        case 2865:
                            outbuffer[n] = 'A';
                            break;
                        case 2889:
                            outbuffer[n] = 'Y';
                            break;
                        case 2884:
                            outbuffer[n] = 'T';
                            break;
                        case 2842:
                            outbuffer[n] = '*';
                            break;
                        case 2873:
                            outbuffer[n] = 'I';
                            break;
                        case 2843:
                            outbuffer[n] = '+';
                            break;
                        case 2866:
                            outbuffer[n] = 'B';
                            break;
                        case 2871:
                            outbuffer[n] = 'G';
                            break;
                        case 2872:
                            outbuffer[n] = 'H';
                            break;
                        case 2879:
                            outbuffer[n] = 'O';
                            break;
                        case 2887:
                            outbuffer[n] = 'W';
                            break;
                        case 2890:
                            outbuffer[n] = 'Z';
                            break;
                        case 2869:
                            outbuffer[n] = 'E';
                            break;
                        case 2875:
                            outbuffer[n] = 'K';
                            break;
                        case 2876:
                            outbuffer[n] = 'L';
                            break;
                        case 2877:
                            outbuffer[n] = 'M';
                            break;
                        case 2880:
                            outbuffer[n] = 'P';
                            break;
                        case 2881:
                            outbuffer[n] = 'Q';
                            break;
                        case 2897:
                            outbuffer[n] = 'a';
                            break;
                        case 2921:
                            outbuffer[n] = 'y';
                            break;
                        case 2916:
                            outbuffer[n] = 't';
                            break;
                        case 2905:
                            outbuffer[n] = 'i';
                            break;
                        case 2898:
                            outbuffer[n] = 'b';
                            break;
                        case 2903:
                            outbuffer[n] = 'g';
                            break;
                        case 2904:
                            outbuffer[n] = 'h';
                            break;
                        case 2911:
                            outbuffer[n] = 'o';
                            break;
                        case 2919:
                            outbuffer[n] = 'w';
                            break;
                        case 2922:
                            outbuffer[n] = 'z';
                            break;
                        case 2901:
                            outbuffer[n] = 'e';
                            break;
                        case 2907:
                            outbuffer[n] = 'k';
                            break;
                        case 2908:
                            outbuffer[n] = 'l';
                            break;
                        case 2909:
                            outbuffer[n] = 'm';
                            break;
                        case 2912:
                            outbuffer[n] = 'p';
                            break;
                        case 2913:
                            outbuffer[n] = 'q';
                            break;
                        case 2845:
                            outbuffer[n] = '-';
                            break;
                        case 2861:
                            outbuffer[n] = '=';
                            break;
                        case 2878:
                            outbuffer[n] = 'N';
                            break;
                        case 2883:
                            outbuffer[n] = 'S';
                            break;
                        case 2888:
                            outbuffer[n] = 'X';
                            break;
                        default:
                            outbuffer[n] = '.';
                            break;
                    }
                }

                // Compressed rows are packed with bracket notation by IMcJacBracket before they
                // are written. Uncompressed rows are written one character per needle.
                if (!isUncompressed)
                {
                    // convert row into jac-file format
                    sbyte[] sbyteArray = new sbyte[nrOfNeedles];
                    for (var i = 0; i < nrOfNeedles; i++)
                    {
                        sbyteArray[i] = (sbyte)outbuffer[i];
                        // Only the first nrOfNeedles bytes of the shared outBuffer are cleared.
                        // The loop below reads the packed result up to the first zero byte.
                        outBuffer[i] = 0;
                    }
                    // The packed row is written into the shared 32 KB outBuffer as a
                    // zero-terminated sbyte string.
                    p.M3_JED_klammer_packen_equicon(sbyteArray, outBuffer, nrOfNeedles, 0);

                    string szLine = "";

                    int jacLen = 0;
                    // Reading stops at the first zero byte, or after JAC_BUFFER_SIZE bytes if
                    // there is none.
                    for (var j = 0; j < JAC_BUFFER_SIZE; j++)
                    {
                        if (outBuffer[j] == 0)
                        {
                            break;
                        }

                        szLine += (char)outBuffer[j];
                        jacLen++;
                    }

                    // lineNr can be negative, set lastind then
                    if (rowNr <= lastind)
                    {
                        rowNr = lastind + 1;
                    }

                    // now write to file
                    if (jacLen <= rowLength)
                    {
                        sw.Write(rowNr++.ToString() + " " + szLine + "\n");
                    }
                    else
                    {
                        // Zeilennummern vom Import einbeziehen
                        for (int i = (jacLen / rowLength) + 1, k = 0; k < i; k++)
                        {
                            int first1 = k * rowLength;
                            int count = rowLength;

                            if (k == 0)
                            {
                                // Vorspann
                                string line = szLine.Substring(first1, count);
                                // The first part ends with '$' to mark that the row continues on
                                // the next line.
                                sw.Write(rowNr++.ToString() + " " + line + "$\n");
                            }
                            else if (k == (i - 1))
                            {
                                // letzte Zeile
                                string line = szLine.Substring(first1);
                                // The last part starts with '$' to mark a continuation and takes
                                // the rest of the string.
                                sw.Write(rowNr++.ToString() + " $" + line + "\n");
                            }
                            else
                            {
                                // Folgezeile
                                string line = szLine.Substring(first1, count);
                                // A middle part has '$' on both sides because it both continues
                                // the previous line and is continued on the next.
                                sw.Write(rowNr++.ToString() + " $" + line + "$\n");
                            }
                        }
                    }
                    lastind = rowNr - 1;
                }
                else
                {
                    // new, uncompressed file format (like .BMP), always write one line in one row, possibly split into multiple billions of characters long lines
                    rowLength = int.MaxValue;

                    if (nrOfNeedles <= rowLength)
                    {
                        var line = new string(outbuffer, 0, nrOfNeedles);
                        sw.Write(Math.Max(rowNr, 0) + " " + line + "\n");
                    }
                    else
                    {
                        int lines = (nrOfNeedles / rowLength) + 1;
                        var wholeLine = new string(outbuffer, 0, nrOfNeedles);

                        for (var i = 0; i < lines; i++)
                        {
                            int first1 = i * rowLength;
                            int count = rowLength;
                            if (i == 0)
                            {
                                // Vorspann
                                var line = wholeLine.Substring(first1, count);
                                sw.Write(rowNr++ + " " + line + "$\n");
                            }
                            else if (i == (lines - 1))
                            {
                                // letzte Zeile
                                var line = wholeLine.Substring(first1);
                                sw.Write(rowNr++ + " $" + line + "\n");
                            }
                            else
                            {
                                // Folgezeile
                                var line = wholeLine.Substring(first1, count);
                                sw.Write(rowNr++ + " $" + line + "$\n");
                            }
                        }
                    }
                }
            }

            // The packer's buffers are freed once, after all rows are written, because the same
            // IMcJacBracket instance is used for every row.
            p.M3_JED_Free_equicon_buffers();
            // The writer is closed only on this path. An exception in the loop leaves it open.
            sw.Close();
            return true;
        }

        /// <summary>
        /// Inserts the jacquard know ledge elements to the given jacquard state.
        /// </summary>
        /// <param name="state">The state.</param>
        public void InsertJacKnittingElements(IStateDataBase state)
        {
            if (state == null)
            {
                return;
            }

            // The first pass finds a localized knitting element for every symbol that occurs.
            // symbolKeDictionary is a field, so symbols resolved in an earlier call are not looked
            // up again.
            foreach (IRowData row in state.Rows)
            {
                // all symbols with format CP
                SymbolId[] occurences = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable().Occurrences.ToArray();
                foreach (SymbolId occurence in occurences)
                {
                    // A symbol with no GUID in symbolIdDictionary, or whose element cannot be
                    // loaded, gets no entry.
                    if (!symbolKeDictionary.ContainsKey(occurence))
                    {
                        //check if know ledge element exists for symbol, if yes, insert it into the dictionary
                        if (symbolIdDictionary.TryGetValue(occurence, out Guid keId))
                        {
                            // Do not attach dependencies (DRFUSIONG-191)
                            sharedMethods.GetKeDataFromGuid(keId, out IModuleData ke);

                            if (ke != null)
                            {
                                // Do not localize dependencies; only to avoid preview exceptions (DRFUSIONG-191)
                                localizer.LocalizeKnittingElement(ke, state.PatternProject.ModuleCollection, out IModuleData localizedKe, true);
                                symbolKeDictionary.Add(occurence, localizedKe);
                            }
                        }
                    }
                }
            }

            // The second pass inserts one element for each run of equal symbols in a row. For
            // example, ". . A A A ." gives runs of 2, 3 and 1 needles.
            foreach (IRowData row in state.Rows)
            {
                INeedleDataSymbolIdRw symbolsRw = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                //iterate all needles, insert jac ke if required knowledge element exists
                ushort nCounter = 0;
                while (nCounter < state.NrOfNeedles)
                {
                    SymbolId symbolId = symbolsRw[nCounter];
                    // go forward until element changes
                    ushort nSameSymbols = 0;
                    // The run always counts at least the needle at nCounter, so nSameSymbols is at
                    // least 1 and the outer loop always moves forward.
                    for (ushort i = nCounter; (i < state.NrOfNeedles) && (symbolId == symbolsRw[i]); i++)
                    {
                        nSameSymbols++;
                    }

                    // A symbol without its own element falls back to the element for 2846. The run
                    // is skipped only when that fallback is missing too.
                    if (!symbolKeDictionary.TryGetValue(symbolId, out IModuleData knittingElement)
                        && !symbolKeDictionary.TryGetValue((SymbolId)2846, out knittingElement))
                    {
                        // if symbol is not existing and is also not an empty fraktur symbol, ignore it
                        nCounter += nSameSymbols;
                        continue;
                    }

                    // checks that even more symbols are in that row, that must be handled by this call
                    // call insert method to handle rest
                    ik.IsTechnicMode = false;
                    ik.UseTransparency = false;

                    var leftPremarkOffset = new Position<int>(0, 0);
                    var selectionStart = new Position<int>(nCounter, row.RowIndex);
                    // This inserts the element one row high and nSameSymbols needles wide,
                    // starting at the run's first needle in this row.
                    ik.InsertTo(
                      knittingElement.StateData,
                      state,
                      leftPremarkOffset,
                      selectionStart,
                      1,
                      nSameSymbols,
                      KEInsertDataKinds,
                      false,
                      false,
                      EdgingType.Exact,
                      false);

                    // This jumps past the whole run, so each run gets exactly one insert.
                    nCounter += nSameSymbols;
                }
            }
        }

        /// <summary>
        /// Get all available cutoff, bridging, exchange and lock modules with dedicated kes to
        /// update our jac dictionary of modules and used symbol ids
        /// </summary>
        /// <param name="state">State to get data from</param>
        public void DetermineKeKeysFromJacModules(IStateDataBase state)
        {
            IModuleCollection moduleCollection = state.PatternProject.ModuleCollection;

            // The empty KE key always maps to SymbolId 2846, so needles with no module export as
            // the empty symbol.
            keJacSymbolIdDictionary[KeKey16.Empty] = (SymbolId)2846;

            foreach (IRowData row in state.Rows)
            {
                foreach (KeKey16 keKey16 in row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.ToList())
                {
                    // A key of 0 is treated as no module and gets no entry of its own.
                    if (keKey16.Key != 0)
                    {
                        IRegionizedModuleData module = moduleCollection?.GetRegionizedModule(keKey16);

                        // This skips keys with no resolvable module, or whose module has key 0.
                        if (module == null || module.Key.Key == 0)
                        {
                            continue;
                        }

                        // Several keys can resolve to the same module key, and only the first is
                        // stored.
                        if (keJacSymbolIdDictionary.ContainsKey(module.Key))
                        {
                            continue;
                        }

                        // A module whose Id is not in idSymbolsDictionary is stored as SymbolId
                        // 2846, so it still exports as '.'.
                        keJacSymbolIdDictionary.Add(
                          module.Key,
                          !idSymbolsDictionary.TryGetValue(((IKnittingElementBaseData)module).Id, out SymbolId symbolId)
                              ? (SymbolId)2846
                              : symbolId);
                    }
                }
            }
        }

        /// <summary>
        /// This rewrites symbolId per needle from the row's KE keys and works in runs of equal
        /// keys. The array must hold at least NrOfNeedles entries.
        /// </summary>
        public void GetSymbolIdsFromKeKeys(IRowData row, ref SymbolId[] symbolId)
        {
            if (row == null)
            {
                return;
            }

            IStateDataBase state = row.State;
            IModuleCollection moduleCollection = state.PatternProject.ModuleCollection;
            INeedleDataKeKey symbolsKeKey = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);

            int i = 0;
            while (i < state.NrOfNeedles)
            {
                KeKey16 keKey16 = symbolsKeKey[i];
                int j = i;
                int k = 0;
                // Runs are grouped by the raw Key value. The loop always counts at least the first
                // needle, so k is at least 1 and i always moves forward.
                while ((j < state.NrOfNeedles) && (keKey16.Key == symbolsKeKey[j].Key))
                {
                    k++;
                    j++;
                }

                IRegionizedModuleData module = moduleCollection?.GetRegionizedModule(keKey16);

                // Needles with no module, or with a key-0 module, become the empty symbol 2846.
                if (module == null || module.Key.Key == 0)
                {
                    for (j = i; (j < (i + k)) && (j < state.NrOfNeedles); j++)
                    {
                        symbolId[j] = (SymbolId)2846;
                    }
                }
                else
                {
                    // A module whose Id has a known jac symbol gets that symbol on every needle of
                    // the run. Any other module gets 2846.
                    if (idSymbolsDictionary.TryGetValue(((IKnittingElementBaseData)module).Id, out SymbolId symbolIdEntry))
                    {
                        for (j = i; (j < (i + k)) && (j < state.NrOfNeedles); j++)
                        {
                            symbolId[j] = symbolIdEntry;
                        }
                    }
                    else
                    {
                        for (j = i; (j < (i + k)) && (j < state.NrOfNeedles); j++)
                        {
                            symbolId[j] = (SymbolId)2846;
                        }
                    }
                }

                i += k;
            }
        }
    }
}
