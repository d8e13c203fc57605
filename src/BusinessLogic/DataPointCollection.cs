using Galmezo.DiagReportPage;

namespace Galmezo.BusinessLogic
{
    /// <summary>
    /// One collected data point, as listed in the packing list.
    /// </summary>
    internal class DataPointCollection
    {
        internal string DataPath { get; set; }

        internal DataCollectionStatus Status { get; set; }

        internal string ErrorMsg { get; set; }

        /// <summary>
        /// Time the collection took, in milliseconds.
        /// </summary>
        internal long Duration { get; set; }
    }
}
