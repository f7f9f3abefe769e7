/*
 * Moves files between this client and the remote file service at the database host on port 11890,
 * reporting progress as percentages through a caller-supplied log action. Uploads wrap the local
 * file in a forward-only stream that raises an event after every read, so progress follows how
 * much of the data the service has consumed. Downloads copy the returned stream to disk in
 * 2048-byte chunks, after checking that the target path stays inside the save directory. Both
 * transfer methods catch every exception, log it and return false instead of throwing.
 */
using System;
using System.IO;
using System.ServiceModel;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Services;
using ValmeVan.Presentation.FileServiceRef;

namespace ValmeVan.Presentation.Services
{
    class FileService
    {
        #region FileTransfer
        /// <summary>
        /// fileNameOnServer starts empty and is set just before the upload to a new GUID string
        /// followed by the local file name. The same guid string is also sent to the service.
        /// </summary>
        public static bool SendFileToServer(string filePath, Action<string> logAction, out string fileNameOnServer)
        {
            var result = false;
            fileNameOnServer = "";
            try
            {
                var fi = new FileInfo(filePath);
                using (var fileStream = new FileStream(filePath, FileMode.Open,
                                                            FileAccess.Read))
                {
                    using (var streamWithProgress = new StreamWithProgress(fileStream))
                    {
                        // The handler below captures this value so that a message is logged only
                        // when the whole-number percentage rises. For example, reads reaching 512
                        // and then 600 of 2048 bytes log 25 and then 29.
                        var percentage = 0;
                        logAction("Отправка файла на сервер: " + percentage + "%");
                        streamWithProgress.ProgressChanged += (sender, e) =>
                                                                  {
                                                                      // Guards the division for an empty file; in that
                                                                      // case no percentage is logged.
                                                                      if (e.Length != 0)
                                                                      {
                                                                          // Multiplies before dividing in long arithmetic, so
                                                                          // integer division does not truncate small fractions
                                                                          // to 0.
                                                                          var currentPercentage = (int) ((e.BytesRead*100)/e.Length);
                                                                          if (currentPercentage > percentage)
                                                                          {
                                                                              percentage = currentPercentage;
                                                                              logAction("Отправлено " + percentage + "%");
                                                                          }

                                                                      }
                                                                  };
                        var fileServiceClient = new FileServiceClient()                            
                            {Endpoint = {Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/FileService")}};

                        var fileGuid = Guid.NewGuid().ToString();
                        fileNameOnServer = fileGuid + fi.Name;

                        // The service reads from streamWithProgress during this call, which is
                        // when the progress handler runs.
                        fileServiceClient.UploadFile(fi.Name, fi.Length, fileGuid, streamWithProgress);
                        fileServiceClient.Close();
                        logAction("Отправка окончена");
                    }
                }
                result = true;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.ToString(), "");
            }
            return result;
        }

        /// <summary>
        /// fileName is passed by ref, so the name the service returns replaces it before it is used
        /// to build the local path.
        /// </summary>
        public static bool DownloadFileFromServer(string fileName, Action<string> logAction, string saveDir)
        {
            var result = false;
            try
            {
                var fileServiceClient = new FileServiceClient();
                fileServiceClient.Endpoint.Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/FileService");
                string length;
                Stream m_Stream;
                var fileLength = fileServiceClient.DownloadFile(ref fileName, out length, out m_Stream);
                var saveFileName = Path.Combine(saveDir, fileName);
                // Rejects a returned name that resolves outside saveDir, for example one with '..'
                // segments or an absolute path. The stream and client are released before
                // throwing, and the catch below turns the exception into false.
                if (!IsInsideFolder(saveFileName, saveDir))
                {
                    m_Stream.Dispose();
                    fileServiceClient.Close();
                    throw new InvalidOperationException("Недопустимое имя файла: " + fileName);
                }
                // CreateNew makes the open fail when the file already exists, so an existing file
                // is never overwritten.
                using (var fileStream = new FileStream(saveFileName, FileMode.CreateNew, FileAccess.Write))
                {
                    int bufferSize = 2048;
                    var buffer = new byte[bufferSize];

                    while (true)
                    {
                        var bytesRead = m_Stream.Read(buffer, 0, bufferSize);

                        if (bytesRead == 0)
                            break;

                        fileStream.Write(buffer, 0, bytesRead);
                        // The percentage is bytes written so far against the fileLength the
                        // service returned; for example, 4096 of 8192 bytes gives 50.
                        var percentage = (int) ((fileStream.Position*100)/fileLength);
                        logAction("Скачано " + percentage + "%");
                    }
                    fileStream.Close();
                }

                m_Stream.Dispose();
                fileServiceClient.Close();

                logAction("Скачивание окончено");
                result = true;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.ToString(), "");
            }
            return result;
        }

        /// <summary>
        /// Normalizes both paths and adds a trailing separator to the base, so "C:\data" does not
        /// match "C:\data2\x". The comparison ignores case, and an empty folder means the current
        /// directory.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        public static void DeleteFile(string fileName)
        {
            var fileServiceClient = new FileServiceClient() {Endpoint = { Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/FileService") }};
            fileServiceClient.DeleteFile(fileName);
            fileServiceClient.Close();
        }

        #endregion

        /// <summary>
        /// Read-only, forward-only wrapper over a FileStream that counts the bytes read. After each
        /// Read it raises ProgressChanged with the running total and the file length captured at
        /// construction.
        /// </summary>
        private class StreamWithProgress : Stream
        {
            public class ProgressChangedEventArgs : EventArgs
            {
                public long BytesRead;
                public long Length;

                public ProgressChangedEventArgs(long length) : this(0, length)
                {
                }

                public ProgressChangedEventArgs(long BytesRead, long length)
                {
                    this.BytesRead = BytesRead;
                    Length = length;
                }
            }

            public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
            private readonly FileStream _file;
            private long _bytesRead;
            private readonly long _length;

            public StreamWithProgress(FileStream file)
            {
                _file = file;
                _length = file.Length;
                _bytesRead = 0;

                if (ProgressChanged != null)
                    ProgressChanged(this, new ProgressChangedEventArgs(_bytesRead, _length));
            }

            /// <summary>
            /// Fraction of the file consumed so far; for example, 512 of 2048 bytes gives 0.25.
            /// </summary>
            public double GetProgress()
            {
                return _bytesRead/(double) _file.Length;
            }

            #region Properties

            public override bool CanRead
            {
                get { return true; }
            }

            public override bool CanSeek
            {
                get { return false; }
            }

            public override bool CanWrite
            {
                get { return false; }
            }

            public override void Flush()
            {
            }

            public override long Length
            {
                get { throw new Exception("The method or operation is not implemented."); }
            }

            public override long Position
            {
                get { return _bytesRead; }
                set { throw new Exception("The method or operation is not implemented."); }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Delegates to the file and adds the bytes actually returned, which can be fewer than
            /// count and are 0 at the end. It then reports the new total.
            /// </summary>
            public override int Read(Byte[] buffer, int offset, int count)
            {
                var bytesRead = _file.Read(buffer, offset, count);
                _bytesRead += bytesRead;

                if (ProgressChanged != null)
                    ProgressChanged(this, new ProgressChangedEventArgs(_bytesRead, _length));

                return bytesRead;
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            public override void SetLength(long value)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            public override void Write(Byte[] buffer, int offset, int count)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            #endregion
        }
    }
}
