/*
 * Logo obstacle that sets its scale to one after base setup and hands its object to the main view
 * every frame.
 */
using UnityEngine;

public class LogoDigScript : ObstacleScript {

    // Update is called once per frame
    void Update () {
        MainView.instance.UpdateLogoDig(gameObject);

    }

    public override void Setup(Obstacle obstacle,int index)
    {
        base.Setup(obstacle, index);

        
        gameObject.transform.localScale = Vector3.one * 1f;
    }
}
