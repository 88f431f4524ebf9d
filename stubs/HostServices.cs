// Stand-in for the host shell's service implementations that the module gets from its work item.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mam;
using Mam.Entity;
using Mam.Server;
using MamClient2.Infrastructure.Interface;

namespace MamClient2.Shell
{
    // The host's stand-in for registering files as materials on the server.
    public class MaterialService : IMaterialService
    {
        private readonly MemoryServer _server;

        public MaterialService(MemoryServer server)
        {
            _server = server;
        }

        public Material CreateMaterial(string file, int folderId, int patternId, Material mat)
        {
            Material created = NewMaterial(file, folderId);
            created.Name = mat?.Name ?? created.Name;
            created.PatternId = patternId;
            return _server.AddMaterial(created);
        }

        public Material CreateAttachment(string file, int folderId, int parentMatId)
        {
            Material created = NewMaterial(file, folderId);
            if (_server.GetMaterial(parentMatId) == null)
                throw new InvalidOperationException(string.Format("素材 {0} 不存在", parentMatId));
            created.ParentMatId = parentMatId;
            return _server.AddMaterial(created);
        }

        private Material NewMaterial(string file, int folderId)
        {
            if (!File.Exists(file))
                throw new FileNotFoundException(string.Format("文件 {0} 不存在", file), file);
            if (!_server.HasFolder(folderId))
                throw new InvalidOperationException(string.Format("文件夹 {0} 不存在", folderId));
            FileInfo info = new FileInfo(file);
            return new Material
            {
                Name = Path.GetFileNameWithoutExtension(file),
                File = info.FullName,
                FolderId = folderId,
                State = info.Length == 0 ? MaterialState.Corrupted : MaterialState.Available
            };
        }
    }

    // The host's stand-in for the client's entry point: the server connection and app settings.
    public class ClientEntrance : IClientEntrance
    {
        private readonly NameValueCollection _settings;

        public ClientEntrance(MemoryServer server, NameValueCollection settings)
        {
            ServerHandle = new ServerHandle(server);
            _settings = settings;
        }

        public ServerHandle ServerHandle { get; }

        public string GetAppSetting(string key, string defaultValue)
        {
            return _settings?[key] ?? defaultValue;
        }
    }

    // The host's stand-in for the sign-in service: rights come from settings "Rights" and "CreateMaterialFolders".
    public class UserCanDoWhatService : IUserCanDoWhatService
    {
        private readonly HashSet<UserRights> _rights = new HashSet<UserRights>();
        private readonly HashSet<int> _createMaterialFolders = new HashSet<int>();

        public UserCanDoWhatService(NameValueCollection settings)
        {
            foreach (string name in SplitList(settings?["Rights"]))
            {
                UserRights right;
                if (Enum.TryParse(name, true, out right))
                    _rights.Add(right);
            }
            foreach (string id in SplitList(settings?["CreateMaterialFolders"]))
            {
                int folderId;
                if (int.TryParse(id, out folderId))
                    _createMaterialFolders.Add(folderId);
            }
        }

        private static IEnumerable<string> SplitList(string text)
        {
            return (text ?? "").Split(',').Select(s => s.Trim()).Where(s => s.Length > 0);
        }

        public bool Can(UserRights right)
        {
            return _rights.Contains(right);
        }

        public bool Can(int folderId, UserRights right)
        {
            return right == UserRights.CreateMaterial ? _createMaterialFolders.Contains(folderId) : Can(right);
        }
    }

    // The host's stand-in for the stored user options.
    public class OptionStoreService : IOptionStoreService
    {
        public OptionStoreService(NameValueCollection settings)
        {
            int id;
            int.TryParse(settings?["EdiusImportPatternId"], out id);
            Options = new Options { EdiusImportPatternId = id };
        }

        public Options Options { get; }
    }

