using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.KnittingElements

{

   /// <summary>
   /// Legt fest, welchen Typ ein Modul haben kann für alle Module, die im M1plus-Strickbereich (und -GUI) importiert werden.
   /// </summary>
   [M1PlusImport]
   [EnumNativeExport(true)]
   [UsedImplicitly]
   public enum ModuleTypes : byte
   {
      /// <summary>
      /// Default-Value für Serialisierung.
      /// </summary>
      Undefined = 0,

      /// <summary>
      /// Zeichnungs-Module
      /// </summary>
      DrawingModule = 1,

      /// <summary>
      /// Technisches Module
      /// </summary>
      TechnicModule = 2,

      /// <summary>
      /// Deprecated, Entfällt hier (hier nur Module-Typen, Enum wird bald umbenannt in ModuleTypes, Strickelemente sind unter KnittingElementTypes definiert)
      /// </summary>
      [Obsolete("Entfällt hier (hier nur Module-Typen, Enum wird bald umbenannt in ModuleTypes, Strickelemente sind unter KnittingElementTypes definiert)")]
      ColorArrangement = 3,

      /// <summary>
      /// Deprecated, Entfällt hier (hier nur Module-Typen, Enum wird bald umbenannt in ModuleTypes, Strickelemente sind unter KnittingElementTypes definiert)
      /// </summary>
      [Obsolete("Entfällt hier (hier nur Module-Typen, Enum wird bald umbenannt in ModuleTypes, Strickelemente sind unter KnittingElementTypes definiert)")]
      ModuleArrangement = 4,

      /// <summary>
      /// Startelement
      /// </summary>
      StartElement = 5,

      /// <summary>
      /// Abnahmekeil
      /// </summary>
      NarrowingFormModule = 6,

      /// <summary>
      /// Multiabnahmekeil
      /// </summary>
      MultiNarrowingFormModule = 7,

      /// <summary>
      /// Auf- oder Zunahmekeil
      /// </summary>
      WideningFormModule = 8,

      /// <summary>
      /// Multiauf- oder zunahmekeil
      /// </summary>
      MultiWideningFormModule = 9,

      /// <summary>
      /// Häkelabmaschenkeil
      /// </summary>
      BindOffFormModule = 10,

      /// <summary>
      /// Technikkeil
      /// </summary>
      TechnicFormModule = 11,

      /// <summary>
      /// Jacquard Element Musterdatei-Ebene
      /// </summary>
      JacquardElement = 12,

      /// <summary>
      /// Technikkeil im DesignMusterFormat
      /// </summary>
      DesignTechnicModule = 13,

      /// <summary>
      /// Deprecated, Entfällt hier (hier nur Module-Typen, Enum wird bald umbenannt in ModuleTypes, Strickelemente sind unter KnittingElementTypes definiert)
      /// </summary>
      [Obsolete("Entfällt hier (hier nur Module-Typen, Enum wird bald umbenannt in ModuleTypes, Strickelemente sind unter KnittingElementTypes definiert)")]
      PatternElement = 14,

      /// <summary>
      /// The underlying type is byte, so every value must stay within 0 to 255; 15 is the highest
      /// in use and a new type takes the next free number.
      /// </summary>
      [InternalUsageOnly("Verwendet für MCJacquard Stufe 2 (nicht für den Anwender sichtbare bzw. editierbare Module")]
      JacquardSymbol = 15,
   }
}
