using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Phx.Components.Technic
{
    internal partial class CACheck : ICACheck
    {
        private readonly Dictionary<CACheckMessageKind, EvidenceMessage> cacErrorMessages = new Dictionary<CACheckMessageKind, EvidenceMessage>();
        private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
        /// <summary>
        /// List of Symbols that are allowed in the search row pattern
        /// If a symbol is not in the list the pattern will not be accepted in Cad
        /// </summary>
        private readonly SymbolRange[] allowedSymbolsInSearchRowCa =
        {
            new ((ushort)SymbolId.OpenPartition, (ushort)SymbolId.OpenPartition),
            new ((ushort)SymbolId.LatchTape, (ushort)SymbolId.LatchTape),
            new ((ushort)SymbolId.Partition, (ushort)SymbolId.Partition),
            new ((ushort)SymbolId.DirectionLeft, (ushort)SymbolId.DirectionRight),
            new ((ushort)SymbolId.CaRowEnd, (ushort)SymbolId.CaRowEnd),
            new ((ushort)SymbolId.NaFlipFlopStart, (ushort)SymbolId.NaFlipFlopEnd),
        };

        /// <summary>
        /// List of Symbols that are allowed in the repeat row pattern
        /// If a symbol is not in the list the repeat row pattern will not be accepted in Cad
        /// </summary>
        private readonly SymbolId[] allowedSymbolsInRepeatRowCa =
        {
            SymbolId.Jacquard,
            SymbolId.Repeat,
            SymbolId.WaveDriveMarker0,
            SymbolId.WaveDriveMarker1,
            SymbolId.FromRearToFront,
            SymbolId.FromFrontToRear,
            SymbolId.MultiRepeat,
            SymbolId.MultiBredChain,
            SymbolId.MultiTuckChain,
            SymbolId.PatternRepeat,
            SymbolId.ExcessWidthStart,
            SymbolId.MultiExcessWidthStart,
            SymbolId.ExcessWidthStart2,
            SymbolId.ExcessWidthEnd,
            SymbolId.MultiExcessWidthEnd,
            SymbolId.ExcessWidthEnd2,
            SymbolId.Heel,
            SymbolId.Patterning,
            SymbolId.Cro,
            SymbolId.Cut,
            SymbolId.Knotting,
            SymbolId.Zigzag,
            SymbolId.Gripper,
            SymbolId.ClosePicker,
            SymbolId.ExcessWidthStart3,
            SymbolId.ExcessWidthEnd3,
            SymbolId.CaRowEnd,
        };

        /// <summary>
        /// List of Symbols that are allowed in the repeat row pattern of the next row if excess width was true
        /// If a symbol is not in the list the repeat row pattern will not be accepted in Cad
        /// </summary>
        private readonly SymbolRange[] allowedSymbolsInAlternativeExcessWidthRowCa =
        {
            new ((ushort)SymbolId.MultiPattern1, (ushort)SymbolId.MultiPattern99),
            new ((ushort)SymbolId.Friction, (ushort)SymbolId.Friction),
            new ((ushort)SymbolId.Partition, (ushort)SymbolId.Partition),
            new ((ushort)SymbolId.CaRowEnd, (ushort)SymbolId.CaRowEnd),
        };

        /// <summary>
        /// List of Symbols that are allowed in the Key column pattern
        /// If a symbol is not in the list the key column pattern will not be accepted in Cad
        /// </summary>
        private readonly SymbolId[] allowedSymbolsInShapeColumnCa =
        {
            SymbolId.DoubleParentheses,
            SymbolId.Plus,
            SymbolId.GlobalKnitMark,
            SymbolId.CaRowEnd,
        };

        /// <summary>
        /// List of Symbols that are allowed in the Jacquard or reference column pattern
        /// If a symbol is not in the list the color column pattern will not be accepted in Cad
        /// </summary>
        private readonly SymbolId[] allowedSymbolsInColorColumnCa =
        {
            SymbolId.PreDefinedColorNoMarker,
            SymbolId.PreDefinedColor,
            SymbolId.TableColorStringAdded,
            SymbolId.TableColorString,
            SymbolId.TableColorStringNoMarker,
            SymbolId.TableColorStringAddedNoMarker,
            SymbolId.NotInSearchTableColor,
            SymbolId.PlaceHolder,
            SymbolId.Partition,
        };

        /// <summary>
        /// Reference column whitelist as inclusive symbol ranges. Each color family contributes its
        /// whole First..Last block, so a new symbol placed between those bounds in SymbolId is
        /// accepted without touching this list. CaRowEnd is listed as a one-symbol range so the row
        /// terminator passes too.
        /// </summary>
        private readonly SymbolRange[] allowedSymbolsInReferenceColumnCa =
        {
            new ((ushort)SymbolId.FirstRefColor, (ushort)SymbolId.LastRefColor),
            new ((ushort)SymbolId.FirstContrastRefColor, (ushort)SymbolId.LastContrastRefColor),
            new ((ushort)SymbolId.FirstThreeColorRefColor, (ushort)SymbolId.LastThreeColorRefColor),
            new ((ushort)SymbolId.FirstPriorityColor, (ushort)SymbolId.LastPriorityColor),
            new ((ushort)SymbolId.FirstContrastPriorityColor, (ushort)SymbolId.LastContrastPriorityColor),
            new ((ushort)SymbolId.FirstThreeColorPriorityColor, (ushort)SymbolId.LastThreeColorPriorityColor),
            new ((ushort)SymbolId.FirstFourColorRefColor, (ushort)SymbolId.LastFourColorRefColor),
            new ((ushort)SymbolId.FirstOutOfRepeatRefColor, (ushort)SymbolId.LastOutOfRepeatRefColor),
            new ((ushort)SymbolId.FirstVariableCarrierColorsRefColor, (ushort)SymbolId.LastVariableCarrierColorsRefColor),
            new ((ushort)SymbolId.FirstAdaptivePriorityColor, (ushort)SymbolId.LastAdaptivePriorityColor),
            new ((ushort)SymbolId.FirstAdaptiveContrastPriorityColor, (ushort)SymbolId.LastAdaptiveContrastPriorityColor),
            new ((ushort)SymbolId.FirstAdaptiveThreeColorPriorityColor, (ushort)SymbolId.LastAdaptiveThreeColorPriorityColor),
            new ((ushort)SymbolId.CaRowEnd, (ushort)SymbolId.CaRowEnd),
        };

        /// <summary>
        /// Repeat column whitelist: the MultiPattern1..MultiPattern99 block, plus Zigzag and
        /// CaRowEnd as single-symbol ranges.
        /// </summary>
        private readonly SymbolRange[] allowedSymbolsInRepeatColumnCa =
        {
            new ((ushort)SymbolId.MultiPattern1, (ushort)SymbolId.MultiPattern99),
            new ((ushort)SymbolId.Zigzag, (ushort)SymbolId.Zigzag),
            new ((ushort)SymbolId.CaRowEnd, (ushort)SymbolId.CaRowEnd),
        };

        /// <summary>
        /// Only these three needle actions are accepted on function rows. They overlap with the
        /// ones TypeBOnFunctionRow reports as false, so changing one list usually means checking
        /// the other.
        /// </summary>
        private readonly NeedleActionId[] allowedNeedleActionsInFunctionRowsCa =
        {
            // NeedleActionId.Upper, (other version)
            // NeedleActionId.Middle, (other version)
            // NeedleActionId.Reduce, (other version)
        };

        /// <summary>
        /// Needle actions that count as type A on a function row. Anything not listed, including
        /// unknown or new values, falls to false.
        /// </summary>
        internal static bool TypeAOnFunctionRow(NeedleActionId naID) => naID switch
        {

            // NeedleActionId.HalfMid => true, (other version)
            // NeedleActionId.HalfMidRear => true, (other version)
            // NeedleActionId.Aa => true, (other version)
            // NeedleActionId.BaA => true, (other version)
            // NeedleActionId.HalfMidMid => true, (other version)
            // NeedleActionId.HalfMidReduce => true, (other version)
            _ => false,
        };

        /// <summary>
        /// BaB and BaD are kept apart from TypeAOnFunctionRow. They return true here but false
        /// there, so a caller can treat them as either type A or an exception case.
        /// </summary>
        internal static bool TypeAorExcOnFunctionRow(NeedleActionId naID) => naID switch
        {
            // NeedleActionId.BaB => true, (other version)
            // NeedleActionId.BaD => true, (other version)
            _ => false,
        };

        /// <summary>
        /// This is an exclusion list, so every needle action not named here counts as type B,
        /// including ones added to NeedleActionId later. The start marker, the combined action and
        /// the three allowed function-row actions are the ones excluded.
        /// </summary>
        internal static bool TypeBOnFunctionRow(NeedleActionId naID) => naID switch
        {
            // NeedleActionId.NeedleActionStart => false, (other version)
            // NeedleActionId.Reduce => false, (other version)
            // NeedleActionId.Middle => false, (other version)
            // NeedleActionId.CombiNeedleAction => false, (other version)
            // NeedleActionId.Upper => false, (other version)
            _ => true,
        };


        /// <summary>
        /// Inclusive range of symbol ids, compared as ushort. A single symbol is written with
        /// FromSymbol equal to ToSymbol. The constructor does not check that FromSymbol is not
        /// greater than ToSymbol.
        /// </summary>
        public class SymbolRange
        {
            public ushort FromSymbol { get; }
            public ushort ToSymbol { get; }

            public SymbolRange(ushort fromSymbol, ushort toSymbol)
            {
                FromSymbol = fromSymbol;
                ToSymbol = toSymbol;
            }

            /// <summary>
            /// True when the symbol lies in FromSymbol..ToSymbol, both inclusive.
            /// </summary>
            public bool Contains(SymbolId symbol) => (ushort)symbol >= FromSymbol && (ushort)symbol <= ToSymbol;
        }

        /// <summary>
        /// Two repeat symbols belong together when they are equal or fall in the same family. All
        /// multi-repeat kinds are interchangeable, and so are all excess-width symbols, starts and
        /// ends alike. Mixing families, for example MultiRepeat with ExcessWidthStart, gives false.
        /// </summary>
        private static bool IsSameRepeatFunction(SymbolId symbol1, SymbolId symbol2)
        {
            if (symbol1 == symbol2)
            {
                return true;
            }

            // Both symbols must be in the multi-repeat family. A multi-repeat symbol paired with a
            // symbol from any other family is not treated as the same function.
            if (IsAnyMultiRepeatSymbol(symbol1) && IsAnyMultiRepeatSymbol(symbol2))
            {
                return true;
            }

            if (IsAnyExcessWidthSymbol(symbol1) && IsAnyExcessWidthSymbol(symbol2))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// PatternRepeat counts as a multi-repeat here even though its name does not say so.
        /// </summary>
        private static bool IsAnyMultiRepeatSymbol(SymbolId symbol)
        {
            return symbol == SymbolId.MultiRepeat || symbol == SymbolId.MultiTuckChain || symbol == SymbolId.MultiBredChain || symbol == SymbolId.PatternRepeat;
        }

        private static bool IsAnyExcessWidthSymbol(SymbolId symbol)
        {
            // Start and end markers of every excess-width variant (plain, Multi, 2 and 3) are
            // grouped together. So ExcessWidthStart and ExcessWidthEnd3 count as the same repeat
            // function.
            return symbol == SymbolId.ExcessWidthStart || symbol == SymbolId.MultiExcessWidthStart || symbol == SymbolId.ExcessWidthStart2 || symbol == SymbolId.ExcessWidthStart3 ||
                    symbol == SymbolId.ExcessWidthEnd || symbol == SymbolId.MultiExcessWidthEnd || symbol == SymbolId.ExcessWidthEnd2 || symbol == SymbolId.ExcessWidthEnd3;
        }

        /// <summary>
        /// Flags enum: Front | Rear (value 3) marks both layers, and Undefined (0) means no layer
        /// is set.
        /// </summary>
        [Flags]
        public enum LayerInfo
        {
            Undefined = 0,
            Front = 1,
            Rear = 2,
        }
    }
}
