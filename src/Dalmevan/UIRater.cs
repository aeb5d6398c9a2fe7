/*
 * Lays out and animates the star-rating popup. Start hides it by scaling it to zero. Show rebuilds
 * a row of five Star instances and tweens the scale back to one with DOTween, and Rater.SelectStar
 * calls TurnOnStarsTo to show the grade that was picked. Only Show fills the star list, so
 * TurnOnStarsTo, which indexes five entries, needs Show to have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Dalmevan {
	public class UIRater : MonoBehaviour 
	{
		public GameObject starPrefab;
		public GameObject starContainer;
		public GameObject greyScale;

		public static UIRater instance;

		public GameObject closeButton;
		public GameObject rateButton;
		public Text descriptionText;
		public Text thanksText;
		public Text thanksTextStore;

		private List<Star> stars = new List<Star>();

		// Use this for initialization
		void Start () 
		{
			instance = this;
			greyScale.SetActive(false);
			transform.localScale = Vector3.zero;
		}

		public void Show()
		{
			closeButton.SetActive(false);
			rateButton.SetActive(false);

			greyScale.SetActive(true);

			thanksText.enabled = false;
			thanksTextStore.enabled = false;
			descriptionText.enabled = true;

			float width = starContainer.GetComponent<RectTransform>().rect.width;
			float starWidth = starPrefab.GetComponent<RectTransform>().rect.width;
			float starHeight = starPrefab.GetComponent<RectTransform>().rect.height;

			// Centres five stars on the container's origin. With a star width of 100, the offset
			// is -200 and the stars sit at -200, -100, 0, 100 and 200.
			float globalOffset = - (4 * starWidth) / 2;
			// The row is raised by a quarter of the star height; a height of 80 places it at 25.
			float yPos = starHeight / 4;

			// A second Show replaces the stars of the first, so the list holds only the visible five.
			foreach (Star old in stars)
			{
				Destroy(old.gameObject);
			}
			stars.Clear();

			for (int i = 0; i < 5; i++)
			{
				float pos = globalOffset + i * starWidth;

				GameObject star = Instantiate(starPrefab);
				star.transform.SetParent(starContainer.transform);
                star.transform.localScale = new Vector3(1, 1, 1);
                star.transform.localPosition = new Vector3(pos, yPos, 0);

				star.GetComponent<Star>().SetValue(i + 1);

				stars.Add(star.GetComponent<Star>());
			}

			// The scale grows from the zero set in Start, or from whatever scale is current, up to
			// one over half a second.
			transform.DOScale(new Vector3(1, 1, 1), .5f).SetEase(Ease.InOutBounce);
		}

		public void Close()
		{
			greyScale.SetActive(false);
			// Close only shrinks and hides the overlay, and the stars stay in the list until the
			// next Show replaces them.
			transform.DOScale(new Vector3(0, 0, 0), .2f);
		}

		public void TurnOnStarsTo(int to)
		{
			for (int i = 0; i < 5; i++)
			{
				// With to = 3, indices 0 to 2 are turned on. The rest are left as they are rather
				// than turned off, and Show creates stars in the prefab's own state.
				if (i < to)
				{
					stars[i].TurnOn();
				}
				stars[i].DisableClick();
			}
			descriptionText.enabled = false;

			// Only a good grade shows the rate button and the store thanks text, and it disables
			// the Button component on the grey overlay.
			if (to >= 4)
			{
				rateButton.SetActive(true);

				thanksTextStore.enabled = true;

				greyScale.GetComponent<Button>().enabled = false;
			}
		}
	}
}
