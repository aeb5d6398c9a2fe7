using System;
using UnityEngine;

/// <summary>
/// Each registered callback gets the remote value, or the default when the service has none, at
/// once and again whenever the service updates.
/// </summary>
public class RemoteSettingsManager : MonoBehaviour
{
    public static RemoteSettingsManager instance;

    Action refresh;

    void Awake()
    {
        instance = this;
        RemoteSettings.Updated += OnUpdated;
    }

    void OnDestroy()
    {
        RemoteSettings.Updated -= OnUpdated;
    }

    void OnUpdated()
    {
        if (refresh != null)
        {
            refresh();
        }
    }

    public void Register(string key, int defaultValue, Action<int> callback)
    {
        Action update = () => callback(RemoteSettings.GetInt(key, defaultValue));
        update();
        refresh += update;
    }

    public void Register(string key, float defaultValue, Action<float> callback)
    {
        Action update = () => callback(RemoteSettings.GetFloat(key, defaultValue));
        update();
        refresh += update;
    }
}
