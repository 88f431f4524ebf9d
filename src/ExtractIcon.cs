/*
 * Gets a file's shell icon and type name by calling SHGetFileInfo, and returns a managed Icon that
 * the caller owns. GetIcon builds the flags from the size choice, calls the shell, then copies the
 * returned handle. If no handle comes back, it uses an embedded default icon or
 * ExtractAssociatedIcon instead.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace MamClient2.ImportStation {
    public class ExtractIcon {
        [DllImport("Shell32.dll")]
        private static extern int SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbfileInfo, SHGFI uFlags);

        [DllImport("User32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Field order and the fixed string lengths must match the native structure, or the
        /// marshaller misplaces the fields that follow.
        /// </summary>
        private struct SHFILEINFO {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        private enum SHGFI : int {
            SmallIcon = 0x1,
            /// <summary>
            /// Its value is zero, so it adds nothing to a flag combination; the shell gives a large
            /// icon whenever SmallIcon is absent.
            /// </summary>
            LargeIcon = 0x0,
            Icon = 0x100,
            DisplayName = 0x200,
            Typename = 0x400,
            SysIconIndex = 0x4000,
            UseFileAttributes = 0x10
        }

        private ExtractIcon() {
        }

        public static Icon GetIcon(string strPath, bool bSmall, out string typeName) {
            SHFILEINFO info = new SHFILEINFO();
            uint cbFileInfo = (uint)Marshal.SizeOf(info);

            SHGFI flags;
            if (bSmall) {
                flags = SHGFI.Icon | SHGFI.Typename | SHGFI.SmallIcon;
            }
            else {
                // Only the small-icon request asks for the type name.
                flags = SHGFI.Icon;
            }
            // The return value is ignored; the code checks hIcon below to see whether an icon was
            // returned.
            SHGetFileInfo(strPath, 0, ref info, cbFileInfo, flags);

            typeName = info.szTypeName;

            if (info.hIcon == IntPtr.Zero) {
                // Paths that begin with a backslash, such as UNC paths, get the embedded default
                // icon.
                if (strPath.StartsWith(@"\")) {
                    return Resources.Default_Document;
                }
                else {
                    return System.Drawing.Icon.ExtractAssociatedIcon(strPath);
                }
            }
            else {
                // FromHandle wraps the shell's handle without taking ownership, so the icon is
                // copied and the shell's handle released here.
                Icon icon = (Icon)System.Drawing.Icon.FromHandle(info.hIcon).Clone();
                DestroyIcon(info.hIcon);
                return icon;
            }
        }
    }
}
