using System.Linq;

namespace Phx.Components.UI
{
    /// <summary>
    /// The StartOptions are used for program start or to pass information to dialogs.<br />
    /// They consist of a state and an index, e.g. newpattern 1.<br />
    /// The start options map to cps commands, e.g. {newpattern} {1}<br />
    /// The start options map to debug commands, e.g. /DDD[nosp1]<br />
    /// <br />
    /// Cps graphical user interface: The index is used to identify the selected item in the graphical user interface.<br />
    /// Cps command: The index is used to identify the same element as on the graphical user interface.<br />
    /// Keyboard: The key- and click-combinations are equal for the start options and the graphical user inferface elements.<br />
    /// </summary>
    public enum StartOptions
    {
        /// <summary>
        /// empty start option that does not change anything.
        /// </summary>
        nosp,

        /// <summary>
        /// create a new pattern element (evp file) of the given index / syntax: newevp 1
        /// </summary>
        newevp,

        /// <summary>
        /// start cps with no network connection / syntax: nonet
        /// </summary>
        nonet,

        /// <summary>
        /// opens the dialog that asks the user for a description file / syntax: forceinstall
        /// </summary>
        forceinstall,

        /// <summary>
        /// add all cps entries into the windows uninstaller
        /// syntax: uninstall
        /// </summary>
        uninstall,

        /// <summary>
        /// unpack help files from the zip archive
        /// syntax: unpackhelp
        /// </summary>
        unpackhelp,

        /// <summary>
        /// create a new pattern / syntax: newpattern 0 | newpattern 1 | newpattern 2 | ...
        /// </summary>
        newpattern,

        /// <summary>
        /// create a new design pattern / syntax: design newpattern 0 | design newpattern 1 | design newpattern 2 | ...
        /// </summary>
        newdesignpattern,

        /// <summary>
        /// create a new knitting element / syntax: newknittingelement
        /// </summary>
        newknittingelement,

        /// <summary>
        /// create a new drawing element / syntax: newdrawingelement
        /// </summary>
        newdrawingelement,

        /// <summary>
        /// create a new technic element / syntax: newdevicetype
        /// </summary>
        newtechnicelement,

        /// <summary>
        /// create a new color arrangement / syntax: newcolorarrangement
        /// </summary>
        newcolorarrangement,

        /// <summary>
        /// create a new module arrangement / syntax: newmodulearrangement
        /// </summary>
        newmodulearrangement,

        /// <summary>
        /// create a new technic form element / syntax: newdevicearrangement
        /// </summary>
        newtechnicformelement,

        /// <summary>
        /// create a new shape element / syntax: newshape
        /// </summary>
        newshape,

        /// <summary>
        /// create a new kw shape element / syntax:  newkwshape
        /// </summary>
        newkwshape,

        /// <summary>
        /// create a new pattern element in the active pattern / syntax: newpatternelement
        /// </summary>
        newpatternelement,

        /// <summary>
        /// create a new mc jacquard element in the active pattern / syntax: newmcjacquard
        /// </summary>
        newmcjacquard,

        /// <summary>
        /// create a new mc jacquard element in the active pattern with a new selection / syntax: newmcjacquardselection
        /// </summary>
        newmcjacquardselection,

        /// <summary>
        /// opens the dialog that asks the user for a pattern that uses the size direction / syntax: newsizestopattern
        /// </summary>
        sizestopattern,

        /// <summary>
        /// opens the dialog that asks the user for a pattern that uses the size direction / syntax: sizestodesign
        /// </summary>
        sizestodesign,

        /// <summary>
        /// opens the dialog that asks the user for a design idx / syntax: designtopattern
        /// </summary>
        designtopattern,

        /// <summary>
        /// opens the dialog that asks the user for a pattern that uses a color bitmap / syntax: imagetopattern
        /// </summary>
        imagetopattern,

        /// <summary>
        /// opens the dialog that asks the user for a pattern design that uses a color bitmap / syntax: imagetodesignpattern
        /// </summary>
        imagetodesignpattern,

        /// <summary>
        /// creates a new grading shape element in the active pattern / syntax: newgradingshape
        /// </summary>
        newgradingshape,

        /// <summary>
        /// if an id is provided, the existing element is opened in a knitting element editor (e.g. fabric from m1plus import) / syntax: knittingelement
        /// </summary>
        knittingelement,

        /// <summary>
        /// if an id is provided, the existing element is opened in a pattern element editor / syntax: patternelement
        /// </summary>
        patternelement,

        /// <summary>
        /// if an id is provided, the existing element is opened in a color arrangement element editor / syntax: colorarrangement
        /// </summary>
        colorarrangement,

        /// <summary>
        /// if an id is provided, the existing element is opened in a knitting arrangement element editor / syntax: knittingarrangement
        /// </summary>
        knittingarrangement,

