/*
 * Links each of 40 building-block guids to a pair of symbol ids, an mcJACQUARD id and a normal id,
 * in a single dictionary built once when the class is first used. The collection initializer
 * routes each entry through the private Add extension, which turns the plain int pair into
 * SymbolId values before storing it. Lookups by guid use the dictionary's hashed TryGetValue and
 * fall back to a fixed id when the guid is missing. Lookups by either symbol id scan the entries
 * one by one and fall back to default values instead.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Phx.Components.Data.PatternData.State;


namespace Phx.Components.Data.PatternData
{
    /// <summary>
    /// Maps the guids of mcJACQUARD building blocks
    /// to their mcJACQUARD symbol id and their normal symbol id
    /// </summary>
    public static class McJacquardSymbolModuleGuidToSymbolIdMap
    {
        /// <summary>
        /// Key is the building-block guid; value is (mcJacSymbolId, normalSymbolId). In every row
        /// the mcJACQUARD id is the normal id plus 1300, for example 2846 and 1546, but no method
        /// relies on that. Both the mcJACQUARD ids and the normal ids are distinct across all rows,
        /// so every reverse lookup below has at most one match. A duplicate guid would make the
        /// initializer throw when the class is first used.
        /// </summary>
        public static ReadOnlyDictionary<System.Guid, (SymbolId mcJacSymbolId, SymbolId normalSymbolId)> MappingGuidToSymbolId = new(
            new Dictionary<System.Guid, (SymbolId mcJacSymbolId, SymbolId normalSymbolId)>()
                {
                    { new System.Guid("2A12E6F4-0B18-4103-862A-9ACF4D0C00AA"), (2846, 1546) },
                    { new System.Guid("0F699F89-FE30-4D5C-8120-32CDCE2C4CD0"), (2865, 1565) },
                    { new System.Guid("ABD3CB33-6C17-42A9-B267-9293B3882145"), (2889, 1589) },
                    { new System.Guid("3E59A5BD-98FA-4042-823A-FD571EE451FA"), (2884, 1584) },
                    { new System.Guid("CB10DA9D-A7E2-4298-AA85-4CA98A2649F3"), (2842, 1542) },
                    { new System.Guid("E4540B5C-3519-443F-B095-9667871009C0"), (2873, 1573) },
                    { new System.Guid("AC4FB85E-0892-40DD-99E1-C9D0F04B4F39"), (2843, 1543) },
                    { new System.Guid("1A633ADC-2B33-4DD3-8440-69B885E0612B"), (2866, 1566) },
                    { new System.Guid("CB920322-074A-4BBD-864A-89BEBC8F5D75"), (2871, 1571) },
                    { new System.Guid("D42155B0-42B6-4186-BA60-737FC5D4702A"), (2872, 1572) },
                    { new System.Guid("4B0466B4-6888-4115-BE71-C8082BC0A717"), (2879, 1579) },
                    { new System.Guid("40EBE6F6-DF71-429A-B623-90914BF431FB"), (2887, 1587) },
                    { new System.Guid("55B89BA5-F219-413F-8558-5750B4B5C5C5"), (2890, 1590) },
                    { new System.Guid("EDF3CC9C-9FF5-4ACD-BEA9-4F8A1D1F49D1"), (2869, 1569) },
                    { new System.Guid("2D9FEB72-8B9A-486B-8C73-174AFFAC1982"), (2875, 1575) },
                    { new System.Guid("438583B6-DD16-48C8-8DCE-77B761733D09"), (2876, 1576) },
                    { new System.Guid("D66A13BB-21C4-4BE9-A116-D3C61C0126BA"), (2877, 1577) },
                    { new System.Guid("FE19C9A0-659C-4D53-80CA-182761161043"), (2880, 1580) },
                    { new System.Guid("4DADCFA4-367A-4DD8-B9C4-016D7900DE0E"), (2881, 1581) },
                    { new System.Guid("A93A06F4-81BA-441D-A871-C2A780D56F9E"), (2897, 1597) },
                    { new System.Guid("01B3DA9A-41F9-4A69-A86B-4F1661FEA8CE"), (2921, 1621) },
                    { new System.Guid("094E5B7D-25C1-402C-8E04-4D6A6A351B4B"), (2916, 1616) },
                    { new System.Guid("E9E926D5-CB4B-44EC-9C5B-12ED5129DE7C"), (2905, 1605) },
                    { new System.Guid("FC7E72FD-C20A-4655-AE64-C0E20B01F8F5"), (2898, 1598) },
                    { new System.Guid("15C69E0B-AF6E-40B9-BBE7-4C6C41984979"), (2903, 1603) },
                    { new System.Guid("0E3E1D54-A666-4628-9834-8783FC143350"), (2904, 1604) },
                    { new System.Guid("71194B09-D967-474C-88AC-51BB4C405620"), (2911, 1611) },
                    { new System.Guid("24D84758-27E5-4AA8-A9AE-462BF212AC5B"), (2919, 1619) },
                    { new System.Guid("5F892E5E-0689-44D2-AB93-3133B9313446"), (2922, 1622) },
                    { new System.Guid("2E3DC947-89CE-4D9B-A142-CE1D244F560A"), (2901, 1601) },
                    { new System.Guid("884A323F-D531-4BF8-A371-9F3AE88F8133"), (2907, 1607) },
                    { new System.Guid("CA6B6E07-75E6-48FC-B2A8-D72F69796310"), (2908, 1608) },
                    { new System.Guid("87ACDFC8-F258-4F61-AB97-F2071CCAF9E3"), (2909, 1609) },
                    { new System.Guid("33B80527-7461-47B5-B369-28D3A15BE04B"), (2912, 1612) },
                    { new System.Guid("57D07E84-731B-429D-8F6B-4A030BBFD8EE"), (2913, 1613) },
                    { new System.Guid("22E66951-B0A5-4B85-9BF0-FD3C0BA69583"), (2845, 1545) },
                    { new System.Guid("435EB92B-F90E-41CD-B584-4F69621AC669"), (2861, 1561) },
                    { new System.Guid("67B051D3-85A9-4509-8E76-5BFAC5FF68D2"), (2878, 1578) },
                    { new System.Guid("C0D0BD89-F0D5-4F69-A8FA-AC1B9E69DD72"), (2883, 1583) },
                    { new System.Guid("D0BDB5DD-4080-4512-BFC5-9B5E5D73AEC8"), (2888, 1588) },
                });

        /// <summary>
        /// Lets the table above give each pair as plain symbol numbers.
        /// </summary>
        private static void Add(this Dictionary<System.Guid, (SymbolId mcJacSymbolId, SymbolId normalSymbolId)> map, System.Guid guid, (int mcJacSymbolId, int normalSymbolId) symbolIds)
            => map.Add(guid, ((SymbolId)symbolIds.mcJacSymbolId, (SymbolId)symbolIds.normalSymbolId));

        /// <summary>
        /// Let you iterate over all mcJacquard Symbols
        /// </summary>
        public static IReadOnlyCollection<SymbolId> GetMcJacSymbolIds =>
            MappingGuidToSymbolId.Select(a => a.Value.mcJacSymbolId).ToList();

        /// <summary>
        /// Let you iterate over all normal Symbols
        /// </summary>
        public static IReadOnlyCollection<SymbolId> GetNormalSymbolIds =>
            MappingGuidToSymbolId.Select(a => a.Value.normalSymbolId).ToList();

        /// <summary>
        /// Let you iterate over all guids
        /// </summary>
        public static IReadOnlyCollection<System.Guid> GetGuids =>
            MappingGuidToSymbolId.Select(a => a.Key).ToList();

        /// <summary>
        /// Returns the mcJACQUARD symbol id for a building-block guid, using the hashed key lookup
        /// rather than a scan.
        /// </summary>
        public static SymbolId GetMcJacSymbolId(System.Guid guid)
        {
            // An unknown guid yields SymbolId 1336, which is not one of the table's ids. Callers
            // can therefore compare against it to detect a miss.
            return MappingGuidToSymbolId.TryGetValue(
                guid,
                out (SymbolId mcJacSymbolId, SymbolId normalSymbolId) symbolIds)
                       ? symbolIds.mcJacSymbolId
                       : (SymbolId)1336;
        }

        /// <summary>
        /// Same lookup as GetMcJacSymbolId, but returns the second element of the stored pair.
        /// </summary>
        public static SymbolId GetNormalSymbolId(System.Guid guid)
        {
            // A miss gives the same 1336 fallback as GetMcJacSymbolId, so that value alone does
            // not show which id kind was requested.
            return MappingGuidToSymbolId.TryGetValue(
                guid,
                out (SymbolId mcJacSymbolId, SymbolId normalSymbolId) symbolIds)
                       ? symbolIds.normalSymbolId
                       : (SymbolId)1336;
        }

        /// <summary>
        /// Reverse lookup from an mcJACQUARD id to its guid, done as a linear scan over all
        /// entries.
        /// </summary>
        public static System.Guid GetGuidByMcJacSymbolId(SymbolId mcJacSymbolId)
        {
            // If no entry matches, FirstOrDefault returns a default KeyValuePair, so the result is
            // the default Guid. Because the ids are distinct, enumeration order cannot change
            // which guid is found.
            return MappingGuidToSymbolId
                .FirstOrDefault(a => a.Value.mcJacSymbolId == mcJacSymbolId).Key;
        }

        /// <summary>
        /// Reverse lookup from a normal id to its guid, with the same linear scan and the same
        /// default-Guid result on a miss.
        /// </summary>
        public static System.Guid GetGuidByNormalSymbolId(SymbolId normalSymbolId)
        {
            return MappingGuidToSymbolId
                .FirstOrDefault(a => a.Value.normalSymbolId == normalSymbolId).Key;
        }

        /// <summary>
        /// Converts an mcJACQUARD id to its normal id through the shared row, for example 2846
        /// gives 1546.
        /// </summary>
        public static SymbolId GetNormalSymbolIdByMcJacSymbolId(SymbolId mcJacSymbolId)
        {
            // On a miss this returns the default SymbolId, not the 1336 fallback used by the
            // guid-based getters. Callers must therefore check for a different sentinel here.
            return MappingGuidToSymbolId
                .FirstOrDefault(a => a.Value.mcJacSymbolId == mcJacSymbolId).Value.normalSymbolId;
        }

        /// <summary>
        /// Converts a normal id to its mcJACQUARD id, for example 1546 gives 2846. It scans the
        /// entries in the same way as the other reverse lookups.
        /// </summary>
        public static SymbolId GetMcJacSymbolIdByNormalSymbolId(SymbolId normalSymbolId)
        {
            // An unmatched normal id gives the default SymbolId, because the value tuple of the
            // default KeyValuePair holds defaults in both positions.
            return MappingGuidToSymbolId
                .FirstOrDefault(a => a.Value.normalSymbolId == normalSymbolId).Value.mcJacSymbolId;
        }
    }
}
