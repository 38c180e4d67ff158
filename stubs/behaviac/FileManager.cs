// Stands in for behaviac.FileManager (behaviac behaviour-tree runtime): reads tree files from disk.
using System.IO;

namespace behaviac
{
	public class FileManager
	{
		// The bytes of filePath + ext, or null when there is no such file.
		public virtual byte[] FileOpen(string filePath, string ext)
		{
			string path = filePath + ext;
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		public virtual void FileClose(string filePath, string ext, byte[] pBuffer)
		{
		}
	}
}
