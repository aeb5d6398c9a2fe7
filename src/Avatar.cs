/*
 * Holds the per-avatar sprites, prefabs, colour and name offset that AvatarController reads from
 * each avatar prefab.
 */
using UnityEngine;

public class Avatar : MonoBehaviour {

    public Sprite tail;
    public Sprite tailTurn;
    public Sprite zone;
    public Sprite bordure;
    public GameObject bornAnimation;
    public GameObject InventoryPrefab;
    public Color color;
    public Sprite barreScore;
    public float pseudoOffset = 0;
    public Sprite barreHighScore;
    public GameObject explosion;
}
