// Stand-in for the media server: an in-memory server holding folders, templates and materials.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Mam.Entity;

namespace Mam.Server
{
    public class MemoryServer : IMaterialManager
    {
        private readonly Dictionary<int, Material> _materials = new Dictionary<int, Material>();
        private readonly HashSet<int> _updating = new HashSet<int>();
        private int _nextId = 1;

        public List<MamFolder> Folders { get; } = new List<MamFolder>();

        /// <summary>Template id to name.</summary>
        public Dictionary<int, string> Patterns { get; } = new Dictionary<int, string>();

        public IEnumerable<Material> Materials
        {
            get { return _materials.Values.Select(m => m.Clone()).ToList(); }
        }

        public void AddFolder(int id, string name)
        {
            Folders.Add(new MamFolder { Id = id, Name = name });
        }

        public void AddPattern(int id, string name)
        {
            Patterns[id] = name;
        }

        /// <summary>Reads "Folders" and "Templates", each like "1:新闻;2:体育".</summary>
        public static MemoryServer FromSettings(NameValueCollection settings)
        {
            MemoryServer server = new MemoryServer();
            foreach (KeyValuePair<int, string> pair in ParseList(settings?["Folders"]))
                server.AddFolder(pair.Key, pair.Value);
            foreach (KeyValuePair<int, string> pair in ParseList(settings?["Templates"]))
                server.AddPattern(pair.Key, pair.Value);
            return server;
        }

        private static IEnumerable<KeyValuePair<int, string>> ParseList(string text)
        {
            foreach (string entry in (text ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split(new[] { ':' }, 2);
                int id;
                if (parts.Length == 2 && int.TryParse(parts[0].Trim(), out id))
                    yield return new KeyValuePair<int, string>(id, parts[1].Trim());
            }
        }

        public bool HasFolder(int folderId)
        {
            return Folders.Exists(f => f.Id == folderId);
        }

        public Material AddMaterial(Material mat)
        {
            Material stored = mat.Clone();
            stored.Id = _nextId++;
            _materials.Add(stored.Id, stored);
            return stored.Clone();
        }

        public Material GetMaterial(int matId)
        {
            Material mat;
            return _materials.TryGetValue(matId, out mat) ? mat.Clone() : null;
        }

        public void StartUpdateMaterial(int matId)
        {
            Find(matId);
            if (!_updating.Add(matId))
                throw new InvalidOperationException(string.Format("素材 {0} 正在被其他用户更新", matId));
        }

        public void FinishUpdateMaterial(int matId, WorkState state)
        {
            Material mat = Find(matId);
            if (!_updating.Remove(matId))
                throw new InvalidOperationException(string.Format("素材 {0} 没有处于更新状态", matId));
            if (state == WorkState.Normal && mat.State == MaterialState.Available)
                mat.State = MaterialState.Approved;
        }

        public void SetMaterialPattern(int matId, int patternId)
        {
            Material mat = Find(matId);
            if (!Patterns.ContainsKey(patternId))
                throw new InvalidOperationException(string.Format("模板 {0} 不存在", patternId));
            mat.PatternId = patternId;
        }

        public void SetMaterialFolder(int matId, int folderId)
        {
            Material mat = Find(matId);
            if (!HasFolder(folderId))
                throw new InvalidOperationException(string.Format("文件夹 {0} 不存在", folderId));
            mat.FolderId = folderId;
        }

        public void DelMaterial(int matId)
        {
            Find(matId);
            _materials.Remove(matId);
            _updating.Remove(matId);
        }

        private Material Find(int matId)
        {
            Material mat;
            if (!_materials.TryGetValue(matId, out mat))
                throw new InvalidOperationException(string.Format("素材 {0} 不存在", matId));
            return mat;
        }
    }
}
