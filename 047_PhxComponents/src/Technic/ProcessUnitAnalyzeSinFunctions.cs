/*
 * Finds which multi-fabric-piece and comb setups occur in the current pattern and in each single
 * pattern of its order that has a technic state. It then passes the four resulting flags, together
 * with the order, to the sintral functions service to load its data.
 */
using System;
using System.Diagnostics;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Technic.Messages;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic
{
    public class ProcessUnitAnalyzeSinFunctions : ProcessUnitBase, IProcessUnitAnalyzeSinFunctions
    {
        public override string UnitAbbreviation => EvidenceMessageKind.ASF.ToString();

        public override void Start()
        {
            Start(0, State.NrOfRows - 1);
        }

        public void Start(int fromRowIndex, int toRowIndex)
        {
            if (false /* State.StateKind == StateKind.CastedOffToYarn: other version */) return;

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            if (false /* State.SinglePattern.PatternProject.ProjectKind == PatternProjectKind.MultilFabricPieceProject: other version */) return;

            Boolean hasStandardMfp = false;
            Boolean hasMfpKnittingPiece = false;
            Boolean hasCombPattern = false;
            Boolean hasKnittingPiecePattern = false;

            // determine presence of combs
            if (State.SinglePattern.Configuration.UsedCombThreadType == CombThreadType.SintralFunction
                && State.SinglePattern.Configuration.CombUsage == CombUsage.Comb)
            {
                hasCombPattern = true;
            }

            // Kpt not always has comb configuration
            if (!State.SinglePattern.Configuration.IsKnittingPieceTransitionModule
                && State.SinglePattern.Configuration.CombUsage == CombUsage.KnittingPieceTransition)
            {
                hasKnittingPiecePattern = true;
            }

            // More than one fabric piece sets the knitting-piece flag, otherwise the standard
            // flag; flags are only ever set to true, so a mixed order can set both.
            if (State.MultiFabricPieceCount > 1) hasMfpKnittingPiece = true;
            else hasStandardMfp = true;

            // check multi fabric order
            foreach (ISinglePatternData singlePattern in SinglePattern.Order.SinglePatterns)
            {
                // Single patterns without an existing technic state add nothing to either flag.
                if (singlePattern.IsTechnicStateExisting && singlePattern.TechnicState != null)
                {
                    if (singlePattern.TechnicState.MultiFabricPieceCount > 1) hasMfpKnittingPiece = true;
                    else hasStandardMfp = true;
                }

            }

            // Transfer sintral functions data
            DependencyInjectionFactory
              .GetInstance<ISintralFunctions>()
              .LoadYcDataFromSintralFunctions(SinglePattern.Order, hasStandardMfp, hasMfpKnittingPiece, hasCombPattern, hasKnittingPiecePattern);
        }
    }
}
