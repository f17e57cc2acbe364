/*
 * Collects files on a thread-pool task, then passes them to the single upload method. upload holds
 * a lock, zips the files in memory, wraps the zip in a multipart/form-data body and posts it to an
 * address that RestAPI supplies at upload time. updateLogServer must have stored a non-empty value
 * first, but that value only gates the upload; the address comes from the target delegate.
 * Progress is reported at 0, 50 and 100, and each attempt that passes the shutdown check ends with
 * an onLogUploadResult call. shutdown stops only the uploads that have not yet taken the lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using log4net;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;

namespace VellaLix.Module.Log
{
    /// <summary>
    /// Gathers the log files under the app data folder, zips them and uploads the zip to the log
    /// server named by the server config; audio-enhancement dumps go to the AI upload address.
    /// Results and progress go to ILogUploaderCallbacks. One upload runs at a time.
    /// </summary>
    public class LogUploader
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(LogUploader).Name);

        /// <summary>
        /// Supplies the upload addresses. upload asks for one through a delegate, so the address
        /// reflects the server config at the moment of the upload rather than at construction.
        /// </summary>
        private RestAPI.RestAPI mRestAPI;
        private ILogUploaderCallbacks mCallbacks;
        private string mAppDataPath;
        /// <summary>
        /// Never null, because updateLogServer turns null into empty. Its content never enters the
        /// request; only whether it is empty matters.
        /// </summary>
        private string mLogServer = string.Empty;
        /// <summary>
        /// Serialises uploads across the thread-pool tasks: a second request waits until the first
        /// one has finished instead of running alongside it.
        /// </summary>
        private readonly object mUploadLock = new object();
        /// <summary>
        /// Volatile because shutdown sets it on the caller's thread while upload reads it on a pool
        /// thread.
        /// </summary>
        private volatile bool mShutdown = false;

        /// <summary>
        /// Sent with every upload so the server can tell the kind of device; room systems set it to
        /// their model after login.
        /// </summary>
        public string mDeviceType;

        public LogUploader(RestAPI.RestAPI restAPI, ILogUploaderCallbacks callbacks, string appDataPath, WinDeviceType type)
        {
            mRestAPI = restAPI;
            mCallbacks = callbacks;
            mAppDataPath = appDataPath;
            mDeviceType = type.ToString();
        }

        public void updateLogServer(string logServer)
        {
            mLogServer = logServer ?? string.Empty;
        }

        /// <summary>
        /// Uploads the application logs; isCrash sends them to the crash address instead.
        /// </summary>
        public void uploadLog(string comments, bool isCrash)
        {
            LogType type = isCrash ? LogType.LOG_TYPE_APP_CRASH : LogType.LOG_TYPE_APP;
            // File gathering and the upload run on the thread pool, so the caller returns at once
            // and learns the outcome only through the callbacks.
            Task.Run(() =>
            {
                List<string> files = new List<string>();
                // Takes everything under the log folder at any depth, plus the .log files lying
                // directly in the app data folder. The second search does not descend into
                // subfolders, so the two sets cannot overlap. When neither folder exists, the list
                // is empty and an empty zip is still sent.
                string logDir = Path.Combine(mAppDataPath, "log");
                if (Directory.Exists(logDir))
                    files.AddRange(Directory.GetFiles(logDir, "*", SearchOption.AllDirectories));
                if (Directory.Exists(mAppDataPath))
                    files.AddRange(Directory.GetFiles(mAppDataPath, "*.log", SearchOption.TopDirectoryOnly));
                // The address is resolved inside upload, under the lock, so crash and debug
                // uploads each pick their endpoint at send time.
                upload(type, files, mAppDataPath, comments, () => isCrash ? mRestAPI.getCrashUpload() : mRestAPI.getDebugLogUpload());
            });
        }

        /// <summary>
        /// Uploads an audio-enhancement dump: every file under path (or path itself when it is a
        /// file).
        /// </summary>
        public void uploadAudioEnhancement(string path, string comment)
        {
            Task.Run(() =>
            {
                List<string> files = new List<string>();
                // Zip entry names are made relative to baseDir. For a single file, its own folder
                // is used, so the entry is just the file name. When path is neither a directory
                // nor a file, the list stays empty and an empty zip is still sent.
                string baseDir = path;
                if (Directory.Exists(path))
                {
                    files.AddRange(Directory.GetFiles(path, "*", SearchOption.AllDirectories));
                }
                else if (File.Exists(path))
                {
                    files.Add(path);
                    baseDir = Path.GetDirectoryName(path);
                }
                upload(LogType.LOG_TYPE_AE_DUMPER, files, baseDir, comment, () => mRestAPI.getAIFeatureUploadUri());
            });
        }

        public void shutdown()
        {
            // An upload already holding the lock keeps going. Later ones return early without any
            // callback.
            mShutdown = true;
        }

        private void upload(LogType type, List<string> files, string baseDir, string comments, Func<Uri> target)
        {
            lock (mUploadLock)
            {
                if (mShutdown)
                    return;
                try
                {
                    // No progress is reported in this case. The result code -1 is also used for a
                    // missing response and for exceptions, so receivers cannot tell these cases
                    // apart.
                    if (string.IsNullOrEmpty(mLogServer) || target() == null)
                    {
                        log.Warn("no log server, " + type + " not uploaded");
                        mCallbacks.onLogUploadResult(type, false, -1);
                        return;
                    }
                    mCallbacks.onLogUploadProgress(type, 0);
                    // The whole zip is built in memory before sending, so memory use grows with
                    // the total size of the gathered files.
                    byte[] zip = zipFiles(files, baseDir);
                    mCallbacks.onLogUploadProgress(type, 50);

                    // The boundary is the current tick count in hex, which differs between
                    // uploads. The file name is the log type followed by the local time to the
                    // second.
                    string boundary = "----LogUpload" + DateTime.Now.Ticks.ToString("x");
                    string fileName = type + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip";
                    byte[] body = multipart(boundary, comments, type, fileName, zip);
                    HttpResponse resp = HttpConnector.execute("POST", target(), "multipart/form-data; boundary=" + boundary, body);
                    // A missing response counts as failure. The result code is 0 on success, the
                    // HTTP status on an error reply and -1 when there was no reply.
                    bool ok = resp != null && resp.isSuccess();
                    if (ok)
                        mCallbacks.onLogUploadProgress(type, 100);
                    log.Info("upload " + type + " (" + files.Count + " files, " + zip.Length + " bytes) -> " + (resp == null ? "no response" : resp.StatusCode.ToString()));
                    mCallbacks.onLogUploadResult(type, ok, ok ? 0 : (resp == null ? -1 : resp.StatusCode));
                }
                catch (Exception e)
                {
                    // Errors from zipping, building the body or sending all end here as a failed
                    // result with code -1, and the lock is released as the block exits.
                    log.Error("upload " + type + " failed: " + e);
                    mCallbacks.onLogUploadResult(type, false, -1);
                }
            }
        }

        /// <summary>
        /// Zips the files under names relative to baseDir. Files still open for writing (the
        /// running log) are read shared.
        /// </summary>
        private static byte[] zipFiles(List<string> files, string baseDir)
        {
            MemoryStream ms = new MemoryStream();
            using (ZipOutputStream zip = new ZipOutputStream(ms))
            {
                // Keeps the MemoryStream open when the zip stream is disposed, so ToArray below
                // returns the finished archive, including the central directory written by Finish.
                zip.IsStreamOwner = false;
                HashSet<string> names = new HashSet<string>();
                // root always ends in exactly one separator, so a file in the log subfolder
                // becomes the entry log/a.txt. A file outside baseDir falls back to its bare file
                // name.
                string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                foreach (string file in files)
                {
                    string full = Path.GetFullPath(file);
                    string name = full.StartsWith(root) ? full.Substring(root.Length) : Path.GetFileName(full);
                    name = name.Replace('\\', '/');
                    // Entry names must be unique in the archive. A later file that maps to a name
                    // already used, such as two outside files with the same bare name, is skipped.
                    if (!names.Add(name))
                        continue;
                    byte[] data;
                    try
                    {
                        // ReadWrite and Delete sharing let the file be read while the logger still
                        // writes to it or while it is being deleted or renamed.
                        using (FileStream fs = new FileStream(full, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                        {
                            // The buffer is sized from the length at open time, so bytes appended
                            // later are left out. If the file shrinks, the loop stops at end of
                            // file and the buffer is cut to what was read.
                            data = new byte[fs.Length];
                            int read = 0;
                            while (read < data.Length)
                            {
                                int n = fs.Read(data, read, data.Length - read);
                                if (n <= 0)
                                    break;
                                read += n;
                            }
                            if (read < data.Length)
                                Array.Resize(ref data, read);
                        }
                    }
                    catch (IOException e)
                    {
                        // Only IOException skips a single file. Any other exception leaves this
                        // method and fails the whole upload through upload's catch.
                        log.Warn("skip " + full + ": " + e.Message);
                        continue;
                    }
                    ZipEntry entry = new ZipEntry(name);
                    // The entry keeps the file's own modification time, and Size is set up front
                    // from the bytes actually read.
                    entry.DateTime = File.GetLastWriteTime(full);
                    entry.Size = data.Length;
                    zip.PutNextEntry(entry);
                    zip.Write(data, 0, data.Length);
                    zip.CloseEntry();
                }
                zip.Finish();
            }
            return ms.ToArray();
        }

        private byte[] multipart(string boundary, string comments, LogType type, string fileName, byte[] zip)
        {
            // Builds the body by hand: four text fields, then the zip as a file part. Each part
            // opens with --boundary and CRLF separators, and the body closes with --boundary--. A
            // null field value is sent as an empty string, and the version is read from
            // VersionUtil at upload time.
            MemoryStream ms = new MemoryStream();
            Action<string> write = s => { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
            Action<string, string> field = (name, value) =>
                write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"\r\n\r\n" + (value ?? string.Empty) + "\r\n");
            field("comments", comments);
            field("logType", type.ToString());
            field("deviceType", mDeviceType);
            field("version", VersionUtil.getSoftwareVersion());
            // The file part carries the raw zip bytes. The CRLF written before the closing
            // boundary ends the binary content.
            write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + fileName + "\"\r\nContent-Type: application/zip\r\n\r\n");
            ms.Write(zip, 0, zip.Length);
            write("\r\n--" + boundary + "--\r\n");
            return ms.ToArray();
        }
    }
}
