using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.ViewModelFactory.Base;

using Newtonsoft.Json;

using System.Windows.Media;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Table.Helper;

// NOTE : Type is serializable
/// <summary>
/// Represents a utility class for defining interchangable items for the Search and Replace tool
/// </summary>
public class InterchangableItemsSearchAndReplace : BindingBase {
    #region Public Constructors

    /// <summary>
    /// Constructor for only one criteria for the search and replace tool
    /// </summary>
    /// <param name="criteria"></param>
    /// <param name="drawingAttribute"></param>
    /// <param name="value"></param>
    /// <param name="isInvert"></param>
    /// <param name="canReplaceMultiple"></param>
    /// <param name="searchCutModules"></param>
    /// <param name="knittingElementOffsetY"></param>
    /// <param name="knittingElementOffsetX"></param>
    /// <param name="categoryIconResource"></param>
    /// <param name="backgroundColor"></param>
    /// <param name="controlDataBase"></param>
    public InterchangableItemsSearchAndReplace(CriteriaType criteria, DrawingAttributeKind drawingAttribute, IRepositoryBindingBase value, bool isInvert, bool canReplaceMultiple, bool searchCutModules, int knittingElementOffsetY, int knittingElementOffsetX, string categoryIconResource, Color backgroundColor, IControlDataBase? controlDataBase = null) {
        Criteria = criteria;
        DrawingAttribute = drawingAttribute;
        Value = value;
        IsInvert = isInvert;
        CanReplaceMultiple = canReplaceMultiple;
        SearchCutModules = searchCutModules;
        KnittingElementOffsetY = knittingElementOffsetY;
        KnittingElementOffsetX = knittingElementOffsetX;
        CategoryIconResource = categoryIconResource;
        BackgroundColor = backgroundColor;
        // IsRemove is derived from the value's type and then stored as its own property. It is set
        // only here, so assigning a new Value later does not update it.
        IsRemove = Value is RemoveSearchAndReplaceItemViewModel;
        // Without control data, ControlDataValue stays null, so serialized entries may carry no
        // control data.
        if (controlDataBase is not null) {
            // The wrapper receives this entry as well as the control data, and it is stamped with
            // Version 1.
            ControlDataValue = new(controlDataBase, this) { Version = 1 };
        }
    }
    #endregion

    #region Public Properties
    // NOTE: Type is serializable
    public CriteriaType Criteria { get; set; }

    // NOTE: Type is serializable
    public DrawingAttributeKind DrawingAttribute { get; set; }

    public string CategoryIconResource { get; set; }

    public Color BackgroundColor { get; set; }

    /// <summary>
    /// Value is not serialized. An entry read back from JSON has a null Value unless it is set
    /// again, while IsRemove keeps whatever was saved.
    /// </summary>
    [JsonIgnore] public IRepositoryBindingBase Value { get; set; }

    public SerializableControlDataSearchAndReplace ControlDataValue { get; set; }

    /// <summary>
    /// NeedleDataFrontValue and NeedleDataRearValue are never set by the constructor. A nullable
    /// rear value lets "no rear value" be told apart from zero.
    /// </summary>
    public int NeedleDataFrontValue { get; set; }

    public int? NeedleDataRearValue { get; set; }

    public string KnittingElementKeKey { get; set; }

    public bool IsRemove { get; set; }

    public bool IsInvert { get; set; }

    public bool CanReplaceMultiple { get; set; }

    public bool SearchCutModules { get; set; }

    public int KnittingElementOffsetY { get; set; }

    public int KnittingElementOffsetX { get; set; }

    #endregion
}
