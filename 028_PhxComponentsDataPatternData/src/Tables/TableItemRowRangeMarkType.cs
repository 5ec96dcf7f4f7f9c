/*
 * Kinds of row range marks, numbered explicitly so each stored value stays fixed.
 */
namespace Phx.Components.Data.PatternData.Tables
{
    public enum TableItemRowRangeMarkType
    {
        /// <summary>
        /// Being zero, this is the value of a default-initialized mark type.
        /// </summary>
        CustomerDefined = 0,
        SystemNumber = 1,
        ElasticYarn = 2,
        ProtectionYarn = 3,
        Transfer = 4,
        BeforeStartYarnCarrier = 5,
        BeforeStartYarnCarrierLeft = 6,
        FastBindOff = 7,
        Doubling = 8,
        KwLengthCompensation = 9,
        KwStartHeight = 10
    }
}
