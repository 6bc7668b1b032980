using System;
using System.Collections;
using UnityEngine;

namespace TelraTia.AssetDownloader.Manifest
{
	[Serializable]
	public class LocalManifestData : ManifestData
	{
		#region Constructor

		public LocalManifestData(ManifestData data)
		{
			// Copies the fields of any ManifestData; when data is itself local, the downloading
			// and exists flags come along too, because ToHashtable reflects over the runtime type.
			Hashtable ht = data.ToHashtable();

			LocalManifestData localData = data as LocalManifestData;
			if (localData != null)
			{
				ht = ((LocalManifestData)data).ToHashtable();
			}

			ParseHashtable(ht);
		}

		public LocalManifestData()
		{
		}

		#endregion

		#region Class Members

		#region Members

		[SerializeField]
		private bool m_Downloading = false;

		[SerializeField]
		private bool m_Exists = false;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="TelraTia.AssetDownloader.Manifest.LocalManifestData"/> is
		/// downloading.
		/// </summary>
		/// <value><c>true</c> if downloading; otherwise, <c>false</c>.</value>
		public bool Downloading
		{
			get { return m_Downloading; }
			set { m_Downloading = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="TelraTia.AssetDownloader.Manifest.LocalManifestData"/> exists.
		/// </summary>
		/// <value><c>true</c> if exists; otherwise, <c>false</c>.</value>
		public bool Exists
		{
			get { return m_Exists; }
			set { m_Exists = value; }
		}

		#endregion

		#region Public

		/// <summary>
		/// Update the specified data.
		/// </summary>
		/// <param name="data">Data.</param>
		public void Update(ManifestData data)
		{
			Hashtable ht = ToHashtable();
			Hashtable dataToUpdate = data.ToHashtable();

			// Merges by key: fields in data overwrite this object's own, and fields missing from
			// data keep their current value.
			if (ht != null && dataToUpdate != null)
			{
				foreach (DictionaryEntry entry in dataToUpdate)
				{
					ht[entry.Key] = entry.Value;
				}

				ParseHashtable(ht);
			}
		}

		#endregion

		#endregion
	}
}
