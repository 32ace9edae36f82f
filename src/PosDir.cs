/*
 * Holds a position and a direction, plus a flag recording whether a collision happened.
 */
using UnityEngine;

public class PosDir
{
public Vector3 pos;
public Vector3 dir;

public bool didCollide;

public PosDir(Vector3 pos, Vector3 dir)
{
this.pos = pos;
this.dir = dir;
}

}
