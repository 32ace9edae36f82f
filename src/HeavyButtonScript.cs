/*
 * Builds a capsule-shaped button obstacle from two cylinders joined by a cube, sized from the
 * obstacle's length and radius and tinted from the main view's color for its index. Every frame it
 * hands its object and index to the main view.
 */
using UnityEngine;

public class HeavyButtonScript : ObstacleScript {
    public GameObject leftCylinder;
    public GameObject rightCylinder;
    public GameObject midCube;

    public int buttonIndex = 0;

	void Start () {

	}

    // Update is called once per frame
    void Update () {
        MainView.instance.UpdateButton(gameObject, buttonIndex);
    }

    public override void Setup(Obstacle obstacle,int index)
    {
        buttonIndex = index;
        base.Setup(obstacle, index);

        // The cylinders sit half the length either side of center, e.g. length 6 and radius 3 put
        // them at x = -3 and x = 3, each 6 wide.
        leftCylinder.transform.localPosition = new Vector3(-.5f * obstacle.length, 0f, 0f);
        leftCylinder.transform.localScale = new Vector3(2f * obstacle.radius, leftCylinder.transform.localScale.y, 2f * obstacle.radius);

        rightCylinder.transform.localPosition = new Vector3(.5f * obstacle.length, 0f, 0f);
        rightCylinder.transform.localScale = new Vector3(2f * obstacle.radius, rightCylinder.transform.localScale.y, 2f * obstacle.radius);

        midCube.transform.localPosition = Vector3.zero;
        // The cube spans the full distance between the cylinder centers and matches their diameter
        // in height.
        midCube.transform.localScale = new Vector3(obstacle.length, 2f * obstacle.radius, midCube.transform.localScale.z);


        Color c = MainView.instance.GetButtonColor(index);
        // Multiplying a Color by 0.7 scales every channel, alpha included, so the tint is darker
        // and more transparent.
        c = c * 0.7f;

        leftCylinder.GetComponent<Renderer>().material.color = c;
        rightCylinder.GetComponent<Renderer>().material.color = c;
        midCube.GetComponent<Renderer>().material.color = c;
    }
}
