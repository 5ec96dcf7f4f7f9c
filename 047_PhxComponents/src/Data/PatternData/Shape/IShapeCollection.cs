using System;
using System.Collections.Generic;
using System.IO;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Infrastructure;
using JetBrains.Annotations;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.PrintData;

namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// Repräsentiert eine ShapeCollection
    /// </summary>
    #region Metadaten-Version (ShapeCollection)
    /// |METADATA-VERSION (ShapeCollection)
    /// Zum ändern der Metadaten-Version siehe \Core\Metastore\Architecture\Documentation\MetaDataVersionFileUpdate.txt
    /// VERSION-START 12
    /// BEGIN Version 7
    /// Ver:2006-11-10 01.05         Erstellung
    /// 
    /// BEGIN Version 9
    /// Ver:2009-04-10 01.33         ShapeCollection.SingleShapeNumerationCounter
    /// 
    /// BEGIN Version 12
    /// Ver:2010-03-01 09.00         XampleZList  -->  ShapeCollection und ShapeMarksItemCollection(ShapeMarksData)
    /// 
    /// BEGIN Version 14
    /// Ver:2010-05-11               ShapeCollection-Attribut PatternDataType für Mussteil, Musterteil, Grafik, Standardmaschung
    /// END
    /// 
    /// ---------------------------------------------------------------------------------------------------------
    /// Anmerkungen/Erläuterungen zum Interface und den Eigenschaften bzw. Methoden des Interfaces IShapeCollection
    /// ---------------------
    #endregion
    [Guid("9E839956-A943-4E7F-8269-114E6A3A3C5A")]
    public interface IShapeCollection : IDataContractRef, ICleanup, IUsedInformationPresenter
    {
        /// <summary>
        /// Raised when a ShapeSize is added to or removed from ShapeSizes.
        /// </summary>
        event EventHandler<EventArgs<ShapeSizesChangeType, IShapeSizeData>> ShapeSizesCollectionChanged;

        /// <summary>
        /// Liefert das Pattern-Projekt (falls vorhanden)
        /// </summary>
        [NotNull]
        IPatternProjectData PatternProject { get; }


        /// <summary>
        /// Eindeutige Identität der Shape-Collection
        /// </summary>
        Guid Id
        {
            // Change it only through ChangeIdentity.
            get;
        }


        /// <summary>
        /// <para>Diese Methode dient zur Ersetzung der ShapeCollection Identity.</para>
        /// <para>Sie wirft eine Ausnahme, wenn sie in der Localized-Mode aufgerufen wird.</para>
        /// <para>Parameter: wenn für newGuid kein Wert angegeben wird, dann wird eine neue Guid für die ShapeCollection Identity erstellt.</para>
        /// </summary>
        void ChangeIdentity(Guid? newGuid = null);

        /// <summary>
        /// Liefert das Modell für den Passformwicklung
        /// </summary>
        [NotNull]
        IGradingData Grading
        {
            get;
        }

        /// <summary>
        /// Kopserialisierte Metadaten, bsp. Name, Erstellungsdatum, Änderungshistorie
        /// </summary>
        [NotNull]
        IShapeCollectionMetaData MetaData
        {
            get;
        }

        /// <summary>
        /// Wasserzeichen, zum Abgleich, ob es Änderungen in der ShapeCollection gab.
        /// </summary>
        /// <example>
        /// <code>
        ///     // Aktuelles Watermark speichern
        ///     var oldWatermark = m_ShapeCollection.ModificationWatermark;
        ///
        ///     // Irgendetwas mit der ShapeCollection anstellen ...
        /// 
        ///     // Ist ein neues Wasserzeichen abgelegt?
        ///     var isModified = m_ShapeCollection.ModificationWatermark != oldWatermark;
        ///  </code>
        /// </example>
        ulong ModificationWatermark
        {
            // Compare against a stored value to detect changes, as in the example. Equal values
            // mean no change was recorded.
            get;
        }


        #region create methods
        /// <summary>
        /// Erstellt ein neues Objekt vom Typ SHAPE und fügt dies in den Root-Knoten ein
        /// </summary>
        void CreateShape();

        /// <summary>
        /// Erstellt ein neues Objekt vom Typ SHAPEKW und fügt dies in den Root-Knoten ein
        /// </summary>
        void CreateShapeKw();
        
        /// <summary>
        /// Erstellt ein neues Objekt vom Typ GRADIENTSHAPE und fügt dies in den Root-Knoten ein
        /// </summary>
        void CreateGradientShape();

        /// <summary>
        /// Erstellt ein neues Objekt vom Typ IMPORTSHAPE und fügt dies in den Root-Knoten ein
        /// </summary>
        void CreateImportShape();

        /// <summary>
        /// Erstellt ein neues Objekt vom Typ RASTERFORMSHAPE und fügt dies in den Root-Knoten ein
        /// </summary>
        void CreateRasterFormShape();


        /// <summary>
        /// Klonen (nicht bindend) (bei verwenden UpdatePublicIdentities nicht vergessen)
        /// Wichtig : Der clonende Node muss eingehängt sein, ansonsten wird eine Ausnahme geworfen.
        /// </summary>
        IShapeCollection PhxClone();
        // ReSharper disable once UnusedMemberInSuper.Global
        bool IsLocalized { get;}
        #endregion


        #region manage single shapes
        /// <summary>
        /// Erstellt ein neues Single-Shape-Data-Objekt 
        /// (Es wird dabei dem Collection-Datenobjekt KEINE ShapeSize zugewiesen!)
        /// </summary>
        /// <returns>Neues Single-Shape-Data-Objekt</returns>
        [NotNull]
        ISingleShapeData CreateNewSingleShape();

        /// <summary>
        /// Erstellt ein neues Single-Raster-Data-Objekt
        /// </summary>
        /// <returns>Neues Single-Raster-Data-Objekt</returns>
        [NotNull]
        IPatternElementData CreateNewRasterForm();

        /// <summary>
        /// These are the default layouts of the collection. Each ShapeSizeLayout is built from one
        /// of them.
        /// </summary>
        [NotNull]
        IReadOnlyList<IDefaultLayout> PrintLayouts { get; }
        /// <summary>
        /// Resets the layout for the given paper ID.
        /// </summary>
        void ResetPrintLayout(string paperId);
        [NotNull]
        IDefaultLayout CreatePrintLayout();

        /// <summary>
        /// Erstellt ein neues Single-Shape-Data-Objekt, das der angegebenen Shape-Size zugewiesen ist.
        /// </summary>
        /// <param name="size">Das ShapeSize-Objekt, das dem Objekt zugewiesen wird</param>
        /// <returns>Neues Single-Shape-Data-Objekt</returns>
        [CanBeNull]
        ISingleShapeData CreateNewSingleShape([NotNull]IShapeSizeData size);
    
        /// <summary>
        /// Erstellt ein neues ShapeSize-Datenobjekt
        /// </summary>
        /// <param name="name">Name</param>
        /// <returns>Neues ShapeSize-Objekt</returns>
        [NotNull]
        IShapeSizeData CreateShapeSize(string name = null);

        /// <summary>
        /// Entfernt eine angegebene ShapeSize von der Shape-Collection.
        /// Die entsprechende ShapeSize wird dabei zusätzlich auch von allen 
        /// ihren SingleShapes und Ranges entfernt.
        /// </summary>
        /// <param name="size">Das zu entfernende ShapeSize-Datenobjekt</param>
        /// <returns>true, wenn die ShapeSize entfernt wurde</returns>
        bool RemoveShapeSizeWithUnsedShapes([NotNull]IShapeSizeData size);

        /// <summary>
        /// Gibt das <see cref="ISingleShapeData"/>-Objekt mit dem angegebenen <paramref name="key"/> zurück.
        /// Wird nur ein SingleShape in anderen SingleShape.ShapeElement.BasedOnElementKey / Places_To_Use.Keys verwendet muss die CollectionContext "benutzt" werden.
        /// </summary>
        /// <param name="key">Schlüssel des <see cref="ISingleShapeData"/>-Objekts</param>
        /// <returns></returns>
        [CanBeNull]
        ISingleShapeData GetSingleShape(Key16 key);

        /// <summary>
        /// Returns single shapes from every group, not only those tied to one size.
        /// </summary>
        [NotNull]
        IEnumerable<ISingleShapeData> GetSingleShapesOfAllGroups();

        /// <summary>Guid, die sowohl als Key für <see cref="ISingleShapeData"/> als auch für <see cref="IShapeLineData"/> verwendet werden kann.</summary>
        Key16 GetUniqueSingleShapeKey();
        #endregion

        #region manage shape sizes
        /// <summary>
        /// Gibt eine Liste von ShapeSizes zurück, unabhängig davon, ob diese verwendet werden
        /// </summary>
        [NotNull]
        IReadOnlyList<IShapeSizeData> ShapeSizes
        {
            get;
        }

        /// <summary>
        /// Gibt das ShapeSize-Data-Objekt mit der angegebenen ID zurück.
        /// Kein ShapeSize-Data-Objekt wird für die angegebene ID gefunden, wird NULL zurück gegeben.
        /// </summary>
        /// <param name="id">ID, nach der gesucht werden soll</param>
        /// <returns>Das ShapeSize-Data-Objekt mit der angegebenen ID</returns>
        [CanBeNull]
        IShapeSizeData GetShapeSize(Guid id);

#endregion

        #region manage image pool
        /// <summary>
        /// Function gets the imagepool object of a shape collection
        /// </summary>
        /// <returns>an IImagePool object</returns>
        [NotNull]
        IImagePool ImagePool
        {
            get;
        }
        #endregion

        #region File operations
        /// <summary>
        /// Speichert eine Shape-Collection unter dem angegebenen Dateinamen/Pfad
        /// </summary>
        /// <param name="fileName">Dateiname/Pfad</param>
        /// <param name="schema">bestimmt die Binärdarstellung (bzw. deserialisierung), hier wird das <see cref="StorageSchemaVersion"/>-Instanz angegeben</param>
        /// <returns></returns>
        bool SaveFile([NotNull]string fileName, IStorageSchema schema);

        /// <summary>
        /// Speichert die Shape-Collection als binären Datenstrom. Wird in PXCA-Archive genutzt.
        /// </summary>
        /// <param name="schema">bestimmt die Binärdarstellung (bzw. deserialisierung), hier wird das <see cref="StorageSchemaVersion"/>-Instanz angegeben</param>
        /// <param name="stream">Datenstrom, zum Schreiben der serialisierten Shape-Collection</param>
        /// <param name="createMetaBlock">Falls "False" , dann wird kein Meta-Block geschrieben (Important: das hier Geschriebe muss mit der LoadFromFileStream-Funktion wieder eingelesen werden)</param>
        /// <param name="isModifyHistory">Falls "True", dann wird die Schnittmusterhistorie mit dem Eintrag "Gespeichert" versehen und Name, Erstellungszeit und Änderungszeit im Meta-Block aktualisiert.</param>
        bool SaveAsFileStream(IStorageSchema schema, Stream stream, bool createMetaBlock = true, bool isModifyHistory = true);

        /// <summary>
        /// Lädt und serialisiert den MetaBlock-Inhalt einer Shape-Collection-Binary-Datei. Mit WriteMetaStreamToFileStream wird der MetaBlock-Inhalt beschrieben.
        /// </summary>
        /// <param name="stream">Der Datenstrom zum Lesen des Meta-Blocks</param>
        bool LoadFromFileStream(Stream stream);

        /// <summary>
        /// Lädt eine Shape-Collection Datei in eine leere Shape-Collection-Instanzen.
        /// </summary>
        /// <param name="filename">Dateiname einer ShapeCollection Datei</param>
        /// <returns>true bei Erfolg</returns>
        /// <remarks>Falls das Laden fehlschlägt, so bleibt die Instanz an sich leer.</remarks>
        bool LoadFile(string filename);


        /// <summary>
        /// Neueren Daten im XML-Format
        /// Dient nur in speziellen Situation über einen zeitlich sehr dringlichen Interims-Zeitraum, in dem die Daten nicht über explizite Schema-Unterstützung Xml-Daten verfügen
        /// </summary>
        string SaveTopLevelDataOnFailure();
        #endregion
    }
}
