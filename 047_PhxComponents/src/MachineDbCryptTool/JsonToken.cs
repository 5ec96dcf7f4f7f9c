/*
 * JSON token kinds with explicit, non-contiguous values; gaps such as 3 and 5 have no member.
 */
namespace MachineDbCryptTool
{
    internal enum JsonToken
    {
        None = 0,
        StartObject = 1,
        StartArray = 2,
        PropertyName = 4,
        Integer = 7,
        Float = 8,
        String = 9,
        Boolean = 10,
        Null = 11,
        EndObject = 13,
        EndArray = 14,
    }
}
