/*
 * Represents one rating star. UIRater gives it its value, TurnOn and TurnOff swap the sprite and
 * set the Image alpha to full or half, and a click passes the value to Rater.SelectStar until
 * DisableClick locks the star.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevan {
	public class Star : MonoBehaviour 
	{

		public Sprite starOn;
		public Sprite starOff;
		public Text starValueText;

		private int starValue;
		private bool disable;

		public void SetValue (int i) 
		{
			starValue = i;
			starValueText.text = i.ToString();
		}

		public void TurnOn()
		{
            // Each call fetches the Image on this same GameObject, so the star prefab needs an
            // Image component. Only alpha changes; the RGB is kept.
            var color = GetComponent<Image>().color;
            GetComponent<Image>().color = new Color(color.r, color.g, color.b, 1);
			GetComponent<Image>().sprite = starOn;
		}

		public void TurnOff()
		{
			var color = GetComponent<Image>().color;
            GetComponent<Image>().color = new Color(color.r, color.g, color.b, .5f);
			GetComponent<Image>().sprite = starOff;
		}

		public void OnClick()
		{
			if (!disable)
			{
				Rater.instance.SelectStar(starValue);
			}
		}

		public void DisableClick()
		{
			// UIRater calls this on all five stars after the first choice, so a rating can be
			// picked only once per Show.
			disable = true;
			starValueText.enabled = false;
		}
	}
}
