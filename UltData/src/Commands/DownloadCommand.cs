/*
 * Exposes a shared RelayCommand that logs a URL and then downloads it through
 * InsFileRecordSqliteHelper. The command is enabled only when a record exists for that URL and its
 * status is neither DownloadSuccess nor Downloading.
 */
using AppService.Component;
using AppService.Core;
using Newtonsoft.Json.Linq;
using System.Windows;
using TS.Diagnosis;
using TS.MvvmLight.Command;
using UltData.Base;
using UltData.Enum;
using UltData.Helper;
using UltData.Model;

namespace UltData.Commands;

public class DownloadCommand
{
    private static void ExecuteDownloadInsFile(string url)
    {
        Components.Logger.Info("DownloadInsFile:" + url);
        InsFileRecordSqliteHelper.Instance.Download(url);
    }
    private static bool CanExecuteDownloadInsFile(string url)
    {
        // With no record, Status becomes null and the method falls through to false, so unknown
        // URLs keep the command disabled.
        var status = InsFileRecordSqliteHelper.Instance.FirstOrDefault(url)?.Status;
        if (status is not null)
        {
            if (status != DownloadFileStatus.DownloadSuccess && status != DownloadFileStatus.Downloading)
            {
                return true;
            }
        }
        return false;
    }
    public static RelayCommand<string> DownloadInsFileCmd { get; } = new(
        (p) => ExecuteDownloadInsFile(p),
        CanExecuteDownloadInsFile,
        false
        );
}
