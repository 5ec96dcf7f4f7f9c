using Phx.Components.Infrastructure;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    /// The source folder of the colour arrangement assignment holds no colour arrangement
    /// (declared nowhere; written from its caller, as its siblings).
    /// </summary>
    public sealed class ACA_NoCaInSourceMessage : EvidenceMessage
    {
        public ACA_NoCaInSourceMessage()
            : base(EvidenceMessageKind.ACA, AssignColorArrangementsMessageKind.ACA_NoCaInSource, true)
        {
            this.DevelopmentMessage = "Keine Farbanordnung in der Quelle";
        }
    }
}
