using UnityEngine;

public class CameraVignettage : MonoBehaviour {

    // Use this for initialization
    public GameObject vignette;
	void Start () {
		
	}

    public void AdaptVignette()
    {
        
    }
}
