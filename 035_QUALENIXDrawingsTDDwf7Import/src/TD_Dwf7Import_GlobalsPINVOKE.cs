// The P/Invoke entry points of the native DWF import library (TD_Dwf7Import) that the SWIG wrapper
// classes of this part call. The native library is not rebuilt here: the entry points resolve only
// where that library is installed beside the program, and a call elsewhere throws
// DllNotFoundException.
namespace QUALENIX.Drawings.TD_Dwf7Import {

internal static class TD_Dwf7Import_GlobalsPINVOKE {
  /// <summary>
  /// A single name shared by every import below, so the native library is renamed in one place.
  /// </summary>
  private const string NativeLibrary = "TD_Dwf7Import";

  /// <summary>
  /// An exception raised inside a native call is recorded here, per thread, by the native side's
  /// callback, and the wrapper rethrows it right after the call returns.
  /// </summary>
  internal static class SWIGPendingException {
    /// <summary>
    /// ThreadStatic gives each thread its own slot, so an exception recorded during one thread's
    /// native call is never rethrown on another thread; with no initializer the slot starts as null
    /// on every thread.
    /// </summary>
    [global::System.ThreadStatic]
    private static global::System.Exception pendingException;

    /// <summary>
    /// True from the moment the native callback records an exception until Retrieve takes it.
    /// </summary>
    internal static bool Pending {
      get { return pendingException != null; }
    }

    /// <summary>
    /// The slot is cleared before returning, so one exception is rethrown only once; with nothing
    /// pending the result is null.
    /// </summary>
    internal static global::System.Exception Retrieve() {
      global::System.Exception e = pendingException;
      pendingException = null;
      return e;
    }
  }

  /// <summary>
  /// HandleRef keeps the managed owner of jarg1 reachable until the call returns, so the native tm
  /// it points to cannot be freed by that owner's finalizer mid-call; jarg2 is written into the
  /// field with no range check on this side.
  /// </summary>
  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_tm_tm_sec_set")]
  public static extern void tm_tm_sec_set(global::System.Runtime.InteropServices.HandleRef jarg1, int jarg2);

  /// <summary>
  /// Each getter returns the stored field of the tm behind jarg1 as it is, with no conversion.
  /// </summary>
  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_tm_tm_sec_get")]
  public static extern int tm_tm_sec_get(global::System.Runtime.InteropServices.HandleRef jarg1);

  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_tm_tm_min_set")]
  public static extern void tm_tm_min_set(global::System.Runtime.InteropServices.HandleRef jarg1, int jarg2);

  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_tm_tm_min_get")]
  public static extern int tm_tm_min_get(global::System.Runtime.InteropServices.HandleRef jarg1);

  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_tm_tm_hour_set")]
  public static extern void tm_tm_hour_set(global::System.Runtime.InteropServices.HandleRef jarg1, int jarg2);

  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_tm_tm_hour_get")]
  public static extern int tm_tm_hour_get(global::System.Runtime.InteropServices.HandleRef jarg1);

  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_tm_tm_mday_set")]
  public static extern void tm_tm_mday_set(global::System.Runtime.InteropServices.HandleRef jarg1, int jarg2);

  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_tm_tm_mday_get")]
  public static extern int tm_tm_mday_get(global::System.Runtime.InteropServices.HandleRef jarg1);

  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_tm_tm_mon_set")]
  public static extern void tm_tm_mon_set(global::System.Runtime.InteropServices.HandleRef jarg1, int jarg2);

  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_tm_tm_mon_get")]
  public static extern int tm_tm_mon_get(global::System.Runtime.InteropServices.HandleRef jarg1);

  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_tm_tm_year_set")]
  public static extern void tm_tm_year_set(global::System.Runtime.InteropServices.HandleRef jarg1, int jarg2);

  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_tm_tm_year_get")]
  public static extern int tm_tm_year_get(global::System.Runtime.InteropServices.HandleRef jarg1);

  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_tm_tm_wday_set")]
  public static extern void tm_tm_wday_set(global::System.Runtime.InteropServices.HandleRef jarg1, int jarg2);

  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_tm_tm_wday_get")]
  public static extern int tm_tm_wday_get(global::System.Runtime.InteropServices.HandleRef jarg1);

  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_tm_tm_yday_set")]
  public static extern void tm_tm_yday_set(global::System.Runtime.InteropServices.HandleRef jarg1, int jarg2);

  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_tm_tm_yday_get")]
  public static extern int tm_tm_yday_get(global::System.Runtime.InteropServices.HandleRef jarg1);

  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_tm_tm_isdst_set")]
  public static extern void tm_tm_isdst_set(global::System.Runtime.InteropServices.HandleRef jarg1, int jarg2);

  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_tm_tm_isdst_get")]
  public static extern int tm_tm_isdst_get(global::System.Runtime.InteropServices.HandleRef jarg1);

  /// <summary>
  /// Returns a raw pointer to a tm allocated by the native library; whoever receives it owns it and
  /// must release it through delete_tm exactly once.
  /// </summary>
  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_new_tm")]
  public static extern global::System.IntPtr new_tm();

  /// <summary>
  /// Frees the tm behind jarg1; the pointer must not be passed to any tm_* call afterwards.
  /// </summary>
  [global::System.Runtime.InteropServices.DllImport(NativeLibrary, EntryPoint="CSharp_delete_tm")]
  public static extern void delete_tm(global::System.Runtime.InteropServices.HandleRef jarg1);
}

}
