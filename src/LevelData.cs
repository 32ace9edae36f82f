/*
 * Serializable level description holding balls, obstacles, a solution and a soil grid. Reset fills
 * the grid row by row, with every cell solid except those in the bottom two rows.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelData  {
    public List<BallItem> ballItems;
    public List<Obstacle> obstacles;
    public List<bool> soilItems;

    public Solution solution;

    public int level_id;
    public enum ObstacleType { Wall,Box,IronBall,Board,Trapdoor,Peg,CutHole,Bomb,Star,HeavyButton,Logo_dig,Logo_it};

	
    public LevelData (int level,int stageIndex)
    {
        Reset();
    }

    

    public void Reset()
    {
        ballItems = new List<BallItem>();
        obstacles = new List<Obstacle>();

        soilItems = new List<bool>();
        // Cells are stored row-major, so cell (u, v) sits at index v * soilColumns + u; e.g. with
        // 10 rows, rows 8 and 9 are false.
        for (int v = 0;v < GameGlobals.soilRows;v++)
        {
            for (int u = 0; u < GameGlobals.soilColumns; u++)
            {
                bool valid = true;
                if (v >= GameGlobals.soilRows-2) { valid = false; }
                soilItems.Add(valid);
            }
        }

    }
}
