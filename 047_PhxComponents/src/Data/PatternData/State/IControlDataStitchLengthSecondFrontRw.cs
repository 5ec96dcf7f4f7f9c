using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Interface representing a writable copy of the <see cref="IControlDataStitchLengthSecondFront"/>.
    /// </summary>
    [Guid("69AA7619-4922-47E4-9487-513F1722C69D")]
    public interface IControlDataStitchLengthSecondFrontRw : IControlDataStitchLengthFrontRw
    {
    }
}
