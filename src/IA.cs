/*
 * Steers a bot player on the cell grid. Each BotChooseDir call picks a destination from a
 * three-step plan kept in fields: a start cell on the edge of the bot's territory, a middle cell 4
 * to 11 steps outward, and an end cell back on the territory's edge. The plan is replaced only
 * when all three are cleared. Hunt can override the destination when the main player's trail is
 * within reach, and FallbackDestination is used when nothing else applies. ChooseDirection then
 * sets player.currentDirection without reversing, and CheckForSuicide and CheckForFriends may
 * randomize that direction and reset the plan.
 */
using System.Collections.Generic;
using UnityEngine;

public class IA : MonoBehaviour
{
    Player player;
    /// <summary>
    /// Plan cells, used in start, middle, end order; each is set to null once the bot stands on it.
    /// </summary>
    Cell botObjectiveStartCell;
    Cell botObjectiveMiddleCell;
    Cell botObjectiveEndCell;

    /// <summary>
    /// Copied from the Player at the start of every BotChooseDir call, so the helper methods see
    /// one consistent cell id.
    /// </summary>
    int currentCellId = 0;
    int playerId = 0;

    // Start is called before the first frame update
    void Start()
    {
        player = GetComponent<Player>();
    }

    public void BotChooseDir()
    {
        // player is only set in Start, so calls made before it do nothing.
        if (player == null)
        {
            return;
        }

        currentCellId = player.currentCellId;
        playerId = player.playerId;

        // Reached objectives are cleared first, so the cell the bot stands on is not picked again
        // as the destination.
        CheckIfObjectiveReached();
        Cell destination = null; 

        // A new plan is built only when all three steps are cleared; each step needs the one
        // before it, so with no edge cell in the territory nothing is planned.
        if (botObjectiveStartCell == null && botObjectiveMiddleCell == null && botObjectiveEndCell == null)
        {
            ChooseStartCell();

            if (botObjectiveStartCell != null)
            {
                ChooseMiddleCell();
            }

            if (botObjectiveMiddleCell != null)
            {
                ChooseEndCell();
            }
        }

        if(botObjectiveStartCell != null)
        {
            destination = botObjectiveStartCell;
        }
        else
        {
            if (botObjectiveMiddleCell != null)
            {
                destination = botObjectiveMiddleCell;
            }
            else
            {
                if (botObjectiveEndCell != null)
                {
                    destination = botObjectiveEndCell;
                }
            }
        }

        // A nearby trail of the main player takes priority over the plan; Hunt also writes that
        // trail cell into the current plan step.
        Cell huntNextDirection = Hunt();
        if (huntNextDirection != null)
        {
            destination = huntNextDirection;
        }

        if(destination == null) {
            destination = FallbackDestination();
        }

        if (destination != null)
        {
            Cell next = ChooseDirection(destination);

            // The order matters: the trail and wall check runs first, then the friends check looks
            // at the cell that direction now leads to, and can change the direction again.
            CheckForSuicide(next);
            CheckForFriends(CellManager.GetInstance().GetNextCell(player.currentDirection, currentCellId));
        }
        else
        {
            // With no destination the bot keeps its direction, and only picks one of the four at
            // random (0 to 3) if it has none yet.
            if (player.currentDirection == -1)
            {
                player.currentDirection = Random.Range(0, 4);
            }
        }
    }

    void CheckIfObjectiveReached()
    {
        if(botObjectiveStartCell != null)
        {
            if(currentCellId == botObjectiveStartCell.id)
            {
                botObjectiveStartCell = null;
            }
        }
        if (botObjectiveEndCell != null)
        {
            if (currentCellId == botObjectiveEndCell.id)
            {
                botObjectiveEndCell = null;
            }
        }
        if (botObjectiveMiddleCell != null)
        {
            if (currentCellId == botObjectiveMiddleCell.id)
            {
                botObjectiveMiddleCell = null;
            }
        }
    }

