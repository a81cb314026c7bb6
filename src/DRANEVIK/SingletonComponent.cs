namespace DRANEVIK
{
	using UnityEngine;


	/* Singleton Component base.
	 */
	public class SingletonComponent<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance = null;
		/// <summary>
		/// Gets the instance of type T.
		/// Creates a new type if none exist, or destroys any redundant instances.
		/// </summary>
		/// <value>The instance.</value>
		public static T Instance
		{
			get
			{
				// Singleton pattern exception
				if (applicationIsQuitting)
				{
					Debug.LogWarning("[Singleton] Instance '" + typeof(T) + "' already destroyed on application quit." +
					                 " Won't create again - returning null.");
					return null;
				}
				
				if (instance == null)
				{
					lock (sLock)
					{
						if (instance == null)
						{
							// Primary singleton exception (if more than one of type T exist)
							T[] instances = FindObjectsOfType(typeof(T)) as T[];
							// The first found instance is kept and every other one is destroyed,
							// so scenes should hold at most one.
							for (int i = 0; instances.Length > 0 && i < instances.Length; i++)
							{
								if (i == 0) instance = instances[i];
								else
								{
									Debug.LogWarning("Destroying duplicate " + typeof(T) + " singleton!");
									Destroy(instances[i]);
								}
							}
							
							// Create a new instance if none currently exist.
							if (instance == null)
							{
								// Singletons location.
								GameObject singletonHolder = GameObject.Find("Singletons");
								if (!singletonHolder)
								{
									singletonHolder = new GameObject("Singletons");
									DontDestroyOnLoad(singletonHolder);
								}
								
								// Instantiate a new game object instance.
								GameObject go = new GameObject();
								// The object is deactivated while the component is added so its
								// Awake and OnEnable do not run before the name and parent are
								// set.
								go.SetActive(false);
								go.transform.parent = singletonHolder.transform;
								instance = go.AddComponent<T>();
								// The new component starts enabled, so its Update runs.
								instance.enabled = true;
								go.name = "(singleton) " + typeof(T).ToString();
								DontDestroyOnLoad(go);
								go.SetActive(true);
							}
						}
					}
				}
				return instance;
			}
		}


		/// <summary>
		/// Only the kept instance being destroyed clears the shared instance, so a duplicate removed
		/// above or a scene change does not end the singleton; the next access finds or creates one.
		/// </summary>
		public void OnDestroy()
		{
			if (instance == this) instance = null;
		}

		public void OnApplicationQuit()
		{
			// The application is closing. Any further access to the singleton (intentionally or not) is an error.
			applicationIsQuitting = true;
		}


		/* Private */
		/** Variables **/
		private static object sLock = new object();		/* for thread-safe singleton */
		private static bool applicationIsQuitting = false;
	}
}
