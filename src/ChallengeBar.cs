/*
 * An empty component with no fields or methods, so it does nothing itself.
 */
using UnityEngine;

public class ChallengeBar : MonoBehaviour
{
}
