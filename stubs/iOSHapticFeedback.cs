// Stand-in for the iOS haptic feedback plugin: a plain stand-in so the project's code runs without the real
// plugin. Trigger logs the feedback.
using UnityEngine;

public class iOSHapticFeedback
{
    public enum iOSFeedbackType { SelectionChange, ImpactLight, ImpactMedium, ImpactHeavy, Success, Warning, Failure }

    public static readonly iOSHapticFeedback Instance = new iOSHapticFeedback();

    public void Trigger(iOSFeedbackType feedbackType) { Debug.Log("Haptic feedback: " + feedbackType); }
}
