using System.IO;

namespace CtxUtility
{
    /// <summary>
    /// Small stream helpers shared by the program.
    /// </summary>
    internal static class CtxUtils
    {
        /// <summary>
        /// Copies the rest of the input stream into the output stream.
        /// </summary>
        internal static void CopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[81920];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
        }
    }
}
