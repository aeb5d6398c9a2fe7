using UnityEngine;

/// <summary>
/// One piece of a player's trail: its cell and the absolute directions (CellManager.TOP, RIGHT,
/// DOWN, LEFT) to the left and the right of the heading it was laid with.
/// </summary>
public class Trail : MonoBehaviour
{
    public int currentCellId;
    public int relativeLeft;
    public int relativeRight;

    /// <summary>
    /// Directions run clockwise from TOP, so left is one step back and right one step on.
    /// </summary>
    public void Lay(int cellId, int heading)
    {
        currentCellId = cellId;
        relativeLeft = (heading + 3) % 4;
        relativeRight = (heading + 1) % 4;
    }
}
