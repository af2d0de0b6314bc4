/*
 * Disk storage contract: writes text or bytes under a file name and optional subpath, reads typed
 * objects back, and checks existence.
 */
namespace Serialization
{
	public interface IFile
    {
		void WriteToDisk(string file, string fileName, string customPath = "");
		void WriteToDisk(byte[] file, string fileName, string customPath = "");
		T ReadFromDisk<T>(string fileName, string customPath = "") where T : class;
		string GetSaveLocationPrefix();
        bool CheckFileExists(string fileName, string customPath = "");
    }
}
