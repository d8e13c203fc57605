/*
 * Makes a receiver look installed: the constructor saves a dynamic assembly with the requested
 * file version into a fresh temp folder, then points the receiver registry key's install folder
 * value at that folder. Dispose deletes the registry key tree and then the folder, so the receiver
 * is recorded only for the lifetime of a using block.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Galmezo.BusinessLogic;
using Microsoft.Win32;

namespace Galmezo.Tests
{
    /// <summary>
    /// Records a receiver in the registry, as its setup would: a program with the given file version
    /// in an install folder. Dispose removes both.
    /// </summary>
    internal sealed class InstalledReceiver : IDisposable
    {
        /// <summary>
        /// A random name under the temp path gives each instance its own install folder.
        /// </summary>
        private readonly string mInstallFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        internal InstalledReceiver(string fileVersion)
        {
            Directory.CreateDirectory(mInstallFolder);
            AssemblyBuilder builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Receiver"), AssemblyBuilderAccess.Save, mInstallFolder);
            builder.SetCustomAttribute(new CustomAttributeBuilder(typeof(AssemblyFileVersionAttribute).GetConstructor(new[] { typeof(string) }), new object[] { fileVersion }));
            builder.DefineDynamicModule("Receiver", ReceiverInfo.ReceiverExe);
            // This builds a Win32 version resource from the assembly attributes, so the file
            // version set above can be read from the saved file itself.
            builder.DefineVersionInfoResource();
            // The file is saved under the receiver executable name, inside the folder passed to
            // DefineDynamicAssembly.
            builder.Save(ReceiverInfo.ReceiverExe);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ReceiverInfo.ReceiverRegistryKey))
            {
                key.SetValue(ReceiverInfo.InstallFolderRegistryValue, mInstallFolder);
            }
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(ReceiverInfo.ReceiverRegistryKey, false);
            // The folder is deleted recursively, including the saved executable.
            Directory.Delete(mInstallFolder, true);
        }
    }
}
