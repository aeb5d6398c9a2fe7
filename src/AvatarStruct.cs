/*
 * Plain serializable data for one avatar: identity, prefab, price and how it is unlocked; it holds
 * no logic.
 */
using System;
using UnityEngine;

[Serializable]
public class AvatarStruct
{
    public string idText;
    public string name;
    public GameObject prefab;
    public int price;
    public SpecialEvent specialEvent;
    public bool unlockableByScore;
    public int percentageToUnlock;
    public bool challengeLinked;
}
