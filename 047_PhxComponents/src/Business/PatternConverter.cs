using System;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.Dialogs.Common;
using Phx.Translation;

namespace Phx.Components.Business
{
    /// <summary>
    /// Converts a pattern with the Pattern style to a pattern with the Design style.
    /// </summary>
    internal class PatternConverter : IPatternConverter
    {
        /// <summary>
        /// Converts the specified pattern collection to the Design style.
        /// </summary>
        /// <param name="patternCollection"> The pattern collection of the pattern to be converted. </param>
        /// <returns>
        /// <c>true</c> if the conversion was successful; otherwise, <c>false</c>.
        /// </returns>
        public bool ConvertToDesign(IPatternCollection patternCollection)
        {
            if (!Enum.IsDefined(patternCollection.PatternProject.ProjectKind) /* == PatternProjectKind.Unknown: a kind this version does not define */)
            {
                var caption = TranslationManager.Translation["Warning"].ToString();
                var text = TranslationManager.Translation["Export_To_CPS_Design_kw_NotSupported"].ToString();
                PhxMessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                // Nothing has been modified at this point, so returning false leaves the
                // collection as it was.
                return false;
            }

            // other version (no such project kind here; the copy keeps its kind):
            // patternCollection.PatternProject.ChangeProjectKind(PatternProjectKind.DesignInThePlatingCorridor);

            // Update the starts and single shapes of the pattern.
            foreach (var orderData in patternCollection.Orders)
            {
                foreach (var singlePatternData in orderData.SinglePatterns)
                {
                    if (singlePatternData.PendingForms.Count > 0)
                    {
                        foreach (var pendingFormData in singlePatternData.PendingForms)
                        {
                            var singleShapeData = pendingFormData.SingleShape;
                            var startData = singleShapeData.TableItemFabricPiece.StartData;

                            // The start is adjusted before the shape is registered, so the form
                            // update sees the new design height.
                            ModifyStart(startData, singlePatternData);

                            var updatePendingFormService = DependencyInjectionFactory.GetInstance<IUpdatePendingFormService>();
                            // Register, update and unregister run as a bracket around one shape,
                            // and all three get the same plating flag.
                            updatePendingFormService.RegisterSingleShape(singleShapeData, pendingFormData, false /* other version: singlePatternData.KnittingTechnology == KnittingTechnology.Plating */);
                            updatePendingFormService.UpdateForm(singleShapeData, pendingFormData, false /* other version: singlePatternData.KnittingTechnology == KnittingTechnology.Plating */);
                            updatePendingFormService.UnregisterSingleShape(singleShapeData, pendingFormData, false /* other version: singlePatternData.KnittingTechnology == KnittingTechnology.Plating */);
                        }
                    }
                    else
                    {
                        // Patterns without forms are only processed when their start element key
                        // is set.
                        if (!singlePatternData.StartData.StartElementKeyOrId.IsEmpty)
                        {
                            ModifyStart(singlePatternData.StartData, singlePatternData);

                            var replaceStart = DependencyInjectionFactory.GetInstance<IReplaceStart>();
                            // The clone keeps the modified start data valid after RemoveStart has
                            // detached the original start from the design state.
                            var startData = singlePatternData.StartData.PhxClone();
                            // The old start is removed before it is reinserted, so the design
                            // state ends up with exactly one copy that carries the new height.
                            replaceStart.RemoveStart(singlePatternData.DesignState, startData.StartElementKeyOrId);
                            replaceStart.InsertStart(singlePatternData.DesignState, startData);
                        }
                    }
                }
            }

            // Order management.
            if (patternCollection.IsWorkingWithOrders)
            {
                var orderManagement = DependencyInjectionFactory.GetInstance<IOrderManagement>();
                // This runs after every start has been modified, and it passes false for the
                // orders setting.
                orderManagement.ChangeProjectSettingOrders(patternCollection, false);
            }

            // Reset the auto flag of the silk changes and remove the knitting program.
            bool hasMasChanges = false;
            foreach (var orderData in patternCollection.Orders)
            {
                foreach (var singlePatternData in orderData.SinglePatterns)
                {
                    // The YC, technic and expanded states and the knitting program are discarded
                    // for every single pattern, whether or not its start changed.
                    singlePatternData.RemoveYcState();
                    singlePatternData.UnloadTechnicState();
                    singlePatternData.UnloadExpandedState();
                    singlePatternData.KnitProgram.DeleteKnitProgram();
                    foreach (var rowData in singlePatternData.DesignState.Rows)
                    {
                        // Only rows with a keyed Dashed entry are rewritten. Each of these rows
                        // raises the warning flag.
                        if (rowData.GetOrDefault<IControlDataMa>(ControlDataKind.MA).Key != null)
                        {
                            IControlDataMaRw controlDataUsedRw = rowData.GetOrDefault<IControlDataMa>(ControlDataKind.MA).GetWriteable();
                            controlDataUsedRw.IsAuto = true;
                            // GetWriteable returns a separate writable copy, so the change only
                            // takes effect once it is written back with Set.
                            rowData.Set(ControlDataKind.MA, controlDataUsedRw);
                            hasMasChanges = true;
                        }
                    }
                }
            }

            // The warning only appears when at least one Dashed entry was reset to auto.
            if (hasMasChanges)
            {
                var caption = TranslationManager.Translation["Warning"].ToString();
                var text = TranslationManager.Translation["Export_To_CPS_Design_Data_Converted"].ToString();
                if (hasMasChanges)
                {
                    text += "\n" + TranslationManager.Translation["Export_To_CPS_Design_Mas"].ToString();
                }

                PhxMessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            return true;
        }

        /// <summary>
        /// Gets the color to change.
        /// </summary>
        /// <param name="order">The order.</param>
        /// <param name="color">The color.</param>
        /// <param name="colorType">Type of the color.</param>
        /// <returns>The changed color - if the color could not be found Key16.Empty.</returns>
        private Key16 GetColorToChange(IOrderData order, Key16 color, TableColorTypes colorType)
        {
            // The yarn to use instead of the color - if no yarn could be found Key16.Empty is returned.
            var replaceYarn = Key16.Empty;

            // The yarn with which to replace if the color is not assigned a yarn.
            var replaceYarnNotAssignedColor = (Key16)32;

            if (colorType == TableColorTypes.MultiSystemColor)
            {
                if (!order.PatternProject.TableMultiSystemColor.ContainsKey(color))
                {
                    // A color missing from the table returns Key16.Empty. A color that is present
                    // but has no assigned yarn returns key 32 instead.
                    return replaceYarn;
                }

                foreach (var item in order.PatternProject.TableMultiSystemColor[color].ColorKeys)
                {
                    // The first key that is not empty is returned, and later keys are ignored.
                    if (item.Key != Key16.Empty.Key)
                    {
                        return item;
                    }
                }

                return replaceYarnNotAssignedColor;
            }
            else if (colorType == TableColorTypes.PlatingColor)
            {
                if (!order.PatternProject.TablePlatingColor.ContainsKey(color))
                {
                    return replaceYarn;
                }

                foreach (var item in order.PatternProject.TablePlatingColor[color].ColorKeys)
                {
                    if (item.Key != Key16.Empty.Key)
                    {
                        return item;
                    }
                }

                return replaceYarnNotAssignedColor;
            }
            else
            {
                // Any color type other than multi-system or plating has no replacement and returns
                // Key16.Empty.
                return replaceYarn;
            }
        }

        /// <summary>
        /// Modifies the start accordingly.
        /// 
        /// Remove abt and tube start patterns.
        /// Calculate the repetitions of the repeatable intermediate yarn start.
        /// </summary>
        /// <param name="startData">The start data.</param>
        /// <param name="singlePattern">The single pattern.</param>
        private void ModifyStart(IStartData startData, ISinglePatternData singlePattern)
        {
            var moduleRegionHost = singlePattern.PatternProject.ModuleCollection.GetModuleRegionHost(startData.StartElementKeyOrId.Key);
            // Starts that have no module region host are left untouched, and their height keeps
            // its current value.
            if (moduleRegionHost == null)
            {
                return;
            }

            // other version (its design regions Design1/Design2 and KnittingTechnology.Jersey are not
            // this version's, so the start's design rows are not read and its height stays):
            // // A technology set on the start element takes precedence over the pattern's own
            // // technology. Jersey reads the Design1 region, and any other technology reads Design2.
            // var designTechnology = startData.StartElementKeyOrId.KnittingTechnology ?? singlePattern.KnittingTechnology;
            // var designRegionKind = designTechnology == KnittingTechnology.Jersey ? ModuleRegionKind.Design1 : ModuleRegionKind.Design2;
            // // The rows are copied with ToList, so trimming them only affects the count used for
            // // the height.
            // var designRows = moduleRegionHost
            //     .GetRegionizedDesignModule(designRegionKind)
            //     .StateData
            //     .DesignRows.ToList();

            // // Remove abt and tube start rows
            // var tubeStartRow = designRows.LastOrDefault(rowData => rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences.Any(keycf => keycf.Key == 207 || keycf.Key == 210));
            // if (tubeStartRow != null)
            // {
            //     var index = designRows.IndexOf(tubeStartRow);
            //     if (index > 0)
            //     {
            //         // Drops every row up to and including the last row holding key 207 or 210, so
            //         // the remaining rows start after the tube start. For example, a hit at index 3
            //         // removes rows 0 to 3. A hit at index 0 leaves the list unchanged.
            //         designRows.RemoveRange(0, index + 1);
            //     }
            // }

            // // Calculate repetitions of the repeatable intermediate yarn start.
            // var intermediateYarnStartPercisionPatternAvail = 0;
            // var tableCycle = singlePattern.PatternProject.TableCycle;
            // Key16 cycle134um = Key16.Empty;
            // foreach (var rowData in designRows)
            // {
            //     var cycleKeys = rowData.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys;
            //     foreach (var cycleKey in cycleKeys)
            //     {
            //         // Keys that are missing from the cycle table are skipped, so the indexer
            //         // further down only sees keys that exist.
            //         if (tableCycle.ContainsKey(cycleKey) && (tableCycle[cycleKey].RSIndex == 1 || tableCycle[cycleKey].RSIndex == 14))
            //         {
            //             // Only the last matching key is kept, so the cycle value of that key is
            //             // applied to every counted repetition.
            //             cycle134um = cycleKey;
            //             intermediateYarnStartPercisionPatternAvail++;
            //         }
            //     }
            // }

            // // Calc the correct number of design rows.
            // if (intermediateYarnStartPercisionPatternAvail > 0 && tableCycle.ContainsKey(cycle134um))
            // {
            //     var cycleValue = tableCycle[cycle134um].GetValue(singlePattern);
            //     // Each matching cycle key is counted once, so a row carrying two matching keys is
            //     // subtracted twice here.
            //     var casterRowCount = designRows.Count - intermediateYarnStartPercisionPatternAvail;
            //     var correctDesignRowCount = cycleValue * intermediateYarnStartPercisionPatternAvail;
            //     // The height is the rows outside the intermediate yarn start plus each matching
            //     // row multiplied by the cycle value. For example, 20 rows with 2 matches and a
            //     // value of 5 give 18 + 10 = 28 rows. A sum above 65535 wraps on the ushort cast.
            //     startData.DesignHeightInRows = (ushort)(casterRowCount + correctDesignRowCount);
            // }
        }
    }
}