    /// <summary>
    /// Picks at random between the horizontal and the vertical direction that point toward the main
    /// player; ties go right or up. Returns -1 when there is no main player.
    /// </summary>
    int DirToPlayer()
    {
        GameObject mainPlayer = CellManager.instance.mainPlayer;
        int direction = -1;
        List<int> dir = new List<int>();
        if (mainPlayer != null)
        {
            if (mainPlayer.transform.position.x >= transform.position.x)
            {
                dir.Add(CellManager.RIGHT);
            }
            else
            {
                dir.Add(CellManager.LEFT);
            }

            if (mainPlayer.transform.position.y >= transform.position.y)
            {
                dir.Add(CellManager.TOP);
            }
            else
            {
                dir.Add(CellManager.DOWN);
            }

            direction = dir[Random.Range(0, dir.Count)];
        }
        return direction;
    }

    /// <summary>
    /// Candidates are owned, captured cells with at least one uncaptured neighbour; neighbours that
    /// GetNextCell returns as null are skipped.
    /// </summary>
    void ChooseStartCell()
    {
        List<Cell> possibleObjectives = new List<Cell>();

        foreach (Cell c in player.ownedCells)
        {
            if (c.owner == playerId && c.captured == true)
            {
                int[] dirOrder = new int[] { CellManager.TOP, CellManager.LEFT, CellManager.RIGHT, CellManager.DOWN };

                bool freeNeighbour = false;
                foreach (int i in dirOrder)
                {
                    Cell neighbour = CellManager.instance.GetNextCell(i, c.id);
                    if (neighbour != null && neighbour.captured == false)
                    {
                        freeNeighbour = true;
                        break;
                    }
                }
                if (freeNeighbour)
                {
                    possibleObjectives.Add(c);
                }
            }
        }
        if (possibleObjectives.Count > 0)
        {
            botObjectiveStartCell = possibleObjectives[Random.Range(0, possibleObjectives.Count)];
        }
    }

    void ChooseMiddleCell()
    {
        // Integer Random.Range excludes the upper bound, so distance is 3 to 10.
        int distance = Random.Range(3, 11);

        int dirPlayer  = DirToPlayer();
        List<int> dirsTowardPlayer = new List<int>();
        int[] directionOrder = new int[] { CellManager.TOP, CellManager.RIGHT, CellManager.DOWN, CellManager.LEFT };

        Cell testForPlayerDir = CellManager.instance.GetNextCell(dirPlayer, botObjectiveStartCell.id);

        // Heading toward the main player is used only if the first cell that way is not already
        // the bot's own; otherwise one of the four directions is picked at random.
        if (testForPlayerDir != null && testForPlayerDir.owner != playerId)
        {
            dirsTowardPlayer.Add(dirPlayer);
        }

        int dir = 0;
        if (dirsTowardPlayer.Count > 0)
        {
            dir = dirsTowardPlayer[Random.Range(0, dirsTowardPlayer.Count)];
        }
        else
        {
            dir = directionOrder[Random.Range(0, directionOrder.Length)];
        }

        // The preferred axis is set perpendicular to the outward leg, so the bot turns sideways
        // after reaching the middle cell. ChooseDirection treats any value other than "vertical"
        // as horizontal-first.
        if (dir == CellManager.TOP || dir == CellManager.DOWN)
        {
            player.favoriteDirection = "horizontal";
        }
        else
        {
            player.favoriteDirection = "vertical";
        }

        // Walks distance + 1 steps from the start cell (distance 3 gives j = 0 to 3, four steps),
        // keeping the last cell that exists, so at the grid edge the middle cell stops at the last
        // valid cell. If the very first step leaves the grid, the middle cell stays null and no
        // end cell is chosen.
        Cell candidate = botObjectiveStartCell;
        int j = 0;
        do
        {
            candidate = CellManager.instance.GetNextCell(dir, candidate.id);
            if (candidate != null)
            {
                botObjectiveMiddleCell = candidate;
            }
            j++;
        }
        while (j <= distance && candidate != null);
    }

