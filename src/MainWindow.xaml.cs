using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Galmezo.Common;
using Galmezo.DiagReportPage;
using Galmezo.InsightService;
using Microsoft.Win32;

namespace Galmezo
{
    /// <summary>
    /// Shows the system information, as text or as a table, and uploads a report package.
    /// </summary>
    internal partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            this.DataContext = this;
            this.EnvironmentInfo = StaticMethods.GetEnvironmentInfo();
            this.ShowTableCommand = new RelayCommand(ShowTable, true);
            this.UploadCommand = new RelayCommand(Upload, true);
        }

        /// <summary>
        /// Gets the system information as text
        /// </summary>
        public string EnvironmentInfo { get; private set; }

        public RelayCommand ShowTableCommand { get; private set; }

        public RelayCommand UploadCommand { get; private set; }

        /// <summary>
        /// Opens the system information as a table: the columns from the CSV's first line, a row
        /// for each line after it.
        /// </summary>
        private void ShowTable()
        {
            string csv = StaticMethods.GetEnvironmentInfo("csv") ?? string.Empty;
            string[] lines = csv.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            GridView header = new GridView();
            DataTable data = new DataTable();
            for (int i = 0; i < lines.Length; i++)
            {
                List<string> fields = ParseCsvLine(lines[i]);
                if (i == 0)
                {
                    foreach (string field in fields)
                    {
                        data.Columns.Add(field);
                        header.Columns.Add(new GridViewColumn { Header = field, DisplayMemberBinding = new Binding("[" + field + "]") });
                    }
                }
                else
                {
                    data.Rows.Add(fields.GetRange(0, Math.Min(fields.Count, data.Columns.Count)).ToArray());
                }
            }

            CsvDisplayView view = new CsvDisplayView { Owner = this, Title = "System information", Header = header, Data = data };
            view.ShowDialog();
        }

        /// <summary>
        /// The fields of one CSV line; a quoted field may hold commas, and "" stands for a quote.
        /// </summary>
        private static List<string> ParseCsvLine(string line)
        {
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool bQuoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '"' && bQuoted && i + 1 < line.Length && line[i + 1] == '"')
                    field.Append(line[++i]);
                else if (line[i] == '"')
                    bQuoted = !bQuoted;
                else if (line[i] == ',' && !bQuoted)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                    field.Append(line[i]);
            }

            fields.Add(field.ToString());
            return fields;
        }

        /// <summary>
        /// Lets the user pick a report package, uploads it and shows the outcome.
        /// </summary>
        private void Upload()
        {
            OpenFileDialog dialog = new OpenFileDialog { Title = "Choose a report package" };
            if (dialog.ShowDialog(this) == true)
            {
                UploadAuthUI.UploadStatus status = StaticMethods.UploadPackage(dialog.FileName, UploadSource.DiagPage);
                MessageDialogWindow w = new MessageDialogWindow("Upload", string.Format("Upload of {0}: {1}", Path.GetFileName(dialog.FileName), status))
                {
                    Owner = this
                };
                w.ShowDialog();
            }
        }
    }
}
