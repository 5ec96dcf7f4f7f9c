/*
 * Declares the object model a script drives, plus a host that loads the implementation at run
 * time. ScriptingHostStub loads an assembly from the application directory, creates the type named
 * "Cps.Scripting.Automation" and exposes it as IAutomation. From there a script moves down the
 * tree: IAutomation loads or creates an IProjectAutomation or ILineShapeAutomation. A project
 * hands out line shapes and patterns, and a line shape hands out single shapes, which MakePattern
 * turns back into a project. The empty marker classes, with their shared instances in
 * ScriptingTypes, are passed as kind arguments to the Select methods.
 */
using Phx.Components.Infrastructure;
using System;
using System.Reflection;

namespace Cps.Scripting
{
    public interface IVersionInfoAutomation : IAutomationBase
    {
        string Version { get; }
        /// <summary>
        /// Declaring ToString here makes it callable through the interface; a class's public
        /// override, or the one inherited from object, satisfies it.
        /// </summary>
        string ToString();
    }
    public interface IGradingShapeAutomation : IAutomationBase
    {
        string Name { get; set; }
        string Description { get; set; }
        bool Save();
        bool SaveAs(string filename);
        bool SetStitchDensity(string stitchDensityName, double stitches, double rows);
        bool SetMeasurementValue(string measurementName, string sizeName, double cmValue);
        /// <summary>
        /// The optional parameters default to 0 colours and no own palette, so a script may pass
        /// only the first three names.
        /// </summary>
        bool SetImageForMarking(string markingName, string fabricPieceName, string imageFilename, int targetColorsCount = 0, bool useOwnColorPalette = false);
        bool SetPatternColor(string fabricPieceName, ushort patternColor);
        bool ChangeStart(string fabricPieceName, string startKeName);
        IShapeKnittingRangeAutomation GetKnittingRange(string knittingRangeName);
        IShapeElementAutomation GetShapeElement(string fabricPieceName, string shapeElementName);
    }
    /// <summary>
    /// Every automation interface in this file derives from this one, so Help can be called at any
    /// level of the tree.
    /// </summary>
    public interface IAutomationBase
    {
        string Help();
    }
    public interface IShapeKnittingRangeAutomation : IAutomationBase
    {
        void SetYarnColor(ushort yarnColorNumber);
        void SetRoundedOnTours(bool flag);
        bool SetFillElement(string fillElementName);
        bool SetColorArrangement(string colorArrangementName);
        bool SetStitchDensity(string stitchDensityName);
        void SetRepeatFillElement(int repeatFactor);
        bool SetHeightByMeasurement(string measurementName);
        bool SetStitchLengthFront(string stitchLengthName);
        bool SetStitchLengthRear(string stitchLengthName);
        bool SetTakeDown(string takeDownName);
        bool SetTakeDownAuxiliary(string takeDownName);
        bool SetCarriageSpeed(string carriageSpeedName);
    }
    public interface IShapeElementAutomation : IAutomationBase
    {
        void SetFillColor(ushort yarnColorNumber);
        bool SetFillElement(string fillElementName);
        void SetBorderColor(ushort yarnColorNumber);
        bool SetBorderElement(string fillElementName);
        void SetBorderWidthLeft(short borderWidth);
        void SetBorderWidthRight(short borderWidth);
        void SetBorderWidthTop(short borderWidth);
        void SetBorderWidthBottom(short borderWidth);
        void StartRowHeightFactor(ushort factor);
        void StartRowHeightFactorOffset(ushort offset);
        void SetFillDistanceStitchesX(short distance);
        void SetFillDistanceStitchesY(short distance);
    }
    public interface ISingleShapeAutomation : IAutomationBase
    {
        string Name { get; set; }
    }
    public interface IPatternAutomation : IAutomationBase
    {
        string Name { get; set; }
        int NrOfRows { get; }
        bool RunTechnic();
        bool CreateSintral();
        bool ExtractSintral(string foldername);

