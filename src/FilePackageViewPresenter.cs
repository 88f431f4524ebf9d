/*
 * Drives folder navigation in the file package view through the private Folder property. Every
 * assignment to Folder both sets the ToUpFolder command's status and redisplays the view, so
 * navigation always goes through that setter. A null folder means the root level, where going up
 * is disabled. FindMainFile searches a folder tree depth-first for the first .MXF file inside a
 * folder named VIDEO or CLIP.
 */
using System;
using Microsoft.Practices.CompositeUI.Commands;
using MamClient2.Infrastructure.Interface;
using Mam;
using System.IO;

namespace MamClient2.ImportStation
{
    public class FilePackageViewPresenter : Presenter<IFilePackageView>
    {
        private IFolder _folder;
        /// <summary>
        /// 当前文件夹
        /// </summary>
        private IFolder Folder
        {
            get 
            { 
                return _folder; 
            }
            set 
            {
                _folder = value;

                //设置上级文件夹按钮状态
                WorkItem.Commands[Constants.CommandNames.ToUpFolder].Status = _folder == null ? CommandStatus.Disabled : CommandStatus.Enabled;
                
                //展示当前文件夹
                View.Display(_folder);
            }
        }

        /// <summary>
        /// 当用户活动一个文件
        /// </summary>
        /// <param name="file"></param>
        public void ItemActive(IBasicFile file)
        {
            // Activating a plain file does nothing, and only folders change the current location.
            if (file is IFolder)
            {
                Folder = file as IFolder;
            }
        }

        /// <summary>
        ///  返回到根级文件夹
        /// </summary>
        public void ToRoot()
        {
            // Going through the setter also disables ToUpFolder and displays the root.
            Folder = null;
        }

        #region Command

        /// <summary>
        /// 找到文件夹中的素材文件
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="mainFile"></param>
        /// <returns></returns>
        public bool FindMainFile(IFolder folder, out string mainFile)
        {
            //优先直接返回Video目录下的视频文件
            if (String.Compare(folder.DisplayName.ToUpper(), "VIDEO") == 0)
            {
                // The first .MXF file in enumeration order wins, whatever its letter case, since
                // the extension is upper-cased too.
                foreach(IFile file in folder.GetSubFiles())
                {
                    if(String.Compare(Path.GetExtension(file.FullPath).ToUpper(), ".MXF") == 0)
                    {
                        mainFile = file.FullPath;
                        return true;
                    }
                }
            }

            //2.55版本限制了对Clip目录的操作
            if (String.Compare(folder.DisplayName.ToUpper(), "CLIP") == 0)
            {
                foreach (IFile file in folder.GetSubFiles())
                {
                    if (String.Compare(Path.GetExtension(file.FullPath).ToUpper(), ".MXF") == 0)
                    {
                        mainFile = file.FullPath;
                        return true;
                    }
                }
            }

            //在文件夹中寻找,子文件夹
            foreach (IFolder subFolder in folder.GetSubFolders())
            {
                string findfile;
                if (FindMainFile(subFolder, out findfile))
                {
                    mainFile = findfile;
                    return true;
                }
            }

            // On failure the out value is an empty string, not null.
            mainFile = String.Empty;
            return false;
        }

        /// <summary>
        ///  到上级文件夹Cmd
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        [CommandHandler(Constants.CommandNames.ToUpFolder)]
        public void ToUpFolderCmd(object sender, EventArgs args)
        {
            if(Folder != null)
            {
                // When Parent is null, the setter moves to the root level and disables the up
                // command.
                Folder = Folder.Parent;
            }
        }

        /// <summary>
        /// 清除进站列表Cmd
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        [CommandHandler(Constants.CommandNames.ClearItems)]
        public void ClearItemsCmd(object sender, EventArgs args)
        {
            // The view is cleared and the up button disabled directly, without going through the
            // Folder setter.
            View.Clear();
            WorkItem.Commands[Constants.CommandNames.ToUpFolder].Status = CommandStatus.Disabled;
        }

        #endregion

        #region other handler
        public override void OnViewReady()
        {
            base.OnViewReady();
        }

        public void OnCloseView()
        {
            base.CloseView();
        }

        #endregion

    }
}
