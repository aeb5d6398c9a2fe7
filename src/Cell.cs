using UnityEngine;

/// <summary>
/// One square of the grid. playerId is the player whose trail or territory lies on it (0: none),
/// owner the player whose territory it is (0: none). Its tile, and a captured tile shown over it
/// in the owner's look, sit in "TileContainer".
/// </summary>
public class Cell
{
    public int id;
    public Vector2 position;
    public int playerId = 0;
    public int owner = 0;
    public bool captured = false;
    public bool justCaptured = false;
    public bool isWall = false;
    public GameObject prefabInstance;
    public GameObject prefabCapturedInstance;

    GameObject tilePrefab;
    static Transform container;

    public Cell(float x, float y, int _id, GameObject _tilePrefab)
    {
        position = new Vector2(x, y);
        id = _id;
        tilePrefab = _tilePrefab;
    }

    public void DrawSprite()
    {
        // The container is looked up again once the scene that held it is gone.
        if (container == null)
        {
            container = GameObject.Find("TileContainer").transform;
        }
        prefabInstance = Object.Instantiate(tilePrefab, new Vector3(position.x, position.y, 1), Quaternion.identity);
        prefabInstance.transform.SetParent(container);
        prefabCapturedInstance = Object.Instantiate(tilePrefab, new Vector3(position.x, position.y, 0.5f), Quaternion.identity);
        prefabCapturedInstance.transform.SetParent(container);
        prefabCapturedInstance.SetActive(false);
    }

    /// <summary>
    /// The captured tile shows the player's avatar tile when it wears one, else the captured
    /// sprite in the given colour.
    /// </summary>
    public void Capture(int _playerId, Color color, bool flag)
    {
        // A rival's trail lying on the cell keeps its playerId.
        if (playerId == (captured ? owner : 0))
        {
            playerId = _playerId;
        }
        owner = _playerId;
        captured = true;
        SpriteRenderer sr = prefabCapturedInstance.GetComponent<SpriteRenderer>();
        string avatar = GameManager.instance.GetPlayerById(_playerId).avatar;
        if (avatar != string.Empty)
        {
            sr.sprite = AvatarController.instance.GetTile(avatar);
            sr.color = Color.white;
        }
        else
        {
            sr.sprite = CellManager.instance.tileCapturedSprite;
            sr.color = color;
        }
        prefabCapturedInstance.SetActive(true);
    }

    public void Release()
    {
        // A trail lying on the cell keeps its playerId.
        if (playerId == owner)
        {
            playerId = 0;
        }
        owner = 0;
        captured = false;
        prefabCapturedInstance.SetActive(false);
    }
}
