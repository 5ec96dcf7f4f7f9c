using Phx.Components.Infrastructure.Win32Helper;
using Phx.Components.UI.Views.GA_Processor;
using System;
using static Phx.Components.UI.Views.GA_Processor.GA_DistortionParameters;

namespace Phx.Components.UI.Views;

/// <summary>
/// This class can distroth the geometry of a pattern to get a better balanced geometry, in regard to distortion.
/// It is using a simulated static mechanical system of points and lines, that will reorder themself in the first calculation phase.
/// After the reordering, the stitches will be distorted and transportet in an ordergrid.
/// This class is the Controller class of the FabricView application.
/// </summary>
public class DistortionProcessor
{
    private GA_PatternData pattern;                         //GeometryAlgorithmus PatternData
    private GA_DistortionParameters distParams;             //PatternDistortion settings
    private GA_DisplayParameters dispParams;                //Display settings
    private GA_Distortions distortions;                     //Disstortion
    private GA_OrderGrid grid;                              //OrderGrid

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="pat">Patterndata</param>
    /// <param name="distortionParams">Pattern distortion settings</param>
    /// <param name="dispParams">Display settings</param>
    public DistortionProcessor(GA_PatternData pat, ref GA_DistortionParameters distortionParams, ref GA_DisplayParameters dispParams)
    {
        this.pattern = pat;
        this.distParams = distortionParams;
        this.dispParams = dispParams;

        this.NumRows = pattern.Converter.NumRows;
        // The grid gets at least one row more than the converter and ten rows beyond the highest
        // destination row, plus twenty extra columns, so stitches moved in the grid keep room past
        // the pattern's edges.
        int numGridRows = Math.Max((int)pattern.Converter.maxDestRow + 10, pattern.Converter.NumRows +1);
        this.grid = new GA_OrderGrid(numGridRows, pattern.Converter.NumCols + 20, pattern.Converter.NumBeds);
        // Points and lines must be in the grid before GA_Distortions is built on it.
        grid.CopyPointsAndLinesFromConverter(pattern.Converter);
        this.distortions = new GA_Distortions(pat.Converter, grid);
        this.IsReady = false;
        this.DoAbort = false;
    }

    /// <summary>
    /// Execute the GEO-distortion and the transfer to the Ordergrid
    /// </summary>
    /// <param name="mon">Phoenix statemonitor to display progress</param>
    public void Process(GA_ProgressMonitor mon)
    {
        mon.ProcessingRow = 0;
        if (distParams.RelaxationAlgorithm == Algorithm.AlgorithmIterateTime)
        {
            ProcessIterationTime(mon);
        }
        else if (distParams.RelaxationAlgorithm == Algorithm.AlgorithmLineByLine)
        {
            ProcessLineByLine(mon);
        }

        // Set even when aborted, or when neither algorithm matches and nothing was calculated.
        IsReady = true;
    }

    /// <summary>
    /// Execute the calculation times XFixed and in the sequel YFixed
    /// </summary>
    /// <param name="mon"></param>
    public void ProcessIterationTime(GA_ProgressMonitor mon)
    {
        mon.MaxRows = distParams.MaxCalculationTime;

        Win32Kernel32.QueryPerformanceFrequency(out long frequency);
        Win32Kernel32.QueryPerformanceCounter(out long tickStart);

        // Global Relaxation XFixed YFixed: 
        distParams.XFixed = true;
        // One step with both axes fixed settles the system before the free steps start.
        distParams.YFixed = true;
        distortions.ExecuteRelaxationStep(ref distParams);

        // Global Relaxation dynamic: 
        distParams.XFixed = false;
        distParams.YFixed = false;
        double diff;
        do
        {
            distortions.ExecuteRelaxationStep(ref distParams);
            Win32Kernel32.QueryPerformanceCounter(out long tickNow);
            // Ticks are scaled to microseconds and then to seconds, so diff and MaxCalculationTime
            // are both in seconds; for example, 25,000,000 ticks at 10,000,000 per second gives
            // 2.5.
            diff = (tickNow - tickStart) * 1000000L / frequency / 1000000.0;
            // Progress counts whole elapsed seconds against MaxRows, which holds the time limit.
            mon.ProcessingRow = (int)diff;
        }
        while (!DoAbort && diff < distParams.MaxCalculationTime);
        distortions.ExecuteMoveInGrid(ref distParams, ref dispParams);

        // Calculate base control points
        pattern.Converter.CalculateBaseControlPoints(null, 0, pattern.Converter.NumRows - 1, this.dispParams.LoopWidth);  //:2.6
    }

    /// <summary>
    /// Execute the calculation reordering line by line. The grid rows are calculated in the second phase to achieve optimized distortion of the result point grid
    /// </summary>
    /// <param name="mon"></param>
    public void ProcessLineByLine(GA_ProgressMonitor mon)
    {
        int maxChangedRow = pattern.Converter.HighestTagnumber;
        // The extra 100 covers the fixed 100 adaptive steps that follow, so progress reaches
        // MaxRows at the end.
        mon.MaxRows = maxChangedRow + 100;
        distortions.ActiveRow = -1;
        // At most HighestTagnumber + 1 passes; the loop stops early once no further relaxation is
        // reported or an abort is requested.
        for (int algStep = 0; algStep <= maxChangedRow; algStep++)
        {
            bool newReleaxationNeeded = distortions.CalculateGlobalRelaxation(distParams);
            mon.ProcessingRow = algStep;
            if (newReleaxationNeeded == false || this.DoAbort) break;
        }

        // Relaxation with stabilization:
        distParams.XFixed = true;
        distParams.YFixed = true;
        distortions.ExecuteRelaxationStep(ref distParams);

        // Relaxation without stabilization:
        distParams.XFixed = false;
        distParams.YFixed = false;
        // These settings stay in distParams after this call and are not restored.
        distParams.XFixedOnTopRow = false;
        distParams.StepSizePercent = 10;
        // Exactly 100 adaptive steps unless aborted; an abort still runs the move in the grid and
        // the control point calculation.
        for (int i = 0; i < 100; i++)
        {
            mon.ProcessingRow = maxChangedRow + i;
            if (this.DoAbort) break;
            distortions.ExecuteRelaxationStepWithAdaptiveStepSize(ref distParams);
        }

        mon.ActivePhase = GA_ProgressMonitor.Phase.MoveControlPoints;
        distortions.ExecuteMoveInGrid(ref distParams, ref dispParams);
        mon.ActivePhase = GA_ProgressMonitor.Phase.Calculate_Base_Control_Points;
        pattern.Converter.CalculateBaseControlPoints(null, 0, pattern.Converter.NumRows - 1, this.dispParams.LoopWidth);   //:2.6
    }

    #region "Processor access"
    /// <summary>
    /// Number of rows
    /// </summary>
    public int NumRows
    {
        get;
        set;
    }

    /// <summary>
    /// This Procerty is set after the distortion proccce is ready
    /// </summary>
    public bool IsReady
    {
        get;
        set;
    }

    /// <summary>
    /// up calling class can set this property to stop the distortion calculation
    /// </summary>
    public bool DoAbort
    {
        get;
        set;
    }
    #endregion
}
