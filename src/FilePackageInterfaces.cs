/*
 * Contracts for browsing files in the import view. IBasicFile is what both folders and files
 * share, IFile adds a size, and IFolder adds enumeration of its children. IFilePackageView is what
 * the presenter drives. IFileRow adapts a file into a display row that can paint its own icon.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MamClient2.ImportStation
{
    public interface IFilePackageView
    {
        void Clear();
        void Display(IFolder folder);
        void Add(IBasicFile file);
        void Remove(IBasicFile file);
    }

    /// <summary>
    /// 文件夹、文件接口
    /// </summary>
    public interface IBasicFile
    {
        string DisplayName { get; }
        string FullPath { get; }
        IFolder Parent { get; }

        DateTime LastModifyTime { get; }
        bool IsFileSystemItem { get;}
        bool IsFixed { get; }
        bool HasProperty { get;}
    }

    public interface IFile : IBasicFile
    {
        long Size { get; }
    }

    public interface IFolder : IBasicFile
    {
        IEnumerable<IFolder> GetSubFolders();
        IEnumerable<IFile> GetSubFiles();
        bool IsSearchable { get; }
    }

    /// <summary>
    /// Row model for one entry in the view, with DrawImage painting the file's icon at the given
    /// point.
    /// </summary>
    interface IFileRow
    {
        IBasicFile File { get; }

        string Name { get; set; }
        long Size { get;}
        string Type { get; }
        string Location { get; }

        void DrawImage(Graphics g, Point pt);
    }
}
