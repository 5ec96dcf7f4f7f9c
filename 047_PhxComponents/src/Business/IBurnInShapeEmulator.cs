/*
 * Builds a state from a design state, with variants that leave out the finishing state or the
 * pending form.
 */
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    [Guid("A0D9C8F8-BE18-4D45-8F03-8DA812970413")]
    public interface IBurnInShapeEmulator
    {
        [NotNull]
        IStateDataBase Create([NotNull] IDesignStateData designState);

        [NotNull]
        IStateDataBase CreateWithoutFinishingState([NotNull] IDesignStateData designState);

        /// <summary>
        /// Unlike the other two methods, this one carries no NotNull annotation on its result or
        /// its argument.
        /// </summary>
        IStateDataBase CreateWithoutPendingForm(IDesignStateData designState);
    }
}
