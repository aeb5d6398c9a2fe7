/*
 * On screens whose camera aspect is below 0.5, this enlarges the orthographic view by 1.214 and
 * scales the optional canvas content to 0.85.
 */
using UnityEngine;

public class IPhoneXScript : MonoBehaviour {

    public RectTransform canvasContent;

	void Start () {
        Camera cam = GetComponent<Camera>();

        if (cam.aspect < 0.5f)
        {
            cam.orthographicSize = cam.orthographicSize * 1.214f;

            if(canvasContent != null)
            {
                canvasContent.localScale = (Vector3.one) * 0.85f;
            }
        }
    }

}
