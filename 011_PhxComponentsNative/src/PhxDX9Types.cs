/*
 * Calls Direct3D 9Ex methods by reading function pointers straight out of a COM object's vtable
 * and invoking them as StdCall delegates that take the object as their first argument.
 * GetComMethod performs the lookup. The device and texture wrappers each fetch one method when
 * constructed and wrap every COM object it returns in another disposable wrapper, so a device
 * creates textures and a texture yields surfaces. Each wrapper releases its runtime callable
 * wrapper once, from Dispose or the finalizer, then nulls its fields.
 */
using System;
using System.Runtime.InteropServices;

namespace Phx.Components.Native;

internal static partial class PhxDX9ComInterface
{
    public static bool GetComMethod<T, U>(T comObj, int slot, out U method) where U : class
    {
        // Gets an interface pointer for T; that pointer holds its own reference, which the finally
        // block gives back.
        var comObject = Marshal.GetComInterfaceForObject(comObj, typeof(T));
        if (comObject == IntPtr.Zero)
        {
            method = null;
            return false;
        }
        try
        {
            // The first pointer-sized value at the interface is the vtable address, and entry slot
            // sits slot * IntPtr.Size bytes into it. For example, slot 23 in a 64-bit process is
            // at byte 184.
            var methodPointer = Marshal.ReadIntPtr(Marshal.ReadIntPtr(comObject, 0), slot * IntPtr.Size);
            method = (U)(object)Marshal.GetDelegateForFunctionPointer(methodPointer, typeof(U));
            return true;
        }
        finally
        {
            Marshal.Release(comObject);
        }
    }

    /// <summary>
    /// Returns the HRESULT, and the COM object is passed explicitly as the this argument.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int CreateDeviceEx(
        // In
        IDirect3D9Ex d3D9,
        uint Adapter,
        int DeviceType,
        nint hFocusWindow,
        int BehaviorFlags,
        ref D3DPRESENT_PARAMETERS pPresentationParameters,
        D3DDISPLAYMODEEX pFullscreenDisplayMode,
        // Out
        out IDirect3DDevice9Ex ppReturnedDeviceInterface
    );

    public struct D3DPRESENT_PARAMETERS
    {
        public UInt32 BackBufferWidth;
        public UInt32 BackBufferHeight;
        public UInt32 BackBufferFormat;
        public UInt32 BackBufferCount;
        public UInt32 MultiSampleType;
        public UInt32 MultiSampleQuality;
        public UInt32 SwapEffect;
        public IntPtr hDeviceWindow;
        public UInt32 Windowed;
        public UInt32 EnableAutoDepthStencil;
        public UInt32 AutoDepthStencilFormat;
        public UInt32 Flags;
        public UInt32 FullScreen_RefreshRateInHz;
        public UInt32 PresentationInterval;
    }

    /// <summary>
    /// A class rather than a struct, so it is marshaled by reference and may be passed as null.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class D3DDISPLAYMODEEX
    {
        public UInt32 Size;
        public UInt32 Width;
        public UInt32 Height;
        public UInt32 RefreshRate;
        public UInt32 Format;
        public UInt32 ScanLineOrdering;
    }

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int CreateTexture(
        // In
        IDirect3DDevice9Ex device,
        UInt32 Width,
        UInt32 Height,
        UInt32 Levels,
        Int32 Usage,
        Int32 Format,
        Int32 Pool,
        // Out
        out IDirect3DTexture9 ppTexture,
        ref nint pSharedHandle
    );

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int GetSurfaceLevel(
        // In
        IDirect3DTexture9 texture,
        UInt32 Level,
        out IDirect3DSurface9 ppSurfaceLevel
    );
}

internal sealed class PhxDX9Direct3DDevice9Ex : IDisposable
{
    private PhxDX9ComInterface.IDirect3DDevice9Ex comObject;
    private PhxDX9ComInterface.CreateTexture createTexture;

