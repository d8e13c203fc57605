using System.Windows;

namespace Galmezo.Common
{
    /// <summary>
    /// Warns that the report package will be sent to the upload service. ShowDialog returns true
    /// when the user goes on.
    /// </summary>
    internal partial class UploadWarning : Window
    {
        /// <summary>
        /// Constructs the warning for the package at the given path.
        /// </summary>
        public UploadWarning(string packagePath)
        {
            InitializeComponent();
            this.DataContext = this;
            this.Message = string.Format("The report package {0} will be sent to the upload service. Do you want to continue?", packagePath);
            this.DoNotShowAgain = StaticMethods.GalmezoConfig.NoShowUploadWarning;
            this.ContinueCommand = new RelayCommand(Continue, true);
        }

        /// <summary>
        /// Gets the warning text
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Gets or sets the "do not show this again" choice
        /// </summary>
        public bool DoNotShowAgain { get; set; }

        /// <summary>
        /// Gets the command associated with the "Continue" button click event
        /// </summary>
        public RelayCommand ContinueCommand { get; private set; }

        /// <summary>
        /// Continue button's callback: keeps the choice in the settings and closes the dialog.
        /// </summary>
        private void Continue()
        {
            StaticMethods.GalmezoConfig.NoShowUploadWarning = DoNotShowAgain;
            StaticMethods.GalmezoConfig.SaveSettings();
            DialogResult = true;
        }
    }
}
