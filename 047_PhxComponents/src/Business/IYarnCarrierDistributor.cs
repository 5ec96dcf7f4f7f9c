/*
 * Declares one overall yarn carrier calculation over any IStateDataBase state, returning nothing.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    [Guid("B03DF7B7-AA59-4648-ABE1-81DDDBE8E7C8")]
    public interface IYarnCarrierDistributor
    {
        void CalculateYarnCarriersOverall(IStateDataBase state);
    }
}
