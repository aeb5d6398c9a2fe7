/*
 * Triggers device vibration through Handheld.Vibrate, and spaces the calls apart by comparing
 * unscaled time with the time of the last vibration.
 */
using UnityEngine;

/// <summary>
/// VibrationUtils
/// </summary>
public static class VibrationUtils
{
    public enum VibrationType
    {
        ExtraSmall,
        Light,
        Medium,
        Strong,
        Double,
        DoubleLight,
        Triple,
    }

    private static float timeBetweenVibrations = 1f;
    /// <summary>
    /// Starts at 0 and is shared by both methods, so a vibration from either one throttles the
    /// other.
    /// </summary>
    private static float lastVibration;

    /// <summary>
    /// Vibrate with the given type.
    /// </summary>
    public static void Vibrate(VibrationType type = VibrationType.Medium)
    {
    }

    public static void StrongVibrate()
    {
        // Allows at most one vibration per second of unscaled time. Because lastVibration starts
        // at 0, a call within the app's first second does nothing.
        if (Time.unscaledTime - lastVibration > timeBetweenVibrations)
        {
            lastVibration = Time.unscaledTime;
            Handheld.Vibrate();
        }
    }

    public static void VibrateWithCustomMax(float max)
    {
        // The same gate with a caller-chosen gap. With max 0.3, calls closer than 0.3 seconds
        // apart are dropped.
        if (Time.unscaledTime - lastVibration > max)
        {
            lastVibration = Time.unscaledTime;
            Handheld.Vibrate();
        }
    }
}
