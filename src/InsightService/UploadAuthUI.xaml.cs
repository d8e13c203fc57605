using System;
using System.Net;
using System.Windows;
using Galmezo.Common;
using Logging;

namespace Galmezo.InsightService
{
    /// <summary>
    /// Asks for the user's sign-in to the upload service and sends the report package there. The
    /// outcome is shown and kept in StatusIcon.
    /// </summary>
    internal partial class UploadAuthUI : Window
    {
        /// <summary>
        /// The states an upload goes through
        /// </summary>
        public enum UploadStatus
        {
            NOTSTARTED,
            UPLOADING,
            SUCCEEDED,
            FAILED
        }

        private readonly string mPackagePath;
        private readonly UploadSource mSource;

        /// <summary>
        /// Constructs the dialog for the package at the given path, uploaded from the given page.
        /// </summary>
        public UploadAuthUI(string packagePath, UploadSource source)
        {
            InitializeComponent();
            this.DataContext = this;
            mPackagePath = packagePath;
            mSource = source;
            this.StatusIcon = UploadStatus.NOTSTARTED;
            this.UploadCommand = new RelayCommand(Upload, true);
        }

        /// <summary>
        /// Gets the outcome of the upload; NOTSTARTED until the user sends the package
        /// </summary>
        public UploadStatus StatusIcon { get; private set; }

        /// <summary>
        /// Gets or sets the user name to sign in with
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets the command associated with the "Upload" button click event
        /// </summary>
        public RelayCommand UploadCommand { get; private set; }

        /// <summary>
        /// Upload button's callback: sends the package with the sign-in and the source page, then
        /// shows the outcome and closes.
        /// </summary>
        private async void Upload()
        {
            StatusIcon = UploadStatus.UPLOADING;
            IsEnabled = false;
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Credentials = new NetworkCredential(UserName, PasswordInput.Password);
                    client.QueryString["source"] = mSource == UploadSource.FeedbackPage ? GalmezoConstants.FeedbackPageSource : GalmezoConstants.DiagnosticsPageSource;
                    await client.UploadFileTaskAsync(GalmezoConstants.UploadServiceAddress, mPackagePath);
                }

                StatusIcon = UploadStatus.SUCCEEDED;
            }
            catch (Exception ex)
            {
                IncidentLog.AddException(nameof(Upload), ex);
                StatusIcon = UploadStatus.FAILED;
            }

            bool bSucceeded = StatusIcon == UploadStatus.SUCCEEDED;
            MessageDialogWindow w = new MessageDialogWindow(
                            "Upload",
                            bSucceeded ? "The report package was uploaded." : "The report package could not be uploaded. More information can be found in the logs.",
                            bSucceeded ? MessageDialogWindow.MessageTypeEnum.INFO : MessageDialogWindow.MessageTypeEnum.ERROR)
                            {
                                Owner = this
                            };
            w.ShowDialog();
            DialogResult = bSucceeded;
        }
    }
}
