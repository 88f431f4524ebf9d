/*
 * Turns capture and file messages received over the event broker into FileCaptured publications
 * for finished files. It keeps at most one pending path in _file. An open message first flushes
 * any earlier pending file and then records the new path. Close, save and end messages flush the
 * pending file. A flush publishes only when the path still exists on disk, then always forgets it.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Practices.CompositeUI.EventBroker;
using MamClient2.Infrastructure.Interface;
using EdiusMamAgent;

namespace MamClient2.ImportStation
{
    public class EdiusImportService : IEdiusImportService
    {

        /// <summary>
        /// 文件捕获事件
        /// </summary>
        [EventPublication("FileCaptured", PublicationScope.WorkItem)]
        public event EventHandler<FileCapturedEventArgs> FileCaptured;

        /// <summary>
        /// 接收ES event的响应方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        [EventSubscription("EdiusEventReceived", Thread=ThreadOption.UserInterface)]
        public void OnEdiusEventReceived(object sender, EdiusEventArgs eventArgs)
        {
            // The open cases call FileDone before FileCreated so an earlier file is published
            // before its path is overwritten. For example, opening A and then B publishes A and
            // leaves B pending.
            switch (eventArgs.Msg)
            {
                case MamCommandMessages.BeginCapture:
                    {
                        // BeginCapture only traces and leaves any pending file untouched.
                        Trace.TraceInformation("MamCommandMessages.BeginCapture");
                        break;
                    }
                case MamCommandMessages.BeginCaptureFile:
                    {
                        Trace.TraceInformation("MamCommandMessages.BeginCaptureFile");
                        Trace.TraceInformation(eventArgs.Info);
                        FileDone();
                        FileCreated(eventArgs.Info);
                        break;
                    }
                case MamCommandMessages.EndCapture:
                    {
                        Trace.TraceInformation("MamCommandMessages.EndCapture");
                        FileDone();
                        break;
                    }
                //ES4.0 file save event
                case MamCommandMessages.MXFOpenFile:
                    {
                        FileDone();
                        FileCreated(eventArgs.Info);
                        break;
                    }
                case MamCommandMessages.MXFCloseFile:
                    {
                        FileDone();
                        break;
                    }
                case MamCommandMessages.MXFSaveFile:
                    {
                        FileDone();
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Path of the file currently being written, or null when none is pending.
        /// </summary>
        private string _file;

        private void FileCreated(string file)
        {
            _file = file;
        }

        /// <summary>
        /// A second close or save in a row finds _file null and publishes nothing. A path that no
        /// longer exists is dropped without an event.
        /// </summary>
        private void FileDone()
        {
            if (_file != null && File.Exists(_file))
            {
                FireFileCaptured(_file);
            }
            _file = null;
        }

        /// <summary>
        /// 触发文件捕获事件
        /// </summary>
        /// <param name="file"></param>
        protected virtual void FireFileCaptured(string file)
        {
            // The null check skips raising the event when nothing has subscribed.
            if (FileCaptured != null)
            {
                FileCaptured(this, new FileCapturedEventArgs(file));
            }
        }
    }
}
