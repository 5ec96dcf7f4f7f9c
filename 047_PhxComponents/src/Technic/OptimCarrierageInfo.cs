/*
 * Chooses a reversal extension in deci units from the configured system distance and holds it
 * alongside a fixed stroke shortening value.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.TechnicStrokeGeneration;

namespace Phx.Components.Technic
{
    internal class OptimCarrierageInfo
    {
        internal readonly int UmkehrverlaengerungNadelauswahlDeziNic;

        internal const int Hubverkuerzung_vertauschte_fang_masche_auswahl = 140;

        internal OptimCarrierageInfo(StrokeGenMcConfigData mcConfigData)
        {
            // Both thresholds are strict comparisons, so a distance of exactly 6.1 still gives 580
            // and exactly 5.1 gives 420.
            if (mcConfigData.MachineData.Attrib.System.SysDistance > 6.1)//13 Zoll Systemabstand (Schemaverkürzung groß, um 8,2)
            {
                UmkehrverlaengerungNadelauswahlDeziNic = 820;
            }
            else
            {
                if (mcConfigData.MachineData.Attrib.System.SysDistance > 5.1)//11 Zoll Systemabstand (Schemaverkürzung groß, um 5,8)
                {
                    UmkehrverlaengerungNadelauswahlDeziNic = 580;
                }
                else //9 Zoll Systemabstand (Schemaverkürzung um 4,2)
                {
                    UmkehrverlaengerungNadelauswahlDeziNic = 420;
                }
            }
        }
    }
}
