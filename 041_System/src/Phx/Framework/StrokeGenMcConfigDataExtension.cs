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
    }
}
