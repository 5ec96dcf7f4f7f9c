using System.Linq;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;

/// <summary>
/// Represents the usage state for a YC on a specific offset position
/// </summary>
public class YcUsage
{
    /// <summary>
    /// The default instance represents a YC with no usage. This lets views compare against NotUsed
    /// without a table item.
    /// </summary>
    public YcUsage()
    {
            this.Usage = YcUsageState.NotUsed;
        }

    public YcUsage(ITableItemYcViewModel tableItemYcViewModel, bool technicDoingsOnly)
    {
        this.IsYarnCarrierUsed = tableItemYcViewModel.YcDataViewModel.IsUsed;
        // When only technic doings count, the technic yarn counts as used only if it has any
        // technic color presets. Otherwise its own used flag decides.
        this.IsTechnicYarnUsed = technicDoingsOnly
                                     ? tableItemYcViewModel.TechnicYarnDataViewModel.TechnicColorPresets.Any()
                                     : tableItemYcViewModel.TechnicYarnDataViewModel.IsUsed;

        // The checks are in priority order: design color use wins over use by a Sintral function,
        // which wins over use by a technic yarn. If none match, Usage keeps its default enum
        // value.
        if (tableItemYcViewModel.YcDataViewModel.IsUsedByDesignColor)
        {
            this.Usage = YcUsageState.Used;
        }
        else if (tableItemYcViewModel.YcDataViewModel.IsFromSintralFunction ||
                 tableItemYcViewModel.TechnicYarnDataViewModel.IsFromSintralFunction)
        {
            this.Usage = YcUsageState.UsedBySintralFunction;
        }
        else if (tableItemYcViewModel.TechnicYarnDataViewModel.IsUsedByTechnicalColor)
        {
            this.Usage = YcUsageState.UsedByTechnicYarn;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is technic yarn used.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is technic yarn used; otherwise, <c>false</c>.
    /// </value>
    public bool IsTechnicYarnUsed { get; }

    /// <summary>
    /// Gets the YC usage state.
    /// </summary>
    /// <value>
    /// The usage.
    /// </value>
    public YcUsageState Usage { get; }

    /// <summary>
    /// Gets a value indicating whether this instance is yarn carrier used.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is yarn carrier used; otherwise, <c>false</c>.
    /// </value>
    public bool IsYarnCarrierUsed { get; }
}
