// Stand-in for the host application: file helpers.
using System;
using System.IO;

namespace Velroren.Welnenex.Aqualego.Tools
{
    public static class FileOperations
    {
        /// <summary>
        /// Deletes the file; a failure is reported as an ApplicationException with the given message.
        /// </summary>
        public static void SafeDeleteFile(string path, string message)
        {
            try
            {
                File.Delete(path);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(message, ex);
            }
        }
    }
}
