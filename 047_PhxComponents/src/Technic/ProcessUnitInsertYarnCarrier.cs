using System.Collections.Generic;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System;
using System.Linq;

using static Phx.Components.Data.PatternData.Tables.ColorTableKeyExtension;

namespace Phx.Components.Technic
{
    /// <summary>
    /// If a colorrange is empty it operates like the corresponding Dalranix phx module operates.
    /// i.e. in the main tablet it uses MetaData.UsedColorTypes to determine the mode for inserting a yarn carrier.
    /// There are three modes:
    /// (a) mode is true: this means yc join is prior to yc split. The search begins at the start of the row going forward.
    /// (b) mode is false: this means yc split is prior to yc join. The search begins at the end of the row going backward.
    /// (c) mode is null, the colorrange is empty or there does not exist a yc object which joins two colorranges.
    /// Then the left border of the colorrange will be initalized with his left neighbour and right border with his 
    /// right neighbour. If there is no left neighbour the left border will be initalized with his right most neighbour. If there is no 
    /// right neighbour the right border will be initialized with his left most neighbour.
    /// Another situation might be the existence of a yc object which joins two color ranges. In this case the color range is initalized
    /// with the design color.
    /// 
    /// </summary>
    public class ProcessUnitInsertYarnCarrier :
        ProcessUnitTechnicBase,
        IProcessUnitInsertYarnCarrier
    {
        /// <summary>
        /// Table references are refreshed on every call to Start, so the tables of the current
        /// order and project are always used.
        /// </summary>
        private ITableRefColor tableColor;
        private ITableRefYc tableYcRef;
        private ITableRefMultiSystemYarnCarrier tableMultiSystemYc;
        private ITableRefPlatingYarnCarrier tablePlatingYc;
        /// <summary>
        /// This maps each used plating carrier key to its colour keys. A technic colour is resolved
        /// to its assigned yarn carrier where it has one.
        /// </summary>
        private Dictionary<Key16, List<ushort>> platingItemsWithYc;
        // ProcessUnitInsertYarnCarrier is a composite task, so we use the shared methods object
        private IProcessUnitSharedMethods sharedMethods;

        // each row is split into ranges. ranges have a single yarn carrier color (or yarn per feeder)
        // the range selects a set of used colors of the design colors of the row representing he range
        // resulting information is precomputed for phase IProcessUnitInsertYarnCarrier where the state content
        // needs to be modified
        private List<YcRangeInfo> ycRangesOfRow;

        private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

        public override string UnitAbbreviation
        {
            get
            {
                return EvidenceMessageKind.IYC.ToString();
            }
        }

        public ProcessUnitInsertYarnCarrier() : base()
        {
        }

        public override void Start()
        {
            Start(0, State.NrOfRows - 1);
        }

        /// <summary>
        /// The row indexes are inclusive.
        /// </summary>
        public void Start(int fromRowIndex, int toRowIndex)
        {
            this.tableYcRef = Order.TableYc;
            this.tablePlatingYc = Order.TablePlatingYarnCarrier;
            this.tableMultiSystemYc = Order.TableMultiSystemYarnCarrier;
            this.tableColor = PatternProject.TableColor;
            this.sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            this.sharedMethods.State = this.State;

            this.platingItemsWithYc = new Dictionary<Key16, List<ushort>>();
            // Only plating items marked as used in the order are indexed. A plating carrier that
            // is not used can never be picked for a range.
            foreach (ITableItemRefPlatingYarnCarrier item in this.tablePlatingYc.Where(item => Order.UsedInformation.IsTableKeyUsed(TableKind.PlatingYarnCarrier, item.Key)))
            {
                List <ushort> colorKeys = new List <ushort >();
                foreach (Key16 colorKey in item.NonZeroYcColorKeys)
                {
                    if (colorKey.GetTableColorType() == TableColorTypes.TechnicColor)
                    {
                        Key16 assignedYcKey = this.tableYcRef.TableTechnicColor[colorKey].AssignedYarnCarrierKey;
                        // A technic colour with no assigned yarn carrier (key 0) stays under its
                        // own key, so a plating item still lists a colour it can be matched
                        // against.
                        colorKeys.Add(assignedYcKey.Key == 0 ? colorKey.Key : assignedYcKey.Key);
                    }
                    else
                    {
                        colorKeys.Add(colorKey.GetColorKeyMainNumber());
                    }
                }
                this.platingItemsWithYc.Add(item.Key, colorKeys);
            }

            // Unused carriers are removed before the row is recalculated. A carrier whose colour
            // left the row is dropped rather than repositioned, and ranges still in use are
            // re-added or updated by SetYc.
            for (int i = fromRowIndex; i <= toRowIndex; i++)
            {
                IRowData row = State.GetRowByIndex(i);

                //remove all Ycs which are not used any more
                DeleteNotUsedYcOfRow(this.tableColor, row, PatternProject.ModuleCollection);

                // A failure stops processing of the remaining rows, and the not-moved carrier
                // update below is skipped as well.
                if (!this.RecalcYcsOfRow(row))
                {
                    return;
                }
            }


            IYarnCarrierCommonFunctions yarnCarrierCommonFunctions = DependencyInjectionFactory.GetInstance<IYarnCarrierCommonFunctions>();
            yarnCarrierCommonFunctions.StateData = this.State;
            // The whole-pattern calculation runs only when every row was processed. A partial
            // range is updated row by row instead.
            if (fromRowIndex == 0 && toRowIndex == this.State.NrOfRows - 1)
            {
                yarnCarrierCommonFunctions.CalculateYcNotMoved(fromRowIndex, toRowIndex);
            }
            else
            {
                for (int i = fromRowIndex; i <= toRowIndex; i++)
                {
                    yarnCarrierCommonFunctions.UpdateNotMovedYarnCarriers(i, true);
                }

            }

        }

        private bool RecalcYcsOfRow(IRowData row)
        {
            if (!row.IsKnitRow)
            {
                return true;
            }

            // YcColorRanges is written by ComputeYcRangesOfRows (place of the original code which used to be in this function): which is older than this process unit, executed over entire pattern. however after the last operation made that metadata was invalidated
            CustomMetaDataItem cmdi = row.MetaData.GetCustomMetaData("YcColorRanges");
            // If the range metadata is missing, it is computed for this row alone and read again.
            // If it is still missing, the whole run stops.
            if (cmdi == null)
            {
                sharedMethods.ComputeYcRangesOfRows(row.RowIndex, row.RowIndex, true);
                cmdi = row.MetaData.GetCustomMetaData("YcColorRanges");
                if (cmdi == null)
                    return false;
            }
            ycRangesOfRow = (List<YcRangeInfo>)cmdi.Value;

            // examine all used yarn carrier color ranges of row
            foreach (YcRangeInfo ycRangeInfo in ycRangesOfRow)
            {
                // bug fix (setMultisystem wrong): continue is called for all ranges which are restricted to MultiSystem Colors in all their usages. 
                // the problem here is that the range direction is always null for these cases
                if (!ycRangeInfo.Direction.HasValue)
                {
                    // A range without a direction whose colours are all multi-system colours is
                    // skipped, and no carrier is set for it.
                    if (ycRangeInfo.UsedColors.All(uc => ((Key16)uc.YcDefinitionColor).GetTableColorType() == TableColorTypes.MultiSystemYcColor))
                        continue;
                }

                bool bYCrangeLeftToRight = sharedMethods.IsDirectionLeftToRight(ycRangeInfo.Direction);

                // check whether yarncarrierrange is joined prior to splitting
                int ycEndPosition = bYCrangeLeftToRight ? (ycRangeInfo.Span.Start + ycRangeInfo.Span.Count - 1) : ycRangeInfo.Span.Start;

                // Plating Yarn color in place of MultiSystem Yarn Color, replace YcDefintion Color by UniqueYarnCarrierColorKey 
                YcRangeInfo.UsedColorInfo aux = ycRangeInfo.UsedColors.FirstOrDefault(uc => ((Key16)uc.YcDefinitionColor).GetTableColorType() == TableColorTypes.PlatingYcColor &&
                                                                        uc.Span.Start <= ycEndPosition
                                                                        && !((uc.Span.Start + uc.Span.Count - 1) < ycEndPosition));
                Key16 platingColor = Key16.Empty;
                if (aux != null)
                {
                    platingColor = (Key16)aux.YcDefinitionColor;
                }
                else // search for Plating yarn carriers
                {
                    YcRangeInfo.UsedColorInfo multiSystemColorUsed = ycRangeInfo.UsedColors.FirstOrDefault(uc => ((Key16)uc.YcDefinitionColor).GetTableColorType() == TableColorTypes.MultiSystemYcColor &&
                                                                        uc.Span.Start <= ycEndPosition
                                                                        && !((uc.Span.Start + uc.Span.Count - 1) < ycEndPosition));
                    if(multiSystemColorUsed != null) // search plating yc with the right color in multisystem yc - as it could be multiple entries, than the right one is needed
                    {
                        Key16[] keys = this.tableMultiSystemYc[(Key16)multiSystemColorUsed.YcDefinitionColor].NonZeroYcOrPlatingYcColorKeys.ToArray();
                        foreach (Key16 key in keys)
                        {
                            // Takes the first plating entry of the multi-system carrier whose
                            // colour list holds this range's main carrier colour. This picks the
                            // right plating carrier when the multi-system carrier lists several.
                            if (this.platingItemsWithYc.ContainsKey(key) && this.platingItemsWithYc[key].Contains(ycRangeInfo.SingleMainYcColor))
                            {
                                platingColor = key;
                                break;
                            }

                        }
                    }

                }

                // prepare props for call to set yarn carrier
                // left to right direction uses begins color begin from the left
                // right to left direction uses color begins from the right
                ushort designColor     = bYCrangeLeftToRight ? ycRangeInfo.UsedColors.Last().DesignColor : ycRangeInfo.UsedColors.First().DesignColor;
                ushort ycDefinitionColor = bYCrangeLeftToRight ? ycRangeInfo.UsedColors.Last().YcDefinitionColor : ycRangeInfo.UsedColors.First().YcDefinitionColor;
                

                if (!SetYc(row,
                           ycRangeInfo.SingleMainYcColor, // SingleMainYcColor is Max(0, single YcDefinitionColor) 
                           designColor,
                           ycDefinitionColor,
                           platingColor,
                           (ushort)ycRangeInfo.Span.Start,
                           (ushort)(ycRangeInfo.Span.Start + ycRangeInfo.Span.Count - 1)))
                        return false;
            }
            return true;
        }

        private bool SetYc(IRowData              row,
                           ushort ycMainColor,
                           ushort designColor,
                           ushort ycDefinitionColor,
                           Key16 ycPlatingColor,
                           ushort fromPos,
                           ushort toPos)
        {
            // No YarnCarrierColor
            if (((Key16)ycMainColor).GetTableColorType() != TableColorTypes.YarnCarrierColor)
            {
                Position<UInt32> position = State.GetPositionIdsAtIndex(0, row.RowIndex);
                string rowIndexSS = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                AddMessage(new IYC_ColorNotValidMessage(designColor, State, rowIndexSS, position));

                return false;
            }

            row.GetOrDefault<IControlDataYcPreset>(ControlDataKind.YcPreset);

            // The row's carriers are changed on a clone, which is stored with row.Set only after a
            // successful update.
            IControlDataYcsRw ycs = (IControlDataYcsRw)row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).PhxClone();

            // If there are some yacos already
            IControlDataYcRw ycTmp = ycs.FirstOrDefault(yctmp => yctmp.YcColorKey.Key == ycMainColor);
            IControlDataYcRw yc;
            // An existing carrier with this colour keeps its design, definition and plating
            // colours. Only its needle span is updated, and it is re-inserted so the list stays
            // ordered.
            if (ycTmp != null)
            {
                yc = ycTmp;
                ycs.Remove(ycTmp);
            }
            else
            {
                yc = ycs.CreateYc();
                yc.YcColorKey = (Key16)ycMainColor;
                yc.UsedDesignColorKey = (Key16)designColor;
                yc.UsedYcDefinitionColorKey = (Key16)ycDefinitionColor;
                yc.UsedYcPlatingColorKey = ycPlatingColor;
            }



            yc.ColorPosLeftNeedle = fromPos;
            yc.ColorPosRightNeedle = toPos;

            // The carrier is inserted before the first one that starts further right, which keeps
            // the list sorted by left needle. A carrier with an equal start goes after the
            // existing one.
            if (ycs.Any(item => item.ColorPosLeftNeedle > fromPos))
            {
                ycs.Insert(ycs.IndexOf(ycs.FirstOrDefault(item => item.ColorPosLeftNeedle > fromPos)), 
                           yc);
            }
            else
            {
                ycs.Add(yc);
            }

            row.Set(ControlDataKind.Ycs, ycs);
            

            return true;
        }

