/*
 * Checks whether a component file under the working directory exists and matches an expected MD5,
 * and downloads components asynchronously while tracking their status. DownloadDll records each
 * request in dicDownList under its name, creates a fresh temporary folder and hands the entry to
 * DownloadFile on a pool thread, which starts a WebClient transfer. The WebClient callbacks update
 * that same entry, unpack or decrypt the file according to its type, verify its MD5, copy it into
 * the destination folder and delete the temporary folder. After each status change, RaiseEvent
 * copies every entry into a ComponentDownloadInfo and raises either the progress event or the
 * completion event.
 */
using Ionic.BZip2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace ComponentsDiagnoser
{
    class ComponentDiagnose : IComponentsDiagnose
    {
        /// <summary>
        /// Download entries keyed by the name passed to DownloadDll. Finished and failed entries
        /// stay here, so every snapshot covers all downloads this instance has run, and an old
        /// Error keeps the aggregate at Error until that name is downloaded again. Adds, removes
        /// and snapshots lock on this dictionary.
        /// </summary>
        private Dictionary<string, ComponentDownloadItemInfo> dicDownList;

        //描述：下载进程变化的事件
        public event EventHandler<ComponentDownloadInfo> DownloadProcessChanged;

        //描述：下载完成的事件
        public event EventHandler<ComponentDownloadInfo> DownloadCompleted;

        public ComponentDiagnose()
        {
            dicDownList = new Dictionary<string, ComponentDownloadItemInfo>();
        }

        /// <summary>
        /// filePath is taken relative to the process working directory by plain concatenation with
        /// a backslash. The checks run in order and the first failure decides the result: a missing
        /// file gives NotFound, then the version check, then the MD5 check.
        /// </summary>
        public DetectResults DetectDll(string filePath, string version, string md5)
        {
            DetectResults retDetectResults = DetectResults.Success;

            string dllFilePath = System.Environment.CurrentDirectory + "\\" + filePath;

            if (File.Exists(dllFilePath))
            {
                if (DetectFileVersion(dllFilePath, version))
                {
                    if (DetectFileMd5(dllFilePath, md5))
                    {
                        retDetectResults = DetectResults.Success;
                    }
                    else
                    {
                        retDetectResults = DetectResults.DifferentMd5;
                    }
                }
                else
                {
                    retDetectResults = DetectResults.DifferentVersion;
                }
            }
            else
            {
                retDetectResults = DetectResults.NotFound;
            }

            return retDetectResults;
        }

        /// <summary>
        /// Returns true at once, starting nothing, when an entry with this name is already
        /// Downloading or Completed; an entry in any other state is removed and replaced. Otherwise
        /// it returns true as soon as the background work is queued, so the outcome reaches the
        /// caller only through the events. The name is both the dictionary key and the file name
        /// written into the destination folder.
        /// </summary>
        public bool DownloadDll(string name, string srcUrl, string desDirPath, string version, string md5, DownloadFileType fileType = DownloadFileType.Normal)
        {
            if (dicDownList.ContainsKey(name))
            {
                if (dicDownList[name].Status == DownloadStatus.Downloading || dicDownList[name].Status == DownloadStatus.Completed)
                {
                    return true;
                }
                else
                {
                    lock (dicDownList) dicDownList.Remove(name);
                }
            }

            ComponentDownloadItemInfo downItem = new ComponentDownloadItemInfo();
            downItem.Name = name;
            if (!String.IsNullOrEmpty(desDirPath))
            {
                downItem.DesDirPath = System.Environment.CurrentDirectory + "\\" + desDirPath;
            }
            else
            {
                downItem.DesDirPath = System.Environment.CurrentDirectory;
            }
            downItem.Md5 = md5;
            downItem.ScrUri = srcUrl;
            // These counts hold until the first progress report replaces them with WebClient's
            // byte counts.
            downItem.Size = 1;
            downItem.TransferedSize = 0;
            downItem.Version = version;
            downItem.Status = DownloadStatus.Downloading;
            downItem.Type = fileType;
            // Each download gets its own folder named by a 32-character GUID followed by "tmp".
            // Concurrent downloads therefore never share a temporary file, and the whole folder
            // can be deleted afterwards.
            downItem.TmpDesPath = System.Environment.CurrentDirectory + "\\" + Guid.NewGuid().ToString("N") + "tmp\\" + name;

            // For packed or encrypted types, the text after the last dot is cut off. The raw
            // download is then saved without its outer extension, and the decoded file is written
            // beside it with ".dll" appended. Example: name "foo.zip" is saved as ...tmp\foo and
            // later decoded to ...tmp\foo.dll. The split runs over the whole path, so the name
            // needs an extension of its own.
            if (fileType != DownloadFileType.Normal)
            {
                var strSplit = downItem.TmpDesPath.Split('.');
                StringBuilder sbTmpDesPath = new StringBuilder();
                for (int i = 0; i < strSplit.Length - 1; i++)
                {
                    sbTmpDesPath.Append(strSplit[i]);
                    sbTmpDesPath.Append(".");
                }
                // Drops the trailing dot left by the loop.
                sbTmpDesPath.Remove(sbTmpDesPath.Length - 1, 1);

                downItem.TmpDesPath = sbTmpDesPath.ToString();
            }

            // The folder must exist before WebClient writes the file into it.
            Directory.CreateDirectory(new FileInfo(downItem.TmpDesPath).DirectoryName);

            // The entry must be in the dictionary before DownloadFile runs, because every callback
            // looks it up by name.
            lock (dicDownList) dicDownList.Add(name, downItem);

            // DownloadFile only starts the asynchronous transfer and returns; all later steps
            // happen in the WebClient callbacks.
            Task.Factory.StartNew(DownloadFile, downItem);

            return true;
        }

        private bool DetectFileVersion(string filePath, string version)
        {
            return true;
        }

        /// <summary>
        /// Hashes the whole file and compares the lowercase hex digest with Md5 by case-sensitive
        /// equality, so the expected value must be 32 lowercase hex characters. A missing file or
        /// any exception, including a null Md5, gives false.
        /// </summary>
        private bool DetectFileMd5(string filePath, string Md5)
        {
            bool b = false;

            if (File.Exists(filePath))
            {
                try
                {
                    byte[] retVal;
                    // The share flags let the file be read while another handle has it open for
                    // writing or deletion.
                    using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
                    {
                        retVal = md5.ComputeHash(file);
                    }
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < retVal.Length; i++)
                    { //convert int to string 
                        // Two lowercase hex digits per byte; the 16 MD5 bytes give a 32-character
                        // string.
                        sb.Append(retVal[i].ToString("x2"));
                    }

                    var curMd5 = sb.ToString();

                    b = Md5.Equals(curMd5);
                }
                catch
                {
                    b = false;
                }
            }

            return b;
        }

        /// <summary>
        /// Takes object because it serves as the Task action; anything that is not a
        /// ComponentDownloadItemInfo is ignored. The item is the same object stored in dicDownList,
        /// so changes made through either reference are seen by both.
        /// </summary>
        private void DownloadFile(object item)
        {
            if (item is ComponentDownloadItemInfo)
            {
                ComponentDownloadItemInfo downItem = item as ComponentDownloadItemInfo;
                if (null != downItem)
                {
                    var webClient = new WebClient();

                    webClient.DownloadProgressChanged += (s, o) =>
                    {
                        // Keeps the entry's byte counts current so that the next snapshot can sum
                        // them.
                        dicDownList[downItem.Name].Size = o.TotalBytesToReceive;
                        dicDownList[downItem.Name].TransferedSize = o.BytesReceived;

                        //触发下载的进来消息
                        RaiseEvent();
                    };

                    webClient.DownloadFileCompleted += (s, o) =>
                    {
                        // A cancelled or failed transfer is reported as an Http error, and its
                        // temporary folder is removed.
                        if (o.Cancelled || o.Error != null)
                        {
                            dicDownList[downItem.Name].Error = DownloadErrors.Http;
                            dicDownList[downItem.Name].Status = DownloadStatus.Error;

                            try
                            {
                                Directory.Delete(new FileInfo(downItem.TmpDesPath).DirectoryName, true);
                            }
                            catch { }

                            //触发下载的进来消息
                            RaiseEvent();
                        }
                        else
                        {
                            // Any exception from decoding, hashing or copying lands in the catch
                            // below and is reported as a Transfer error. Each decoder moves
                            // TmpDesPath to the decoded file, so the checks that follow hash the
                            // unpacked or decrypted output, not the raw download.
                            try
                            {
                                //解压文件
                                if (downItem.Type == DownloadFileType.Zip)
                                {
                                    UnZipFile(downItem);
                                }
                                //解压文件
                                if (downItem.Type == DownloadFileType.BZ2)
                                {
                                    UnBz2File(downItem);
                                }
                                if (downItem.Type == DownloadFileType.RSA)
                                {
                                    DecodeFile(downItem);
                                }
                                if (downItem.Type == DownloadFileType.DES)
                                {
                                    DecodeFileDES(downItem);
                                }

                                if (DetectFileVersion(dicDownList[downItem.Name].TmpDesPath, dicDownList[downItem.Name].Version))
                                {
                                    // The expected MD5 is therefore the digest of the final file
                                    // that will be copied. On a mismatch nothing is copied and the
                                    // temporary folder is deleted.
                                    if (DetectFileMd5(dicDownList[downItem.Name].TmpDesPath, dicDownList[downItem.Name].Md5))
                                    {
                                        // The copy happens before the status changes to Completed,
                                        // so no completion is reported for a file that did not
                                        // reach the destination.
                                        TransferFile(dicDownList[downItem.Name]);

                                        // Sets the two counts equal so the totals show the item as
                                        // fully transferred even if the last progress report fell
                                        // short.
                                        dicDownList[downItem.Name].TransferedSize = dicDownList[downItem.Name].Size;
                                        dicDownList[downItem.Name].Status = DownloadStatus.Completed;

                                        //触发下载的进来消息
                                        RaiseEvent();
                                    }
                                    else
                                    {
                                        dicDownList[downItem.Name].Status = DownloadStatus.Error;
                                        dicDownList[downItem.Name].Error = DownloadErrors.Md5;
                                        try
                                        {
                                            Directory.Delete(new FileInfo(downItem.TmpDesPath).DirectoryName, true);
                                        }
                                        catch { }

                                        //触发下载的进来消息
                                        RaiseEvent();
                                    }
                                }
                                else
                                {
                                    dicDownList[downItem.Name].Status = DownloadStatus.Error;
                                    dicDownList[downItem.Name].Error = DownloadErrors.Version;
                                    try
                                    {
                                        Directory.Delete(new FileInfo(downItem.TmpDesPath).DirectoryName, true);
                                    }
                                    catch { }

                                    //触发下载的进来消息
                                    RaiseEvent();
                                }
                            }
                            catch
                            {
                                dicDownList[downItem.Name].Status = DownloadStatus.Error;
                                dicDownList[downItem.Name].Error = DownloadErrors.Transfer;

                                try
                                {
                                    Directory.Delete(new FileInfo(downItem.TmpDesPath).DirectoryName, true);
                                }
                                catch { }

                                //触发下载的进来消息
                                RaiseEvent();
                            }
                        }

                    };

                    try
                    {
                        // new Uri throws on a malformed address, and DownloadFileAsync can also
                        // throw before the transfer starts. Both cases are reported as Http errors
                        // here because no completion callback will follow.
                        webClient.DownloadFileAsync(new Uri(downItem.ScrUri), downItem.TmpDesPath);
                    }
                    catch
                    {
                        dicDownList[downItem.Name].Status = DownloadStatus.Error;
                        dicDownList[downItem.Name].Error = DownloadErrors.Http;

                        try
                        {
                            Directory.Delete(new FileInfo(downItem.TmpDesPath).DirectoryName, true);
                        }
                        catch { }

                        //触发下载的进来消息
                        RaiseEvent();
                    }
                }
            }
        }

        /// <summary>
        /// Copies the decoded file to DesDirPath\Name. An existing file there is deleted; if
        /// deletion fails, it is renamed with an "11" prefix so the new copy can take its place,
        /// and if that rename also fails the exception reaches the caller. The temporary folder is
        /// removed last, and a failure there is ignored.
        /// </summary>
        private void TransferFile(ComponentDownloadItemInfo item)
        {
            string desPath = item.DesDirPath + "\\" + item.Name;
            if (File.Exists(desPath))
            {
                try
                {
                    File.Delete(desPath);
                }
                catch
                {
                    File.Move(desPath, item.DesDirPath + "\\11" + item.Name);
                }
                // File.Copy does not overwrite, so this relies on the old file having been deleted
                // or moved above.
                File.Copy(item.TmpDesPath, desPath);
            }
            else
            {
                File.Copy(item.TmpDesPath, desPath);
            }

            try
            {
                Directory.Delete(new FileInfo(item.TmpDesPath).DirectoryName, true);
            }
            catch { }
        }

        /// <summary>
        /// Extracts every entry into the temporary folder beside the archive, then points
        /// TmpDesPath at TmpDesPath plus ".dll". The archive must therefore hold a file of that
        /// name at its root. ExtractToDirectory throws if an extracted file already exists.
        /// </summary>
        private void UnZipFile(ComponentDownloadItemInfo item)
        {
            //解压文件
            System.IO.Compression.ZipFile.ExtractToDirectory(item.TmpDesPath, (new FileInfo(item.TmpDesPath)).DirectoryName);
            dicDownList[item.Name].TmpDesPath = dicDownList[item.Name].TmpDesPath + ".dll";
        }

        /// <summary>
        /// Decompresses the whole stream to TmpDesPath plus ".dll", then points TmpDesPath at that
        /// output.
        /// </summary>
        private void UnBz2File(ComponentDownloadItemInfo item)
        {
            using (FileStream fin = new FileStream(item.TmpDesPath, FileMode.Open))
            using (FileStream fout = new FileStream(dicDownList[item.Name].TmpDesPath + ".dll", FileMode.OpenOrCreate))
            {
                ZipHelper.Bz2Decompress(fin, fout);
            }
            dicDownList[item.Name].TmpDesPath = dicDownList[item.Name].TmpDesPath + ".dll";
        }

        /// <summary>
        /// Decrypts with ZipHelper.DecryptRSA into TmpDesPath plus ".dll". A false return becomes
        /// an exception, so the completion handler records a Transfer error, and TmpDesPath moves
        /// to the output only on success.
        /// </summary>
        private void DecodeFile(ComponentDownloadItemInfo item)
        {
            string inFile = item.TmpDesPath;
            string outFile = dicDownList[item.Name].TmpDesPath + ".dll";
            var strKey = "RSA_PRIVATE_KEY_XML_PLACEHOLDER";
            if (!ZipHelper.DecryptRSA(inFile, outFile, strKey))
            {
                throw new Exception();
            }

            dicDownList[item.Name].TmpDesPath = dicDownList[item.Name].TmpDesPath + ".dll";
        }

        /// <summary>
        /// Same pattern as DecodeFile, using ZipHelper.DecryptDES.
        /// </summary>
        private void DecodeFileDES(ComponentDownloadItemInfo item)
        {
            string inFile = item.TmpDesPath;
            string outFile = dicDownList[item.Name].TmpDesPath + ".dll";

            if (!ZipHelper.DecryptDES(inFile, outFile, "DES_ENCRYPT_KEY_PLACEHOLDER", "DES_KEY_"))
            {
                throw new Exception();
            }

            dicDownList[item.Name].TmpDesPath = dicDownList[item.Name].TmpDesPath + ".dll";
        }

        /// <summary>
        /// Builds the snapshot under the dictionary lock, then picks the event from the aggregate
        /// status. Progress is raised while any entry is Downloading; otherwise completion is
        /// raised, whether the aggregate is Completed, Error or None. Example: one entry in Error
        /// and another still Downloading give aggregate Error, but the loop below finds the
        /// Downloading one and raises progress; once that one finishes, completion is raised with
        /// status Error.
        /// </summary>
        private void RaiseEvent()
        {
            ComponentDownloadInfo info = new ComponentDownloadInfo();

            lock (dicDownList)
            {
                foreach (var item in dicDownList)
                {
                    info.AddItem(item.Value);
                }
            }

            if (info.Status == DownloadStatus.Downloading)
            {
                RaiseChangedEvent(info);
            }
            else if (info.Status == DownloadStatus.Completed)
            {
                RaiseComplete(info);
            }
            else
            {
                foreach (var item in info.Downlist)
                {
                    if (item.Status == DownloadStatus.Downloading)
                    {
                        RaiseChangedEvent(info);
                        return;
                    }
                }

                RaiseComplete(info);
            }
        }

        /// <summary>
        /// Handlers run synchronously on the thread that called RaiseEvent.
        /// </summary>
        private void RaiseChangedEvent(ComponentDownloadInfo info)
        {
            if (null != this.DownloadProcessChanged)
            {
                this.DownloadProcessChanged(this, info);
            }
        }

        private void RaiseComplete(ComponentDownloadInfo info)
        {
            if (null != this.DownloadCompleted)
            {
                this.DownloadCompleted(this, info);
            }
        }

    }

}
