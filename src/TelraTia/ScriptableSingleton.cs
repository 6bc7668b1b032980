using UnityEngine;
using System;
using System.Reflection;

namespace TelraTia
{
	/// <summary>
	/// Scriptable singleton.
	/// 
	/// To use:
	/// * Derive your derived class from this class
	/// * Apply the ResourcePath attribute to the class definition.
	/// 
	/// Example:
	/// 
	/// [ResourcePath("TelraTia/Example/ExampleSingleton")]
	/// public class ExampleSingleton ScriptableSingleton<ExampleSingleton>
	/// {
	/// }
	/// 
	/// 
	/// Note: The path specified must be relative to the "Assets/Resources" directory
	/// </summary>
	public abstract class ScriptableSingleton<T> : ScriptableObject where T : ScriptableObject
	{
		#region Class Members

		/// <summary>
		/// Base Resode Path to assets folder.
		/// </summary>
		private const string BASE_RESOURCE_ASSETS_PATH = "Assets/Resources";

		/// <summary>
		/// Gets the static instance of the instance of the derived class. Will be null if instance not yet created.
		/// </summary>
		private static T m_Instance;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		protected ScriptableSingleton()
		{
		}

		#endregion

		#region Class Members

		#region Properties

		/// <summary>
		/// Gets a value indicating whether this instance is instance null.
		/// </summary>
		public static bool IsInstanceNull
		{
			get { return ScriptableSingleton<T>.m_Instance == null; }
		}

		#endregion

		#region Public

		/// <summary>
		/// Called when the scriptable object instance gets destroyed. I.e. when scenes change.
		/// </summary>
		void OnDestroy()
		{
			ScriptableSingleton<T>.m_Instance = null;
		}

		#endregion

		#endregion

		#region Statics

		#region Members

		/// <summary>
		/// Gets or sets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static T Instance { get { return ScriptableSingleton<T>.GetInstance(); } }

		#endregion

		#region Internal

		/// <summary>
		/// Get the instance of the concrete class. Loads it if
		/// necessary.
		/// </summary>
		private static T GetInstance()
		{
			if (ScriptableSingleton<T>.m_Instance == null)
			{
				string resourcePath = GetResourcePath();

				// Resources.Load returns null when the asset or the ResourcePath attribute is
				// missing, so Instance can be null.
				ScriptableSingleton<T>.m_Instance = Resources.Load<T>(resourcePath);
			}

			return ScriptableSingleton<T>.m_Instance;
		}

		/// <summary>
		/// Gets the resource path.
		/// </summary>
		/// <returns>The resource path.</returns>
		private static string GetResourcePath()
		{
			Type type = typeof(T);
			object[] attributes = type.GetCustomAttributes(true);
			object[] objArray1 = attributes;
			string path = null;
			// The first ResourcePath attribute found wins; with no attribute the path is null.
			for (int index = 0; index < objArray1.Length; ++index)
			{
				object customAttribute = objArray1[index];
				if (customAttribute is ResourcePathAttribute)
				{
					ResourcePathAttribute resourcePath = customAttribute as ResourcePathAttribute;
					path = resourcePath.Path;
					return path;
				}
			}
			return path;
		}

		/// <summary>
		/// Called when the application launches to pre-load the instance in the
		/// main thead if this class is static constructed on another thread.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		static void OnApplicationLaunch()
		{
			// Loads the asset before the first scene, on the main thread as Unity requires, so
			// later access does not load it in the middle of a frame.
			ScriptableSingleton<T>.m_Instance = ScriptableSingleton<T>.GetInstance();
		}

		#endregion
		#endregion
	}
}
