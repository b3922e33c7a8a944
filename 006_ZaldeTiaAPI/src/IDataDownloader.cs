/*
 * Downloads a decimal value for a time, a download type and a task config.
 */
using System;
using ZaldeTia.API.Entity;

namespace ZaldeTia.API
{
    public interface IDataDownloader
    {
        decimal DownloadValue(DateTime dateTime, DownloadType downloadType, IConfig taskConfig);
    }
}
