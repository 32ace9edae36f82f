/*
 * Runs Populate once from Start, and Populate's body is empty, so nothing is created.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopulateLevelCells : MonoBehaviour
{

    public GameObject prefab;

    public int cellNum;

    // Use this for initialization
    void Start()
    {
        Populate();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void Populate()
    {


    }
}
