/*
 * Holds one untyped value; PhxClone returns a new item whose Value refers to the same object as
 * the original.
 */
namespace Phx.Components.Data.PatternData
{
    public class CustomMetaDataItem : IPhxCloneable<CustomMetaDataItem>
    {
        public object Value { get; set; }

        public CustomMetaDataItem PhxClone()
        {
            return new CustomMetaDataItem()
            {
                Value = Value
            };
        }
    }
}
