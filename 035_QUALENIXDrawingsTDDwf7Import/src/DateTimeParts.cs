/*
 * Wraps a native date-time record, held as a native pointer, and exposes its nine integer fields
 * as properties that read and write the native memory directly through P/Invoke calls. The object
 * is created either by the public constructor, which allocates a native record and owns it, or
 * internally around an existing pointer with ownership chosen by the caller. Every property access
 * checks for a pending native exception and rethrows it in .NET. Dispose or the finalizer frees
 * the native record only if this wrapper owns it.
 */
namespace QUALENIX.Drawings.TD_Dwf7Import {

public class DateTimeParts : global::System.IDisposable {
  /// <summary>
  /// Native pointer wrapped in a HandleRef so this object stays reachable while a native call is
  /// using it; reset to a zero handle once disposed.
  /// </summary>
  private global::System.Runtime.InteropServices.HandleRef swigCPtr;
  /// <summary>
  /// True when this wrapper is responsible for deleting the native record; cleared before deletion
  /// so the record is freed at most once.
  /// </summary>
  protected bool swigCMemOwn;

  /// <summary>
  /// With cMemoryOwn false the wrapper only borrows the pointer, and Dispose will reset the handle
  /// without deleting the native record.
  /// </summary>
  internal DateTimeParts(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper maps to a zero handle, so native calls receive a null pointer instead of the
  /// method throwing.
  /// </summary>
  internal static global::System.Runtime.InteropServices.HandleRef getCPtr(DateTimeParts obj) {
    return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Safety net for wrappers never disposed: frees owned native memory during finalization.
  /// </summary>
  ~DateTimeParts() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    global::System.GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The lock serializes an explicit Dispose against the finalizer; because the handle is zeroed
  /// and the ownership flag cleared, any later call finds a zero handle and does nothing.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          TD_Dwf7Import_GlobalsPINVOKE.delete_tm(swigCPtr);
        }
        swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Each accessor calls the native setter or getter and then rethrows any exception the native
  /// side recorded, so failures surface at the property access that caused them.
  /// </summary>
  public int tm_sec { set {
      TD_Dwf7Import_GlobalsPINVOKE.tm_tm_sec_set(swigCPtr, value);
      if (TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Pending) throw TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      int ret = TD_Dwf7Import_GlobalsPINVOKE.tm_tm_sec_get(swigCPtr);
      if (TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Pending) throw TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public int tm_min { set {
      TD_Dwf7Import_GlobalsPINVOKE.tm_tm_min_set(swigCPtr, value);
      if (TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Pending) throw TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      int ret = TD_Dwf7Import_GlobalsPINVOKE.tm_tm_min_get(swigCPtr);
      if (TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Pending) throw TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public int tm_hour { set {
      TD_Dwf7Import_GlobalsPINVOKE.tm_tm_hour_set(swigCPtr, value);
      if (TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Pending) throw TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      int ret = TD_Dwf7Import_GlobalsPINVOKE.tm_tm_hour_get(swigCPtr);
      if (TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Pending) throw TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public int tm_mday { set {
      TD_Dwf7Import_GlobalsPINVOKE.tm_tm_mday_set(swigCPtr, value);
      if (TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Pending) throw TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      int ret = TD_Dwf7Import_GlobalsPINVOKE.tm_tm_mday_get(swigCPtr);
      if (TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Pending) throw TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// Reads and writes the native tm_mon field as it stands; no offset or conversion is applied
  /// here.
  /// </summary>
  public int Month { set {
      TD_Dwf7Import_GlobalsPINVOKE.tm_tm_mon_set(swigCPtr, value);
      if (TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Pending) throw TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      int ret = TD_Dwf7Import_GlobalsPINVOKE.tm_tm_mon_get(swigCPtr);
      if (TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Pending) throw TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public int tm_year { set {
      TD_Dwf7Import_GlobalsPINVOKE.tm_tm_year_set(swigCPtr, value);
      if (TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Pending) throw TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      int ret = TD_Dwf7Import_GlobalsPINVOKE.tm_tm_year_get(swigCPtr);
      if (TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Pending) throw TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public int tm_wday { set {
      TD_Dwf7Import_GlobalsPINVOKE.tm_tm_wday_set(swigCPtr, value);
      if (TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Pending) throw TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      int ret = TD_Dwf7Import_GlobalsPINVOKE.tm_tm_wday_get(swigCPtr);
      if (TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Pending) throw TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// Backed by the native tm_yday field, passed through unchanged.
  /// </summary>
  public int DayOfYear { set {
      TD_Dwf7Import_GlobalsPINVOKE.tm_tm_yday_set(swigCPtr, value);
      if (TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Pending) throw TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      int ret = TD_Dwf7Import_GlobalsPINVOKE.tm_tm_yday_get(swigCPtr);
      if (TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Pending) throw TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public int tm_isdst { set {
      TD_Dwf7Import_GlobalsPINVOKE.tm_tm_isdst_set(swigCPtr, value);
      if (TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Pending) throw TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      int ret = TD_Dwf7Import_GlobalsPINVOKE.tm_tm_isdst_get(swigCPtr);
      if (TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Pending) throw TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// Allocates a fresh native record and takes ownership of it; the pending-exception check runs
  /// after the chained constructor has already stored the pointer.
  /// </summary>
  public DateTimeParts() : this(TD_Dwf7Import_GlobalsPINVOKE.new_tm(), true) {
    if (TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Pending) throw TD_Dwf7Import_GlobalsPINVOKE.SWIGPendingException.Retrieve();
  }

}

}
