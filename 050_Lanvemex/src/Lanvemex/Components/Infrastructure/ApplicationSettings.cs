/*
 * Holds the application's file extension strings as compile-time constants, grouped in a nested
 * static class so callers write ApplicationSettings.FileExtensions plus the member name. Every
 * value includes the leading dot, which is the form Path.GetExtension returns, so a value can be
 * compared with that result directly or appended to a base file name. Const strings are copied
 * into each calling assembly when it is compiled, so a changed value reaches other assemblies only
 * after they are rebuilt.
 */
namespace Phx.Components.Infrastructure
{
   /// <summary>
   /// Application settings
   /// </summary>
   public static class ApplicationSettings
   {
      /// <summary>
      /// File extensions
      /// </summary>
      public static class FileExtensions
      {
         /// <summary>
         /// ".spf" is the start of ".spfkw" and ".spfm1" as well, so match on the whole extension:
         /// Path.GetExtension("a.spfkw") gives ".spfkw", which equals PatternKwExtension but not
         /// this value, whereas a StartsWith(".spf") test would accept all three.
         /// </summary>
         public const string PatternExtension = ".spf";
         public const string PatternKwExtension = ".spfkw";
         public const string KnittingElementExtension = ".smf";
         public const string ColorArrangementExtension = ".scaf";
         public const string ModuleArrangementExtension = ".smaf";
         public const string PatternElementExtension = ".spef";
         public const string PatternElementRasterFormExtension = ".sprf";
         public const string DesignPatternExtension = ".sdpf";
         /// <summary>
         /// A plain == or string.Equals comparison is ordinal and case-sensitive, so a file named
         /// "DATA.XML" yields ".XML", which does not equal this value unless
         /// StringComparison.OrdinalIgnoreCase is passed.
         /// </summary>
         public const string XmlExtension = ".xml";
         public const string CsvExtension = ".csv";
         public const string ShapeExtension = ".slsf";
         public const string ShapeKwExtension = ".slsfkw";
         public const string ShapeRasterFormExtension = ".srf";
         public const string ShapeGradingGksExtension = ".gks";
         public const string ShapeGradingExtension = ".sgsf";
         public const string PatternExtensionM1PlusExport = ".spfm1";
         public const string PatternExtensionM1plusMdv = ".mdv";
         public const string KnittingElementExtensionM1PlusExport = ".smfm1";
         public const string MachineDataExtension = ".smd";
         public const string InternalMachineDataExtension = ".dat";
         public const string PatternExtensionM1PlusSimx = ".simx";
         public const string SintralExtension = ".sin";
         public const string JacquardExtension = ".jac";
         /// <summary>
         /// ".set" and ".setx" are separate constants, so code that reads both forms has to test
         /// for each of them.
         /// </summary>
         public const string Setup1Extension = ".set";
         public const string Setup2Extension = ".setx";
         /// <summary>
         /// ".stx" is a prefix of ".stxc" on the next line, so only a full-string comparison
         /// separates the two.
         /// </summary>
         public const string AsconMasterPieceExtension = ".stx";
         public const string AsconCorrectionExtension = ".stxc";
         public const string WktExtension = ".wkt";
         public const string ImageExtension = ".sii";
         /// <summary>
         /// ".seq" and ".seqx" are two distinct values, and a caller that accepts either must list
         /// both.
         /// </summary>
         public const string SequenceExtension = ".seq";
         public const string SequenceExtension2 = ".seqx";
         public const string PortableDocumentExtension = ".pdf";
         public const string ColorSchemaExtension = ".scs";
         public const string TemplateExtensionCarriageSpeed = ".cstpl";
         public const string TemplateExtensionColorTable = ".cttpl";
         public const string ColorPaletteExtension = ".pal";
         public const string ColorPaletteExtensionM1plus = ".scpx";
         public const string TemplateExtensionConfiguration = ".cotpl";
         public const string TemplateExtensionControlData = ".cdtpl";
         public const string TemplateExtensionColorParameter = ".cptpl";
         public const string TemplateExtensionCycles = ".cytpl";
         public const string TemplateExtensionGlobalSintralFunctionCall = ".gstpl";
         public const string TemplateExtensionKnittingRangeType = ".prtpl";
         public const string TemplateExtensionRackingCorrection = ".rctpl";
         public const string TemplateExtensionPresserFootCorrection = ".esctpl";
         public const string TemplateExtensionReclaiming = ".retpl";
         public const string TemplateExtensionRowRangeMark = ".rmtpl";
         public const string TemplateExtensionRowSintralFunctionCall = ".rstpl";
         public const string TemplateExtensionSfo = ".sfotpl";
         public const string TemplateExtensionNeedleBedDistance = ".nbdtpl";
         public const string TemplateExtensionYcli = ".ycltpl";
         public const string TemplateExtensionColumnCycle = ".cocytpl";
         public const string TemplateExtensionShape = ".shtpl";
         public const string TemplateExtensionSintralPrint = ".sptpl";
         public const string TemplateExtensionStitchDensity = ".sdtpl";
         public const string TemplateExtensionStitchLength = ".nptpl";
         public const string TemplateExtensionStitchLengthSecond = ".nstpl";
         public const string TemplateExtensionStitchLengthGroup = ".npgtpl";
         public const string TemplateExtensionTakedownAux = ".tatpl";
         public const string TemplateExtensionTakedown = ".tdtpl";
         public const string TemplateExtensionYarn = ".yntpl";
         public const string TemplateExtensionYci = ".yctpl";
         public const string TemplateExtensionYdi = ".ydtpl";
         public const string TemplateExtensionYpi = ".yptpl";
         public const string TemplateExtensionYarnMeasureWheel = ".ymwtpl";
         public const string TemplateExtensionPlatingColor = ".pctpl";
         public const string TemplateExtensionYarnToColorAssignment = ".ytctpl";
         public const string PrintLayout = ".layout";
         /// <summary>
         /// ".shp" begins with ".sh", which is the same prefix the Share extensions below use.
         /// </summary>
         public const string StitchShapeExtensionM1plusShp = ".shp";
         public const string DrawingInterchangeFormatFileExtension = ".dxf";
         public const string ConfigExchangeFileExtension = ".cfgx";
         public const string CryptedMachineDataFileExtension = ".mdat";
         public const string PhotoshopColorSwatchFileExtension = ".aco";
         public const string PhotoshopSwatchExchangeFileExtension = ".ase";
         public const string ReportFormatFileExtension = ".repx";
         public const string YarnTypeExtension = ".syf";
         public const string YarnTextureExtension = ".sytf";
         public const string ReplaceExchangeListExtension = ".srxf";
         public const string ConfigurationTemplateExtension = ".ctpl";
         /// <summary>
         /// ".tpl" is matched by EndsWith(".tpl") only when a dot directly precedes "tpl", so
         /// ".cotpl" or ".ctpl" do not match it, while "x.tpl" does.
         /// </summary>
         public const string SetupEditorTemplateExtension = ".tpl";
         public const string ShareModuleExtension = ".shmo";
         public const string ShareColorArrangementExtension = ".shca";
         public const string ShareModuleArrangementExtension = ".shma";
         public const string SharePatternElementExtension = ".shpe";
         public const string ShareYarnTypeExtension = ".shyf";
         public const string ShareYarnTextureExtension = ".shtf";
         public const string ShareMachineDataExtension = ".shmc";
         public const string ShareShapeExtension = ".shsl";
         public const string ShareShapeGradingExtension = ".shsg";
      }
   }
}
