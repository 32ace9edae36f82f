/*
 * Shared enums. Playback actions and item kinds are marked serializable, and GameState lists the
 * game's views and error states. The clipping enums come with the ClipperLib package; its
 * internal Direction and EdgeSide stay here, where they clash with nothing.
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
    /// <summary>
    /// These two have no access modifier, so they are internal to the assembly.
    /// </summary>
    enum Direction { dRightToLeft, dLeftToRight };
    enum EdgeSide { esLeft, esRight };
}
