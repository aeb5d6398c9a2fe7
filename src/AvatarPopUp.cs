/*
 * Shows a queue of avatar ids one popup at a time. LaunchPopWithId replaces the icon under
 * levelIcon with the first id's inventory prefab and name, then keeps the list. Pop slides the
 * panel from start to a point above middle, settles it on middle and then enables OK. Dismiss
 * slides the panel below middle and on to end, drops the first id, and relaunches with the rest or
 * hides the container when none remain.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AvatarPopUp : MonoBehaviour {

    public Transform start, middle, end;
    public Transform levelIcon;
    public Button okButton;
    public Text nameText;
    Transform item;
    public GameObject container;
    string iconName = string.Empty;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// LaunchPopWithId stores the caller's list object itself, so removing entries in Dismiss also
    /// changes the list that was passed in.
    /// </summary>
    List<string> popIds = new List<string>();

    public void LaunchPopWithId(List<string> ids)
    {
        // Destroy takes effect at the end of the frame, so childCount stays fixed and every old
        // child is visited. An empty id list makes the ids[0] lookup below throw.
        for (int i = 0; i < levelIcon.childCount; ++i)
        {
            Transform child = levelIcon.GetChild(i);
            Destroy(child.gameObject);
        }
        item = Instantiate(AvatarController.instance.GetInventoryPrefab(ids[0]).transform, levelIcon);
        item.transform.SetParent(levelIcon);
        item.localPosition = new Vector2(item.transform.localPosition.x, 25);
        iconName = AvatarController.instance.GetName(ids[0]);
        nameText.text = iconName;
        popIds = ids;
        Pop();
    }

    public void Pop()
    {
        Vector3 middleBounce = middle.position;
        middleBounce.y += 10;
        transform.position = start.position;
        // OK stays disabled until the two 0.2 s moves finish.
        okButton.interactable = false;
        Sequence seq = DOTween.Sequence();
        seq.Append(transform.DOMove(middleBounce, 0.2f)).Append(transform.DOMove(middle.position, 0.2f)).OnComplete(
            delegate
            {
                okButton.interactable = true;
            }
            );
    }

    public void Dismiss()
    {
        SoundManager.Instance.Play(PaperSoundsEnum.interface_closemenu);
        // Disabled until the next Pop, so a second tap can't drop another id.
        okButton.interactable = false;
        Vector3 middleBounce = middle.position;
        middleBounce.y -= 5;
        Sequence seq = DOTween.Sequence();
        seq.Append(transform.DOMove(middleBounce, 0.2f)).Append(transform.DOMove(end.position, 0.2f)).OnComplete(
            delegate
            {
                popIds.Remove(popIds[0]);
                if (popIds.Count > 0)
                {
                    LaunchPopWithId(popIds);
                }
                else
                {
                    container.SetActive(false);
                }
            }
            );
    }
}
