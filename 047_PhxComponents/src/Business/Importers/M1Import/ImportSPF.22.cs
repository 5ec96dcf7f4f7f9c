/*
 * Turns one row of a precondition module into rows of the visual pattern, trims transparent edge
 * columns from imported precondition modules, and copies pattern elements whose descriptions carry
 * a tab-separated marker into the local repository depot. AddPreconditionModuleWithKeInsert reads
 * the module-color and needle-search arrays at one Y index, reshapes both in step, then hands them
 * to AddPreconditionModuleSearchRow and AddModulesFromPreconditionRowWithKeInsert, which share the
 * visual row number by reference. TrimAllPreconditionModules walks
 * listImportedKnittingElementMetaData and resizes the modules found through currentStateData,
 * keeping each entry's sizeX in line. For the repository copy,
 * ParseModuleDescriptionCopy2DbMagicValue splits a description into a folder path and a cleaned
 * text, which CopyPatternElement2Db uses to find or create folders and store the element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Business.Localizing;
using Phx.Components.Infrastructure;
// other program: using VisionHost.Dlg; (no type of it is named here)
// other program: using SPPIF04a;
using System.Xml.Serialization;
// other program: using CCD;
using System.Windows;

namespace Phx.Components.Business.Importers.M1Import
{
	public partial class ImportSPF : IImportSPF
	{
        #region  regrouping/ position pattern

        /// <summary>
        /// insert an transparent column at insertPosX and mark it as precondition
        /// due to fuctional dependency transparent insert must be added with the color of the precondion module. So the color of the outer most module modules are colored accordingly.
        /// ordering
        ///  1 - Modules
        ///  2 - NeedleSearch if (addNeedleSearchRow) 
        ///  3 - Precondition marks
        /// </summary>

        /// removeColsAtLeft + removeColsAtRight trim the KE form left/eright 
        private bool AddPreconditionModuleWithKeInsert(int preconditionModuleYPos,int insertPosX, int visualRowNumber, int insertPosYInVisualRow, IModuleData preconditionKe, int nrOfNeedles, ref int maxUsedVisualRowNumber, NeedleRangeMark needleRangeMark, int additionalTransparendPositionsAtLeft, int additionalTransparendPositionsAtRight, int removeColsAtLeft, int removeColsAtRight,  bool addNeedleSearchRow = true, bool ignoreModuleColor=true)
        {
            // A missing module gives false without touching the pattern or maxUsedVisualRowNumber.
            if (preconditionKe==null)
            {
                return false;
            }
            // Negative padding and removal counts are treated as zero, so callers can pass
            // differences without checking their sign.
            additionalTransparendPositionsAtLeft = additionalTransparendPositionsAtLeft > 0 ? additionalTransparendPositionsAtLeft: 0;
            additionalTransparendPositionsAtRight = additionalTransparendPositionsAtRight > 0 ? additionalTransparendPositionsAtRight : 0;
            removeColsAtLeft = removeColsAtLeft > 0 ? removeColsAtLeft : 0;
            removeColsAtRight = removeColsAtRight > 0 ? removeColsAtRight : 0;

            // An index past the module's last row yields false; only rows that exist can be
            // copied.
            if (preconditionModuleYPos < preconditionKe.StateData.NrOfRows)
            {
                // The module-color and needle-search arrays come from the same row and are cut and
                // padded together below, so one index points to the same needle in both.
                var preconditionRow = preconditionKe.StateData.GetRowByIndex(preconditionModuleYPos);
                
                //set to uncolored transparent
                Key16[] row_Modules=preconditionRow.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ModuleColorIndex).ToArray();
                Key16[] row_needleSearch = preconditionRow.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.NeedleSearch).ToArray();

                // Edge trimming runs only when some padding or removal is requested; otherwise the
                // row is inserted as stored, empty edges included.
                if (additionalTransparendPositionsAtLeft > 0 || additionalTransparendPositionsAtRight > 0 || removeColsAtLeft > 0 || removeColsAtRight > 0)
                {
                    // Drops trailing entries whose key is Key16.Empty's key or 65535, taking the
                    // matching needle-search entry each time; the loop stops on the first other
                    // key or an empty array.
                    while (row_Modules.Count() > 0 && (row_Modules[row_Modules.Count() - 1].Key == Key16.Empty.Key || row_Modules[row_Modules.Count() - 1].Key == 65535))
                    {
                        row_Modules = row_Modules.ToList().GetRange(0, row_Modules.Count() - 1).ToArray();
                        row_needleSearch = row_needleSearch.ToList().GetRange(0, row_needleSearch.Count() - 1).ToArray();
                    }
                    // Leading entries of the same kind are dropped and insertPosX moves right by
                    // one for each, so the remaining columns land on the same needles as before.
                    // Example: [E, E, A, B] at insertPosX 5 becomes [A, B] at insertPosX 7.
                    while (row_Modules.Count() > 0 && (row_Modules[0].Key == Key16.Empty.Key || row_Modules[0].Key == 65535))
                    {
                        row_Modules = row_Modules.ToList().GetRange(1, row_Modules.Count() - 1).ToArray();
                        row_needleSearch = row_needleSearch.ToList().GetRange(1, row_needleSearch.Count() - 1).ToArray();
                        insertPosX++;
                    }

                    // The right-side removal count is capped at the row length, so a count that is
                    // too large empties the row instead of failing in GetRange.
                    if (removeColsAtRight > 0 && row_Modules.Count() > 0)
                    {
                        removeColsAtRight = removeColsAtRight > row_Modules.Count() ? row_Modules.Count() : removeColsAtRight;
                        int new_size = row_Modules.Count()-removeColsAtRight;
                        row_Modules = row_Modules.ToList().GetRange(0, new_size).ToArray();
                        row_needleSearch = row_needleSearch.ToList().GetRange(0, new_size).ToArray();
                    }
                    // Left removal runs after the right cut and takes columns from the start;
                    // insertPosX is not moved here, so the kept columns are placed that many
                    // needles further left.
                    if (removeColsAtLeft > 0 && row_Modules.Count() > 0)
                    {
                        removeColsAtLeft = removeColsAtLeft > row_Modules.Count() ? row_Modules.Count() : removeColsAtLeft;
                        int new_size = row_Modules.Count() - removeColsAtLeft;
                        row_Modules = row_Modules.ToList().GetRange(removeColsAtLeft, new_size).ToArray();
                        row_needleSearch = row_needleSearch.ToList().GetRange(removeColsAtLeft, new_size).ToArray();
                    }

                    // Each left padding column uses the transparent dummy module's unflagged key
                    // with needle-search value 1; the padded block starts at insertPosX, ahead of
                    // the kept columns.
                    if (additionalTransparendPositionsAtLeft > 0)
                    {
                        Key16[] prepend_needleSearch = new Key16[additionalTransparendPositionsAtLeft];
                        Key16[] prepend_modules = new Key16[additionalTransparendPositionsAtLeft];
                        for (int i = 0; i < additionalTransparendPositionsAtLeft; i++)
                        {
                            prepend_modules[i] = dummyModuleDataTransparent.Key.UnFlaggedKey;
                            prepend_needleSearch[i] = (Key16)1;
                        }
                        row_Modules = prepend_modules.ToArray().Concat(row_Modules).ToArray();
                        row_needleSearch = prepend_needleSearch.ToArray().Concat(row_needleSearch).ToArray();
                    }
                    // Right padding mirrors the left. Trace: [E, E, A, B, C, E] at insertPosX 5,
                    // with one column removed at the right and one added at the left, becomes [T,
                    // A, B] placed from needle 7, T being the transparent key.
                    if (additionalTransparendPositionsAtRight > 0)
                    {
                        Key16[] append_needleSearch = new Key16[additionalTransparendPositionsAtRight];
                        Key16[] append_modules = new Key16[additionalTransparendPositionsAtRight];
                        for (int i = 0; i < additionalTransparendPositionsAtRight; i++)
                        {
                            append_modules[i] = dummyModuleDataTransparent.Key.UnFlaggedKey;
                            append_needleSearch[i] = (Key16)1;
                        }
                        row_Modules = row_Modules.ToArray().Concat(append_modules).ToArray();
                        row_needleSearch = row_needleSearch.ToArray().Concat(append_needleSearch).ToArray();
                    }
                }

                // An empty row here means trimming or removal consumed every column and no padding
                // was asked for; nothing is inserted and the result is false.
                if (row_Modules.Count() == 0)
                {
                    return false;
                }

                // The last argument is the count of needles right of the row's end: 100 needles,
                // insertPosX 10 and a 20-column row give 70. The search row call comes first and
                // updates visualRowNumber by reference, so the module call below starts from where
                // it left the counter.
                if (addNeedleSearchRow)
                {
                    // add a row for needle search at visualRowNumber position 
                    AddPreconditionModuleSearchRow(ref visualRowNumber, row_Modules, row_needleSearch, insertPosX, nrOfNeedles - (insertPosX + row_Modules.Length ), null);
                }

                // take modules from selected yPosition=preconditionModuleYPos of precondition module and add them @ visualRowNumber+1 to SPFile.md
                AddModulesFromPreconditionRowWithKeInsert(ref visualRowNumber, row_Modules, row_needleSearch, insertPosX, nrOfNeedles - (insertPosX + row_Modules.Length), needleRangeMark, insertPosYInVisualRow, ignoreModuleColor, false);

                // maxUsedVisualRowNumber only ever grows, so over repeated calls it holds the
                // furthest visual row any insert reached.
                if (visualRowNumber > maxUsedVisualRowNumber)
                {
                    maxUsedVisualRowNumber = visualRowNumber;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Takes one signed padding count: a negative value appends that many transparent columns
        /// at the right, a positive one prepends them at the left, and zero skips edge trimming.
        /// Unlike the method above, an emptied row is still passed to the insert calls.
        /// </summary>
        private bool AddPreconditionModuleWithKeInsert_obsolete(int preconditionModuleYPos, int insertPosX, int visualRowNumber, int insertPosYInVisualRow, IModuleData preconditionKe, int addAdditiuonalTransparendPositions, int nrOfNeedles, ref int maxUsedVisualRowNumber, NeedleRangeMark needleRangeMark, bool addNeedleSearchRow = true, bool ignoreModuleColor = true)
        {
            if (preconditionKe == null)
            {
                return false;
            }

            if (preconditionModuleYPos < preconditionKe.StateData.NrOfRows)
            {
                var preconditionRow = preconditionKe.StateData.GetRowByIndex(preconditionModuleYPos);

                
                //set to uncolored transparent
                Key16[] row_Modules=preconditionRow.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ModuleColorIndex).ToArray();
                Key16[] row_needleSearch = preconditionRow.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.NeedleSearch).ToArray(); ;
                // Edge trimming here depends on a nonzero padding count and follows the same trim
                // rules and insertPosX shift as above.
                if (addAdditiuonalTransparendPositions != 0)
                {
                    while (row_Modules.Count() > 0 && (row_Modules[row_Modules.Count() - 1].Key == Key16.Empty.Key || row_Modules[row_Modules.Count() - 1].Key == 65535))
                    {
                        row_Modules = row_Modules.ToList().GetRange(0, row_Modules.Count() - 1).ToArray();
                        row_needleSearch = row_needleSearch.ToList().GetRange(0, row_needleSearch.Count() - 1).ToArray();
                    }
                    while (row_Modules.Count() > 0 && (row_Modules[0].Key == Key16.Empty.Key || row_Modules[0].Key == 65535))
                    {
                        row_Modules = row_Modules.ToList().GetRange(1, row_Modules.Count() - 1).ToArray();
                        row_needleSearch = row_needleSearch.ToList().GetRange(1, row_needleSearch.Count() - 1).ToArray();
                        insertPosX++;
                    }

                    // Math.Abs turns a count of -3 into three padding columns, which the sign
                    // check below places on the right.
                    Key16[] dummy_Modules_nt = new Key16[System.Math.Abs(addAdditiuonalTransparendPositions)];
                    Key16[] dummy_needleSearch_nt = new Key16[System.Math.Abs(addAdditiuonalTransparendPositions)];
                    for (int ii = 0; ii < System.Math.Abs(addAdditiuonalTransparendPositions); ii++)
                    {
                        dummy_needleSearch_nt[ii] = (Key16)1;
                        dummy_Modules_nt[ii] = dummyModuleDataTransparent.Key.UnFlaggedKey;
                    }

                    if (addAdditiuonalTransparendPositions < 0)
                    {
                        row_Modules = row_Modules.ToArray().Concat(dummy_Modules_nt).ToArray();
                        row_needleSearch = row_needleSearch.ToArray().Concat(dummy_needleSearch_nt).ToArray();
                    }
                    else if (addAdditiuonalTransparendPositions > 0)
                    {
                        row_Modules = dummy_Modules_nt.ToArray().Concat(row_Modules).ToArray();
                        row_needleSearch = dummy_needleSearch_nt.ToArray().Concat(row_needleSearch).ToArray();
                    }
                }

                if (addNeedleSearchRow)
                {
                    // add a row for needle search at visualRowNumber position 
                    AddPreconditionModuleSearchRow(ref visualRowNumber, row_Modules, row_needleSearch, insertPosX, nrOfNeedles - (insertPosX + row_Modules.Length ), null);
                }

                // take modules from selected yPosition=preconditionModuleYPos of precondition module and add them @ visualRowNumber+1 to SPFile.md
                AddModulesFromPreconditionRowWithKeInsert(ref visualRowNumber, row_Modules, row_needleSearch, insertPosX, nrOfNeedles - (insertPosX + row_Modules.Length), needleRangeMark, insertPosYInVisualRow, ignoreModuleColor,false);

                if (visualRowNumber > maxUsedVisualRowNumber)
                {
                    maxUsedVisualRowNumber = visualRowNumber;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// a) Precondition modules are KnittingElements wich store infrmation wich postion must be activate to get the desired outcome
        /// b) Due the dependency wich postion is required modul should have same size as the most outer module
        /// c) To enforce this dependency we request all preconditions to have transparen leading/following columnns such that they have the same size as the module on teh outer most pattern layer + the transparent pre/follow cols.
        /// This is done for perfomace reasons
        /// d) In some case the precondition would remove theses colmuns automatically
        /// e) To enforce these colmns should not be added again and again (which would add a column on oevery regroup operation) we use this method to trim all precondition modules added bdy this fuinktion
        /// 
        /// And therefor remove theses cols
        /// </summary>
        private void TrimAllPreconditionModules()
        {
            // Modules are looked up through the presenter of the current pattern state, so the
            // trim works on the modules placed in the pattern.
            var moduleMangger = currentStateData.FindModulesDataPresenter();

            // Only entries flagged as precondition modules are trimmed; other imported elements
            // keep their width.
            foreach (var IM in listImportedKnittingElementMetaData)
            {
                ImportedKnittingElementMetaData IM_meta = IM.Value;

                if (IM_meta.isPreconditionModule)
                {
                    var KE = moduleMangger.GetModuleRegionHost(IM_meta.keyInPattern.UnFlaggedKey);
                    var M = KE.Module;

                    // The helper's count of transparent precondition columns at the left sets how
                    // many needles are cut from the front.
                    int cnt_colTrimp_left = ImportExtensionFuctions.GetCountOfTransparentPreconditionColsAtLeft(M);


                    // When every needle counts as transparent the count is lowered by one so a
                    // one-needle module remains. Example: 10 needles all transparent lose 9 at the
                    // left; the right check then sees one needle, lowers its count to 0 and
                    // removes nothing.
                    if (cnt_colTrimp_left == M.StateData.NrOfNeedles)
                    {
                        cnt_colTrimp_left--;
                    }
                    if (cnt_colTrimp_left > 0)
                    {
                        // sizeX follows the new needle count after each cut so the metadata
                        // matches the module. Example: 10 needles with 2 transparent at the left
                        // leave 8 and set sizeX to 8.
                        M.StateData.RemoveNeedles(0, cnt_colTrimp_left, false);
                        IM_meta.sizeX = (ushort)M.StateData.NrOfNeedles;
                    }

                    int cnt_colTrimp_right = ImportExtensionFuctions.GetCountOfTransparentPreconditionColsAtRight(M);
                    if (cnt_colTrimp_right == M.StateData.NrOfNeedles)
                    {
                        cnt_colTrimp_right--;
                    }
                    if (cnt_colTrimp_right > 0)
                    {
                        // The right cut starts at NrOfNeedles minus the count, measured after the
                        // left cut already shrank the module.
                        M.StateData.RemoveNeedles(M.StateData.NrOfNeedles - cnt_colTrimp_right, cnt_colTrimp_right, false);
                        IM_meta.sizeX = (ushort)M.StateData.NrOfNeedles;
                    }
                }
            }
        }

        /// <summary>
        /// Detection only: with bParse false neither out value is filled in.
        /// </summary>
        internal bool ModuleDescriptionContainsCopy2DbMagicValue(string sDescription)
        {
            string[] aDbPathParams = null;
            string sPatchedDescription;

            return ParseModuleDescriptionCopy2DbMagicValue(sDescription, false, out sPatchedDescription, out aDbPathParams);
        }

        /// <summary>
        /// Returns true when a tab-separated field equals the marker. With bParse true it also
        /// fills aDbPath with "_import_" followed by the fields after the last marker, and
        /// sPatchedDescription with the fields before it.
        /// </summary>
        internal bool ParseModuleDescriptionCopy2DbMagicValue(string sDescription,bool bParse, out string sPatchedDescription, out string[] aDbPath)
        {
            aDbPath = null;
            sPatchedDescription = "";
            // Descriptions under seven characters, or lacking a tab directly before the marker,
            // fail fast.
            if (sDescription.Length < 7 || !sDescription.Contains( "\t"+ BATCH_EXPORT_COPY_2_DB_MAGIC_STRING))
            {
                return false;
            }

            var PARAMS = sDescription.Split('\t');
            if (PARAMS.Length < 2)
            {
                return false;
            }


            // Scanning from the end picks the last field equal to the marker; index 0 is never
            // tested, since the marker must follow a tab.
            for (int i = PARAMS.Length - 1; i > 0; i--)
            {
                if (PARAMS[i] == BATCH_EXPORT_COPY_2_DB_MAGIC_STRING)
                {
                    if (bParse)
                    {
                        // Example: fields [Note, Extra, marker, Knits, Base] give i = 2 and a
                        // three-entry path: _import_, Knits, Base. With no fields after the marker
                        // the path holds _import_ alone.
                        int countOfElementsIdPatch = PARAMS.Length - i;
                        aDbPath = new string[countOfElementsIdPatch];
                        aDbPath[0] = "_import_";

                        PARAMS.Skip(i + 1).ToArray().CopyTo(aDbPath, 1);
                        // Fields before the marker are joined without a separator, so the tabs
                        // between them vanish; a field holding the pseudo-container marker is cut
                        // at that marker and gets a trailing space. Example: Note and Extra give
                        // NoteExtra.
                        for (int ii = 0; ii < i; ii++)
                        {
                            string val = PARAMS[ii];
                            if (val.Contains(BATCH_EXPORT_PSEUDO_CONTAINER_CHILD_COPY_2_DB_MAGIC_STRING))
                            {
                                val = val.Substring(0, val.IndexOf(BATCH_EXPORT_PSEUDO_CONTAINER_CHILD_COPY_2_DB_MAGIC_STRING)) + " ";
                            }
                            sPatchedDescription += val;
                        }
                        // Trim removes the space left by a cut last field and any outer
                        // whitespace.
                        sPatchedDescription = sPatchedDescription.Trim();
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Copies pe into the local depot folder named in its description and returns true only
        /// when the final add reports Ok.
        /// </summary>
        internal bool CopyPatternElement2Db(IPatternElementData pe, bool bKeepM1plusGuid=true)
        {
            string[] pathToAdd = null;
            string sPatchedDescription = null;

            // Elements without the marker are not copied.
            if (!ParseModuleDescriptionCopy2DbMagicValue(pe.MetaData.Description,true,out sPatchedDescription, out pathToAdd))
            {
                return false;
            }
            // A one-entry path means the marker was the last field, so no folder below _import_
            // was named and nothing is copied.
            if (pathToAdd.Length < 2)
            {
                return false; //sanity check
            }

            var repp = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();

            IRepositoryDirectory exportFolder = repp.LocalDepotRoot;                
            
            // Starting at the depot root, each path entry is matched by name among the current
            // folder's subfolders; the first match is entered, otherwise a folder with a fresh
            // Guid is added and named, and exportFolder becomes the folder AddDirectory hands
            // back. Only missing parts of a path like _import_/Knits/Base are created.
            for (var iPath = 0; iPath < pathToAdd.Length; iPath++)
            {
                bool bPathExists = false;
                foreach (var dir in exportFolder.Directories)
                {
                    if (dir!=null && dir.Name == pathToAdd[iPath])
                    {
                        bPathExists = true;
                        exportFolder = dir;
                        break; 
                    }
                }
                if (!bPathExists)
                {
                    Guid newGuid = Guid.NewGuid();
                    exportFolder.AddDirectory(newGuid, out exportFolder);
                    exportFolder.SetName(pathToAdd[iPath]);
                }
            }

            
            // The renaming, description and identity changes below are applied to peC, the element
            // returned by ExportPatternElement.
            var delocer = DependencyInjectionFactory.GetInstance<IDelocalizer>();
            IPatternElementData peC;
            delocer.ExportPatternElement(pe, out peC);

            // A leading "!!" or "L_" is stripped from names longer than two characters, e.g.
            // "!!Rib" becomes "Rib".
            if (peC.MetaData.Name.Length > 2)
            {
                if (
                        (peC.MetaData.Name[0] == '!' && peC.MetaData.Name[1] == '!')
                        ||
                        (peC.MetaData.Name[0] == 'L' && peC.MetaData.Name[1] == '_')
                    )
                {
                    peC.MetaData.Name = peC.MetaData.Name.Substring(2);
                }
            }
            // The cleaned description replaces the marker-bearing one, so the stored copy no
            // longer carries the marker and path fields.
            peC.MetaData.Description = sPatchedDescription;
            peC.MetaData.PatchModificationHistoryForDBImportFromM1Plus();

            // With bKeepM1plusGuid false the copy is given a fresh Guid through ChangeIdentity
            // instead of keeping its own.
            if (!bKeepM1plusGuid)
            {
                peC.ChangeIdentity(false, Guid.NewGuid());
            }


            // The global ApplicationKind is set to Cps only for the AddPatternElement call and
            // restored right after, so other code sees the previous kind again.
            var lastAppKind = Phx.Components.Infrastructure.ApplicationSettings.ApplicationKind;
            Phx.Components.Infrastructure.ApplicationSettings.ApplicationKind = ApplicationKind.Cps; //default db import behavior is used
            var res = exportFolder.AddPatternElement(peC);
            Phx.Components.Infrastructure.ApplicationSettings.ApplicationKind = lastAppKind;

            // On a Guid clash the existing item decides the handling, and a second add is tried
            // afterwards in both branches.
            if (res == RepositoryProviderResult.GuidAlreadyExists)
            {
                var preExisting = (IRepositoryPatternElement)repp.GetItem(peC.Id);
                if (preExisting != null)
                {
                    // A non-firmware item is moved aside: a clone with a new Guid and a name
                    // suffix holding that Guid is added in the same folder, then the original is
                    // removed; if that removal fails, the clone is removed again so no duplicate
                    // stays.
                    if (!preExisting.IsFirmware)
                    {
                        Guid newGuid = Guid.NewGuid();
                        IRepositoryDirectory pracentDir = repp.GetItem(peC.Id).Directory;
                        if (pracentDir != null)
                        {
                            var alt = preExisting.PatternElementData.PhxClone();
                            alt.ChangeIdentity(false, newGuid);
                            alt.MetaData.Name += "__CopyWithNewGuid_" + newGuid.ToString();

                            var altRes = pracentDir.AddPatternElement(alt);
                            if (altRes == RepositoryProviderResult.Ok)
                            {
                                var resRemoveOrg = repp.GetItem(peC.Id).Remove();
                                if (resRemoveOrg != RepositoryProviderResult.Ok)
                                {
                                    repp.GetItem(alt.Id).Remove();
                                }
                            }
                        }
                    }
                    else
                    {
                        // A firmware item is left in place; the incoming copy is renamed with a
                        // conflict suffix and its identity changed before the retry.
                        peC.MetaData.Name = peC.MetaData.Name + "__FirmwareConflict_GuidChanged";
                        peC.ChangeIdentity(false, Guid.Empty);
                    }
                }

                // The retry repeats the ApplicationKind switch, and its result alone decides the
                // return value.
                lastAppKind = Phx.Components.Infrastructure.ApplicationSettings.ApplicationKind;
                Phx.Components.Infrastructure.ApplicationSettings.ApplicationKind = ApplicationKind.Cps; //default db import behavior is used
                res = exportFolder.AddPatternElement(peC);
                Phx.Components.Infrastructure.ApplicationSettings.ApplicationKind = lastAppKind;

            }

            // Only Ok from the last add counts as success; GuidAlreadyExists or any other result
            // gives false.
            return res == RepositoryProviderResult.Ok;
        }
        #endregion
    }
}
