using UnityEngine;

namespace Cymetec.GDK
{
    /// <summary>
    /// A behaviour of which one instance is kept: the last to Awake.
    /// </summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static MonoSingleton<T> _instance;

        protected virtual void Awake()
        {
            _instance = this;
        }
    }
}
