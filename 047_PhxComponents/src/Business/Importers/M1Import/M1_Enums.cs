/*
 * Names the M1 repeat subtype numbers 0 to 23 that AdditionalM1CycleData.m1RaportSubType stores
 * for a column cycle. Members with the row_ prefix take 1 to 14 and those with the col_ prefix
 * take 15 to 22, with Rapport at 0 and SintralFunction at 23; the explicit values tie each name to
 * its number.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;

namespace Phx.Components.Business.Importers.M1Import
{
    internal class M1_Enums
    {
        internal enum M3_MDV_RapportSubtype
        {
            Rapport = 0,
            row_SwitchCase = 1,
            row_Endlos = 2,
            row_KlemmSwitchCase = 3,
            row_Invers = 4,
            row_KWLaengenausgleich = 5,
            row_KWWiederholungKurzarm = 6,
            row_KWMarkierung = 7,
            row_FullyFashionUebergang = 8,
            row_RepeatToVmax = 9,
            row_VersatzNachfassen = 10,
            row_AdjustWidthModul = 11,
            row_Markierung1 = 12,
            row_Markierung2 = 13,
            row_Markierung3 = 14,
            col_WiederholbaresTeil = 15,
            col_MittelTeil = 16,
            col_AnschlussTeil = 17,
            col_KWRandbereich = 18,
            col_KWWiederholung = 19,
            col_KWRandbereichAlternativ = 20,
            col_KWZwischenraum = 21,
            col_tZwischenraumArmLiRe = 22,
            SintralFunction = 23
        }
    }
}
