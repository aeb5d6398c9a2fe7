/*
 * Gives the background mesh vertex colours that alternate between two hex colours across four
 * vertices; the array length must match the mesh's vertex count for the assignment to work.
 */
using UnityEngine;

public class Background : MonoBehaviour {

    // Use this for initialization
    void Start () {
        Color colorTop;
        Color colorBot;

        ColorUtility.TryParseHtmlString("#ABF8E3", out colorBot);
        ColorUtility.TryParseHtmlString("#FFFBDB", out colorTop);

        Color[] colors = new[] { colorTop, colorBot, colorTop, colorBot };
        GetComponent<MeshFilter>().mesh.colors = colors;
	}

}
