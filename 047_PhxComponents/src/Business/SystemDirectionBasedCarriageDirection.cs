/*
 * Sets an alternating carriage direction on the selected rows of the active document's state data,
 * switching direction after every block of selectedSystemNumber rows. Directions are computed for
 * each row first, then written back together inside one transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService;

namespace Phx.Components.Business;

/// <summary>
/// Implements a helper class that applies carriage direction to all selected rows.
/// Therefore, the order of rows independents from the selection order.
/// </summary>
internal class SystemDirectionBasedCarriageDirection : ISystemDirectionBasedCarriageDirection
{
    public void WriteCarriageDirection(int selectedSystemNumber, CarriageDirection startDirection)
    {
        // If the active view is not a state-data document or has no state data, the chain yields
        // null and nothing is written.
        var selectedRows = (DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView() as IDocumentWindowStateDataViewModelBase)?.StateData?.Rows.Where(x => x.IsRowSelected).ToList();
        if (selectedRows == null)
        {
            return;
        }

        Dictionary<IRowData, IControlDataCarriageDirectionRw> cacheOfWriteableControlsDataByRow = [];

        var systemCounter = 0;
        var actualDirection = startDirection;

        foreach (var actual in selectedRows)
        {
            var direction = actual.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();

            if (systemCounter == selectedSystemNumber)
            {
                // Casting through uint and taking modulo 2 flips between the values 0 and 1. With
                // selectedSystemNumber 2, the rows get start, start, flipped, flipped, start, and
                // so on.
                actualDirection = (CarriageDirection)(((uint)actualDirection + 1) % 2);
                systemCounter = 0;
            }

            direction.SetCarriageDirectionInstruction(actualDirection);
            cacheOfWriteableControlsDataByRow.Add(actual, direction);

            systemCounter++;
        }

        using TransactionUnit transaction = new(TransactionId.StateData_ApplyControlData);
        foreach (var applyItem in cacheOfWriteableControlsDataByRow)
        {
            applyItem.Key.Set(ControlDataKind.CarriageDirection, applyItem.Value);
        }
    }
}
