/*
 * Lists files in a folder and moves a single outward file through an FTP upload. UploadFile first
 * moves the file from OutwardPath into its completion subfolder, uploads it from there and moves
 * it back if the upload fails, so a later call can retry it. The error out parameter holds a
 * message on success as well as on failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using RtgsWeb.Utilities;

namespace Core.Utilities
{
    public class FileUtil
    {
        /// <summary>
        /// type is a search pattern for GetFiles; a missing folder or any other exception yields an
        /// empty list, not null.
        /// </summary>
        public static List<FileInfo> FilesInDir(string strPath, string type)
        {
            try
            {
                var d = new DirectoryInfo(strPath);
                return d.GetFiles(type).ToList();
            }
            catch
            {
                return new List<FileInfo>();
            }
        }

        /// <summary>
        /// Returns null when the folder is missing or nothing matches, because First throws on an
        /// empty result and the catch turns that into null.
        /// </summary>
        public static FileInfo getFileInfo(string strPath, string type)
        {
            try
            {
                var d = new DirectoryInfo(strPath);
                return d.GetFiles(type).First();
            }
            catch(Exception)
            {
                return null;
            }
        }

        public static bool UploadFile(FtpHelper ftp, string filename, out string error)
        {
            error = "";
            try
            {
                var strComplete = Path.Combine(Settings.OutwardPath, Settings.OutLocalComplete);
                var pathComplete = Path.Combine(Settings.OutwardPath, Settings.OutLocalComplete, filename);
                var pathUpload = Path.Combine(Settings.OutwardPath, filename);
                if (!File.Exists(pathUpload))
                {
                    if (File.Exists(pathComplete))
                    {
                        error = "Already Sent: " + filename;
                        return false;
                    }
                    error = "File is missing: " + filename;
                    return false;
                }

                // The move comes first, so the upload reads the file from the completion folder
                // and the file's location records its state: a file found only there is reported
                // as "Already Sent".
                try
                {
                    File.Move(pathUpload, pathComplete);
                }
                catch
                {
                    error = "Could not move to Complete Folder - " + filename;
                    return false;
                }

                var fileInfo = getFileInfo(strComplete, filename);
                var res = ftp.UploadFile(fileInfo);

                if (res)
                {
                    error = "Successfully Sent " + filename;
                    return true;
                }
                // Returns the file to OutwardPath for a later retry; if this move fails it stays
                // in the completion folder, and the next call reports it as already sent.
                try
                {
                    File.Move(pathComplete, pathUpload);
                }
                catch
                {
                }
                error = "Upload Error." + filename;
                return false;
            }
            catch (Exception ex)
            {
                // Combines the outer and inner exception messages with no separator between them.
                error = filename + "::" + ex.Message + (ex.InnerException ==null?"":ex.InnerException.Message);
                return false;
            }
        }
    }
}
