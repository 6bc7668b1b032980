/*
 * Writes a download's body to a file under a "Temp" folder inside the persistent directory, then
 * hands the finished file to a move delegate along with its final path. Before sending,
 * PopulateRequestHeader checks any partial file against the local manifest, then either asks for
 * the remaining bytes with a Range header or deletes the file. Unity then calls
 * ReceiveContentLength, ReceiveData once per chunk, and CompleteContent at the end. Progress
 * counts the bytes from earlier sessions together with the current one. Abort closes the writer,
 * and the next ReceiveData then returns false, which stops the request.
 */
using System;
using System.IO;
using System.Text;

using UnityEngine;
using UnityEngine.Networking;

namespace TelraTia.AssetDownloader.Handlers
{
	public class AssetDownloadHandler : DownloadHandlerScript
	{
		private const long RESUMABLE_TIMEOUT = 120;

		private static class DownloadProgress
		{
			public const float MAX = 1f;
			public const float MIN = 0f;
		}
		
		private const string XML_HEADER = "<?xml";
		private const string ERROR_TAG = "<Error>";

		private const string WORKING_DIRECTORY = "Temp";
		
		// Mutables
		private BinaryWriter m_BinaryWriter;
		/// <summary>
		/// The writer is opened lazily on the first chunk that is kept. This flag stops ReceiveData
		/// from opening it again.
		/// </summary>
		private bool m_IsFileStreamOpen;
		private float m_StartTime;

		private bool m_RequestAborted;
		private bool m_ReceivedContentLength;
		private bool m_IsComplete;
		private int m_ContentLength;
		/// <summary>
		/// Length of the partial file when a download resumes. GetProgress adds it to both the
		/// received and the total byte counts.
		/// </summary>
		private long m_PreviousBytesReceived;
		private long m_BytesReceived;

		private string m_WorkingPath;
		private string m_CompletedPath;

		private DownloaderHandlerMoveDelegate m_MoveDelegate;

		public AssetDownloadHandler(string presistentDirectory, string relativePath, DownloaderHandlerMoveDelegate OnAssetMoved)
		{
			m_CompletedPath = Path.Combine(presistentDirectory, relativePath);
			
			m_WorkingPath = Path.Combine(presistentDirectory, WORKING_DIRECTORY);
			// The working file mirrors the final layout under Temp, so "<dir>/a/b.bundle" is
			// written first as "<dir>/Temp/a/b.bundle".
			m_WorkingPath = Path.Combine(m_WorkingPath, relativePath);

			m_MoveDelegate = OnAssetMoved;

			m_BytesReceived = 0;
			m_PreviousBytesReceived = 0;

			m_IsFileStreamOpen = false;
			m_RequestAborted = false;
		}

		public float EstimatedSpeed
		{
			get { return GetEstimatedSpeed(); }
		}

		public string completedPath
		{
			get { return m_CompletedPath; }
		}

		public string workingPath
		{
			get { return m_WorkingPath; }
		}

		public long BytesReceived
		{
			get { return m_BytesReceived; }
		}

		public bool ReceivedContentLength
		{
			get { return m_ReceivedContentLength; }
		}

		public float ElapsedTime
		{
			// Measured from when the content length arrives. Until then m_StartTime is 0, so this
			// is the time since the game started.
			get { return Time.time - m_StartTime; }
		}

		public void Abort()
		{
			if (m_BinaryWriter != null)
			{
				m_BinaryWriter.Close();
				m_IsFileStreamOpen = false;
			}

			m_RequestAborted = true;
		}

		private string GetRelativePath(string absolutePath)
		{
			string relativePath = absolutePath.Replace(Manifest.ManifestManager.PersistentDataPath, string.Empty);
			relativePath = relativePath.Replace(WORKING_DIRECTORY, string.Empty);
			relativePath = relativePath.TrimStart(new char[]{'/'});

			return relativePath;
		}

