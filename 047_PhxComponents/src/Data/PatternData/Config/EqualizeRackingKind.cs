namespace Phx.Components.Data.PatternData.Config;

/// <summary>
/// Reglementiert Löschung vom Gleich-Dränken bei danach folgendem TakeDown im Sintral
/// </summary>
public enum EqualizeRackingKind
{
   /// <summary>
   /// Gleich-Dränken wird nicht gelöscht.
   /// </summary>
   DoNotEqualize,

   /// <summary>
   /// Gleich-Dränken wird NUR im Falle von gleichem TakeDown gelöscht.
   /// </summary>
   EqualizeIfSameTakeDowns,

   /// <summary>
   /// Gleich-Dränken wird NUR im Falle unterschiedlichem TakeDown gelöscht.
   /// </summary>
   EqualizeIfDifferentTakeDowns
}
