using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using System.Linq;

namespace Phx.Components.Business.Importers.Nodes;

/// <summary>
/// Basisklasse für XML-Objekte, die Daten für die Musterdatenbank aus Dalranix CG Pat-Dateien schreiben
/// können.
/// </summary>
internal abstract class NodeBase
{
    /// <summary>
    /// Static, so shared by all nodes and every import in the process until reset.
    /// </summary>
    public static bool IsMMValuesInSetup { get; set; }
    public static bool IsDifferentUnitMessageDone { get; set; }

    #region Methods

    /// <summary>
    /// Schreibt die Daten einer XML-Knotens in ein bestehendes Musterdaten-Projekt.
    /// </summary>
    /// <param name="patternCollection">Die Musterdatensammlung, in die die Daten letztendlich geschrieben werden sollen.</param>
    /// <returns>true, wenn die Daten erfolgreich geschrieben wurden.</returns>
    public abstract bool WriteData([NotNull] IPatternCollection patternCollection, [NotNull] ISinglePatternData[] singlePatterns);

    public abstract bool WriteData(IPatternProjectData patternProjectData);
    /// <summary>
    /// Counts the single patterns across all orders; 2 orders holding 3 and 4 patterns give 7.
    /// </summary>
    protected int CountExistingSinglePatterns(IPatternCollection patternCollection)
    {
        return patternCollection.Orders.SelectMany(orderData => orderData.SinglePatterns).Count();
    }

    #endregion

}
