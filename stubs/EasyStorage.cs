// Stand-in for EasyStorage, the save device library, which no registry serves. It holds only
// the members that src/ calls and keeps the files for real: the device is a folder on this
// machine (RootFolder), with one folder per container.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    public enum Language { English, French, Spanish, German, Italian, Japanese }

    public static class EasyStorageSettings
    {
        /// <summary>The folder device shows no prompt, so there is no text to translate.</summary>
        public static void SetSupportedLanguages(params Language[] languages) { }
    }

    public enum SaveDeviceEventResponse { Nothing, Force }

    public class SaveDeviceEventArgs : EventArgs
    {
        public SaveDeviceEventResponse Response { get; set; }
    }

    public class FileActionCompletedEventArgs : EventArgs { }

    public interface IAsyncSaveDevice
    {
        bool IsReady { get; }
        bool IsBusy { get; }
        event EventHandler<FileActionCompletedEventArgs> SaveCompleted;
        bool FileExists(string containerName, string fileName);
        void Load(string containerName, string fileName, Action<Stream> loadAction);
        void SaveAsync(string containerName, string fileName, Action<Stream> saveAction);
    }

    /// <summary>
    /// One save device shared by every player. A folder can't be unplugged or refused, so
    /// DeviceSelectorCanceled and DeviceDisconnected are never raised.
    /// </summary>
    public class SharedSaveDevice : IGameComponent, IAsyncSaveDevice
    {
        /// <summary>Where PromptForDevice puts the device; a test may point it elsewhere.</summary>
        internal static string RootFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SureShot");

        string folder;

        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;
        public event EventHandler<FileActionCompletedEventArgs> SaveCompleted;

        public bool IsReady { get { return folder != null; } }
        /// <summary>Each save is written before SaveAsync returns, so none is ever pending.</summary>
        public bool IsBusy { get { return false; } }

        public void Initialize() { }

        /// <summary>Chooses the device: the folder under RootFolder.</summary>
        public void PromptForDevice()
        {
            Directory.CreateDirectory(RootFolder);
            folder = RootFolder;
        }

        string PathOf(string containerName, string fileName)
        {
            if (!IsReady)
                throw new InvalidOperationException("No save device has been chosen.");
            return Path.Combine(folder, containerName, fileName);
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(PathOf(containerName, fileName));
        }

        /// <summary>Runs the action on the file's stream before it returns.</summary>
        public void Load(string containerName, string fileName, Action<Stream> loadAction)
        {
            using (Stream stream = File.OpenRead(PathOf(containerName, fileName)))
                loadAction(stream);
        }

        /// <summary>Writes the file, then raises SaveCompleted.</summary>
        public void SaveAsync(string containerName, string fileName, Action<Stream> saveAction)
        {
            string path = PathOf(containerName, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (Stream stream = File.Create(path))
                saveAction(stream);
            if (SaveCompleted != null)
                SaveCompleted(this, new FileActionCompletedEventArgs());
        }
    }
}
