/*
 * Pulses a UI element's scale forever. Grow tweens it to the enlarged scale and chains UnGrow,
 * which returns to the scale read in Start and chains Grow.
 */
using UnityEngine;
using DG.Tweening;

public class ButtonAnim : MonoBehaviour {

    // Use this for initialization
    float startX;
    float startY;
    public float xRatio = 0.05f;
    public float yRatio = 0.05f;
    public float speed = 1.5f;
    void Start ()
    {
       
        startX = GetComponent<RectTransform>().localScale.x;
        startY = GetComponent<RectTransform>().localScale.y;
        Grow();
    }
    public void Grow()
    {
       
        float startratio = startX / startY;

        // The width grows by xRatio times the start width/height ratio, so a 1 by 1 button with
        // the defaults reaches 1.05 by 1.05.
        GetComponent<RectTransform>().transform.DOScale(new Vector3(startX + xRatio * startratio, startY + yRatio, 1), speed).OnComplete(delegate {UnGrow();});
    }

    public void UnGrow()
    {
        GetComponent<RectTransform>().transform.DOScale(new Vector3(startX,startY, 1), speed).OnComplete(delegate { Grow(); });
    }
    // Update is called once per frame
    void Update () {
		
	}
}
