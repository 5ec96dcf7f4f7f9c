using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Dalranix.Cps.Algorithms;

namespace Phx.Components.Business
{
    [Guid("1FDF7489-50D8-418B-A19A-F2604B74B728")]
    public interface IUpdateRecolorSlimStateService : ICleanup
    {
        /// <summary>
        /// Creates a new recolor slim state.
        /// </summary>
        /// <param name="order">The order to create the recolor slim state for.</param>
        /// <returns>Returns the created recolor slim state. If <paramref name="order"/> is <c>null</c> or the order has
        /// no pattern elements for recoloring <c>null</c> is returned.</returns>
        [CanBeNull]
        Task<IRecolorSlimStateData> CreateRecolorSlimState([NotNull] IOrderData order);

        /// <summary>
        /// Rebuilds Messages; read Messages after calling it.
        /// </summary>
        void UpdateMessages();

        IEnumerable<EvidenceMessage> Messages { get; }
        IAllRegionsRecolor AllRegionsRecolor { get; }

        /// <summary>
        /// The view logic that handles yarn carriers during recoloring.
        /// </summary>
        IYcViewBusiness YcViewBusiness { get; }

        /// <summary>
        /// This event is fired when all recolor changes are finished.
        /// </summary>
        event EventHandler ChangesFinished;

        /// <summary>
        /// Raises ChangesFinished; call it once all recolor changes are finished.
        /// </summary>
        void FireFinishChangesEvent();
    }
}
