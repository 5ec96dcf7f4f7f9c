using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Phx.Components.Data.PatternData;
using Phx.Components.Logging;
using Phx.Components.UI.BasicControls.BaseClasses;
using Dalranix.Phoenix.Components.UI.BasicControls;
using Dalranix.Phoenix.Components.UI.Help.Structures.Types;
using Dalranix.Phoenix.Components.UI.Language.Structures.Types;

namespace Phx.Components.UI.VmControls.Common.ModificationHistory;

/// <summary>
/// Control for displaying modification history.
/// </summary>
public partial class ModificationHistoryControl : UserControlBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ModificationHistoryControl"/> class.
    /// </summary>
    public ModificationHistoryControl()
    {
        // Language switches never replace History; the view model only raises a change notice for
        // it, so bindings re-read the same entries.
        InitializeComponent();
    }
}

/// <summary>
///     View model for the modification history control.
/// </summary>
[HelpTopic(HelpTopicId.ModificationHistoryControl)]
public class ModificationHistoryControlViewModel : BindingBase
{
    /// <summary>
    /// Gets the pattern history entries.
    /// </summary>
    public ObservableCollection<IDataContract> History { get; } = [];

    /// <summary>
    /// Called when the language has changed.
    /// </summary>
    public void OnLanguageChanged()
    {
        // update the history
        OnPropertyChanged(() => History);
    }
}
