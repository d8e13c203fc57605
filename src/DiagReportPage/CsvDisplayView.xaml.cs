using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace Galmezo.DiagReportPage
{
    /// <summary>
    /// Interaction logic for CsvDisplayView.xaml
    /// </summary>
    public partial class CsvDisplayView : Window
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CsvDisplayView()
        {
            InitializeComponent();
            // The XAML bindings read Header and Data from this window. Both are plain properties
            // that raise no change notification, and callers set them after construction, so the
            // bindings get their source only once the window loads.
            this.Loaded += (sender, e) => this.DataContext = this;
        }

        /// <summary>
        /// Gets or sets the CSV file header
        /// </summary>
        public GridView Header { get; set; }

        /// <summary>
        /// Gets or sets the CSV data table
        /// </summary>
        public DataTable Data { get; set; }
    }
}
