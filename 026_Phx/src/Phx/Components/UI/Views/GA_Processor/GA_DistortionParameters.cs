namespace Phx.Components.UI.Views.GA_Processor
{
    /// <summary>
    /// Settings for the relaxation solver. Init leaves several fields unchanged, including
    /// XFixedOnTopRow, AverageForceNormAfterLastIteration and the three LineByLine algorithm
    /// values.
    /// </summary>
    public class GA_DistortionParameters
    {
        public enum Algorithm
        {
            AlgorithmIterateTime,
            AlgorithmLineByLine,
            AlgorithmLineByLine1,
            AlgorithmLineByLine2
        }

        public float StepSizePercent;
        public float TorsionFocePercent;
        public float DistributionforceFactorPercent;
        public bool ContractingSprings;
        public bool ExpandingSprings;
        public bool TorsionSprings;
        public bool CollisionForces;
        public bool TransferYarn;
        public bool XFixed; // max. force along zero line of yarn position (yc) with value 0 only allowed
        public bool YFixed; // max. force along zero line of anelation (ua) with value 0 only allowed
        public bool XFixedOnTopRow; // all beginning points of a row are fixed as points on the support

        public int MinRow;
        public int MaxRow;
        public int MaxCalculationTime;
        public float MaxForceNormAfterLastIteration;
        public float AverageForceNormAfterLastIteration;
        public bool UseNewForceCalculation;
        public Algorithm RelaxationAlgorithm;
        public GA_GridPoint PointWithProblematicForce;
        public float MaxRemainingNormOfForce;

        public void Init()
        {
            StepSizePercent = 10;
            TorsionFocePercent = 10;
            DistributionforceFactorPercent = 100;
            ContractingSprings = true;
            ExpandingSprings = true;
            TorsionSprings = true;
            CollisionForces = true;
            TransferYarn = true;
            XFixed = false;
            YFixed = false;
            // int.MinValue gives no lower bound, so only MaxRow limits the default row range.
            MinRow = int.MinValue;
            MaxRow = 20;
            // Time limit for a run; its unit is not set here.
            MaxCalculationTime = 60;
            RelaxationAlgorithm = Algorithm.AlgorithmIterateTime;
            // Init zeroes this result but not AverageForceNormAfterLastIteration, so the average
            // from the last run survives a reset.
            MaxForceNormAfterLastIteration = 0;
            UseNewForceCalculation = true;
            PointWithProblematicForce = null;
            // MaxRemainingNormOfForce is a threshold, not a result, so Init sets it to 0.05 rather
            // than clearing it.
            MaxRemainingNormOfForce = 0.05f;
        }
    }
}
