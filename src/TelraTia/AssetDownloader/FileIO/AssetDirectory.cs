using System.IO;

namespace TelraTia.AssetDownloader.FileIO
{
	/// <summary>
	/// A folder of downloaded or shipped assets, addressed by paths relative to it.
	/// </summary>
	public abstract class AssetDirectory
	{
		protected abstract string PathDirectory { get; }

		public string Path
		{
			get { return PathDirectory; }
		}

		public bool Exists(string relativePath)
		{
			return FileExists(relativePath);
		}

		public byte[] ReadAllBytes(string relativePath)
		{
			return FileReadAllBytes(relativePath);
		}

		public string ReadAllText(string relativePath)
		{
			return FileReadAllText(relativePath);
		}

		public void Delete(string relativePath)
		{
			string absolutePath = RelativeToAbsolutePath(relativePath);
			if (File.Exists(absolutePath))
			{
				File.Delete(absolutePath);
			}
		}

		public string RelativeToAbsolutePath(string relativePath)
		{
			return System.IO.Path.Combine(Path, relativePath);
		}

		/// <summary>
		/// The part of the path after this folder, starting with the separator; empty for a path
		/// outside it.
		/// </summary>
		public string AbsoluteToRelativePath(string absolutePath)
		{
			if (string.IsNullOrEmpty(absolutePath) || !absolutePath.StartsWith(Path))
			{
				return string.Empty;
			}
			return absolutePath.Substring(Path.Length);
		}

		protected virtual bool FileExists(string relativePath)
		{
			return File.Exists(RelativeToAbsolutePath(relativePath));
		}

		protected virtual byte[] FileReadAllBytes(string relativePath)
		{
			return File.ReadAllBytes(RelativeToAbsolutePath(relativePath));
		}

		protected virtual string FileReadAllText(string relativePath)
		{
			return File.ReadAllText(RelativeToAbsolutePath(relativePath));
		}
	}
}
