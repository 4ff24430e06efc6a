// Stand-in for XNA storage and the engine's storage manager: a container is a real folder under the user's local application data.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Quasar.GameUtils.Game;

namespace Microsoft.Xna.Framework.Storage
{
    public partial class StorageDevice
    {
        /// <summary>Folder that holds every container; a test points it at a temporary folder.</summary>
        internal static string RootFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

        /// <summary>The folder is always there.</summary>
        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>Opens the container of that name, creating its folder; null if the folder cannot be made.</summary>
        internal StorageContainer OpenContainer(string name)
        {
            try
            {
                string folder = Path.Combine(RootFolder, name);
                Directory.CreateDirectory(folder);
                return new StorageContainer(folder);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public partial class StorageContainer
    {
        internal StorageContainer(string folder)
        {
            Folder = folder;
        }

        /// <summary>The folder the container's files live in.</summary>
        internal string Folder { get; private set; }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(Folder, file));
        }

        /// <summary>Opens a real file; several files may be open at once.</summary>
        public Stream OpenFile(string file, FileMode mode)
        {
            return new FileStream(Path.Combine(Folder, file), mode, FileAccess.ReadWrite, FileShare.ReadWrite);
        }

        public void DeleteFile(string file)
        {
            File.Delete(Path.Combine(Folder, file));
        }
    }
}

namespace Quasar.GameUtils.Storage
{
    public partial class StorageManager
    {
        public enum IOType { Read, Write }

        private static StorageManager instance;
        private readonly StorageDevice device = new StorageDevice();
        private readonly List<Action> pending = new List<Action>();
        private bool saveEnabled = true;

        public static StorageManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new StorageManager();
                return instance;
            }
        }

        /// <summary>Name of the container (folder) saves go to: the one the game gave BaseGame, else "Save".</summary>
        private static string ContainerName
        {
            get { return BaseGame.Instance != null && BaseGame.Instance.ContainerName != null ? BaseGame.Instance.ContainerName : "Save"; }
        }

        /// <summary>While false, posted saves wait; turning it back on writes them.</summary>
        public bool SaveEnabled
        {
            get { return saveEnabled; }
            set
            {
                saveEnabled = value;
                if (value)
                    SaveNow();
            }
        }

        /// <summary>Runs the callback at once with the container, or with null if there is none.</summary>
        public void Exec(PlayerIndex playerIndex, Action<StorageContainer, object> callback, object parameters, IOType type)
        {
            callback(device.OpenContainer(ContainerName), parameters);
        }

        /// <summary>Runs the callback now if saving is enabled, else when it is enabled again or on SaveNow.</summary>
        public void Post(PlayerIndex playerIndex, Action<StorageContainer, object> callback, object parameters, IOType type)
        {
            pending.Add(() => Exec(playerIndex, callback, parameters, type));
            if (saveEnabled)
                SaveNow();
        }

        /// <summary>Writes every posted save now, whatever SaveEnabled says (also called at program end).</summary>
        public void SaveNow()
        {
            while (pending.Count > 0)
            {
                Action action = pending[0];
                pending.RemoveAt(0);
                action();
            }
        }
    }
}
