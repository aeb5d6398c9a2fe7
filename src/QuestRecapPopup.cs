/*
 * Recap popup that lists the open quests in a strip of slots, slides the strip one slot at a time,
 * then hides and destroys itself.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class QuestRecapPopup : MonoBehaviour {

	[System.Serializable]
	public class Slot
	{
		public GameObject slot;
		public Image icon;
		public Text description;
	}

	public Slot[] slots;
	public Transform container;
	Sequence currentSequence;

	public void ShowPopup () {

		int i = 0;
		for (int j=0; j<slots.Length; j++) {
			var q = QuestManager.instance.GetQuest (j);

		// Open quests are packed into the leading slots, counted by i.
		if (q == null || q.isAlreadyValidated ()) {
			slots [i].slot.SetActive (false);
		} else {
				slots [i].slot.SetActive (true);
				slots [i].description.text = q.GetDescription();
				slots [i].icon.sprite = q.GetSprite ();
				i++;
			}
		}
		GetComponent<Animator>().SetTrigger("Show");

		container.localPosition = Vector3.zero;


		currentSequence = DOTween.Sequence();
		for (int j =0 ; j<i-1;j++)
		{

			// After each 1 s pause the strip slides 385 units left, so three open quests give
			// moves to -385 and then -770.
			currentSequence.AppendInterval(1).Append(container.DOLocalMoveX((-(j+1)* 385),0.2f));
		}

		currentSequence.AppendInterval(1).AppendCallback(() =>
			{
			GetComponent<Animator>().SetTrigger("Hide");
			Destroy(gameObject,1);
			});
		
	}

	public void HidePopup()
	{
		if (currentSequence != null) {
			// Killing the sequence stops its own hide callback from running after this one.
			currentSequence.Kill ();
			GetComponent<Animator> ().SetTrigger ("Hide");
			Destroy (gameObject, 1);
		}
	}
	
}
