/*
 * Holds serializable data for a recorded solution. A Solution contains sections, and each section
 * holds playback frames of item placements plus a list of drag positions. Positions and angles are
 * stored as integers in hundredths. The (int) cast truncates toward zero, so 1.237 is stored as
 * 123 and read back as 1.23, and -0.019 becomes -1 and reads back as -0.01.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

//------------------------------------------------------------------------------
[System.Serializable]
public class Solution {

    //==========================================================================

    //==========================================================================
    // PUBLIC

    public List<SolutionSection> sectionList;

    //==========================================================================

    public Solution() {
        sectionList=new List<SolutionSection>();
    }
}



//#############################################################################
//#############################################################################
// SOLUTION SECTION

[System.Serializable]
public class SolutionSection {

    public List<SolutionPlaybackFrame> playbackFrames;
    /// <summary>
    /// Both lists start empty, so entries can be added without null checks.
    /// </summary>
    public List<DragPos> dragList;
    //==========================================================================

    public SolutionSection() {
        playbackFrames=new List<SolutionPlaybackFrame>();
        dragList=new List<DragPos>();
    }

}

/// <summary>
/// Serializable lets Unity's serializer include this class's public fields, as with the other
/// classes here.
/// </summary>
[System.Serializable]
public class SolutionPlaybackFrame {

    public List<SolutionPlayback> pList;
    //==========================================================================


    public SolutionPlaybackFrame() {
        pList=new List<SolutionPlayback>();
    }
}

[System.Serializable]
public class DragPos {

    public int x, y;


    public DragPos(Vector2 pos) {
        x=(int)(pos.x*100); // 2 digits of precision for straight storage as integers
        y=(int)(pos.y*100);
    }

    public Vector2 ToVector2() {
        // This is the inverse of the constructor: multiplying by 0.01 returns the value truncated
        // to two decimals.
        return new Vector2(0.01f*x, 0.01f*y);
    }
}

[System.Serializable]
public class SolutionPlayback {

    public PlaybackItem item;
    /// <summary>
    /// i is the item index; x, y and angle are stored in hundredths, as in DragPos.
    /// </summary>
    public int i, x, y, angle;
    public PlaybackAction action;


    public SolutionPlayback(PlaybackItem item, int itemIndex, Vector2 pos, float angle, PlaybackAction action = PlaybackAction.Default) {

        this.item=item;
        this.i=itemIndex;
        this.x=(int)(pos.x*100); // 2 digits of precision for straight storage as integers
        this.y=(int)(pos.y*100);
        // The angle is stored the same way, so 45.678 becomes 4567 and reads back as 45.67.
        this.angle=(int)(angle*100);
        this.action=action;
    }

    public Vector2 ToVector2() {
        return new Vector2(0.01f*x, 0.01f*y);
    }
    /// <summary>
    /// The caller supplies z, because only x and y are stored.
    /// </summary>
    public Vector3 ToVector3(float z) {
        return new Vector3(0.01f*x, 0.01f*y, z);
    }

    public Vector3 ToEulerAngle() {
        // Rebuilds a rotation about Z only, in the same unit that was passed to the constructor.
        return new Vector3(0.0f, 0.0f, 0.01f*angle);
    }


}
