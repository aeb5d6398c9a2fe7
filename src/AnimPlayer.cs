/*
 * Pulses the object's local scale forever. Grow tweens it up and its completion calls UnGrow,
 * which tweens back to the scale captured in Start and then calls Grow again.
 */
using UnityEngine;
using DG.Tweening;
public class AnimPlayer : MonoBehaviour {

    // Use this for initialization
    float startX;
    float startY;
    public float xRatio = 0.05f;
    public float yRatio = 0.05f;
    public float speed = 1.5f;
    void Start ()
    {

        startX = transform.localScale.x;
        startY = transform.localScale.y;
        Grow();
    }
    public void Grow()
    {

        float startratio = startX / startY;

        // The x step is scaled by the width/height ratio, so a 2 by 1 start with both ratios at
        // 0.05 reaches 2.1 by 1.05.
        transform.DOScale(new Vector3(startX + xRatio * startratio, startY + yRatio, 1), speed).OnComplete(delegate { UnGrow(); });
    }

    public void UnGrow()
    {
        transform.DOScale(new Vector3(startX, startY, 1), speed).OnComplete(delegate { Grow(); });
    }
}