        private void DeleteNotUsedYcOfRow(ITableRefColor actTableColor,
                                          IRowData row,
                                          IModuleCollection keCollection)
        {
            IControlDataYcs yarnCarriersOfRow = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
            // Deletions go to a separate writeable copy, while the read-only collection is used
            // for the loop. The row is written back only when at least one carrier is dropped.
            IControlDataYcsRw yarnCarriersOfRowWriteable = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();

            bool bFound = false;
            // some yarncarriers of the row were removed because the associated color was not used any more in the row

            List< IControlDataYcRw > yarnCarrierToDelete = new List<IControlDataYcRw>();

            foreach (IControlDataYc yc1 in yarnCarriersOfRow)
            {
                bool exist = false;
                // A carrier is kept if some colour listed in State.UsedYarnCarriers maps to it,
                // either by its main number or, for a technic colour, through its assigned yarn
                // carrier key. The carrier goes only if none of those colours occurs in the row or
                // in a module placed on it.
                foreach (ITableItemRefColor tmpColor in actTableColor.Where(tmpColor => State.UsedYarnCarriers.Contains(tmpColor.Key) &&
                                                                                       (tmpColor.Key.GetColorKeyMainNumber() == yc1.YcColorKey.Key ||
                                                                                        (tmpColor.Key.GetTableColorType() == TableColorTypes.TechnicColor && this.tableYcRef.TableTechnicColor[(Key16)tmpColor.Key.GetColorKeyMainNumber()].AssignedYarnCarrierKey.Key == yc1.YcColorKey.Key))))
                {
                    if (IsColorInRow(row, tmpColor.Key, keCollection))
                    {
                        exist = true;
                        break;
                    }
                }
                if (exist == false)
                {
                    // Removals are collected first and applied after the loop, so the collection
                    // being enumerated is never changed during the loop.
                    yarnCarrierToDelete.Add(yc1.GetWriteable());
                    bFound = true;

                }
            }

            if (bFound)
            {
                foreach (IControlDataYcRw yc in yarnCarrierToDelete)
                    yarnCarriersOfRowWriteable.Remove(yc);
                row.Set(ControlDataKind.Ycs, yarnCarriersOfRowWriteable);
            }
        }

