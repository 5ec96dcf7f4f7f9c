/*
 * Message carrying a help request through the event aggregator, either with no content (general
 * help), a help topic id, or an evidence message. Each constructor sets at most one of the two
 * properties.
 */
using System.IO.Compression;
using System.Windows;
using Hardcodet.Wpf.TaskbarNotification;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using Phx.Components.UI.Dialogs.Common.ProgressBar;
using Phx.Translation;

namespace Phx.Components.UI;

public class ActivateHelpMessage : IEventAggregatorMessage
{
    public ActivateHelpMessage() { }

    public ActivateHelpMessage(HelpTopicId id)
    {
        TopicId = id;
    }

    public ActivateHelpMessage(IEvidenceMessageData evidenceMessage)
    {
        EvidenceMessage = evidenceMessage;
    }

    /// <summary>
    /// Null unless the topic constructor was used, so a handler can tell topic requests from the
    /// other two kinds.
    /// </summary>
    [CanBeNull]
    public HelpTopicId? TopicId { get; }

    [CanBeNull]
    public IEvidenceMessageData EvidenceMessage { get; }
}
