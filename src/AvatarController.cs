/*
 * Looks up avatar data by id text. Awake builds the names and avatars lists parallel to
 * avatarList, so one index from names.IndexOf reaches both the struct data (price, event, unlock
 * rules) and the prefab's Avatar or Animator component. Ownership checks read the inventories held
 * by GameManager. Availability compares an avatar's event with the current event set in the
 * inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AvatarController : MonoBehaviour
{
    public static AvatarController instance;
    /// <summary>
    /// Avatars tagged with this event are available, along with those tagged with no event.
    /// </summary>
    [SerializeField] SpecialEvent currentEvent;
    public GameObject colorCubePrefab;

    public List<GameObject> avatars = new List<GameObject>();
    public List<String> names = new List<string>();
    public List<AvatarStruct> avatarList = new List<AvatarStruct>();

    public List<GameObject> unlockableAvatars = new List<GameObject>();
    /// <summary>
    /// Both lists are rebuilt from avatarList here, replacing any serialized contents, so they
    /// match avatarList index for index.
    /// </summary>
    public void Awake()
    {
        instance = this;
        names = new List<string>();
        avatars = new List<GameObject>();
        foreach(AvatarStruct avatar in avatarList)
        {

            names.Add(avatar.idText);            
            avatars.Add(avatar.prefab);
        }

    }

    /// <summary>
    /// IndexOf returns the first match, so a duplicate id resolves to its first entry. An unknown
    /// id gives -1, and every getter below then throws when it indexes a list with it.
    /// </summary>
    public int GetIndexForName(string name)
    {
        return names.IndexOf(name);
    }

    /// <summary>
    /// Returns the struct's name field, which is separate from the id text used as the key.
    /// </summary>
    public string GetName(string name)
    {
        int index = GetIndexForName(name);
        return avatarList[index].name;
    }

    public int GetPrice(string name)
    {
        int index = GetIndexForName(name);
        return avatarList[index].price;
    }

    /// <summary>
    /// True only for Christmas; GetIsEventSpecial is true for any event other than None.
    /// </summary>
    public bool GetIsXmasSpecial(string name)
    {
        int index = GetIndexForName(name);
        return avatarList[index].specialEvent == SpecialEvent.Christmas;
    }

    public bool GetIsEventSpecial(string name)
    {
        int index = GetIndexForName(name);
        return avatarList[index].specialEvent != SpecialEvent.None;
    }

    public bool GetIsUnlockableByScore(string name)
    {
        int index = GetIndexForName(name);
        return avatarList[index].unlockableByScore;
    }

    public int GetUnlockScore(string name)
    {
        int index = GetIndexForName(name);
        return avatarList[index].percentageToUnlock;
    }

    /// <summary>
    /// The sprite and prefab getters read fields from the Avatar component on the prefab stored at
    /// the same index as the id.
    /// </summary>
    public Sprite GetTail(string name)
    {
        int index = GetIndexForName(name);
        return avatars[index].GetComponent<Avatar>().tail;
    }

    public Sprite GetTailTurn(string name)
    {
        int index = GetIndexForName(name);
        return avatars[index].GetComponent<Avatar>().tailTurn;
    }

    public Sprite GetTile(string name)
    {
        int index = GetIndexForName(name);
        return avatars[index].GetComponent<Avatar>().zone;
    }

    public Sprite GetTileBordure(string name)
    {
        int index = GetIndexForName(name);
        return avatars[index].GetComponent<Avatar>().bordure;
    }

    public Animator GetAnimator(string name)
    {
        int index = GetIndexForName(name);
        return avatars[index].GetComponent<Animator>();
    }

    public GameObject GetBornAnimation(string name)
    {
        int index = GetIndexForName(name);
        return avatars[index].GetComponent<Avatar>().bornAnimation;
    }

    public GameObject GetInventoryPrefab(string name)
    {
        int index = GetIndexForName(name);
        return avatars[index].GetComponent<Avatar>().InventoryPrefab;
    }

    public Color GetColor(string name)
    {
        int index = GetIndexForName(name);
        return avatars[index].GetComponent<Avatar>().color;
    }

    public Sprite GetBarreScore(string name)
    {
        int index = GetIndexForName(name);
        return avatars[index].GetComponent<Avatar>().barreScore;
    }

    public Sprite GetBarreHighScore(string name)
    {
        int index = GetIndexForName(name);
        return avatars[index].GetComponent<Avatar>().barreHighScore;
    }

    public float GetPseudoOffset(string name)
    {
        int index = GetIndexForName(name);
        return avatars[index].GetComponent<Avatar>().pseudoOffset;
    }

    public GameObject GetExplosion(string name)
    {
        int index = GetIndexForName(name);
        return avatars[index].GetComponent<Avatar>().explosion;
    }

    /// <summary>
    /// Always returns the single colorCubePrefab.
    /// </summary>
    public GameObject GetRandomColorPrefab()
    {
        return colorCubePrefab;
    }

    /// <summary>
    /// An avatar counts as owned if it is in the bought or the default inventory, or if it is
    /// flagged as unlockable by score, whatever score has been reached. The result is false while
    /// either inventory is null.
    /// </summary>
    public bool PlayerHasAvatar(string name)
    {
        if (GameManager.instance.inventaire != null && GameManager.instance.defaultInventaire != null)
        {
            return (
                        GameManager.instance.inventaire.Contains(name)
                        || GameManager.instance.defaultInventaire.Contains(name)
                        || GetIsUnlockableByScore(name)
                        );
        }
        return false;
    }

    /// <summary>
    /// The required best score is percentageToUnlock times 64, so 10 needs 640. Avatars that are
    /// not unlockable by score return false. A best score equal to the threshold counts as
    /// unlocked.
    /// </summary>
    public bool IsUnlockedAvatar(string name)
    {
        bool isUnLockable = GetIsUnlockableByScore(name);
        if (isUnLockable && (GetUnlockScore(name) * 64) > GameManager.instance.bestScore)
        {
            return false;
        }
        return isUnLockable;
    }

    /// <summary>
    /// An avatar is available when it has no event or its event is the current one.
    /// </summary>
    public bool IsAvailable(string name)
    {
        return (avatarList[GetIndexForName(name)].specialEvent == SpecialEvent.None) ||  avatarList[GetIndexForName(name)].specialEvent == currentEvent;
    }
    public bool IsCurrentEvent(SpecialEvent specialEvent)
    {
        return currentEvent == specialEvent;
    }
    
}
