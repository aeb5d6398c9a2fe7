/*
 * Switches a review panel from its reason selector to a free-text input, and SendInput hands the
 * typed text to Rater.instance.LogOtherReason, which shows the thank-you popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevan {
	public class Review : MonoBehaviour 
	{
		public GameObject selector;
		public GameObject input;
		public InputField inputField;

		// Use this for initialization
		void Start () 
		{
			selector.SetActive(true);
			input.SetActive(false);
		}

		public void ShowInput()
		{
			selector.SetActive(false);
			input.SetActive(true);
		}

		public void SendInput()
		{
			Rater.instance.LogOtherReason(inputField.text);
		}
	}
}
