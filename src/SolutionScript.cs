/*
 * Draws a solution path from drag points as a LineRenderer plus spawned marker objects, in two
 * styles. UpdateArrow1 resamples the path into evenly spaced points and places dots from fromIndex
 * onward, with start and end markers. UpdateArrow2 walks back from the last point, keeps points
 * more than 1.2 apart, and places start and end markers plus a dot on every third point. Both
 * rebuild only when fromIndex changes, and CleanUp destroys what either one created and clears
 * that cache.
 */
using UnityEngine;
using System.Collections.Generic;

public class SolutionScript : MonoBehaviour {

	public Transform startPrefab;
	public Transform dotPrefab; 
	public Transform endPrefab; 

	public LineRenderer line;
	public Transform startTRN;
	public Transform endTRN;

	private const float zPos = -0.7f;
	/// <summary>
	/// Holds every marker the Update methods spawn; CleanUp destroys them and empties the list.
	/// </summary>
	public List<Transform> objects = new List<Transform>();
	private int progress;

	[HideInInspector]
	public int lastDragIndex = -1;

	void Start () {

		CleanUp();
	}

	public void CleanUp() {
		line.gameObject.SetActive(false);

		for (int i=0; i < objects.Count; i++) {
			Destroy (objects[i].gameObject);
		}
		objects.Clear();

		lastDragIndex = -1;

		if (startTRN != null) {
			startTRN.gameObject.SetActive(false);
		}
		if (endTRN != null) {
			endTRN.gameObject.SetActive(false);
		}
	}

	public void UpdateArrow1(List<DragPos> dragList, int fromIndex){

		if (fromIndex == lastDragIndex) return;

		CleanUp();

		
		float total = 0;
		int startIndex = -1;
		
		
		// An index past the end leaves everything hidden, but the index is still cached.
		if (fromIndex < dragList.Count) {
			line.gameObject.SetActive(true);
			List<Vector2> list = new List<Vector2>();
			//refine list
			Vector2 currentPoint = dragList[0].ToVector2();
			list.Add(currentPoint);
			
			// Densifies the path at 0.1 spacing and notes where fromIndex lands in the dense list.
			// A segment 2.35 long gives floor(2.35)*10 = 20, so j runs from 1 to 19 and adds
			// points at 0.1 to 1.9 along it, followed by the endpoint. Segments shorter than 1 add
			// only their endpoint, and moves of 0.01 or less are skipped.
			for (int i=0; i < dragList.Count; i++) {
				
				if (i == fromIndex) {
					startIndex = list.Count;
				}
				Vector2 newPoint = dragList[i].ToVector2();
				Vector2 diff = newPoint - currentPoint;
				if (diff.magnitude > 0.01f) {
					
					Vector2 deltaV = diff.normalized * 0.1f;
					
					for (int j=1; j < Mathf.FloorToInt(diff.magnitude) * 10; j++) {
						list.Add(currentPoint + (float)j * deltaV);
					}
					
					total += diff.magnitude;
					currentPoint = newPoint;
					list.Add(currentPoint);
					
				}
			}
			
			//make separation
			float sep = 2f;
			// Widens the spacing by half the leftover length: for a total of 7 the leftover is 7 -
			// 2*3 = 1, so sep becomes 2 + 1/2 = 2.5.
			float newDistance = total - sep * Mathf.FloorToInt(total / sep);
			sep += newDistance / sep;
			
			List<Vector2> startList = new List<Vector2>();
			currentPoint = list[0];
			startList.Add(currentPoint);
			
			progress++;
			// Keeps a dense point only when it lies more than sep from the last kept point, and
			// turns startIndex into a position in the sparse list. The final dense point is never
			// examined.
			for (int i=0; i < list.Count - 1; i++) {
				
				Vector2 newPoint = list[i];
				Vector2 diff = newPoint - currentPoint;
				
				if (i == startIndex) {
					startIndex = startList.Count;
				}
				
				if (diff.magnitude > sep) {
					currentPoint = newPoint;
					startList.Add (newPoint);
				}
			}
			
			Vector2 endPos = dragList[dragList.Count - 1].ToVector2();
			bool addDestinationPoint = true;
			if (startList.Count > 1) {
				Vector2 p1 = startList[startList.Count - 2];
				Vector2 p2 = startList[startList.Count - 1];
				Vector2 v1 = p2 - p1;
				Vector2 v2 = endPos - p2;
				addDestinationPoint = Vector2.Dot(v1, v2) >= 0;
			}
			
			Vector2 startPos = dragList[fromIndex].ToVector2();
			startTRN.position = new Vector3(startPos.x, startPos.y, zPos);
			startTRN.gameObject.SetActive(true);
			
			// The end marker needs at least three kept points and faces along the last kept
			// segment.
			if (startList.Count > 2) {
				Vector2 endPointPos = startList[startList.Count - 1];
				endTRN.position = new Vector3(endPointPos.x, endPointPos.y, zPos);
				Vector2 endPoint1Pos = startList[startList.Count - 2];
				
				endTRN.eulerAngles = new Vector3(0, 0, RSMath.GetAngle(endPointPos.x - endPoint1Pos.x, endPointPos.y - endPoint1Pos.y));
				
				
				
				endTRN.gameObject.SetActive(true);
			}
			
			
			
			line.positionCount = startList.Count;
			for (int i=0; i < startList.Count; i++) {
				
				// Dots cover only the path from fromIndex onward, while the line spans the whole
				// path.
				if (i >= startIndex) {
					Transform floater = Instantiate (dotPrefab) as Transform;
					floater.position = new Vector3 (startList[i].x, startList[i].y, zPos);
					floater.SetParent (transform);
					objects.Add(floater);
				}
				
				line.SetPosition(i, new Vector3(startList[i].x, startList[i].y, -1));
			}
		}

		lastDragIndex = fromIndex;



	}

