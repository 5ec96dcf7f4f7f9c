/*
 * Holds DpiX and DpiY as doubles on a BindingBase subclass; each setter stores its value and calls
 * OnAutoPropertyChanged without comparing, so repeating a value still notifies.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Native.Types
{
  public class DisplayPropertiesCpp : BindingBase
  {
    private double dpiX;
    public double DpiX
    {
      get
      {
        return dpiX;
      }
      set
      {
        dpiX = value;
        OnAutoPropertyChanged();
      }
    }

    private double dpiY;
    public double DpiY
    {
      get
      {
        return dpiY;
      }
      set
      {
        dpiY = value;
        OnAutoPropertyChanged();
      }
    }
  }
}
