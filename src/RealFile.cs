/*
 * Captures a file on disk as a fixed snapshot. It reads the full path, last write time and length
 * from a FileInfo once, at construction, and serves them through the file interfaces without
 * reading the disk again.
 */
using System;
using System.IO;

namespace MamClient2.ImportStation
{
    internal class RealFile : IFile, IBasicFile
    {
        IFolder _parent;
        string _path;
        long _size;

        /// <summary>
        /// Wraps the path in a FileInfo and passes it to the other constructor.
        /// </summary>
        public RealFile(IFolder parent, string path) : this(parent, new FileInfo(path))
        {
        }

        DateTime _lastModifyTime = DateTime.MinValue;
        public RealFile(IFolder parent, FileInfo file)
        {
            _parent = parent;
            SetByFileInfo(file);
        }

        private void SetByFileInfo(FileInfo file)
        {
            _path = file.FullName;
            _lastModifyTime = file.LastWriteTime;
            // FileInfo.Length throws FileNotFoundException when the file does not exist, so
            // constructing a RealFile for a missing path fails here.
            _size = file.Length;
        }

        #region IBasicFile Members

        string IBasicFile.DisplayName => Path.GetFileName(_path);

        string IBasicFile.FullPath => _path;

        IFolder IBasicFile.Parent => _parent;

        DateTime IBasicFile.LastModifyTime => _lastModifyTime;

        bool IBasicFile.IsFileSystemItem => true;

        bool IBasicFile.IsFixed => false;

        bool IBasicFile.HasProperty => true;

        #endregion

        #region IFile Members

        long IFile.Size => _size;

        #endregion
    }
}
