#if !PDG
namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Ids of transfer symbols are corresponding to the human mashine interface.
    /// </summary>
    public enum TransferSymbolId : short
    {
        // new algorithmus
        NotDeliver = 13,   // nicht liefern
        DeliverNot = 14,   // nicht liefernon
        DeliverAdditionalCrossNot = 19,
        NotDeliverAdditionalCross = 20,

        ReceiveAdditionalCrossNot = 21,
        NotReceiveAdditionalCross = 22,

        // Auto 11->31
        DeliverAutoNot = 31,
        DeliverAutoAdditionalCrossNot = 32,  // nicht liefernauto + weiß liefern
        ReceiveAutoAdditionalCrossNot = 33,  // nicht liefernauto + schwarz liefern

        // Auto
        NotDeliverAuto = 46,  // nicht liefernauto
        NotDeliverAutoAdditionalCross = 47,   // nicht liefernauto
        NotReceiveAutoAdditionalCross = 48,   // nicht liefernauto

    }
}
#endif
