/*
 * Names each property of ISingleDiamondData, one member per property in the order the interface
 * declares them. There are sixty in all, with implicit values 0 to 59 as the trailing comments
 * show. Inserting or reordering a member shifts every later value, so any stored integer would
 * then map to a different name.
 */
namespace Phx.Components.Data.PatternData.Diamond;

public enum SingleDiamondDataProperties
{
    /// <summary>
    /// Five colors, one per diamond part.
    /// </summary>
    ColorLeftUp,                //  0
    ColorLeftDown,              //  1
    ColorRightUp,               //  2
    ColorRightDown,             //  3
    ColorCenter,                //  4

    /// <summary>
    /// Each front needle action is followed directly by its Rear counterpart, here and in every
    /// later group.
    /// </summary>
    NaLeftUp,                   //  5
    NaLeftUpRear,               //  6
    NaLeftDown,                 //  7
    NaLeftDownRear,             //  8
    NaRightUp,                  //  9
    NaRightUpRear,              // 10
    NaRightDown,                // 11
    NaRightDownRear,            // 12
    NaCenter,                   // 13
    NaCenterRear,               // 14

    /// <summary>
    /// Each outer group has eight members: two fancy stitch ids, two colors, then the first and
    /// second front/rear needle action pairs.
    /// </summary>
    FancyStitchIdLeftUpperFirst,// 15
    FancyStitchIdLeftUpperSecond,//16
    ColorLeftUpperFirst,        // 17
    ColorLeftUpperSecond,       // 18
    NaLeftUpperFirst,           //  19
    NaLeftUpperFirstRear,       //  20
    NaLeftUpperSecond,          //  21
    NaLeftUpperSecondRear,       // 22

    FancyStitchIdLeftLowerFirst,// 23
    FancyStitchIdLeftLowerSecond,// 24
    ColorLeftLowerFirst,        // 25
    ColorLeftLowerSecond,       // 26
    NaLeftLowerFirst,           //  27
    NaLeftLowerFirstRear,       //  28
    NaLeftLowerSecond,          //  29
    NaLeftLowerSecondRear,      //  30

    /// <summary>
    /// The center group has twelve members, adding center-right and center-left color pairs before
    /// its needle actions.
    /// </summary>
    FancyStitchIdCenterFirst,   //31
    FancyStitchIdCenterSecond,  //32
    ColorCenterFirst,           //33
    ColorCenterSecond,          //34
    ColorCenterRightFirst,      //35
    ColorCenterRightSecond,     //36
    ColorCenterLeftFirst,       //37
    ColorCenterLeftSecond,      //38
    NaCenterFirst,              //39
    NaCenterFirstRear,          //40
    NaCenterSecond,             //41
    NaCenterSecondRear,         //42

    FancyStitchIdRightUpperFirst,// 43
    FancyStitchIdRightUpperSecond,//44
    ColorRightUpperFirst,        // 45
    ColorRightUpperSecond,       // 46
    NaRightUpperFirst,           //  47
    NaRightUpperFirstRear,       //  48
    NaRightUpperSecond,          //  49
    NaRightUpperSecondRear,      // 50

    FancyStitchIdRightLowerFirst,// 51
    FancyStitchIdRightLowerSecond,// 52
    ColorRightLowerFirst,        // 53
    ColorRightLowerSecond,       // 54
    NaRightLowerFirst,           //  55
    NaRightLowerFirstRear,       //  56
    NaRightLowerSecond,          //  57
    NaRightLowerSecondRear,      //  58
    /// <summary>
    /// A lone fancy stitch with no color or needle action of its own.
    /// </summary>
    FancyStitchBreak              //59
}
