/*
 * Line drawing tool that keeps the line's style and stepping options as properties that raise
 * change notifications, and turns its current settings into hit points through native helpers.
 * Each option has a matching default field. ResetOptions copies those defaults back through the
 * public setters, so every value that actually changes raises both its property-changed
 * notification and a drawing-specific change kind. CalculateHitPointsAlgorithm builds a wrapper
 * over this instance and has Drawing2Helper create the hit-point matrix from it and the base field
 * ade. It also caches the wrapper's info text, which GetScreenInfoText later returns.
 */
using System;
using Phx.Components.Business.Drawing;
using Phx.Components.Data;

namespace Phx.Components.Native.Drawing
{
    public class Drawing2Line : Drawing2, IDrawing2Line
    {
        /// <summary>
        /// Defaults that ResetOptions restores. Default_LineType, Default_ThicknessAdjustment and
        /// both stepping-mode defaults are never assigned, so they hold their enum's zero value.
        /// </summary>
        private int Default_Dots;

        private LineTypeKind Default_LineType;

        private int Default_Spaces;

        private Adjustment Default_ThicknessAdjustment;

        private int Default_Thickness;

        private ushort Default_SteppingPresetX;

        private ushort Default_SteppingPresetY;

        private SteppingPresetKind Default_SteppingPresetModeX;

        private SteppingPresetKind Default_SteppingPresetModeY;

        private bool Default_IsFirstHorizontalThenVertical;

        /// <summary>
        /// Current values behind the public properties. The constructor sets each one equal to its
        /// default, so a fresh instance already matches what ResetOptions would produce.
        /// </summary>
        private int dots;

        private LineTypeKind lineType;

        private int spaces;

        private Adjustment thicknessAdjustment;

        private int thickness;

        private ushort steppingPresetX;

        private ushort steppingPresetY;

        private SteppingPresetKind steppingPresetModeX;

        private SteppingPresetKind steppingPresetModeY;

        private bool isFirstHorizontalThenVertical;

        private Position<int>[] oldGraspers;

        private bool doRestoreLine;

        /// <summary>
        /// Text produced by the last hit-point calculation. It is empty until
        /// CalculateHitPointsAlgorithm has run.
        /// </summary>
        private string infoText;

        public virtual int Dots
        {
            get
            {
                return dots;
            }
            set
            {
                // Every option setter below follows this pattern. An equal value is ignored;
                // otherwise the field is stored first and only then are the property name and the
                // matching Drawing2PropertyKind raised, so listeners read the new value.
                if (this.dots != value)
                {
                    this.dots = value;
                    this.OnPropertyChanged("Dots");
                    base.FireDrawingPropertyChanged(Drawing2PropertyKind.Line_Dots);
                }
            }
        }

        public virtual LineTypeKind LineType
        {
            get
            {
                return lineType;
            }
            set
            {
                if (this.lineType != value)
                {
                    this.lineType = value;
                    this.OnPropertyChanged("LineType");
                    base.FireDrawingPropertyChanged(Drawing2PropertyKind.Line_LineType);
                }
            }
        }

        public virtual int Spaces
        {
            get
            {
                return spaces;
            }
            set
            {
                if (this.spaces != value)
                {
                    this.spaces = value;
                    this.OnPropertyChanged("Spaces");
                    base.FireDrawingPropertyChanged(Drawing2PropertyKind.Line_Spaces);
                }
            }
        }

        public virtual Adjustment ThicknessAdjustment
        {
            get
            {
                return thicknessAdjustment;
            }
            set
            {
                if (this.thicknessAdjustment != value)
                {
                    this.thicknessAdjustment = value;
                    this.OnPropertyChanged("ThicknessAdjustment");
                    base.FireDrawingPropertyChanged(Drawing2PropertyKind.Line_ThicknessAdjustment);
                }
            }
        }

        public virtual int Thickness
        {
            get
            {
                return thickness;
            }
            set
            {
                if (this.thickness != value)
                {
                    this.thickness = value;
                    this.OnPropertyChanged("Thickness");
                    base.FireDrawingPropertyChanged(Drawing2PropertyKind.Line_Thickness);
                }
            }
        }

        public virtual SteppingPresetKind SteppingPresetModeX
        {
            get
            {
                return steppingPresetModeX;
            }
            set
            {
                if (this.steppingPresetModeX != value)
                {
                    this.steppingPresetModeX = value;
                    this.OnPropertyChanged("SteppingPresetModeX");
                    base.FireDrawingPropertyChanged(Drawing2PropertyKind.Line_SteppingPresetModeX);
                }
            }
        }

        public virtual SteppingPresetKind SteppingPresetModeY
        {
            get
            {
                return steppingPresetModeY;
            }
            set
            {
                if (this.steppingPresetModeY != value)
                {
                    this.steppingPresetModeY = value;
                    this.OnPropertyChanged("SteppingPresetModeY");
                    base.FireDrawingPropertyChanged(Drawing2PropertyKind.Line_SteppingPresetModeY);
                }
            }
        }

