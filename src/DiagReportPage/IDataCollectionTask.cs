/*
 * Exposes a collection task's name, status and file path as read-only values, and inherits the
 * PropertyChanged event.
 */
using System.ComponentModel;

namespace Galmezo.DiagReportPage
{
    using Galmezo.Common;

    internal interface IDataCollectionTask : INotifyPropertyChanged
    {
        string Name { get; }

        DataCollectionStatus Status { get; }

        string FilePath { get; }
    }
}
