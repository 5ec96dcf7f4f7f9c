/*
 * Exposes clip planes, lengths, packed clip-partner indexes and a packed flags word as properties
 * on a BindingBase subclass. Every setter stores its value and notifies without comparing. Each
 * clip-partner int is also split into two read-only parts, its low 24 bits and its top four bits.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Native.Types
{
  public class KnittingElementInformation_PrimitiveFlagsCpp : BindingBase
  {
    /// <summary>
    /// Vector4 is a struct, so the getter returns a copy; to change a component, assign a whole new
    /// Vector4 so the stored plane changes and listeners are notified.
    /// </summary>
    private System.Numerics.Vector4 clipPlane0;
    public System.Numerics.Vector4 ClipPlane0
    {
      get
      {
        return clipPlane0;
      }
      set
      {
        clipPlane0 = value; 
        OnAutoPropertyChanged();
      }
    }

    private System.Numerics.Vector4 clipPlane1;
    public System.Numerics.Vector4 ClipPlane1
    {
      get
      {
        return clipPlane1;
      }
      set
      {
        clipPlane1 = value;
        OnAutoPropertyChanged();
      }
    }

    private float originalD0;
    public float OriginalD0
    {
      get
      {
        return originalD0;
      }
      set
      {
        originalD0 = value;
        OnAutoPropertyChanged();
      }
    }

    private float originalD1;
    public float OriginalD1
    {
      get
      {
        return originalD1;
      }
      set
      {
        originalD1 = value;
        OnAutoPropertyChanged();
      }
    }

    private float refLength0;
    public float RefLength0
    {
      get
      {
        return refLength0;
      }
      set
      {
        refLength0 = value;
        OnAutoPropertyChanged();
      }
    }

    private float refLength1;
    public float RefLength1
    {
      get
      {
        return refLength1;
      }
      set
      {
        refLength1 = value;
        OnAutoPropertyChanged();
      }
    }

    /// <summary>
    /// Also notifies for ClipPartnerIndex0KeIndex and ClipPartnerIndex0BezierPoint, since those
    /// have no setters and are computed from this field on each read.
    /// </summary>
    private int clipPartnerIndex0;
    public int ClipPartnerIndex0
    {
      get
      {
        return clipPartnerIndex0;
      }
      set
      {
        clipPartnerIndex0 = value;
        OnAutoPropertyChanged();
        OnPropertyChanged(() => ClipPartnerIndex0KeIndex);
        OnPropertyChanged(() => ClipPartnerIndex0BezierPoint);
      }
    }

    public int ClipPartnerIndex0KeIndex
    {
      get
      {
        // Keeps the low 24 bits. Example: 0x3000_0005 gives 5, and -1 gives 16777215.
        return clipPartnerIndex0 & 0b1111_1111_1111_1111_1111_1111;
      }
    }
    public int ClipPartnerIndex0BezierPoint
    {
      get
      {
        // The shift brings in the sign bit, but the mask keeps only bits 28 to 31, so the result
        // is 0 to 15. Example: 0x3000_0005 gives 3, and -1 gives 15. Bits 24 to 27 feed neither
        // part.
        return (clipPartnerIndex0 >> 28) & 0b1111;
      }
    }
    public int ClipPartnerIndex1KeIndex
    {
      get
      {
        return clipPartnerIndex1 & 0b1111_1111_1111_1111_1111_1111;
      }
    }
    public int ClipPartnerIndex1BezierPoint
    {
      get
      {
        return (clipPartnerIndex1 >> 28) & 0b1111;
      }
    }

    private int clipPartnerIndex1;
    public int ClipPartnerIndex1
    {
      get
      {
        return clipPartnerIndex1;
      }
      set
      {
        clipPartnerIndex1 = value;
        OnAutoPropertyChanged();
        OnPropertyChanged(() => ClipPartnerIndex1KeIndex);
        OnPropertyChanged(() => ClipPartnerIndex1BezierPoint);
      }
    }

    private float baseLength;
    public float BaseLength
    {
      get
      {
        return baseLength;
      }
      set
      {
        baseLength = value;
        OnAutoPropertyChanged();
      }
    }

    /// <summary>
    /// Read and written as one uint; this class does not split it.
    /// </summary>
    private uint flagsAndKeIndex;
    public uint FlagsAndKeIndex
    {
      get
      {
        return flagsAndKeIndex;
      }
      set
      {
        flagsAndKeIndex = value;
        OnAutoPropertyChanged();
      }
    }
  }
}
