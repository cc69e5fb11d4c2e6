/*
 * Lazily provides one shared component of type T for each closed generic type. The Instance getter
 * reuses one found in the scene or creates a GameObject named after T, marks it to persist across
 * scene loads, and caches it in static fields. Once OnDestroy has run, Instance returns null from
 * then on.
 */
using UnityEngine;

namespace Analytics
{
    public class MonoSingleton<T> : MonoBehaviour
                        where T : MonoBehaviour
    {
        private static T s_Instance = null;
        /// <summary>
        /// Set in OnDestroy and never cleared, so it stays true even after the instance itself is
        /// gone.
        /// </summary>
        private static bool s_IsDestroyed = false;

        public static T Instance
        {
            get
            {
                if (s_IsDestroyed)
                {
                    return null;
                }

                if (s_Instance == null)
                {
                    s_Instance = FindObjectOfType(typeof(T)) as T;

                    //自动创建一个GameObject对象，然后挂载脚本
                    if (s_Instance == null)
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        s_Instance = go.AddComponent(typeof(T)) as T;
                    }
                    // Found in the scene or created, the instance survives scene loads.
                    DontDestroyOnLoad(s_Instance.gameObject);
                }

                return s_Instance;
            }
        }

        protected virtual void OnDestroy()
        {
            if (s_Instance)
            {
                Destroy(s_Instance);
            }

            s_Instance = null;
            s_IsDestroyed = true;
        }
    }
}
