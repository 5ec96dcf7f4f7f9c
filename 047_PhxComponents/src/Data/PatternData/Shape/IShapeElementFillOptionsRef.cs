using System;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// Holds the fill and border settings of a shape element.
    /// </summary>
    public interface IShapeElementFillOptionsRef : IDataContractRef
    {
        /// <summary>
        /// Raised with the name of the changed property.
        /// </summary>
        event EventHandler<EventArgs<ShapeElementFillOptionsRefProperties>> Changed;

        /// <summary>
        /// Copies values into an existing target. The target must not be null.
        /// </summary>
        void CopyTo([NotNull]IShapeElementFillOptionsRef target);

        ///<summary>
        ///Relative Position auf Schnittgebiet oder Schnitthintergrund
        ///
        ///<para>(veraltet) Visio-Version Bezeichnung : Füllungsreferenzpunkt</para>
       ///<para>(veraltet) Cords-Version Bezeichnung : ?</para>
        ///</summary>
        ShapeElementReferencePosition FillReferenceStartPosition
        {
            get; set;
        }


        ///<summary>
        ///
        ///<para>(veraltet) Visio-Version Bezeichnung : Grösse der Füllung in Stichen waagerecht</para>
        ///<para>(veraltet) Cords-Version Bezeichnung : (StepingZ) Grösse der Füllung in Stichen waagerecht</para>
        ///</summary>
        short FillDistanceStitchesX
        {
            // These are shorts, so the fill size in each direction is at most 32767 stitches.
            get; set;
        }

        ///<summary>
        ///
        ///<para>(veraltet) Visio-Version Bezeichnung : Grösse der Füllung in Stichen senkrecht</para>
        ///<para>(veraltet) Cords-Version Bezeichnung : (StepingS) Grösse der Füllung in Stichen senkrecht</para>
        ///</summary>
        short FillDistanceStitchesY
        {
            get; set;
        }


        ///<summary>
        ///Standart-Richtung in der Unterteilungen und Modifikationen auszuführen sind
        ///<para>soll intern nur Modifaktionen auswerten.</para>
        ///<para> Wird Horizontal, Uhr oder Gegenuhr erkannt, dann mit Listenindex=0 initialisieren. Wird Auto erkannt wird die Schnittdrehung übernommen.</para>
        ///
        ///<para>(veraltet) Visio-Version Bezeichnung : Füllrichtung Kacheldiagonale</para>
        ///<para>(veraltet) Cords-Version Bezeichnung : (DiagonoalRichtung) Zellrichtung der Füllung</para>
        ///</summary>
        FillKind FillKind
        {
            // Plane or Image. With Image, FillElement refers to an image.
            get; set;
        }

        ///<summary>
        ///Fläche oder Bild für die Füllung
        ///<para>(veraltet) Visio-Version Bezeichnung : ElementLink - ElementId</para>
        ///<para>(veraltet) Cords-Version Bezeichnung : ElementKey</para>
        ///</summary>
        UnionKeKeyOrId FillElement
        {
            get; set;
        }


        ///<summary>
        ///
        ///<para>(veraltet) Visio-Version Bezeichnung : Farb-Link</para>
        ///<para>(veraltet) Cords-Version Bezeichnung : ColorKey ColorDefinition</para>
        ///</summary>
        Key16 FillColorKey
        {
            get; set;
        }


        ///<summary>
        ///
        ///<para>(veraltet) Visio-Version Bezeichnung : Muster Element / Diagonal Element - ElementLink</para>
        ///<para>(veraltet) Cords-Version Bezeichnung : NestedElementKey</para>
        ///</summary>
        UnionKeyOrId FillPatternElement
        {
            get; set;
        }


        ///<summary>
        ///
        ///<para>(veraltet) Visio-Version Bezeichnung : :Rand Element / KanteZelle - ElementLink </para>
        ///<para>(veraltet) Cords-Version Bezeichnung : RimKeyElementKey</para>
        ///</summary>
        EdgingType FillEdgingType
        {
            get; set;
        }

        ///<summary>
        ///Nur eine Eigenschaft, die bei der Füllung der Kachel/Flächen interpretiert anzusehen ist:
        /// 
        /// false	Lineare Interpolation wird angewendet (Flächen und Kacheln ohne Besonderheit)
        ///         Wird andererseits die Reihenhöhen aus den Schnittkriterien nach Fadenverbrauch bestimmt (somit auch die Stichbreite)
        ///         und soll keine Korrelation zur Fadenberechnung stattfinden, dann wird die ungeänderte Breite angwendet.
        ///         
        /// true	Dezimale Kachel (bzw. Kacheln, die ein Halbformat aufweisen). Es wird immer die Wicklung an der Kante
        ///         im jeweils äquivalenten Abstand wieder holt (je nach Radius des Schnittinneren)
        ///         Wird andererseits die Reihenhöhen aus den Schnittkriterien nach Fadenverbrauch bestimmt (somit auch die Stichbreite)
        ///         so korreliert nun stets im gesamten die Stichbreite die Reihenhöhe aufgrund der der Auslegung aller Wicklungslinien
        ///         ( Spalten und Reihenzahl können nun, infogle, von der des Schnittmusters abweichen ).               
        ///         Die Division mehrfacher Schnitte (zu einer Kachel bzw. Fläche wird darin stets ordnungsgem 
        ///         in der Logik aufeinander folgend aufgelöst).  
        ///<para>(veraltet) Visio-Version Bezeichnung : ShapeKachel</para>
        ///<para>(veraltet) Cords-Version Bezeichnung : ?</para>
        /// <remarks>
        /// Umso mehr ein Überdenken wert. Über das Verhältnis der Reihenhöhen über das UBV gekoppelt (interpolierten Spalten  „X“ wird aus dem das UBV zugeordnet und aus der Verzahnungslinie die Reihenzahl der „Y“ Achse ), lässt sich verwirklichen die Gleichmäßigkeit zwar im Sequentiellen allgemeinen vielleichter zum Teil aber perspektivisch auch vollwertig zu behandeln. Bei denen sonstigen Flächen können also die Reihenhöhen nicht von vornheiein berechenbar sein aber danach mit den kumulierten Eigenschaften aufzubauen, wie es das Projekt fordert.
        ///Feststellung   : Ggf ist wegen der Auswertung über die Bittigung dies nicht nötig.
        /// </remarks>
        /// </summary>
        bool IsJacquardForYarnCalculation
        {
            // With false, row heights are interpolated linearly. With true, stitch width and row
            // height are coupled.
            get; set;
        }

        ///<summary>
        ///
        ///<para>(veraltet) Visio-Version Bezeichnung : Kantenverhalten - Sonst (Außen) - Schnitte aussen (Eingabefeld ist leer)</para>
        ///<para>(veraltet) Cords-Version Bezeichnung : ?</para>
        ///</summary>
        BorderBehaviour BorderBehaviour
        {
            // Decides whether the border widths below lie inside or outside the shape.
            get; set;
        }

        ///<summary>
        ///Element definiert eine "Wanderung" um den gesamten Bereich (Rand Style & Verhalten soll sichtbarer gemacht werden)
        ///
        ///<para>(veraltet) Visio-Version Bezeichnung : :Rand Element / KanteZelle - ElementLink</para>
        ///<para>(veraltet) Cords-Version Bezeichnung : ?</para>
        ///</summary>
        UnionKeKeyOrId BorderElement
        {
            get; set;
        }


        ///<summary>
        ///Farbe des Randes
        ///
        ///<para>(veraltet) Visio-Version Bezeichnung : Farblink Rand</para>
        ///<para>(veraltet) Cords-Version Bezeichnung : ?</para>
        ///</summary>
        Key16 BorderColorKey
        {
            get; set;
        }

        ///<summary>
        ///Rand als Muster als Einschichtung links  
        ///
        ///<para>(veraltet) Visio-Version Bezeichnung : Randbreite links</para>
        ///<para>(veraltet) Cords-Version Bezeichnung : ?</para>
        ///</summary>
        short BorderWidthLeft
        {
            // Border widths are shorts, given in stitches or rows for each side.
            get; set;
        }

        ///<summary>
        ///Rand als Muster als Einschichtung rechts
        ///
        ///<para>(veraltet) Visio-Version Bezeichnung : Randbreite rechts</para>
        ///<para>(veraltet) Cords-Version Bezeichnung : ?</para>
        ///</summary>
        short BorderWidthRight
        {
            get; set;
        }

        ///<summary>
        ///Rand als Muster als Einschichtung im Auslegeranfang
        ///
        ///<para>(veraltet) Visio-Version Bezeichnung : RandBreite über Startbegin</para>
        ///<para>(veraltet) Cords-Version Bezeichnung : ?</para>
        ///</summary>
        short BorderHeightTop
        {
            get; set;
        }

        ///<summary>
        ///Rand im StartPannel der noch als Rand definiert sein muss
        ///Rand als Muster als Einschichtung im Auslegeranfang
        ///<para>(veraltet) Visio-Version Bezeichnung : RandBreite under Startbegin</para>
        ///<para>(veraltet) Cords-Version Bezeichnung : ?</para>
        ///</summary>
        short BorderHeightBottom
        {
            get; set;
        }
    };
}
