/*
 * Fills in missing gauge entries of a stitch length table from a template project that is loaded
 * once and cached. For a key the template also has, each node gets copies of the template main
 * node's gauge values whose GaugeId it lacks. For other keys, each node gets new values for every
 * gauge id of the template's first item, copying the mm and np values from the first gauge value
 * of the target item's own main node.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business;

internal static class PatchStitchLengthForGauges
{
    /// <summary>
    /// Loaded on the first call and reused by every later call.
    /// </summary>
    private static IModuleData tplModuleData;

    public static void PatchStitchLengthTable(ITableRefStitchLength targetTableStitchLength)
    {
        if (tplModuleData == null)
        {
            tplModuleData = DependencyInjectionFactory.GetInstance<IModuleData>();
            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(tplModuleData);
        }

        var templateTableStitchLength = tplModuleData.PatternProject.TableStitchLength;

        foreach (var targetTableItemRefStitchLength in targetTableStitchLength)
        {
            if (templateTableStitchLength.TryGetValue(targetTableItemRefStitchLength.Key,
                    out var templateTableItemRefStitchLength))
            {
                // Existing gauge ids on a node are kept; only ids missing from that node are added
                // from the template main node.
                var referenceGaugeNpMmValues = templateTableItemRefStitchLength.MainNode.GaugeNpMmValues;

                foreach (var tableItemNode in targetTableItemRefStitchLength.Nodes)
                    foreach (var referenceGaugeNpMmValue in referenceGaugeNpMmValues)
                        if (tableItemNode.GaugeNpMmValues.All(stitchLengthGaugeNpMmValue =>
                                stitchLengthGaugeNpMmValue.GaugeId != referenceGaugeNpMmValue.GaugeId))
                            tableItemNode.AddGaugeNpMmValue(referenceGaugeNpMmValue);
            } // end if reference table item contains our target key
            else
            {
                // The gauge id list comes from the template's first item.
                var gaugeIds = templateTableStitchLength.First().MainNode.GaugeNpMmValues
                    .Select(stitchLengthGaugeNpMmValue => stitchLengthGaugeNpMmValue.GaugeId).ToArray();

                foreach (var tableItemNode in targetTableItemRefStitchLength.Nodes)
                {
                    // When the target main node has no gauge values, the nodes of this item are
                    // left unchanged.
                    var targetRefGaugeNpMmValue = targetTableItemRefStitchLength.MainNode.GaugeNpMmValues.FirstOrDefault();

                    if (targetRefGaugeNpMmValue != null)
                        foreach (var gaugeId in gaugeIds)
                            if (tableItemNode.GaugeNpMmValues.All(stitchLengthGaugeNpMmValue =>
                                    stitchLengthGaugeNpMmValue.GaugeId != gaugeId))
                            {
                                var newValue = tableItemNode.CreateGaugeNpMmValue(gaugeId);

                                newValue.MmValue = targetRefGaugeNpMmValue.MmValue;
                                newValue.NpValue = targetRefGaugeNpMmValue.NpValue;
                                
                                tableItemNode.AddGaugeNpMmValue(newValue);
                            }
                }
            } // end of else reference table item contains our target key
        }
    }
}
