using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace TelraTia.AssetDownloader.Manifest
{
	[Serializable]
	public class ManifestData
	{
		#region Class Members

		#region Constants

		private const BindingFlags TO_HASHTABLE_FLAGS = BindingFlags.Instance | BindingFlags.NonPublic;

		private const string OUTPUT_STRING_FORMAT = "  {0} = {1}";

		private static readonly char[] MEMBER_VARIABLE_PREFIX = new char[] { 'm', '_' };

		#endregion

		#region Members

		[SerializeField]
		private string m_Hash;

		[SerializeField]
		private string m_Date;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the hash.
		/// </summary>
		/// <value>The hash.</value>
		public string Hash
		{
			get { return m_Hash; }
			private set { m_Hash = value; }
		}

		/// <summary>
		/// Gets the date.
		/// </summary>
		/// <value>The date.</value>
		public string Date
		{
			get { return m_Date; }
			private set { m_Date = value; }
		}

		#endregion

		#region Public

		/// <summary>
		/// To the hashtable.
		/// </summary>
		/// <returns>The hashtable.</returns>
		public Hashtable ToHashtable()
		{
			return ToHashtable(this);
		}

		/// <summary>
		/// Parses the hashtable.
		/// </summary>
		/// <param name="ht">Ht.</param>
		public void ParseHashtable(Hashtable ht)
		{
			ParseHashtable(ht, this);
		}

		#endregion

		#region Internal

		private Hashtable ToHashtable(ManifestData data)
		{
			var ht = new Hashtable();

			// Collects private fields up the whole type chain, so subclasses add their fields to
			// the output without writing any serialization code.
			var inheritedFields = GetInheritedPrivateFields(this.GetType());

			for (int i = 0; i < inheritedFields.Count; i++)
			{
				var fieldInfo = inheritedFields[i];

				if (fieldInfo != null)
				{
					string variableName = fieldInfo.Name;

					// The "m_" prefix is trimmed and the name lowered so that field names match
					// the property names ParseHashtable looks for; m_Hash becomes "hash".
					variableName = variableName.TrimStart(MEMBER_VARIABLE_PREFIX);
					variableName = variableName.ToLower();

					object instance = fieldInfo.GetValue(data);
					string value = instance != null ? instance.ToString() : string.Empty;

					// Null or empty values are left out, so an entry with no hash saves without a
					// "hash" key.
					if (!string.IsNullOrEmpty(variableName) && !string.IsNullOrEmpty(value))
					{
						ht.Add(variableName, value);
					}
				}
			}
			return ht;
		}

		private void ParseHashtable(Hashtable ht, ManifestData data)
		{
			var properties = this.GetType().GetProperties();

			for (int i = 0; i < properties.Length; i++)
			{
				string propertyName = properties[i].Name;
				propertyName = propertyName.ToLower();

				if (ht.ContainsKey(propertyName))
				{
					// Values are stored as strings; ChangeType turns "True" back into a bool for
					// Downloading and Exists.
					object objValue = Convert.ChangeType(ht[propertyName], properties[i].PropertyType);

					if (ht.ContainsKey(propertyName) && objValue != null)
					{
						// .NET hides a base class's private setter from the derived type's
						// PropertyInfo, so the setter is taken from the declaring type.
						properties[i].DeclaringType.GetProperty(properties[i].Name).SetValue(data, objValue, null);
					}
				}
			}
		}

		#endregion

		#endregion

		#region Overrides

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Hashtable ht = this.ToHashtable();
			int i = 0;

			sb.AppendLine("[ManifestData");

			foreach (DictionaryEntry entry in ht)
			{
				i++;
				sb.AppendFormat(OUTPUT_STRING_FORMAT, entry.Key, entry.Value);

				if (i < ht.Count)
				{
					sb.AppendLine();
				}
			}

			sb.Append("]");

			return sb.ToString();
		}

		private static List<FieldInfo> GetInheritedPrivateFields(Type type)
		{
			List<FieldInfo> privateFieldInfos = new List<FieldInfo>();

			for (Type baseType = type; baseType != typeof(object); baseType = baseType.BaseType)
			{
				FieldInfo[] fieldInfos = baseType.GetFields(TO_HASHTABLE_FLAGS);
				privateFieldInfos.AddRange(fieldInfos);
			}

			return privateFieldInfos;
		}

		#region Operators

		/// <summary>
		/// Operator ==.
		/// </summary>
		/// <returns><c>true</c>, if ==  was operatored, <c>false</c> otherwise.</returns>
		/// <param name="lhs">Lhs.</param>
		/// <param name="rhs">Rhs.</param>
		public static bool operator ==(ManifestData lhs, ManifestData rhs)
		{
			bool LHSNull = object.ReferenceEquals(lhs, null);
			bool RHSNull = object.ReferenceEquals(rhs, null);

			if (LHSNull && RHSNull)
			{
				return true;
			}

			if (LHSNull ^ RHSNull)
			{
				return false;
			}

			// Compares by hash alone, and throws if lhs has no hash. Equals still uses reference
			// equality, so == and Equals can disagree.
			return lhs.Hash.Equals(rhs.Hash);
		}

		/// <summary>
		/// Operator !=.
		/// </summary>
		/// <returns><c>true</c>, if !=  was operatored, <c>false</c> otherwise.</returns>
		/// <param name="lhs">Lhs.</param>
		/// <param name="rhs">Rhs.</param>
		public static bool operator !=(ManifestData lhs, ManifestData rhs)
		{
			return !(lhs == rhs);
		}

		/// <summary>
		/// Equals the specified obj.
		/// </summary>
		/// <param name="obj">Object.</param>
		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}

		/// <summary>
		/// Gets the hash code.
		/// </summary>
		/// <returns>The hash code.</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#endregion

		#endregion
	}
}