    /// <summary>
    /// Gathers edge cells as ChooseStartCell does, and also the largest x and y distance from the
    /// middle cell to any owned captured cell, to set how far sideways the return point must be.
    /// </summary>
    void ChooseEndCell()
    {
        List<Cell> possibleObjectives = new List<Cell>();
        List<Cell> possibleObjectives2 = new List<Cell>();

        float maxYDist = 0;
        float maxXDist = 0;
        foreach (Cell c in player.ownedCells)
        {
            if (c.owner == playerId && c.captured == true)
            {
                int[] dirOrder = new int[] { CellManager.TOP, CellManager.LEFT, CellManager.RIGHT, CellManager.DOWN };

                bool freeNeighbour = false;
                foreach (int i in dirOrder)
                {
                    Cell neighbour = CellManager.instance.GetNextCell(i, c.id);
                    if(neighbour != null && neighbour.captured == false)
                    {
                        freeNeighbour = true;
                        break;
                    }
                }

                float dyCell = Mathf.Abs(botObjectiveMiddleCell.position.y - c.position.y);
                float dxCell = Mathf.Abs(botObjectiveMiddleCell.position.x - c.position.x);

                if (dxCell > maxXDist)
                {
                    maxXDist = dxCell;
                }
                if (dyCell > maxYDist)
                {
                    maxYDist = dyCell;
                }

                if (freeNeighbour)
                {
                    possibleObjectives.Add(c);
                }
            }
        }

        float values = 0;
        float minValue = 3;
        float closeValueThreshold = 0;
        Vector3 playerPos = Vector3.zero;
        GameObject playerGO = CellManager.instance.mainPlayer;

        if (playerGO != null && player != null)
        {
            playerPos = playerGO.transform.position;
        }

        // A vertical outward leg compares x offsets and a horizontal one compares y offsets. The
        // required offset is random from 3 up to the largest distance plus one while the main
        // player exists and is not at the bot's exact position, otherwise the largest distance
        // itself.
        if (botObjectiveMiddleCell.position.y != botObjectiveStartCell.position.y)
        {
            if (playerGO != null && player != null && Vector3.Distance(playerPos, player.gameObject.transform.position) > closeValueThreshold)
            {
                values = Random.Range(minValue, maxXDist+1);
            } else
            {
                values = maxXDist;
            }
        }
        else
        {
            if (botObjectiveMiddleCell.position.x != botObjectiveStartCell.position.x)
            {
                if (playerGO != null && player != null && Vector3.Distance(playerPos, player.gameObject.transform.position) > closeValueThreshold)
                {
                    values = Random.Range(minValue, maxYDist+1);
                }
                else
                {
                    values = maxYDist;
                }
            }
        }
        foreach (Cell c in possibleObjectives)
        {
            if (botObjectiveMiddleCell.position.y != botObjectiveStartCell.position.y)
            {
                if (Mathf.Abs(c.position.x - botObjectiveStartCell.position.x) >= values)
                {
                    possibleObjectives2.Add(c);
                }
            }
            else
            {
                if (botObjectiveMiddleCell.position.x != botObjectiveStartCell.position.x)
                {
                    if (Mathf.Abs(c.position.y - botObjectiveStartCell.position.y) >= values)
                    {
                        possibleObjectives2.Add(c);
                    }
                }
            }
        }

        if (possibleObjectives2.Count > 0)
        {
            botObjectiveEndCell = possibleObjectives2[Random.Range(0, possibleObjectives2.Count)];
        }
        else
        {
            // When no cell meets the offset, any edge cell is used; that list is non-empty because
            // ChooseStartCell found an edge cell with the same filter during this call.
            botObjectiveEndCell = possibleObjectives[Random.Range(0, possibleObjectives.Count)];
        }
    }

