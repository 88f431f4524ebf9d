using System;
using System.Collections.Generic;
using System.IO;

namespace MamClient2.ImportStation
{
    /// <summary>
    /// The folder counterpart of RealFile: values are read once from the directory at
    /// construction, while its children are listed from disk on each call.
    /// </summary>
    internal class RealFolder : IFolder, IBasicFile
    {
        IFolder _parent;
        string _path;

        public RealFolder(IFolder parent, string path) : this(parent, new DirectoryInfo(path))
        {
        }

        DateTime _lastModifyTime = DateTime.MinValue;
        public RealFolder(IFolder parent, DirectoryInfo folder)
        {
            _parent = parent;
            _path = folder.FullName;
            _lastModifyTime = folder.LastWriteTime;
        }

        #region IBasicFile Members

        string IBasicFile.DisplayName => Path.GetFileName(_path.TrimEnd(Path.DirectorySeparatorChar));

        string IBasicFile.FullPath => _path;

        IFolder IBasicFile.Parent => _parent;

        DateTime IBasicFile.LastModifyTime => _lastModifyTime;

        bool IBasicFile.IsFileSystemItem => true;

        bool IBasicFile.IsFixed => false;

        bool IBasicFile.HasProperty => true;

        #endregion

        #region IFolder Members

        /// <summary>
        /// Children get this folder as parent, so going up from them comes back here.
        /// </summary>
        IEnumerable<IFolder> IFolder.GetSubFolders()
        {
            foreach (DirectoryInfo dir in new DirectoryInfo(_path).GetDirectories())
                yield return new RealFolder(this, dir);
        }

        IEnumerable<IFile> IFolder.GetSubFiles()
        {
            foreach (FileInfo file in new DirectoryInfo(_path).GetFiles())
                yield return new RealFile(this, file);
        }

        bool IFolder.IsSearchable => true;

        #endregion
    }
}
