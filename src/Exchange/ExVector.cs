namespace Exchange.Export
{
    /// <summary>
    /// A position: altitude in metres, latitude and longitude in degrees.
    /// </summary>
    public class ExVector
    {
        public double Alt { get; set; }

        public double Lat { get; set; }

        public double Lon { get; set; }
    }
}
