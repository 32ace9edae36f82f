/*
 * Serializable obstacle description with type, position, size and rotation; the copy constructor
 * clones a template and places the copy 8 units lower.
 */
using UnityEngine;

[System.Serializable]
public class Obstacle {
    public Vector2 pos = new Vector2(20, 20);

    public LevelData.ObstacleType type;
    
    public float height;
    public float length = 6;
    public float radius = 3f;
    public float rotation;

    public Obstacle()
    {

    }
    public Obstacle(Obstacle template)
    {
        pos = template.pos;
        // Vector2 is a struct, so only the copy moves, e.g. a template at (20, 20) yields a copy
        // at (20, 12).
        pos.y -=  8f;
        type = template.type;
        height = template.height;
        
        length = template.length;
        radius = template.radius;
        rotation = template.rotation;
    }
}