    /// <summary>
    /// Looks for the main player's trail cell nearest the bot, by straight-line distance in grid
    /// coordinates, within player.aggressivity. Example: with aggressivity 5, a trail cell 3
    /// columns and 4 rows away is at distance 5 and qualifies.
    /// </summary>
    Cell Hunt()
    {
        Cell cellToReach = null;

        float minDist = Mathf.Infinity;
        int aggr = player.aggressivity;

        int mainPlayerId = -1;

        // Hunter mode
        if (player.ownedCells.Count <= 10)
        {
            aggr = 0;
        }
        if (CellManager.instance.mainPlayer != null)
        {
            Player playerMain = CellManager.instance.mainPlayer.GetComponent<Player>();

            mainPlayerId = playerMain.playerId;
            foreach (GameObject tail in playerMain.tailGoList)
            {

                Trail trailComp = tail.GetComponent<Trail>();
                CellCoord cellToReachCoord = CellManager.instance.ConvertIDToCellCoord(trailComp.currentCellId);
                CellCoord botCoord = CellManager.instance.ConvertIDToCellCoord(player.currentCellId);

                float distance = Mathf.Sqrt((
                        Mathf.Pow(cellToReachCoord.x - botCoord.x, 2)) +
                        Mathf.Pow(cellToReachCoord.y - botCoord.y, 2));

                if (distance <= aggr && distance < minDist)
                {
                    minDist = distance;
                    cellToReach = CellManager.instance.GetCell(trailComp.currentCellId);
                    // The nearest trail cell replaces the first plan step still pending, or
                    // becomes the end step if none is.
                    if (botObjectiveStartCell != null)
                    {
                        botObjectiveStartCell = cellToReach;
                    }
                    else
                    {
                        if (botObjectiveMiddleCell != null)
                        {
                            botObjectiveMiddleCell = cellToReach;
                        }
                        else
                        {
                            botObjectiveEndCell = cellToReach;
                        }
                    }
                }
            }
        }
        return cellToReach;
    }

    /// <summary>
    /// Returns a random edge cell of the territory, or, if there is none, a random cell id from 0
    /// to hCells × vCells − 1.
    /// </summary>
    Cell FallbackDestination()
    {
        List<Cell> possibleObjectives = new List<Cell>();

        foreach (Cell c in player.ownedCells)
        {
            if (c.owner == playerId && c.captured == true)
            {
                int[] dirOrder = new int[] { CellManager.TOP, CellManager.LEFT, CellManager.RIGHT, CellManager.DOWN };

                bool freeNeighbour = false;
                foreach (int i in dirOrder)
                {
                    Cell neighbour = CellManager.instance.GetNextCell(i, c.id);
                    if (neighbour != null && neighbour.captured == false)
                    {
                        freeNeighbour = true;
                        break;
                    }
                }
                if (freeNeighbour)
                {
                    if (c != null)
                    {
                        possibleObjectives.Add(c);
                    }
                }
            }
        }
        if (possibleObjectives.Count > 0)
        {
            return possibleObjectives[Random.Range(0, possibleObjectives.Count)];
        }
        return CellManager.instance.GetCell(Random.Range(0, CellManager.instance.hCells * CellManager.instance.vCells));
    }

