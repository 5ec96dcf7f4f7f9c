using System;

namespace Phx.Components.Data.PatternData.PrintData
{
    /// <summary>
    /// The writable form of IPrintItemBase. Id stays read-only even here, so an item keeps its
    /// identity across copy and sync.
    /// </summary>
    public interface IPrintItemBaseRw : IDataContract
    {
        /// <summary>
        /// Id des Items
        /// ! Id der Items bleiben im Kopieren (Ausnahme Anschnitte) und beim Synchronisieren gleich !
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// CustomerLayout weicht von ReferenceLayout ab
        /// </summary>
        bool IsCustomized { get; set; }

        /// <summary>
        /// IsHidden wird bei Abgleich mit ReferenceLayout sowie beim Drucken berücksichtigt (nicht aber bei Ansicht). true ist unabhängig vom customized
        /// </summary>
        bool IsHidden { get; set; }

        /// <summary>
        /// Position der Box
        /// </summary>
        Position<double> Position { get; set; }

        /// <summary>
        /// ScaleRwFactor (relativ meistens 1, bei Die-Verschiebungen passt sich das Text-Printitem nicht an die Die-Länge an, sondern bleibt gleich groß).
        /// Die on line wizards (Dialog und existierende Daten) nutzen diesen Wert, um beim Verschieben der Dies den Text wieder an die verschiedenen langen Dies anzupassen zu können.
        /// das scalieren ist unabhängig vom Paper-Size über XScale und YScale-Werte des PrintDataSizes möglich, um das Drucken von Customer-Layout mit anderen PaperSizes zu ermöglichen
        /// </summary>
        double Scaling { get; set; }

        /// <summary>
        /// Rotation of the box
        /// </summary>
        double Rotation { get; set; }

        /// <summary>
        /// Ein Scale der PrintItems wird in den Paper-Size-Dimensionen gemacht. Die Paper-Size Werte bleiben unverändert.
        /// Setzen des CustomerLayout-PrintItems ist dadurch nicht möglich (muss über Neuanlage erfolgen).
        /// 
        /// Ablauf bei Scale in CustomerLayout
        ///
        /// --> 01. synchonizeToReferenceLayout-Scale (Paper-Size zurücksetzen)
        ///
        /// -------> 02. Scales in den PaperSize-Gegebenheiten. Es wird dabei keine aktuelle PaperSize des CustomerLayouts verwendet
        ///
        /// Reihenfolge der Würdigkeit bei ScaleRw
        /// 1.geänderten LayoutSize (IsCustomized)
        /// 2.geänderten ReferenceLayout (IsCustomized)
        /// </summary>
        void Scale(double xScale, double yScale);
    }
}
