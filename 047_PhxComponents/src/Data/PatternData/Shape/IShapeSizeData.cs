using System;
using JetBrains.Annotations;
using Microsoft.Win32.SafeHandles;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.PrintData;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// One garment size in the collection. It owns its single shapes and print layouts.
    /// </summary>
    public interface IShapeSizeData : IDataContractRef
    {
        /// <summary>
        /// Raised with the name of the changed property.
        /// </summary>
        event EventHandler<EventArgs<ShapeSizeProperties>> Changed;
        /// <summary>
        /// Raised when a single shape is added, removed or moved.
        /// </summary>
        event EventHandler<EventArgs<ShapeSizeSingleShapesChangeType, ISingleShapeData>> SingleShapesCollectionChanged;

        /// <summary>
        /// Name des ShapeSize-Data-Objektes (z.B. "M", "S", "L"...)
        /// </summary>
        [NotNull]
        string Name { get; set; }


        /// <summary>
        /// Gibt an, ob die ShapeSize als BasisSize gesetzt wird.
        /// Die BasisSize-Eigenschaft ist im Modus 'Offline-Erstellung nicht von Belang
        /// Anzeige im Grading, welche Konturgrundgröße gewickelt werden soll.
        /// </summary>
        bool IsBase { get; set; }


        /// <summary>
        /// Beschreibung des ShapeSize-Data-Objektes
        /// </summary>
        [NotNull]
        string Description { get; set; }

        /// <summary>
        /// ID der ShapeSize z.B. die Original GUID (SIZC..bsw.)
        /// </summary>
        Guid Id { get; set; }

        /// <summary>
        /// Sortierreihenfolge der ShapeSize (in UI wenn benutzt)
        /// </summary>
        int SortIndex { get; set; }

        /// <summary>
        /// Enthält die Meta-Informationen hinsichtlich Faden- / Maschenverbrauch der ShapeSize
        /// </summary>
        [NotNull]
        IYarnConsumptionPreCalculationData YarnConsumption { get; }


        /// <summary>
        /// Liste aller zugewiesenen SingleShape-Data-Objekte
        /// </summary>
        [NotNull]
        IReadOnlyList<ISingleShapeData> SingleShapes { get; }

        /// <summary>
        /// Fügt ein SingleShape-Data-Objekt hinzu.
        /// </summary>
        /// <param name="singleShape">hinzuzufügendes SingleShape-Data-Objekt</param>
        void AddSingleShape([NotNull]ISingleShapeData singleShape);

        /// <summary>
        /// Entfernt ein SingleShape-Data-Objekt (funktioniert nur, wenn keine Referenzen mehr auf das SingleShape existieren - wenn force = false).
        /// </summary>
        /// <param name="singleShape">SingleShape-Data-Objekt</param>
        /// <param name="forceRemove"> Wenn true, dann wird das SingleShape immer entfernt, auch wenn es noch Referenzen gibt (z.B. PlacesToUse)</param>
        bool RemoveSingleShape([NotNull]ISingleShapeData singleShape, bool forceRemove = false);

        /// <summary>
        /// Verschiebt ein Single-Shape von einer anderen Shape-Size in diese
        /// </summary>
        /// <param name="singleShape">Single-Shape, welches verschoben wird</param>
        /// <param name="newShapeSize">Neue Shape-Size, in der das Single-Shape enthalten sein soll.</param>
        void MoveSingleShape([NotNull]ISingleShapeData singleShape, [NotNull]IShapeSizeData newShapeSize);

        [NotNull]
        IReadOnlyList<IShapeSizeLayout> PrintLayouts { get; }
        /// <summary>
        /// With addToData false, the layout is created but not added to PrintLayouts.
        /// </summary>
        [NotNull]
        IShapeSizeLayout CreatePrintLayout(bool addToData = true);

        /// <summary>
        /// Returns false if the layout was not in this size.
        /// </summary>
        bool RemovePrintLayout([NotNull] IShapeSizeLayout layout);

        /// <summary>
        /// Copies values into an existing target size.
        /// </summary>
        void CopyTo(IShapeSizeData targetSize);

        [NotNull]
        ITableRefBackgroundImage TableBackgroundImage { get; }
    }
}
