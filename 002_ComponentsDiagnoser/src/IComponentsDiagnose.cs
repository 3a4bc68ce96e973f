/*
 * Contract for checking and fetching components. Both events carry a snapshot of every download
 * the implementation has tracked, and DownloadDll reports its outcome only through them.
 */
using System;

namespace ComponentsDiagnoser
{
    public interface IComponentsDiagnose
    {
        //描述：下载进程变化的事件
        event EventHandler<ComponentDownloadInfo> DownloadProcessChanged;

        //描述：下载完成的事件
        event EventHandler<ComponentDownloadInfo> DownloadCompleted;

        //检测文件是否存在并且匹配
        DetectResults DetectDll(string filePath, string version, string md5);

        //下载文件
        bool DownloadDll(string name, string srcUrl, string desDirPath, string version, string md5, DownloadFileType fileType = DownloadFileType.Normal);
    }

}
