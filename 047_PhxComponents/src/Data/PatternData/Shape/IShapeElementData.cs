using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// Basisklassen-Interface für Single-Shape-Elemente 
    /// (<see cref="IShapeLineData"/>,<see cref="ISteppingTextPositionsRef"/> und <see cref="IShapeElementAnchorRef"/>)
    /// 
    /// Es sind Elemente von Typ <see cref="IShapeElementData"/>, <see cref="IShapeLineData"/>, <see cref="ISteppingTextPositionsRef"/> verwendbar 
    /// 
    /// </summary>
    #region Metadaten-Version (ShapeElementRw)
    /// |METADATA-VERSION (ShapeElementRw)
    /// Zum ändern der Metadaten-Version siehe \Core\Metastore\Architecture\Documentation\MetaDataVersionFileUpdate.txt
    /// VERSION-START 21
    /// BEGIN Version 14
    /// Ver:2010-04-01              Erstellung (voher SchnittElement)
    /// 
    /// BEGIN Version 15
    /// Ver:2010-05-08              "SchnittStartHoehe" herausfaktorisiert in ShapeTextsData 
    /// END
    ///
    /// ---------------------------------------------------------------------------------------------------------
    /// Anmerkungen/Erläuterungen zum Interface und den Eigenschaften bzw. Methoden des Interfaces ISchnittElement
    /// ---------------------
    #endregion
    public interface IShapeElementData : IDataContractRef
    {
        /// <summary>
        /// Raised with the name of the changed property.
        /// </summary>
        event EventHandler<EventArgs<ShapeElementProperties>> Changed;

        [NotNull]
        ISingleShapeData SingleShape { get; }

        [NotNull]
        IPatternProjectData PatternProject { get; }


        /// <summary>
        /// Copies values into an existing target element.
        /// </summary>
        void CopyTo(IShapeElementData targetShapeElement);
        void SaveFile(string fileName);
        /// <summary>
        /// Returns false if loading fails. SaveFile reports nothing back.
        /// </summary>
        bool LoadFile(string fileName);

        //-------------------------------------------------------
        // New Properties since V12, extracted from ShapeElement
        //-------------------------------------------------------

        ///<summary>Anker und Verschiebung</summary>
        [NotNull]
        IShapeElementAnchorRef ElementAnchorRef
        {
            get;
        }

        (IShapeElementData copy, ITableItemRefShapeLine[] oldRefs) CopyForDuplicate();

        ///<summary>Stepping-Teilungen in % an denen Text für Flaggen positioniert wird</summary>
        [NotNull]
        ISteppingTextPositionsRef SteppingTextPositionsRef
        {
            get;
        }

        // Ablösung
        Key16 Key
        {
            get; set;
        }

        // Ablösung
        [NotNull]
        string Name
        {
            get; set;
        }

        // Ablösung
        ShapeElementType ShapeElementType
        {
            get; set;
        }

        ///<summary>Reihung der ShapeElements für die Vordergrund-/Hintergrund-Reihung</summary>
        int ZIndex
        {
            // A higher ZIndex is drawn further in front.
            get; set;
        }

        ///<summary>Doppelt belegtes Element wird ausgewertet.</summary>
        int ZIndexFadeOut
        {
            get; set;
        }

        ///<summary>
        ///Rasterung für dieses Element ist aktiv oder deaktiviert
        ///</summary>
        bool IsRasteringEnabled
        {
            get; set;
        }

        ///<summary>Element wird angezeigt.</summary>
        bool IsVisible
        {
            get; set;
        }

        ///<summary>Element ist Changierbar</summary>
        bool IsLocked
        {
            get; set;
        }

        ///<summary>
        ///Intern gepflegte Eigenschaft die Aussagt ob die Linie stepped (false) oder an der Stelle stehen bleibt (true), z.B. für nachfolgene Bindeabnahmen
        ///</summary>
        bool IsIncreasing
        {
            // This is read-only because it is kept up internally. It must not be set from outside.
            get;
        }

        ///<summary>
        ///Im Uhrzeigersinn für Steppingberechnung der Linken Linien
        ///Kopie der ! @IsClockwiseTurningForRightLines !
        ///
        ///<para>(veraltet) Visio-Version Bezeichnung : Drehung begonnen an rechter Linie (true=Uhrzeiger im Uhrzeigersinn)</para>
        ///<para>(veraltet) Cords-Version Bezeichnung : Im Uhrzeigersinn die rechten Linien berechnen</para>
        ///</summary>
        bool IsClockwiseTurningForLeftLines
        {
            // Meant to be kept as a copy of IsClockwiseTurningForRightLines. Set both together.
            get; set;
        }

        ///<summary>
        ///Axial-Spiegelung aktiv (unabhängig vom Verhalten)
        ///
        ///<para>(veraltet) Visio-Version Bezeichnung : Drehung begonnen an rechter Linie (true=Uhrzeiger im Uhrzeigersinn)</para>
        ///<para>(veraltet) Cords-Version Bezeichnung : Im Uhrzeigersinn die rechten Linien berechnen</para>
        ///</summary>
        bool IsClockwiseTurningForRightLines
        {
            get; set;
        }

//-------------------------------------------------------
// Progr.-Intern (Eigenschaften für das Programm-Intern)
//-------------------------------------------------------

        ///<summary>
        ///Spiegeln für alle Linien der Teilung
        ///
        ///<para>(veraltet) Visio-Version Bezeichnung : Spiegeln X-Teilungen</para>
        ///<para>(veraltet) Cords-Version Bezeichnung : Horizontal invertieren</para>
        ///</summary>
        MirrorKind GeometryMirrorType
        {
            get; set;
        }

        ///<summary>
        ///Spiegeln für alle Linien des Strickbereichs, -schlüssels
        ///
        ///<para>(veraltet) Visio-Version Bezeichnung : ?</para>
        ///<para>(veraltet) Cords-Version Bezeichnung : ?</para>
        ///</summary>
        MirrorKind AttributesMirrorType
        {
            get; set;
        }

        ///<summary>
        ///
        /// StandardRichtung, intern vorhanden, wird von außen auch akzeptiert.
        /// Default : 'Horizontal'
        /// 
        /// Veeryfied : Cords-Version Bezeichnung : StandardSteppingRichtung
        ///</summary>
        ShapeSteppingDirection LineMirrorDirection
        {
            get; set;
        }

        // Vereinzelung für ReadWrite im Cache : ShapeRangesData

        ///<summary>
        ///Referenzen auf Lines
        ///
        ///<para>Visio (alt) Bezeichnung : Synergien</para>
        ///<para>Cords (alt) Bezeichnung : ?</para>
        ///</summary>
        [NotNull]
        Key16[] ShapeLineKeys
        {
            // Never null. Use an empty array for no lines.
            get; set;
        }

        // Vereinzelung für ReadWrite im Cache : ShapeRangesData
        ///<summary>
        ///Referenzen zur Include-Table
        ///
        ///<para>Visio (alt) Bezeichnung : IncludeKeys(?), Teilung / Spiegeln</para>
        ///<para>Cords (alt) Bezeichnung : Steppings</para>
        ///</summary>
        [NotNull]
        IEnumerable<ITableItemRefShapeLine> ShapeLinesRef
        {
            get;
        }

        ///<summary>
        ///
        ///<para>Visio (alt) Bezeichnung : (LeftBasePresetKey), ?</para>
        ///<para>Cords (alt) Bezeichnung : ?</para>
        ///</summary>
        [NotNull]
        ISteppingPresetRef SteppingPreset
        {
            get;
        }

        ///<summary>
        ///Symmetrische Höhe verteilen
        ///<para>Visio (alt) Bezeichnung : Symmetrische Höhe verteilen</para>
        ///<para>Cords (alt) Bezeichnung : Steppingrichtung</para>
        ///</summary>
        ShapeElementReferencePosition StartHeightSteppingCalculation
        {
            get; set;
        }

        //-------------------------------------------------------
// neue Eigenschaften ab V7
// (siehe Technisches Konzept Abbinden und Vereinzeln 00.03)
//-------------------------------------------------------

        /// <summary>
        /// Schlüssel des Ausgangsgradianten (Basis-Wickelung) 
        ///
        /// <para>Visio (alt) Bezeichnung : Ausgangsgradingpunkt Faktor</para>
        /// <para>Cords (alt) Bezeichnung : HeightFactorIndex</para>
        ///</summary>
        Key16 OriginGradingPointKey
        {
            get; set;
        }

       ///<summary>
       /// Ausgangsgrading Referenz
       ///<para>Cords (alt) Bezeichnung : HeightFactorRef</para>
       ///</summary>
        [CanBeNull]
        ITableItemRefGradingPoint OriginGradingPoint
        {
            // May be null, for example when no origin key resolves.
            get;
        }

        ///<summary>
        /// Startschnitt mit einem kleinen Zuschlag wird eine doppelte Reihe gestrickt
        ///<para>Visio (alt) Bezeichnung : DoppelreihenFaktor in %</para>
        ///<para>Cords (alt) Bezeichnung : RowHeightFactor</para>
        ///</summary>
        ushort StartRowHeightFactor
        {
            // This is a ushort percentage, so it can't be negative.
            get; set;
        }

        ///<summary>
        /// Doppelreihenfaktor zu Beginn an Auslegeranfang (mit doppelt vereinzelt) mit einem kleinen Zuschlag wird eine doppelte Reihe gestrickt
        ///<para>Visio (alt) Bezeichnung : ? in %</para>
        ///<para>Cords (alt) Bezeichnung : StartRowHeightFactorOffset</para>
        ///</summary>
        ushort StartRowHeightFactorOffset
        {
            get; set;
        }

        ///<summary>
        /// (Bei 'StartVereinzelung' angewendet - Diese Eigenschaft kann mit 'gewölbt' bzw. 'gerade' benutzt werden, b/w StartPanel aktiv ist.)
        ///
        /// optimal/ideal - wählt die wenigste Anzahl an Vereinzelungen zur Linearisierung der Kontur
        ///
        /// Doppel - Entsprechen der Ideallösung wird eine Vereinzelung auf Doppelt umgestellt
        ///
        /// Einmalig - Im Zweifel wird ein einziger Schnitt Stricktechnisch gestaltet und zwischen 
        ///
        /// Auslegeranfang (Dreifachauslegermaschine)
        ///
        /// Einmaligkeit - Vereinzelung ist nur einmal je Schnitt und Seite erlaubt. Bsp. Bindung endet am Ende Bindung im Auslegeranfang, Bindung beginnt im Innenteil
        ///
        /// Doppeltkeit - Vereinzelung ist nur doppelt je Schnitt und Seite erlaubt.Bsp. Bindung endet am Ende Bindung im Auslegeranfang, Bindung beginnt im Innenteil
        ///
        ///<para>Visio (alt) Bezeichnung : 'Erste Vereinzelung' Anzahl</para>
        ///<para>Cords (alt) Bezeichnung : FirstWideningAfterStartSteppingLogic</para>
        ///</summary>
        int StepWidthNarrowing
        {
            get; set;
        }

        ///<summary>
        /// (Bei 'StartVereinzelung' angewendet)
        ///
        /// Spaltenbreite Auslegeranfang
        ///
        /// RadioButton('Schleifen','Bindung')
        ///
        /// Schlaufenbreite am Auslegeranfang
        ///
        ///<para>Visio (alt) Bezeichnung : ?</para>
        ///<para>Cords (alt) Bezeichnung : FirstWideningAfterStart</para>
        ///</summary>
        int StepWidthWidening
        {
            get; set;
        }

        ///<summary>
        /// true - Vereinzelung im Abstand
        /// false - Vereinzelung beliebig
        ///<para>Visio (alt) Bezeichnung : Betonung waagerechter Vereinzelung</para>
        ///<para>Cords (alt) Bezeichnung : IsStepHeightEvenNarrowing</para>
        ///</summary>
        bool IsStepHeightEvenNarrowing
        {
            get; set;
        }

        ///<summary>
        /// true - Abstand
        /// false - Beliebig
        ///
        /// <para>Visio (alt) Bezeichnung : Betonung waagerechter Abnahmen im Auslegeranfang</para>
        /// <para>Cords (alt) Bezeichnung : IsStepHeightEvenWidening</para>
        /// </summary>
        bool IsStepHeightEvenWidening
        {
            get; set;
        }

        ///<summary>
        /// Mit der Eigenschaft 'true' wird Vereinzelung am Ende, danach am Auslegeranfang (Bindung) beschrieben. Anschließend wird das restliche Kontut aus beschrieben.
        /// 
        /// Die Eigenschaft 'false' beinhaltet, falls der ShapeType == BindOffSide && Symmetrisch == false. Die Vereinzelung am Auslegeranfang (Bindung) wird nicht vor der restlichen Kontur beschrieben.
        ///
        /// Der Haupt Zweck ist den ersten Linien mehr Platz zu schaffen. Die Cords-Eigenschaft lautet $neueWicklungBindung mit der Bindung am Auslegeranfang.
        /// 
        /// Diese Property-Wert wird falsch interpretiert 
        /// Die Eigenschaft 'true' beinhaltet ursprünglich, dass erst das Kontur beschrieben und danach die Vereinzelung am Auslegeranfang durchgeführt wird. Das Ergebnis der Interpretation und Beschreibung führt aber zum selben Ergebnis der Konturwicklung.
        /// In dem Projekt passiert dass bei dem Plateau und wenn Bonnets definiert wurden, dass die Mützen zum letzten Mal am Ende des Plateaus vereinzelt wurden und gleichzesitig ein bereits bestehender Startschnitt benutzt wurden.
        /// Nach der Vetriebslösung, d.h mit der Eigenschaft 'true', würden dass zu starken Überschneidungen und zu einer zusätzlichen Vereinzelung führen.
        /// Es ist leider über die Cords Version nicht bekannt, welches Ziel damit verfolgt wird und somit auch keine genaue Richtlinie.
        /// 
        /// Im Projekt werden nun provisorisch so vorgegangen und zuerst die Vereinzelung am Ende und dann am Anfang durchgeführt, wenn:
        /// <para>
        /// IsCurveBindOffAllowed == true
        /// && (ShapeType == BindOffSide || ShapeType == CurveOutSide || ShapeType == CurveInSide) <para> 
        /// (Dann wird gleichzeitig die Vereinzelung am Auslegeranfang nicht erlaubt)
        /// </para> 
        /// </para>
        /// für CurveWalk, ShapeType = BindOffStraightSide wird werden nicht alle Boxen in die passende bzw. konsistente Einstellung gesetzt. Es scheint kein Test mit der Boxe zu existieren.
        /// <para>Visio (alt) Bezeichnung : ?</para>
        /// <para>Cords (alt) Bezeichnung : ?</para>
        /// </summary>
        bool IsCurveBindOffAllowed
        {
            get; set;
        }

        ///<summary>
        /// MinHöhe Vereinzelung
        ///<para>Visio (alt) Bezeichnung : max Breite 0 horizontal</para>
        ///<para>Cords (alt) Bezeichnung : ?</para>
        ///</summary>
        int MinStepHeightNarrowing
        {
            get; set;
        }

        ///<summary>
        /// MaxSpaltenbreite Abnehmen
        ///<para>Visio (alt) Bezeichnung : Abnahme max Breite</para>
        ///<para>Cords (alt) Bezeichnung : ?</para>
        ///</summary>
        int MinStepHeightWidening
        {
            get; set;
        }

        ///<summary>
        ///Breite Rippe(n)
        ///<para>Visio (alt) Bezeichnung : Rippenbreite im StartPanel</para>
        ///<para>Cords (alt) Bezeichnung : W-RippenBreite</para>
        ///</summary>
        int RibWidth
        {
            get; set;
        }

        #region Füllung
        /// <summary>
        /// Never null. The fill settings live in this separate object.
        /// </summary>
        [NotNull]
        IShapeElementFillOptionsRef FillOptionsRef
        {
            get;
        }
        #endregion
    }
}
