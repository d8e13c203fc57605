/*
 * Lists each state a data collection task can report as its Status.
 */
using System.Windows;
using Galmezo.Common;

namespace Galmezo.DiagReportPage
{
    public enum DataCollectionStatus
    {
        NOT_STARTED,
        IN_PROGRESS,
        COMPLETED,
        FAILED,
        EXCLUDED,
        NOT_FOUND,
    }
}
