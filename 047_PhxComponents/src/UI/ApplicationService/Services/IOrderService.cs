using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Contract for the order lifecycle in a pattern collection: create, remove, extract, duplicate and
/// import orders and patterns.
/// </summary>
public interface IOrderService
{
    /// <summary>
    /// Erzeugt eine neue Order mit einem leeren SinglePattern.
    /// </summary>
    public void CreateNewOrder(IPatternCollectionViewModel patternCollectionViewModel);

    /// <summary>
    /// Löscht die aktuell ausgewählte Order und fragt gegebenfalls vorher nach.
    /// </summary>
    /// <param name="orderDataViewModel"></param>
    public void RemoveOrder(IOrderDataViewModel orderDataViewModel);

    /// <summary>
    /// Entfernt die Order aus der Collection aber legt diese nicht auf der Platte ab.
    /// </summary>
    /// <param name="orderDataViewModel"></param>
    public void ExtractOrder(IOrderDataViewModel orderDataViewModel);

    /// <summary>
    /// Returns null when no duplicate was produced, so callers must check before adding the result
    /// anywhere.
    /// </summary>
    public IOrderData? DuplicateOrder(IOrderDataViewModel orderDataViewModel);

    /// <summary>
    /// Importiert einen Auftrag in eine Ziel ProjektData und öffnet das Pattern.
    /// </summary>
    /// <param name="targetPatternProjectDataViewModel"></param>
    /// <param name="isDesignImport"></param>
    public void ImportPatterns(IPatternProjectDataViewModel targetPatternProjectDataViewModel, bool isDesignImport = false);

    /// <summary>
    /// Imports into the given target project, like ImportPatterns, but has no design-import switch.
    /// </summary>
    public void ImportMcJacquard(IPatternProjectDataViewModel targetPatternProjectDataViewModel);

    /// <summary>
    /// Imports into the given target project, like ImportPatterns, but has no design-import switch.
    /// </summary>
    public void ImportKwPatterns(IPatternProjectDataViewModel targetPatternProjectDataViewModel);
}
