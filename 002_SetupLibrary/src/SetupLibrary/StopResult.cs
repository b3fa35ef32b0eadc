namespace SetupLibrary
{
    // Note : Stop App Result
    public class StopResult
    {
        /// <summary>
        /// Initializes a new instance of the StopResult class.
        /// </summary>
        public StopResult()
        {
            this.Close = 0;
            this.Kill = 0;
            this.Fail = 0;
        }

        public int Close { get; set; }
        public int Kill { get; set; }
        public int Fail { get; set; }

        /// <summary>
        /// Counters start at zero; ToString gives e.g. "Close: 1, Kill: 0, Fail: 2".
        /// </summary>
        public override string ToString()
        {
            return $"Close: {Close}, Kill: {Kill}, Fail: {Fail}";
        }
    }
}