        /// <summary>
        /// triggers a check of the recovery space / syntax: recover
        /// </summary>
        recover,

        /// <summary>
        /// ignores an existing lock file and overwrites it / syntax: ignorelock
        /// </summary>
        ignorelock,

        /// <summary>
        /// Same as "newshape" with additional explicitly setted std machine. The value can be any valid index of the std machines in the setup database.
        /// For example "shapefromdxfimport 17" will set the Flexnit 17/32 active.
        /// /// Undocumented option.
        /// </summary>
        shapefromdxfimport,

        /// <summary>
        /// Start the Yc-View window (only availaible for testing).
        /// </summary>
        devYcView,

        /// <summary>
        /// Start the Fabric-Vizualizer window (only availaible for testing).
        /// </summary>
        devFabricView,

        /// <summary>
        /// creates a new kw pattern / syntax: newkwpattern 0 | newkwpattern 1 | ...
        /// </summary>
        newkwpattern,

        /// <summary>
        /// convert kw shape element to a new kw pattern / syntax: kwshapetokwpattern
        /// </summary>
        kwshapetokwpattern,

        /// <summary>
        /// creates a new line shape element in the active pattern / syntax: newlineshape
        /// </summary>
        lineshape,

        /// <summary>
        /// creates a new grading shape element in the active pattern / syntax: newgradingshape
        /// </summary>
        gradingshape,

        /// <summary>
        /// add option never to m1db import window / syntax: m1DbImportOption_NeverKeepDrawingKeColor
        /// </summary>
        m1DbImportOption_NeverKeepDrawingKeColor,

        /// <summary>
        /// add option always to m1db import window / syntax: m1DbImportOption_AlwaysKeepDrawingKeColor
        /// </summary>
        m1DbImportOption_AlwaysKeepDrawingKeColor,

        /// <summary>
        /// add option do not copy ke to db (keep m1plus file) / syntax: m1DbImportOption_DbgDoNotCopyKe2Db
        /// </summary>
        m1DbImportOption_DbgDoNotCopyKe2Db,

        /// <summary>
        /// add option do not exit after import of m1plus (keep fabric - only handle setting of m1plus file by cps) / syntax: m1DbImportOption_DbgDoNotExitAfterSmfm1FileImport
        /// </summary>
        m1DbImportOption_DbgDoNotExitAfterSmfm1FileImport,

        /// <summary>
        /// add option do not show log (keep m1plus file) / syntax: m1DbImportOption_DbgDoNotShowLogfile
        /// </summary>
        m1DbImportOption_DbgDoNotShowLogfile,

        /// <summary>
        /// add option keep guids (keep m1plus file guid similar to db knitting element) / syntax: m1DbImportOption_KeepM1plusGuid
        /// </summary>
        m1DbImportOption_KeepM1plusGuid,

        /// <summary>
        /// start for a cursor operation: the native runtime is not loaded / syntax: CursorOperation
        /// </summary>
        CursorOperation,

        /// <summary>
        /// install the repositories and exit, with no licence check or window / syntax: InitialInstall
        /// </summary>
        InitialInstall,

        /// <summary>
        /// create a new pattern in the new pattern dialog / syntax: NewPatternMc
        /// </summary>
        NewPatternMc,

        /// <summary>
        /// create a new drawing knitting element without a start profile / syntax: NewLacElement
        /// </summary>
        NewLacElement,

        /// <summary>
        /// create a new jacquard knitting element / syntax: NewJacquardKnittingElement
        /// </summary>
        NewJacquardKnittingElement,

        /// <summary>
        /// open the line shape of the given repository id / syntax: OpenLineShape:id
        /// </summary>
        OpenLineShape,

        /// <summary>
        /// open the grading shape of the given repository id / syntax: OpenGradingShape:id
        /// </summary>
        OpenGradingShape,

        /// <summary>
        /// open the given line shape file to make a grading pattern of it, the instance ends when
        /// that is set (the line shape ribbon's grading conversion) / syntax: "file" -OpenShapeAsGradingRuleAndExitWhenSet
        /// </summary>
        OpenShapeAsGradingRuleAndExitWhenSet,

        /// <summary>
        /// as OpenShapeAsGradingRuleAndExitWhenSet, for a design pattern (the line shape ribbon's
        /// design conversion) / syntax: "file" -OpenShapeAsDesignRuleAndExitWhenSet
        /// </summary>
        OpenShapeAsDesignRuleAndExitWhenSet,

        /// <summary>
        /// open the given Kw line shape file in the knitting designer with its first pattern element
        /// (the Kw line shape ribbon) / syntax: "file" -KnittingDesignerOpenFirstPatternElement
        /// </summary>
        KnittingDesignerOpenFirstPatternElement,

        /// <summary>
        /// open the given pattern file with an empty shape collection (the design pattern ribbon
        /// saves the pattern to a temporary file first) / syntax: file -OpenPatternWithEmptyShapeCollection
        /// </summary>
        OpenPatternWithEmptyShapeCollection,