	public void UpdateArrow2(List<DragPos> dragList, int fromIndex){
		
		if (fromIndex == lastDragIndex) return;
		
		
		CleanUp();
		
		
		if (fromIndex < dragList.Count) {
			line.gameObject.SetActive(true);
			line.positionCount = dragList.Count - fromIndex;
			for (int s=fromIndex; s < dragList.Count; s++) {
				line.SetPosition(s - fromIndex, dragList[s].ToVector2());
			}
			
			
			float distance = 1.2f;
			int index = Mathf.Max(0, dragList.Count - 1);
			Vector2 a = dragList[index].ToVector2();
			Vector2 c = dragList[fromIndex].ToVector2();
			List<Vector2> list = new List<Vector2>();
			// Walks back from the last drag point toward fromIndex, keeping points more than 1.2
			// from the last kept one. The last point only seeds the comparison, so the list runs
			// from the end toward the start.
			for (int s = dragList.Count - 1; s > fromIndex; s--) {
				c = dragList[s].ToVector2();
				if ((c - a).magnitude > distance) {
					a = c;
					list.Add(a);
				}
			}
			
			c = dragList[fromIndex].ToVector2();
			
			list.Add(c);
			
			
			if (list.Count - 2 >= 0) {
				if ((list[list.Count - 2] - c).magnitude < distance) {
					
					list.RemoveAt(list.Count - 2);
				}
			}
			
			line.positionCount = list.Count;
			for (int s=0; s < list.Count; s++) {
				
				// The last entry is the start point; with a single entry this branch wins over the
				// end-marker branch.
				if (s == list.Count - 1) {
					Transform floater = Instantiate (startPrefab) as Transform;
					floater.position = new Vector3(list[s].x, list[s].y, zPos + .2f);
					objects.Add(floater);
				}
				else if (s == 0) {
					Transform floater = Instantiate (endPrefab) as Transform;
					floater.position = new Vector3(list[s].x, list[s].y, zPos + .2f);
					// Aims the end marker from the next entry toward list[0]; the clamp keeps the
					// index valid for a two-entry list.
					int startIndex = s+1; if (startIndex > list.Count - 1) startIndex = list.Count - 1;
					floater.eulerAngles = new Vector3(0, 0, RSMath.GetAngle(list[s].x - list[startIndex].x, list[s].y - list[startIndex].y));
					objects.Add(floater);
				}
				else {
					if (s % 3 == 0) {
						Transform floater = Instantiate (dotPrefab) as Transform;
						floater.position = new Vector3(list[s].x, list[s].y, zPos);
						objects.Add(floater);
					}
				}
				line.SetPosition(s, list[s]);
			}
		}
		
		lastDragIndex = fromIndex;



	}
}
