/*
 * Reads and writes files by name under Phone.DataFolder, joining each name to it through PathOf. A
 * missing file reads as an empty string through LoadFile or as null through LoadFileBytes.
 * DeleteFile reports whether there was a file to delete.
 */
using System.IO;
using SyteTra.Core.Droid;
using SyteTra.Core.Interfaces;
using PhoneState;

[assembly: Xamarin.Forms.Dependency(typeof(FileService))]
namespace SyteTra.Core.Droid
{
    /// <summary>
    /// The app's private files, by name. A missing file loads as "" (or null bytes).
    /// </summary>
    public class FileService : IFileService
    {
        public string RootPath => Phone.DataFolder;

        public void SaveFile(string fileName, string fileText) => File.WriteAllText(PathOf(fileName), fileText);

        public void SaveFileObject(string fileName, byte[] fileContents) => File.WriteAllBytes(PathOf(fileName), fileContents);

        public string LoadFile(string fileName) => FileExists(fileName) ? File.ReadAllText(PathOf(fileName)) : "";

        public byte[] LoadFileBytes(string fileName) => FileExists(fileName) ? File.ReadAllBytes(PathOf(fileName)) : null;

        public bool FileExists(string fileName) => File.Exists(PathOf(fileName));

        public bool DeleteFile(string fileName)
        {
            if (!FileExists(fileName))
                return false;
            File.Delete(PathOf(fileName));
            return true;
        }

        /// <summary>
        /// A name with subfolders, such as "a/b.txt", lands in that subfolder. SaveFile does not
        /// create the subfolder, so writing throws if it is absent.
        /// </summary>
        private string PathOf(string fileName) => Path.Combine(RootPath, fileName);
    }
}
