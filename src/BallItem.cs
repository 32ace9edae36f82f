/*
 * Serializable record of one ball's start point, basket point and color.
 */
using UnityEngine;

[System.Serializable]
public class BallItem
{
    public enum BallColor { Green,Yellow,Blue};
    public Vector2 startPos;
    public Vector2 basketPos;
    public BallColor ballColor;
}
