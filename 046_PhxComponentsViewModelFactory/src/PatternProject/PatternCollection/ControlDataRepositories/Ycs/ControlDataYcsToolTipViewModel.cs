/*
 * Builds a read-only list of tooltip items, one for each yarn carrier record in a row's Ycs
 * control data, in enumeration order. All the work happens in the constructor. For each record it
 * looks up the yarn carrier table row with the same colour key. When that row is found, it fills
 * in the needles, the correction values from the row's Yci table entry, the previous row that used
 * the carrier, and the carriage direction. Separately, it checks the record's key against each of
 * the eight colour slots of the plating table. The tables and the single pattern are reached by
 * walking up the ParentViewModel chain, and a shared yarn carrier helper is given the technic
 * state before the loop starts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.PlatingYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ycs;

public class ControlDataYcsToolTipViewModel : BindingBase, IControlDataYcsToolTipViewModel
{
    /// <summary>
    /// An empty Ycs record set gives an empty YcsToolTipItems list.
    /// </summary>
    public ControlDataYcsToolTipViewModel(TechnicStateViewModel parentViewModel, IRowData sourceRow)
    {
        ParentViewModel = parentViewModel;

        var cdYcs = sourceRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);

        ControlDataYcs = cdYcs;

        var items = new List<IControlDataItemYcsToolTipViewModel>();
        var fc = DependencyInjectionFactory.GetInstance<IYarnCarrierCommonFunctions>();

        // StateData is set once, before the loop, so every FindYarnCarrier call below searches
        // this parent's technic state.
        fc.StateData = ParentViewModel.TechnicState;

        // Declared outside the loop as the out target of FindYarnCarrier; an item receives it only
        // when that call returns non-null.
        IRowData? lastUsedRow = null;

        foreach (var controlDataYc in cdYcs)
        {
            var item = new ControlDataItemYcsToolTipViewModel(this, controlDataYc);

            // Three ParentViewModel hops reach the view model holding the yarn carrier and plating
            // tables; FirstOrDefault takes the first row with the same key and yields null when
            // none matches.
            var itemYc = ParentViewModel.ParentViewModel.ParentViewModel.TableYcViewModel.Items
                                        .FirstOrDefault(itm => itm.Key.Equals(controlDataYc.YcColorKey));

            // Each of the eight lookups compares one colour slot of the plating table with the
            // same key; they are independent, so one plating row can match in several slots, or
            // different rows in different slots.
            var itemPlatingYarnCarrierViewModel1 = ParentViewModel.ParentViewModel.ParentViewModel.TablePlatingYarnCarrierViewModel.Items
                                                                  .FirstOrDefault(itm => itm.YarnCarrierColor1Key.Equals(controlDataYc.YcColorKey));

            var itemPlatingYarnCarrierViewModel2 = ParentViewModel.ParentViewModel.ParentViewModel.TablePlatingYarnCarrierViewModel.Items
                                                                  .FirstOrDefault(itm => itm.YarnCarrierColor2Key.Equals(controlDataYc.YcColorKey));


            var itemPlatingYarnCarrierViewModel3 = ParentViewModel.ParentViewModel.ParentViewModel.TablePlatingYarnCarrierViewModel.Items
                                                                  .FirstOrDefault(itm => itm.YarnCarrierColor3Key.Equals(controlDataYc.YcColorKey));

            var itemPlatingYarnCarrierViewModel4 = ParentViewModel.ParentViewModel.ParentViewModel.TablePlatingYarnCarrierViewModel.Items
                                                                  .FirstOrDefault(itm => itm.YarnCarrierColor4Key.Equals(controlDataYc.YcColorKey));

            var itemPlatingYarnCarrierViewModel5 = ParentViewModel.ParentViewModel.ParentViewModel.TablePlatingYarnCarrierViewModel.Items
                                                                  .FirstOrDefault(itm => itm.YarnCarrierColor5Key.Equals(controlDataYc.YcColorKey));

            var itemPlatingYarnCarrierViewModel6 = ParentViewModel.ParentViewModel.ParentViewModel.TablePlatingYarnCarrierViewModel.Items
                                                                  .FirstOrDefault(itm => itm.YarnCarrierColor6Key.Equals(controlDataYc.YcColorKey));

            var itemPlatingYarnCarrierViewModel7 = ParentViewModel.ParentViewModel.ParentViewModel.TablePlatingYarnCarrierViewModel.Items
                                                                  .FirstOrDefault(itm => itm.YarnCarrierColor7Key.Equals(controlDataYc.YcColorKey));

            var itemPlatingYarnCarrierViewModel8 = ParentViewModel.ParentViewModel.ParentViewModel.TablePlatingYarnCarrierViewModel.Items
                                                                  .FirstOrDefault(itm => itm.YarnCarrierColor8Key.Equals(controlDataYc.YcColorKey));


            if (itemYc is not null)
            {
                item.YcTableItemViewModel = itemYc;

                // Control data positions are zero-based; adding one gives one-based needles, so
                // left 9 and right 40 become 10 and 41.
                item.StartNeedle = controlDataYc.ColorPosLeftNeedle + 1;
                item.EndNeedle   = controlDataYc.ColorPosRightNeedle + 1;

                // The Yci record belongs to the row, not to the carrier, so every item of this row
                // uses the same Yci key; its table is five ParentViewModel hops up.
                var controlDataYci = sourceRow.GetOrDefault<IControlDataYci>(ControlDataKind.Yci);

                var itemYci = ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel
                                             .ParentViewModel.TableYciViewModel.Items
                                             .FirstOrDefault(itm => itm.Key.Equals(controlDataYci.Key));


                short? cvLeft  = null;
                short? cvRight = null;

                // Intarsia carrier types read their correction values through the intarsia getters
                // and every other type uses the standard getters; both are keyed by the single
                // pattern and the carrier's name byte.
                if (item.YcTableItemViewModel.YarnCarrierType is YcType.Intarsia1 or YcType.Intarsia2 /* StandardIntarsiaYc or Bus2000IntarsiaYc: the other version's intarsia carrier types */)
                {
                    if (itemYci is not null)
                    {
                        item.YcTableItemViewModel.GetYarnCarrierName(out byte ycName);

                        cvLeft  = itemYci.DataItem.GetIntarsiaCorrectionValueLeft(ParentViewModel.ParentViewModel.SinglePattern, ycName);
                        cvRight = itemYci.DataItem.GetIntarsiaCorrectionValueRight(ParentViewModel.ParentViewModel.SinglePattern, ycName);
                    }
                }
                else
                {
                    if (itemYci is not null)
                    {
                        item.YcTableItemViewModel.GetYarnCarrierName(out byte ycName);

                        cvLeft  = itemYci.DataItem.GetCorrectionValueLeft(ParentViewModel.ParentViewModel.SinglePattern, ycName);
                        cvRight = itemYci.DataItem.GetCorrectionValueRight(ParentViewModel.ParentViewModel.SinglePattern, ycName);
                    }
                }

                // Values arrive in tenths, so 35 becomes 3.5; without a value that side keeps 0.
                if (cvLeft.HasValue)
                {
                    item.YcLeft = cvLeft.Value / 10.0;
                }

                if (cvRight.HasValue)
                {
                    item.YcRight = cvRight.Value / 10.0;
                }

                // Row 0 has no earlier row, so the search is skipped; otherwise it starts at the
                // previous row, so source row 12 searches from row 11.
                if (sourceRow.RowIndex > 0 &&
                    fc.FindYarnCarrier(sourceRow.RowIndex - 1, controlDataYc.YcColorKey, out lastUsedRow)
                      is not null)
                {
                    item.LastUsedRow = lastUsedRow;
                }

                // Direction is read from the same source row; without an instruction, both
                // movement flags stay false.
                var cdCd = sourceRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

                if (cdCd.CarriageDirectionInstruction.HasValue)
                {
                    // Both right-moving variants count as moving right.
                    // Every other direction value counts as moving left.
                    if (cdCd.CarriageDirectionInstruction.Value is Data.PatternData.State.CarriageDirection.LeftToRight or Data.PatternData.State.CarriageDirection.LeftToRightYCA /* RightWithStop or RightWithoutStop: the other version's right-moving directions */)
                    {
                        item.MoveToRight = true;
                        item.MoveToLeft = false;
                    }
                    else
                    {
                        item.MoveToRight = false;
                        item.MoveToLeft = true;
                    }
                }

                item.YcTableItemViewModel = itemYc;
            }

            // Plating checks run whether or not a yarn carrier row was found; later matches
            // overwrite TableItemPlatingYarnCarrierViewModel, so slot 8 wins over slot 1 when both
            // match, while each ShowYpi flag stays set.
            if (itemPlatingYarnCarrierViewModel1 is not null)
            {
                item.TableItemPlatingYarnCarrierViewModel = itemPlatingYarnCarrierViewModel1;

                item.ShowYpi1 = true;
            }

            if (itemPlatingYarnCarrierViewModel2 is not null)
            {
                item.TableItemPlatingYarnCarrierViewModel = itemPlatingYarnCarrierViewModel2;

                item.ShowYpi2 = true;
            }

            if (itemPlatingYarnCarrierViewModel3 is not null)
            {
                item.TableItemPlatingYarnCarrierViewModel = itemPlatingYarnCarrierViewModel3;

                item.ShowYpi3 = true;
            }

            if (itemPlatingYarnCarrierViewModel4 is not null)
            {
                item.TableItemPlatingYarnCarrierViewModel = itemPlatingYarnCarrierViewModel4;

                item.ShowYpi4 = true;
            }

            if (itemPlatingYarnCarrierViewModel5 is not null)
            {
                item.TableItemPlatingYarnCarrierViewModel = itemPlatingYarnCarrierViewModel5;

                item.ShowYpi5 = true;
            }

            if (itemPlatingYarnCarrierViewModel6 is not null)
            {
                item.TableItemPlatingYarnCarrierViewModel = itemPlatingYarnCarrierViewModel6;

                item.ShowYpi6 = true;
            }

            if (itemPlatingYarnCarrierViewModel7 is not null)
            {
                item.TableItemPlatingYarnCarrierViewModel = itemPlatingYarnCarrierViewModel7;

                item.ShowYpi7 = true;
            }

            if (itemPlatingYarnCarrierViewModel8 is not null)
            {
                item.TableItemPlatingYarnCarrierViewModel = itemPlatingYarnCarrierViewModel8;

                item.ShowYpi8 = true;
            }

            items.Add(item);
        }


        // The list is wrapped read-only and not kept anywhere else, so the set of items is fixed
        // once construction ends.
        YcsToolTipItems = new ReadOnlyCollection<IControlDataItemYcsToolTipViewModel>(items);
    }

    public TechnicStateViewModel ParentViewModel { get; }

    public ReadOnlyCollection<IControlDataItemYcsToolTipViewModel> YcsToolTipItems { get; }

    /// <summary>
    /// The Ycs record set the items were built from, as returned by GetOrDefault.
    /// </summary>
    public IControlDataYcs ControlDataYcs { get; }
}