        public virtual ushort SteppingPresetX
        {
            get
            {
                return steppingPresetX;
            }
            set
            {
                // There is no range check, so any ushort, including 0, is accepted as a stepping
                // preset.
                if (this.steppingPresetX != value)
                {
                    this.steppingPresetX = value;
                    this.OnPropertyChanged("SteppingPresetX");
                    base.FireDrawingPropertyChanged(Drawing2PropertyKind.Line_SteppingPresetX);
                }
            }
        }

        public virtual ushort SteppingPresetY
        {
            get
            {
                return steppingPresetY;
            }
            set
            {
                if (this.steppingPresetY != value)
                {
                    this.steppingPresetY = value;
                    this.OnPropertyChanged("SteppingPresetY");
                    base.FireDrawingPropertyChanged(Drawing2PropertyKind.Line_SteppingPresetY);
                }
            }
        }

        public virtual bool IsFirstHorizontalThenVertical
        {
            get
            {
                return isFirstHorizontalThenVertical;
            }
            set
            {
                if (this.isFirstHorizontalThenVertical != value)
                {
                    this.isFirstHorizontalThenVertical = value;
                    this.OnPropertyChanged("IsFirstHorizontalThenVertical");
                    base.FireDrawingPropertyChanged(Drawing2PropertyKind.Line_SteppingPreset_IsFirstHorizontalThenVertical);
                }
            }
        }

        /// <summary>
        /// Fixed at two graspers, which matches the two-slot oldGraspers array created in the
        /// constructor.
        /// </summary>
        public override int MaxGraspers
        {
            get
            {
                return 2;
            }
        }

        public override bool HasFixedNumberOfGraspers
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Defaults: one dot, no spaces, thickness 1, stepping 1 by 1, horizontal before vertical;
        /// line type, thickness adjustment and stepping modes keep their first members.
        /// </summary>
        public Drawing2Line()
            : base(DrawingToolKind.Line)
        {
            Default_Dots = 1;
            // Default_LineType = LineTypeKind.SOLID; (other version: LineTypeKind holds no SOLID)
            Default_Spaces = 0;
            // Default_ThicknessAdjustment = Adjustment.LEFT; (other version: Adjustment holds no LEFT)
            Default_Thickness = 1;
            Default_SteppingPresetX = 1;
            Default_SteppingPresetY = 1;
            // Default_SteppingPresetModeX = SteppingPresetKind.ROW; (other version: SteppingPresetKind holds no ROW)
            // Default_SteppingPresetModeY = SteppingPresetKind.ROW; (other version: SteppingPresetKind holds no ROW)
            Default_IsFirstHorizontalThenVertical = true;
            dots = 1;
            // lineType = LineTypeKind.SOLID; (other version: LineTypeKind holds no SOLID)
            spaces = 0;
            // thicknessAdjustment = Adjustment.LEFT; (other version: Adjustment holds no LEFT)
            thickness = 1;
            steppingPresetX = 1;
            steppingPresetY = 1;
            // steppingPresetModeX = SteppingPresetKind.ROW; (other version: SteppingPresetKind holds no ROW)
            // steppingPresetModeY = SteppingPresetKind.ROW; (other version: SteppingPresetKind holds no ROW)
            isFirstHorizontalThenVertical = true;
            oldGraspers = new Position<int>[2];
            doRestoreLine = false;
            infoText = string.Empty;
        }

        public override void ResetOptions()
        {
            // Defaults are written through the properties, so only options that differ from their
            // default raise notifications. BeginInit and EndInit from the base class bracket the
            // whole batch.
            BeginInit();
            Dots = Default_Dots;
            LineType = Default_LineType;
            Spaces = Default_Spaces;
            ThicknessAdjustment = Default_ThicknessAdjustment;
            Thickness = Default_Thickness;
            SteppingPresetX = Default_SteppingPresetX;
            SteppingPresetY = Default_SteppingPresetY;
            SteppingPresetModeX = Default_SteppingPresetModeX;
            SteppingPresetModeY = Default_SteppingPresetModeY;
            IsFirstHorizontalThenVertical = Default_IsFirstHorizontalThenVertical;
            EndInit();
        }

        public unsafe virtual string GetScreenInfoText()
        {
            // Returns the text cached by the latest CalculateHitPointsAlgorithm run rather than
            // computing it anew. Before any run it is the empty string set in the constructor.
            return infoText;
        }

        protected unsafe override void CalculateHitPointsAlgorithm()
        {
            // The wrapper is initialized from this instance, so the matrix reflects the property
            // values as they are at the moment of the call.
            Drawing2Wrapper drawing2Wrapper = new Drawing2Wrapper();
            drawing2Wrapper.Init(this);

            CloudOfPointsInformation CloudOfPoints = cloudOfPoints;
            CloudOfPoints.HitPoints = Drawing2Helper.CreateHitPointMatrix(drawing2Wrapper, ade);
            // Read after the matrix has been created, so the text belongs to this calculation.
            infoText = drawing2Wrapper.GetInfotext();
            InitKwLayerInMatrix(cloudOfPoints.HitPoints);

            // Keeps this instance reachable until this point, so the garbage collector cannot
            // reclaim it while the wrapper and helper calls above are still running.
            GC.KeepAlive(this);
        }
    }
}
