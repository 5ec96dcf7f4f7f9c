using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Interface representing a writable copy of the <see cref="IControlDataStitchLengthSecondRear"/>.
    /// </summary>
    [Guid("84B0BD59-EB39-4A27-86BB-31E7D92D03C8")]
    public interface IControlDataStitchLengthSecondRearRw : IControlDataStitchLengthRearRw
    {
    }
}