        /// <summary>
        /// The colour is checked against the front and rear colour occurrences of the row, then the
        /// front and rear yarn carrier definition occurrences. After that come the knit rows of
        /// every module placed on a needle that has both a symbol and a module key.
        /// </summary>
        private bool IsColorInRow(IRowData row,
                                  Key16 color,
                                  IModuleCollection keCollection)
        {
            INeedleDataColorIndexFront databackcolor = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
            INeedleDataColorIndexRear databackRearcolor = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);

            INeedleDataYcDefinitionColorKeyFront YCdesignColor = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront);
            INeedleDataYcDefinitionColorKeyRear YCdesignColorRear = row.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear);

            if (databackcolor.Occurrences.Any(tmpColor => tmpColor.Key == color.Key) ||
                databackRearcolor.Occurrences.Any(tmpColor => tmpColor.Key == color.Key) ||
                YCdesignColor.Occurrences.Any(tmpColor => tmpColor.Key == color.Key) ||
                YCdesignColorRear.Occurrences.Any(tmpColor => tmpColor.Key == color.Key))
            {
                return true;
            }

            #region color used in KE rows

            INeedleDataKeKey kes = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
            INeedleDataSymbolId symbols = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
            for (int i = 0; i < row.State.NrOfNeedles; i++)
            {
                // A needle needs both a symbol and a module key before its module rows are
                // searched. A module that is not found in the collection is ignored.
                if (!symbols.IsEmptyAt(i) && !kes.IsEmptyAt(i))
                {
                    IRegionizedModuleData moduleData = keCollection.GetRegionizedModule(kes[i]);

                    if (moduleData != null)
                    {
                        foreach (IRowData rowData in moduleData.StateData.Rows.Where(keRow => keRow.IsKnitRow))
                        {
                            INeedleDataColorIndexFront keDesignColor = rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                            INeedleDataColorIndexRear keDesignColorRear = rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
                            if (keDesignColor.Occurrences.Any(tmpColor => tmpColor.Key == color.Key) ||
                                keDesignColorRear.Occurrences.Any(tmpColor => tmpColor.Key == color.Key))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            #endregion

            return false;
        }
    }
}
