/*
 * Data types shared between the diagnoser and its callers: the detection result, per-download
 * records, and an aggregate snapshot that sums their sizes and folds their states into one status.
 * The diagnoser fills one ComponentDownloadItemInfo per download. For each event it builds a fresh
 * ComponentDownloadInfo by calling AddItem for every record.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ComponentsDiagnoser
{
    //描述：检查的结果
    public enum DetectResults : int
    {
        //存在
        Success,
        //不存在
        NotFound,
        //Md5不匹配
        DifferentMd5,
        //版本不匹配
        DifferentVersion
    }

    /// <summary>
    /// Aggregate view of a set of downloads. The totals and Status are folded only when items are
    /// added through AddItem; setting them directly bypasses that.
    /// </summary>
    public class ComponentDownloadInfo
    {
        //描述：总大小
        public double TotalSize
        {
            get;
            set;
        }

        //描述：总传输大小
        public double TotalTransferedSize
        {
            get;
            set;
        }

        //描述：下载的列表
        public IEnumerable<ComponentDownloadItemInfo> Downlist
        {
            get;
            set;
        }

        //描述：下载的状态
        public DownloadStatus Status
        {
            get;
            set;
        }

        public ComponentDownloadInfo()
        {
            this.TotalSize = 0;
            this.TotalTransferedSize = 0;
            this.Downlist = new List<ComponentDownloadItemInfo>();
        }

        /// <summary>
        /// Adds an item once, comparing by reference because ComponentDownloadItemInfo does not
        /// override Equals, and adds its sizes to the totals. Status becomes Error if any item
        /// failed, else Downloading if any is in progress, else Completed if any finished, else it
        /// stays None; the result does not depend on the order of calls. Example: items with Size 1
        /// and 2048 give TotalSize 2049. If Downlist was replaced by something other than a List,
        /// nothing is added.
        /// </summary>
        public void AddItem(ComponentDownloadItemInfo item)
        {
            lock(this.Downlist)
            {
                var list = (this.Downlist) as List<ComponentDownloadItemInfo>;
                if (null != list)
                {
                    if (!list.Contains(item))
                    {
                        list.Add(item);
                        this.TotalSize += item.Size;
                        this.TotalTransferedSize += item.TransferedSize;
                        if (item.Status == DownloadStatus.Error)
                        {
                            this.Status = DownloadStatus.Error;
                        }

                        if (item.Status == DownloadStatus.Downloading && this.Status != DownloadStatus.Error)
                        {
                            this.Status = DownloadStatus.Downloading;
                        }

                        if (item.Status == DownloadStatus.Completed && this.Status == DownloadStatus.None)
                        {
                            this.Status = DownloadStatus.Completed;
                        }
                    }
                }
            }
        }
    }

    // 描述：下载的状态
    public enum DownloadStatus
    {
        // 描述：无
        None,
        // 描述：正在下载
        Downloading,
        // 描述：下载完成
        Completed,
        // 描述：失败
        Error
    }

    //描述：下载错误的类型
    public enum DownloadErrors
    {
        /// <summary>
        /// None is the default for entries that have not failed. Each other value marks one kind of
        /// failure: Http for the transfer, Md5 for a digest mismatch, Version for the version
        /// check, and Transfer for exceptions while decoding or copying.
        /// </summary>
        None,
        Http,
        Md5,
        Version,
        Transfer
    }

    //描述：下载的文件类型
    public enum DownloadFileType:int
    {
        //描述：正常的下载
        Normal =0,
        //描述：压缩包
        Zip=1,
        //描述：BZ2压缩包
        BZ2=2,
        //描述：DES加密文件
        DES=3,
        //描述：RSA加密文件
        RSA=4
    }

    /// <summary>
    /// Mutable record of one download, updated in place by the diagnoser's callbacks. Snapshots
    /// hold the same objects, so values seen through an event argument can change after the event
    /// is raised. TmpDesPath starts as the raw download's path inside its GUID folder and moves to
    /// the decoded ".dll" file once unpacking or decryption succeeds.
    /// </summary>
    public class ComponentDownloadItemInfo
    {
        //描述：下载文件的名字
        public string Name
        {
            get;
            set;
        }

        //描述：文件大小
        public double Size
        {
            get;
            set;
        }

        //描述：传输大小
        public double TransferedSize
        {
            get;
            set;
        }

        //描述：下载状态
        public DownloadStatus Status
        {
            get;
            set;
        }

        //描述：下载的错误
        public DownloadErrors Error
        {
            get;
            set;
        }

        //描述：下载的路径
        public string ScrUri
        {
            get;
            set;
        }

        //描述：目标路径
        public string DesDirPath
        {
            get;
            set;
        }

        //描述：临时路径
        public string TmpDesPath
        {
            get;
            set;
        }

        //描述：版本号
        public string Version
        {
            get;
            set;
        }

        //描述：MD5
        public string Md5
        {
            get;
            set;
        }

        /// <summary>
        /// Chooses the decoder run after the download. For any value other than Normal, the name's
        /// last extension is dropped from the temporary file name.
        /// </summary>
        public DownloadFileType Type
        {
            get;
            set;
        }
    }
}
