/*
 * Lazily loads a ScriptableObject from a Resources folder by its type name and caches it in a
 * static field, one for each T.
 */
using UnityEngine;

public abstract class ScriptableObjectParameters<T> : ScriptableObject where T : ScriptableObject
{
    private static T m_parameters;

    public static T Get(string a_path = "")
    {
        // A failed load leaves the cache null, so the next call tries again. Once an asset has
        // loaded, later a_path values are ignored.
        if (m_parameters == null)
        {
            string fileName = typeof(T).Name;
            if (a_path != string.Empty)
            {
                // With a_path "Config" and T named SoundParameters, this loads
                // "Config/SoundParameters".
                fileName = a_path + "/" + fileName;
            }
            m_parameters = Resources.Load<T>(fileName);
        }
        return m_parameters;
    }
}
