/*
 * An empty component; it holds no state and runs no code.
 */
using UnityEngine;

public class LevelUpPopUp : MonoBehaviour
{
}
