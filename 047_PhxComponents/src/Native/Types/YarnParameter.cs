/*
 * Plain data holder with public fields and no change notification, unlike the BindingBase types in
 * this namespace.
 */
using Phx.Components.Data.PatternData.Yarn;

namespace Phx.Components.Native.Types;

public class YarnParameter
{
    public int ColorIndex;
    public int DesignIndex;
    public int YarnCarrierIndex;
    public YarnId YarnId;
}
