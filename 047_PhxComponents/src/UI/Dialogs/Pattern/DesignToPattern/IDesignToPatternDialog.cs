/*
 * Declares a dialog that turns a design pattern collection into pattern data. It is set up with
 * the collection, then exposes comb and clamp data, machine data, comb usage, the single patterns
 * and a project name as get-only results.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.DesignToPattern
{
    [Guid("6AE3D8AF-E586-4F2D-9F56-2CFD7851F729")]
    public interface IDesignToPatternDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        ICombAndClampData CombAndClampData { get; }
        IMachineData MachineData { get; }
        CombUsage CombUsage { get; }
        /// <summary>
        /// This is a sequence, so it may hold any number of single patterns, including none.
        /// </summary>
        IEnumerable<ISinglePatternData> SinglePatterns { get; }
        IPatternCollectionDesign PatternCollection { get; }
        string ProjectName { get; }
        /// <summary>
        /// The collection passed here is also returned by the PatternCollection property.
        /// </summary>
        void Init(IPatternCollectionDesign patternCollection);
    }
}
