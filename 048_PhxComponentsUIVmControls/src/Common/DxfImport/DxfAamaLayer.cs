namespace Phx.Components.UI.VmControls.Common.DxfImport
{
    /// <summary>
    /// AAMA file layers representation
    /// </summary>
    public enum DxfAamaLayer : ushort
    {
        /// <summary>
        /// Undefined layer
        /// </summary>
        Current = 0,

        /// <summary>
        /// Boundary lines containing exterior boundary, grade lines and the SAM boundary.
        /// </summary>
        BoundaryLines = 1,

        /// <summary>
        /// Turn points contains portion of text, which identify the points on the exterior boundary to be identified.
        /// </summary>
        TurnPoints = 2,

        /// <summary>
        /// Curve points contains marks along an arc dividing it into specified increments of degrees.
        /// </summary>
        CurvePoints = 3,

        /// <summary>
        /// Notches contains the information accompanied with a character or group of characters of letters, numbers or symbols to designate specific points.
        /// </summary>
        Notches = 4,

        /// <summary>
        /// Grade reference lines contains any reference line drawn in addition to the exterior of the component layers.
        /// </summary>
        GradeReferenceLines = 5,

        /// <summary>
        /// Mirror line contains a description of the part.
        /// </summary>
        MirrorLine = 6,

        /// <summary>
        /// Grain line contains a line connecting two points and segmented with space separating the centers of the points representing the optimum locations where lines can be drawn parallel to.
        /// </summary>
        GrainLine = 7,

        /// <summary>
        /// Internal line contains the information accompanied with, which helps put the component.
        /// </summary>
        InternalLine = 8,

        /// <summary>
        /// Strip reference lines contains the information accompanied with the production reference mark in the middle of the component that allows it to be put in a marker.
        /// </summary>
        StripReferenceLines = 9,

        /// <summary>
        /// Plaid reference lines layer contains a central reference used to locate matched plaid marks.
        /// </summary>
        PlaidReferenceLines = 10,

        /// <summary>
        /// Internal cut outs contains the information accompanied with the shape in the middle that the grade reference line can bond to.
        /// </summary>
        InternalCutOuts = 11,

        /// <summary>
        /// Cutter instructions layer contains the text, which defines the construction or characteristics of the part and serves as a label to be inserted or enlarged.
        /// </summary>
        CutterInstructions = 12,

        /// <summary>
        /// Drill holes contains the information which defines the internal marks for the component.
        /// </summary>
        DrillHoles = 13,

        /// <summary>
        /// Sewing lines contains a line indicating the sewing pattern.
        /// </summary>
        SewLine = 14,

        /// <summary>
        /// Measurement layer contains the measurement line, which places an object within the boundaries of the measurement marks.
        /// </summary>
        MeasurementLines = 15,

        /// <summary>
        /// Text layer
        /// </summary>
        Text = 19,

        /// <summary>
        /// Undefined entity layer
        /// </summary>
        OtherLayer = 20
    }
}
