/*
 * Shared enums. Playback actions and item kinds are marked serializable, GameState lists the
 * game's views and error states, and the ClipperLib enums select the clipping operation, offset
 * end and join styles, fill rule and polygon role.
 */
using UnityEngine;

[System.Serializable]
public enum PlaybackAction { Default ,Explode, EnterBasket }
[System.Serializable]
public enum PlaybackItem { ball, obstacle }

public enum GameState
{
    loading, mainView, stageView, shopView, settingsView, gameView, levelCompletedView,
    nextLevel, stageError
}

namespace ClipperLib
{
    public enum ClipType
    {
        ctIntersection,
        ctUnion,
        ctDifference,
        ctXor
    };
    public enum EndType
    {
        etClosedPolygon,
        etClosedLine,
        etOpenButt,
        etOpenSquare,
        etOpenRound
    };
    public enum JoinType
    {
        jtSquare,
        jtRound,
        jtMiter
    };
    public enum PolyFillType
    {
        pftEvenOdd,
        pftNonZero,
        pftPositive,
        pftNegative
    };
    public enum PolyType
    {
        ptSubject,
        ptClip
    };
    /// <summary>
    /// These two have no access modifier, so they are internal to the assembly.
    /// </summary>
    enum Direction { dRightToLeft, dLeftToRight };
    enum EdgeSide { esLeft, esRight };
}