    internal PhxDX9Direct3DDevice9Ex(PhxDX9ComInterface.IDirect3DDevice9Ex device)
    {
        comObject = device;
        // Reads vtable slot 23 once, and the delegate is only usable while comObject is held.
        PhxDX9ComInterface.GetComMethod(comObject, 23, out createTexture);
    }

    ~PhxDX9Direct3DDevice9Ex()
    {
        Release();
    }

    public void Dispose()
    {
        Release();
        GC.SuppressFinalize(this);
    }

    public PhxDX9Direct3DTexture9 CreateTexture(
        UInt32 width,
        UInt32 height,
        UInt32 levels,
        Int32 usage,
        Int32 format,
        Int32 pool,
        ref nint pSharedHandle
    )
    {
        PhxDX9ComInterface.IDirect3DTexture9 texture = null;
        // ThrowExceptionForHR throws for a failure HRESULT, so a failed creation never yields a
        // wrapper. On success the new wrapper owns the texture.
        Marshal.ThrowExceptionForHR(
            createTexture(comObject, width, height, levels, usage, format, pool, out texture,
                ref pSharedHandle));
        return new PhxDX9Direct3DTexture9(texture);
    }

    private void Release()
    {
        if (comObject != null)
        {
            // Nulling the fields makes a second Release, from the finalizer or another Dispose, do
            // nothing. CreateTexture must not be called afterwards.
            Marshal.ReleaseComObject(comObject);
            comObject = null;
            createTexture = null;
        }
    }
}

internal sealed class PhxDX9Direct3DSurface : IDisposable
{
    private PhxDX9ComInterface.IDirect3DSurface9 comObject;
    private nint native;

    internal PhxDX9Direct3DSurface(PhxDX9ComInterface.IDirect3DSurface9 surface)
    {
        comObject = surface;
        // GetIUnknownForObject adds a reference, which Release balances with Marshal.Release
        // before letting go of the runtime callable wrapper.
        native = Marshal.GetIUnknownForObject(comObject);
    }

    ~PhxDX9Direct3DSurface()
    {
        Release();
    }

    /// <summary>
    /// Raw IUnknown pointer, valid until Dispose and zero afterwards.
    /// </summary>
    public IntPtr NativeInterface => native;

    public void Dispose()
    {
        Release();
        GC.SuppressFinalize(this);
    }


    private void Release()
    {
        if (comObject != null)
        {
            Marshal.Release(native);
            native = IntPtr.Zero;
            Marshal.ReleaseComObject(comObject);
            comObject = null;
        }
    }
}

internal sealed class PhxDX9Direct3DTexture9 : IDisposable
{
    private PhxDX9ComInterface.IDirect3DTexture9 comObject;
    private PhxDX9ComInterface.GetSurfaceLevel getSurfaceLevel;

    internal PhxDX9Direct3DTexture9(PhxDX9ComInterface.IDirect3DTexture9 texture)
    {
        comObject = texture;
        // Slot 18 is read into getSurfaceLevel, which every GetSurfaceLevel call uses.
        PhxDX9ComInterface.GetComMethod(comObject, 18, out getSurfaceLevel);
    }

    ~PhxDX9Direct3DTexture9()
    {
        Release();
    }

    public void Dispose()
    {
        Release();
        GC.SuppressFinalize(this);
    }

    public PhxDX9Direct3DSurface GetSurfaceLevel(
        UInt32 level
    )
    {
        PhxDX9ComInterface.IDirect3DSurface9 surface = null;
        Marshal.ThrowExceptionForHR(getSurfaceLevel(comObject, level, out surface));
        // Each call returns a new surface wrapper, which the caller must dispose separately from
        // the texture.
        return new PhxDX9Direct3DSurface(surface);
    }

    private void Release()
    {
        if (comObject != null)
        {
            Marshal.ReleaseComObject(comObject);
            comObject = null;
            getSurfaceLevel = null;
        }
    }
}
