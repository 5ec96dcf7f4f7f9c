using System;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Describes an evidence message class: the kind (the <see cref="Phx.Components.Infrastructure.EvidenceMessageKind"/>
    /// value as int), the message id, whether the message carries a back reference pin, the steps that recreate it
    /// and its development text, which mirrors the text its constructors set.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class EvidenceMessageAttribute : Attribute
    {
        public EvidenceMessageAttribute(int kind, object messageId, bool hasBackReferencePin, string[] recreationSteps)
        {
            Kind = kind;
            MessageId = messageId;
            HasBackReferencePin = hasBackReferencePin;
            RecreationSteps = recreationSteps;
        }

        public int Kind { get; }

        public object MessageId { get; }

        public bool HasBackReferencePin { get; }

        public string[] RecreationSteps { get; }

        public string DevelopmentMessage { get; set; }
    }

    /// <summary>
    /// Marks a constructor of an evidence message class with the message id it creates.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
    public sealed class ConstructorIDAttribute : Attribute
    {
        public ConstructorIDAttribute(object messageId)
        {
            MessageId = messageId;
        }

        public object MessageId { get; }
    }
}
