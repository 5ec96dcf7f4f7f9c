/*
 * Declares the technic initialization unit. It reports whether its YC state is valid and checks
 * whether a plating or MS YC color shares a design source color within an order.
 */
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;



namespace Phx.Components.Technic
{
  [Guid("10048798-D76D-4F65-A3AE-61FCA7C65CA1")]
  public interface IProcessUnitInitTechnic : IProcessUnitTechnicBase, IProcessUnitBase
	{
    bool IsYcStateValid { get; }

    bool IsSameDesignSourceColorForPlatingOrMsColor(Key16 platingOrMsYcColor, IOrderData order);
  }
}
