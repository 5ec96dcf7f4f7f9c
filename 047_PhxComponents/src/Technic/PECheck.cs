/*
 * Validates a pattern element in two stages: first its repetition marks, then the consistency of
 * each needle's front action, rear action and symbol id. Check runs them in that order, and the &&
 * skips the needle scan once the repetition stage fails. Both stages write results back onto the
 * element: MetaData.IsRepetition and, optionally, the evidence messages gathered during the run.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Business;

namespace Phx.Components.Technic
{
    internal class PECheck: IPECheck
    {
        public IPatternElementData PatternElement { get ; set ; }

        /// <summary>
        /// Resolved once per instance and re-initialised with the current element on each
        /// repetition check.
        /// </summary>
        readonly IPatternElementRepetition businessPeRepetition = DependencyInjectionFactory.GetInstance<IPatternElementRepetition>();
        /// <summary>
        /// Cleared at the start of each Check, so messages never carry over from an earlier run.
        /// </summary>
        readonly List<EvidenceMessage> messages = new();

        public bool Check(bool showMismatchMessages = true)
        {
            if (PatternElement == null) {
                Trace.TraceError("No data set to check");
                return false;
                }
 
            messages.Clear();

            var result = CheckRepetition() && CheckNeedleActionsAndSymbols();
 
            // put messages in property
            if (showMismatchMessages)
                PatternElement.StateData.EvidenceMessages = messages.Select(a => a.Data).ToArray();
            
            return result;
            }

        bool CheckRepetition()
        {
            var occurances = PatternElement.GetOccurancesOfNeedleRangeMarks();
            // Mark 0 is dropped before the test, so an element whose only marks are 0 is not
            // treated as a repetition.
            occurances.Remove((NeedleRangeMark)0);
            PatternElement.MetaData.IsRepetition = occurances.Any();
            var result = true;
            if (PatternElement.MetaData.IsRepetition) {
                businessPeRepetition.Init(PatternElement);
                if (!businessPeRepetition.HasValidRepetitions) {
                    // When the repetitions are invalid, the flag is cleared again and the business
                    // layer's messages are copied for display.
                    PatternElement.MetaData.IsRepetition = false;
                    messages.AddRange(businessPeRepetition.Messages);
                    result = false;
                    }
                }
            return result;
            }

        bool CheckNeedleActionsAndSymbols()
        {
            var result = true;

            foreach (var item in PatternElement.StateData.Rows) {
                item.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var news_front);
                item.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var news_rear);
                item.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out var symbols);

                // For each needle, front and rear actions must be both set or both clear. When
                // both are set the symbol must be 0, and when both are clear it must be nonzero.
                // For example, front 3 with rear 0 fails, and front 0, rear 0, symbol 0 fails. The
                // scan does not stop at the first failure.
                for (var i = 0; i < news_front.Length; i++) {
                    if (((byte)news_front[i] != 0) ^ ((byte)news_rear[i] != 0))
                        result = false;
                    else if ((byte)news_front[i] != 0) {
                        if ((ushort)symbols[i] != 0)
                            result = false;
                        }
                    else if ((ushort)symbols[i] == 0)
                        result = false;
                    }
                }
            return result;
            }
        }
    }
