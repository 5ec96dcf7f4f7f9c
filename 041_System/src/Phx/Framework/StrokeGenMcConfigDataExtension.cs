namespace Phx.Framework
{
    public class StrokeGenMcConfigDataExtension
    {
        public StrokeGenMcConfigDataExtension() { 
        }
        /// <summary>
        /// Takes the array but does nothing with it.
        /// </summary>
        public void Configure(double[] ar)
        {
        }

        /// <summary>
        /// Fills the offset (in inches, the unit of the system distance) of each usable knitting
        /// system from the middle of the carriage: the systems stand one system distance apart,
        /// so with two systems the first one has a negative offset. On an asynchronous tandem the
        /// systems of the second carriage half follow at the tandem system distance, or farther
        /// where the coupling is wider than the first half and that distance need. Entries past
        /// the usable systems stay 0.
        /// </summary>
        public void InitKnitSystemOffset(double[] knitSystemOffset, double sysDistance, int tandemSysDistance, int maxUsableKnitSys, bool isAsyncTandem, double couplingWidth, bool isTandemEnabled)
        {
            int count = System.Math.Min(maxUsableKnitSys, knitSystemOffset.Length);
            if (count <= 0)
            {
                return;
            }

            int half = count / 2;
            double position = 0d;
            for (int i = 0; i < count; i++)
            {
                if (i > 0)
                {
                    if (isTandemEnabled && isAsyncTandem && half > 0 && i == half)
                    {
                        position += System.Math.Max(tandemSysDistance, couplingWidth - (half - 1) * sysDistance);
                    }
                    else
                    {
                        position += sysDistance;
                    }
                }

                knitSystemOffset[i] = position;
            }

            double middle = position / 2d;
            for (int i = 0; i < count; i++)
            {
                knitSystemOffset[i] -= middle;
            }
        }
    }
}
