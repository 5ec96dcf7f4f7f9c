/*
 * Exposes the line-drawing options of an IDrawing2Line object to UI bindings and saves and loads
 * them as XML. Most properties read and write straight through to Drawing, and they raise a change
 * notification only when the stored value really changes. Radio-style boolean pairs are mapped
 * onto the LineType and stepping-preset mode enums. Changes that start on the drawing side come in
 * through OnDrawingPropertyChanged, which refreshes every property derived from the changed value.
 * Load reads a version 1 DrawingLineViewModel element one attribute at a time through the public
 * setters, and Save writes the same attribute names.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using System;
using System.Windows.Input;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Drawing
{
    /// <summary>
    /// Line描画一問一答操作のViewModel
    /// </summary>
    public class DrawingNdAreaLineViewModel : DrawingNdAreaBaseViewModel<IDrawing2Line>, IDrawingNdAreaLineViewModel
    {
        #region Field
        /// <summary>
        /// Member names double as the XML element and attribute names through nameof and ToString,
        /// so renaming a member changes the names Save writes and Load looks for, and existing
        /// files would then fail to load.
        /// </summary>
        private enum XAttributeNames
        {
            DrawingLineViewModel,
            /// <summary>
            /// Format version attribute: Save always writes 1, and Load reads values only when this
            /// parses as the integer 1.
            /// </summary>
            v,
            Thickness,
            ThicknessAdjustment,
            Dots,
            Spaces,
            LineType,
            SteppingPresetModeX,
            SteppingPresetModeY,
            SteppingPresetX,
            SteppingPresetY,
            IsEvenSteppingPresetX,
            IsEvenSteppingPresetY,
            KwLayerMode,
            IsFirstHorizontalThenVertical,
        }
        #endregion

        #region Constructor
        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="drawing">Line操作を提供するIDrawingインターフェース</param>
        public DrawingNdAreaLineViewModel(IDrawing2Line drawing) : base(drawing)
        {
            // Each command only sets its radio flag to true, and the change goes through the
            // LineType setter. Invoking the command for the type that is already selected
            // therefore writes nothing and raises no notification.
            LineTypeFreeCommand = new ActionCommand(() => this.IsLineTypeFree = true);
            LineTypeEvenWithRemainderCommand = new ActionCommand(() => this.IsLineTypeEvenWithRemainder = true);
            LineTypeDegreeCommand = new ActionCommand(() => this.IsLineType45Degree = true);
            LineTypeStepAngleCommand = new ActionCommand(() => this.IsLineTypeStepFixed = true);
            LineTypeSteppingPresetCommand = new ActionCommand(() => this.IsLineTypeSteppingPreset = true);
        }
        #endregion

        #region Method
        #endregion

        #region Property

        /// <summary>
        /// ラインタイプが45度かどうか
        /// </summary>
        public bool IsLineType45Degree
        {
            // Radio-style flag over LineType. Writing true switches to Fixed45. Writing false
            // assigns LineType its own current value, which the LineType setter's equality check
            // ignores, so unchecking a radio button never leaves the line without a type. The
            // other four Is-LineType properties follow the same pattern.
            get => LineType == LineTypeKind.Fixed45;
            set => LineType = value ? LineTypeKind.Fixed45 : LineType;
        }

        /// <summary>
        /// ラインタイプがFreeかどうか
        /// </summary>
        public bool IsLineTypeFree
        {
            get => LineType == LineTypeKind.Free;
            set => LineType = value ? LineTypeKind.Free : LineType;
        }

        /// <summary>
        /// ラインタイプがEvenWithRemainderかどうか
        /// </summary>
        public bool IsLineTypeEvenWithRemainder
        {
            get => LineType == LineTypeKind.EvenWithRemainder;
            set => LineType = value ? LineTypeKind.EvenWithRemainder : LineType;
        }

        /// <summary>
        /// ラインタイプがStepFixedかどうか
        /// </summary>
        public bool IsLineTypeStepFixed
        {
            get => LineType == LineTypeKind.FixedStepping;
            set => LineType = value ? LineTypeKind.FixedStepping : LineType;
        }

        /// <summary>
        /// ラインタイプがSteppingPresetかどうか
        /// </summary>
        public bool IsLineTypeSteppingPreset
        {
            get => LineType == LineTypeKind.SteppingPreset;
            set => LineType = value ? LineTypeKind.SteppingPreset : LineType;
        }

        /// <summary>
        /// ラインタイプの列挙型
        /// </summary>
        public LineTypeKind LineType
        {
            // No copy is kept here; the drawing object owns the value, and every read reflects its
            // current state.
            get => Drawing.LineType;
            set {
                // The equality guard keeps repeated writes, such as a Load that applies the value
                // already set, from raising a notification. Only LineType is notified here;
                // LineTypeText and the radio flags are refreshed in OnDrawingPropertyChanged under
                // Line_LineType.
                if (Drawing.LineType != value)
                {
                    Drawing.LineType = value;
                    OnAutoPropertyChanged(nameof(LineType));
                }
            }
        }
        /// <summary>
        /// ラインタイプの文字列までを返すプロパティ
        /// </summary>
        public string LineTypeText
        {
            get
            {
                // Builds the translated label, two spaces, then the translated name of the current
                // type. For Fixed45 the name is followed by " ( ", the translated Shift key text
                // and " ) ". A LineType with no case in the switch yields only the label and the
                // two spaces.
                var value = Translation["MainWindow_DrawingOptionsControl_Label_LineType"].ToString();
                value += "  ";
                switch (LineType)
                {
                    case LineTypeKind.Free:
                        value += Translation["FreeAngle_CheckboxTooloption"].ToString();
                        break;
                    case LineTypeKind.FixedStepping:
                        value += Translation["StepAngle_CheckboxTooloption"].ToString();
                        break;
                    case LineTypeKind.Fixed45:
                        value += Translation["45Degree_CheckboxTooloption"].ToString() + " ( " + Translation["Key_Shift"].ToString() + " ) ";
                        break;
                    case LineTypeKind.SteppingPreset:
                        value += Translation["SteppingPreset_CheckboxTooloption"].ToString();
                        break;
                    case LineTypeKind.EvenWithRemainder:
                        value += Translation["EvenWithRemainder_CheckboxTooloption"].ToString();
                        break;
                }
                return value;
            }
        }

        /// <summary>
        /// Even-column choice for X, kept in this class rather than in Drawing. It decides whether
        /// switching X to variable mode writes VariableEven or Variable.
        /// </summary>
        private bool isEvenSteppingPresetX = false;
        public bool IsSteppingPresetVariableX
        {
            // Both Variable and VariableEven count as variable, so toggling the even flag does not
            // change this result.
            get => Drawing.SteppingPresetModeX == SteppingPresetKind.Variable || Drawing.SteppingPresetModeX == SteppingPresetKind.VariableEven;
            set
            {
                // Only a switch to true has an effect: the X mode becomes VariableEven when
                // IsEvenSteppingPresetX is set, otherwise Variable. Writing false is dropped; X
                // leaves variable mode when IsSteppingPresetFixedX is set to true.
                if (IsSteppingPresetVariableX != value)
                {
                    if (value)
                    {
                        Drawing.SteppingPresetModeX = IsEvenSteppingPresetX ? SteppingPresetKind.VariableEven : SteppingPresetKind.Variable;
                        OnAutoPropertyChanged(nameof(IsSteppingPresetVariableX));
                    }
                }
            }
        }

        /// <summary>
        /// Even-column choice for Y. It plays the same role for the Y mode as the X field does for
        /// the X mode.
        /// </summary>
        private bool isEvenSteppingPresetY = false;
        public bool IsSteppingPresetVariableY
        {
            // Same rule as for X: Variable and VariableEven both read as variable.
            get => Drawing.SteppingPresetModeY == SteppingPresetKind.Variable || Drawing.SteppingPresetModeY == SteppingPresetKind.VariableEven;
            set
            {
                // Mirrors the X setter: a switch to true writes VariableEven or Variable according
                // to IsEvenSteppingPresetY, and false is ignored.
                if (IsSteppingPresetVariableY != value)
                {
                    if (value)
                    {
                        Drawing.SteppingPresetModeY = IsEvenSteppingPresetY ? SteppingPresetKind.VariableEven : SteppingPresetKind.Variable;
                        OnAutoPropertyChanged(nameof(IsSteppingPresetVariableY));
                    }
                }
            }
        }
        public bool IsSteppingPresetFixedX
        {
            // Only the Fixed mode reads as fixed; Variable and VariableEven both give false.
            get => Drawing.SteppingPresetModeX == SteppingPresetKind.Fixed;
            set
            {
                // Acts only when true is written while X is not already Fixed. It then stores
                // Fixed and raises the notification. A written false is dropped, as in the
                // variable counterpart.
                if (IsSteppingPresetFixedX != value && value)
                {
                    if (value)
                    {
                        Drawing.SteppingPresetModeX = SteppingPresetKind.Fixed;
                    }
                    else
                    {
                        Drawing.SteppingPresetModeX = IsEvenSteppingPresetX ? SteppingPresetKind.VariableEven : SteppingPresetKind.Variable;
                    }
                    OnAutoPropertyChanged(nameof(IsSteppingPresetFixedX));
                }
            }
        }
        public bool IsSteppingPresetFixedY
        {
            // Y counterpart of the fixed flag: true only when the Y mode is Fixed.
            get => Drawing.SteppingPresetModeY == SteppingPresetKind.Fixed;
            set
            {
                // Acts only when true is written while Y is not already Fixed; the Y mode then
                // becomes Fixed and the notification is raised.
                if (IsSteppingPresetFixedY != value && value)
                {
                    if (value)
                    {
                        Drawing.SteppingPresetModeY = SteppingPresetKind.Fixed;
                    }
                    else
                    {
                        Drawing.SteppingPresetModeY = IsEvenSteppingPresetY ? SteppingPresetKind.VariableEven : SteppingPresetKind.Variable;
                    }
                    OnAutoPropertyChanged(nameof(IsSteppingPresetFixedY));
                }
            }
        }
        /// <summary>
        /// SteppingPresetのX方向の値
        /// </summary>
        public ushort SteppingPresetX
        {
            // A ushort, so values run from 0 to 65535. Load parses the attribute as ushort, so
            // saved text outside that range is reported as an invalid value.
            get => Drawing.SteppingPresetX;
            set {
                if (Drawing.SteppingPresetX != value)
                {
                    Drawing.SteppingPresetX = value;
                    OnAutoPropertyChanged(nameof(SteppingPresetX));
                }
            }
        }
        /// <summary>
        /// SteppingPresetのY方向の値
        /// </summary>
        public ushort SteppingPresetY
        {
            // Y step value, with the same ushort range and write-through pattern as
            // SteppingPresetX.
            get => Drawing.SteppingPresetY;
            set
            {
                if (Drawing.SteppingPresetY != value)
                {
                    Drawing.SteppingPresetY = value;
                    OnAutoPropertyChanged(nameof(SteppingPresetY));
                }
            }
        }
        /// <summary>
        /// X偶数列
        /// </summary>
        public bool IsEvenSteppingPresetX
        {
            get => isEvenSteppingPresetX;
            set
            {
                // The field is updated whatever the X mode is, so the choice is remembered. It is
                // applied later, when IsSteppingPresetVariableX switches X to variable.
                if (isEvenSteppingPresetX != value)
                {
                    isEvenSteppingPresetX = value;
                    // The mode is rewritten and the notification raised only while X is variable.
                    // Example: mode Variable, flag set true, gives VariableEven. Mode Fixed, flag
                    // set true, changes only the field.
                    if (IsSteppingPresetVariableX)
                    {
                        Drawing.SteppingPresetModeX = value ? SteppingPresetKind.VariableEven : SteppingPresetKind.Variable;
                        OnAutoPropertyChanged(nameof(IsEvenSteppingPresetX));
                    }
                }
            }
        }
        /// <summary>
        /// Y偶数列
        /// </summary>
        public bool IsEvenSteppingPresetY
        {
            get => isEvenSteppingPresetY;
            set
            {
                // Y counterpart: the field always changes, and the Y mode is switched between
                // Variable and VariableEven only while Y is variable.
                if (isEvenSteppingPresetY != value)
                {
                    isEvenSteppingPresetY = value;
                    if (IsSteppingPresetVariableY)
                    {
                        Drawing.SteppingPresetModeY = value ? SteppingPresetKind.VariableEven : SteppingPresetKind.Variable;
                        OnAutoPropertyChanged(nameof(IsEvenSteppingPresetY));
                    }
                }
            }
        }
        public SteppingPresetKind SteppingPresetModeX
        {
            // Raw X mode, which bypasses the even flag. Load and Save use it, so a saved
            // VariableEven is restored as is rather than being rebuilt from the flag.
            get => Drawing.SteppingPresetModeX;
            set
            {
                if (Drawing.SteppingPresetModeX != value)
                {
                    Drawing.SteppingPresetModeX = value;
                    OnAutoPropertyChanged(nameof(SteppingPresetModeX));
                }
            }
        }
        public SteppingPresetKind SteppingPresetModeY
        {
            // Raw Y mode with the same write-through and equality guard as the X mode.
            get => Drawing.SteppingPresetModeY;
            set
            {
                if (Drawing.SteppingPresetModeY != value)
                {
                    Drawing.SteppingPresetModeY = value;
                    OnAutoPropertyChanged(nameof(SteppingPresetModeY));
                }
            }
        }
        public bool IsFirstHorizontalThenVertical
        {
            // Horizontal-first and vertical-first form a radio pair over one drawing flag. This
            // property reads the flag as true, and the companion reads it as anything other than
            // true.
            get => Drawing.IsFirstHorizontalThenVertical == true;
            set
            {
                // Only writing true stores anything, so unchecking this radio button does not flip
                // the flag. The flag becomes false through IsFirstVerticalThenHorizontal.
                if (Drawing.IsFirstHorizontalThenVertical != value && value == true)
                {
                    Drawing.IsFirstHorizontalThenVertical = value;
                    OnAutoPropertyChanged(nameof(IsFirstHorizontalThenVertical));
                }
            }
        }
        public bool IsFirstVerticalThenHorizontal
        {
            get => Drawing.IsFirstHorizontalThenVertical != true;
            set
            {
                // Writing true stores false in the drawing flag, and only if the flag is not
                // already false. Example: flag true, this set to true, flag becomes false and the
                // notification is raised. Each setter notifies only its own name;
                // OnDrawingPropertyChanged refreshes both.
                if (Drawing.IsFirstHorizontalThenVertical != !value && value == true)
                {
                    Drawing.IsFirstHorizontalThenVertical = !value;
                    OnAutoPropertyChanged(nameof(IsFirstVerticalThenHorizontal));
                }
            }
        }

        /// <summary>
        /// LineTypeFreeCommand
        /// </summary>
        public ICommand LineTypeFreeCommand { get; }
        /// <summary>
        /// LineTypeEvenWithRemainderCommand
        /// </summary>
        public ICommand LineTypeEvenWithRemainderCommand { get; }
        /// <summary>
        /// LineTypeDegreeCommand
        /// </summary>
        public ICommand LineTypeDegreeCommand { get; }
        /// <summary>
        /// LineTypeStepAngleCommand
        /// </summary>
        public ICommand LineTypeStepAngleCommand { get; }
        /// <summary>
        /// LineTypeSteppingPresetCommand
        /// </summary>
        public ICommand LineTypeSteppingPresetCommand { get; }
        /// <summary>
        /// 線の太さ
        /// </summary>
        public int Thickness
        {
            // Line thickness in the drawing. IsAdjustmentEnabled derives from it and is refreshed
            // in the Line_Thickness case of OnDrawingPropertyChanged.
            get => Drawing.Thickness;
            set
            {
                if (Drawing.Thickness != value)
                {
                    Drawing.Thickness = value;
                    OnAutoPropertyChanged(nameof(Thickness));
                }
            }
        }
        /// <summary>
        /// Dot
        /// </summary>
        public int Dots
        {
            get => Drawing.Dots;
            set
            {
                if (Drawing.Dots != value)
                {
                    Drawing.Dots = value;
                    OnAutoPropertyChanged(nameof(Dots));
                }
            }
        }
        /// <summary>
        /// A constant true, so nothing in this view model disables the dots and spaces inputs.
        /// </summary>
        public bool IsDotsAndSpacesEnabled => true;
        /// <summary>
        /// Space
        /// </summary>
        public int Spaces
        {
            get => Drawing.Spaces;
            set
            {
                if (Drawing.Spaces != value)
                {
                    Drawing.Spaces = value;
                    OnAutoPropertyChanged(nameof(Spaces));
                }
            }
        }
        /// <summary>
        /// 中央
        /// </summary>
        public bool IsAdjustmentCenter
        {
            // Radio flag for centered adjustment. Writing false reassigns the current value, which
            // ThicknessAdjustment's guard ignores.
            get => ThicknessAdjustment == Adjustment.Centered;
            set => ThicknessAdjustment = value ? Adjustment.Centered : ThicknessAdjustment;
        }
        /// <summary>
        /// Adjustment is offered only for lines thicker than one. For example, thickness 1 gives
        /// false and thickness 2 gives true.
        /// </summary>
        public bool IsAdjustmentEnabled => Thickness > 1;
        /// <summary>
        /// 左が太い
        /// </summary>
        public bool IsAdjustmentLeft
        {
            get => false; // ThicknessAdjustment == Adjustment.Left (other version: Adjustment holds no Left)
            set { } // ThicknessAdjustment = value ? Adjustment.Left : ThicknessAdjustment; (other version)
        }
        /// <summary>
        /// 右が太い
        /// </summary>
        public bool IsAdjustmentRight
        {
            get => false; // ThicknessAdjustment == Adjustment.Right (other version: Adjustment holds no Right)
            set { } // ThicknessAdjustment = value ? Adjustment.Right : ThicknessAdjustment; (other version)
        }
        /// <summary>
        /// ThicknessAdjustment
        /// </summary>
        public Adjustment ThicknessAdjustment
        {
            // Adjustment value stored in the drawing. Load parses it by enum member name, and Save
            // writes the member name.
            get => Drawing.ThicknessAdjustment;
            set
            {
                if (Drawing.ThicknessAdjustment != value)
                {
                    Drawing.ThicknessAdjustment = value;
                    OnAutoPropertyChanged(nameof(ThicknessAdjustment));
                }
            }
        }

        /// <summary>
        /// 画面部品に表示する文字列を取得する
        /// </summary>
        /// <returns>文字列</returns>
        public string GetScreenInfoText() => Drawing.GetScreenInfoText();
        #endregion

        #region Event handler
        /// <summary>
        /// Maps each drawing-side change kind to the view-model properties built from it, so
        /// bindings to derived flags and text also update when the change did not come through this
        /// class's setters. Kinds with no case here are passed on to the base class.
        /// </summary>
        protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
        {
            switch (e)
            {
                case Drawing2PropertyKind.Line_Dots:
                    OnPropertyChanged(() => Dots);
                    break;
                case Drawing2PropertyKind.Line_LineType:
                    // LineTypeText and all five radio flags are computed from LineType, so they
                    // are refreshed together with it.
                    OnPropertyChanged(() => LineType);
                    OnPropertyChanged(() => LineTypeText);
                    OnPropertyChanged(() => IsLineType45Degree);
                    OnPropertyChanged(() => IsLineTypeFree);
                    OnPropertyChanged(() => IsLineTypeEvenWithRemainder);
                    OnPropertyChanged(() => IsLineTypeStepFixed);
                    OnPropertyChanged(() => IsLineTypeSteppingPreset);
                    break;
                case Drawing2PropertyKind.Line_SteppingPresetModeX:
                    // When the drawing switches X to plain Variable, the even flag is cleared
                    // through its setter so that it agrees with the mode. The setter does work
                    // only if the flag was true, and then it writes Variable back and notifies.
                    // For VariableEven or Fixed the remembered flag is left unchanged.
                    if (SteppingPresetModeX == SteppingPresetKind.Variable)
                    {
                        IsEvenSteppingPresetX = false;
                    }
                    OnPropertyChanged(() => SteppingPresetModeX);
                    // Both the variable flag and the fixed flag derive from the X mode, so both
                    // are refreshed so that the radio pair stays consistent.
                    OnPropertyChanged(() => IsSteppingPresetVariableX);
                    OnPropertyChanged(() => IsSteppingPresetFixedX);
                    break;
                case Drawing2PropertyKind.Line_SteppingPresetModeY:
                    // Same rule for Y: a plain Variable mode clears the remembered even flag for
                    // Y.
                    if (SteppingPresetModeY == SteppingPresetKind.Variable)
                    {
                        IsEvenSteppingPresetY = false;
                    }
                    OnPropertyChanged(() => SteppingPresetModeY);
                    OnPropertyChanged(() => IsSteppingPresetVariableY);
                    OnPropertyChanged(() => IsSteppingPresetFixedY);
                    break;
                case Drawing2PropertyKind.Line_SteppingPresetX:
                    OnPropertyChanged(() => SteppingPresetX);
                    break;
                case Drawing2PropertyKind.Line_SteppingPresetY:
                    OnPropertyChanged(() => SteppingPresetY);
                    break;
                case Drawing2PropertyKind.Line_SteppingPreset_IsFirstHorizontalThenVertical:
                    // The pair shares one drawing flag, so both views are refreshed whichever side
                    // changed.
                    OnPropertyChanged(() => IsFirstHorizontalThenVertical);
                    OnPropertyChanged(() => IsFirstVerticalThenHorizontal);
                    break;
                case Drawing2PropertyKind.Line_Spaces:
                    OnPropertyChanged(() => Spaces);
                    break;
                case Drawing2PropertyKind.Line_Thickness:
                    OnPropertyChanged(() => Thickness);
                    // IsAdjustmentEnabled depends on Thickness, so a thickness change must also
                    // refresh it.
                    OnPropertyChanged(() => IsAdjustmentEnabled);
                    break;
                case Drawing2PropertyKind.Line_ThicknessAdjustment:
                    OnPropertyChanged(() => ThicknessAdjustment);
                    // The three adjustment radio flags are refreshed together with the underlying
                    // value.
                    OnPropertyChanged(() => IsAdjustmentCenter);
                    OnPropertyChanged(() => IsAdjustmentLeft);
                    OnPropertyChanged(() => IsAdjustmentRight);
                    break;
                default:
                    base.OnDrawingPropertyChanged(e);
                    break;
            }
        }
        #endregion
        #region IDrawingNdAreaBaseViewModel<IDrawing2Line>
        /// <summary>
        /// 言語が切り替わる時に呼ばれるメソッド
        /// </summary>
        public override void ChangeLanguage()
        {
            // LineTypeText is the only property here built from translations, so it is the only
            // one refreshed when the language changes.
            OnPropertyChanged(() => LineTypeText);
        }
        #endregion
        #region ISerializableBase
        #region ISettingsSerializable

        /// <summary>
        /// Returns false without recording an error when the element name differs, or when v is
        /// missing or not an integer. Any integer v other than 1 returns true without reading
        /// anything. For version 1, each attribute is parsed and applied at once through its public
        /// setter. The first missing or unparsable attribute returns AddError's result, so values
        /// read before it have already been written to Drawing.
        /// </summary>
        protected override bool Load(XElement node)
        {
            var keyDrawingLineViewModel = nameof(XAttributeNames.DrawingLineViewModel);
            if (node.Name != keyDrawingLineViewModel)
            {
                return false;
            }

            var versionValueNode = node.Attribute(nameof(XAttributeNames.v));
            if (versionValueNode == null)
            {
                return false;
            }
            if (!int.TryParse(versionValueNode.Value, out var version))
            {
                return false;
            }
            if (version == 1)
            {
                // Every block follows the same steps: a missing attribute is reported as
                // AttributeMissing, text that fails to parse is reported as InvalidValue, and
                // otherwise the value is assigned.
                var attributeName = XAttributeNames.Thickness;
                var valueNode = node.Attribute(attributeName.ToString()) ?? node.Attribute(attributeName.ToString());

                if (valueNode != null)
                {
                    if (!int.TryParse(valueNode.Value, out var value))
                    {
                        return AddError(attributeName.ToString(), FileReport.ErrorType.InvalidValue);
                    }
                    Thickness = value;
                }
                else
                {
                    return AddError(attributeName.ToString(), FileReport.ErrorType.AttributeMissing);
                }


                attributeName = XAttributeNames.ThicknessAdjustment;
                valueNode = node.Attribute(attributeName.ToString()) ?? node.Attribute(attributeName.ToString());
                if (valueNode != null)
                {
                    // Enum.TryParse accepts the member names that Save writes, and it also accepts
                    // numeric text, even a number that no named member has.
                    if (!Enum.TryParse<Adjustment>(valueNode.Value, out var value))
                    {
                        return AddError(attributeName.ToString(), FileReport.ErrorType.InvalidValue);
                    }
                    ThicknessAdjustment = value;
                }
                else
                {
                    return AddError(attributeName.ToString(), FileReport.ErrorType.AttributeMissing);
                }

                attributeName = XAttributeNames.Dots;
                valueNode = node.Attribute(attributeName.ToString()) ?? node.Attribute(attributeName.ToString());
                if (valueNode != null)
                {
                    if (!int.TryParse(valueNode.Value, out var value))
                    {
                        return AddError(attributeName.ToString(), FileReport.ErrorType.InvalidValue);
                    }
                    Dots = value;
                }
                else
                {
                    return AddError(attributeName.ToString(), FileReport.ErrorType.AttributeMissing);
                }

                attributeName = XAttributeNames.Spaces;
                valueNode = node.Attribute(attributeName.ToString()) ?? node.Attribute(attributeName.ToString());
                if (valueNode != null)
                {
                    if (!int.TryParse(valueNode.Value, out var value))
                    {
                        return AddError(attributeName.ToString(), FileReport.ErrorType.InvalidValue);
                    }
                    Spaces = value;
                }
                else
                {
                    return AddError(attributeName.ToString(), FileReport.ErrorType.AttributeMissing);
                }

                // LineType is applied before the stepping-preset values and does not depend on
                // them.
                attributeName = XAttributeNames.LineType;
                valueNode = node.Attribute(attributeName.ToString()) ?? node.Attribute(attributeName.ToString());
                if (valueNode != null)
                {
                    if (!Enum.TryParse<LineTypeKind>(valueNode.Value, out var value))
                    {
                        return AddError(attributeName.ToString(), FileReport.ErrorType.InvalidValue);
                    }
                    LineType = value;
                }
                else
                {
                    return AddError(attributeName.ToString(), FileReport.ErrorType.AttributeMissing);
                }

                // The modes are loaded before the even flags. This order matters because the
                // even-flag setters rewrite the mode when it is variable.
                attributeName = XAttributeNames.SteppingPresetModeX;
                valueNode = node.Attribute(attributeName.ToString()) ?? node.Attribute(attributeName.ToString());
                if (valueNode != null)
                {
                    if (!Enum.TryParse<SteppingPresetKind>(valueNode.Value, out var value))
                    {
                        return AddError(attributeName.ToString(), FileReport.ErrorType.InvalidValue);
                    }
                    SteppingPresetModeX = value;
                }
                else
                {
                    return AddError(attributeName.ToString(), FileReport.ErrorType.AttributeMissing);
                }

                attributeName = XAttributeNames.SteppingPresetModeY;
                valueNode = node.Attribute(attributeName.ToString()) ?? node.Attribute(attributeName.ToString());
                if (valueNode != null)
                {
                    if (!Enum.TryParse<SteppingPresetKind>(valueNode.Value, out var value))
                    {
                        return AddError(attributeName.ToString(), FileReport.ErrorType.InvalidValue);
                    }
                    SteppingPresetModeY = value;
                }
                else
                {
                    return AddError(attributeName.ToString(), FileReport.ErrorType.AttributeMissing);
                }

                attributeName = XAttributeNames.SteppingPresetX;
                valueNode = node.Attribute(attributeName.ToString()) ?? node.Attribute(attributeName.ToString());
                if (valueNode != null)
                {
                    // Parsed as ushort to match the property, so negative or oversized numbers
                    // fail as InvalidValue.
                    if (!ushort.TryParse(valueNode.Value, out var value))
                    {
                        return AddError(attributeName.ToString(), FileReport.ErrorType.InvalidValue);
                    }
                    SteppingPresetX = value;
                }
                else
                {
                    return AddError(attributeName.ToString(), FileReport.ErrorType.AttributeMissing);
                }

                attributeName = XAttributeNames.SteppingPresetY;
                valueNode = node.Attribute(attributeName.ToString()) ?? node.Attribute(attributeName.ToString());
                if (valueNode != null)
                {
                    if (!ushort.TryParse(valueNode.Value, out var value))
                    {
                        return AddError(attributeName.ToString(), FileReport.ErrorType.InvalidValue);
                    }
                    SteppingPresetY = value;
                }
                else
                {
                    return AddError(attributeName.ToString(), FileReport.ErrorType.AttributeMissing);
                }

                attributeName = XAttributeNames.IsEvenSteppingPresetX;
                valueNode = node.Attribute(attributeName.ToString()) ?? node.Attribute(attributeName.ToString());
                if (valueNode != null)
                {
                    if (!bool.TryParse(valueNode.Value, out var value))
                    {
                        return AddError(attributeName.ToString(), FileReport.ErrorType.InvalidValue);
                    }
                    // The X mode is already loaded here, so a variable mode is rewritten to match
                    // the flag: Variable with a saved true becomes VariableEven. With Fixed, only
                    // the remembered flag is stored.
                    IsEvenSteppingPresetX = value;
                }
                else
                {
                    return AddError(attributeName.ToString(), FileReport.ErrorType.AttributeMissing);
                }

                attributeName = XAttributeNames.IsEvenSteppingPresetY;
                valueNode = node.Attribute(attributeName.ToString()) ?? node.Attribute(attributeName.ToString());
                if (valueNode != null)
                {
                    if (!bool.TryParse(valueNode.Value, out var value))
                    {
                        return AddError(attributeName.ToString(), FileReport.ErrorType.InvalidValue);
                    }
                    // Same as for X: a variable Y mode is rewritten to match the flag, and with
                    // Fixed only the flag is kept.
                    IsEvenSteppingPresetY = value;
                }
                else
                {
                    return AddError(attributeName.ToString(), FileReport.ErrorType.AttributeMissing);
                }

                // KwLayerMode is read only when the global status reports a PatternKw project;
                // other project kinds skip it whether or not the attribute is present. Save uses
                // the same test.
                if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.PatternKw)
                {
                    attributeName = XAttributeNames.KwLayerMode;
                    valueNode = node.Attribute(attributeName.ToString()) ?? node.Attribute(attributeName.ToString());
                    if (valueNode != null)
                    {
                        if (!Enum.TryParse<KwLayer>(valueNode.Value, out var value))
                        {
                            return AddError(attributeName.ToString(), FileReport.ErrorType.InvalidValue);
                        }
                        KwLayerMode = value;
                    }
                    else
                    {
                        return AddError(attributeName.ToString(), FileReport.ErrorType.AttributeMissing);
                    }
                }


                // Read last; only the horizontal-first flag is stored, and the vertical-first
                // choice is restored as its negation.
                attributeName = XAttributeNames.IsFirstHorizontalThenVertical;
                valueNode = node.Attribute(attributeName.ToString()) ?? node.Attribute(attributeName.ToString());
                if (valueNode != null)
                {
                    if (!bool.TryParse(valueNode.Value, out var value))
                    {
                        return AddError(attributeName.ToString(), FileReport.ErrorType.InvalidValue);
                    }
                    // Each setter of the pair acts only on true, so a saved false is applied
                    // through the vertical-first one.
                    IsFirstHorizontalThenVertical = value;
                    IsFirstVerticalThenHorizontal = !value;
                }
                else
                {
                    return AddError(attributeName.ToString(), FileReport.ErrorType.AttributeMissing);
                }
            }
            // Reached after every version 1 attribute has been applied, and also directly for any
            // other integer version.
            return true;
        }

        /// <summary>
        /// Builds the element in the names Load expects. Enums are written as member names and
        /// bools as True or False, which bool.TryParse reads back without regard to case. Values go
        /// through the public getters, so they reflect the drawing's current state.
        /// </summary>
        protected override XElement Save(IStorageSchema schema)
        {
            var nodeDrawingLineViewModel = new XElement(nameof(XAttributeNames.DrawingLineViewModel));
            // The version is written with the invariant culture, so it always reads back as the
            // integer 1.
            nodeDrawingLineViewModel.SetAttributeValue(nameof(XAttributeNames.v), 1.ToString(System.Globalization.CultureInfo.InvariantCulture));
           
            nodeDrawingLineViewModel.SetAttributeValue(nameof(XAttributeNames.Thickness), Thickness.ToString());
           
            nodeDrawingLineViewModel.SetAttributeValue(nameof(XAttributeNames.ThicknessAdjustment), ThicknessAdjustment.ToString());
           
            nodeDrawingLineViewModel.SetAttributeValue(nameof(XAttributeNames.Dots), Dots.ToString());
           
            nodeDrawingLineViewModel.SetAttributeValue(nameof(XAttributeNames.Spaces), Spaces.ToString());
           
            nodeDrawingLineViewModel.SetAttributeValue(nameof(XAttributeNames.LineType), LineType.ToString());
           
            nodeDrawingLineViewModel.SetAttributeValue(nameof(XAttributeNames.SteppingPresetModeX), SteppingPresetModeX.ToString());
           
            nodeDrawingLineViewModel.SetAttributeValue(nameof(XAttributeNames.SteppingPresetModeY), SteppingPresetModeY.ToString());
           
            nodeDrawingLineViewModel.SetAttributeValue(nameof(XAttributeNames.SteppingPresetX), SteppingPresetX.ToString());
           
            nodeDrawingLineViewModel.SetAttributeValue(nameof(XAttributeNames.SteppingPresetY), SteppingPresetY.ToString());
           
            nodeDrawingLineViewModel.SetAttributeValue(nameof(XAttributeNames.IsEvenSteppingPresetX), IsEvenSteppingPresetX.ToString());
           
            nodeDrawingLineViewModel.SetAttributeValue(nameof(XAttributeNames.IsEvenSteppingPresetY), IsEvenSteppingPresetY.ToString());

            // Only the horizontal-first flag is written, because vertical-first is its negation.
            nodeDrawingLineViewModel.SetAttributeValue(nameof(XAttributeNames.IsFirstHorizontalThenVertical), IsFirstHorizontalThenVertical.ToString());          
           
            // Same project-kind test as in Load, so KwLayerMode is written exactly when a Load
            // under that project kind will require it.
            if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.PatternKw)
            {
                nodeDrawingLineViewModel.SetAttributeValue(nameof(XAttributeNames.KwLayerMode), KwLayerMode.ToString());
            }

            return nodeDrawingLineViewModel;
        }
        #endregion
        #region ISerializable<XElement>
        /// <summary>
        /// No local state: get and set pass the whole option element to and from the line option
        /// held in InterProcessData.
        /// </summary>
        protected override XElement OptionSerialize
        {
            
            get => InterProcessData.GetDrawingLineOptionV2();
            set => InterProcessData.SetDrawingLineOptionV2(value);
        }
        #endregion
        #endregion
    }
}
