/*
 * Builds the fixed set of machine jacquard symbol entries for one tab of the knitting element
 * symbol picker. At construction it resolves each listed SymbolId against the parent view model's
 * symbol items. It wraps each result together with the parent's shared select command, so choosing
 * any entry goes through that one command. The list is built once in the constructor and reflects
 * the parent's items as they were at that moment.
 */
using Phx.Components.Data.PatternData.State;
using System.Collections.ObjectModel;


namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols.Tabs
{
    /// <summary>
    /// SymbolsViewModel supplies the parent reference and the id lookup; this subclass adds only
    /// the concrete symbol list.
    /// </summary>
    public class MachineJacquardSymbolsViewModel : SymbolsViewModel
    {
        /// <summary>
        /// The base constructor runs first and stores the parent, which GetSymbolViewModel relies
        /// on. The parent's symbol items must already be filled when this runs, because every
        /// lookup happens here. An id missing from those items leaves that wrapper holding null
        /// instead of throwing.
        /// </summary>
        public MachineJacquardSymbolsViewModel(KnittingElementSymbolsViewModel knittingElementSymbolsViewModel) : base(knittingElementSymbolsViewModel)
        {
        // Forty entries in a fixed order grouped by id prefix: the SUW50 CT/BT ids, then PKt, SKt,
        // TSSG free-end ids and finally CTEndlessCourse ids, and the collection keeps that order
        // for binding. For example, SUW50SKtFlat is found by scanning the parent's items for the
        // first one whose Value equals it, and every wrapper shares the same SelectSymbolCommand
        // instance.
        Symbols = new()
            {
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50CTtAccessory)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50BTOutContrast)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50BTInContrast)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50BTOutTrigLeft)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50CTYarnLeft80)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50BTOutTrigRight)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50BTInTrigLeft)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50BTInTrigRight)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50CTKonsoleJAutomatic)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50PKtAccessory)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50PKtAutoSinker)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50PKtDoubleFace)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50PKtNake)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50PKtTubeFeed)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50SKtAccessory)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50SKtAutoSinker)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50SKtFlat)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50SKtFork)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50SKtInneedle)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50TSSGCTFreeEndOutContrast)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50TSSGCTFreeEndInContrast)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50TSSGCTFreeEndOutTrigLeft)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50TSSGCTFreeEndLeft80)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50TSSGCTFreeEndOutTrigRight)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50TSSGCTFreeEndInTrigLeft)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50TSSGCTFreeEndInTrigRight)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50TSSGCTFreeEndJAutomatic)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50TSSGKtFreeEndAccessory)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50TSSGKtFreeEndAutoSinker)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50TSSGKtFreeEndFlat)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50TSSGKtFreeEndFork)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50TSSGKtFreeEndInneedle)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50TSSGKtFreeEndSinker)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50TSSGKtFreeEndTubeFeed)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.SUW50TSSGKtFreeEndUnattachedHem)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.CTEndlessCourseAccessory)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.CTEndlessCourseAutoSinker)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.CTEndlessCourseDoubleFace)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.CTEndlessCourseNake)),
                new(KnittingElementSymbolsViewModel.SelectSymbolCommand, GetSymbolViewModel(SymbolId.CTEndlessCourseTubeFeed))
                };
        }

        /// <summary>
        /// Assigned only in the constructor. Collection&lt;T&gt; raises no change notifications, so
        /// items added later would not reach bound controls.
        /// </summary>
        public Collection<SymbolWrapperViewModel> Symbols { get; }
    }
}
