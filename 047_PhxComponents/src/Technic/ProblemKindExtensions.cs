namespace Phx.Components.Technic
{
    internal static class ProblemKindExtensions
    {
        static int[] problemScore;

        internal static int[] ProblemScores
        {
            get 
            {
                if (problemScore == null)
                    Init();
                return problemScore;
            }
        }

        static void Init()
        {
            // One entry per 16-bit combination of flags; each score is the sum of its single-flag
            // scores, so ProblemKind values must stay below bit 16.
            problemScore = new int[1 << 16];
            // problemScore[(int)ProblemKind.Result_AK_Before_FF] = 1000; (other version)
            // problemScore[(int)ProblemKind.Result_IK4_BelowLimit] = 200; (other version)
            // problemScore[(int)ProblemKind.Result_IK4_AboveLimit] = 200; (other version)
            // problemScore[(int)ProblemKind.Result_AK_3HPosis] = 100; (other version)
            // problemScore[(int)ProblemKind.Result_FadingPosis] = 50; (other version)
            // problemScore[(int)ProblemKind.Result_Toluerance_Single] = 10; (other version)
            // Elevation problems score far above all others together, so any combination
            // containing one ranks worse than any combination without.
            // problemScore[(int)ProblemKind.Result_ElevationProblem] = 10000; (other version)
            // problemScore[(int)ProblemKind.Result_ElevationProblemCloseToZ] = 10000; (other version)
            // problemScore[(int)ProblemKind.Result_TBDinconsitent] = 1000; (other version)
            // problemScore[(int)ProblemKind.Result_SchjpinukProblem] = 5; (other version)
            // problemScore[(int)ProblemKind.Result_TolerancesAdded] = 2; (other version)
            // problemScore[(int)ProblemKind.OrderDetermindByHeight] = 1; (other version)
            // problemScore[(int)ProblemKind.Result_SplcingProblem] = 10; (other version)


            ProblemKind[] values = (ProblemKind[])Enum.GetValues(typeof(ProblemKind));
            int[] flagScore = (int[])problemScore.Clone();

            for (int i = 0; i < problemScore.Length; i++)
            {
                int totalScore = 0;
                foreach (ProblemKind flag in values)
                {
                    // Flags not given a score above add 0, and a zero flag value always matches
                    // but adds only its own entry.
                    if ((i & (int)flag) == (int)flag)
                        totalScore += flagScore[(int)flag];
                }
                problemScore[i] = totalScore;
            }
        }
    }
}
