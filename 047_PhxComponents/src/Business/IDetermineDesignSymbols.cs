/*
 * Determines design symbols for the module given through the Module property, which is the only
 * input besides the two flags.
 */
namespace Phx.Components.Business
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    using Phx.Components.Data.PatternData.KnittingElements;

    [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Guaranteed Compatibility with other entities")]
    [Guid("A1AF5497-BA2B-460A-8FE8-72CADBBD2459")]
    public interface IDetermineDesignSymbols
    {
        IModuleData Module { get; set; }
        /// <summary>
        /// The second flag defaults to false when it is omitted.
        /// </summary>
        void Determine(bool overwriteManual, bool copyControlData = false);
    }
}
