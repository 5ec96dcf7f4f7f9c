/*
 * Translates a recognized symbol id into a color key in two steps: the switch in
 * GetMcJacquardColorKey maps each of 40 known ids to a one-character symbol, and that character is
 * looked up in the MappingType table to get the Key16. Ids outside the switch yield Key16.Empty
 * instead of an exception. The table is built once during type initialization and is shared by
 * every caller.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Phx.Components.Data.PatternData
{
    /// <summary>
    /// Performs a map from recognized symbol id to color key depending on c64 statement of a mc jacquard project.
    /// </summary>
    public static class McJacquardSymbolToColorMap
    {
        /// <summary>
        /// Read-only wrapper around the symbol-to-key table, so entries cannot be added or removed
        /// through it. Keys are unique characters but values are not: 'y' and 'l' both give
        /// Key16(36), so two symbols can land on the same color and a key cannot always be traced
        /// back to one symbol. Key numbers are not contiguous or ordered by letter; for example 'Z'
        /// gives 13 while 'E' gives 21.
        /// </summary>
        public static ReadOnlyDictionary<char, Key16> MappingType = new ReadOnlyDictionary<char, Key16>(new Dictionary<char, Key16>
        {
            { '.', new Key16(1) },
            { 'A', new Key16(2) },
            { 'Y', new Key16(3) },
            { 'T', new Key16(4) },
            { '*', new Key16(5) },
            { 'I', new Key16(6) },
            { '+', new Key16(7) },
            { 'B', new Key16(8) },
            { 'G', new Key16(9) },
            { 'H', new Key16(10) },
            { 'O', new Key16(11) },
            { 'W', new Key16(12) },
            { 'Z', new Key16(13) },
            { 'E', new Key16(21) },
            { 'K', new Key16(18) },
            { 'L', new Key16(23) },
            { 'M', new Key16(20) },
            { 'P', new Key16(35) },
            { 'Q', new Key16(22) },
            { 'a', new Key16(28) },
            { 'y', new Key16(36) },
            { 't', new Key16(47) },
            { 'i', new Key16(52) },
            { 'b', new Key16(24) },
            { 'g', new Key16(48) },
            { 'h', new Key16(32) },
            { 'o', new Key16(33) },
            { 'w', new Key16(62) },
            { 'z', new Key16(40) },
            { 'e', new Key16(57) },
            { 'k', new Key16(15) },
            { 'l', new Key16(36) },
            { 'm', new Key16(56) },
            { 'p', new Key16(64) },
            { 'q', new Key16(42) },
            { '-', new Key16(55) },
            { '=', new Key16(54) },
            { 'N', new Key16(16) },
            { 'S', new Key16(61) },
            { 'X', new Key16(27) },
        });

        /// <summary>
        /// Gets the Key16 for a symbol id by choosing its character in the switch and reading that
        /// character's entry from MappingType. Every character used in the switch has an entry in
        /// the table, so these indexer lookups do not throw; a new case with a new character also
        /// needs a matching table entry, or the indexer throws KeyNotFoundException.
        /// </summary>
        public static Key16 GetMcJacquardColorKey(Phx.Components.Data.PatternData.State.SymbolId id)
        {
            // The id is cast to uint so the cases can be written as plain numbers; the cases
            // follow the table's entry order, not the numeric order of the ids, so each id must be
            // kept paired with its character by hand.
            switch ((uint)id)
            {
                // Example: id 2846 selects '.', whose table entry is Key16(1).
                case 2846:
                    return McJacquardSymbolToColorMap.MappingType['.'];
                case 2865:
                    return McJacquardSymbolToColorMap.MappingType['A'];
                case 2889:
                    return McJacquardSymbolToColorMap.MappingType['Y'];
                case 2884:
                    return McJacquardSymbolToColorMap.MappingType['T'];
                case 2842:
                    return McJacquardSymbolToColorMap.MappingType['*'];
                case 2873:
                    return McJacquardSymbolToColorMap.MappingType['I'];
                case 2843:
                    return McJacquardSymbolToColorMap.MappingType['+'];
                case 2866:
                    return McJacquardSymbolToColorMap.MappingType['B'];
                case 2871:
                    return McJacquardSymbolToColorMap.MappingType['G'];
                case 2872:
                    return McJacquardSymbolToColorMap.MappingType['H'];
                case 2879:
                    return McJacquardSymbolToColorMap.MappingType['O'];
                case 2887:
                    return McJacquardSymbolToColorMap.MappingType['W'];
                case 2890:
                    return McJacquardSymbolToColorMap.MappingType['Z'];
                case 2869:
                    return McJacquardSymbolToColorMap.MappingType['E'];
                case 2875:
                    return McJacquardSymbolToColorMap.MappingType['K'];
                case 2876:
                    return McJacquardSymbolToColorMap.MappingType['L'];
                case 2877:
                    return McJacquardSymbolToColorMap.MappingType['M'];
                case 2880:
                    return McJacquardSymbolToColorMap.MappingType['P'];
                case 2881:
                    return McJacquardSymbolToColorMap.MappingType['Q'];
                case 2897:
                    return McJacquardSymbolToColorMap.MappingType['a'];
                // Id 2921 picks 'y', which resolves to Key16(36).
                case 2921:
                    return McJacquardSymbolToColorMap.MappingType['y'];
                case 2916:
                    return McJacquardSymbolToColorMap.MappingType['t'];
                case 2905:
                    return McJacquardSymbolToColorMap.MappingType['i'];
                case 2898:
                    return McJacquardSymbolToColorMap.MappingType['b'];
                case 2903:
                    return McJacquardSymbolToColorMap.MappingType['g'];
                case 2904:
                    return McJacquardSymbolToColorMap.MappingType['h'];
                case 2911:
                    return McJacquardSymbolToColorMap.MappingType['o'];
                case 2919:
                    return McJacquardSymbolToColorMap.MappingType['w'];
                case 2922:
                    return McJacquardSymbolToColorMap.MappingType['z'];
                case 2901:
                    return McJacquardSymbolToColorMap.MappingType['e'];
                case 2907:
                    return McJacquardSymbolToColorMap.MappingType['k'];
                // Id 2908 picks 'l', which also resolves to Key16(36), the same key as 'y'.
                case 2908:
                    return McJacquardSymbolToColorMap.MappingType['l'];
                case 2909:
                    return McJacquardSymbolToColorMap.MappingType['m'];
                case 2912:
                    return McJacquardSymbolToColorMap.MappingType['p'];
                case 2913:
                    return McJacquardSymbolToColorMap.MappingType['q'];
                case 2845:
                    return McJacquardSymbolToColorMap.MappingType['-'];
                case 2861:
                    return McJacquardSymbolToColorMap.MappingType['='];
                case 2878:
                    return McJacquardSymbolToColorMap.MappingType['N'];
                case 2883:
                    return McJacquardSymbolToColorMap.MappingType['S'];
                case 2888:
                    return McJacquardSymbolToColorMap.MappingType['X'];
                // Any id not listed above returns Key16.Empty, so an unknown symbol shows up as an
                // empty key rather than as an exception.
                default:
                    return Key16.Empty;
            }
        }
    }


}
