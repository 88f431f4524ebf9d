/*
 * Presents a folder as a row in a file list, so folders and files can share one list. The row's
 * file is the folder itself and its name is the folder's display name. Size, type and icon are
 * fixed, and the icon is the single image in a 16x16 list built in the constructor.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MamClient2.ImportStation
{
    internal class FolderRowBindWrapper : IFileRow
    {
        IFolder _folder;
        ImageList _imgList;

        public FolderRowBindWrapper(IFolder folder)
        {
            _imgList = new ImageList();
            _imgList.ColorDepth = ColorDepth.Depth32Bit;
            _imgList.ImageSize = new Size(16, 16);
            _imgList.Images.Add(Resources.closefolder);

            _folder = folder;
        }

        #region IFileRow Members

        IBasicFile IFileRow.File => _folder;

        void IFileRow.DrawImage(Graphics g, Point pt)
        {
            _imgList.Draw(g, pt, 0);
        }

        string IFileRow.Name
        {
            get
            {
                return _folder.DisplayName;
            }
            set
            {
                
            }
        }

        long IFileRow.Size => 0;

        string IFileRow.Type => "文件夹";

        /// <summary>
        /// The location is the folder's parent directory: for a full path of C:\a\b it is C:\a.
        /// </summary>
        string IFileRow.Location => Path.GetDirectoryName(_folder.FullPath);

        #endregion
    }
}
