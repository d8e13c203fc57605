using System;
using System.Windows;

namespace Galmezo.Common
{
    /// <summary>
    /// Interaction logic for MessageDialogWindow.xaml
    /// </summary>
    internal partial class MessageDialogWindow : Window
    {
        /// <summary>
        /// The message type enumeration
        /// </summary>
        public enum MessageTypeEnum
        {
            /// <summary>
            /// Information message
            /// </summary>
            INFO,
            /// <summary>
            /// Warning message
            /// </summary>
            WARNING,
            /// <summary>
            /// Error message
            /// </summary>
            ERROR
        }

        /// <summary>
        /// Constructs a MessageDialogWindow instance.
        /// </summary>
        /// <param name="theTitle">The window title</param>
        /// <param name="theMessage">The message to display</param>
        /// <param name="theType">The message type (default: INFO)</param>
        /// <param name="theConfirmLabel">The label on the confirm button (optional,
        /// default: 'Ok')</param>
        /// <param name="theCancelLabel">The label on the cancel button (optional,
        /// default: 'Cancel')</param>
        public MessageDialogWindow(
            String theTitle,
            String theMessage,
            MessageTypeEnum theType=MessageTypeEnum.INFO,
            String theConfirmLabel=null,
            String theCancelLabel=null)
        {
            InitializeComponent();
            // The XAML bindings resolve against this window's own properties, such as Message,
            // MessageType, the labels and the commands.
            this.DataContext = this;
            this.Title = theTitle;
            this.MessageType = theType;
            this.Message = theMessage;
            // Ok button is always enabled
            this.ConfirmCommand = new RelayCommand(Confirm, true);
            // A null or empty label falls back to "Ok", so the confirm button never shows blank
            // text.
            this.ConfirmLabel = (String.IsNullOrEmpty(theConfirmLabel)) ? "Ok" : theConfirmLabel;

            // Only warnings get a cancel command and label. For INFO and ERROR messages both stay
            // null.
            if (this.MessageType == MessageTypeEnum.WARNING)
            {
                // setup cancel button
                this.CancelCommand = new RelayCommand(Cancel, true);
                // A null or empty label falls back to "Cancel".
                this.CancelLabel = (String.IsNullOrEmpty(theCancelLabel)) ? "Cancel" : theCancelLabel;
            }
        }

        /// <summary>
        /// Gets the command associated with the "Cancel" button click event
        /// </summary>
        public RelayCommand CancelCommand { get; private set; }

        /// <summary>
        /// Cancel button's callback.
        /// </summary>
        private void Cancel()
        {
            // Setting DialogResult closes the window and makes ShowDialog return false. It is
            // valid only when the window was opened with ShowDialog.
            DialogResult = false;
        }

        /// <summary>
        /// Gets the command associated with the "Ok" button click event
        /// </summary>
        public RelayCommand ConfirmCommand { get; private set; }

        /// <summary>
        /// Confirm button's callback.
        /// </summary>
        private void Confirm()
        {
            // Setting DialogResult closes the window and makes ShowDialog return true.
            DialogResult = true;
        }

        /// <summary>
        /// Gets the cancel label
        /// </summary>
        public String CancelLabel { get; private set; }

        /// <summary>
        /// Gets the confirm label
        /// </summary>
        public String ConfirmLabel { get; private set; }

        /// <summary>
        /// Gets the message
        /// </summary>
        public String Message { get; private set; }

        /// <summary>
        /// Gets the message type
        /// </summary>
        public MessageTypeEnum MessageType { get; private set; }
    }
}
