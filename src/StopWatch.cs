namespace StopWatch
{
    //
    // Counts the seconds from Start(). Stop() takes the time without ending the count, so
    // Elapsed is the seconds from Start() to the latest Stop().
    //
    public class Stopwatch
    {
        private long StartTicks;
        private long StopTicks;

        public void Start()
        {
            StartTicks = System.Diagnostics.Stopwatch.GetTimestamp();
            StopTicks  = StartTicks;
        }

        public void Stop()
        {
            StopTicks = System.Diagnostics.Stopwatch.GetTimestamp();
        }

        //########## Elapsed #####################
        public double Elapsed
        {
            get
            {
                double outval = (double)(StopTicks - StartTicks) / System.Diagnostics.Stopwatch.Frequency;
                return outval;
            }
        }
    }
}