		public bool PopulateRequestHeader(UnityWebRequest webRequest)
		{
			if (File.Exists(m_WorkingPath))
			{
				FileInfo localFileInfo = new FileInfo(m_WorkingPath);

				// For "<persistent>/Temp/a/b.bundle", removing the persistent path gives
				// "/Temp/a/b.bundle", removing "Temp" gives "//a/b.bundle", and trimming slashes
				// gives the manifest key "a/b.bundle".
				string relativePath = GetRelativePath(m_WorkingPath);
				
				if (!Manifest.ManifestManager.LocalManifest.Contains(relativePath))
				{
					Manifest.LocalManifestData localManifestData = Manifest.ManifestManager.LocalManifest[relativePath];

					if (localManifestData != null && localManifestData.Downloading)
					{
						localFileInfo.Delete();
						localManifestData.Downloading = false;
					}

					// With no entry the check above never holds; the whole file is asked for, so
					// the partial file is deleted rather than have the whole body appended to it.
					localFileInfo.Delete();
				}
				else
				{
					// A 5000-byte partial file sends "Range: bytes=5000-", and returning true
					// tells the caller the download resumes.
					m_PreviousBytesReceived = localFileInfo.Length;

					string byteRange = string.Format ("bytes={0}-", m_PreviousBytesReceived);

					webRequest.SetRequestHeader ("Range", byteRange);

					return true;
				}
			}

			// False means there was no partial file or it was deleted, so the whole file is
			// requested.
			return false;
		}

		protected override void CompleteContent()
		{
			if (m_BinaryWriter != null)
			{
				// Closing flushes the buffered bytes, so the file is complete before it is moved.
				m_BinaryWriter.Close();
			}

			m_IsComplete = true;

			// The working file exists only if at least one chunk was written, so an empty body
			// calls no move.
			if (File.Exists(m_WorkingPath))
			{
				m_MoveDelegate(m_WorkingPath, m_CompletedPath);
			}
		}

		protected override byte[] GetData()
		{
			// The data is read back from the moved file, so this gives null until the download
			// completes and the move has produced the final file.
			if (!m_IsComplete || !File.Exists(m_CompletedPath))
			{
				return null;
			}

			return File.ReadAllBytes(m_CompletedPath);
		}

		protected override float GetProgress()
		{
			// When no bytes have arrived in this session, the result is 1 if complete and 0
			// otherwise. With 5000 earlier bytes, a content length of 5000 and 2500 received, it
			// gives 7500 / 10000 = 0.75.
			if (m_BytesReceived == 0)
			{
				return m_IsComplete ? DownloadProgress.MAX : DownloadProgress.MIN;
			}

			float bytesReceived = m_BytesReceived + m_PreviousBytesReceived;
			float totalBytes = m_ContentLength + m_PreviousBytesReceived;
			
			return bytesReceived / totalBytes;
		}

		private float GetEstimatedSpeed()
		{
			// Kilobytes per second for this session only. The division is done in float, so an
			// elapsed time of zero gives infinity or NaN rather than an exception.
			return m_BytesReceived / (1024 * ElapsedTime);
		}

		protected override void ReceiveContentLength(int contentLength)
		{
			m_ReceivedContentLength = true;
			m_ContentLength = contentLength;

			m_StartTime = Time.time;
		}

		protected override bool ReceiveData(byte[] data, int dataLength)
		{
			// Each chunk is checked as UTF-8 text. A chunk that starts with "<?xml" and contains
			// "<Error>" is not written, but its length is still added to the byte count.
			var xml = Encoding.UTF8.GetString(data);
			bool isXml = xml.StartsWith(XML_HEADER);

			if (!isXml || (isXml && !xml.Contains(ERROR_TAG)))
			{
				if (!m_IsFileStreamOpen)
				{
					OpenFileStream();
				}

				if (m_BinaryWriter != null)
				{
					m_BinaryWriter.Write(data, 0, dataLength);
				}
			}

			m_BytesReceived += dataLength;
			// Returning false after Abort tells Unity to stop the request.
			return !m_RequestAborted;
		}

		protected void OpenFileStream()
		{
			CreateContainingPath(m_WorkingPath);
			
			// Append mode creates the file or continues after the existing bytes, so resumed data
			// lands after the partial content.
			FileStream stream = File.Open(m_WorkingPath, FileMode.Append);
			m_BinaryWriter = new BinaryWriter(stream);
			
			m_IsFileStreamOpen = true;
		}

		// Static methods
		private static void CreateContainingPath(string path)
		{
			string directoryPath = System.IO.Path.GetDirectoryName(path);

			if (!Directory.Exists (directoryPath)) 
			{
				Directory.CreateDirectory (directoryPath);
			}
		}
	}
}
