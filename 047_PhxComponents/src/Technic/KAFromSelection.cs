/*
 * Builds an arrangement from the selected rows of a state and keeps it only if its state has more
 * than two rows. Only a kept result publishes an Ok CreateKAMessage.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic {
    internal class KAFromSelection : KACreate, IKAFromSelection {
        public IModuleArrangementData Create(IStateDataBase sourceState, bool isWithNaColor = false) {
            // SrcState is shared with the base class and stays set even when null is returned.
            SrcState = sourceState;
            IList<IRowData> rows = SrcState.Rows.Where(row => row.IsRowSelected).ToList();

            // With no selected rows, the base overload is never called.
            if(!rows.Any()) return null;
            IModuleArrangementData ka = Create(SrcState, rows, isWithNaColor);

            // For example, a result with NrOfRows 2 is dropped: null is returned and no message is
            // sent.
            if(ka?.StateData != null && ka.StateData.NrOfRows > 2) {
                EventAggregator.Publish(new CreateKAMessage {
                                                                KA = ka,
                                                                Result = CreateKAResult.Ok
                                                            });
                return ka;
            }

            return null;
        }
    }
}
