/*
 * Declares file storage under a root path: saving and loading text or bytes, existence checks, and
 * deletion that reports a bool.
 */
namespace SyteTra.Core.Interfaces
{
	public interface IFileService
	{
		string RootPath { get; }
		void SaveFile(string fileName, string fileText);
		void SaveFileObject(string fileName, byte[] fileContents);
		string LoadFile(string fileName);
		byte[] LoadFileBytes(string fileName);
		bool FileExists(string fileName);
		bool DeleteFile(string fileName);
    }
}
