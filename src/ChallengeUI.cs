/*
 * Shows the next challenge's description from ChallengeManager in a popup. A clone of this object
 * is made under the given parent and centred there; Play or Dismiss destroys that clone, and Play
 * then starts the challenge.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The challenge popup. ShowChallengePopup, called on the prefab, opens one clone at a time.
/// </summary>
public class ChallengeUI : MonoBehaviour
{
    public Text description;

    GameObject challengePopup;

    void Start()
    {
        description.text = ChallengeManager.instance.GetNextChallenge().description;
    }

    public void ShowChallengePopup(Transform parent)
    {
        // Once the clone is destroyed, the field compares as null, so another popup can open.
        if (challengePopup)
            return;

        challengePopup = Instantiate(gameObject, Vector3.zero, Quaternion.identity, parent);
        challengePopup.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;

        SoundManager.Instance.Play(PaperSoundsEnum.interface_openmenu);
    }

    public void Play()
    {
        Destroy(gameObject);
        ChallengeManager.instance.StartChallenge();
    }

    public void Dismiss()
    {
        SoundManager.Instance.Play(PaperSoundsEnum.interface_closemenu);
        Destroy(gameObject);
    }
}
