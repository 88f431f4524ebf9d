// Stand-in for the media server's API (Mam, Mam.Entity, Mam.Server): the types that the module calls.
// The server itself is MemoryServer in MamServer.cs.
using System;

namespace Mam
{
    public enum UserRights { ImportStation, CreateMaterial }

    public enum MaterialState { Available, Corrupted, Approved }

    public enum WorkState { Normal, Failed }
}

namespace Mam.Entity
{
    [Serializable]
    public class Material
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string File { get; set; }
        public int FolderId { get; set; }
        public int ParentMatId { get; set; }
        public int PatternId { get; set; }
        public Mam.MaterialState State { get; set; }

        public Material Clone() { return (Material)MemberwiseClone(); }
    }

    [Serializable]
    public class MamFolder
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}

namespace Mam.Server
{
    public interface IMaterialManager
    {
        void StartUpdateMaterial(int matId);
        void FinishUpdateMaterial(int matId, Mam.WorkState state);
        Mam.Entity.Material GetMaterial(int matId);
        void SetMaterialPattern(int matId, int patternId);
        void SetMaterialFolder(int matId, int folderId);
        void DelMaterial(int matId);
    }

    /// <summary>The client's connection to the server.</summary>
    public class ServerHandle
    {
        public ServerHandle(MemoryServer server) { Server = server; }
        public MemoryServer Server { get; }
        public IMaterialManager MaterialManager => Server;
    }
}
