using System;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.KnittingElements
{
   /// <summary>
   /// Definiert die Strickelement-Typen, die in einer Musterdatei dataStructure-Elemente enthalten.
   /// </summary>
   [M1PlusImport]
   [EnumNativeExport(true)]
   [UsedImplicitly]
   public enum KnittingElementTypes : byte
   {
      /// <summary>
      /// Nicht definiert
      /// </summary>
      Undefined = 0,

      /// <summary>
      /// dataStructure 1 - 99 Module
      /// </summary>
      Module = 1,

      /// <summary>
      /// dataStructure 100-199 Farbverläufe
      /// </summary>
      ColorArrangement = 2,

      /// <summary>
      /// dataStructure 200-299 Modulanordnungen
      /// </summary>
      ModuleArrangement = 3,

      /// <summary>
      /// dataStructure 300-399 PatternElement
      /// </summary>
      PatternElement = 4,
   }

   /// <summary>
   /// Definiert die Untertypen der Module, also der dataStructure mit Wert Module (wobei die ersten beiden Stellen im
   /// Programma die Musterdatei-Struktur haben und die letzte Stelle den Untertyp enthält, also z.B. 101 ist das erste
   /// Modul (Stricknahme Bindung))
   /// </summary>
   [M1PlusImport]
   [UsedImplicitly]
   public enum ModuleSubTypes
   {
      /// <summary>
      /// Undefiniert
      /// </summary>
      Undefined = 0,

      /// <summary>
      /// Intarsia - Stricknahme
      /// </summary>
      IntarsiaKnitIn = 1,

      /// <summary>
      /// Intarsia-Stricknahme mit Bindung
      /// </summary>
      IntarsiaKnitInBinding = 2,

      /// <summary>
      /// Startknoten Intarsia-Stricknahme mit Bindung
      /// </summary>
      [Obsolete("Nicht mehr verwenden")]
      IntarsiaNodeStart = 3,

      /// <summary>
      /// Intarsia - Strickabnahme
      /// </summary>
      IntarsiaKnitOut = 4,

      /// <summary>
      /// Intarsia-Strickabnahme mit Bindung
      /// </summary>
      IntarsiaKnitOutBinding = 5,

      /// <summary>
      /// Endknoten Intarsia-Strickabnahme mit Bindung
      /// </summary>
      [Obsolete("Nicht mehr verwenden")]
      IntarsiaNodeEnd = 6,

      /// <summary>
      /// Intarsia mit Bindung
      /// </summary>
      IntarsiaBinding = 7,

      /// <summary>
      /// Intarsia mit Fadenzulauf-Fixierung
      /// </summary>
      IntarsiaFeedIn = 8,

      /// <summary>
      /// Randfixierung
      /// </summary>
      BorderFixation = 9,

      /// <summary>
      /// Schutzreihen mit Kamm
      /// </summary>
      ProtectionRowsWithComb = 10,

      /// <summary>
      /// Schutzreihen ohne Kamm
      /// </summary>
      ProtectionRowsWithoutComb = 11,

      /// <summary>
      /// Yarn Guide Nullpunkt
      /// </summary>
      YGHome = 12,

      /// <summary>
      /// Multigauge - Binden Grob-Fein und Zurück
      /// </summary>
      MultiGaugeTransferCoarseToFineSplit = 13,

      /// <summary>
      /// Multigauge - Binden Grob-Fein Stricknahme
      /// </summary>
      MultiGaugeTransferCoarseToFineStitch = 14,

      /// <summary>
      /// Multigauge - Binden Fein-Grob
      /// </summary>
      MultiGaugeTransferFineToCoarse = 15,

      /// <summary>
      /// Values 16 to 20 are numbered explicitly and appear in saved data, so renumbering would
      /// change how existing files read back; a new subtype needs a new number.
      /// </summary>
      IntarsiaNode = 16,
      NetPickupIntarsiaJacquard = 17,
      NetPickupBlockJacquard = 18,
      NetEndBlockJacquard = 19,
      NetEndIntarsiaJacquard = 20,

      /// <summary>
      /// Jacquard Zierstich
      /// </summary>
      FancyStitchJacquard = 21,

      /// <summary>
      /// Numbering continues without a gap up to 34, then skips 35, so 35 belongs to no subtype; a
      /// value of 35 read from storage parses but matches no named member.
      /// </summary>
      CombYarn1Piece = 22,
      CombYarn2Piece = 23,
      FloatAndLock1Piece = 24,
      FloatAndLock2Piece = 25,
      KnitInEmptyRoom2Piece = 26,
      JacquardEmpty = 27,
      JacquardNetFull = 28,
      JacquardNet1x1 = 29,
      JacquardNet1x2 = 30,
      JacquardNet1x3 = 31,
      JacquardNet1x4 = 32,
      JacquardStripeTwill = 33,
      MultiGauge = 34,
      /// <summary>
      /// 36 follows 34 directly; inserting a member here without an explicit value would shift
      /// nothing, because every member below carries its own number.
      /// </summary>
      KnittingTransitionBeltTakeDown = 36,
      KnittingTransitionBeltTakeDown2Piece = 37,
      BorderFixationWeft = 38,
      BorderFixationWeftShorten = 39,
      /// <summary>
      /// Values 22 to 40 are stored as plain integers, so deleting a member leaves old data
      /// pointing at an undefined number instead of failing at load time.
      /// </summary>
      Fixed = 40,

      /// <summary>
      /// Neues Strickelement im GF 1.4 Alpha Phase 21.0, wird nicht wirklich für die interne Strickdatei verwendet, aber
      /// es approximiert die Anwendung.
      /// </summary>
      JacquardIntarsiaNetEnd = 41,

      /// <summary>
      /// Neues Strickelement im GF 1.4 <br />
      /// wird nicht wirklich für die interne Strickdatei verwendet, aber
      /// es approximiert die Anwendung. <br />
      /// dataStructure == 41 und ist bereits besetzt. <br />
      /// Deshalb Gruppe Ersatzmodule
      /// </summary>
      JacquardFadeoutBorder = 42,


      // Erstellen von Untertypen zum Kettenstarts von M1plus in Softknit.
      // Auf Wunsch des KW-Teams gibt es für jede Kombination einen Untertyp.


      #region M1Plus KW - Starts

      /// <summary>
      /// KW-Start Auf- und Abnahmen als Schlauch mit Schlaucheinlegung im Öffnungskanal
      /// </summary>
      WideningKwStandard = 50,

      /// <summary>
      /// KW-Start Auf- und Abnahmen als Schlauch ohne Schlaucheinlegung im Öffnungskanal
      /// </summary>
      WideningKwStandardOpenEdge = 51,

      /// <summary>
      /// KW-Start Auf- und Abnahmen als Split geplant
      /// </summary>
      WideningKwSplit = 52,

      /// <summary>
      /// KW-Start Auf- und Abnahmen als Stopfen geplant
      /// </summary>
      WideningKwPlug = 53,

      /// <summary>
      /// KW-Start ohne Auf- und Abnahmen als Schlauch
      /// </summary>
      WideningKwNoCorrection = 54,

      /// <summary>
      /// KW-Start  Platinen für alle Schlauchringe gemeinsam stricken
      /// </summary>
      KwStartAllTubularsTogether = 55,

      /// <summary>
      /// KW-Start  Platinen für langen Schlauch getrennt stricken mit Schutzfäden vorher
      /// </summary>
      KwStartLongTubularWithProtectionThread = 56,

      /// <summary>
      /// KW-Start  Platinen für langen Schlauch getrennt stricken ohne Schutzfäden vorher
      /// </summary>
      KwStartLongTubularWithoutProtectionThread = 57,

      /// <summary>
      /// KW-Start  Platinen für kurzen Schlauch getrennt stricken mit Schutzfäden vorher
      /// </summary>
      KwStartShortTubularWithProtectionThread = 58,

      /// <summary>
      /// KW-Start  Platinen für kurzen Schlauch getrennt stricken ohne Schutzfäden vorher
      /// </summary>
      KwStartShortTubularWithoutProtectionThread = 59,

      #endregion
   }
}
