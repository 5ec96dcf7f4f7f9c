/*
 * Produces a left-right mirrored copy of a single pattern and then brings everything the copy
 * refers to into line with the mirror: color and module arrangements, drawings, pattern elements,
 * shape fill references, form marks, yarn carrier tables and yarn carrier state rows. Mirror
 * drives the sequence; once Init has returned the new pattern, each Handle step walks the target
 * design state rows or the source's used table keys and re-points keys to mirrored clones that it
 * adds to the project collections. Needle data is reversed per row, yarn carrier colors are
 * remapped by base position, and plating colors are rebuilt around the remapped carrier colors.
 * Two maps shared by all steps, platingSubstColors and mirroredPatternElementKeys, let a plating
 * color or pattern element met again reuse the substitute already made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Phx.Translation;

namespace Phx.Components.Business
{
    /// <summary>
    /// The fields used throughout (source and target design state, pattern project, module
    /// collection, isChangeYcColors and the two substitution maps) come from
    /// SinglePatternMirroringBase. Mirror reaches every other step only after Init has returned a
    /// non-null result.
    /// </summary>
    internal class SinglePatternMirroringFullContent : SinglePatternMirroringBase
    {
        /// <summary>
        /// Spiegelt den übergebenen Originalschnitt.
        /// </summary>
        /// <param name="originalSinglePattern">Originalschnitt</param>
        public ISinglePatternData Mirror([NotNull] ISinglePatternData originalSinglePattern)
        {
            // A null result from Init ends the call with null before any handler runs, so no
            // arrangement, drawing or table entry is added in that case.
            var returnValue = Init(originalSinglePattern);
            if (returnValue == null)
            {
                return null;
            }

            // Runs before the handlers below, which read and rewrite CA and MA keys in the rows of
            // targetDesignState.
            this.MirrorDesignState();

            HandleColorArrangements();
            HandleModuleArrangements();
            HandleSingleShapes();

            HandleRasterForm();
            HandleYcGroundPositions();

            HandleYci();
            HandleYdi();
            HandleVci();

            // The handlers above replace keys in rows and add table entries, so the used
            // information is refreshed only after all of them and before the jacquard check reads
            // the target state.
            targetDesignState.UpdateUsedInformation();

            // isAnyJacquard is only read here; when it is set, the net and stripe twill jacquards
            // of the finished target state are checked and updated through the injected
            // ICreateDesignJacquard.
            if (isAnyJacquard)
            {
                var jacquardBusiness = DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>();
                jacquardBusiness.CheckAndUpdateAllNetAndStripeTwillJacquardsInState(targetDesignState, false);
            }

            return returnValue;
        }

        /// <summary>
        /// For every target row with a color arrangement, swaps the arrangement key for the key of
        /// a mirrored clone added to the source project's collection. caChangedKeys maps each
        /// original key to its clone, so rows sharing an arrangement share one clone: if rows 1 and
        /// 5 both use key 7, row 1 creates clone 12 and row 5 is only re-pointed to 12. Rows with
        /// default CA data, a null key or a key without an arrangement in the collection keep their
        /// old key.
        /// </summary>
        private void HandleColorArrangements()
        {
            var sourceCaCollection = sourceDesignState.PatternProject.ColorArrangementCollection;

            var caChangedKeys = new Dictionary<Key16, Key16>();
            var tableColor = patternProject.TableColor;
            foreach (var row in targetDesignState.Rows)
            {
                if (row.IsDefault(ControlDataKind.CA))
                {
                    continue;
                }

                var caData = row.GetOrDefault<IControlDataCA>(ControlDataKind.CA).GetWriteable();

                if (caData.Key == null)
                {
                    continue;
                }

                var key = caData.Key.Value;

                // A key already handled in an earlier row is re-pointed to the clone made then,
                // without cloning or mirroring again.
                if (caChangedKeys.TryGetValue(key, out var handledKey))
                {
                    caData.SetKey(handledKey);
                    row.Set(ControlDataKind.CA, caData);
                    continue;
                }

                var colorArrangement = sourceCaCollection.GetColorArrangement(caData.Key.Value)?.PhxClone();
                if (colorArrangement == null)
                {
                    continue;
                }

                colorArrangement.ChangeIdentity();
                // The " <>" suffix after the translated name marks mirrored copies; module
                // arrangements and drawings get the same suffix, pattern elements get it on their
                // untranslated name.
                colorArrangement.MetaData.Name = TranslationManager.GetTextByGID(colorArrangement.MetaData.Name) + " <>";

                colorArrangement.Key = sourceCaCollection.GetNextFreeKey();
                var caMirroring = DependencyInjectionFactory.GetInstance<ICAMirroring>();
                caMirroring.MirrorOverVerticalAxis(colorArrangement);

                // Yarn carrier colors inside the arrangement are remapped only when
                // isChangeYcColors is set and the arrangement's used information lists at least
                // one yarn carrier color; otherwise only the axis mirroring above is applied, and
                // plating colors are left as they are too.
                if (isChangeYcColors)
                {
                    var caStateData = colorArrangement.StateData;

                    if (caStateData.UsedInformation.GetUsedTableKeys(TableKind.Color).Any(color => color.GetTableColorType() == TableColorTypes.YarnCarrierColor))
                    {
                        foreach (var caRow in caStateData.Rows)
                        {
                            // Rewrites one color layer of a CA row: yarn carrier colors go to
                            // their partner from GetMirroredYcKey, plating colors to the
                            // substitute from GetPlatingSubstKey, and the layer is written back
                            // with caRow.Set. Colors for which Key16.Empty comes back keep their
                            // positions unchanged.
                            void Replace(NeedleDataKind needleDataKind)
                            {
                                var colorNeedleData = caRow.GetOrDefault<INeedleDataColorIndex>(needleDataKind).GetWriteable();

                                var ycOccurrences = colorNeedleData.Occurrences.Where(color => color.GetTableColorType() == TableColorTypes.YarnCarrierColor).ToArray();
                                if (ycOccurrences.Length > 0)
                                {
                                    // Marks positions already rewritten so a later occurrence
                                    // cannot rewrite them again. Example: occurrences A and B
                                    // where A mirrors to B and B to A; the pass for A turns
                                    // positions holding A into B, and without the marks the pass
                                    // for B would turn those same positions back into A.
                                    var isHandledPosition = new bool[colorNeedleData.Length];
                                    foreach (var ycColor in ycOccurrences)
                                    {
                                        Key16 newKey = GetMirroredYcKey(ycColor);
                                        if (newKey.Key != Key16.Empty.Key)
                                        {
                                            for (var eachPosition = 0; eachPosition < colorNeedleData.Length; eachPosition++)
                                            {
                                                if (colorNeedleData[eachPosition].Key == ycColor.Key &&
                                                    !isHandledPosition[eachPosition])
                                                {
                                                    colorNeedleData[eachPosition] = newKey;
                                                    isHandledPosition[eachPosition] = true;
                                                }
                                            }
                                        }
                                    }
                                }

                                // Plating occurrences are collected after the yarn carrier pass
                                // has changed the layer, and the plating pass uses its own marker
                                // array, so the two passes cannot block each other's positions.
                                var platingOccurrences = colorNeedleData.Occurrences.Where(color => color.GetTableColorType() == TableColorTypes.PlatingColor).ToArray();
                                if (platingOccurrences.Length > 0 && isChangeYcColors)
                                {
                                    var isHandledPosition = new bool[colorNeedleData.Length];
                                    foreach (var platingColor in platingOccurrences)
                                    {
                                        Key16 newKey;
                                        // platingSubstColors holds each plating color's
                                        // substitute, including Key16.Empty for colors with
                                        // nothing to change, so GetPlatingSubstKey builds a
                                        // substitute at most once per plating color.
                                        if (!platingSubstColors.ContainsKey(platingColor))
                                        {
                                            newKey = this.GetPlatingSubstKey(platingColor);
                                        }
                                        else
                                        {
                                            newKey = platingSubstColors[platingColor];
                                        }

                                        if (newKey.Key != Key16.Empty.Key)
                                        {
                                            for (var eachPosition = 0; eachPosition < colorNeedleData.Length; eachPosition++)
                                            {
                                                if (colorNeedleData[eachPosition].Key == platingColor.Key &&
                                                    !isHandledPosition[eachPosition])
                                                {
                                                    colorNeedleData[eachPosition] = newKey;
                                                    isHandledPosition[eachPosition] = true;
                                                }
                                            }
                                        }
                                    }
                                }

                                caRow.Set(needleDataKind, colorNeedleData);
                            }

                            // Only the two color yarn layers are rewritten, and only when the row
                            // holds non-default data for them.
                            if (!caRow.IsDefault(NeedleDataKind.ColorYarn0))
                            {
                                Replace(NeedleDataKind.ColorYarn0);
                            }

                            if (!caRow.IsDefault(NeedleDataKind.ColorYarn1))
                            {
                                Replace(NeedleDataKind.ColorYarn1);
                            }
                        }
                    }
                }

                // The row is re-pointed and the mapping recorded in the same pass, so later rows
                // using the same original key take the shortcut above.
                caData.SetKey(colorArrangement.Key);
                row.Set(ControlDataKind.CA, caData);

                caChangedKeys.Add(key, colorArrangement.Key);
                sourceCaCollection.AddColorArrangement(colorArrangement);
            }
        }

        /// <summary>
        /// Builds the replacement map for regionized module keys: only keys whose module type is
        /// DrawingModule get an entry, mapped to whatever MirrorDrawingModule returns, which is
        /// KeKey16.Empty when the drawing host or module is missing. Keys of other module types get
        /// no entry.
        /// </summary>
        protected override void PrepareDrawingModules(
            HashSet<KeKey16> usedRegionizedKeysOfModules,
            out Dictionary<KeKey16, KeKey16> replaceRegionModuleKeys)
        {
            replaceRegionModuleKeys = new Dictionary<KeKey16, KeKey16>();
            foreach (var key in usedRegionizedKeysOfModules.Where(key => moduleCollectionOfProject.GetModuleType(key) == ModuleTypes.DrawingModule))
            {
                if (!replaceRegionModuleKeys.ContainsKey(key))
                {
                    replaceRegionModuleKeys.Add(key, MirrorDrawingModule(key));
                }
            }
        }

        /// <summary>
        /// Returns the key of the mirrored region of a drawing, creating the region when needed.
        /// The flagged key is reduced to its unflagged form to find the region host; a missing host
        /// or module yields KeKey16.Empty. A drawing that uses yarn carrier colors is first
        /// replaced by a clone under a new key with its colors rewritten, and the region is then
        /// looked up or created on that clone.
        /// </summary>
        protected override KeKey16 MirrorDrawingModule(KeKey16 key)
        {
            var tableColor = patternProject.TableColor;
            var usedKey = key.UnFlaggedKey;
            var drawingHost = moduleCollectionOfProject.GetModuleRegionHost(usedKey);
            var drawing = drawingHost?.Module;
            if (drawing == null)
            {
                return KeKey16.Empty;
            }

            // The clone is made whenever a yarn carrier color is used, even if isChangeYcColors is
            // false; in that case both color passes below are skipped and the clone differs from
            // the drawing only in identity, name and key.
            if (drawing.StateData.UsedInformation.GetUsedTableKeys(TableKind.Color).Any(color => color.GetTableColorType() == TableColorTypes.YarnCarrierColor))
            {
                var newDrawing = drawing.PhxClone();
                newDrawing.ChangeIdentity();
                newDrawing.MetaData.Name = TranslationManager.GetTextByGID(drawing.MetaData.Name) + " <>";
                // The clone gets the next free key of moduleCollectionOfProject and is only added
                // with AddModule once all its rows have been rewritten.
                newDrawing.Key = moduleCollectionOfProject.GetNextFreeKey();
                foreach (var row in newDrawing.StateData.Rows)
                {
                    // Same layer rewrite as for color arrangements, except that the yarn carrier
                    // pass checks isChangeYcColors itself, since this clone is made regardless of
                    // that flag.
                    void Replace(NeedleDataKind needleDataKind)
                    {
                        var colorNeedleData = row.GetOrDefault<INeedleDataColorIndex>(needleDataKind).GetWriteable();

                        var ycOccurrences = colorNeedleData.Occurrences.Where(color => color.GetTableColorType() == TableColorTypes.YarnCarrierColor).ToArray();
                        if (ycOccurrences.Length > 0 && isChangeYcColors)
                        {
                            var isHandledPosition = new bool[colorNeedleData.Length];
                            foreach (var ycColor in ycOccurrences)
                            {
                                Key16 newKey = GetMirroredYcKey(ycColor);
                                if (newKey.Key != Key16.Empty.Key)
                                {
                                    for (var eachPosition = 0; eachPosition < colorNeedleData.Length; eachPosition++)
                                    {
                                        if (colorNeedleData[eachPosition].Key == ycColor.Key &&
                                            !isHandledPosition[eachPosition])
                                        {
                                            colorNeedleData[eachPosition] = newKey;
                                            isHandledPosition[eachPosition] = true;
                                        }
                                    }
                                }
                            }
                        }

                        var platingOccurrences = colorNeedleData.Occurrences.Where(color => color.GetTableColorType() == TableColorTypes.PlatingColor).ToArray();
                        if (platingOccurrences.Length > 0 && isChangeYcColors)
                        {
                            var isHandledPosition = new bool[colorNeedleData.Length];
                            foreach (var platingColor in platingOccurrences)
                            {
                                Key16 newKey;
                                if (!platingSubstColors.ContainsKey(platingColor))
                                {
                                    newKey = this.GetPlatingSubstKey(platingColor);
                                }
                                else
                                {
                                    newKey = platingSubstColors[platingColor];
                                }

                                if (newKey.Key != Key16.Empty.Key)
                                {
                                    for (var eachPosition = 0; eachPosition < colorNeedleData.Length; eachPosition++)
                                    {
                                        if (colorNeedleData[eachPosition].Key == platingColor.Key &&
                                            !isHandledPosition[eachPosition])
                                        {
                                            colorNeedleData[eachPosition] = newKey;
                                            isHandledPosition[eachPosition] = true;
                                        }
                                    }
                                }
                            }
                        }
                        row.Set(needleDataKind, colorNeedleData);
                    }

                    if (!row.IsDefault(NeedleDataKind.ColorYarn0))
                    {
                        Replace(NeedleDataKind.ColorYarn0);
                    }

                    if (!row.IsDefault(NeedleDataKind.ColorYarn1))
                    {
                        Replace(NeedleDataKind.ColorYarn1);
                    }
                }

                moduleCollectionOfProject.AddModule(newDrawing);
                usedKey = newDrawing.Key.UnFlaggedKey;
                drawing = newDrawing;
            }

            // The region is created on the drawing that the returned key refers to. When a clone
            // was made, that is the clone and not the original drawing.
            var targetRegion = GetMirrorRegionKind(key.ModuleRegionKind);
            // The returned key combines the unflagged drawing key with the region kind that
            // GetMirrorRegionKind derives from the incoming key's region.
            var mirroredDrawingKeKey = new KeKey16(usedKey, targetRegion);
            // When the drawing already has that region, the key is returned without mirroring
            // again, so asking twice for the same key does not build the region twice.
            if (drawing.StateData.Regions.Any(region => region.RegionKind == targetRegion))
            {
                return mirroredDrawingKeKey;
            }

            // IKEMirroring builds the missing region on the drawing; the same key is returned on
            // both paths.
            var keMirroring = DependencyInjectionFactory.GetInstance<IKEMirroring>();
            keMirroring.MirrorKE(drawing, targetRegion);

            return mirroredDrawingKeKey;
        }

        /// <summary>
        /// Counterpart of HandleColorArrangements for module arrangements: each distinct MA key in
        /// the target rows is cloned once, the clone receives the row's module elements and swapped
        /// carriage directions, yarn carrier and plating colors are rewritten when isChangeYcColors
        /// is set, and the rows are re-pointed to the clone. handledKeys plays the role of
        /// caChangedKeys, so later rows with the same key only get the new key.
        /// </summary>
        private void HandleModuleArrangements()
        {
            var sourceMaCollection = sourceDesignState.PatternProject.ModuleArrangementCollection;

            Dictionary<Key16, Key16> handledKeys = new Dictionary<Key16, Key16>();
            var tableColor = patternProject.TableColor;
            foreach (var row in targetDesignState.Rows)
            {
                if (row.IsDefault(ControlDataKind.MA))
                {
                    continue;
                }

                IControlDataMaRw maData = row.GetOrDefault<IControlDataMa>(ControlDataKind.MA).GetWriteable();

                if (maData.Key == null)
                {
                    continue;
                }

                var key = maData.Key.Value;

                if (handledKeys.TryGetValue(key, out var handledKey))
                {
                    maData.SetKey(handledKey);
                    row.Set(ControlDataKind.MA, maData);
                    continue;
                }

                var moduleArrangement = sourceMaCollection.GetModuleArrangement(maData.Key.Value)?.PhxClone();
                if (moduleArrangement == null)
                {
                    continue;
                }

                moduleArrangement.ChangeIdentity();
                moduleArrangement.MetaData.Name = TranslationManager.GetTextByGID(moduleArrangement.MetaData.Name) + " <>";

                moduleArrangement.Key = sourceMaCollection.GetNextFreeKey();

                var maStateData = moduleArrangement.StateData;

                // MirrorMa runs before the color pass and reads the current design row, so the
                // module elements inserted into a clone come from the first row that uses a given
                // MA key; later rows with that key take the handledKeys shortcut and their segment
                // data is not read.
                MirrorMa();

                if (maStateData.UsedInformation.GetUsedTableKeys(TableKind.Color).Any(color => color.GetTableColorType() == TableColorTypes.YarnCarrierColor))
                {
                    foreach (var maRow in maStateData.Rows)
                    {
                        void Replace(NeedleDataKind needleDataKind)
                        {
                            var colorNeedleData = maRow.GetOrDefault<INeedleDataColorIndex>(needleDataKind).GetWriteable();
                            var ycOccurrences = colorNeedleData.Occurrences.Where(color => color.GetTableColorType() == TableColorTypes.YarnCarrierColor).ToArray();
                            // Unlike the CA path there is no outer isChangeYcColors check here;
                            // each of the two passes checks the flag itself.
                            if (ycOccurrences.Length > 0 && isChangeYcColors)
                            {
                                var isHandledPosition = new bool[colorNeedleData.Length];
                                foreach (var ycColor in ycOccurrences)
                                {
                                    Key16 newKey = GetMirroredYcKey(ycColor);
                                    if (newKey.Key != Key16.Empty.Key)
                                    {
                                        for (var eachPosition = 0; eachPosition < colorNeedleData.Length; eachPosition++)
                                        {
                                            if (colorNeedleData[eachPosition].Key == ycColor.Key &&
                                                !isHandledPosition[eachPosition])
                                            {
                                                colorNeedleData[eachPosition] = newKey;
                                                isHandledPosition[eachPosition] = true;
                                            }
                                        }
                                    }
                                }
                            }

                            var platingOccurrences = colorNeedleData.Occurrences.Where(color => color.GetTableColorType() == TableColorTypes.PlatingColor).ToArray();
                            if (platingOccurrences.Length > 0 && isChangeYcColors)
                            {
                                var isHandledPosition = new bool[colorNeedleData.Length];
                                foreach (var platingColor in platingOccurrences)
                                {
                                    Key16 newKey;
                                    if (!platingSubstColors.ContainsKey(platingColor))
                                    {
                                        newKey = this.GetPlatingSubstKey(platingColor);
                                    }
                                    else
                                    {
                                        newKey = platingSubstColors[platingColor];
                                    }

                                    if (newKey.Key != Key16.Empty.Key)
                                    {
                                        for (var eachPosition = 0; eachPosition < colorNeedleData.Length; eachPosition++)
                                        {
                                            if (colorNeedleData[eachPosition].Key == platingColor.Key &&
                                                !isHandledPosition[eachPosition])
                                            {
                                                colorNeedleData[eachPosition] = newKey;
                                                isHandledPosition[eachPosition] = true;
                                            }
                                        }
                                    }
                                }
                            }
                            maRow.Set(needleDataKind, colorNeedleData);
                        }

                        if (!maRow.IsDefault(NeedleDataKind.ColorYarn0))
                        {
                            Replace(NeedleDataKind.ColorYarn0);
                        }

                        if (!maRow.IsDefault(NeedleDataKind.ColorYarn1))
                        {
                            Replace(NeedleDataKind.ColorYarn1);
                        }
                    }
                }

                maData.SetKey(moduleArrangement.Key);
                row.Set(ControlDataKind.MA, maData);

                handledKeys.Add(key, moduleArrangement.Key);
                sourceMaCollection.AddModuleArrangement(moduleArrangement);

                // Declared after its call, which C# permits because moduleArrangement, maStateData
                // and row are all assigned before MirrorMa is invoked. It inserts the modules
                // named in the row's MaSegmentOrOperationPatternPosition data into the cloned
                // arrangement, then swaps the carriage directions in the arrangement's rows.
                void MirrorMa()
                {
                    var maInstance = DependencyInjectionFactory.GetInstance<IMASegments>();
                    maInstance.Init(moduleArrangement);

                    // The module keys come from the design row, not from the arrangement, and are
                    // taken in the order Occurrences lists them.
                    var moduleElementKeys = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.MaSegmentOrOperationPatternPosition).Occurrences;

                    foreach (var keKey in moduleElementKeys)
                    {
                        // Ist bereits ein Segment mit diesem KeKey vorhanden, werden keine weiteren Segmente eingefügt
                        if (maInstance.Segments.Any(seg => seg.KeKey.Key == keKey.Key))
                        {
                            break;
                        }

                        // Zuerst prüfen, ob bereits ein Segment mit der gleichen Vorlage vorhanden ist - auch spiegelverkehrt.
                        var segment = maInstance.Segments.FirstOrDefault(seg => seg.KeKey.UnFlaggedKey.Key == keKey.UnFlaggedKey.Key);
                        if (segment != null)
                        {
                            // Es existiert bereits, das neue Modul an das Segment anfügen.
                            maInstance.InsertKeElementIntoMa(moduleArrangement,
                                patternProject.ModuleCollection.GetRegionizedModule(keKey),
                                new Position<int>(segment.StartPosition, 0), true);
                        }
                        else
                        {
                            // Letztes vorhandenes Zeichnungs-Segment finden
                            segment = maInstance.Segments.LastOrDefault(seg => patternProject.ModuleCollection.GetModuleType(seg.KeKey) == ModuleTypes.DrawingModule);

                            // Insert position fallback order: start of a segment with the same
                            // unflagged template, else start of the last drawing segment, else
                            // needle NrOfNeedles - 1. Example: an arrangement 40 needles wide with
                            // no drawing segment gets the module at position 39 in row 0.
                            if (segment != null)
                            {
                                maInstance.InsertKeElementIntoMa(moduleArrangement,
                                    patternProject.ModuleCollection.GetRegionizedModule(keKey),
                                    new Position<int>(segment.StartPosition, 0), true);
                            }
                            else
                            {
                                maInstance.InsertKeElementIntoMa(moduleArrangement,
                                    patternProject.ModuleCollection.GetRegionizedModule(keKey),
                                    new Position<int>(moduleArrangement.StateData.NrOfNeedles - 1, 0), true);
                            }
                        }
                    }

                    // Swaps carriage directions inside the cloned arrangement: left and right
                    // trade places, as do forwards and backwards, the same swap MirrorControlData
                    // applies to design rows. A null instruction and default data stay as they
                    // are.
                    foreach (var maRow in maStateData.Rows)
                    {
                        foreach (var kind in maRow.UsedControlData)
                        {
                            if (!maRow.IsDefault(kind))
                            {
                                switch (kind)
                                {
                                    case ControlDataKind.CarriageDirection:
                                        if (!maRow.IsDefault(kind))
                                        {
                                            var ccd =
                                                maRow
                                                    .GetOrDefault<IControlDataCarriageDirection>(kind)
                                                    .GetWriteable();
                                            if (ccd.CarriageDirectionInstruction != null)
                                            {
                                                switch (ccd.CarriageDirectionInstruction.Value)
                                                {
                                                    case CarriageDirection.left:
                                                        ccd.SetCarriageDirectionInstruction(
                                                            CarriageDirection.right);
                                                        maRow.Set(kind, ccd);
                                                        break;

                                                    case CarriageDirection.right:
                                                        ccd.SetCarriageDirectionInstruction(
                                                            CarriageDirection.left);
                                                        maRow.Set(kind, ccd);
                                                        break;

                                                    case CarriageDirection.forwards:
                                                        ccd.SetCarriageDirectionInstruction(
                                                            CarriageDirection.backwards);
                                                        maRow.Set(kind, ccd);
                                                        break;

                                                    case CarriageDirection.backwards:
                                                        ccd.SetCarriageDirectionInstruction(
                                                            CarriageDirection.forwards);
                                                        maRow.Set(kind, ccd);
                                                        break;
                                                }
                                            }
                                        }

                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For every yarn carrier initial data key used by the source state and present in
        /// TableYci, fills the node of the target pattern from the node of the source pattern,
        /// trading left and right correction values. A missing source node falls back to the item's
        /// MainNode; a missing target node is created and added to the item when FindSinglePattern
        /// returns null for it.
        /// </summary>
        private void HandleYci()
        {
            void MirrorYci(ITableItemRefYci item)
            {
                var nodeBasedOnSource = item.Nodes.FirstOrDefault(node => node.SinglePatternKey.Key == sourceDesignState.SinglePattern.Key.Key);
                if (nodeBasedOnSource == null)
                {
                    nodeBasedOnSource = item.MainNode;
                }

                var targetNode = item.Nodes.FirstOrDefault(node => node.SinglePatternKey.Key == targetDesignState.SinglePattern.Key.Key);
                if (targetNode == null)
                {
                    // Fehlender Node, daher wird einer neu erstellt.
                    targetNode = item.CreateNode(targetDesignState.SinglePattern.Key);
                }

                foreach (var value in nodeBasedOnSource.Values)
                {
                    // The swaps come after CopyTo, so the swapped values are the ones that remain.
                    // Example: source correction left 2, right -1 gives target left -1, right 2;
                    // the intarsia pair is traded the same way.
                    var mirroredValue = targetNode.CreateValue(value.YarnCarrierNumber);
                    value.CopyTo(mirroredValue);
                    (mirroredValue.CorrectionValueLeft, mirroredValue.CorrectionValueRight) = (value.CorrectionValueRight, value.CorrectionValueLeft);
                    (mirroredValue.IntarsiaCorrectionValueLeft, mirroredValue.IntarsiaCorrectionValueRight) = (value.IntarsiaCorrectionValueRight, value.IntarsiaCorrectionValueLeft);
                }

                if (targetNode.FindSinglePattern() == null)
                {
                    item.AddNode(targetNode);
                }
            }

            // Used keys are read from the source state; each matching table item receives a node
            // for the target pattern beside the source's node, and keys missing from TableYci are
            // skipped.
            var yciKeys = sourceDesignState.UsedInformation.GetUsedTableKeys(TableKind.YarnCarrierInitialData);
            foreach (var key in yciKeys)
            {
                if (!patternProject.TableYci.TryGetValue(key, out var item))
                    continue;
                MirrorYci(item);
            }
        }

        /// <summary>
        /// Mirrors yarn carrier info items the same way: source node (or MainNode) to target node,
        /// found or created. Only tracks present in both nodes are touched; for each, the target
        /// takes the source's right position as left and left as right. Example: source track 3
        /// with left 10, right 30 gives target track 3 with left 30, right 10. Tracks the target
        /// node lacks are skipped.
        /// </summary>
        private void HandleYdi()
        {
            void MirrorYdi(ITableItemRefYdi item)
            {
                var nodeBasedOnSource = item.Nodes.FirstOrDefault(node => node.SinglePatternKey.Key == sourceDesignState.SinglePattern.Key.Key);
                if (nodeBasedOnSource == null)
                {
                    nodeBasedOnSource = item.MainNode;
                }

                var targetNode = item.Nodes.FirstOrDefault(node => node.SinglePatternKey.Key == targetDesignState.SinglePattern.Key.Key);
                if (targetNode == null)
                {
                    // Fehlender Node, daher wird einer neu erstellt.
                    targetNode = item.CreateNode(targetDesignState.SinglePattern.Key);
                }

                foreach (var trackValue in nodeBasedOnSource.TrackValues)
                {
                    var mirroredValue = targetNode.TrackValues.FirstOrDefault(j => j.Track == trackValue.Track);
                    if (mirroredValue != null)
                    {
                        (mirroredValue.PositionLeft, mirroredValue.PositionRight) = (trackValue.PositionRight, trackValue.PositionLeft);
                    }
                }

                if (targetNode.FindSinglePattern() == null)
                {
                    item.AddNode(targetNode);
                }
            }

            var ydiKeys = sourceDesignState.UsedInformation.GetUsedTableKeys(TableKind.YarnCarrierInfo);
            foreach (var key in ydiKeys)
            {
                if (!patternProject.TableYdi.TryGetValue(key, out var item))
                    continue;
                MirrorYdi(item);
            }
        }

        /// <summary>
        /// For each used racking correction key present in TableRackingCorrection, copies the
        /// source node (or MainNode) onto the target node and then flips five direction fields.
        /// Right becomes Left and every other defined value becomes Right, so Left becomes Right;
        /// null and Undefined stay as CopyTo left them.
        /// </summary>
        private void HandleVci()
        {
            void MirrorRackingCorrection(ITableItemRefRackingCorrection item)
            {
                var nodeBasedOnSource = item.Nodes.FirstOrDefault(node => node.SinglePatternKey.Key == sourceDesignState.SinglePattern.Key.Key);
                if (nodeBasedOnSource == null)
                {
                    nodeBasedOnSource = item.MainNode;
                }

                var targetNode = item.Nodes.FirstOrDefault(node => node.SinglePatternKey.Key == targetDesignState.SinglePattern.Key.Key);
                if (targetNode == null)
                {
                    // Fehlender Node, daher wird einer neu erstellt.
                    targetNode = item.CreateNode(targetDesignState.SinglePattern.Key);
                }

                // The flips below read the target node after CopyTo, so their input is what CopyTo
                // put there, not what the target held before.
                nodeBasedOnSource.CopyTo(targetNode, true);
                
                if (targetNode.DirectionNeedleBedRear is { } editNeedleBedRear)
                {
                    if (editNeedleBedRear is not DirectionType.Undefined)
                    {
                        targetNode.DirectionNeedleBedRear = editNeedleBedRear is DirectionType.Right ? DirectionType.Left : DirectionType.Right;
                    }
                }

                if (targetNode.DirectionAdditionalBedFront is { } directionAdditionalBedFront)
                {
                    if (directionAdditionalBedFront is not DirectionType.Undefined)
                    {
                        targetNode.DirectionAdditionalBedFront = directionAdditionalBedFront is DirectionType.Right ? DirectionType.Left : DirectionType.Right;
                    }
                }

                if (targetNode.DirectionAdditionalBedLeft is { } directionAdditionalBedLeft)
                {
                    if (directionAdditionalBedLeft is not DirectionType.Undefined)
                    {
                        targetNode.DirectionAdditionalBedLeft = directionAdditionalBedLeft is DirectionType.Right ? DirectionType.Left : DirectionType.Right;
                    }
                }

                if (targetNode.DirectionAdditionalBedRear is { } directionAdditionalBedRear)
                {
                    if (directionAdditionalBedRear is not DirectionType.Undefined)
                    {
                        targetNode.DirectionAdditionalBedRear = directionAdditionalBedRear is DirectionType.Right ? DirectionType.Left : DirectionType.Right;
                    }
                }

                if (targetNode.DirectionAdditionalBedRight is { } directionAdditionalBedRight)
                {
                    if (directionAdditionalBedRight is not DirectionType.Undefined)
                    {
                        targetNode.DirectionAdditionalBedRight = directionAdditionalBedRight is DirectionType.Right ? DirectionType.Left : DirectionType.Right;
                    }
                }

                if (targetNode.FindSinglePattern() == null)
                {
                    item.AddNode(targetNode);
                }
            }

            var vciKeys = sourceDesignState.UsedInformation.GetUsedTableKeys(TableKind.RackingCorrection);
            foreach (var key in vciKeys)
            {
                if (!patternProject.TableRackingCorrection.TryGetValue(key, out var item))
                    continue;
                MirrorRackingCorrection(item);
            }
        }

        /// <summary>
        /// Returns the key of the mirrored counterpart of a pattern element, creating and
        /// registering it on first use. mirroredPatternElementKeys stores both directions, so
        /// asking for the mirror of a mirror gives back the original key. Returns Key16.Empty when
        /// the element is missing or when IPEMirroring hands back an element whose key is not 0.
        /// </summary>
        protected override Key16 MirrorPatternElement(Key16 key)
        {
            // Wenn das Element bereits gespiegelt wurde, direkt den Key zurückgeben
            if (this.mirroredPatternElementKeys.TryGetValue(key, out var mirroredKey))
            {
                return mirroredKey;
            }

            var peData = patternProject.PatternElementCollection.GetPatternElement(key);
            if (peData == null)
            {
                return Key16.Empty;
            }

            // The mirrored element's color yarn layers are then rewritten with the same yarn
            // carrier and plating substitution used for arrangements and drawings, both passes
            // gated by isChangeYcColors.
            var mirroredElement = DependencyInjectionFactory.GetInstance<IPEMirroring>().Mirror(peData, true, false, true);
            foreach (var row in mirroredElement.StateData.Rows)
            {
                // The loop runs over every NeedleDataKind value but acts only on ColorYarn0 and
                // ColorYarn1 with non-default data; other kinds are left as IPEMirroring returned
                // them.
                foreach (NeedleDataKind needleDataKind in Enum.GetValues(typeof(NeedleDataKind)))
                {
                    if (needleDataKind != NeedleDataKind.ColorYarn0 && needleDataKind != NeedleDataKind.ColorYarn1)
                        continue;
                    if (row.IsDefault(needleDataKind))
                        continue;
                    
                    var colorNeedleData = row.GetOrDefault<INeedleDataColorIndex>(needleDataKind).GetWriteable();

                    var ycOccurrences = colorNeedleData.Occurrences.Where(color => color.GetTableColorType() == TableColorTypes.YarnCarrierColor).ToArray();
                    if (ycOccurrences.Length > 0 && isChangeYcColors)
                    {
                        var isHandledPosition = new bool[colorNeedleData.Length];
                        foreach (var ycColor in ycOccurrences)
                        {
                            // Written with early continues instead of nested ifs, with the same
                            // effect as the other color passes: empty partners skip, marked
                            // positions are not rewritten twice.
                            var newKey = GetMirroredYcKey(ycColor);
                            if (newKey.Key == Key16.Empty.Key)
                                continue;
                            for (var eachPosition = 0; eachPosition < colorNeedleData.Length; eachPosition++)
                            {
                                if (colorNeedleData[eachPosition].Key != ycColor.Key ||
                                    isHandledPosition[eachPosition])
                                    continue;
                                colorNeedleData[eachPosition] = newKey;
                                isHandledPosition[eachPosition] = true;
                            }
                        }
                    }

                    var platingOccurrences = colorNeedleData.Occurrences.Where(color => color.GetTableColorType() == TableColorTypes.PlatingColor).ToArray();
                    if (platingOccurrences.Length > 0 && isChangeYcColors)
                    {
                        var isHandledPosition = new bool[colorNeedleData.Length];
                        foreach (var platingColor in platingOccurrences)
                        {
                            var newKey = !platingSubstColors.ContainsKey(platingColor) ? GetPlatingSubstKey(platingColor) : platingSubstColors[platingColor];
                            if (newKey.Key == Key16.Empty.Key)
                                continue;
                            for (var eachPosition = 0; eachPosition < colorNeedleData.Length; eachPosition++)
                            {
                                if (colorNeedleData[eachPosition].Key != platingColor.Key ||
                                    isHandledPosition[eachPosition])
                                    continue;
                                colorNeedleData[eachPosition] = newKey;
                                isHandledPosition[eachPosition] = true;
                            }
                        }
                    }
                    row.Set(needleDataKind, colorNeedleData);
                }
            }

            // Neue ID erstellen
            if (mirroredElement.Key.Key == 0)
            {
                // Only an element whose key is 0 is accepted: it gets the next free key, its
                // untranslated name plus " <>", a place in the collection and both map entries.
                // Example: mirroring element 5 into new key 9 stores 5 to 9 and 9 to 5.
                mirroredElement.Key = patternProject.PatternElementCollection.GetNextFreeKey();
                mirroredElement.MetaData.Name = peData.MetaData.Name + " <>";
                patternProject.PatternElementCollection.AddPatternElement(mirroredElement);
                this.mirroredPatternElementKeys[key] = mirroredElement.Key;
                this.mirroredPatternElementKeys[mirroredElement.Key] = key;
                return mirroredElement.Key;
            }

            // Nicht korrekt gespiegeltes Musterelement wird verworfen
            return Key16.Empty;
        }


        /// <summary>
        /// Spiegelt das Rasterformular und die Elemente der Formmarkierungen
        /// </summary>
        protected override void HandleRasterForm()
        {
            // The base handling runs before the form mark loop; the loop only rewrites knitting
            // element and pattern element references of the target's form marks.
            base.HandleRasterForm();

            var formMarks = targetDesignState.SinglePattern.TableFormMarks;
                        
            // Keys listed as used but missing from the target's TableFormMarks are skipped. A
            // non-empty knitting element takes priority; the pattern element is only looked at
            // when the knitting element is empty.
            foreach (var key in targetDesignState.UsedInformation.GetUsedTableKeys(TableKind.FormMarks))
            {
                if (!formMarks.TryGetValue(key, out var formMarksItem))
                    continue;

                if (!formMarksItem.KnittingElement.IsEmpty)
                {            
                    var knittingElementKeyOrId = formMarksItem.KnittingElement;
                    if (!knittingElementKeyOrId.IsKey)
                        continue;
                    
                    // Nur Elemente mit gesetzter Spiegelart behandeln
                    if (knittingElementKeyOrId.MirrorKind == null)
                        continue;
                    
                    // Den nicht gespiegelten KeKey holen und prüfen, ob es sich um eine Zeichnung handelt
                    var source = knittingElementKeyOrId.GetKeKey(targetDesignState.SinglePattern.KnittingTechnology, MirrorKind.NotMirrored);
                    // Only drawings are replaced: the key is rebuilt in its not-mirrored form and
                    // handed to MirrorDrawingModule, which returns the mirrored region key.
                    // Knitting elements given as ids, without a mirror kind, or of another module
                    // type stay unchanged.
                    if (patternProject.ModuleCollection.GetModuleType(source) == ModuleTypes.DrawingModule)
                    {
                        formMarksItem.KnittingElement = MirrorDrawingModule(source);
                    }
                }
                else if(!formMarksItem.PatternElement.IsEmpty)
                {
                    // A zero key from MirrorPatternElement means no mirror could be made, so the
                    // form mark keeps its original pattern element.
                    Key16 newKey = MirrorPatternElement(formMarksItem.PatternElement.Key);
                    if (newKey.Key != 0)
                    {
                        formMarksItem.PatternElement = newKey;
                    }
                }
            }
        }


        /// <summary>
        /// Works through the view model layer: finds the view model of the target single pattern
        /// and, for each pending form, mirrors the shape vertically and re-points module and
        /// pattern element references in shape elements, shape line fade-outs, knitting range
        /// placements and shape marks. Without a pattern collection view model nothing is changed.
        /// </summary>
        protected override void HandleSingleShapes()
        {
            var patternCollectionVm = ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(targetDesignState.SinglePattern.PatternProject).PatternCollectionViewModel;
            // First throws InvalidOperationException when no single pattern view model has the
            // target key; the null check below only covers a null PatternCollectionViewModel.
            var spVm = patternCollectionVm?.AllSinglePatternCollection.First(sp => sp.SinglePattern.Key.Key == targetDesignState.SinglePattern.Key.Key);
            if (spVm == null)
            {
                return;
            }

            // ToList iterates a snapshot of the pending forms; each is matched to its view model
            // in PendingFormCollection by single shape key, and First throws when none matches.
            foreach (var pendingFormData in spVm.PendingForms.ToList())
            {
                var pendingFormDataViewModel = spVm.PendingFormCollection.First(pf => pf.SingleShapeDataViewModel.Key.Key == pendingFormData.SingleShape.Key.Key);
                // The shape is mirrored before any of its references are rewritten.
                DependencyInjectionFactory.GetInstance<IShapingLineShape>().FabricPieceBusiness.MirrorShapeVertikalForLineShape(pendingFormDataViewModel.SingleShapeDataViewModel);
                
                // Placements on shape lines refer to items of the grading's knitting range table
                // by key, and the items found there are changed in place.
                var knittingRangeTableRef = pendingFormDataViewModel.SingleShapeDataViewModel.SingleShape.ShapeCollection.Grading.TableKnittingRange;
                var shapeLineTableRef = pendingFormDataViewModel.SingleShapeDataViewModel.SingleShape.TableShapeLine;
                foreach (var shapeElementData in pendingFormDataViewModel.SingleShapeDataViewModel.SingleShape.AllShapeElements)
                {
                    // Module references are rewritten only when they carry a mirror kind, pattern
                    // element references only when they hold a key rather than an id.
                    if (shapeElementData.FillOptionsRef.BorderElement.MirrorKind != null)
                    {
                        shapeElementData.FillOptionsRef.BorderElement = MirrorAssociatedModule(shapeElementData.FillOptionsRef.BorderElement);
                    }
                    if (shapeElementData.FillOptionsRef.FillElement.MirrorKind != null)
                    {
                        shapeElementData.FillOptionsRef.FillElement = MirrorAssociatedModule(shapeElementData.FillOptionsRef.FillElement);
                    }
                    if (shapeElementData.FillOptionsRef.FillPatternElement.IsKey)
                    {
                        shapeElementData.FillOptionsRef.FillPatternElement = MirrorAssociatedPatternElement(shapeElementData.FillOptionsRef.FillPatternElement);
                    }
                }
                foreach (var shapeLine in shapeLineTableRef)
                {
                    if (shapeLine.FadeOut.FillingKnittingElementKeyOrId?.MirrorKind != null)
                    {
                        shapeLine.FadeOut.FillingKnittingElementKeyOrId = MirrorAssociatedModule(shapeLine.FadeOut.FillingKnittingElementKeyOrId.Value);
                    }
                    if (shapeLine.FadeOut.FillingPatternElementKeyOrId != null)
                    {
                        shapeLine.FadeOut.FillingPatternElementKeyOrId = MirrorAssociatedPatternElement(shapeLine.FadeOut.FillingPatternElementKeyOrId.Value);
                    }
                    foreach (var kkrPositionData in shapeLine.KnittingRangePlacementCollection)
                    {
                        // Placements with key 0 or a key absent from the knitting range table are
                        // skipped.
                        if (kkrPositionData.KnittingRangeTableItemKey.Key != 0 &&
                            knittingRangeTableRef.TryGetValue(kkrPositionData.KnittingRangeTableItemKey, out var kkrItem))
                        {
                            if (kkrItem.FillId.MirrorKind != null)
                            {
                                kkrItem.FillId = MirrorAssociatedModule(kkrItem.FillId);
                            }
                            if (kkrItem.FillPatternElementKeyOrId.IsKey)
                            {
                                kkrItem.FillPatternElementKeyOrId = MirrorAssociatedPatternElement(kkrItem.FillPatternElementKeyOrId);
                            }
                        }
                    }
                }
                foreach (var shapeMarkItem in pendingFormDataViewModel.SingleShapeDataViewModel.SingleShape.TableShapeMark)
                {
                    if (shapeMarkItem.KnittingElement.MirrorKind != null)
                    {
                        shapeMarkItem.KnittingElement = MirrorAssociatedModule(shapeMarkItem.KnittingElement);
                    }
                    if (shapeMarkItem.PatternElement.Key.Key != 0)
                    {
                        shapeMarkItem.PatternElement = MirrorAssociatedPatternElement(shapeMarkItem.PatternElement);
                    }
                }
            }

            // Flips the mirror kind of a module reference: Mirrored becomes NotMirrored, while
            // NotMirrored or null becomes Mirrored, and a missing knitting technology is taken
            // from the target pattern. The region for the new key is built on the host when not
            // yet available; with no host the result is KeKey16.Empty. Example: a key with
            // Mirrored and no technology yields the same key with the target's technology and
            // NotMirrored.
            UnionKeKeyOrId MirrorAssociatedModule(UnionKeKeyOrId source)
            {
                var usedKeeRegionHost = patternProject.ModuleCollection.GetModuleRegionHost(source.Key);
                var isMirrorKind = ((source.MirrorKind ?? MirrorKind.NotMirrored) == MirrorKind.Mirrored);
                var targetkeKey = new KeKey16(source.Key, source.KnittingTechnology ?? targetDesignState.SinglePattern.KnittingTechnology, isMirrorKind ? MirrorKind.NotMirrored : MirrorKind.Mirrored);

                if (usedKeeRegionHost != null)
                {
                    var regionAlreadyAvailable = usedKeeRegionHost.IsRegionAvailable(targetkeKey.ModuleRegionKind);
                    if (regionAlreadyAvailable)
                    {
                        return targetkeKey;
                    }
                    
                    var keeMirroring = DependencyInjectionFactory.GetInstance<IKEMirroring>();

                    keeMirroring.MirrorKE(usedKeeRegionHost.Module, targetkeKey.ModuleRegionKind);
                    return targetkeKey;
                }

                return KeKey16.Empty;
            }

            // Same steps as MirrorPatternElement, keyed on the key inside the UnionKeyOrId and
            // sharing mirroredPatternElementKeys, so an element mirrored here is reused when a
            // form mark refers to it later. The Key16 results reach the caller through the
            // conversion to UnionKeyOrId.
            UnionKeyOrId MirrorAssociatedPatternElement(UnionKeyOrId source)
            {
                // Wenn das Element bereits gespiegelt wurde, direkt den Key zurückgeben
                if (this.mirroredPatternElementKeys.TryGetValue(source.Key, out var mirroredKey))
                {
                    return mirroredKey;
                }

                var peData = patternProject.PatternElementCollection.GetPatternElement(source.Key);
                if (peData == null)
                {
                    return Key16.Empty;
                }

                var mirroredElement = DependencyInjectionFactory.GetInstance<IPEMirroring>().Mirror(peData, true, false, true);
                foreach (var row in mirroredElement.StateData.Rows)
                {
                    foreach (NeedleDataKind needleDataKind in Enum.GetValues(typeof(NeedleDataKind)))
                    {
                        if (needleDataKind != NeedleDataKind.ColorYarn0 && needleDataKind != NeedleDataKind.ColorYarn1)
                            continue;
                        if (row.IsDefault(needleDataKind))
                            continue;

                        var colorNeedleData = row.GetOrDefault<INeedleDataColorIndex>(needleDataKind).GetWriteable();

                        var ycOccurrences = colorNeedleData.Occurrences.Where(color => color.GetTableColorType() == TableColorTypes.YarnCarrierColor).ToArray();
                        if (ycOccurrences.Length > 0 && isChangeYcColors)
                        {
                            var isHandledPosition = new bool[colorNeedleData.Length];
                            foreach (var ycColor in ycOccurrences)
                            {
                                var newKey = GetMirroredYcKey(ycColor);
                                if (newKey.Key == Key16.Empty.Key)
                                    continue;
                                for (var eachPosition = 0; eachPosition < colorNeedleData.Length; eachPosition++)
                                {
                                    if (colorNeedleData[eachPosition].Key != ycColor.Key ||
                                        isHandledPosition[eachPosition])
                                        continue;
                                    colorNeedleData[eachPosition] = newKey;
                                    isHandledPosition[eachPosition] = true;
                                }
                            }
                        }

                        var platingOccurrences = colorNeedleData.Occurrences.Where(color => color.GetTableColorType() == TableColorTypes.PlatingColor).ToArray();
                        if (platingOccurrences.Length > 0 && isChangeYcColors)
                        {
                            var isHandledPosition = new bool[colorNeedleData.Length];
                            foreach (var platingColor in platingOccurrences)
                            {
                                var newKey = !platingSubstColors.ContainsKey(platingColor) ? GetPlatingSubstKey(platingColor) : platingSubstColors[platingColor];
                                if (newKey.Key == Key16.Empty.Key)
                                    continue;
                                for (var eachPosition = 0; eachPosition < colorNeedleData.Length; eachPosition++)
                                {
                                    if (colorNeedleData[eachPosition].Key != platingColor.Key ||
                                        isHandledPosition[eachPosition])
                                        continue;
                                    colorNeedleData[eachPosition] = newKey;
                                    isHandledPosition[eachPosition] = true;
                                }
                            }
                        }
                        row.Set(needleDataKind, colorNeedleData);
                    }
                }

                // Neue ID erstellen
                if (mirroredElement.Key.Key == 0)
                {
                    mirroredElement.Key = patternProject.PatternElementCollection.GetNextFreeKey();
                    mirroredElement.MetaData.Name = peData.MetaData.Name + " <>";
                    patternProject.PatternElementCollection.AddPatternElement(mirroredElement);
                    this.mirroredPatternElementKeys[source.Key] = mirroredElement.Key;
                    this.mirroredPatternElementKeys[mirroredElement.Key] = source.Key;
                    return mirroredElement.Key;
                }

                // Nicht korrekt gespiegeltes Musterelement wird verworfen
                return Key16.Empty;
            }
        }

        /// <summary>
        /// Rewrites the yarn carrier state rows of the target pattern, only when the source has a
        /// YcState and isChangeYcColors is set. For each source row it takes the target row at the
        /// matching index and runs MirrorNeedleData on it, which reverses the row's needle data and
        /// remaps carrier colors.
        /// </summary>
        private void HandleYcGroundPositions()
        {
            if (sourceDesignState.SinglePattern.YcState == null)
            {
                return;
            }

            if (isChangeYcColors)
            {
                // A state whose content is not loaded is loaded here and unloaded at the end; a
                // state that was already loaded stays loaded, so each state ends in the load state
                // it had before.
                var targetStateIsLoaded = false;
                if (targetDesignState.SinglePattern.IsYcStateExisting && !targetDesignState.SinglePattern.YcState.IsContentLoaded)
                {
                    targetDesignState.SinglePattern.YcState.LoadContent();
                    targetStateIsLoaded = true;
                }

                var sourceStateIsLoaded = false;
                if (sourceDesignState.SinglePattern.IsYcStateExisting && !sourceDesignState.SinglePattern.YcState.IsContentLoaded)
                {
                    sourceDesignState.SinglePattern.YcState.LoadContent();
                    sourceStateIsLoaded = true;
                }

                foreach (var sourceRow in sourceDesignState.SinglePattern.YcState.Rows)
                {
                    // The index is RowNumber minus 1, so source row number 1 selects target index
                    // 0; the source rows only supply numbers, and target rows that GetRowByIndex
                    // does not return are skipped.
                    var index = sourceRow.RowNumber - 1;

                    var targetRow = targetDesignState.SinglePattern.YcState.GetRowByIndex(index);
                    if (targetRow != null)
                    {
                        MirrorNeedleData(targetRow);
                    }
                }

                if (targetStateIsLoaded)
                {
                    targetDesignState.SinglePattern.YcState.UnloadContent();
                }

                if (sourceStateIsLoaded)
                {
                    sourceDesignState.SinglePattern.YcState.UnloadContent();
                }
            }
        }

        /// <summary>
        /// Maps a yarn carrier color key to its mirror partner by shifting the main number
        /// according to that main number's base position in the source order's TableYc: L adds 1,
        /// LL adds 3, R subtracts 1, RR subtracts 3, and any other base position returns
        /// Key16.Empty. The sub number is kept. Example: main number 2 at base position L with sub
        /// number 1 gives main number 3, sub number 1.
        /// </summary>
        private Key16 GetMirroredYcKey(Key16 sourceKey)
        {
            sourceKey.GetColorKeyMainAndSubNumber(out var mainNumber, out var subNumber);
            ushort mirroredMainNumber = 0;
            // The base position is read from the source pattern's order, so the source's carrier
            // layout decides the shift.
            var basePosition = sourceDesignState.SinglePattern.Order.TableYc[(Key16)mainNumber].BasePosition;
            switch (basePosition)
            {
                case BasePosition.L:
                    mirroredMainNumber = (ushort)(mainNumber + 1);
                    break;
                case BasePosition.LL:
                    mirroredMainNumber = (ushort)(mainNumber + 3);
                    break;
                case BasePosition.R:
                    mirroredMainNumber = (ushort)(mainNumber - 1);
                    break;
                case BasePosition.RR:
                    mirroredMainNumber = (ushort)(mainNumber - 3);
                    break;
                default:
                    return Key16.Empty;
            }

            var returnKey = sourceKey.CreateColorKey(mirroredMainNumber, subNumber);

            // Only keys with a sub number above 0 touch the color table: when the mirrored key is
            // not in TableColor yet, a clone of the source color's entry is added under it. Keys
            // with sub number 0 are returned without any table change.
            if (subNumber > 0)
            {
                if (!patternProject.TableColor.ContainsKey(returnKey))
                {
                    var clone = patternProject.TableColor[sourceKey].PhxClone();
                    clone.Key = returnKey;
                    patternProject.TableColor.Add(clone);
                }
            }

            return returnKey;
        }

        /// <summary>
        /// Finds or builds the plating color that results from mirroring the yarn carrier colors
        /// inside a plating color, and stores the answer in platingSubstColors. Plating colors
        /// missing from TablePlatingColor return Key16.Empty without being stored; those without
        /// any yarn carrier color are stored as Key16.Empty, which callers treat as keep unchanged.
        /// </summary>
        private Key16 GetPlatingSubstKey(Key16 platingColor)
        {
            if (this.platingSubstColors.ContainsKey(platingColor))
            {
                return platingSubstColors[platingColor];
            }

            if (!patternProject.TablePlatingColor.ContainsKey(platingColor))
            {
                return Key16.Empty;
            }

            var isYcOccurrences = false;
            // A substitute is only needed when at least one entry of ColorKeys is a yarn carrier
            // color.
            foreach (var colorKey in patternProject.TablePlatingColor[platingColor].ColorKeys)
            {
                if (colorKey.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                {
                    isYcOccurrences = true;
                    break;
                }
            }

            if (!isYcOccurrences)
            {
                platingSubstColors.Add(platingColor, Key16.Empty);
                return Key16.Empty;
            }

            // Clone erstellen
            var newPlatingData = patternProject.TablePlatingColor[platingColor].PhxClone();

            // Ersetzen der Fadenführerfarben
            if (newPlatingData.Color1Key.GetTableColorType() == TableColorTypes.YarnCarrierColor)
            {
                // Each of the eight color slots is checked on its own; a slot whose carrier has no
                // partner keeps its original key.
                var newKey = GetMirroredYcKey(newPlatingData.Color1Key);
                if (newKey.Key != Key16.Empty.Key)
                {
                    newPlatingData.Color1Key = newKey;
                }
            }

            if (newPlatingData.Color2Key.GetTableColorType() == TableColorTypes.YarnCarrierColor)
            {
                var newKey = GetMirroredYcKey(newPlatingData.Color2Key);
                if (newKey.Key != Key16.Empty.Key)
                {
                    newPlatingData.Color2Key = newKey;
                }
            }
            if (newPlatingData.Color3Key.GetTableColorType() == TableColorTypes.YarnCarrierColor)
            {
                var newKey = GetMirroredYcKey(newPlatingData.Color3Key);
                if (newKey.Key != Key16.Empty.Key)
                {
                    newPlatingData.Color3Key = newKey;
                }
            }
            if (newPlatingData.Color4Key.GetTableColorType() == TableColorTypes.YarnCarrierColor)
            {
                var newKey = GetMirroredYcKey(newPlatingData.Color4Key);
                if (newKey.Key != Key16.Empty.Key)
                {
                    newPlatingData.Color4Key = newKey;
                }
            }
            if (newPlatingData.Color5Key.GetTableColorType() == TableColorTypes.YarnCarrierColor)
            {
                var newKey = GetMirroredYcKey(newPlatingData.Color5Key);
                if (newKey.Key != Key16.Empty.Key)
                {
                    newPlatingData.Color5Key = newKey;
                }
            }
            if (newPlatingData.Color6Key.GetTableColorType() == TableColorTypes.YarnCarrierColor)
            {
                var newKey = GetMirroredYcKey(newPlatingData.Color6Key);
                if (newKey.Key != Key16.Empty.Key)
                {
                    newPlatingData.Color6Key = newKey;
                }
            }
            if (newPlatingData.Color7Key.GetTableColorType() == TableColorTypes.YarnCarrierColor)
            {
                var newKey = GetMirroredYcKey(newPlatingData.Color7Key);
                if (newKey.Key != Key16.Empty.Key)
                {
                    newPlatingData.Color7Key = newKey;
                }
            }
            if (newPlatingData.Color8Key.GetTableColorType() == TableColorTypes.YarnCarrierColor)
            {
                var newKey = GetMirroredYcKey(newPlatingData.Color8Key);
                if (newKey.Key != Key16.Empty.Key)
                {
                    newPlatingData.Color8Key = newKey;
                }
            }

            // Wenn eine Farbe existiert die diese enthält diese benutzen.
            foreach (var eachExistingPlatingColor in patternProject.TablePlatingColor)
            {
                // An existing plating color equal to the rewritten data is reused instead of
                // adding a second entry with the same content.
                if (eachExistingPlatingColor.IsEqual(newPlatingData))
                {
                    platingSubstColors.Add(platingColor, eachExistingPlatingColor.Key);
                    return eachExistingPlatingColor.Key;
                }
            }

            // In JEDEM Fall muss der Schlüssel angepasst werden.
            newPlatingData.Key = patternProject.TableColor.GetNextFreePlatingColorKey();
            // The new plating entry gets its key from TableColor.GetNextFreePlatingColorKey, and
            // TableColor then receives a clone of the original plating color's entry under that
            // same key, so the substitute exists in both tables under one key.
            patternProject.TablePlatingColor.Add(newPlatingData);

            // Zusätzlich Farbe hinzufügen
            var handledPlatingItem = patternProject.TableColor[platingColor].PhxClone();
            handledPlatingItem.Key = newPlatingData.Key;
            patternProject.TableColor.Add(handledPlatingItem);

            // Storing the result means every later occurrence of this plating color, in any row,
            // arrangement, drawing or element, is replaced by this one substitute.
            platingSubstColors.Add(platingColor, handledPlatingItem.Key);
            return handledPlatingItem.Key;
        }

        /// <summary>
        /// Mirrors one row kind by kind over every NeedleDataKind value. Yarn carrier positions,
        /// module segment bounds, sinker control, intarsia area, shape marks and comments are left
        /// unchanged; form flags, color layers and yarn carrier number definitions are reversed and
        /// then corrected; every other kind is reversed when it holds non-default data.
        /// </summary>
        protected override void MirrorNeedleData([NotNull] IRowData row)
        {
            foreach (NeedleDataKind kind in Enum.GetValues(typeof(NeedleDataKind)))
            {
                switch (kind)
                {
                    // Diese Nadeldaten bleiben beim Spiegeln unverändert
                    case NeedleDataKind.YarnCarrierGroundPosition:
                    case NeedleDataKind.YarnCarrierStartPosition:
                    case NeedleDataKind.YarnCarrierEndPosition:
                    case NeedleDataKind.YarnCarrierParkPosition:
                    case NeedleDataKind.ModuleSegmentStart:
                    case NeedleDataKind.ModuleSegmentEnd:
                    case NeedleDataKind.SinkerControl:
                    case NeedleDataKind.IntarsiaArea:
                    case NeedleDataKind.ShapeMarkLeft:
                    case NeedleDataKind.ShapeMarkRight:
                    case NeedleDataKind.ShapeMarkCenter:
                    case NeedleDataKind.RowComment:
                        continue;

                    case NeedleDataKind.DraftRaisingElement:
                        if (row.IsDefault(kind))
                        {
                            continue;
                        }

                        var formFlags = row.GetOrDefault<INeedleDataFormFlags>(kind).GetWriteable();

                        // After Reverse each position holds the flags of its mirrored needle, but
                        // directional flags still point the old way; the loop below corrects them
                        // one position at a time.
                        formFlags.Reverse();

                        for (int index = 0; index < formFlags.Length; index++)
                        {
                            if (formFlags[index] != 0)
                            {
                                // RaisingElementMirror moves one position down after the reverse.
                                // Example: in a row of 6 with the flag at index 4 after reversing,
                                // it moves to index 3. The loop runs upward, so a moved flag lands
                                // on an index already visited and is not moved again. At index 0
                                // the flag is cleared and placed nowhere.
                                if ((formFlags[index] & FormFlags.RaisingElementMirror) != 0)
                                {
                                    formFlags[index] -= FormFlags.RaisingElementMirror;
                                    if (index > 0)
                                    {
                                        formFlags[index - 1] |= FormFlags.RaisingElementMirror;
                                    }
                                }

                                if ((formFlags[index] & FormFlags.TransferLeft) != 0)
                                {
                                    // Subtracting a flag known to be set clears just that bit. A
                                    // value holding both transfer bits ends with TransferRight
                                    // only, and one holding both working bits ends with
                                    // WorkingLeft only, because only the first matching branch
                                    // runs.
                                    formFlags[index] -= FormFlags.TransferLeft;
                                    formFlags[index] |= FormFlags.TransferRight;
                                }
                                else if ((formFlags[index] & FormFlags.TransferRight) != 0)
                                {
                                    formFlags[index] -= FormFlags.TransferRight;
                                    formFlags[index] |= FormFlags.TransferLeft;
                                }

                                if ((formFlags[index] & FormFlags.WorkingRight) != 0)
                                {
                                    formFlags[index] -= FormFlags.WorkingRight;
                                    formFlags[index] |= FormFlags.WorkingLeft;
                                }
                                else if ((formFlags[index] & FormFlags.WorkingLeft) != 0)
                                {
                                    formFlags[index] -= FormFlags.WorkingLeft;
                                    formFlags[index] |= FormFlags.WorkingRight;
                                }
                            }
                        }

                        row.Set(kind, formFlags);
                        break;

                    case NeedleDataKind.ColorYarn0:
                    case NeedleDataKind.ColorYarn1:
                        if (row.IsDefault(kind))
                        {
                            continue;
                        }

                        var colorNeedleData = row.GetOrDefault<INeedleDataColorIndex>(kind).GetWriteable();

                        // The layer is reversed before colors are remapped, so each color first
                        // moves to its mirrored needle and is then swapped for its partner
                        // carrier; this pass has no isChangeYcColors check.
                        colorNeedleData.Reverse();

                        var ycOccurrences = colorNeedleData.Occurrences.Where(color => color.GetTableColorType() == TableColorTypes.YarnCarrierColor).ToArray();
                        if (ycOccurrences.Length > 0)
                        {
                            var isHandledPosition = new bool[colorNeedleData.Length];
                            foreach (var ycColor in ycOccurrences)
                            {
                                Key16 newKey = GetMirroredYcKey(ycColor);
                                if (newKey.Key != Key16.Empty.Key)
                                {
                                    for (var eachPosition = 0; eachPosition < colorNeedleData.Length; eachPosition++)
                                    {
                                        if (colorNeedleData[eachPosition].Key == ycColor.Key &&
                                            !isHandledPosition[eachPosition])
                                        {
                                            colorNeedleData[eachPosition] = newKey;
                                            isHandledPosition[eachPosition] = true;
                                        }
                                    }
                                }
                            }
                        }

                        var platingOccurrences = colorNeedleData.Occurrences.Where(color => color.GetTableColorType() == TableColorTypes.PlatingColor).ToArray();
                        if (platingOccurrences.Length > 0)
                        {
                            var isHandledPosition = new bool[colorNeedleData.Length];
                            foreach (var platingColor in platingOccurrences)
                            {
                                Key16 newKey;
                                if (!this.platingSubstColors.ContainsKey(platingColor))
                                {
                                    newKey = GetPlatingSubstKey(platingColor);
                                }
                                else
                                {
                                    newKey = this.platingSubstColors[platingColor];
                                }

                                if (newKey.Key != Key16.Empty.Key)
                                {
                                    for (var eachPosition = 0; eachPosition < colorNeedleData.Length; eachPosition++)
                                    {
                                        if (colorNeedleData[eachPosition].Key == platingColor.Key &&
                                            !isHandledPosition[eachPosition])
                                        {
                                            colorNeedleData[eachPosition] = newKey;
                                            isHandledPosition[eachPosition] = true;
                                        }
                                    }
                                }
                            }
                        }

                        row.Set(kind, colorNeedleData);

                        break;

                    case NeedleDataKind.YarnCarrierYcNumberDefinition:
                    case NeedleDataKind.YarnCarrierYcNumberDefinitionRear:
                        if (row.IsDefault(kind))
                        {
                            continue;
                        }

                        // Yarn carrier number definitions are reversed and their carrier colors
                        // remapped with the same marker logic; plating colors are not handled for
                        // these two kinds.
                        var ycNeedleData = row.GetOrDefault<INeedleDataYcDefinitionColorKey>(kind).GetWriteable();

                        ycNeedleData.Reverse();

                        var ycYcOccurrences = ycNeedleData.Occurrences.Where(color => color.GetTableColorType() == TableColorTypes.YarnCarrierColor).ToArray();
                        if (ycYcOccurrences.Length > 0)
                        {
                            var isHandledPosition = new bool[ycNeedleData.Length];
                            foreach (var ycColor in ycYcOccurrences)
                            {
                                Key16 newKey = GetMirroredYcKey(ycColor);
                                if (newKey.Key != Key16.Empty.Key)
                                {
                                    for (var eachPosition = 0; eachPosition < ycNeedleData.Length; eachPosition++)
                                    {
                                        if (ycNeedleData[eachPosition].Key == ycColor.Key &&
                                            !isHandledPosition[eachPosition])
                                        {
                                            ycNeedleData[eachPosition] = newKey;
                                            isHandledPosition[eachPosition] = true;
                                        }
                                    }
                                }
                            }
                        }

                        row.Set(kind, ycNeedleData);

                        break;

                    default:
                        // Every remaining kind is read and written back, reversed only when it
                        // holds non-default data, so default data is set back as read.
                        var needleData = row.GetOrDefault<INeedleDataBase>(kind).GetWriteable();
                        if (!row.IsDefault(kind))
                        {
                            needleData.Reverse();
                        }

                        row.Set(kind, needleData);
                        break;
                }
            }
        }

        /// <summary>
        /// Mirrors per-row control data: carriage direction instructions trade left with right and
        /// forwards with backwards, and the rear racking value changes sign. Other control data
        /// kinds are not touched.
        /// </summary>
        protected override void MirrorControlData(IRowData row)
        {
            foreach (ControlDataKind kind in row.UsedControlData)
            {
                switch (kind)
                {
                    case ControlDataKind.CarriageDirection:
                        if (row.IsDefault(kind))
                        {
                            continue;
                        }

                        var ccd = row.GetOrDefault<IControlDataCarriageDirection>(kind).GetWriteable();
                        // A null instruction is left as it is and not written back.
                        if (ccd.CarriageDirectionInstruction != null)
                        {
                            switch (ccd.CarriageDirectionInstruction.Value)
                            {
                                case CarriageDirection.left:
                                    ccd.SetCarriageDirectionInstruction(CarriageDirection.right);
                                    row.Set(kind, ccd);
                                    break;

                                case CarriageDirection.right:
                                    ccd.SetCarriageDirectionInstruction(CarriageDirection.left);
                                    row.Set(kind, ccd);
                                    break;

                                case CarriageDirection.forwards:
                                    ccd.SetCarriageDirectionInstruction(CarriageDirection.backwards);
                                    row.Set(kind, ccd);
                                    break;

                                case CarriageDirection.backwards:
                                    ccd.SetCarriageDirectionInstruction(CarriageDirection.forwards);
                                    row.Set(kind, ccd);
                                    break;
                            }
                        }

                        break;

                    case ControlDataKind.RackingRearValue:
                        if (row.IsDefault(kind))
                        {
                            continue;
                        }

                        var rackRear = row.GetOrDefault<IControlDataRackingRearValue>(kind).GetWriteable();
                        if (rackRear.Value.HasValue)
                        {
                            // Example: a rear racking of 3 becomes -3. Because of unchecked, -128
                            // times -1 wraps back to -128 instead of throwing.
                            rackRear.SetValue(unchecked((sbyte)((rackRear.Value.Value) * -1)));
                            row.Set(kind, rackRear);
                        }

                        break;
                }
            }
        }
    }
}
