/*
 * Builds a machine-report yarn table for an order and writes it to and reads it from XML. Fill
 * gathers the used yarn carriers from every single pattern of the order and places them in a grid
 * by sensor layer, track and base position. It then walks that grid in order and emits one
 * YarnItem for each occupied slot, with a yarn key, a translated description and consumption
 * figures. WriteXml stores the totals and items under a "yarn" element, and ReadXml restores them.
 * Add casts to YarnItem, so the table only ever holds YarnItem instances.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

using System.Xml.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Data.MachineReport;

public class YarnTable : IYarnTable
{
   #region Public Properties

   /// <summary>
   /// Fill sets this to the sum of every consumption entry's length, including entries whose
   /// carrier never reaches the grid.
   /// </summary>
   public double TotalLength { get; set; }
   /// <summary>
   /// Fill sums weights with null counted as 0; WriteXml writes it only for report version 1.5 or
   /// later.
   /// </summary>
   public double TotalWeight { get; set; }

   #endregion

   //-------------------------------------------------------------------------

   #region Private Members

   private readonly List<YarnItem> table = new List<YarnItem>();

   #endregion

   //-------------------------------------------------------------------------

   #region Constructors

   public YarnTable()
   {
      TotalLength = 0;
      TotalWeight = 0;
   }

   #endregion

   //-------------------------------------------------------------------------

   #region IYarnTable

   public IEnumerable<IYarnItem> Items
   {
      get { return table; }
   }

   public IEnumerator<IYarnItem> GetEnumerator()
   {
      return table.GetEnumerator();
   }

   IEnumerator IEnumerable.GetEnumerator()
   {
      return GetEnumerator();
   }

   public void Add(IYarnItem item)
   {
      // Throws InvalidCastException if the item is some other IYarnItem implementation.
      table.Add((YarnItem) item);
   }
   #endregion

   //-------------------------------------------------------------------------

   #region IOwnSerializing

   public void Fill(ITechnicStateData state)
   {
      IPatternCollection patternCollection = state.SinglePattern.Order.PatternCollection;
      ITableRefYc tableYarnCarrier = state.SinglePattern.Order.TableYc;
      ITableRefYarn tableYarn = patternCollection.PatternProject.TableYarn;
      ITableRefYarnToColorAssignment tableYarnToColorAssignment = patternCollection.PatternProject.TableYarnToColorAssignment;
      ITableRefTechnicColor tableColor = state.SinglePattern.Order.TableYc.TableTechnicColor;
      IUsedFlagChecker usedFlagChecker = DependencyInjectionFactory.GetInstance<IUsedFlagChecker>();
      // May hold duplicate keys across patterns; it is only used with Contains, so duplicates do
      // no harm.
      List<Key16> usedYc = [];
      var yarnConsumptions = DependencyInjectionFactory.GetInstance<ICalculateYarnConsumption>().GetYcAndYarnConsumption(state.SinglePattern);
      foreach (ISinglePatternData singlePattern in state.SinglePattern.Order.SinglePatterns)
      {
         // A current technic state has its used flags recomputed before UsedYarnCarriers is read.
         // Otherwise the YcState is used. A pattern with neither adds no carriers.
         if (singlePattern.IsTechnicStateExisting && !singlePattern.TechnicState.IsOutOfDate)
         {
            usedFlagChecker.DetermineUsedYcForTechnicState(singlePattern.TechnicState, singlePattern.Order.TableYc, true);
            usedYc.AddRange(singlePattern.TechnicState.UsedYarnCarriers);
         }
         else if (singlePattern.YcState != null)
         {
            usedYc.AddRange(usedFlagChecker.GetUsedYcForYcState(singlePattern.YcState, true));
         }
      }

      byte SensUsed = patternCollection.PatternConfiguration.SensUsed;
      // Indexed as [layer, Track - 1, (int)BasePosition - 3]. Track must be 1..16 and the cast
      // base position 3..10, or the write throws IndexOutOfRangeException. For example, Track 2
      // with a base position value of 5 lands in [0, 1, 2]. Two carriers in the same slot leave
      // only the later one.
      var usedYarnTable = new ITableItemRefYc[4, 16, 8];
      foreach (ITableItemRefYc yc in tableYarnCarrier.Where(yc => usedYc.Contains(yc.Key)))
      {
         // Each level of SensUsed fills one more layer. Layers 2 to 4 use their own rail and base
         // position when these are set (rail > 0, position not NOT_SET), and otherwise fall back
         // to Track and BasePosition.
         if (SensUsed >= 1)
            usedYarnTable[0, yc.Track - 1, (int) yc.BasePosition - 3] = yc;
         if (SensUsed >= 2)
         {
            var trackIn = yc.RailInSEN2 > 0 ? yc.RailInSEN2 : yc.Track;
            BasePosition basePOsitionIn = yc.BasePositionSEN2 != BasePosition.NOT_SET ? yc.BasePositionSEN2 : yc.BasePosition;
            usedYarnTable[1, trackIn - 1, (int) basePOsitionIn - 3] = yc;
         }
         if (SensUsed >= 3)
         {
            var trackIn = yc.RailInSEN3 > 0 ? yc.RailInSEN3 : yc.Track;
            BasePosition basePOsitionIn = yc.BasePositionSEN3 != BasePosition.NOT_SET ? yc.BasePositionSEN3 : yc.BasePosition;
            usedYarnTable[2, trackIn - 1, (int) basePOsitionIn - 3] = yc;
         }
         if (SensUsed >= 4)
         {
            var trackIn = yc.RailInSEN4 > 0 ? yc.RailInSEN4 : yc.Track;
            BasePosition basePOsitionIn = yc.BasePositionSEN4 != BasePosition.NOT_SET ? yc.BasePositionSEN4 : yc.BasePosition;
            usedYarnTable[3, trackIn - 1, (int) basePOsitionIn - 3] = yc;
         }
      }

      // Totals are set before the loop because the percentages below divide by them.
      TotalLength = yarnConsumptions.Sum(e => e.Length);
      TotalWeight = yarnConsumptions.Sum(e => e.Weight ?? 0);
      for (ushort sensorIndex = 0; sensorIndex < 4; ++sensorIndex)
      {
         for (ushort trackIndex = 0; trackIndex < 16; ++trackIndex)
         {
            // The feeder name is 4 * trackIndex + 1 for every position on a track. For example,
            // trackIndex 2 gives 9.
            var firstYarnOnTrackIndex = (ushort) (4 * trackIndex);
            for (ushort posiIndex = 0; posiIndex < 8; ++posiIndex)
            {
               ITableItemRefYc yc = usedYarnTable[sensorIndex, trackIndex, posiIndex];
               if (yc != null)
               {
                  var yarn = new YarnItem();
                  yarn.YarnFeederName = (ushort) (firstYarnOnTrackIndex + 1);
                  // The technic color whose assigned carrier key equals this carrier's key, or
                  // null. It feeds both the key fallback and the description fallback.
                  var itemRefTechnicColor = yc.TableTechnicColor.FirstOrDefault(item => item.AssignedYarnCarrierKey.Key == yc.Key.Key);

                  // first check YcToNum if yarn is defined for the used Yc
                  if (yc.AssignedYarnColor.Key > 0)
                  {
                     yarn.YarnKey = yc.AssignedYarnColor.Key;
                  }
                  // for implicite assignment:
                  // for pure technical states with technical colors (=> macro option without apply changes on cps state action) 
                  // the used yarn colors are only assigned to technic colors and not to the assigned yarn carriers
                  else if (itemRefTechnicColor != null)
                  {
                     yarn.YarnKey = itemRefTechnicColor.Key.Key;
                  }
                  // fallback if no technical color is contained in table or the technical color is not assigned to the yarn carrier, use yarn feeder (in most cases the same value as yarn carrier!)
                  else
                  {
                     yarn.YarnKey = yc.Key.Key;
                  }

                  // The description comes from the yarn-to-color assignment for the chosen key. If
                  // the assignment points to a yarn (key > 0) that exists in the yarn table, that
                  // yarn's description wins; otherwise the assignment's own description is used.
                  // With no assignment, the description stays unset here.
                  var yarnToColorAssignmentKey = new Key16(yarn.YarnKey);
                  if (tableYarnToColorAssignment.TryGetValue(yarnToColorAssignmentKey, out var assignment))
                  {
                     if (assignment.YarnKey.Key > 0 && tableYarn.ContainsKey(assignment.YarnKey))
                     {
                        // get the description from the quality
                        yarn.Description = TranslationManager.GetTextByGID(tableYarn[assignment.YarnKey].Description);
                     }
                     else
                     {
                        yarn.Description = TranslationManager.GetTextByGID(assignment.Description);
                     }
                  }

                  // The technic color's description is used only if the steps above left the
                  // description empty and the color has non-blank text.
                  if (itemRefTechnicColor != null && string.IsNullOrEmpty(yarn.Description))
                  {
                     if (state.PatternProject.TableColor.TryGetValue(itemRefTechnicColor.Key, out var technicColor))
                     {
                        string colorDescription = technicColor.Description;
                        if (!string.IsNullOrWhiteSpace(colorDescription))
                        {
                           yarn.Description = TranslationManager.GetTextByGID(colorDescription);
                        }
                     }
                  }

                  // Matching is by carrier key and takes the first entry. Weight is copied only
                  // when positive; WeightType is always copied. For example, a length of 25
                  // against a TotalLength of 200 gives PercentLength 12.5. Zero values or totals
                  // leave the percentages unset.
                  if (yarnConsumptions.Any(e => e.YcKey.Key == yc.Key.Key))
                  {
                     YarnConsumptionForReport ycForYarn = yarnConsumptions.First(e => e.YcKey.Key == yc.Key.Key);
                     yarn.Length = ycForYarn.Length;
                     if (ycForYarn.Weight > 0)
                     {
                        yarn.Weight = ycForYarn.Weight;
                     }

                     yarn.WeightType = ycForYarn.WeightType;


                     if (ycForYarn.Length > 0 && TotalLength > 0)
                     {
                        yarn.PercentLength = 100.0 * ycForYarn.Length / TotalLength;
                     }

                     if (ycForYarn.Weight > 0 && TotalWeight > 0)
                     {
                        yarn.PercentWeight = 100.0 * ycForYarn.Weight / TotalWeight;
                     }

                     if (!string.IsNullOrWhiteSpace(ycForYarn.Producer))
                     {
                        yarn.Producer = ycForYarn.Producer;
                     }

                     if (!string.IsNullOrWhiteSpace(ycForYarn.Vendor))
                     {
                        yarn.Vendor = ycForYarn.Vendor;
                     }
                  }

                  // A carrier placed in several sensor layers produces one item per layer.
                  Add(yarn);
               }
            }
         }
      }
   }
   #endregion

   //-------------------------------------------------------------------------

   #region IXmlReaderWriter Members

   /// <summary>
   /// serializing given table
   /// </summary>
   /// <param name="parentNode"> xmlnode to serialize into </param>
   public void WriteXml(XElement parentNode)
   {
      // The new element is appended to parentNode before it is filled.
      var yarnNode = new XElement("yarn");
      parentNode.Add(yarnNode);
      // Formats with invariant culture and two decimals, so 12.5 is written as "12.50".
      yarnNode.Add(new XElement("totalLength", TotalLength.ToString("0.00", NumberFormatInfo.InvariantInfo)));
      if (MachineReport.UsedVersion >= MachineReport.Version_1_5)
         yarnNode.Add(new XElement("totalWeight", TotalWeight.ToString("0.00", NumberFormatInfo.InvariantInfo)));

      // Items keep table order. After Fill, that is sensor, then track, then position order.
      foreach (YarnItem item in table)
      {
         item.WriteXml(yarnNode);
      }
   }

   /// <summary>
   /// deserializing of given table
   /// </summary>
   /// <param name="reader"> reader of the current stream </param>
   public void ReadXml(XmlReader reader)
   {
      // Reads until the closing "yarn" element or the end of the stream. Names are compared
      // case-insensitively, and the order of elements is not checked. Items are appended to the
      // existing table without clearing it. Empty totalLength or totalWeight elements are skipped.
      while (reader.Read())
      {
         XmlNodeType nType = reader.NodeType;
         if (nType == XmlNodeType.EndElement && string.Compare(reader.Name, "yarn", System.StringComparison.InvariantCultureIgnoreCase) == 0)
         {
            break;
         }
         if (nType == XmlNodeType.Element && string.Compare(reader.Name, "totalLength", System.StringComparison.InvariantCultureIgnoreCase) == 0 && !reader.IsEmptyElement)
         {
            // Moves from the start tag to its text node, where ReadContentAsDouble can parse the
            // value.
            reader.Read();
            TotalLength = reader.ReadContentAsDouble();
         }
         if (nType == XmlNodeType.Element && string.Compare(reader.Name, "totalWeight", System.StringComparison.InvariantCultureIgnoreCase) == 0 && !reader.IsEmptyElement)
         {
            reader.Read();
            TotalWeight = reader.ReadContentAsDouble();
         }
         // A yarnItem is accepted only with exactly one attribute named "id" that parses as a
         // ushort. Any other yarnItem is ignored, although its child elements are still scanned by
         // this loop.
         if (nType == XmlNodeType.Element && string.Compare(reader.Name, "yarnItem", System.StringComparison.InvariantCultureIgnoreCase) == 0 && reader.AttributeCount == 1)
         {
            reader.MoveToNextAttribute();
            if (string.Compare(reader.Name, "id", System.StringComparison.InvariantCultureIgnoreCase) == 0 && ushort.TryParse(reader.Value, out var id))
            {
               var yarnTableItem = new YarnItem {YarnKey = id};
               // YarnItem.ReadXml continues from the attribute position and reads the item's
               // content.
               yarnTableItem.ReadXml(reader);
               table.Add(yarnTableItem);
            }
         }
      }
   }

   #endregion
}
