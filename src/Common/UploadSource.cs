namespace Galmezo.Common
{
    /// <summary>
    /// Enum to define where this diags report has been uploaded from
    /// </summary>
    public enum UploadSource
    {
        /// <summary>
        /// Diags report has been uploaded from within diags page.
        /// </summary>
        DiagPage,

        /// <summary>
        /// Diags report has been uploaded from within feedback page
        /// </summary>
        FeedbackPage
    }
}
