/*
 * Adapts an IFile into an IFileRow for display, resolving its icon and type name once in the
 * constructor. Each wrapper owns its own ImageList and its own extension-to-icon dictionary.
 * Because the constructor resolves only one path, each list holds a single image at index 0.
 * DrawImage paints that image, and the remaining members read straight from the wrapped file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace MamClient2.ImportStation
{
    class FileRowBindWrapper : IFileRow
    {
        private IFile _file;
        private int _imageIndex;
        private string _type;

        private ImageList _imgList;
        /// <summary>
        /// Maps a file extension to the pair of image index and type name from the icon lookup.
        /// </summary>
        private Dictionary<string, KeyValuePair<int, string>> _fileIconDic = new Dictionary<string, KeyValuePair<int, string>>();

        public FileRowBindWrapper(IFile file)
        {
            _imgList = new ImageList();
            _imgList.ColorDepth = ColorDepth.Depth32Bit;
            // Icons are stored as 16 by 16 images with 32-bit colour, so alpha edges are kept.
            _imgList.ImageSize = new Size(16, 16);

            _file = file;
            KeyValuePair<int, string> idxAndType = GetFileImageIdxAndTypeName(_file.FullPath);
            _imageIndex = idxAndType.Key;
            _type = idxAndType.Value;
        }

        private KeyValuePair<int, string> GetFileImageIdxAndTypeName(string path)
        {
            KeyValuePair<int, string> idxAndType;
            var ext = Path.GetExtension(path);
            // On a miss, the icon and type name come from ExtractIcon for this path. The icon is
            // appended, so its index is the new count minus one.
            if (!_fileIconDic.TryGetValue(ext, out idxAndType))
            {
                string tp;
                var icon = ExtractIcon.GetIcon(path, true, out tp);
                _imgList.Images.Add(icon);
                idxAndType = new KeyValuePair<int, string>(_imgList.Images.Count - 1, tp);
                _fileIconDic.Add(ext, idxAndType);
            }
            return idxAndType;
        }

        #region IFileRow 成员

        IBasicFile IFileRow.File
        {
            get { return _file; }
        }

        void IFileRow.DrawImage(Graphics g, Point pt)
        {
            _imgList.Draw(g, pt, _imageIndex);
        }

        string IFileRow.Name
        {
            get
            {
                return _file.DisplayName;
            }
            // The setter ignores assigned values, so the displayed name always comes from the
            // file.
            set
            {
            }
        }

        long IFileRow.Size
        {
            get { return _file.Size; }
        }

        string IFileRow.Type
        {
            get { return _type; }
        }

        string IFileRow.Location
        {
            // Location is the directory part of the full path, not the full path itself.
            get { return Path.GetDirectoryName(_file.FullPath); }
        }

        #endregion
    }
}
