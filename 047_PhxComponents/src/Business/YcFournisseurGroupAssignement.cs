using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business
{
    /// <summary>
    /// One row of the yarn carrier to fournisseur group relation (IFournisseur.GetYcToGroupRelation):
    /// the carrier, its group with the group's model, the carrier's fournisseur comment, and the
    /// single pattern, or the whole order when the carrier has that group in all of the order's
    /// single patterns. Compared by value, so a row found twice is listed once.
    /// </summary>
    public struct YcFournisseurGroupAssignement
    {
        public Key16 YcKey { get; set; }

        public Key16 FournisseurGroupKey { get; set; }

        public FournisseurModel FourniModel { get; set; }

        public string Comment { get; set; }

        public ISinglePatternData SinglePattern { get; set; }

        public IOrderData Order { get; set; }
    }
}
