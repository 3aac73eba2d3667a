/*
 * Downloads a URL over HTTP into a local file. It sends the given user name and password, or the
 * running account's default credentials when no user name is given. An optional observer hears
 * when the download starts, after each chunk with the bytes written so far and the expected total,
 * and at the end whether the download succeeded or failed. On any error the file at the path is
 * deleted and the exception is passed on.
 */
using System;
using System.IO;
using System.Net;
using BackupAgent.Utils.Update;

namespace BackupAgent.Utils.Network
{
    public static class IO
    {
        public static void DownloadFile(string url, string path, string loginUserName, string loginUserPassword, IDownloadObserver downloadObserver)
        {
            try
            {
                try
                {
                    if (downloadObserver != null)
                    {
                        downloadObserver.OnStartDownload();
                    }

                    HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                    if (!string.IsNullOrEmpty(loginUserName))
                    {
                        webRequest.Credentials = new NetworkCredential(loginUserName, loginUserPassword);
                    }
                    else
                    {
                        webRequest.Credentials = CredentialCache.DefaultCredentials;
                    }

                    HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse();
                    Stream receiveStream = response.GetResponseStream();
                    // ContentLength is -1 when the server sends no length, and that value reaches
                    // the observer as the total.
                    long incomingStreamLength = response.ContentLength;

                    byte[] buf = new byte[4096];
                    // Closing the response also closes its stream and frees the connection.
                    using (response)
                    using (FileStream fileStream = File.Open(path, FileMode.Create, FileAccess.Write))
                    {
                        int size = receiveStream.Read(buf, 0, buf.Length);
                        while (size > 0)
                        {
                            fileStream.Write(buf, 0, size);
                            // Progress is reported after the next read, so the last report follows
                            // the final zero-length read and carries the full size.
                            size = receiveStream.Read(buf, 0, buf.Length);
                            if (downloadObserver != null)
                            {
                                downloadObserver.OnUpdateProgress(UpdateStatus.Downloading, fileStream.Position, incomingStreamLength);
                            }
                        }

                        fileStream.Close();
                    }
                }
                catch (Exception)
                {
                    // The file is deleted even when the failure came before it was opened, so a
                    // file an earlier run left at this path is removed too.
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }

                    throw;
                }
            }
            finally
            {
                if (downloadObserver != null)
                {
                    downloadObserver.OnFinishDownload();
                }
            }
        }

    }
}
