/*
 * Quest whose progress is the persistent AvatarBuy counter, which QuestManager sets to the
 * inventory size.
 */
using UnityEngine;

public class QuestBuyXAvatars : Quest
{
    

    public QuestBuyXAvatars() : base() { }

    public override void SetKeysToUse()
    {
        keysToUse.Add("AvatarBuy");
    }

    public override int GetRealCurrentState()
    {
        return QuestManager.instance.GetPersistantCounter("AvatarBuy");
    }
}
