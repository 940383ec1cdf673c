// Replacement for XNA 4's Microsoft.Xna.Framework.Storage, which MonoGame lacks: a container is a
// real folder and its files are files in it.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer(string folder)
        {
            m_Folder = folder;
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(m_Folder, file));
        }

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return File.Open(Path.Combine(m_Folder, file), fileMode);
        }

        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(m_Folder, file));
        }

        public void DeleteFile(string file)
        {
            File.Delete(Path.Combine(m_Folder, file));
        }

        public void Dispose()
        {
        }

        private string m_Folder;
    }
}