    Cell ChooseDirection(Cell toReach)
    {
        // Compares the target cell's position with the bot's transform position. Horizontal
        // defaults to left and vertical to down; when x is already equal, the horizontal choice
        // becomes the vertical one.
        Vector2 endPos = toReach.position;

        int xDir = CellManager.LEFT;
        int yDir = CellManager.DOWN;

        if (endPos.x > transform.position.x)
        {
            xDir = CellManager.RIGHT;
        }
        if (endPos.y > transform.position.y)
        {
            yDir = CellManager.TOP;
        }
        if (endPos.x == transform.position.x)
        {
            xDir = yDir;
        }

        int nextDirection;
        
        if (player.favoriteDirection == "vertical")
        {
            if (endPos.y != transform.position.y)
            {
                nextDirection = yDir;
            }
            else
            {
                nextDirection = xDir;
            }
        }
        else
        {
            nextDirection = xDir;
        }

        // A 180-degree turn is replaced by the perpendicular choice: moving left with a target up
        // and to the right gives right, which becomes up.
        int oldDir = player.currentDirection;
        player.currentDirection = nextDirection;
        if (oldDir == CellManager.LEFT && player.currentDirection == CellManager.RIGHT)
        {
            player.currentDirection = yDir;
        }
        else
        {
            if (oldDir == CellManager.RIGHT && player.currentDirection == CellManager.LEFT)
            {
                player.currentDirection = yDir;
            }
            else
            {
                if (oldDir == CellManager.TOP && player.currentDirection == CellManager.DOWN)
                {
                    player.currentDirection = xDir;
                }
                else
                {
                    if (oldDir == CellManager.DOWN && player.currentDirection == CellManager.TOP)
                    {
                        player.currentDirection = xDir;
                    }
                }
            }
        }

        // Returns the cell ahead in the final direction, which BotChooseDir passes to
        // CheckForSuicide.
        return (CellManager.GetInstance().GetNextCell(player.currentDirection, currentCellId));
    }

    /// <summary>
    /// Builds the ids of the bot's own trail cells; if the next cell is one of them or a wall,
    /// tries random directions up to ten times, keeping the last one, and stopping early at a safe
    /// cell or a null one at the grid edge. The plan is then cleared so the next call builds a new
    /// one.
    /// </summary>
    void CheckForSuicide(Cell next)
    {
        List<int> tailIds = new List<int>();
        for (int i = 0; i < player.tailGoList.Count; i++)
        {
            if (player.tailGoList[i] != null)
            {
                tailIds.Add(player.tailGoList[i].GetComponent<Trail>().currentCellId);
            }
        }

        if (next != null && tailIds != null)
        {
            if (tailIds.Contains(next.id) || next.isWall)
            {
                int randomIteration = 0;
                do
                {
                    player.currentDirection = Random.Range(0, 4);
                    next = CellManager.GetInstance().GetNextCell(player.currentDirection, currentCellId);
                    randomIteration++;
                }
                while (next != null && (tailIds.Contains(next.id) || next.isWall) && randomIteration<10);
                botObjectiveStartCell = null;
                botObjectiveMiddleCell = null;
                botObjectiveEndCell = null;
            }
        }
    }

    void CheckForFriends(Cell next)
    {
        if (next != null)
        {
            GameObject mainPlayer = CellManager.instance.mainPlayer;
            if (mainPlayer != null)
            {
                if (player != null)
                {
                    Vector3 playerPos = mainPlayer.transform.position;

                    // Acts only when the bot is more than 15 units from the main player and the
                    // next cell has a playerId above 0 that is not the main player's and is not a
                    // captured cell owned by that same id.
                    if (Vector3.Distance(playerPos, player.gameObject.transform.position) > 15 && next.playerId > 0)
                    {
                        if (!(next.captured == true && next.owner == next.playerId))
                        {
                            if (next.playerId != mainPlayer.GetComponent<Player>().playerId)
                            {
                                // Tries up to ten random directions until the next cell is null,
                                // has playerId 0 or is captured, then drops the plan and uses a
                                // fallback cell as its end step.
                                int randomIteration = 0;
                                do
                                {
                                    player.currentDirection = Random.Range(0, 4);
                                    next = CellManager.GetInstance().GetNextCell(player.currentDirection, currentCellId);
                                    randomIteration++;
                                }
                                while (next != null && next.playerId > 0 && !next.captured && randomIteration < 10);
                                botObjectiveStartCell = null;
                                botObjectiveMiddleCell = null;
                                botObjectiveEndCell = FallbackDestination();
                            }
                        }
                    }
                }
            }
        }
    }
}
