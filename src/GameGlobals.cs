/*
 * Static settings shared across scripts: level numbering, soil grid size, cut radius, solution
 * count, and the bomb and tilt force scales that BallScript uses.
 */
using UnityEngine;

public class GameGlobals : MonoBehaviour {
	public static string appID = "YOUR_APP_ID";
	public static string server_url = "http://game-server.example/scripts002/";
	public static string local_db = "LocalDB006.db";
	
	public static int first_level_id = 1000;
	public static int soilColumns = 5;
	public static int soilRows = 10;
	public static  int soilMultiple = 2;
	public static  float cutRadius = 3;

	public static float bombForce = 300;
	public static float tiltForce = 200;
	
	public static int solutionsFromStart = 3;

}
