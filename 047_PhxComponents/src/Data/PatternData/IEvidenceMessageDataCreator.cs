/*
 * Internal write-side view of an evidence message: it adds members that fill in the read-only
 * message data, and the message stays saveable and loadable.
 */
using System.Runtime.InteropServices;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData;

/// <summary>
/// Creates and fills a message
/// </summary>
[Guid("038721E8-C64E-49E4-91C7-D5EFFA36D5E1")]
internal interface IEvidenceMessageDataCreator : IEvidenceMessageData, IDataContract
{
    void AddParameter(string name, string value);

    void Init(EvidenceMessageKind sign, int code, string codeTranslationId, bool error);

    string DevelopmentMessage { get; set; }
}