        bool RunTechnicAndSintral(string foldername);
        /// <summary>
        /// The six-argument overload adds flags for single-colour areas and sub-colour matching;
        /// the four-argument one leaves them to the implementation.
        /// </summary>
        bool AssignColorArrangements(string folderName, bool deleteAssignments, bool assignOnlyCompleteCAs, string outputFileName);
        bool AssignColorArrangements(string folderName, bool deleteAssignments, bool assignOnlyCompleteCAs, bool assignSingleColorAreas, bool matchSubColors, string outputFileName);
        bool ImportAndPositionImage(string imageFileName, int targetNeedleNumber, int targetRowNumber, int maxColors = 0, bool adjustPatternSize = false);
        void SetPositionOfColorToOutsideShape(int colorId);
        /// <summary>
        /// When only the file name is given, the defaults are 100 dpi and "jpg".
        /// </summary>
        bool SaveViewAs3DImage(string fileImage, int dpi = 100, string imgFormat = "jpg");
        bool ChangeStitchLength(string stichLengthName, double newNpValue);
    }
    public interface ILineShapeAutomation : IAutomationBase
    {
        string Name { get; set; }
        string Description { get; set; }
        /// <summary>
        /// The kind argument's static type, SingleShapeClass, is what separates this call from
        /// other Select overloads; the key picks one shape of that kind.
        /// </summary>
        ISingleShapeAutomation Select(SingleShapeClass kind, ushort key);
        ISingleShapeAutomation[] SelectAll(SingleShapeClass kind);
        /// <summary>
        /// Closes the loop from shape back to project: the selected single shapes become a new
        /// IProjectAutomation. By default both clamp flags are off.
        /// </summary>
        IProjectAutomation MakePattern(ISingleShapeAutomation[] singleShapes, bool useClamp = false, bool isClampingAtCastOff = false);
    }
    public interface IProjectAutomation : IAutomationBase
    {
        bool Save(string filename);

        string Name { get; set; }
        string Description { get; set; }
        string MachineName { get; }
        bool SaveMachine(string filename);
        bool LoadMachine(string filename);

        /// <summary>
        /// Passing ScriptingTypes.Shape selects this overload; Select(string) picks a pattern by
        /// name instead.
        /// </summary>
        ILineShapeAutomation Select(ShapeClass kind);
        IPatternAutomation[] SelectAll();
        IPatternAutomation Select(string name);
        /// <summary>
        /// Returning IProjectAutomation lets calls be chained in one script expression.
        /// </summary>
        IProjectAutomation SetColorArrangements(bool cleanTarget = false);
        void Unload();
        void CheckAllKnittingElements();
        void UpdateAllKnittingElements();
        bool ImportAndPositionShape(string shapeFileName);
        bool LoadColorPalette(string paletteFileName);
        bool ChangeYcColor(ushort oldYcColor, ushort newYcColor);

    }
    public interface IAutomation : IAutomationBase
    {
        void SetLogging(bool isLogging);
        bool GetLogging();
        IVersionInfoAutomation GetVersionInfo();
        IProjectAutomation LoadPattern(string filename);
        IProjectAutomation AttachPattern();
        IProjectAutomation CreatePatternFromImage(string filename);
        IProjectAutomation CreatePattern(int width, int height);
        ILineShapeAutomation LoadShape(string filename);
        IGradingShapeAutomation LoadGradingShape(string filename);
        ILineShapeAutomation AttachShape();
    }

    /// <summary>
    /// A struct holding only static properties; each property is initialised once and then shared
    /// by all scripts in the process.
    /// </summary>
    public struct ScriptingTypes
    {
        public static SingleShapeClass SingleShape { get; } = new SingleShapeClass();
        /// <summary>
        /// SingleShapes and SingleShape are separate instances of the same type, so both bind to
        /// the same overloads.
        /// </summary>
        public static SingleShapeClass SingleShapes { get; } = new SingleShapeClass();
        public static ShapeClass Shape { get; } = new ShapeClass();
        public static PatternClass Pattern { get; } = new PatternClass();
        public static PatternClass Patterns { get; } = new PatternClass();
    }

    public sealed class ScriptingHostStub
    {
        public ScriptingHostStub()
        {
            // The directory and the file name are joined with no separator between them, so
            // ApplicationDirectory must end in one. If the file is missing, LoadFrom throws, and
            // construction fails.
            Assembly assembly = Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Vision.dll");
            // If the type is not found, GetType returns null and CreateInstance throws. If the
            // type does not implement IAutomation, the cast throws.
            Cps = (IAutomation)Activator.CreateInstance(assembly.GetType("Cps.Scripting.Automation"));
        }
        public IAutomation Cps { get; }

        /// <summary>
        /// A static property: one value is shared by the whole process rather than by each host. It
        /// starts as false.
        /// </summary>
        public static bool IsConsoleMode { get; set; } = false;
    }


    /// <summary>
    /// These three classes carry no members and serve only as kind markers for overload resolution.
    /// </summary>
    public sealed class ShapeClass {}
    public sealed class SingleShapeClass { }
    public sealed class PatternClass { }
}
