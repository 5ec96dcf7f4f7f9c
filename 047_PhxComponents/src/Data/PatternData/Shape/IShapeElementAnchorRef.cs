using System;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// Anchors an element to its base element, either by position or by stitch offsets.
    /// </summary>
    public interface IShapeElementAnchorRef : IDataContractRef
    {
        /// <summary>
        /// Raised with the name of the changed property.
        /// </summary>
        event EventHandler<EventArgs<ShapeElementAnchorRefProperties>> Changed;

        /// <summary>
        /// Copies values into an existing target. The target must not be null.
        /// </summary>
        void CopyTo([NotNull]IShapeElementAnchorRef target);

        ///<summary>
        ///Waagerechte Verschiebung vom Basiselement
        ///(-> Koordinate des relativen Basiselementes)
        ///
        ///<para>Visio (alt) Bezeichnung : Waagerechte Lage vom zugehörigem Strickbereich</para>
        ///<para>Cords (alt) Bezeichnung : Verschiebung unten Rechts</para>
        ///</summary>
        Position<double> PositionElement
        {
            get;
            set;
        }

        ///<summary>
        ///Absolute Anker-Position (Positiverweise nach Rechts, negativerweise nach links)
        ///
        ///<para>Visio (alt) Bezeichnung : Waagerechte Lage vom zugehörigem Strickbereich Anker Stiche</para>
        ///<para>Cords (alt) Bezeichnung : Anker in Stiche waagerecht</para>
        ///</summary>
        Position<int> PositionElementAbsolutStitches
        {
            // Positive X moves right and negative X moves left, counted in whole stitches.
            get;
            set;
        }

        ///<summary>
        ///Schlüssel des Horizontalen Gradingpunktes vom Basiselement
        ///
        ///<para>Visio (alt) Bezeichnung : Waagerechter Strickpunkt des Basiselements</para>
        ///<para>Cords (alt) Bezeichnung : Waagerechter Stickpunkt vom Basiselement</para>
        ///</summary>
        Key16 HorizontalGradingPointKeyOfBaseElement
        {
            get;
            set;
        }

        ///<summary>
        ///Schlüssel des Horizontalen Gradingpunktes vom Element
        ///
        ///<para>Visio (alt) Bezeichnung : Waagerechter Strickpunkt des Elements</para>
        ///<para>Cords (alt) Bezeichnung : Waagerechter Stickpunkt vom Element vom Basiselement</para>
        ///</summary>
        Key16 HorizontalGradingPointKey
        {
            get;
            set;
        }

        ///<summary>
        ///Waagerechter Anker in Stiche
        ///(either @PositionElement or these (int@PositionElement[X] in stitches + vertical offset
        ///combination should be used, not both at the same time)  
        ///
        ///<para>Visio (alt) Bezeichnung : Waagerechter Anker in Stichen</para>
        ///<para>Cords (alt) Bezeichnung : Ankerweite des Basiselements von links in Stichen</para>
        ///</summary>
        int HorizontalOffsetInStitches
        {
            // Use either PositionElement or the stitch offsets, not both. Mixing them gives an
            // unclear anchor.
            get;
            set;
        }

        ///<summary>
        ///Schlüssel des Vertikalen Gradingpunktes vom Basiselement
        ///
        ///<para>Visio (alt) Bezeichnung : Senkrechter Strickpunkt des Basiselements</para>
        ///<para>Cords (alt) Bezeichnung : Senkrechter Stickpunkt vom Basiselement</para>
        ///</summary>
        Key16 VerticalGradingPointKeyOfBaseElement
        {
            get;
            set;
        }

        ///<summary>
        ///Schlüssel des Vertikalen Gradingpunktes vom Element
        ///
        ///<para>Visio (alt) Bezeichnung : Senkrechter Strickpunkt des Elements</para>
        ///<para>Cords (alt) Bezeichnung : Senkrechter Stickpunkt vom Element vom Basiselement</para>
        ///</summary>
        Key16 VerticalGradingPointKey
        {
            get;
            set;
        }

        ///<summary>
        ///Senkrechter Anker in Stiche
        ///(either @PositionElement or these (int@PositionElement[Y] in stitches + horizontal offset
        ///combination should be used, not both at the same time)  
        ///
        ///<para>Visio (alt) Bezeichnung : Senkrechter Anker in Stichen</para>
        ///<para>Cords (alt) Bezeichnung : Ankerhöhe des Basiselements von unten in Stichen</para>
        ///</summary>
        int VerticalOffsetInStitches
        {
            // Counted in stitches upward from the bottom of the base element. The same either-or
            // rule applies as for the horizontal offset.
            get;
            set;
        }
    }
}
