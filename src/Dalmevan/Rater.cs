/*
 * Runs the rating prompt. A choice below four stars marks a bad review and switches to the
 * review-reason popup, and four or five stars leave the store button showing. That button's
 * handler, OpenRatingPage, opens the Android store page. Each outcome is stored in PlayerPrefs,
 * and HasAlreadyRatedThisVersion reads those keys so callers can decide whether to prompt again.
 * Star and Review call in through the static instance, and Rater passes the display work on to
 * UIRater.instance, so UIRater's Start must have run before Show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevan
{
    public class Rater : MonoBehaviour
    {
        /// <summary>
        /// Star, Review and other callers reach the live component through this field, which Start
        /// assigns.
        /// </summary>
        public static Rater instance;
        public GameObject raterPopup;
        public GameObject reviewPopup;
        public GameObject thankPopup;

        public string iOSApplicationId = "YOUR_IOS_APP_ID";
        public string androidApplicationId = "YOUR_ANDROID_APP_ID";

        public bool autoOpening = false;

        private int note = 0;

        // Use this for initialization
        void Start()
        {
            // Unity's bool conversion is false for a destroyed object. A duplicate destroys itself
            // only while the first Rater still exists, and once that one is destroyed the next
            // Rater takes over.
            if (instance)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
        }

        public void Show()
        {
            UIRater.instance.Show();
        }

        /// <summary>
        /// With grade 3, stars one to three light up, every star stops taking clicks, BadReview
        /// becomes 1 and the reason popup replaces the rater popup. With grade 4 or 5 the popups
        /// stay as they are, and UIRater shows the rate button.
        /// </summary>
        public void SelectStar(int grade)
        {
            note = grade;
            UIRater.instance.TurnOnStarsTo(grade);

            Debug.Log(grade);

            if (grade < 4)
            {
                PlayerPrefs.SetInt("BadReview", 1);
                ShowSelector();
            }
        }

        public void OpenRatingPage()
        {
            Debug.Log("OpenRatingPage");
            // In the editor the URL is skipped, but the flags below are still written, so the flow
            // ends the same way as on a device.
            if (!Application.isEditor)
            {
                Application.OpenURL("market://details?id=" + androidApplicationId);
            }
            Debug.Log("Opening store");
            // The unversioned key makes HasAlreadyRatedThisVersion return true for every later app
            // version as well.
            PlayerPrefs.SetInt("HasRated" + Application.version, 1);
            PlayerPrefs.SetInt("HasRated", 1);
            // Close also writes BadReview, so after a store visit all three keys are set.
            Close();
        }

        public static bool HasAlreadyRatedThisVersion()
        {
            // Only the key's presence is tested, not its value, so once SelectStar or Close has
            // written BadReview this always returns true.
            if (PlayerPrefs.HasKey("BadReview"))
            {
                return true;
            }

            bool hasRated = false;

            if (PlayerPrefs.HasKey("HasRated" + Application.version) && PlayerPrefs.GetInt("HasRated" + Application.version) == 1)
            {
                hasRated = true;
            }

            if (PlayerPrefs.HasKey("HasRated") && PlayerPrefs.GetInt("HasRated") == 1)
            {
                hasRated = true;
            }

            return hasRated;
        }

        /// <summary>
        /// Both keys are written before the GameObject goes, so closing counts as already rated and
        /// the prompt is suppressed from then on.
        /// </summary>
        public void Close()
        {
            PlayerPrefs.SetInt("HasRated" + Application.version, 1);
            PlayerPrefs.SetInt("BadReview", 1);

            Destroy(gameObject);
        }

        private IEnumerator DelayedDestroy()
        {
            PlayerPrefs.SetInt("HasRated" + Application.version, 1);
            PlayerPrefs.SetInt("BadReview", 1);

            yield return new WaitForSeconds(1f);
            Destroy(gameObject);
        }

        public void LogReview(string reason)
        {
            ShowThanks();
        }

        public void LogOtherReason(string text)
        {
            ShowThanks();
        }

        public void ShowSelector()
        {
            raterPopup.SetActive(false);
            reviewPopup.SetActive(true);
            thankPopup.SetActive(false);
        }

        public void ShowThanks()
        {
            raterPopup.SetActive(false);
            reviewPopup.SetActive(false);
            thankPopup.SetActive(true);
        }
    }
}
