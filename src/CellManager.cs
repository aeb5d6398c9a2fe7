/*
 * Builds and queries the cell grid the players move on. CreateGrid lays the cells row by row from
 * the top left, numbering ids left to right, and surrounds them with wall objects that DestroyGrid
 * later removes. Ids map to (x, y) by modulo and division on hCells, and GetNextCell steps an id
 * in one of eight directions or returns null past the border. The exit scan floods out from a
 * cell, collecting ids in a per-player list kept in a Hashtable. A valid region is captured for
 * the player and taken from other owners, scores are recomputed, and any owner left with no cells
 * dies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Column x and row y of a cell, as produced by ConvertIDToCellCoord.
/// </summary>
public struct CellCoord
{
    public CellCoord(int _x, int _y)
    {
        this.x = _x;
        this.y = _y;
    }
    public int x;
    public int y;
}

public class CellManager : MonoBehaviour {

    // Editor variables 
    public GameObject tilePrefab;
    public Sprite tileCapturedSprite;
    public List<Sprite> tileCapturedCorner;
    public static CellManager instance;
    public GameObject botPrefab;
    public GameObject mainPlayer;
    int startNbBot = 0;
    /// <summary>
    /// These direction codes are compared with Player and Trail fields: 0 to 3 are the axes and 4
    /// to 7 the diagonals. GetNextCell treats -1 as staying on the current cell.
    /// </summary>
    public const int TOP = 0;
    public const int RIGHT = 1;
    public const int DOWN = 2;
    public const int LEFT = 3;
    public const int TOPLEFT = 4;
    public const int TOPRIGHT = 5;
    public const int DOWNLEFT = 6;
    public const int DOWNRIGHT = 7;
    /// <summary>
    /// hCells is the row width used by every id conversion; vCells serves as the row count and as
    /// the vertical step.
    /// </summary>
    public int hCells = 50, vCells = 50;
    public int cellsWidth = 1, cellsHeight = 1;
    public GameObject menu;
    int frames = 0;
    public int nbJoueur;
    public GameObject plisClair;
    public GameObject plisFonce;
	public GameObject wallPrefab;
	public GameObject wallTBPrefab;
	public GameObject diamondPrefab;
	public GameObject SpawnedDiamondPrefab;
	public GameObject AnimatedDiamondPrefab;
	public int nbInnerWalls = 0;

    // Internal variables
    public List<Cell> cellsList = new List<Cell>();
    /// <summary>
    /// Maps a player id to the List&lt;int&gt; of cell ids gathered by the current exit scan.
    /// ScanForExitFromCell creates the entry if it is absent and empties it after each scan.
    /// </summary>
    Hashtable scannedCells = new Hashtable();
    /// <summary>
    /// Holds per-player lists for the orphan scan. ScanForOrphanZone casts the entry for its player
    /// directly, so a missing entry gives a null list and makes it throw.
    /// </summary>
    Hashtable scannedOrphanCells = new Hashtable();
    List<float> framesRates = new List<float>();
    List<GameObject> wallGOs = new List<GameObject>();

    /// <summary>
    /// The instance is set in Start, so other objects that read it during their own Awake still see
    /// null.
    /// </summary>
    void Start()
    {       
        instance = this;
    }

    public static CellManager GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// A direct reversal, such as LEFT while moving RIGHT, is ignored. Any other code, diagonals
    /// included, becomes the player's direction.
    /// </summary>
    public void Turn(int dir)
    {
        Player player = mainPlayer.GetComponent<Player>();
        // Si la dir == opposition on quitte la fonction
        if (dir == LEFT && player.currentDirection == RIGHT)
            return;
        if (dir == RIGHT && player.currentDirection == LEFT)
            return;
        if (dir == TOP && player.currentDirection == DOWN)
            return;
        if (dir == DOWN && player.currentDirection == TOP)
            return;

        player.currentDirection = dir;
    }

    public void CreateGrid(int nbBot)
    {
        // The origin sits at minus half the width and plus half the height, so 50 by 50 cells of
        // size 1 start at (-25, 25). The halving is integer division, done before the value is
        // converted to float.
        int max = hCells * vCells;
        float xRemainder = -1 * (vCells * cellsWidth) / 2;
        float yRemainder = (hCells * cellsHeight) / 2;
        Vector3 position = new Vector3(xRemainder, yRemainder, 1);
        Vector3 basePosition = position;

        // Create the 2D cells array
        for (int i = 0; i < max; i++)
        {
            // Coordonnées en X et Y
            if (i > 0 && i % hCells == 0)
            {
                position = new Vector3(basePosition.x, position.y - cellsHeight, position.z);
            }

            // First row: a top wall above each cell, plus an extra wall beyond each of the two top
            // corners.
            if (i < hCells)
            {
				GameObject newWallTB = Instantiate(wallTBPrefab, new Vector3(position.x, position.y + cellsHeight, position.z), Quaternion.identity);  
                // Walls are parented under the object named TileContainer, which must exist in the
                // scene; otherwise Find returns null and the transform access throws.
                newWallTB.transform.SetParent(GameObject.Find("TileContainer").transform);
                wallGOs.Add(newWallTB);
                if (i == 0)
                {
                    GameObject newWall = Instantiate(wallPrefab, new Vector3(newWallTB.transform.position.x - cellsHeight, newWallTB.transform.position.y, position.z), Quaternion.identity);
                    newWall.transform.SetParent(GameObject.Find("TileContainer").transform);
                    wallGOs.Add(newWall);
                }
                if (i == hCells -1)
                {
                    GameObject newWall = Instantiate(wallPrefab, new Vector3(newWallTB.transform.position.x + cellsHeight, newWallTB.transform.position.y, position.z), Quaternion.identity);
                    newWall.transform.SetParent(GameObject.Find("TileContainer").transform);
                    wallGOs.Add(newWall);
                }
            }

            // Add cell bottom wall
            if (i >= max - hCells)
            {
				GameObject newWallTB = Instantiate(wallTBPrefab, new Vector3(position.x, position.y - cellsHeight, position.z), Quaternion.identity);  
                newWallTB.transform.SetParent(GameObject.Find("TileContainer").transform);
                wallGOs.Add(newWallTB);
                if (i == max - 1)
                {
                    GameObject newWall = Instantiate(wallTBPrefab, new Vector3(newWallTB.transform.position.x + cellsHeight, newWallTB.transform.position.y, position.z), Quaternion.identity);
                    newWall.transform.SetParent(GameObject.Find("TileContainer").transform);
                    wallGOs.Add(newWall);
                }
                if (i % hCells == 0)
                {
                    GameObject newWall = Instantiate(wallTBPrefab, new Vector3(newWallTB.transform.position.x - cellsHeight, newWallTB.transform.position.y, position.z), Quaternion.identity);
                    newWall.transform.SetParent(GameObject.Find("TileContainer").transform);
                    wallGOs.Add(newWall);
                }
            }
            // Add cell right wall
            if ((i + 1) % hCells == 0)
            {
                GameObject newWall = Instantiate(wallPrefab, new Vector3(position.x + cellsWidth, position.y, position.z), Quaternion.identity);
                newWall.transform.SetParent(GameObject.Find("TileContainer").transform);
                wallGOs.Add(newWall);
            }
            // Add cell left wall
            if (i % hCells == 0)
            {
                GameObject newWall = Instantiate(wallPrefab, new Vector3(position.x-cellsWidth, position.y, position.z), Quaternion.identity);
                newWall.transform.SetParent(GameObject.Find("TileContainer").transform);
                wallGOs.Add(newWall);
            }

			// A cell's id equals its index in cellsList, which GetCell, the conversions and the
			// scans all rely on.
			Cell cell = new Cell(position.x, position.y, i, tilePrefab);
			cellsList.Add(cell);         
            position = new Vector3(position.x + cellsWidth, position.y, position.z);
        }

        // Sprites are drawn only after every cell exists, in reverse id order.
        for (int i = cellsList.Count - 1; i >= 0; i--)
        {
            cellsList[i].DrawSprite();
        }
    } 
   
    /// <summary>
    /// Destroys both instance objects of every cell and every wall, then empties both lists so that
    /// a later CreateGrid starts again from id 0.
    /// </summary>
    public void DestroyGrid()
    {
        foreach (Cell cell in cellsList.ToArray())
        {
            Destroy(cell.prefabInstance);
            Destroy(cell.prefabCapturedInstance);
        }
        cellsList.Clear();
        foreach (GameObject wallGO in wallGOs.ToArray())
        {
            Destroy(wallGO);
        }
        wallGOs.Clear();
    }
    

    /// <summary>
    /// Returns the ids in a square of side 2 * distance + 1 centred on the start cell and clipped
    /// to the grid, listed column by column. For example, distance 1 at cell 0 gives columns 0 to 1
    /// and rows 0 to 1, which is four ids including the start.
    /// </summary>
    public List<int> GetCellsInArea(int startCellId, int distance)
    {
        List<int> cellIds = new List<int>();
        CellCoord startCoord = ConvertIDToCellCoord(startCellId);
        CellCoord currentCoord;

        int startX = Mathf.Max(startCoord.x - distance, 0);
        int endX = Mathf.Min(startCoord.x + distance, hCells-1);

        int startY = Mathf.Max(startCoord.y - distance, 0);
        int endY = Mathf.Min(startCoord.y + distance, vCells-1);

        for (int x = startX; x <= endX; ++x)
        {
            for (int y = startY; y <= endY; ++y)
            {
                // Both struct fields are assigned before the call, which is what lets the
                // otherwise unassigned local be used.
                currentCoord.x = x;
                currentCoord.y = y;
                cellIds.Add(ConvertCellCoordToCellId(currentCoord)) ;
            }
        }

        return cellIds;
    }

    /// <summary>
    /// With hCells 50, id 123 gives x 23 and y 2; ConvertCellCoordToCellId turns that back into 23
    /// + 2 * 50 = 123.
    /// </summary>
    public CellCoord ConvertIDToCellCoord(int cellID)
    {
        var coord = new CellCoord();
        coord.x = cellID % hCells;
        coord.y = cellID / hCells;
        return coord;
    }

    public int ConvertCellCoordToCellId(CellCoord cellCoord)
    {
        return cellCoord.x + cellCoord.y * hCells;
    }

    /// <summary>
    /// Returns null when a step would wrap across a row end or leave the grid. For example, with
    /// hCells 50, LEFT from cell 50 gives 49, and (49 + 1) % 50 == 0, so the step is rejected.
    /// Codes that match no branch leave nextCell at -1 and also return null.
    /// </summary>
    public Cell GetNextCell(int dir, int currentCell)
    {
        // calc the next cell position id
        int nextCell = -1;
        if (dir == LEFT)
        {
            nextCell = currentCell - 1;
            if ((nextCell + 1) % hCells == 0)
            {
                nextCell = -1;
            }
        }
        if (dir == RIGHT)
        {
            nextCell = currentCell + 1;
            if (nextCell % hCells == 0)
            {
                nextCell = -1;
            }
        }
        if (dir == TOP)
        {
            // Vertical and diagonal steps move by vCells ids.
            nextCell = currentCell - vCells;
            if(nextCell < 0)
            {
                nextCell = -1;
            }
        }
        if (dir == DOWN)
        {
            nextCell = currentCell + vCells;
            // Ids past the last cell are rejected here or later by GetCell, which accepts only 0
            // to Count - 1.
            if(nextCell > cellsList.Count)
            {
                nextCell = -1;
            }
        }
        if (dir == TOPLEFT)
        {
            nextCell = currentCell - vCells - 1;
            if (nextCell < 0 || (nextCell + 1) % hCells == 0)
            {
                nextCell = -1;
            }
        }
        if (dir == TOPRIGHT)
        {
            nextCell = currentCell - vCells + 1;
            if (nextCell < 0 || nextCell % hCells == 0)
            {
                nextCell = -1;
            }
        }
        if (dir == DOWNLEFT)
        {
            nextCell = currentCell + vCells - 1;
            if (nextCell > cellsList.Count || (nextCell + 1) % hCells == 0)
            {
                nextCell = -1;
            }
        }
        if (dir == DOWNRIGHT)
        {
            nextCell = currentCell + vCells + 1;
            if (nextCell > cellsList.Count || nextCell % hCells == 0)
            {
                nextCell = -1;
            }
        }
        // Si return == -1 cela veut dire que le joueur sort du tableau !!
        if (dir == -1)
        {
            nextCell = currentCell;
        }
        if(nextCell == -1 || nextCell < 0 || nextCell > cellsList.Count)
        {
            return null;
        }
        return GetCell(nextCell);
    }

    public Cell GetCell(int id)
    {
        if(id >= 0 && id < cellsList.Count)
            return cellsList[id];
        return null;
    }

    /// <summary>
    /// Picks the side of a trail cell that faces the player's territory. It walks straight along
    /// the trail's relative left and right, counting runs of the player's uncaptured marked cells.
    /// An odd count picks that side, with left tested first: left 1 gives LEFT, and left 2 with
    /// right 1 gives RIGHT. If both counts are zero, the side that alone reaches a captured cell of
    /// the player wins. Otherwise the result is -1.
    /// </summary>
    public int GetBaseDir(Trail tail, int playerId)
    {
        // Pour chaque cellule sur la gauche de la tail on compte
        // s'il il y a des cellules du joueur cela donne une direction
        int nbLeft = GetBaseDirRecursive(GetCell(tail.currentCellId), GetCell(tail.currentCellId), playerId, tail.relativeLeft, 0);
        int nbRight = GetBaseDirRecursive(GetCell(tail.currentCellId), GetCell(tail.currentCellId), playerId, tail.relativeRight, 0);

        if(nbLeft == 0 && nbRight == 0)
        {
            bool a = GetBaseDirRecursive2(GetCell(tail.currentCellId), GetCell(tail.currentCellId), playerId, tail.relativeRight);
            bool b = GetBaseDirRecursive2(GetCell(tail.currentCellId), GetCell(tail.currentCellId), playerId, tail.relativeLeft);
            if (a && !b)
                return RIGHT;
            if (b && !a)
                return LEFT;
            return -1;
        }

        if (nbLeft % 2 != 0) 
        {
            return CellManager.LEFT;
        }
        if (nbRight % 2 != 0)
        {
            return CellManager.RIGHT;
        }

        return -1;
    }

    /// <summary>
    /// A cell adds to the count when it is marked by the player, is not the start cell, is not
    /// already captured by the player, and the next cell is either off the grid or not marked; so
    /// each run is counted once, at its far end. The recursion goes one level per cell until the
    /// border.
    /// </summary>
    public int GetBaseDirRecursive(Cell startCell, Cell cell, int playerId, int dir, int nb)
    {
        if (cell == null)
            return nb;

        Cell nextCell = GetNextCell(dir, cell.id);

        if (cell.playerId == playerId)
        {
            if (!(cell.captured && cell.owner == playerId))
            {
                if (cell.id != startCell.id)
                {
                    if (nextCell == null || (nextCell != null && nextCell.playerId != playerId))
                        nb++;
                }
            }
        }

        if (nextCell != null)
        {
            nb = GetBaseDirRecursive(startCell, nextCell, playerId, dir, nb);
        }

        return nb;
    }

    /// <summary>
    /// True when the straight walk reaches a cell captured by the player before it leaves the grid.
    /// </summary>
    public bool GetBaseDirRecursive2(Cell startCell, Cell cell, int playerId, int dir)
    {
        if (cell == null)
            return false;

        if (cell.captured && cell.owner == playerId)
        {
            return true;
        }

        Cell nextCell = GetNextCell(dir, cell.id);
        
        return GetBaseDirRecursive2(startCell, nextCell, playerId, dir);
    }

    /// <summary>
    /// Floods out from the cell. If the region is valid, each collected cell is taken from any
    /// other owner (who is noted), captured in the player's colour, flagged justCaptured and added
    /// to the player's cells. The player's cells are then pruned of ones it no longer owns and its
    /// score set to their count. Noted owners left with no cells die. The scan list is emptied and
    /// replaced whatever the result, so the next scan starts empty.
    /// </summary>
    public bool ScanForExitFromCell(Cell cell, int playerId, Color color, int tailDir)
    {
        if (!scannedCells.ContainsKey(playerId))
        {
            scannedCells.Add(playerId, new List<int>());
        }
        // Scan for exit / then invalidate
        bool valid = ScanForExitFromCellRecursive(cell, playerId, tailDir);
        Player player = GameManager.instance.GetPlayerById(playerId);
        List<int> scannedCellsList = (List<int>)scannedCells[playerId];
        List<int> playerLostZone = new List<int>();  
        if (valid)
        {
            foreach (int cellId in scannedCellsList)
            {
                // Only owners above zero are treated as players. The player's own cells never
                // reach this point, because the recursive scan does not collect them.
                if (cellsList[cellId].owner > 0 && cellsList[cellId].owner != playerId)
                {
                    GameManager.instance.GetPlayerById(cellsList[cellId].owner).ownedCells.Remove(cellsList[cellId]);
                    if (!playerLostZone.Contains(cellsList[cellId].owner))
                        playerLostZone.Add(cellsList[cellId].owner);
                }

                cellsList[cellId].Capture(playerId, color, true);
                cellsList[cellId].justCaptured = true;
                player.ownedCells.Add(cellsList[cellId]);
            }
            // Iterating over a copy lets the loop remove entries from ownedCells.
            foreach (Cell ownedCell in player.ownedCells.ToArray())
            {
               
                if (ownedCell.owner != playerId)
                {
                    player.ownedCells.Remove(ownedCell);
                }
            }

            player.score = player.ownedCells.Count;
            if (player.isPlayer)
            {
                // For the human player, counts the owned cells whose id is one of four fixed ids
                // and reports that count under the quest key "corner_taken".
                int cpt = 0;
                foreach(Cell c in player.ownedCells)
                {
                    if (c.id == 0 || c.id == 6399 || c.id == 79 || c.id == (80 * 80) - 80)
                    {
                        cpt++;
                    }
                }
                QuestManager.instance.AddData("corner_taken", cpt);
            }
            foreach (int id in playerLostZone)
            {                
                Player p = GameManager.instance.GetPlayerById(id);
                if (p != null && p.ownedCells.Count <= 0)
                {
                    p.Die(true, true);
                }
            }
        }

        scannedCellsList.Clear();
        scannedCells[playerId] = new List<int>();
        
        return valid;
    }

    /// <summary>
    /// Returns false once the flood touches a grid-edge cell that the player has not marked. Cells
    /// already collected return true, and cells captured by the player stop the walk with true.
    /// From an unmarked cell, all eight neighbours are followed. From a cell the player has marked,
    /// only marked neighbours are followed, plus the trail's relative side chosen by tailDir. No
    /// further neighbour is visited after the region turns invalid.
    /// </summary>
    public bool ScanForExitFromCellRecursive(Cell cell, int playerId, int tailDir)
    {
        if (cell == null)
            return false;

        bool valid = true;
        List<int> scannedCellsList = (List<int>)scannedCells[playerId];
        if (scannedCellsList.IndexOf(cell.id) >= 0)
            return true;

        bool ce = checkIfEdge(cell);
        if (ce && cell.playerId != playerId)
        {
            valid = false;        
        }

        // Cells are collected only while the region is still valid and only when the player does
        // not already own them.
        if(valid && cell.owner != playerId)
            scannedCellsList.Add(cell.id);      
        if (cell.captured && cell.owner == playerId)
        {
            return true;
        }
        int[] dirs = new int[8] { DOWN, LEFT, RIGHT, TOP, TOPLEFT, TOPRIGHT, DOWNLEFT, DOWNRIGHT };
        Player player = GameManager.instance.GetPlayerById(playerId);
        Trail playerTail = player.GetTailAtCell(cell.id);
        int TailExceptionID = -1;
        if (playerTail != null)
        {
            if (tailDir == RIGHT)
            {
                TailExceptionID = playerTail.relativeRight;
            }
            if (tailDir == LEFT)
            {
                TailExceptionID = playerTail.relativeLeft;
            }
        }
        foreach (int dir in dirs)
        {
            Cell nextCell = GetNextCell(dir, cell.id);             
            if(nextCell != null && valid)
            {
                if (cell.playerId != playerId || nextCell.playerId == playerId || dir == TailExceptionID)
                {
                    valid = valid && ScanForExitFromCellRecursive(nextCell, playerId, tailDir);
                }
            }
        }
        return valid;
    }
    /// <summary>
    /// Returns true at once if the cell is already in this player's orphan list. Otherwise it runs
    /// the recursive check from the cell against the player's current cell. If that passes, every
    /// listed cell is released and removed from the player's cells, and the score is recomputed.
    /// The list is emptied in every case.
    /// </summary>
    public bool ScanForOrphanZone(Cell cell, int playerId)
    {
        List<int> scannedCellsList = (List<int>)scannedOrphanCells[playerId];
        if (scannedCellsList.IndexOf(cell.id) >= 0)
            return true;

        Debug.Log("Scan for Orphan " + playerId);

        Player player = GameManager.instance.GetPlayerById(playerId);
        bool valid = ScanForOrphanZoneRecursive(cell, playerId, player.currentCellId);

        scannedCellsList = (List<int>)scannedOrphanCells[playerId];

        if (valid)
        {
            foreach (int cellId in scannedCellsList)
            {
                cellsList[cellId].Release();
                player.ownedCells.Remove(cellsList[cellId]);
            }
            
            player.score = player.ownedCells.Count;
        }

        scannedCellsList.Clear();

        return valid;
    }

    public bool ScanForOrphanZoneRecursive(Cell cell, int playerId, int currentCellId)
    {
        if (cell == null)
            return false;
        List<int> scannedCellsList = (List<int>)scannedOrphanCells[playerId];
        if (scannedCellsList.IndexOf(cell.id) >= 0)
            return true;
        bool valid = true;

        // && binds before ||, so this is false for an uncaptured cell the player has marked and
        // for the player's current cell; every other cell yields true.
        if (!cell.captured && cell.playerId == playerId || cell.id == currentCellId)
        {
            return false;
        }
        int[] dirs = new int[8] { DOWN, LEFT, RIGHT, TOP, TOPLEFT, TOPRIGHT, DOWNLEFT, DOWNRIGHT };

        foreach (int dir in dirs)
        {

            Cell nextCell = GetNextCell(dir, cell.id);
            if (nextCell != null)
            {
            }
        }
        return valid;
    }

    /// <summary>
    /// True for the first and last column (tested by modulo), the first row and the last row. With
    /// 50 by 50 cells, that includes ids 0 to 50, ids from 2450 up, multiples of 50, and 49, 99 and
    /// so on; the "&lt;= hCells" test also matches id 50, which the column test already catches.
    /// </summary>
    public bool checkIfEdge(Cell cell)
    {        
        // Edge check
        if (cell == null)
            return false;
        if (cell.id % hCells == 0 ||
            (cell.id + 1) % hCells == 0 ||
            cell.id <= hCells ||
            cell.id >= hCells * (vCells - 1))
            return true;
        return false;
    }
}
