/*
 * Gives each subclass T one shared instance. Instance first searches the scene and otherwise
 * creates a GameObject named after T carrying the component. Awake adopts the first instance that
 * loads and keeps it across scene loads. A later instance is neither adopted nor destroyed.
 * OnApplicationQuit clears the static reference.
 */
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T> {

    private static T m_Instance = null;

    public static T Instance
    {
        get
        {
            // ReferenceEquals checks for a true null reference and skips Unity's overloaded
            // equality, so an instance that has been destroyed but is still referenced is returned
            // as is.
            if (ReferenceEquals(m_Instance, null))
            {
                m_Instance = FindObjectOfType(typeof(T)) as T;
                // if we didn't find one create one
                if (m_Instance == null)
                {
                    m_Instance = new GameObject((typeof(T)).ToString(), typeof(T)).GetComponent<T>();
                    if (m_Instance == null)
                    {
                        FC.Debug.LogError("MonoSingleton: Problem during the creation of " + typeof(T).ToString());
                    }
                }
            }
            return m_Instance;
        }
    }

    // This function is called when the script instance is being loaded.
    protected virtual void Awake()
    {
		if( m_Instance == null ) {
			m_Instance = this as T;
			DontDestroyOnLoad(gameObject);
		}
    }

    protected virtual void OnApplicationQuit()
    {
        m_Instance = null;
    }
}
