using System;
using System.IO;
using System.Net;

namespace ftpservertransfer
{
    public static class WebRequestput
    {
        /// <summary>
        /// Uploads the file under <paramref name="tcServerfilename"/> to the file server whose address the
        /// ENTERPRISE_FILESERVER_URL setting gives (a file:// folder on a machine without one). gcErrormessage
        /// starts with "OK" on success, else it holds the reason.
        /// </summary>
        public static void Serverfileupload(string tcFolder, string tcFilename, string tcServerfilename, Ldcommon.ldclasslibrary loLdcommon)
        {
            try
            {
                string lcServer = Environment.GetEnvironmentVariable("ENTERPRISE_FILESERVER_URL");
                if (string.IsNullOrEmpty(lcServer))
                {
                    loLdcommon.gcErrormessage = "File server address is not set (ENTERPRISE_FILESERVER_URL).";
                    return;
                }
                WebRequest loRequest = WebRequest.Create(lcServer.TrimEnd('/') + "/" + tcFolder + (tcFolder == "" ? "" : "/") + tcServerfilename);
                loRequest.Method = "PUT";
                using (Stream loSource = File.OpenRead(tcFilename))
                using (Stream loTarget = loRequest.GetRequestStream())
                {
                    loSource.CopyTo(loTarget);
                }
                loRequest.GetResponse().Dispose();
                loLdcommon.gcErrormessage = "OK - " + tcServerfilename + " uploaded.";
            }
            catch (Exception ex)
            {
                loLdcommon.gcErrormessage = "Upload of " + tcFilename + " failed: " + ex.Message;
            }
        }
    }
}
