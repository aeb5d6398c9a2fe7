// Stand-in for Unity's Standard Assets image effects (namespace UnityStandardAssets.ImageEffects): a plain
// stand-in so the project's code runs without the real package. The vignette is a behaviour that is enabled or not.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour { }
}