    // The host's stand-in for showing messages.
    public class MessageBoxService : IMessageBoxService
    {
        public void ShowError(string message)
        {
            MessageBox.Show(message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    // The host's stand-in for the folder and template picker: a small modal dialog.
    public class FolderPatternDialogService : IFolderPatternDialogService
    {
        private readonly MemoryServer _server;

        public FolderPatternDialogService(MemoryServer server)
        {
            _server = server;
        }

        public KeyValuePair<int, int> PickFolderAndPattern(IWin32Window owner, int folderId, int patternId)
        {
            return Pick(owner, "选择文件夹和模板", folderId, patternId);
        }

        public int PickFolder(IWin32Window owner, int folderId)
        {
            return Pick(owner, "选择文件夹", folderId, null).Key;
        }

        public int PickPattern(IWin32Window owner, int patternId)
        {
            return Pick(owner, "选择模板", null, patternId).Value;
        }

        /// <summary>Shows the lists whose id is given; returns the selected ids, or zeros on Cancel.</summary>
        private KeyValuePair<int, int> Pick(IWin32Window owner, string title, int? folderId, int? patternId)
        {
            using (Form form = Dialog("FolderPatternDialog", title, FormStartPosition.CenterParent))
            {

                int x = 12;
                ListBox folderList = null, patternList = null;
                if (folderId.HasValue)
                    folderList = AddList(form, "folderList", ref x, _server.Folders.Select(f => new KeyValuePair<int, string>(f.Id, f.Name)), folderId.Value);
                if (patternId.HasValue)
                    patternList = AddList(form, "patternList", ref x, _server.Patterns, patternId.Value);
                form.ClientSize = new System.Drawing.Size(Math.Max(x, 180), 257);

                Button okButton = AddButton(form, "okButton", "确定", DialogResult.OK, x - 168);
                Button cancelButton = AddButton(form, "cancelButton", "取消", DialogResult.Cancel, x - 87);
                form.AcceptButton = okButton;
                form.CancelButton = cancelButton;

                if (form.ShowDialog(owner) != DialogResult.OK)
                    return new KeyValuePair<int, int>(0, 0);
                return new KeyValuePair<int, int>(SelectedId(folderList), SelectedId(patternList));
            }
        }

        internal static Form Dialog(string name, string title, FormStartPosition position)
        {
            return new Form { Name = name, Text = title, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, ShowInTaskbar = false, StartPosition = position };
        }

        private static ListBox AddList(Form form, string name, ref int x, IEnumerable<KeyValuePair<int, string>> items, int selectedId)
        {
            ListBox list = new ListBox();
            list.Name = name;
            list.DisplayMember = "Value";
            list.SetBounds(x, 12, 180, 200);
            foreach (KeyValuePair<int, string> item in items)
            {
                list.Items.Add(item);
                if (item.Key == selectedId && selectedId != 0)
                    list.SelectedIndex = list.Items.Count - 1;
            }
            form.Controls.Add(list);
            x += 192;
            return list;
        }

        private static Button AddButton(Form form, string name, string text, DialogResult result, int x)
        {
            Button button = new Button();
            button.Name = name;
            button.Text = text;
            button.DialogResult = result;
            button.SetBounds(x, 222, 75, 23);
            form.Controls.Add(button);
            return button;
        }

        private static int SelectedId(ListBox list)
        {
            return list != null && list.SelectedItem is KeyValuePair<int, string> item ? item.Key : 0;
        }
    }

    // The host's stand-in for progress reporting.
    public class ProcessReporterService : IProcessReporterService
    {
        public IProcessReporter CreateReporter(string title, int count)
        {
            return new ProcessReporter(title, count);
        }
    }

    // The host's stand-in for a progress window: a non-modal form with a Cancel button.
    public class ProcessReporter : IProcessReporter
    {
        private readonly Form _form;
        private readonly Label _label = new Label();
        private readonly ProgressBar _bar = new ProgressBar();
        private bool _closing;

        public ProcessReporter(string title, int count)
        {
            _form = FolderPatternDialogService.Dialog("ProcessReporter", title, FormStartPosition.CenterScreen);
            _form.ClientSize = new System.Drawing.Size(384, 96);

            _label.SetBounds(12, 9, 360, 20);
            _label.AutoEllipsis = true;
            _bar.SetBounds(12, 32, 360, 20);
            _bar.Maximum = Math.Max(count, 1);
            Button cancelButton = new Button();
            cancelButton.Name = "cancelButton";
            cancelButton.Text = "取消";
            cancelButton.SetBounds(297, 62, 75, 23);
            cancelButton.Click += (s, e) => IsPendingCancel = true;
            _form.Controls.AddRange(new Control[] { _label, _bar, cancelButton });
            // Closing by the user only asks to cancel; the form goes away on Dispose.
            _form.FormClosing += (s, e) =>
            {
                if (!_closing)
                {
                    e.Cancel = true;
                    IsPendingCancel = true;
                }
            };
            _form.Show();
            _form.Refresh();
        }

        public bool IsPendingCancel { get; private set; }

        public void Next(string text)
        {
            _label.Text = text;
            if (_bar.Value < _bar.Maximum)
                _bar.Value++;
            Application.DoEvents();
        }

        public void Dispose()
        {
            _closing = true;
            _form.Close();
            _form.Dispose();
        }
    }

    // The host's stand-in for the capture card device.
    public class PegasusCardService : IPegasusCardService
    {
    }
}
