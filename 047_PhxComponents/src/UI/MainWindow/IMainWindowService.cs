/*
 * Declares the main window's service. It offers commands that create new patterns, elements,
 * arrangements and shapes; convert shape, design and image files into patterns; open items by file
 * name or Guid; and handle exit and time tracking. The Open methods report their outcome as a
 * bool, and a pair of methods reads and replaces a file lock made of a string and an optional
 * Mutex.
 */
using System.Runtime.InteropServices;
using System.Threading;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.UI.MainWindow;

[Guid("6D95BECE-452C-45AC-953D-49462E018F0B"), Singleton]
public interface IMainWindowService : ICleanup
{
    void NewPatternUsingNewDialog ();

    void NewKwPatternUsingNewDialog ();

    void NewDesignPatternUsingNewDialog ();

    void NewJacquardModule ();

    /// <summary>
    /// This partly qualified name resolves through the enclosing namespaces to
    /// Phx.Components.Data.PatternData.KnittingElements.ModuleTypes, not to the
    /// ViewModelFactory.StaticRepositories.ModuleTypes namespace.
    /// </summary>
    void NewKnittingElementOfType (Data.PatternData.KnittingElements.ModuleTypes type);

    void NewColorArrangement ();

    void NewModuleArrangement ();

    /// <summary>
    /// Default argument values are filled in at the call site from the declaration the caller sees,
    /// so a call through this interface with no arguments asks for 100 needles by 100 rows.
    /// </summary>
    void NewPatternElement (int needles = 100, int rows = 100);

    void NewMcJacquardPatternElement (int needles = 100, int rows = 100);

    void NewMcJacquardUsingNewDialog ();
    void NewMcJacquardOfSelectionUsingNewDialog (string file);

    bool HandleUpdate ();

    void NewShape ();

    void NewShapeKw ();

    void NewShapeGradingDialog ();

    /// <summary>
    /// Conversion of all sizes can start either from a shape file path or from a shape's Guid.
    /// </summary>
    void ConvertPatternAllSizes (string shapeFilePath);
    void ConvertPatternAllSizes (Guid shapeId);
    void ConvertKwShapeToKwPattern (string shapeFilePath);
    void ConvertDesignPatternAllSizes (string shapeFilePath);
    void ConvertDesignPatternToPattern (string designFilePath);

    void ConvertImageToPattern (string peImageFilePath);
    void ConvertImageToDesignPattern (string peImageFilePath);

    bool OpenFile (string filename);
    bool OpenKnittingElement (Guid id);

    bool OpenPatternElement (Guid id);

    bool OpenColorArrangement (Guid id);

    bool OpenModuleArrangement (Guid id);

    bool OpenLineShape (Guid id);

    bool OpenGradingShape (Guid id);

    bool OpenShapeFromDxfImport (string shapeFilePath);

    void StartTimeTracking ();

    void Exit ();

    void CloseTemporaryWindowLifeCycle ();

    void InitShapeGrading (IShapeCollection shapeData, bool isNewGradingShape);

    void InitShape (IShapeCollection shapeData);

    (string, Mutex?) GetFileLockMutex ();

    /// <summary>
    /// Takes the same (string, Mutex?) pair that GetFileLockMutex returns, so the Mutex part may be
    /// null.
    /// </summary>
    void SetFileLockMutex ((string, Mutex?) fileLockMutex);
}