        /// <summary>
        /// The program runs under an anonymous account: it loads no news feed.
        /// </summary>
        AnonymAccount,

        /// <summary>
        /// The licence dialog is shown once at the start even with a valid licence.
        /// </summary>
        SilentShowMainWindow,

        // Names the callers and the starting programs use for the members above (same meaning;
        // StartupArguments reads any of them back to the same member).
        NewPattern = newpattern,
        NewDesignPattern = newdesignpattern,
        NewKwPattern = newkwpattern,
        NewKnittingelement = newknittingelement,
        NewPatternelement = newpatternelement,
        NewPatternElement = newpatternelement,
        NewMcJacquard = newmcjacquard,
        NewMcJacquardPatternelement = newmcjacquard,
        NewMcJacquardPatternelementFromSelection = newmcjacquardselection,
        NewColorArrangement = newcolorarrangement,
        NewModuleArrange = newmodulearrangement,
        NewShape = newshape,
        NewShapeKw = newkwshape,
        NewGradingShape = newgradingshape,
        NewLineShape = lineshape,
        Uninstall = uninstall,
        Help = unpackhelp,
        Recover = recover,
        Recovery = recover,
        ConvertSizesToPattern = sizestopattern,
        ConvertImageToPattern = imagetopattern,
        ConvertKwShapeToKwPattern = kwshapetokwpattern,
        OpenUsingDxfImport = shapefromdxfimport,
        ImportDxf = shapefromdxfimport,
        YcDebug = devYcView,
        Footer = devFabricView,
        ProductNewPattern = newpattern,
        ProductNewDesignPattern = newdesignpattern,
        NewDesign = newdesignpattern,
        ProductNewKwPattern = newkwpattern,
        ProductNewKnittingElement = newknittingelement,
        NewKe = newknittingelement,
        ProductNewMcJacquard = newmcjacquard,
        MCJAC = newmcjacquardselection,
        ProductNewShape = newshape,
        ProductNewShapeKw = newkwshape,
        ProductNewGradingShape = newgradingshape,
        NewShapeGrading = newgradingshape,
        M1ImportOption_IgnoreDrawingKeColor = m1DbImportOption_NeverKeepDrawingKeColor,
        M1ImportOption_AlwaysKeepDrawingKeColor = m1DbImportOption_AlwaysKeepDrawingKeColor,

        // An existing element opened by id ("-<option>:<id>"), as the knit explorer and the
        // repository views start it.
        KnittingElement = knittingelement,
        OpenKnittingElement = knittingelement,
        KnittingElementEdit = knittingelement,
        RepositoryItemEdition = knittingelement,
        ShowKnittingElement = knittingelement,
        StartServerModuleEditor = knittingelement,
        OpenKnittingElementDefinition = knittingelement,
        PptAppStartRepositoryModuleStart = knittingelement,
        OpenPatternElement = patternelement,
        OpenContouringElementDefinition = patternelement,
        OpenPatternElements = patternelement,
        PatternDraftEdit = patternelement,
        StartServerPatternEditor = patternelement,
        PptAppStartRepositoryPatternElementStart = patternelement,
        OpenColorArrangement = colorarrangement,
        ColorArrange = colorarrangement,
        ColorArrangementEdit = colorarrangement,
        StartServerColorArrangeEditor = colorarrangement,
        OpenColorArrangementWithCalculation = colorarrangement,
        PptAppStartRepositoryColorArrangementStart = colorarrangement,
        KnittingArrangement = knittingarrangement,
        OpenModuleArrange = knittingarrangement,
        ModuleArrangeEdit = knittingarrangement,
        PhxAppOpenPattern = knittingarrangement,
        StartServerArrangeEditor = knittingarrangement,
        OpenKnittingArrangeElementDefinition = knittingarrangement,
        PptAppStartRepositoryModuleArrangementStart = knittingarrangement,
        LineShapeViewer = OpenLineShape,
        StartStitchLinePattern = OpenLineShape,
        GradingShapeViewer = OpenGradingShape,
        Repository = OpenGradingShape,

        // The knit explorer's own names: a shape converted to a pattern by its id, and the
        // installation it runs before its window opens (install and exit).
        CreatePatternFromShape = sizestopattern,
        Setup = InitialInstall,

        // The main window's element lists open a selected element by id in a program instance of
        // its own under these names (colour arrangement, pattern element, knitting arrangement).
        DrawingArrangement = colorarrangement,
        EmbroideryElement = patternelement,
        KnittingActionKey = knittingarrangement,

        // The grading shape ribbon converts the open grading shape (saved to a temporary file) to
        // a pattern or a design pattern, as the sizes conversion options do.
        ShapeGradingShapeToPattern = sizestopattern,
        ShapeGradingShapeToDesignPattern = sizestodesign,
    }
}
