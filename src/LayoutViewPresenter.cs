/*
 * Runs the import station. It places the detail, folder, history and player views and two material
 * lists in their workspaces, then handles the import, apply, attach, move, re-pattern and delete
 * commands for the import list. Each command follows the same path. A dialog or the current
 * selection supplies the materials or files. The folder/pattern service supplies a destination.
 * The material service or material manager does the server work, and every result is published as
 * MaterialChanged, WatchMaterialStatus or MaterialRemoved. The selected folder is shared through
 * WorkItem.State["DefaultFolderId"]. Command enablement is recomputed from the import list's
 * selection, the folder's rights and which dock parts are open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MamClient2.Infrastructure.Interface;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Commands;
using System.Windows.Forms;
using Mam.Server;
using Mam;
using DevExpress.XtraEditors;
using Mam.Entity;
using System.IO;

namespace MamClient2.ImportStation
{
    /// <summary>
    /// Presenter for the import station's layout view; it depends on the base StationPresenter for
    /// the work item, view placement, layout loading and selection lookup.
    /// </summary>
    public class LayoutViewPresenter:StationPresenter<ILayoutView>
    {
        /// <summary>
        /// Used by ApplyImportedFileCmd, which reads ServerHandle.MaterialManager on every call,
        /// and for the EnableTapeless application setting.
        /// </summary>
        private IClientEntrance _clientEntranceService;
        private IMaterialService _materialService;
        /// <summary>
        /// Captured once when the ClientEntrance property is injected; move, re-pattern and delete
        /// go through this stored manager.
        /// </summary>
        private IMaterialManager _matMgr;
        private IUserCanDoWhatService _userCanDoWhatSvc;
        private IMessageBoxService _msgBoxSvc;
        private IFolderPatternDialogService _folderPatternDlgSvc;
        private IOptionStoreService _optionStore;

        /// <summary>
        /// Raised through FireMaterialUpdated after every create, attach, apply, re-pattern and
        /// move, so views in this work item can refresh the affected material.
        /// </summary>
        [EventPublication("MaterialChanged", Microsoft.Practices.CompositeUI.EventBroker.PublicationScope.WorkItem)]
        public event EventHandler<MamEventArgs<Mam.Entity.Material>> MaterialUpdated;

        /// <summary>
        /// Published globally, unlike the other two events, and raised after creates, attaches and
        /// applies but not after moves or pattern changes.
        /// </summary>
        [EventPublication("WatchMaterialStatus", PublicationScope.Global)]
        public event EventHandler<MamEventArgs<Mam.Entity.Material>> WatchMaterialStatus;

        /// <summary>
        /// Carries only the deleted material's id, because the material no longer exists on the
        /// server.
        /// </summary>
        [EventPublication("MaterialRemoved", Microsoft.Practices.CompositeUI.EventBroker.PublicationScope.WorkItem)]
        public event EventHandler<MamEventArgs<int>> MaterialRemoved;

        [ServiceDependency]
        public IClientEntrance ClientEntranceService
        {
            set { _clientEntranceService = value; }
        }

        [ServiceDependency]
        public IMaterialService MaterialService
        {
            set { _materialService = value; }
        }

        /// <summary>
        /// A second injection of the same service type; it keeps only the entrance's material
        /// manager, not the entrance itself.
        /// </summary>
        [ServiceDependency]
        public IClientEntrance ClientEntrance
        {
            set { _matMgr = value.ServerHandle.MaterialManager; }
        }

        [ServiceDependency]
        public IUserCanDoWhatService UserCanDoWhatSvc
        {
            set { _userCanDoWhatSvc = value; }
        }

        [ServiceDependency]
        public IMessageBoxService MsgBoxSvc
        {
            set { _msgBoxSvc = value; }
        }

        [ServiceDependency]
        public IFolderPatternDialogService FolderPatternDlgSvc
        {
            set { _folderPatternDlgSvc = value; }
        }

        [ServiceDependency]
        public IOptionStoreService OptionStore
        {
            set { _optionStore = value; }
        }

        /// <summary>
        /// Kept in WorkItem.State rather than a field, so anything else in the work item that reads
        /// "DefaultFolderId" sees the same folder; it reads 0 until a folder has been selected.
        /// </summary>
        private int FolderId
        {
            get
            {
                Object obj = WorkItem.State["DefaultFolderId"];
                return obj != null?(int)obj:0;
            }
            set
            {
                WorkItem.State["DefaultFolderId"] = value;
            }
        }

        /// <summary>
        /// Calls base first and then places every view, so the views exist before LoadLayout
        /// arranges them and before SetCommandStatus queries the import list's selection.
        /// </summary>
        public override void OnViewReady()
        {
            base.OnViewReady();

            ShowViewInWorkspace<MaterialDetailPart.MaterialView>("MaterialDetailPartWorkspace");
            ShowViewInWorkspace<FolderPart.FolderPartView>("FolderPartWorkspace");
            ShowViewInWorkspace<MaterialOperationHistoryPart.MatOpHistoryView>("MediaAuditHistoryPartWorkspace");
            ShowViewInWorkspace<PlayerPart.PlayerView>("PlayerPartWorkpace");

            MaterialListPart.MatListView importMatsView = ShowViewInWorkspace<MaterialListPart.MatListView>("MaterialListPartWorkspace");
            // Both lists get the same two states, Available and Corrupted; this import list passes
            // true and the finished list below passes false, to both its search alter and its
            // filter.
            importMatsView.SearchAlter = new SearchFilterLib.FixedMatStateAlter(new MaterialState[] {MaterialState.Available, MaterialState.Corrupted }, true);
            importMatsView.MatFilter = new SearchFilterLib.MaterialStateFilter(new MaterialState[] { MaterialState.Available, MaterialState.Corrupted }, true);
            // The tag is what SetCommandStatus and the context-menu handler compare with
            // PartNames.ImportMats to recognise this list.
            importMatsView.StringTag = PartNames.ImportMats;

            MaterialListPart.MatListView finishedMatsView = ShowViewInWorkspace<MaterialListPart.MatListView>("FinishedMaterialListPartWorkspace");
            finishedMatsView.SearchAlter = new SearchFilterLib.FixedMatStateAlter(new MaterialState[] { MaterialState.Available, MaterialState.Corrupted }, false);
            finishedMatsView.MatFilter = new SearchFilterLib.MaterialStateFilter(new MaterialState[] { MaterialState.Available, MaterialState.Corrupted }, false);
            finishedMatsView.StringTag = PartNames.AppliedImportMats;

            LayoutManager.LoadLayout();
            SetCommandStatus(PartNames.ImportMats);
        }

        public void OnCloseView()
        {
            CloseView();
        }

        /// <summary>
        /// Creates a child work item for the capture controller and terminates it as soon as Run
        /// returns.
        /// </summary>
        [CommandHandler("PopopCaptureWindow")]
        public void PopopCaptureWindowCmd(object sender, EventArgs args)
        {
            ControlledWorkItem<PegasusCapturePart.PegasusCaptrueController> captureController = WorkItem.WorkItems.AddNew<ControlledWorkItem<PegasusCapturePart.PegasusCaptrueController>>();
            captureController.Controller.Run();
            captureController.Terminate();
        }

        /// <summary>
        /// Recursively collects every file under folder into two parallel lists: each file path
        /// goes into listFiles and, at the same index, the top-level rootFolder path goes into
        /// listRootDirs. rootFolder is passed unchanged through the recursion, so nested files
        /// still record the outermost folder. For example, a root pkg containing a.mxf and
        /// sub/b.xml yields files [pkg/a.mxf, pkg/sub/b.xml] and dirs [pkg, pkg].
        /// </summary>
        private void AddFiles(IFolder folder, List<string> listFiles, IFolder rootFolder, List<string> listRootDirs, string mainFile)
        {
            foreach (IFile file in folder.GetSubFiles())
            {
                listFiles.Add(file.FullPath);
                listRootDirs.Add(rootFolder.FullPath);
            }
            foreach (IFolder mySubFolder in folder.GetSubFolders())
                AddFiles(mySubFolder, listFiles, rootFolder, listRootDirs, mainFile);
        }

        /// <summary>
        /// Writes the package descriptor as UTF-8 XML. A DirStruct root holds Version, MainFile and
        /// FileNumber, followed by File0..FileN-1 and then Dir0..DirN-1. The shared index keeps
        /// FileK and DirK paired, which is why the two lists must stay the same length. With two
        /// files the elements are File0, File1, Dir0, Dir1 and FileNumber is 2.
        /// </summary>
        private void MakeDirStructFile(List<string> listFiles, List<string> listRootDirs, string mainFile, string tempFile)
        {
            using (System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(tempFile, System.Text.Encoding.UTF8))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("DirStruct");

                writer.WriteElementString("Version", "1.0");
                writer.WriteElementString("MainFile", mainFile);
                writer.WriteElementString("FileNumber", listFiles.Count.ToString());

                int i = 0;
                foreach (string filename in listFiles)
                {
                    writer.WriteElementString("File" + i.ToString(), filename);
                    i++;
                }
                i = 0;
                foreach (string filename in listRootDirs)
                {
                    writer.WriteElementString("Dir" + i.ToString(), filename);
                    i++;
                }

                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Close();
            }
        }

        /// <summary>
        /// Imports a file package. The main file becomes a material, and every other file, plus a
        /// generated directory descriptor, becomes an attachment of it.
        /// </summary>
        [CommandHandler("ImportTapelessFile")]
        public void ImportTapelessFileCmd(object sender, EventArgs args)
        {
            FilePackageView packageView = WorkItem.SmartParts.AddNew<FilePackageView>();
            WorkItem.Workspaces["ModalWindows"].Show(packageView);
            // Nothing is collected or written if the dialog is cancelled or no main file was
            // chosen.
            if (packageView.DialogResult != DialogResult.OK || String.IsNullOrEmpty(packageView.MainFile))
                return;

            List<string> listFiles = new List<string>();
            List<string> listRootDirs = new List<string>();

            // A top-level file records its own directory as its root, while a folder records
            // itself as the root for every file beneath it.
            foreach (IBasicFile basicf in packageView.RootList)
            {
                if (basicf is IFile)
                {
                    listFiles.Add(basicf.FullPath);
                    listRootDirs.Add(Path.GetDirectoryName(basicf.FullPath));
                }
                else
                {
                    IFolder folder = basicf as IFolder;
                    AddFiles(folder, listFiles, folder, listRootDirs, packageView.MainFile);
                }
            }

            // An empty package, for example folders with no files, stops here before the
            // descriptor is written or the user is asked for a destination.
            if (listFiles.Count <= 0)
                return;
            // The descriptor has a fixed name in the temp directory, so each tapeless import
            // overwrites the previous one.
            string tempFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "DIRFILE.MAM");
            MakeDirStructFile(listFiles, listRootDirs, packageView.MainFile, tempFile);
            // The descriptor is appended only after it is written, so it is uploaded as an
            // attachment but is not listed inside itself.
            listFiles.Add(tempFile);
            // The picker starts at the current FolderId; both the returned folder id and pattern
            // id must be positive, otherwise the import is abandoned.
            KeyValuePair<int, int> folderPatternIds = this._folderPatternDlgSvc.PickFolderAndPattern(null, FolderId, 0);
            if (folderPatternIds.Key <= 0 || folderPatternIds.Value <= 0)
                return;
            Cursor.Current = Cursors.WaitCursor;
            Mam.Entity.Material defaultMatObj = null;
            // The reporter counts one step, so only the main file is tracked and cancellation can
            // stop only the main material's creation.
            using (IProcessReporter reporter = WorkItem.Services.Get<IProcessReporterService>().CreateReporter(Resources.ImportFile, 1))
            {
                reporter.Next(packageView.MainFile);
                if (!reporter.IsPendingCancel)
                {
                    try
                    {
                        // The created main material supplies the folder id and parent id for all
                        // attachments below.
                        defaultMatObj = _materialService.CreateMaterial(packageView.MainFile, folderPatternIds.Key, folderPatternIds.Value, null);
                        FireMaterialUpdated(defaultMatObj);
                        FireWatchMaterialStatus(defaultMatObj);
                    }
                    catch (Exception ex)
                    {
                        DevExpress.XtraEditors.XtraMessageBox.Show(packageView.MainFile + "\r\n" + ex.Message, Resources.ImportFileError,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            // A main material that failed or was cancelled leaves nothing to attach to.
            if (defaultMatObj == null)
            {
                // The wait cursor set above is restored on this early exit as well.
                Cursor.Current = Cursors.Default;
                return;
            }
            // The main file is skipped only if its path matches an entry exactly as a string;
            // every other collected file, including the descriptor, becomes an attachment.
            foreach (string matfile in listFiles)
            {
                if (matfile != packageView.MainFile)
                {
                    try
                    {
                        // Attachments go into the main material's folder as returned by the
                        // server. A failure shows a message for that file, and the loop continues
                        // with the rest.
                        Mam.Entity.Material matobj = _materialService.CreateAttachment(matfile, defaultMatObj.FolderId, defaultMatObj.Id);
                        FireMaterialUpdated(matobj);
                        FireWatchMaterialStatus(matobj);
                    }
                    catch (Exception ex)
                    {
                        DevExpress.XtraEditors.XtraMessageBox.Show(matfile + "\r\n" + ex.Message, Resources.ImportFileError,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
            }
            Cursor.Current = Cursors.Default;
            // The completion message is shown even if some attachments failed, because each
            // failure has already been reported in its own box.
            DevExpress.XtraEditors.XtraMessageBox.Show("素材导入完成！");
        }

        /// <summary>
        /// Imports any number of chosen media files as separate materials, all placed in one folder
        /// with one pattern.
        /// </summary>
        [CommandHandler("ImportFile")]
        public void ImportFileCmd(object sender, EventArgs args)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = Resources.ChooseMatFiles;
            ofd.Filter = Resources.VideoFiles +
                "|*.MPG;*.MPEG;*.MOV;*.WMV;*.AVI;*.MP4;*.RMVB;*.3GP;*.3G2;*.QT;*.FLV;*.SWF;*.DAT;*.ASF;*.AVS;*.DPS;*.DTS;*.M2TS;*.264;*.H264;*.MTS;*.M2V;*.M2P;*.M2T;*.TS;*.VOB;*.MXF|" +
                Resources.AudioFiles +
                "|*.MP3;*.WAV;*.WMA;*.RM;*.AC3;*.MP2;*.M2A;*.AIFF;*.AIF;*.MID|" + 
                Resources.ImageFiles +
                "|*.JPG;*.JPEG;*.BMP;*.GIF;*.PNG;*.TIFF;*.TGA;*.PSD;*.ICO|" +
                Resources.AllFiles +
                " (*.*)|*.*";
            ofd.Multiselect = true;
            if (ofd.ShowDialog() != DialogResult.OK)
                return;
            // Folder and pattern are picked once for the whole batch; a non-positive id from
            // either abandons the import before any file is created.
            KeyValuePair<int, int> folderPatternIds = this._folderPatternDlgSvc.PickFolderAndPattern(null, FolderId, 0);
            if (folderPatternIds.Key <= 0 || folderPatternIds.Value <= 0)
                return;
            Cursor.Current = Cursors.WaitCursor;
            // The using statement has no braces, so the reporter's scope is the foreach below; one
            // step per file. Cancelling stops the remaining files, but materials already created
            // stay.
            using (IProcessReporter reporter = WorkItem.Services.Get<IProcessReporterService>().CreateReporter(Resources.ImportFile, ofd.FileNames.Length))
            foreach (string filename in ofd.FileNames)
            {
                reporter.Next(filename);
                if (reporter.IsPendingCancel)
                    break;

                // Each file's failure is shown with its path, and the loop moves on to the next
                // file.
                try
                {
                    Mam.Entity.Material matobj = _materialService.CreateMaterial(filename, folderPatternIds.Key, folderPatternIds.Value, null);
                    FireMaterialUpdated(matobj);
                    FireWatchMaterialStatus(matobj);
                }
                catch (Exception ex)
                {
                    DevExpress.XtraEditors.XtraMessageBox.Show(filename + "\r\n" + ex.Message, Resources.ImportFileError, 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Applies the selected top-level materials by starting and finishing an update with
        /// WorkState.Normal, then re-reading each one so the published copy reflects the server's
        /// state.
        /// </summary>
        [CommandHandler("ApplyImportedFile")]
        public void ApplyImportedFileCmd(object sender, EventArgs args)
        {
            List<Mam.Entity.Material> mats = SelectedMatsOf(PartNames.ImportMats);
            using (IProcessReporter reporter = WorkItem.Services.Get<IProcessReporterService>().CreateReporter(Resources.ApplyMat, mats.Count))
            {
                foreach (Mam.Entity.Material mat in mats)
                {
                    reporter.Next(String.Format(Resources.ApplyMatXX, mat.Id, mat.Name));
                    if (reporter.IsPendingCancel)
                        break;
                    // Attachments are skipped, although they still use up a reporter step.
                    if (mat.ParentMatId > 0)
                        continue;
                    // Only InvalidOperationException is caught and shown; other exceptions
                    // propagate out of the loop.
                    try
                    {
                        _clientEntranceService.ServerHandle.MaterialManager.StartUpdateMaterial(mat.Id);
                        _clientEntranceService.ServerHandle.MaterialManager.FinishUpdateMaterial(mat.Id, WorkState.Normal);

                        Mam.Entity.Material refreshedMat = _clientEntranceService.ServerHandle.MaterialManager.GetMaterial(mat.Id);
                        FireMaterialUpdated(refreshedMat);
                        FireWatchMaterialStatus(refreshedMat);
                    }
                    catch (System.InvalidOperationException ex)
                    {
                        _msgBoxSvc.ShowError(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Adds attachment files to the first selected material. SetCommandStatus enables this
        /// command only when exactly one top-level material is selected.
        /// </summary>
        [CommandHandler("ImportAttachments")]
        public void ImportAttachmentsCmd(object sender, EventArgs args)
        {
            Mam.Entity.Material mat = SelectedMatsOf(PartNames.ImportMats)[0];
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = Resources.ChooseAttachment;
            ofd.Filter = Resources.AttachmentFiles + "(*.ppt;*.jpg;*.doc;*.txt)|*.ppt;*.jpg;*.doc;*.txt|" + Resources.AllFiles + " (*.*)|*.*";
            ofd.Multiselect = true;
            if (ofd.ShowDialog() != DialogResult.OK)
                return;
            Cursor.Current = Cursors.WaitCursor;
            foreach (string filename in ofd.FileNames)
            {
                // Each file becomes an attachment in the parent's folder under the parent's id;
                // there is no per-file error handling here.
                Mam.Entity.Material matobj = _materialService.CreateAttachment(filename, mat.FolderId, mat.Id);
                FireMaterialUpdated(matobj);
                FireWatchMaterialStatus(matobj);
            }
            Cursor.Current = Cursors.Arrow;
        }

        /// <summary>
        /// Sets one picked pattern on every selected material, skipping those that already have it.
        /// </summary>
        [CommandHandler("SetMaterialPattern")]
        public void SetMaterialPatternCmd(object sender, EventArgs args)
        {
            List<Mam.Entity.Material> mats = SelectedMatsOf(PartNames.ImportMats);
            if (mats.Count == 0)
                return;

            int pattern_id = this._folderPatternDlgSvc.PickPattern(null, 0);
            if (pattern_id <= 0)
                return;
            using (IProcessReporter reporter = WorkItem.Services.Get<IProcessReporterService>().CreateReporter(Resources.SetMatPattern, mats.Count))
            foreach (Mam.Entity.Material mat in mats)
            {
                reporter.Next(String.Format(Resources.SetMaterialPatternXX, mat.Id, mat.Name));
                if (reporter.IsPendingCancel)
                    break;

                if (mat.PatternId == pattern_id)
                    continue;
                // The material is re-read after the change so the published copy carries the
                // server's state; only MaterialChanged is raised.
                _matMgr.SetMaterialPattern(mat.Id, pattern_id);
                Mam.Entity.Material refreshedMat = _matMgr.GetMaterial(mat.Id);
                FireMaterialUpdated(refreshedMat);
            }
        }

        /// <summary>
        /// Moves the selected materials to a picked folder, skipping those already there.
        /// </summary>
        [CommandHandler("MoveMaterial")]
        public void MoveMaterialCmd(object sender, EventArgs args)
        {
            List<Mam.Entity.Material> mats = SelectedMatsOf(PartNames.ImportMats);
            if (mats.Count == 0)
                return;
            int folderid = this._folderPatternDlgSvc.PickFolder(null, 0);
            if (folderid <= 0)
                return;
            using (IProcessReporter reporter = WorkItem.Services.Get<IProcessReporterService>().CreateReporter(Resources.MoveMat, mats.Count))
            foreach (Mam.Entity.Material mat in mats)
            {
                reporter.Next(String.Format(Resources.MoveMaterialXX, mat.Id, mat.Name));
                if (reporter.IsPendingCancel)
                    break;

                if (mat.FolderId == folderid)
                    continue;
                _matMgr.SetMaterialFolder(mat.Id, folderid);
                // Instead of being re-read from the server, the local object is updated and
                // published.
                mat.FolderId = folderid;
                FireMaterialUpdated(mat);
            }
        }

        /// <summary>
        /// Deletes each selected material through the stored manager and raises MaterialRemoved
        /// with its id. Cancelling through the reporter stops the remaining deletions, but ones
        /// already done stay.
        /// </summary>
        [CommandHandler("DeleteMaterial")]
        public void DeleteMaterialCmd(object sender, EventArgs args)
        {
            List<Mam.Entity.Material> mats = SelectedMatsOf(PartNames.ImportMats);

            using (IProcessReporter reporter = WorkItem.Services.Get<IProcessReporterService>().CreateReporter(Resources.DeleteMat, mats.Count))
            foreach (Mam.Entity.Material mat in mats)
            {
                reporter.Next(String.Format(Resources.DeleteMaterialXX, mat.Id, mat.Name));
                if (reporter.IsPendingCancel)
                    break;

                _matMgr.DelMaterial(mat.Id);
                FireMaterialRemoved(mat.Id);
            }
        }

        /// <summary>
        /// Remembers the selected folder for later imports and enables the two import commands only
        /// if the user may create materials in that folder.
        /// </summary>
        [EventSubscription("FolderSelected", ThreadOption.UserInterface)]
        public void OnFolderSelected(object sender, MamEventArgs<MamFolder> eventArgs)
        {
            this.FolderId = eventArgs.Data.Id;

            bool canCreateMat = _userCanDoWhatSvc.Can(FolderId, UserRights.CreateMaterial);
            WorkItem.Commands["ImportFile"].Status = canCreateMat ? CommandStatus.Enabled : CommandStatus.Disabled;
            WorkItem.Commands["ImportTapelessFile"].Status = canCreateMat ? CommandStatus.Enabled : CommandStatus.Disabled;
        }

        /// <summary>
        /// Reacts only to the import list's tag; other tags leave command states unchanged. Apply
        /// follows CanApplyMaterial, attaching needs exactly one selected material with ParentMatId
        /// 0, and delete, move and re-pattern need any selection.
        /// </summary>
        protected override void SetCommandStatus(string tag)
        {
            if (tag == PartNames.ImportMats)
            {
                List<Mam.Entity.Material> mats = SelectedMatsOf(tag);
                WorkItem.Commands["ApplyImportedFile"].Status = CanApplyMaterial(mats) ? CommandStatus.Enabled : CommandStatus.Disabled;
                WorkItem.Commands["ImportAttachments"].Status = (mats.Count == 1 && mats[0].ParentMatId == 0) ? CommandStatus.Enabled : CommandStatus.Disabled;
                WorkItem.Commands["DeleteMaterial"].Status = mats.Count > 0 ? CommandStatus.Enabled : CommandStatus.Disabled;
                WorkItem.Commands["MoveMaterial"].Status = mats.Count > 0 ? CommandStatus.Enabled : CommandStatus.Disabled;
                WorkItem.Commands["SetMaterialPattern"].Status = mats.Count > 0 ? CommandStatus.Enabled : CommandStatus.Disabled;
            }
        }

        /// <summary>
        /// The capture item is added only when an IPegasusCardService is registered. Move,
        /// re-pattern and tapeless import get no toolbar button here; they are reached through the
        /// import list's context menu.
        /// </summary>
        override protected void AddToolBarButtons()
       {
           IShellUIExtensionService extSvc = WorkItem.Services.Get<IShellUIExtensionService>();
           extSvc.AddTopMenu(Resources.Import);
           extSvc.AddToolBarSeparator();
           if (WorkItem.Services.Get<IPegasusCardService>() != null)
               extSvc.AddSubmenuItemAndButton(Resources.Import, WorkItem.Commands["PopopCaptureWindow"], Resources.Capture, Resources.cd);
           extSvc.AddSubmenuItemAndButton(Resources.Import, WorkItem.Commands["ImportFile"], Resources.ImportFile, Resources.films);
           extSvc.AddSubmenuItemAndButton(Resources.Import, WorkItem.Commands["ImportAttachments"], Resources.ImportAttachments, Resources.email_open_image);
           extSvc.AddSubmenuItemAndButton(Resources.Import, WorkItem.Commands["ApplyImportedFile"], Resources.Apply, Resources.accept);
           extSvc.AddSubmenuItemAndButton(Resources.Import, WorkItem.Commands["DeleteMaterial"], Resources.Delete, Resources.cross);
       }

        /// <summary>
        /// The null check skips raising when nothing is subscribed.
        /// </summary>
        protected virtual void FireMaterialRemoved(int matId)
        {
            if (MaterialRemoved != null)
                MaterialRemoved(this, new MamEventArgs<int>(matId));
        }

        protected virtual void FireWatchMaterialStatus(Mam.Entity.Material mat)
        {
            if (null != WatchMaterialStatus)
                WatchMaterialStatus(this, new MamEventArgs<Mam.Entity.Material>(mat));
        }

        /// <summary>
        /// Creates a material from a captured file in the current FolderId, which is 0 if no folder
        /// was selected, using the import pattern id from the option store. The event's Mat is
        /// passed only if it is a Material, otherwise null.
        /// </summary>
        [EventSubscription("FileCaptured", ThreadOption.UserInterface)]
        public void OnFileCaptured(object sender, FileCapturedEventArgs eventArgs)
        {
            Mam.Entity.Material matobj = _materialService.CreateMaterial(eventArgs.File, this.FolderId,
                this._optionStore.Options.EdiusImportPatternId, eventArgs.Mat as Mam.Entity.Material);
            FireMaterialUpdated(matobj);
            FireWatchMaterialStatus(matobj);
        }

        /// <summary>
        /// When the import list is among the open dock parts, both import commands are enabled
        /// outright, regardless of the rights check in OnFolderSelected, and the selection-based
        /// states are recomputed. Otherwise only apply, attach and delete are disabled; move and
        /// re-pattern keep their states.
        /// </summary>
        [EventSubscription("OpenedDockPartsChanged", ThreadOption.UserInterface)]
        public void OnOpenedDockPartsChanged(object sender, MamEventArgs<List<string>> eventArgs)
        {
            if (eventArgs.Data.Contains(PartNames.ImportMats))
            {
                WorkItem.Commands["ImportFile"].Status = CommandStatus.Enabled;
                WorkItem.Commands["ImportTapelessFile"].Status = CommandStatus.Enabled;
                SetCommandStatus(PartNames.ImportMats);
            }
            else
            {
                WorkItem.Commands["ApplyImportedFile"].Status = CommandStatus.Disabled;
                WorkItem.Commands["ImportAttachments"].Status = CommandStatus.Disabled;
                WorkItem.Commands["DeleteMaterial"].Status = CommandStatus.Disabled;
            }
        }

        /// <summary>
        /// Adds the import commands to the context menu only for a list tagged as the import list.
        /// Entries with null text act as separators.
        /// </summary>
        [EventSubscription("RequireMaterialListContextMenuCommands", ThreadOption.UserInterface)]
        public void OnRequireMaterialListContextMenuCommands(object sender, MatListCommandEventArgs eventArgs)
        {
            ITagHolder tagHolder = sender as ITagHolder;
            if (tagHolder != null && tagHolder.StringTag == PartNames.ImportMats)
            {   // add import cmds.
                eventArgs.Commands.Add("ImportFile", Resources.ImportFile);
                eventArgs.Commands.Add("ImportAttachments", Resources.ImportAttachments);
                // The tapeless entry appears only when the EnableTapeless setting equals "true",
                // ignoring case; a missing setting defaults to "false".
                if (string.Compare(_clientEntranceService.GetAppSetting("EnableTapeless", "false"), "true", true) == 0)
                    eventArgs.Commands.Add("ImportTapelessFile", Resources.ImportTapelessFile);
                eventArgs.Commands.Add(Constants.CommandNames.RandomSeparatorName, (string)null);
                eventArgs.Commands.Add("MoveMaterial", Resources.MoveMat);
                eventArgs.Commands.Add("SetMaterialPattern", Resources.SetMatPattern);
                eventArgs.Commands.Add(Constants.CommandNames.RandomSeparatorName, (string)null);
                eventArgs.Commands.Add("ApplyImportedFile", Resources.Apply);
                eventArgs.Commands.Add("DeleteMaterial", Resources.Delete);
            }
        }

        /// <summary>
        /// Ignores attachments, refuses if any top-level material is not Available, and requires at
        /// least one top-level material. For example, [attachment, Available] gives true,
        /// [attachment] gives false and [Available, Corrupted] gives false.
        /// </summary>
        private bool CanApplyMaterial(List<Mam.Entity.Material> mats)
        {
            int cnt = 0;
            foreach (Mam.Entity.Material mat in mats)
            {
                if (mat.ParentMatId > 0)
                    continue;
                if (mat.State != MaterialState.Available)
                    return false;
                cnt++;
            }
            return cnt > 0;
        }

        /// <summary>
        /// Raised after each create, apply, re-pattern and move; the null check skips raising when
        /// nothing is subscribed.
        /// </summary>
        protected virtual void FireMaterialUpdated(Mam.Entity.Material mat)
        {
            if (MaterialUpdated != null)
                MaterialUpdated(this, new MamEventArgs<Mam.Entity.Material>(mat));
        }

        /// <summary>
        /// Identifies this station to the base presenter by the import station title constant.
        /// </summary>
        protected override string StationId
        {
            get
            {
                return Constants.StationTitles.ImportStation;
            }
        }
    }
}
