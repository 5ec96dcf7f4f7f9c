/*
 * Builds a report list of bobbins, one for each yarn carrier of the order that a current single
 * pattern uses, and writes or reads that list as XML. Fill collects the used carriers from each
 * single pattern's technic state or carrier state and takes per-carrier consumption from an
 * injected calculator. It then walks the order's carrier table in enumeration order and numbers
 * the used carriers from 1. Each item gets a yarn key, a thread count, consumption with its
 * percentages of the totals, feed-wheel data and a translated description. WriteXml emits the
 * total length followed by each item, and ReadXml reads them back until the closing bobbins
 * element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;

using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Translation;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Data.MachineReport
{
    internal class BobbinTable : IBobbinTable
    {
        #region Implementation of IEnumerable

        public IEnumerable<IBobbinItem> Items { get { return _Table; } }
        public IEnumerator<IBobbinItem> GetEnumerator()
        {
            return _Table.GetEnumerator();
        }

        #endregion

        #region Implementation of IEnumerable

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }

        #endregion

        /// <summary>
        /// Holds items in insertion order; Items and the enumerators hand out this list itself, so
        /// callers see items added later.
        /// </summary>
        private readonly List<IBobbinItem> _Table = new List<IBobbinItem>();

        public double TotalLength { get; set; }

        public double TotalWeight { get; set; }

        public void Add(IBobbinItem item)
        {
            _Table.Add(item);
        }

        /// <summary>
        /// Matches carriers by their Key value, not by reference, and returns ids in table order,
        /// or an empty list when nothing matches.
        /// </summary>
        public List<int> GetBobbinIDs(Key16 ycID)
        {
            var ret = new List<int>();
            foreach (var item in _Table.Where(e => e.YcID.Key == ycID.Key))
            {
                ret.Add(item.BobbinID);
            }

            return ret;
        }

        /// <summary>
        /// Items are appended to whatever the table already holds; nothing is cleared first.
        /// </summary>
        public void Fill(ITechnicStateData state)
        {
            // True only when the machine's active feed wheel type is not None; it gates every
            // feed-wheel field set below.
            var useFeed = state.SinglePattern.Order.PatternCollection.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType()
                != Phx.Components.Data.PatternData.Machine.FeedWheelType.None;
            var patFourn = state.SinglePattern.Order.TableFournisseurGroup.ToList();
            var patternYc = state.SinglePattern.Order.TableYc;
            var patternYarn = state.PatternProject.TableYarn;
            var patternYca = state.PatternProject.TableYarnToColorAssignment;
            var check = DependencyInjectionFactory.GetInstance<IUsedFlagChecker>();

            List<Key16> usedYcList = new List<Key16>();

            IList<YarnConsumptionForReport> yarnConsumption = DependencyInjectionFactory.GetInstance<ICalculateYarnConsumption>().GetYcAndYarnConsumption(state.SinglePattern);

            // Every single pattern of the order is scanned, not only the one in the state, so a
            // carrier used by any of them gets a bobbin.
            foreach (var sp in state.SinglePattern.Order.SinglePatterns)
            {
                // An existing, up-to-date technic state wins; otherwise the carrier state is used,
                // and a pattern with neither adds nothing. The list may hold duplicates, which is
                // harmless because it is only queried with Contains.
                if ((sp.IsTechnicStateExisting) && (!sp.TechnicState.IsOutOfDate))
                {
                    check.DetermineUsedYcForTechnicState(sp.TechnicState, sp.Order.TableYc, true);
                    usedYcList.AddRange(sp.TechnicState.UsedYarnCarriers);
                }
                else if (sp.YcState != null)
                {
                    var usedYcs = check.GetUsedYcForYcState(sp.YcState, true);
                    usedYcList.AddRange(usedYcs);
                }
            }

            // These totals cover every consumption entry, with a missing weight counted as 0, and
            // they are the denominators of the percentages below.
            TotalLength = yarnConsumption.Sum(e => e.Length);
            TotalWeight = yarnConsumption.Sum(e => e.Weight ?? 0);

            // Incremented only for used carriers, so ids run 1..n without gaps: if carriers A, B
            // and C exist and only A and C are used, they get ids 1 and 2.
            ushort bobbinid = 0;
            foreach (var item in patternYc)
            {
                if (usedYcList.Contains(item.Key))
                {
                    var newitem = new BobbinItem();
                    newitem.BobbinID = ++bobbinid;
                    newitem.YcID = item.Key;

                    Key16 yarnKey;
                    // The technic color assigned to this carrier; it is also reused later to
                    // override the description.
                    var tableTechnicColor = item.TableTechnicColor.FirstOrDefault(curr => curr.AssignedYarnCarrierKey.Key == item.Key.Key);
                    // Precedence for the yarn key is: an assigned yarn color with a key above 0,
                    // then the matched technic color, then the carrier's own key.
                    if (item.AssignedYarnColor.Key > 0)
                    {
                        //Setting of yarn Key taken from the state
                        yarnKey = item.AssignedYarnColor;
                    }
                    else if (tableTechnicColor != null) 
                    {
                        yarnKey = tableTechnicColor.Key;
                    }
                    else 
                    {
                        yarnKey = item.Key;
                    }

                    newitem.YarnID = yarnKey.Key;

                    // Check table for "AssignedYarnColorcolor
                    ITableItemRefYarnToColorAssignment yarnColorItem;
                    // Thread count is taken only when the assignment exists, has a non-zero yarn
                    // key and the main-index query finds no other entry; otherwise it keeps its default.
                    if (patternYca.TryGetValue(yarnKey, out yarnColorItem) &&
                        (!(from e in patternYca where !ReferenceEquals(e, yarnColorItem) && e.MainIndex == yarnColorItem.MainIndex select e).Any()) &&
                        yarnColorItem.YarnKey.Key != 0)
                    {
                        ITableItemRefYarn yarnItem;
                        if (patternYarn.TryGetValue(yarnColorItem.YarnKey, out yarnItem))
                        {
                            // Only positive thread counts are copied; otherwise ThreadsInYarn
                            // keeps its default.
                            if (yarnItem.ThreadsInYarn > 0)
                                newitem.ThreadsInYarn = (ushort)yarnItem.ThreadsInYarn;
                        }

                    }
                    // Only the first consumption entry for this carrier is used; a carrier without
                    // one keeps default consumption values.
                    if (yarnConsumption.Any(e => e.YcKey.Key == item.Key.Key))
                    {
                        var carrierConsumption = yarnConsumption.First(e => e.YcKey.Key == item.Key.Key);
                        newitem.Length = carrierConsumption.Length;
                        newitem.Weight = carrierConsumption.Weight;
                        newitem.WeightType = carrierConsumption.WeightType;
                        // Percentages are set only when both the part and the total are positive,
                        // which avoids dividing by zero. For example, a length of 25 out of a
                        // total of 200 gives 12.5. A null weight fails the test and leaves
                        // PercentWeight unset.
                        if ((carrierConsumption.Length > 0)&&(TotalLength>0))
                        {
                            newitem.PercentLength = 100.0 * carrierConsumption.Length / TotalLength;
                        }
                        if ((carrierConsumption.Weight > 0d)&& (TotalWeight > 0)){
                            newitem.PercentWeight = 100.0 * carrierConsumption.Weight / TotalWeight;
                        }
                        // Producer and vendor are taken only when they contain non-blank text.
                        if (!string.IsNullOrWhiteSpace(carrierConsumption.Producer))
                        {
                            newitem.Producer = carrierConsumption.Producer;
                        }


                        if (!string.IsNullOrWhiteSpace(carrierConsumption.Vendor))
                        {
                            newitem.Vendor = carrierConsumption.Vendor;
                        }
                    }

                    // Requires both an active feed wheel and a group on the carrier. The model
                    // comes from the first fournisseur group with the same key and stays unset if
                    // there is none.
                    newitem.UseFeedWheel = (useFeed && (item.FournisseurGroup.HasValue));
                    if (useFeed)
                    {
                        if (item.FournisseurGroup.HasValue)
                        {
                            newitem.FeedWheelGroup = item.FournisseurGroup.Value.Key;
                            var fg = patFourn.Where(e => e.Key.Key == item.FournisseurGroup.Value.Key).ToList();
                            if (fg.Any())
                            {
                                newitem.FeedWheelType = fg.First().Model;
                            }
                        }
                    }

                    // The default description comes from the carrier; it is replaced by the
                    // project color's description when the technic color resolves to one with
                    // non-blank text.
                    newitem.Description = TranslationManager.GetTextByGID(item.GetDescription(state.SinglePattern));
                    if (tableTechnicColor != null)
                    {
                        var colorKey = tableTechnicColor.Key;
                        ITableItemRefColor color;
                        if (state.PatternProject.TableColor.TryGetValue(colorKey, out color))
                        {
                            var tmpDescription = color.Description;
                            if (!string.IsNullOrWhiteSpace(tmpDescription))
                            {
                                newitem.Description = TranslationManager.GetTextByGID(tmpDescription);
                            }
                        }
                    }

                    Add(newitem);
                }
            }
        }


        #region Serializable

        /// <summary>
        /// Creates one bobbins element under parentNode. The total length is written with two
        /// decimals in invariant culture, so 1234.5 becomes "1234.50", and each item then writes
        /// its own element inside.
        /// </summary>
        public void WriteXml(XElement parentNode)
        {
            var table = new XElement("bobbins");
            parentNode.Add(table);

            table.Add(new XElement("totalLength", TotalLength.ToString("0.00", NumberFormatInfo.InvariantInfo)));
            foreach (var bob in _Table)
            {
                bob.WriteXml(table);
            }
        }

        /// <summary>
        /// Reads forward until an end element named bobbins (compared case-insensitively) or until
        /// the input runs out. Elements other than bobbin and totalLength are skipped.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.EndElement:
                        if (string.Compare(reader.Name, "bobbins", System.StringComparison.InvariantCultureIgnoreCase) == 0) return;
                        break;
                    case XmlNodeType.Element:
                        // A bobbin is accepted only with exactly one attribute, named id, that
                        // parses as a ushort. BobbinItem.ReadXml then continues with the reader
                        // positioned on that attribute.
                        if ((string.Compare(reader.Name, "bobbin", System.StringComparison.InvariantCultureIgnoreCase) == 0) && (reader.AttributeCount == 1))
                        {
                            reader.MoveToNextAttribute();
                            ushort id;
                            if ((string.Compare(reader.Name, "id", System.StringComparison.InvariantCultureIgnoreCase) == 0) && ushort.TryParse(reader.Value, out id))
                            {
                                var newitem = new BobbinItem { BobbinID = id };
                                newitem.ReadXml(reader);
                                _Table.Add(newitem);
                            }
                        }
                        else if (string.Compare("totalLength", reader.Name, System.StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            // Moves onto the text node so that ReadContentAsDouble parses the
                            // element's content.
                            reader.Read();
                            TotalLength = reader.ReadContentAsDouble();
                        }
                        break;
                }
            }
        }

        #endregion
    }
}
