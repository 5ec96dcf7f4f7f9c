/*
 * Rebuilds a design's start element whenever a change notification carries both the size and
 * column flags. The current start is cloned, the picking-up element and old start are removed
 * through the IReplaceStart use case, the clone is inserted, and the remembered picking-up element
 * is inserted again. If either removal fails, a start-failure evidence message is set and the
 * sequence stops. The constructor subscribes to Changed, and Cleanup must be called to detach the
 * handler.
 */
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business;

/// <summary>
///  Listens for changes in the design state and reacts accordingly.
/// </summary>
internal class DesignStateListener
{
    /// <summary>
    ///  Creates the listener and subscribes to the design state changes.
    /// </summary>
    public DesignStateListener(IDesignStateData designStateData)
    {
        DesignStateData = designStateData;
        DesignStateData.Changed += OnDesignStateDataChanged;
    }

    /// <summary>
    ///  Gets the design state data.
    /// </summary>
    public IDesignStateData DesignStateData { get; }

    /// <summary>
    /// If the edits made by ReplaceStart raise Changed again while it is running, the handler sees
    /// this flag and skips them.
    /// </summary>
    bool isReplaceStartRunning;

    /// <summary>
    ///  Cleans up the event subscription.
    /// </summary>
    public void Cleanup()
    {
        DesignStateData.Changed -= OnDesignStateDataChanged;
    }

    void ReplaceStart()
    {
        // The start is cloned before RemoveStart runs so that its data can still be inserted
        // afterwards.
        var start = DesignStateData.SinglePattern.StartData.PhxClone();
        var replaceUseCase = DependencyInjectionFactory.GetInstance<IReplaceStart>();
        var sinlgePatternData = DesignStateData.SinglePattern;
        // Captured before removal so that it can be inserted again at the end.
        var keyOrId = sinlgePatternData.PickingUpElementKeyOrId;

        if (sinlgePatternData.PickingUpElementKeyOrId.IsKey)
        {
            // A key of 0 skips removal, and processing continues.
            if (sinlgePatternData.PickingUpElementKeyOrId.Key.Key != 0
                && !replaceUseCase.RemovePickingUp(DesignStateData, sinlgePatternData.PickingUpElementKeyOrId))
            {
                DesignStateData.EvidenceMessages
                    = [new Messages.USS_UpdateDesignStateStartFailMessage(null).Data];

                return;
            }
        }

        if (start.StartElementKeyOrId.IsKey)
        {
            if (start.StartElementKeyOrId.Key.Key != 0
                && !replaceUseCase.RemoveStart(DesignStateData, start.StartElementKeyOrId))
            {
                DesignStateData.EvidenceMessages
                    = [new Messages.USS_UpdateDesignStateStartFailMessage(null).Data];

                return;
            }
        }

        replaceUseCase.InsertStart(DesignStateData, start);

        // An empty key or id means nothing was being picked up, so nothing is inserted again.
        if (!keyOrId.IsEmpty)
        {
            replaceUseCase.InsertPickingUp(sinlgePatternData.DesignState, keyOrId);
        }
    }

    void OnDesignStateDataChanged(object? sender, EventArgs<StateDataChangedMessage> e)
    {
        if (e.Argument.Kind.HasFlag(StateDataChangedMessage.ChangeKind.SizeChanged)
            && e.Argument.Kind.HasFlag(StateDataChangedMessage.ChangeKind.ColumnChanged)
            && !isReplaceStartRunning)
        {
            isReplaceStartRunning = true;
            ReplaceStart();
            isReplaceStartRunning = false;
        }
    }
}
