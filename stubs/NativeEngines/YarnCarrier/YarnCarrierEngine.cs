// Stand-in for the native yarn carrier engine (C++ code that is in no file): the yarn carrier
// assignment that 044 YcAssignment hands an order to (YcAssignmentNative, through the module
// functions the wrapper calls YcAssignmentBridge) and the machine configuration block and carrier
// calculation of 049 YarnCarrierVisualizer (Module1). It calculates nothing: the assignment takes
// the order's tables and patterns and keeps none of them, finds no yarn areas (with no messages)
// and serializes to nothing; the configuration block keeps the values it is given; the carrier
// calculation finds no carriers (null).
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

public struct YcAssignmentNative
{
    private long nativeImpl;
}

internal static unsafe class YcAssignmentBridge
{
    internal static void* @new(ulong size) => NativeModule.@new(size);

    internal static void delete(void* p, ulong size) => NativeModule.Delete(p, size);

    internal static YcAssignmentNative* ConstructorYcAssignment(YcAssignmentNative* ycAssignment) => ycAssignment;

    internal static void DestructorYcAssignment(YcAssignmentNative* ycAssignment)
    {
    }

    /// <summary>
    /// Answers with the value it is given.
    /// </summary>
    internal static int DebugTest(YcAssignmentNative* ycAssignment, int debugValue) => debugValue;

    internal static void Init_ColorFactory(YcAssignmentNative* ycAssignment)
    {
    }

    internal static void InitTable_PlatingTableIn(YcAssignmentNative* ycAssignment, IOrderData order)
    {
    }

    internal static void InitTable_PlatingYcTableIn(YcAssignmentNative* ycAssignment, IOrderData order)
    {
    }

    internal static void InitTable_YpiTable(YcAssignmentNative* ycAssignment, IOrderData order)
    {
    }

    internal static void InitTable_copyOfMultiSystemColors(YcAssignmentNative* ycAssignment, IOrderData order)
    {
    }

    internal static void InitTable_copyOfPlatingColors(YcAssignmentNative* ycAssignment, IOrderData order)
    {
    }

    internal static void InitTable_copyOfAllColors(YcAssignmentNative* ycAssignment, IOrderData order)
    {
    }

    internal static void InitTable_colorTable(YcAssignmentNative* ycAssignment, IOrderData order)
    {
    }

    internal static void InitTable_ycTable(YcAssignmentNative* ycAssignment, IOrderData order)
    {
    }

    internal static void InitTable_cpTable(YcAssignmentNative* ycAssignment, IOrderData order)
    {
    }

    internal static void SendPatternData(YcAssignmentNative* ycAssignment, int patternIndex, int findSpansInputRule, int nrOfNeedles, int[] rowIndexes, IStateDataBase state)
    {
    }

    /// <summary>
    /// Finds no yarn areas; nothing failed, so there is no message.
    /// </summary>
    internal static bool CalculateYarnAreas(YcAssignmentNative* ycAssignment) => true;

    /// <summary>
    /// The assignment holds nothing, so its serialized form is empty.
    /// </summary>
    internal static ulong GetSerializedSize(YcAssignmentNative* ycAssignment, bool withHeader) => 0UL;

    internal static ulong Serialize(YcAssignmentNative* ycAssignment, byte* buffer, ulong size) => 0UL;

    /// <summary>
    /// Writes no file.
    /// </summary>
    internal static bool Serialize(YcAssignmentNative* ycAssignment, char* fileName) => false;
}

internal partial class Module1
{
    /// <summary>
    /// Fills the machine configuration block (32 bytes) with the values it is given, in the order
    /// given: clamp flag, density, pattern needles, machine needles, needles before the bed centre.
    /// </summary>
    internal static unsafe void asq(McConfigData* mcConfigData, bool isUsingClamp, double density, int nrOfNeedles, int needleCount, int centerOffset)
    {
        byte* block = (byte*)mcConfigData;
        *block = isUsingClamp ? (byte)1 : (byte)0;
        *(double*)(block + 8) = density;
        *(int*)(block + 16) = nrOfNeedles;
        *(int*)(block + 20) = needleCount;
        *(int*)(block + 24) = centerOffset;
    }

    /// <summary>
    /// Finds no yarn carriers: null.
    /// </summary>
    internal static unsafe void* CalculateYarnCarriers(McConfigData* mcConfigData) => null;
}
