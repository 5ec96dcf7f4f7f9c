using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Interface zur Verwaltung von Musterdaten-Tabellen.
	/// </summary>
	// ReSharper disable once TypeParameterCanBeVariant
	public interface ITableRefBase<T> : ITableRefBase, IEnumerable<T>
		where T : ITableItemRefBase
	{
		/// <summary>
		/// Erstellt ein ITableItemRefBase dieses ITableRefBase
		/// </summary>
		/// <returns>Erezeugtes ITableItemRefBase</returns>
		[NotNull, Pure]
		T CreateItem();

		/// <summary>
		/// Erstellt ein ITableItemRefBase mit gegebenen Key dieses ITableRefBase
		/// </summary>
		/// <param name="key">Key des ITableItemRefBase</param>
		/// <returns>Erezeugtes ITableItemRefBase</returns>
		[NotNull]
		T CreateItem(Key16 key);

		/// <summary>
		/// Liefert das ITableItemRefBase mit gegebenen Key.
		/// </summary>
		/// <param name="key">Suchkriterium</param>
		/// <returns>Item mit gegebenen Key</returns>
		[NotNull]
		new T this[Key16 key] { get; }

		/// <summary>
		/// Tries to get the value associated with the specified key.
		/// </summary>
		/// <param name="key">Suchkriterium</param>
		/// <param name="item">ITableItemRefBase</param>
		/// <returns>Liefert ob es das gesuchte Item gibt.</returns>
		[ThreadSafe]
		new bool TryGetValue(Key16 key, out T item);

		/// <summary>
		/// Adds an object to the end of the collection
		/// </summary>
		/// <param name="item">das zusätzliche Item</param>
		new bool Add([NotNull] T item);

		/// <summary>
		/// Sucht item und entfernt es, wenn es gefunden wurde.
		/// </summary>
		/// <param name="item">das zu entfernende Item</param>
		/// <returns>Item wurde gefunden und entfernt</returns>
		bool Remove([NotNull]T item);

		/// <summary>
		/// Determines whether a element is in the collection.
		/// </summary>
		/// <param name="item">das zu suchende Item</param>
		/// <returns>Ob der gegebene key auch Eintrag in der Tabelle vorhanden ist.</returns>
		bool Contains([NotNull] T item);
	}

	/// <summary>
	/// Schnittstelle für TableRef-Klassen wie TableRefYarn, TableRefYc, etc...
	/// </summary>
	public interface ITableRefBase : IEnumerable, IDataContractRef
	{
		/// <summary>
		/// Wird aufgerufen, nachdem sich der Inhalt des TableRefs geändert hat (Zeile kommt hinzu oder Zeile wurde entfernt)
		/// </summary>
		event EventHandler<EventArgs<Enum, ITableItemRefBase>> TableCollectionChanged;

		/// <summary>
		/// Typ der Table.
		/// </summary>
		TableKind Kind { get; }

		/// <summary>
		/// Änderbarmachen der Elemente vor Schreibvorgängen.
		/// </summary>
		[NotNull]
		IModifyEnqueue Presenter { get; }

		/// <summary>
		/// Liefert ein ITableItemRefBase mit entsprechenden ITableItemStoreBase initialisiert mit den Standardwerten.
		/// </summary>
		/// <returns>ITableItemRefBase</returns>
		[ThreadSafe, NotNull]
		ITableItemRefBase CreateItemFromBase();

		/// <summary>
		/// Kopiert den Inhalt dieses TableRefs in den targetTable.
		/// </summary>
		/// <param name="targetTable">Zieltabelle der Kopierung</param>
		[ThreadSafe]
		void CopyTo([NotNull]ITableRefBase targetTable);

		/// <summary>
		/// Liefert das ITableItemRefBase mit gegebenen Key.
		/// </summary>
		/// <param name="key">Suchkriterium</param>
		/// <returns>Item mit gegebenen Key</returns>
		[ThreadSafe, NotNull]
		ITableItemRefBase this[Key16 key] { get; }

		/// <summary>
		/// Enthält Keys der vorhandenen Einträge.
		/// </summary>
		[ThreadSafe]
		Key16[] Keys { get; }

		/// <summary>
		/// Determines whether a key is in the collection.
		/// </summary>
		/// <param name="key">Suchkriterium</param>
		/// <returns>Ob der gegebene key auch Eintrag in der Tabelle vorhanden ist.</returns>
		[ThreadSafe]
		bool ContainsKey(Key16 key);

		/// <summary>
		/// Determines whether a element is in the collection.
		/// </summary>
		/// <param name="key">Suchkriterium</param>
		/// <returns>Ob der gegebene key auch Eintrag in der Tabelle vorhanden ist.</returns>
		[ThreadSafe]
		bool ContainsKey(Key16? key);

		/// <summary>
		/// Tries to get the value associated with the specified key.
		/// </summary>
		/// <param name="key">Suchkriterium</param>
		/// <param name="item">ITableItemRefBase</param>
		/// <returns>Liefert ob es das gesuchte Item gibt.</returns>
		[ThreadSafe]
		bool TryGetValue(Key16 key, out ITableItemRefBase item);

		/// <summary>
		/// Adds an object to the end of the collection
		/// </summary>
		/// <param name="item">das zusätzliche Item</param>
		[ThreadSafe]
		bool Add([NotNull] ITableItemRefBase item);

		/// <summary>
		/// Fügt item wenn key nicht vorhanden ist zur Tabelle hinzu oder überschreibt das bestehende Item.
		/// </summary>
		/// <param name="item">Das zu übernehmende/überschreibende Item</param>
		/// <returns>Existierte bereits ein Eintrag mit gleichem key und wurde überschrieben</returns>
		bool AddOrCopyTo([NotNull] ITableItemRefBase item);

		/// <summary>
		/// Fügt item der Tabelle hinzu, benutzt anstäddt Keys die Textbezeichner
		/// </summary>
		/// <param name="item">das zusätzliche Item</param>
		/// <returns><c>true</c> wenn das item hinzugefügt werden konnte, <c>false</c> sonst</returns>
		[ThreadSafe]
		bool AddTemplate([NotNull] ITableItemRefBase item);

		/// <summary>
		/// Sucht einen Eintrag mit key und entfernt ihn, wenn er gefunden wurde.
		/// </summary>
		/// <param name="key">Suchkriterium</param>
		/// <returns>Item wurde gefunden und entfernt</returns>
		[ThreadSafe]
		bool Remove(Key16 key);

		/// <summary>
		/// Liefert die Anzahl der Items in der Collection.
		/// </summary>
		[ThreadSafe]
		int Count { get; }

		/// <summary>
		/// Speichert nur die Haupteinträge allerdings ohne den UserKommentar.
		/// </summary>
		/// <param name="schema">Definition des Speicherformates</param>
		/// <param name="targetNode">Ziel in welchem die Daten gespeichert werden sollen.</param>
		/// <param name="itemKeys">Zu speicherende Subkeys der Haupttabelleneinträge</param>
		/// <returns>Knoten mit den Daten oder <c>null</c>.</returns>
		[CanBeNull]
		YElement SaveOnlyMainLines([NotNull] IStorageSchema schema, [NotNull] YElement targetNode, [NotNull] Key16[] itemKeys);
	}
}
