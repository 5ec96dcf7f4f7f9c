/*
 * Builds multicolour jacquard pattern elements and numbers their rows, flagging when the numbering
 * runs past a given ending line. Create and CreateFromSelection both store the start line, ending
 * line, step width and end-line flag on the element and then call Renumber on its state. Renumber
 * writes a jacquard number control into every row and replaces the state's evidence messages as
 * needed. Its return value tells whether an overflow message was added.
 */
#nullable enable

using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    public class McJacquard : IMcJacquard
    {
        /// <summary>
        /// Takes a fresh element from the dependency injection factory and loads its templates. It
        /// then sets the default and empty needle data to the single-colour symbol with front and
        /// rear colour index 1. Only after that does it build a jacWidth by jacHeight element, so
        /// the rows exist before Renumber walks them.
        /// </summary>
        public IMcJacquardPatternElementData Create(
            string name, int jacWidth, int jacHeight,
            ushort startLine, ushort endLine, ushort stepSize,
            bool useEndline)
        {
            var jacquard = DependencyInjectionFactory.GetInstance<IMcJacquardPatternElementData>();
            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(jacquard);
            var jacquardState = jacquard.StateData;
            jacquardState.DefaultNeedleData.DefaultSymbolIdValue = SymbolId.SingleCoulour;
            jacquardState.DefaultNeedleData.DefaultColorIndexFrontValue = new Key16(1);
            jacquardState.DefaultNeedleData.DefaultColorIndexRearValue = new Key16(1);
            jacquard.StateData.DefaultNeedleData.EmptySymbolIdValue = SymbolId.SingleCoulour;
            jacquard.StateData.DefaultNeedleData.EmptyColorIndexFrontValue = new Key16(1);
            jacquard.StateData.DefaultNeedleData.EmptyColorIndexRearValue = new Key16(1);
            
            jacquard.CreatePatternElement(jacWidth, jacHeight);
            jacquard.MetaData.Name = name;
            jacquard.JacquardEndingLine = endLine;
            jacquard.JacquardStartLine = startLine;
            jacquard.JacquardStepWidth = stepSize;
            jacquard.JacquardUseEndingLine = useEndline;
            Renumber(jacquardState, startLine, endLine, stepSize, useEndline);
            return jacquard;
        }
        
        /// <summary>
        /// Reuses the given element when it already is a jacquard element, otherwise it takes a new
        /// one from the factory. Its existing rows are renumbered in place without loading
        /// templates or creating rows.
        /// </summary>
        public IMcJacquardPatternElementData CreateFromSelection(IPatternElementData patternElementData,
            string name, ushort startLine, ushort endLine, ushort stepSize, bool useEndline)
        {
            var jacquard = patternElementData as IMcJacquardPatternElementData ??
                           DependencyInjectionFactory.GetInstance<IMcJacquardPatternElementData>();
            jacquard.MetaData.Name   = name;
            jacquard.JacquardEndingLine     = endLine;
            jacquard.JacquardStartLine      = startLine;
            jacquard.JacquardStepWidth      = stepSize;
            jacquard.JacquardUseEndingLine  = useEndline;
            Renumber(jacquard.StateData, startLine, endLine, stepSize, useEndline);
            return jacquard;
        }
        
        /// <summary>
        /// Numbers rows bottom-up: the last row gets startLine and each row above it adds stepSize.
        /// </summary>
        public bool Renumber(
            IPatternElementStateData state,
            ushort startLine, ushort endLine, ushort stepSize, bool useEndline)
        {
            var needsEvidenceMessageData = new List<(uint? MsgCode, uint rowId, ControlDataKind? needsMessageKind)>();
            var lineNumber = (int)startLine;
            // For example, with four rows, startLine 1, stepSize 2, endLine 10 and useEndline set,
            // rows 3, 2 and 1 get 1, 3 and 5, and row 0 is forced to 10.
            for (var i = state.NrOfRows - 1; i >= 0; i--)
            {
                var row = state.Rows[i];
                var jacquardLineNumberCtrl = row.GetOrDefault<IControlDataJacquardNumber>(ControlDataKind.JacquardNumber).GetWriteable();
                if (useEndline)
                {
                    // With endLine 4 in that example, row 1 would get 5 and is clamped to 4. Every
                    // later row also exceeds it and stays at 4. Only the first clamped row is
                    // recorded, so at most one row id reaches the message.
                    if (lineNumber > endLine)
                    {
                        lineNumber = endLine;
                        if (!needsEvidenceMessageData.Any())
                            needsEvidenceMessageData.Add((null, row.RowId, ControlDataKind.JacquardNumber));
                    }
                    else
                    {
                        if (i == 0)
                            lineNumber = endLine;
                    }
                }
                
                jacquardLineNumberCtrl.SetNumber(lineNumber);
                row.Set(ControlDataKind.JacquardNumber, jacquardLineNumberCtrl);
                lineNumber += stepSize;
            }
            
            // Any existing evidence messages with code 100 are dropped on every call, whether or
            // not this pass overflows.
            if(state.EvidenceMessages.Any(a => a.MessageCode == 100))
            {
                var save = state.EvidenceMessages.ToList();
                if (save.RemoveAll(a => a.MessageCode == 100) > 0)
                {
                    state.EvidenceMessages = save.ToArray();
                }
            }
            
            // True only when a row was clamped, in which case a repair search for that row's
            // jacquard number control goes into the new message.
            var retval = needsEvidenceMessageData.Any();
            if(retval)
            {
                var searchBuilder = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
                var needsRepairParameters = new List<string>();
                var messages = new List<IEvidenceMessageData>();
                var rowIds = needsEvidenceMessageData.Select(e=>e.rowId).ToArray();
                needsRepairParameters.Add(searchBuilder.SearchControlDataToSetByRowId(rowIds, ControlDataKind.JacquardNumber));
                
                messages.Add(new MCJ_LastJacLineNumberTooGreatMessage(state, needsRepairParameters,
                    needsEvidenceMessageData).Data);
                // The overflow message is added to the evidence messages already on the state.
                state.EvidenceMessages = state.EvidenceMessages.Concat(messages).ToArray();
            }

            return retval;
        }
    }
}
