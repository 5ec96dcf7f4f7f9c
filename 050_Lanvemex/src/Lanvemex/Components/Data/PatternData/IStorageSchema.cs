using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData
{
   /// <summary>
   /// Interface für Strukturen (in der Regel XML-Elemente), die verschiedene in verschiedenen Versionen vorliegen.
   /// Klassen, die diese Schnittstelle implementieren, sollten die Variablen-Zugriffe auf die verschiedenen Versionen
   /// kapseln, so dass über ein einziges Element und auf neutrale Weise auf die Eigenschaften zugegriffen werden kann.
   /// </summary>
   [Guid("E84CD744-1F2F-42D4-85D1-B29CC5C074BC")]
   public interface IStorageSchema
   {
      /// <summary>
      /// Gibt die Version an, in der das Element aktuell vorliegt. Am Menschen orientiert, daher String statt double.<br />
      /// Bsp.: 01.00, 01.00.01, 01.01.1-sP5, 01.02, 02.00 etc.
      /// </summary>
      /// <value>Die Versions-Nummer als String.</value>
      string SchemaVersion { get; }

      /// <summary>
      /// Gibt die Version an, in der das Element aktuell vorliegt. Am Computer orientiert, daher double statt String.<br />
      /// Bsp.: 1.0, 1.00001, 1.100.001, 1.200, 2.0 etc.
      /// </summary>
      /// <value>Die Versions-Nummer als Zahl.</value>
      double SchemaVersionNumeric { get; }

      /// <summary>
      /// Der Titel des Strukturformats für die aktuelle Version.
      /// </summary>
      /// <value>Der genaue Name des Strukturformats.</value>
      string SchemaTitle { get; }

      /// <summary>
      /// Gibt die interne Versions-Nummer (bei Musterdatei also z.B. der PatternVersions-Uint) einer id des Globalen Enums zurück.
      /// </summary>
      /// <value>
      /// Alle Zahlenwerte, die größer als 0 sind, versionsabhängig vorhanden
      /// Alle Zahlenwerte, die kleiner als 0 sind, versionsabhängig nicht vorhanden (wurden entfernt) und sollten nicht verwendet werden (Programmierfehler beim Laden)
      /// </value>
      int this[Enum id] { get; }

      /// <summary>
      /// siehe <see cref="IStorageSchema.this[Enum]"/>.
      /// </summary>
      /// <param name="id">Die Bezeichnung des globalen Enums.</param>
      /// <returns>Der Zahlenwert, der je nach Version für die gegebene ID verwendet wird.<br/>
      /// Alle Zahlenwerte, die größer als 0 sind, versionsabhängig vorhanden.<br/>
      /// Alle Zahlenwerte, die kleiner als 0 sind, versionsabhängig nicht vorhanden (wurden entfernt) und sollten nicht verwendet werden (Programmierfehler beim Laden).
      /// </returns>
      int GetVersion(Enum id);

      /// <summary>
      /// Lädt das Schema für die gegebene Schema-Version.<br />
      /// <b>Achtung:</b> Die Versionsnummer muss zum Zeitpunkt des Aufrufs de Methode bereits in der
      /// <see cref="IStorageSchema.SchemaVersion"/>-Eigenschaft enthalten sein. <br />
      /// Bsp: 03-00-00
      /// </summary>
      /// <param name="version">Die zu ladende Schema-Version.</param>
      /// <returns>True wenn das Schema erfolgreich geladen werden konnte, false wenn es der Bearbeiter nicht schaffte
      /// und eine Anwender-Meldung hat. <br />
      /// Im Fehlerfall ändert die Methode NICHT die Standard-Versions-Einstellung des Elements in der
      /// <see cref="IStorageSchema.SchemaVersion"/>-Eigenschaft. Es bleibt daher die neueste Version aktiv. <br />
      /// Der Exporteur des Elements sollte daher aufhören, Werte von Bearbeitern abzufragen, nachdem die
      /// Methode ein false zurückgegeben hat.
      /// </returns>
      bool LoadSchema(string version);

      /// <summary>
      /// Setzt die Versionsnummer in <see cref="IStorageSchema.SchemaVersion"/> auf die neueste Version und ruft
      /// <see cref="IStorageSchema.LoadSchema(string)"/> mit eben dieser Nummer auf. <br />
      /// </summary>
      /// <returns>True, wenn das Schema erfolgreich geladen werden konnte. Sonst false.</returns>
      bool LoadLatestSchema();

      /// <summary>
      /// Die aktuell neueste Schema-Version
      /// </summary>
      /// <value>Die Versionsnummer.</value>
      string LatestSchemaVersion { get; }

      /// <summary>
      /// Die niedrigste, von dieser Version des Programms geladene Version.
      /// </summary>
      /// <value>Die Versionsnummer.</value>
      string MinimalSupportedSoftwareVersion { get; }

      /// <summary>
      /// Kürzt in Variablen-Namen den verwendeten Nummernkreis, so dass 01-04 zu Var01_04 wird statt Var01_00_04.
      /// </summary>
      /// <value><c>true</c> wenn gekürzt werden soll, <c>false</c> wenn alle Zahlen verwendet werden sollen.</value>
      bool IsShortName { get; set; }

      /// <summary>
      /// Kürzt in Variablen-Namen den verwendeten Nummernkreis, so dass 01-04 zu Var01_04 wird statt Var01_04_00.
      /// </summary>
      /// <value><c>true</c> wenn gekürzt werden soll, <c>false</c> wenn alle Zahlen verwendet werden sollen.</value>
      bool IsTargetNative { get; set; }

      /// <summary>
      /// Vergleicht die eingegebene Schema-Version mit der aktuell geladenen Schema-Version.
      /// Der Vergleich gibt 3 Varianten zurück: <br />
      /// -1, wenn die eingegebene Schema-Version kleiner, <br />
      /// 0, wenn sie äquivalent, <br />
      /// 1, wenn sie größer als die aktuell geladene Schema-Version ist. <br />
      /// Ist <paramref name="schemaVersion"/> NULL, wird 0 zurückgegeben. <br />
      /// </summary>
      /// <param name="schemaVersion">
      /// Die Eingabeversion im mm.dd-Format, zum Beispiel 01.04.
      /// </param>
      /// <returns>
      /// -1 wenn input &lt; SchemaVersion, 0 wenn input == SchemaVersion, +1 wenn input &gt; SchemaVersion.
      /// </returns>
      int CompareToCurrent([CanBeNull] string schemaVersion);

      /// <summary>
      /// Gibt alle möglichen Schemas für das von dieser Schemaklasse beschriebene Format zurück.
      /// </summary>
      [NotNull]
      IEnumerable<IStorageSchema> GetPossibleSchemas();
   }
}
