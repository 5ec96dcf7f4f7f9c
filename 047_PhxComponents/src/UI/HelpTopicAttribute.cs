/*
 * Attribute for a class or interface holding the help topic id given to its constructor.
 */
using System;

namespace Phx.Components.UI;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
public class HelpTopicAttribute : Attribute
{
    public HelpTopicAttribute(HelpTopicId topicId)
    {
        TopicId = topicId;
    }

    public HelpTopicId TopicId { get; }
}
