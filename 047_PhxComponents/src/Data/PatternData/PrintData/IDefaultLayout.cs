using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.PatternData.PrintData
{
    /// <summary>
    /// The reference layout that customer layouts are compared and reset against.
    /// </summary>
    public interface IDefaultLayout : IDataContract, IPrintItemsPresenter
    {
        /// <summary>
        /// Die für diesen Druck geltenen ShapeCollection
        /// </summary>
        IShapeCollection ShapeCollection { get; }

        /// <summary>
        /// ID des ReferenceLayouts
        /// </summary>
        string PaperId { get; }

        /// <summary>
        /// Zuletzt verwendeter Stricktypname (Mussteil)
        /// </summary>
        string LastSelectedFabricPiece { get; set; }

        /// <summary>
        /// Zuletzt verwendeter Stricktypname (Muster-/Passentmaschen)
        /// </summary>
        string LastSelectedUserFabricPieces { get; set; }

        /// <summary>
        /// Zuletzt verwendeter Stricktypname (Grafiken)
        /// </summary>
        string LastSelectedGraphic { get; set; }




        /// <summary>
        /// These four flags pick which measurement parts show up in the print. They are independent
        /// switches, so any combination is allowed.
        /// </summary>
        bool IsMeasurementKnitSpecifications { get; set; }
        bool IsMeasurementWithMeasurementTable { get; set; }
        bool IsMeasurementWithStitchDensityTable { get; set; }
        bool IsMeasurementView { get; set; }



        /// <summary>
        /// 1 : 1 Kopie des CustomerPrintLayouts, parent der PrintItems ist die CustomerPrintLayouts includiert Abschnitte.
        /// </summary>
        /// <param name="customerLayout"></param>
        void Create(ICustomerLayout customerLayout);

        /// <summary>
        /// Setzen des ReferenceLayouts (Alle Objekte des Layouts werden gelöscht)
        /// </summary>
        void Create(string id);
    }
}
