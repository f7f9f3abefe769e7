/*
 * Imports a batch of exchange files on a background STA thread, largest first, and routes each one
 * by its extension either to an XML import or to a server upload followed by a service call. Each
 * file that succeeds is moved, along with its signature file, into a "Загруженные" subfolder next
 * to it. Failed files go to an "Ошибки" subfolder instead. Log lines, counters and the final
 * background colour are passed to the UI thread through Dispatcher.BeginInvoke. The window refuses
 * to close until the worker sets _workFinished, and a successful inspector-mode .4op or .chopl
 * import ends by shutting the application down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Presentation.Services;
using ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop;

namespace ValmeVan.Presentation.Views
{
    /// <summary>
    /// Логика взаимодействия для FileLoadDialog.xaml
    /// </summary>
    public partial class FileLoadDialog
    {
        /// <summary>
        /// Files handed to the worker thread when the window has loaded.
        /// </summary>
        private FileInfo[] _files;
        /// <summary>
        /// Written by the worker at the very end of ProcessFiles and read by Window_Closing to
        /// block closing while work is still running.
        /// </summary>
        private bool _workFinished;
        private Thread _workThread;
        /// <summary>
        /// Set by the worker after a successful inspector-mode .4op or .chopl import, then read on
        /// the UI thread once all files are done.
        /// </summary>
        private bool _mustCloseApplication;

        /// <summary>
        /// Only stores the files; processing does not start until Window_Loaded runs.
        /// </summary>
        public FileLoadDialog(FileInfo[] files)
        {
            InitializeComponent();
            _files = files;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Thread has delegate as parameter.
            ParameterizedThreadStart start = new ParameterizedThreadStart(ProcessFiles);
            _workThread = new Thread(start);
            // Apartment state has to be set before Start, because it cannot be changed once the
            // thread is running, and WPF needs STA for any UI objects created on a thread.
            _workThread.SetApartmentState(ApartmentState.STA);
            _workThread.Start(_files);
        }

        /// <summary>
        /// Parameterless signature used to queue anonymous methods on the window's Dispatcher.
        /// </summary>
        private delegate void UpdateDelegate();

        /// <summary>
        /// Runs on the worker thread. Because it must not touch controls directly, every UI change
        /// goes through AddMessage or Dispatcher.BeginInvoke.
        /// </summary>
        private void ProcessFiles(object objectFilesObj)
        {
            _mustCloseApplication = false;
            List<string> notSignedFiles = new List<string>();
            // If the argument is not a FileInfo array, the loop is skipped, but _workFinished is
            // still set below, so the window can close.
            var files = objectFilesObj as FileInfo[];
            if (files != null)
            {
                bool isErrors = false;
                int curNumber = 1;
                // The delegate reads curNumber when the UI thread runs it, not when it is queued,
                // so the label shows whatever value the counter has at that moment.
                UpdateDelegate updateInitialLabels = delegate
                                                         {
                                                             labelInfoTotal.Content = files.Length.ToString();
                                                             labelInfoCurrent.Content = curNumber.ToString();                                                             
                                                         };
                // Larger files are processed first; for example, a 5 MB file is handled before a 2
                // KB one.
                foreach (FileInfo fileInfo in files.OrderByDescending(f => f.Length))
                {
                    Dispatcher.BeginInvoke(updateInitialLabels);

                    // Defaults are set before the try so the outer catch can pass them to
                    // MoveBadFile. downloadResult starts as Error, so an unsigned file or a signed
                    // file with an unmatched extension ends up treated as a failed load.
                    string filePath = "";
                    string fileDir = "";
                    string fileName = "";
                    var downloadResult = DownloadResult.Error;
                    try
                    {                        
                        filePath = fileInfo.FullName;
                        fileDir = Path.GetDirectoryName(filePath);
                        fileName = Path.GetFileName(filePath);

                        AddMessage("Проверка файла: " + fileName);
                        // The signature is checked for every file, even for extensions whose
                        // result is overridden just below.
                        bool isSigned = FileSigner.VerifyFile(filePath);
                        AddMessage("Проверка файла окончена");
                        
                        // Для этих типов файлов проверка ЭЦП не требуется
                        if(fileInfo.Name.EndsWith(".exres") || fileInfo.Name.EndsWith(".enr") || fileInfo.Name.EndsWith(".4op") || fileInfo.Name.EndsWith(".uvd") || fileInfo.Name.EndsWith(".op") || fileInfo.Name.EndsWith(".chopl") || fileInfo.Name.EndsWith(".chopli") || fileInfo.Name.EndsWith(".prot"))
                        {
                            // .rvd is not on this list, so .rvd files still need a valid
                            // signature.
                            isSigned = true;
                        }

                        if (isSigned)
                        {                                                       
                            if (fileInfo.Name.EndsWith(".rvd"))
                            {
                                // .rvd is the only format read as text; .prot and .enr are passed
                                // as raw bytes. The last callback lets the import ask the user a
                                // yes/no question.
                                downloadResult = XmlExchange.DownloadXmlReportByDates(File.ReadAllText(filePath), AddMessage, null, (msg) => ((App)Application.Current).WndManager.ShowQuestionMessage(msg)) ? DownloadResult.Success : DownloadResult.Error;
                            }
                            else if(fileInfo.Name.EndsWith(".prot"))
                            {
                                downloadResult = XmlExchange.DownloadXmlProt(File.ReadAllBytes(filePath), AddMessage, null, (msg) => ((App)Application.Current).WndManager.ShowQuestionMessage(msg)) ? DownloadResult.Success : DownloadResult.Error;
                            }
                            else if(fileInfo.Name.EndsWith(".exres"))
                            {
                                string publishedKey;
                                // Upload and import are chained: publishedKey from the upload is
                                // used only if the upload returned true.
                                downloadResult = FileService.SendFileToServer(filePath, AddMessage, out publishedKey) ? DownloadResult.Success : DownloadResult.Error;
                                if (downloadResult == DownloadResult.Success)
                                {
                                    downloadResult = ExchangeService.DownloadExamResults(publishedKey) ? DownloadResult.Success : DownloadResult.Error;
                                }
                            }
                            else if (fileInfo.Name.EndsWith(".enr"))
                            {
                                downloadResult = XmlExchange.DownloadXmlReportByDatesBytes(File.ReadAllBytes(filePath), fileInfo.Name, AddMessage, null, (msg) => ((App)Application.Current).WndManager.ShowQuestionMessage(msg)) ? DownloadResult.Success : DownloadResult.Error;
                            }
                            else if (fileInfo.Name.EndsWith(".4op"))
                            {
                                // The UVD id comes from the current UVD if one is set, otherwise
                                // from the user's UidUvd, and falls back to Guid.Empty when both
                                // are null.
                                Guid uidUvd = ProgramContext.CurrentUvd != null ? ProgramContext.CurrentUvd.UidUvd : (ProgramContext.CurrentUser.UidUvd ?? Guid.Empty);
                                string publishedKey;
                                downloadResult = FileService.SendFileToServer(filePath, AddMessage, out publishedKey) ? DownloadResult.Success : DownloadResult.Error;
                                if (downloadResult == DownloadResult.Success)
                                {
                                    DownloadChopResult downloadChopResult = ExchangeService.DownloadChop(publishedKey, DatabaseHelper.DbAddress, DatabaseHelper.DbPort, AddMessage, uidUvd, ProgramContext.CurrentUser.login);
                                    downloadResult = downloadChopResult.Downloaded ? DownloadResult.Success : DownloadResult.Error;

                                    // The history question is asked only after a successful chop
                                    // import whose result requests it.
                                    if (downloadResult == DownloadResult.Success && downloadChopResult.HistoryDataForInspector.MustAskQuestion)
                                    {
                                        // Wait() blocks the worker until the UI-thread action
                                        // finishes, so the next file is not processed while the
                                        // inspector is answering.
                                        Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            try
                                            {
                                                // The progress dialog is hidden while the question
                                                // dialog is open. Show in the finally restores it
                                                // even if the question dialog throws.
                                                this.Hide();

                                                ((App)Application.Current).WndManager.ShowInspectorHistoryQuestionsDialog(downloadChopResult.HistoryDataForInspector);
                                            }
                                            finally
                                            {
                                                this.Show();
                                            }

                                            // Отметить, что не нужно спрашивать, когда этот файл снова встретится
                                            InjectionKernelHelper.Get<FromChopToBellatorDownloader>().SetOrgUploadDate(downloadChopResult.HistoryDataForInspector.UidUl, downloadChopResult.HistoryDataForInspector.AnotherDbUploadDateTime, ProgramContext.CurrentUser.login);
                                        })).Wait();
                                    }
                                }
                            }
                            else if (fileInfo.Name.EndsWith(".chopl") || fileInfo.Name.EndsWith(".chopli"))
                            {
                                Guid uidUvd = ProgramContext.CurrentUvd != null ? ProgramContext.CurrentUvd.UidUvd : (ProgramContext.CurrentUser.UidUvd ?? Guid.Empty);

                                string publishedKey;
                                downloadResult = FileService.SendFileToServer(filePath, AddMessage, out publishedKey) ? DownloadResult.Success : DownloadResult.Error;
                                if (downloadResult == DownloadResult.Success)
                                {
                                    // .chopl and .chopl files use DownloadChopNew and skip the
                                    // inspector history question.
                                    DownloadChopResult downloadChopResult = ExchangeService.DownloadChopNew(publishedKey, DatabaseHelper.DbAddress, DatabaseHelper.DbPort, AddMessage, uidUvd, ProgramContext.CurrentUser.login);
                                    downloadResult = downloadChopResult.Downloaded ? DownloadResult.Success : DownloadResult.Error;
                                }                                    
                            }
                            else if (fileInfo.Name.EndsWith(".uvd") || fileInfo.Name.EndsWith(".op"))
                            {
                                string publishedKey;
                                downloadResult = FileService.SendFileToServer(filePath, AddMessage, out publishedKey) ? DownloadResult.Success : DownloadResult.Error;
                                if (downloadResult == DownloadResult.Success)
                                {
                                    // .uvd and .op uploads are passed on to DownloadBellatorToGuvd
                                    // with the database address and port.
                                    downloadResult = ExchangeService.DownloadBellatorToGuvd(publishedKey, DatabaseHelper.DbAddress, DatabaseHelper.DbPort, AddMessage) ? DownloadResult.Success : DownloadResult.Error;
                                }
                            }
                        }
                        else
                        {
                            // downloadResult is still Error at this point, so the file is also
                            // counted as an error and moved to "Ошибки" below.
                            notSignedFiles.Add(fileName);
                        }

                        // Failures while moving files are only logged here and do not set
                        // isErrors.
                        try
                        {
                            if (downloadResult == DownloadResult.Success)
                            {
                                // The success folder is created beside the source file, so files
                                // from different directories stay separate.
                                string successDir = Path.Combine(fileDir, "Загруженные");
                                if (!Directory.Exists(successDir))
                                {
                                    Directory.CreateDirectory(successDir);
                                }
                                string newPath = Path.Combine(successDir, fileName);
                                // If a file with the same name already exists in the target
                                // folder, File.Move throws and the exception is logged by the
                                // catch below, leaving the file where it was.
                                File.Move(filePath, newPath);
                                
                                try
                                {
                                     // The signature path is worked out from the original path. A
                                     // missing signature file, or any other failure to move it, is
                                     // ignored.
                                     string sigPath = FileSigner.GetSignedFilePath(filePath);
                                     string sigName = Path.GetFileName(sigPath);
                                     string newPath2 = Path.Combine(successDir, sigName);
                                     File.Move(sigPath, newPath2);
                                }
                                catch{}

                                // Only .4op and .chopl trigger the restart, and only when the
                                // program runs as Inspector.
                                if ((fileInfo.Name.EndsWith(".4op") || fileInfo.Name.EndsWith(".chopl")) && ProgramContext.ProgramType == ProgramTypes.Inspector)
                                {
                                    _mustCloseApplication = true;
                                }

                                AddMessage("Успешно загружен файл " + fileInfo.Name);
                            }
                            else if (downloadResult == DownloadResult.Error)
                            {
                                isErrors = true;
                                MoveBadFile(filePath, fileDir, fileName);
                                AddMessage("Ошибка загрузки файла " + fileInfo.Name);
                            }
                            else if(downloadResult == DownloadResult.Canceled)
                            {
                                AddMessage("Пользователь отменил загрузку файла " + fileInfo.Name);
                            }
                        }
                        catch (Exception exMove)
                        {
                            Logger.WriteLog(exMove.ToString(), "");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLog(ex.ToString(), "");
                        isErrors = true;
                        try
                        {
                            MoveBadFile(filePath, fileDir, fileName);
                        }
                        catch { }
                    }
                    // The counter advances for every file, whatever its outcome, and is shown when
                    // the next iteration queues updateInitialLabels.
                    curNumber++;
                }
                // Unsigned files always reach this branch, because they leave downloadResult at
                // Error and so set isErrors.
                if (isErrors)
                {
                    new SoundService().EndOperationSound(false);
                    AddMessage("Некоторые файлы не удалось загрузить. Эти файлы перемещены в каталог 'Ошибки'. Подробности в логах (Logs)");
                    if (notSignedFiles.Count > 0)
                    {
                        AddMessage("Эти файлы не были подписаны электронной подписью или не соответствуют подписи");
                        foreach (var notProcessedFile in notSignedFiles)
                        {
                            AddMessage(notProcessedFile);
                        }
                    }

                    AddMessage("Произошли проблемы при загрузке файлов! " + DateTime.Now);
                    // Background is a window property, so it is set through the dispatcher rather
                    // than from the worker thread.
                    Dispatcher.BeginInvoke(new Action(() => Background = new SolidColorBrush(Colors.Red)));
                }
                else
                {
                    new SoundService().EndOperationSound(true);
                    AddMessage(DateTime.Now.ToLongTimeString() + " Загрузка окончена");
                    Dispatcher.BeginInvoke(new Action(() => Background = new SolidColorBrush(Colors.LightGreen)));
                }
            }
            // Set before updateUI is queued, so the window can already be closed by the time the
            // shutdown check runs.
            _workFinished = true;
            // Message and shutdown must run on the UI thread, so invoke using UI dispatcher
            UpdateDelegate updateUI = delegate
                  {
                      if (_mustCloseApplication)
                      {
                          ((App)Application.Current).WndManager.ShowInfoMessage("Чтобы изменения вступили в силу, необходимо перезапустить приложение!");
                          ((App)Application.Current).IsAppInShuttingDownProcess = true;
                          // IsAppInShuttingDownProcess is set before Shutdown so that the rest of
                          // the application can tell that this shutdown was requested on purpose.
                          Application.Current.Shutdown();
                      }
                  };
            Dispatcher.BeginInvoke(updateUI);
        }

        /// <summary>
        /// Mirrors the success move, but into "Ошибки". A failure of the main File.Move reaches the
        /// caller, while failures for the signature file are ignored.
        /// </summary>
        private static void MoveBadFile(string filePath, string fileDir, string fileName)
        {
            string errDir = Path.Combine(fileDir, "Ошибки");
            if (!Directory.Exists(errDir))
            {
                Directory.CreateDirectory(errDir);
            }

            string newPath = Path.Combine(errDir, fileName);
            File.Move(filePath, newPath);

            try
            {
                string sigPath = FileSigner.GetSignedFilePath(filePath);
                string sigName = Path.GetFileName(sigPath);
                string newPath2 = Path.Combine(errDir, sigName);
                File.Move(sigPath, newPath2);
            }
            catch { }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!_workFinished)
            {
                // Cancelling the close keeps the worker from outliving the window it updates
                // through the Dispatcher.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Safe to call from the worker thread and passed as the log callback to the exchange
        /// services. Inserting at index 0 keeps the newest message at the top.
        /// </summary>
        private void AddMessage(string msg)
        {
            UpdateDelegate updateLog = delegate
                                           {
                                               listBoxLogs.Items.Insert(0, msg);
                                           };
            Dispatcher.BeginInvoke(updateLog);
        }

        private bool ShowQuestionDialog(string msg)
        {
            // Blocks until the user answers and returns that answer.
            return ((App)Application.Current).WndManager.ShowQuestionMessage(msg);
        }

        private Guid ShowSelectOrgDialog(string msg)
        {
            Guid uidUl = Guid.Empty;
            // Keeps organisations whose pr_status is 1 or 2 and collapses records with the same
            // namekrat and ogrn to one entry, so ToDictionary does not hit that pair twice. The
            // key shown to the user is "namekrat (ogrn)".
            var organizations = InjectionKernelHelper.Get<IOrganizationsRepository>().Entities
                .Where(o => o.pr_status == 1 || o.pr_status == 2)
                .GroupBy(o => new { o.namekrat, o.ogrn })
                .Select(g => g.FirstOrDefault())
                .ToDictionary(o => o.namekrat + " (" +  o.ogrn + ")", o => (object) o);
            object result = ((App)Application.Current).WndManager.ShowHintDialog(organizations, msg);
            // A null result means nothing was chosen, so Guid.Empty is returned.
            if (result != null)
            {
                uidUl = ((mgo_ul) result).UidUl;
            }
            return uidUl;
        }

        private void CopyToBuffer_OnClick(object sender, RoutedEventArgs e)
        {
            // Copies the log lines in the order they are displayed, newest first, one per line.
            if (listBoxLogs.Items != null && listBoxLogs.Items.Count > 0)
            {
                var logsStr = new StringBuilder();
                foreach (var item in listBoxLogs.Items)
                {
                    logsStr.AppendLine(item.ToString());
                }
                System.Windows.Clipboard.SetDataObject(logsStr.ToString());
            }
        }
    }
}
