/*
 * Base asset for sound lists; subclasses supply their clips through GetSources, which SoundManager
 * indexes by integer.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class SoundParameters : ScriptableObjectParameters<SoundParameters> {
    [HideInInspector] public string ClassName;
    public abstract AudioClip[] GetSources();

    [HideInInspector]
    public List<string> EnumList = new List<string>();
}
