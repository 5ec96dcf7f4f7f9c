// Stand-in for the C++ runtime's operator new and delete, which the decompiled C++/CLI wrappers of
// the native engines call through the module class (Module1 and NativeModule are the two names
// the wrappers give it). The memory is real: it comes zeroed from the process heap and goes back
// to it. The engines' own functions stand in the engine folders beside this file.
using System.Runtime.InteropServices;

internal static unsafe partial class NativeModule
{
    internal static void* @new(ulong size) => NativeMemory.AllocZeroed((nuint)size);

    internal static void delete(void* p) => NativeMemory.Free(p);

    internal static void Delete(void* p, ulong size) => NativeMemory.Free(p);
}

internal partial class Module1
{
    internal static unsafe void* @new(ulong size) => NativeModule.@new(size);

    internal static unsafe void delete(void* p) => NativeModule.delete(p);

    internal static unsafe void delete(void* p, ulong size) => NativeModule.Delete(p, size);
}
