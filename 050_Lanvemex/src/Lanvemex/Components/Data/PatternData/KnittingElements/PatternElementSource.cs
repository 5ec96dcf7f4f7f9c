using System.Xml.Serialization;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.KnittingElements
{
   /// <summary>
   /// Only Invalid has an explicit value, so CopyOperation is 1 and each following member is one
   /// higher, giving Diamond 12.
   /// </summary>
   [EnumNativeExport(true)]
   public enum PatternElementSource
   {
      /// <summary>
      /// This type is not defined, invalid - required for serialization!
      /// </summary>
      [UsedImplicitly]
      Invalid = 0,

      /// <summary>
      /// Members from here on are numbered by position, so inserting or reordering one shifts every
      /// later value and changes how stored sources read back; new members go at the end.
      /// </summary>
      CopyOperation,
      Form,
      RasterForm,
      OverlayForm,
      Mirroring,
      ImageImport,
      SearchAndReplace,
      Drawing,
      CursorEcho,
      EmulatedBurnInShape,
      RasterFormPreview,
      Diamond
   }
}
