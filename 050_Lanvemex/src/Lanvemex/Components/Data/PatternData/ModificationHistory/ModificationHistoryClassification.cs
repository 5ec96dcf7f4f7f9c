namespace Phx.Components.Data.PatternData.ModificationHistory
{
   /// <summary>
   /// No member has an explicit value, so Imported is 0 and is also the default of an unset field;
   /// the order must stay fixed because the values follow position.
   /// </summary>
   public enum ModificationHistoryClassification
   {
      /// <summary>
      /// Bei neuen angelegten Dateien wird für alle MH - Einträge immer die Klassifizierung mit Imported angelegt.
      /// </summary>
      Imported,
      /// <summary>
      /// Changed is 1, Created 2, IdChanged 3 and CreatedByDuplicate 4; inserting a member here
      /// would renumber everything after it.
      /// </summary>
      Changed,
      Created,
      IdChanged,

      /// <summary>
      /// Bei der Funktion " Erstelle Kopie" wird allerdings bei allen MH - Einträgen die Klassifizierung auf Created gesetzt. 
      /// </summary>
      CreatedByDuplicate
   }
}
