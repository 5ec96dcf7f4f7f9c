/*
 * Adapts one polygon drawing for an options panel, and saves and restores those options as XML.
 * Nearly every property forwards to the wrapped drawing and writes only when the value actually
 * changes. Enum options such as line type, stepping-preset mode and leg order are also shown as
 * groups of radio-style booleans. When the drawing reports a change, OnDrawingPropertyChanged
 * re-raises notifications for every property derived from that value. Load pushes a version-1
 * attribute set back through the same public setters, so each restored value updates the drawing
 * and raises the usual notifications.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Xml.Linq;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Business;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

namespace Phx.Components.ViewModelFactory.Drawing
{
    /// <summary>
    /// Drawing is the IDrawing2Polygon passed to the base constructor. It is the backing store for
    /// every option here except the two even-stepping flags, which live only in this view model.
    /// </summary>
    public class DrawingNdAreaPolygonViewModel : DrawingNdAreaBaseViewModel<IDrawing2Polygon>, IDrawingNdAreaPolygonViewModel,
        IDrawingOptionKwLayerViewModel, IDrawingOptionThicknessViewModel, IDrawingOptionThicknessAdjustmentViewModel, IDrawingOptionDotSpaceViewModel, IDrawingOptionLineTypeViewModel
    {
        /// <summary>
        /// These flags say whether a variable stepping preset should use the even variant. Because
        /// they are kept here and not in Drawing, they survive a switch to Fixed mode. They are
        /// reapplied when the axis is set back to variable, and they are written out and read back
        /// by Save and Load.
        /// </summary>
        private bool isEvenSteppingPresetX, isEvenSteppingPresetY;

        public DrawingNdAreaPolygonViewModel(IDrawing2Polygon drawing)
            : base(drawing)
        {
            // Each command sets one line-type flag to true, which sets LineType. Because the flag
            // setters ignore false, a command can only select a line type and never clear one.
            LineTypeFreeCommand = new ActionCommand(() => IsLineTypeFree = true);
            LineTypeEvenWithRemainderCommand = new ActionCommand(() => IsLineTypeEvenWithRemainder = true);
            LineTypeDegreeCommand = new ActionCommand(() => IsLineType45Degree = true);
            LineTypeStepAngleCommand = new ActionCommand(() => IsLineTypeStepFixed = true);
            LineTypeSteppingPresetCommand = new ActionCommand(() => IsLineTypeSteppingPreset = true);
        }

        /// <summary>
        /// Comparing before writing keeps Drawing from being assigned the same value again and
        /// avoids a change notification when nothing changed. The other forwarding properties below
        /// use the same pattern.
        /// </summary>
        public bool IsClosed
        {
            get { return Drawing.IsClosed; }
            set
            {
                if (Drawing.IsClosed != value)
                {
                    Drawing.IsClosed = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsFilled
        {
            get { return Drawing.IsFilled; }
            set
            {
                if (Drawing.IsFilled != value)
                {
                    Drawing.IsFilled = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// These five flags act as a radio group over LineType: each getter tests for one
        /// LineTypeKind, and setting true selects that kind. Setting false does nothing, so
        /// unchecking a radio button cannot leave LineType unset. They are all re-notified from the
        /// Polygon_LineType case.
        /// </summary>
        public bool IsLineType45Degree { get { return LineType == LineTypeKind.Fixed45; } set { if (value) LineType = LineTypeKind.Fixed45; } }
        public bool IsLineTypeFree { get { return LineType == LineTypeKind.Free; } set { if (value) LineType = LineTypeKind.Free; } }
        public bool IsLineTypeEvenWithRemainder { get { return LineType == LineTypeKind.EvenWithRemainder; } set { if (value) LineType = LineTypeKind.EvenWithRemainder; } }
        public bool IsLineTypeStepFixed { get { return LineType == LineTypeKind.FixedStepping; } set { if (value) LineType = LineTypeKind.FixedStepping; } }
        public bool IsLineTypeSteppingPreset { get { return LineType == LineTypeKind.SteppingPreset; } set { if (value) LineType = LineTypeKind.SteppingPreset; } }

        public LineTypeKind LineType
        {
            get { return Drawing.LineType; }
            set
            {
                if (Drawing.LineType != value)
                {
                    Drawing.LineType = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Builds the translated label, then two spaces, then the translated name of the current
        /// line type. Fixed45 also appends the Shift key name in parentheses, as " ( " + key + " )
        /// ". A LineTypeKind that no case covers yields just the label and the two spaces. The text
        /// is rebuilt on every read, so language and line-type changes only need a notification.
        /// </summary>
        public string LineTypeText
        {

            get
            {
                string str = Translation["MainWindow_DrawingOptionsControl_Label_LineType"].ToString();
                str += "  ";
                switch (LineType)
                {
                    case LineTypeKind.Free: str += Translation["FreeAngle_CheckboxTooloption"].ToString(); break;
                    case LineTypeKind.FixedStepping: str += Translation["StepAngle_CheckboxTooloption"].ToString(); break;
                    case LineTypeKind.Fixed45: str += Translation["45Degree_CheckboxTooloption"].ToString() + " ( " + Translation["Key_Shift"].ToString() + " ) "; break;
                    case LineTypeKind.SteppingPreset: str += Translation["SteppingPreset_CheckboxTooloption"].ToString(); break;
                    case LineTypeKind.EvenWithRemainder: str += Translation["EvenWithRemainder_CheckboxTooloption"].ToString(); break;
                }
                return str;
            }
        }


        /// <summary>
        /// Variable covers both Variable and VariableEven. The setter acts only on true while the
        /// axis is not already variable, for example when it is Fixed. It then picks VariableEven
        /// or Variable from IsEvenSteppingPresetX, so a flag set while the axis was Fixed takes
        /// effect here. Setting false is ignored; IsSteppingPresetFixedX is the way to leave
        /// variable mode.
        /// </summary>
        public bool IsSteppingPresetVariableX
        {
            get { return Drawing.SteppingPresetModeX == SteppingPresetKind.VariableEven || Drawing.SteppingPresetModeX == SteppingPresetKind.Variable; }
            set
            {
                if ((IsSteppingPresetVariableX != value) && value)
                {
                    Drawing.SteppingPresetModeX = (IsEvenSteppingPresetX) ? SteppingPresetKind.VariableEven : SteppingPresetKind.Variable;
                    OnAutoPropertyChanged();
                }
            }
        }
        public bool IsSteppingPresetVariableY
        {
            get { return Drawing.SteppingPresetModeY == SteppingPresetKind.VariableEven || Drawing.SteppingPresetModeY == SteppingPresetKind.Variable; }
            set
            {
                if ((IsSteppingPresetVariableY != value) && value)
                {
                    Drawing.SteppingPresetModeY = (IsEvenSteppingPresetY) ? SteppingPresetKind.VariableEven : SteppingPresetKind.Variable;
                    OnAutoPropertyChanged();
                }
            }
        }


        /// <summary>
        /// Forms a radio pair with IsSteppingPresetVariableX. Only setting true while the mode is
        /// not already Fixed changes anything: it switches the axis to Fixed.
        /// </summary>
        public bool IsSteppingPresetFixedX
        {
            get { return Drawing.SteppingPresetModeX == SteppingPresetKind.Fixed; }
            set
            {
                if ((IsSteppingPresetFixedX != value) && value)
                {
                    if (value)
                        Drawing.SteppingPresetModeX = SteppingPresetKind.Fixed;
                    else
                        Drawing.SteppingPresetModeX = (IsEvenSteppingPresetX) ? SteppingPresetKind.VariableEven : SteppingPresetKind.Variable;
                    OnAutoPropertyChanged();
                }
            }
        }
        public bool IsSteppingPresetFixedY
        {
            get { return Drawing.SteppingPresetModeY == SteppingPresetKind.Fixed; }
            set
            {
                if ((IsSteppingPresetFixedY != value) && value)
                {
                    if (value)
                        Drawing.SteppingPresetModeY = SteppingPresetKind.Fixed;
                    else
                        Drawing.SteppingPresetModeY = (IsEvenSteppingPresetY) ? SteppingPresetKind.VariableEven : SteppingPresetKind.Variable;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The preset step is a ushort (0 to 65535). Load reads it with ushort.TryParse, so text
        /// such as "70000" or "-1" is reported as an invalid value.
        /// </summary>
        public ushort SteppingPresetX
        {
            get { return Drawing.SteppingPresetX; }
            set
            {
                if (Drawing.SteppingPresetX != value)
                {
                    Drawing.SteppingPresetX = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        public ushort SteppingPresetY
        {
            get { return Drawing.SteppingPresetY; }
            set
            {
                if (Drawing.SteppingPresetY != value)
                {
                    Drawing.SteppingPresetY = value;
                    OnAutoPropertyChanged();
                }
            }
        }


        /// <summary>
        /// Changing the flag always stores it. The mode in Drawing is rewritten only while the axis
        /// is variable. Example: with mode Variable, setting true gives VariableEven. With mode
        /// Fixed, setting true only stores the flag, and the mode stays Fixed until the axis is
        /// made variable.
        /// </summary>
        public bool IsEvenSteppingPresetX
        {
            get { return isEvenSteppingPresetX; }
            set
            {
                if (isEvenSteppingPresetX != value)
                {
                    isEvenSteppingPresetX = value;
                    if (IsSteppingPresetVariableX)
                    {
                        Drawing.SteppingPresetModeX = (value) ? SteppingPresetKind.VariableEven : SteppingPresetKind.Variable;
                        OnAutoPropertyChanged();
                    }
                }
            }
        }

        public bool IsEvenSteppingPresetY
        {
            get { return isEvenSteppingPresetY; }
            set
            {
                if (isEvenSteppingPresetY != value)
                {
                    isEvenSteppingPresetY = value;
                    if (IsSteppingPresetVariableY)
                    {
                        Drawing.SteppingPresetModeY = (value) ? SteppingPresetKind.VariableEven : SteppingPresetKind.Variable;
                        OnAutoPropertyChanged();
                    }
                }
            }
        }


        /// <summary>
        /// Writes the raw three-state mode. If Drawing reports the change, the
        /// Polygon_SteppingPresetModeX case clears the even flag when the new mode is plain
        /// Variable.
        /// </summary>
        public SteppingPresetKind SteppingPresetModeX
        {
            get { return Drawing.SteppingPresetModeX; }
            set
            {
                if (Drawing.SteppingPresetModeX != value)
                {
                    Drawing.SteppingPresetModeX = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        public SteppingPresetKind SteppingPresetModeY
        {
            get { return Drawing.SteppingPresetModeY; }
            set
            {
                if (Drawing.SteppingPresetModeY != value)
                {
                    Drawing.SteppingPresetModeY = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Both leg-order properties read the single Drawing.IsFirstHorizontalThenVertical boolean,
        /// this one directly and the next one negated. Each setter acts only on true, which makes
        /// the pair a radio group.
        /// </summary>
        public bool IsFirstHorizontalThenVertical
        {
            get { return Drawing.IsFirstHorizontalThenVertical; }
            set
            {
                if ((Drawing.IsFirstHorizontalThenVertical != value) && value)
                {
                    Drawing.IsFirstHorizontalThenVertical = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Selecting this option when Drawing.IsFirstHorizontalThenVertical is true stores false.
        /// When that value is already false, nothing is written and nothing is notified.
        /// </summary>
        public bool IsFirstVerticalThenHorizontal
        {
            get { return !Drawing.IsFirstHorizontalThenVertical; }
            set
            {
                if ((Drawing.IsFirstHorizontalThenVertical != !value) && value)
                {
                    Drawing.IsFirstHorizontalThenVertical = !value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// These are created once in the constructor and exposed as get-only properties, so
        /// bindings never see them replaced.
        /// </summary>
        public ICommand LineTypeFreeCommand { get; }
        public ICommand LineTypeEvenWithRemainderCommand { get; }
        public ICommand LineTypeDegreeCommand { get; }
        public ICommand LineTypeStepAngleCommand { get; }
        public ICommand LineTypeSteppingPresetCommand { get; }



        #region IDrawingOptionKwLayer
        #endregion IDrawingOptionKwLayer

        #region IDrawingOptionThickness
        /// <summary>
        /// Thickness also decides IsAdjustmentEnabled. For that reason the Polygon_Thickness case
        /// notifies both properties.
        /// </summary>
        public int Thickness
        {
            get { return Drawing.Thickness; }
            set
            {
                if (Drawing.Thickness != value)
                {
                    Drawing.Thickness = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        #endregion IDrawingOptionThickness

        #region IDrawingOptionDotSpace
        public int Dots
        {
            get { return Drawing.Dots; }
            set
            {
                if (Drawing.Dots != value)
                {
                    Drawing.Dots = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Dots and spaces apply only when the drawing element is exactly 1 by 1. A 2-by-1 element,
        /// for example, disables them. The value is recalculated from Drawing on each read and
        /// re-notified on Drawing_SizeOfDrawingElement.
        /// </summary>
        public bool IsDotsAndSpacesEnabled { get { return Drawing.SizeOfDrawingElement.Height == 1 && Drawing.SizeOfDrawingElement.Width == 1; } }

        public int Spaces
        {
            get { return Drawing.Spaces; }
            set
            {
                if (Drawing.Spaces != value)
                {
                    Drawing.Spaces = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        #endregion IDrawingOptionDotSpace

        #region IDrawingOptionThicknessAdjustment
        /// <summary>
        /// Setting true selects Centered. Setting false is ignored, so the adjustment is never left
        /// unset.
        /// </summary>
        public bool IsAdjustmentCenter { get { return ThicknessAdjustment == Adjustment.Centered; } set { if (value) ThicknessAdjustment = Adjustment.Centered; } }
        /// <summary>
        /// Adjustment matters only for lines wider than one unit. Thickness 1 gives false and
        /// thickness 2 gives true.
        /// </summary>
        public bool IsAdjustmentEnabled { get { return Thickness > 1; } }
        public bool IsAdjustmentLeft { get { return false; /* ThicknessAdjustment == Adjustment.Left (other version: Adjustment holds no Left) */ } set { /* if (value) ThicknessAdjustment = Adjustment.Left; (other version) */ } }
        public bool IsAdjustmentRight { get { return false; /* ThicknessAdjustment == Adjustment.Right (other version: Adjustment holds no Right) */ } set { /* if (value) ThicknessAdjustment = Adjustment.Right; (other version) */ } }
        public Adjustment ThicknessAdjustment
        {
            get { return Drawing.ThicknessAdjustment; }
            set
            {
                if (Drawing.ThicknessAdjustment != value)
                {
                    Drawing.ThicknessAdjustment = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        #endregion IDrawingOptionThicknessAdjustment

        /// <summary>
        /// This override does nothing.
        /// </summary>
        public override void Cleanup() { }

        public string GetScreenInfoText()
        {
            return Drawing.GetScreenInfoText();
        }

        /// <summary>
        /// Maps each drawing property kind to the view-model properties derived from it, so bound
        /// controls refresh whether the change began here or in the drawing. Kinds without a case
        /// go to the base class.
        /// </summary>
        protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
        {
            switch (e)
            {
                case Drawing2PropertyKind.Polygon_Dots:
                    OnPropertyChanged(() => Dots);
                    break;
                case Drawing2PropertyKind.Polygon_IsClosed:
                    OnPropertyChanged(() => IsClosed);
                    break;
                case Drawing2PropertyKind.Polygon_IsFilled:
                    OnPropertyChanged(() => IsFilled);
                    break;
                // Every property computed from LineType is re-raised here, including the five
                // radio flags and the translated text. A new property derived from LineType must
                // be added here, or bindings to it will go stale.
                case Drawing2PropertyKind.Polygon_LineType:
                    OnPropertyChanged(() => LineType);
                    OnPropertyChanged(() => LineTypeText);
                    OnPropertyChanged(() => IsLineType45Degree);
                    OnPropertyChanged(() => IsLineTypeFree);
                    OnPropertyChanged(() => IsLineTypeEvenWithRemainder);
                    OnPropertyChanged(() => IsLineTypeStepFixed);
                    OnPropertyChanged(() => IsLineTypeSteppingPreset);
                    break;
                // When the new mode is plain Variable, the even flag is cleared through its
                // setter, so a later switch away from Fixed and back does not bring back
                // VariableEven. The mode and both radio flags are then re-raised.
                case Drawing2PropertyKind.Polygon_SteppingPresetModeX:
                    if (SteppingPresetModeX == SteppingPresetKind.Variable)
                        IsEvenSteppingPresetX = false;
                    OnPropertyChanged(() => SteppingPresetModeX);
                    OnPropertyChanged(() => IsSteppingPresetVariableX);
                    OnPropertyChanged(() => IsSteppingPresetFixedX);
                    break;
                case Drawing2PropertyKind.Polygon_SteppingPresetModeY:
                    if (SteppingPresetModeY == SteppingPresetKind.Variable)
                        IsEvenSteppingPresetY = false;
                    OnPropertyChanged(() => SteppingPresetModeY);
                    OnPropertyChanged(() => IsSteppingPresetVariableY);
                    OnPropertyChanged(() => IsSteppingPresetFixedY);
                    break;
                case Drawing2PropertyKind.Polygon_SteppingPresetX:
                    OnPropertyChanged(() => SteppingPresetX);
                    break;
                case Drawing2PropertyKind.Polygon_SteppingPresetY:
                    OnPropertyChanged(() => SteppingPresetY);
                    break;
                case Drawing2PropertyKind.Polygon_SteppingPreset_IsFirstHorizontalThenVertical:
                    OnPropertyChanged(() => IsFirstHorizontalThenVertical);
                    OnPropertyChanged(() => IsFirstVerticalThenHorizontal);
                    break;
                case Drawing2PropertyKind.Polygon_Spaces:
                    OnPropertyChanged(() => Spaces);
                    break;
                // IsAdjustmentEnabled is computed from Thickness, so it is re-raised as well.
                case Drawing2PropertyKind.Polygon_Thickness:
                    OnPropertyChanged(() => Thickness);
                    OnPropertyChanged(() => IsAdjustmentEnabled);
                    break;
                case Drawing2PropertyKind.Polygon_ThicknessAdjustment:
                    OnPropertyChanged(() => ThicknessAdjustment);
                    OnPropertyChanged(() => IsAdjustmentCenter);
                    OnPropertyChanged(() => IsAdjustmentLeft);
                    OnPropertyChanged(() => IsAdjustmentRight);
                    break;
                // The element size controls IsDotsAndSpacesEnabled, so that property is re-raised
                // together with Dots and Spaces.
                case Drawing2PropertyKind.Drawing_SizeOfDrawingElement:
                    OnPropertyChanged(() => IsDotsAndSpacesEnabled);
                    OnPropertyChanged(() => Dots); // Extremwerte für thickness/dot, space/dot, continous können sich hier noch ändern.
                    OnPropertyChanged(() => Spaces);
                    break;
                // Any drawing property kind not handled above is passed to the base
                // implementation.
                default:
                    base.OnDrawingPropertyChanged(e);
                    break;
            }
        }

        #region ILanguageChangeable Members
        /// <summary>
        /// LineTypeText is the only property here built from translations, so it is the only one
        /// re-raised after a language change.
        /// </summary>
        public override void ChangeLanguage()
        { 
            OnPropertyChanged(() => LineTypeText);
        }
        #endregion ILanguageChangeable Members

        #region Serialize
        /// <summary>
        /// The member names become XML attribute names through ToString in Load and Save. Renaming
        /// a member changes the stored format, and existing files would then fail with
        /// AttributeMissing.
        /// </summary>
        private enum XAttributeNames
        {
            DrawingPolygonViewModel,
            v,
            IsClosed,
            IsFilled,
            Thickness,
            ThicknessAdjustment,
            Dots,
            Spaces,
            LineType,
            IsSteppingPresetX,
            IsSteppingPresetY,
            SteppingPresetX,
            SteppingPresetY,
            IsEvenSteppingPresetX,
            IsEvenSteppingPresetY,
            KwLayerMode,
            IsFirstHorizontalThenVertical
        }

        /// <summary>
        /// Returns false if the node is not a polygon element or has no readable integer version.
        /// Version-1 attributes are applied one at a time in a fixed order. The first missing or
        /// unparsable attribute ends the load with the AddError result, and values applied before
        /// it stay applied.
        /// </summary>
        protected override bool Load(XElement node)
        {
            // The element name must match the one Save writes, exactly and case-sensitively.
            string nameThis = "DrawingPolygonViewModel";
            if (node.Name != nameThis)
                return false;

            // The version attribute is required, and it must parse as an int before any option is
            // read.
            XAttribute attributeVersion = node.Attribute(XAttributeNames.v.ToString());
            if (attributeVersion == null)
                return false;

            int version;
            if (!int.TryParse(attributeVersion.Value, out version))
                return false;

            // Every attribute in this block is required, and the order of the setters matters for
            // the stepping-preset values.
            if (version == 1)
            {
                XAttributeNames key;
                XAttribute attributeItem;

                // Each attribute is parsed with the TryParse matching its type, then assigned
                // through the public setter, which updates Drawing and raises notifications.
                // bool.TryParse accepts the "True" and "False" that Save writes, in any letter
                // case.
                key = XAttributeNames.IsClosed;
                if ((attributeItem = node.Attribute(key.ToString()) ?? node.Attribute(key.ToString())) != null)
                {
                    bool v;
                    if (!bool.TryParse(attributeItem.Value, out v))
                        return AddError(key.ToString(), ErrorType.InvalidValue);
                    IsClosed = v;
                }
                else
                    return AddError(key.ToString(), ErrorType.AttributeMissing);

                key = XAttributeNames.IsFilled;
                if ((attributeItem = node.Attribute(key.ToString()) ?? node.Attribute(key.ToString())) != null)
                {
                    bool v;
                    if (!bool.TryParse(attributeItem.Value, out v))
                        return AddError(key.ToString(), ErrorType.InvalidValue);
                    IsFilled = v;
                }
                else
                    return AddError(key.ToString(), ErrorType.AttributeMissing);


                // int.TryParse rejects text that is not a whole number or is outside the Int32
                // range, and such text is reported as InvalidValue.
                key = XAttributeNames.Thickness;
                if ((attributeItem = node.Attribute(key.ToString()) ?? node.Attribute(key.ToString())) != null)
                {
                    int v;
                    if (!int.TryParse(attributeItem.Value, out v))
                        return AddError(key.ToString(), ErrorType.InvalidValue);
                    Thickness = v;
                }
                else
                    return AddError(key.ToString(), ErrorType.AttributeMissing);

                // Enum.TryParse matches the member name that Save writes and is case-sensitive
                // here. For example, "centered" fails where "Centered" succeeds.
                key = XAttributeNames.ThicknessAdjustment;
                if ((attributeItem = node.Attribute(key.ToString()) ?? node.Attribute(key.ToString())) != null)
                {
                    Adjustment v;
                        if (!Enum.TryParse(attributeItem.Value, out v))
                            return AddError(key.ToString(), ErrorType.InvalidValue);
                        ThicknessAdjustment = v;
                }
                else
                    return AddError(key.ToString(), ErrorType.AttributeMissing);

                key = XAttributeNames.Dots;
                if ((attributeItem = node.Attribute(key.ToString()) ?? node.Attribute(key.ToString())) != null)
                {
                    int v;
                    if (!int.TryParse(attributeItem.Value, out v))
                        return AddError(key.ToString(), ErrorType.InvalidValue);
                    Dots = v;
                }
                else
                    return AddError(key.ToString(), ErrorType.AttributeMissing);

                key = XAttributeNames.Spaces;
                if ((attributeItem = node.Attribute(key.ToString()) ?? node.Attribute(key.ToString())) != null)
                {
                    int v;
                    if (!int.TryParse(attributeItem.Value, out v))
                        return AddError(key.ToString(), ErrorType.InvalidValue);
                    Spaces = v;
                }
                else
                    return AddError(key.ToString(), ErrorType.AttributeMissing);

                // LineType is restored through its setter, so the line-type radio flags and text
                // follow by notification.
                key = XAttributeNames.LineType;

                if ((attributeItem = node.Attribute(key.ToString()) ?? node.Attribute(key.ToString())) != null)
                {
                    LineTypeKind v;
                    if (!Enum.TryParse(attributeItem.Value, out v))
                        return AddError(key.ToString(), ErrorType.InvalidValue);

                    LineType = v;
                }
                else
                    return AddError(key.ToString(), ErrorType.AttributeMissing);


                // The variable choice is read before the even flags. The variable setter first
                // uses the current flag, then the even flag setter below corrects the mode while
                // it is variable. Together they give the saved mode. A saved false selects the
                // Fixed mode.
                key = XAttributeNames.IsSteppingPresetX;
                if ((attributeItem = node.Attribute(key.ToString()) ?? node.Attribute(key.ToString())) != null)
                {
                    bool v;
                    if (!bool.TryParse(attributeItem.Value, out v))
                        return AddError(key.ToString(), ErrorType.InvalidValue);
                    if (v) IsSteppingPresetVariableX = true; else IsSteppingPresetFixedX = true;
                }
                else
                    return AddError(key.ToString(), ErrorType.AttributeMissing);

                key = XAttributeNames.IsSteppingPresetY;
                if ((attributeItem = node.Attribute(key.ToString()) ?? node.Attribute(key.ToString())) != null)
                {
                    bool v;
                    if (!bool.TryParse(attributeItem.Value, out v))
                        return AddError(key.ToString(), ErrorType.InvalidValue);
                    if (v) IsSteppingPresetVariableY = true; else IsSteppingPresetFixedY = true;
                }
                else
                    return AddError(key.ToString(), ErrorType.AttributeMissing);

                // The step sizes are restored after the mode choice, and they do not depend on the
                // mode.
                key = XAttributeNames.SteppingPresetX;
                if ((attributeItem = node.Attribute(key.ToString()) ?? node.Attribute(key.ToString())) != null)
                {
                    ushort v;
                    if (!ushort.TryParse(attributeItem.Value, out v))
                        return AddError(key.ToString(), ErrorType.InvalidValue);
                    SteppingPresetX = v;
                }
                else
                    return AddError(key.ToString(), ErrorType.AttributeMissing);

                key = XAttributeNames.SteppingPresetY;
                if ((attributeItem = node.Attribute(key.ToString()) ?? node.Attribute(key.ToString())) != null)
                {
                    ushort v;
                    if (!ushort.TryParse(attributeItem.Value, out v))
                        return AddError(key.ToString(), ErrorType.InvalidValue);
                    SteppingPresetY = v;
                }
                else
                    return AddError(key.ToString(), ErrorType.AttributeMissing);

                // Restoring the even flag after the variable choice makes a saved VariableEven
                // mode come back as VariableEven, even if the flag started out false.
                key = XAttributeNames.IsEvenSteppingPresetX;
                if ((attributeItem = node.Attribute(key.ToString()) ?? node.Attribute(key.ToString())) != null)
                {
                    bool v;
                    if (!bool.TryParse(attributeItem.Value, out v))
                        return AddError(key.ToString(), ErrorType.InvalidValue);
                    IsEvenSteppingPresetX = v;
                }
                else
                    return AddError(key.ToString(), ErrorType.AttributeMissing);

                key = XAttributeNames.IsEvenSteppingPresetY;
                if ((attributeItem = node.Attribute(key.ToString()) ?? node.Attribute(key.ToString())) != null)
                {
                    bool v;
                    if (!bool.TryParse(attributeItem.Value, out v))
                        return AddError(key.ToString(), ErrorType.InvalidValue);
                    IsEvenSteppingPresetY = v;
                }
                else
                    return AddError(key.ToString(), ErrorType.AttributeMissing);


                // The layer mode is read only for PatternKw projects, matching Save. For other
                // project kinds the attribute is not read, even if present, and is not required.
                if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw)
                {
                    key = XAttributeNames.KwLayerMode;
                    if ((attributeItem = node.Attribute(key.ToString()) ?? node.Attribute(key.ToString())) != null)
                    {
                        KwLayer v;
                        if (!Enum.TryParse(attributeItem.Value, out v))
                            return AddError(key.ToString(), ErrorType.InvalidValue);
                        KwLayerMode = v;
                    }
                    else
                        return AddError(key.ToString(), ErrorType.AttributeMissing);
                }

                // True selects horizontal first and false selects vertical first, through the
                // radio-style setters.
                key = XAttributeNames.IsFirstHorizontalThenVertical;
                if ((attributeItem = node.Attribute(key.ToString()) ?? node.Attribute(key.ToString())) != null)
                {
                    bool v;
                    if (!bool.TryParse(attributeItem.Value, out v))
                        return AddError(key.ToString(), ErrorType.InvalidValue);
                    if (v) IsFirstHorizontalThenVertical = true; else IsFirstVerticalThenHorizontal = true;
                }
                else
                    return AddError(key.ToString(), ErrorType.AttributeMissing);
            }

            // Reaching this point means the element name and version were accepted.
            return true;
        }

        /// <summary>
        /// Writes the version-1 format that Load reads: one element with one attribute per option.
        /// The stepping-preset modes are not stored directly; each is split into a variable/fixed
        /// boolean plus the even flag.
        /// </summary>
        protected override XElement Save(IStorageSchema schema)
        {
            var node = new XElement("DrawingPolygonViewModel");

            // The version is written as "1" using the invariant culture. Load parses it as an int
            // and requires it to be present.
            node.SetAttributeValue(XAttributeNames.v.ToString(), (1).ToString(System.Globalization.CultureInfo.InvariantCulture));
            // bool.ToString gives "True" or "False", which bool.TryParse in Load reads back.
            node.SetAttributeValue(XAttributeNames.IsClosed.ToString(), IsClosed.ToString());
            node.SetAttributeValue(XAttributeNames.IsFilled.ToString(), IsFilled.ToString());
            node.SetAttributeValue(XAttributeNames.Thickness.ToString(), Thickness.ToString());
            node.SetAttributeValue(XAttributeNames.ThicknessAdjustment.ToString(), ThicknessAdjustment.ToString());
            node.SetAttributeValue(XAttributeNames.Dots.ToString(), Dots.ToString());
            node.SetAttributeValue(XAttributeNames.Spaces.ToString(), Spaces.ToString());
            node.SetAttributeValue(XAttributeNames.LineType.ToString(), LineType.ToString());
            // The attribute named IsSteppingPresetX stores whether the axis is variable. Load maps
            // true to variable and false to Fixed.
            node.SetAttributeValue(XAttributeNames.IsSteppingPresetX.ToString(), IsSteppingPresetVariableX.ToString());
            node.SetAttributeValue(XAttributeNames.IsSteppingPresetY.ToString(), IsSteppingPresetVariableY.ToString());
            node.SetAttributeValue(XAttributeNames.SteppingPresetX.ToString(), SteppingPresetX.ToString());
            node.SetAttributeValue(XAttributeNames.SteppingPresetY.ToString(), SteppingPresetY.ToString());
            node.SetAttributeValue(XAttributeNames.IsEvenSteppingPresetX.ToString(), IsEvenSteppingPresetX.ToString());
            node.SetAttributeValue(XAttributeNames.IsEvenSteppingPresetY.ToString(), IsEvenSteppingPresetY.ToString());
            node.SetAttributeValue(XAttributeNames.IsFirstHorizontalThenVertical.ToString(), IsFirstHorizontalThenVertical.ToString());
            // The layer mode is written only for PatternKw projects, so a file saved under another
            // project kind has no KwLayerMode attribute. Load then does not look for it.
            if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw)
                node.SetAttributeValue(XAttributeNames.KwLayerMode.ToString(), KwLayerMode.ToString());
            return node;
        }
        #endregion Serialize

        #region IDrawingOptionsBase
        /// <summary>
        /// Reads the polygon options from InterProcessData, and writes them back there through its
        /// V2 getter and setter.
        /// </summary>
        protected override XElement OptionSerialize { get { return InterProcessData.GetDrawingPolygonOptionV2(); } set { InterProcessData.SetDrawingPolygonOptionV2(value); } }
        #endregion IDrawingOptionsBase
    }
}
