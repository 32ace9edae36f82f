/*
 * Runs a sand-digging puzzle. It builds each level from LevelData as a grid of soil polygons and
 * uses Clipper difference operations to cut holes in them, both when a finger drags and where
 * balls, baskets and obstacles need room. It counts balls that reach the basket of the right
 * colour and finishes the level when none are left. The first instance to wake stores itself in a
 * static field; Start loads themes, builds the main-menu level and syncs local data. Update passes
 * every touch to HandleTouch, and FixedUpdate records or replays solution frames. Recording and
 * playback share dragList, playbackFrames and three indexes, which BeginRecordSolution or
 * HintButtonTapped must set before touches or physics steps read them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ClipperLib;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.EventSystems;

namespace DigIt
{
public class GameManager : MonoBehaviour {

	/// <summary>
	/// Only the first Awake assigns this; any later GameManager leaves it unchanged and does no
	/// setup of its own.
	/// </summary>
	public static GameManager instance = null;
	public SolutionScript solutionArrow;
	public GameObject gameLevel;
	[HideInInspector]
	public LevelData levelData;
	[HideInInspector]
	public PlayerData playerData;
	[HideInInspector]
	public Theme theme;
    [HideInInspector]
	public LocalDB localDB;
	[HideInInspector]
	public bool isRecordingSolution;
	[HideInInspector]
	public bool isUploading;
	[HideInInspector]
	public bool isShowingSolution;
	public GameObject marker;
	public GameObject tutHand;
    private List<GameObject> levelObjects;
    /// <summary>
    /// Converts world units to Clipper integer coordinates: the world point (1.25, 3) becomes
    /// IntPoint(125, 300). Every cutter path and every Poly path must use this same factor, or the
    /// difference operations would compare mismatched coordinates.
    /// </summary>
    private float scale = 100f;
	private Touch fakeTouch = new Touch();
    /// <summary>
    /// Both counters are reset in SetupLevel and raised once per ball item; ballsLeft drops for
    /// each correct-colour basket entry, and reaching zero completes the level.
    /// </summary>
    private int totalBalls;
    private int ballsLeft;
    private Vector3 oldTilt;
    private int tapCount;
    /// <summary>
    /// While this is non-null, TriggerBombExplosion returns false and no explosion happens.
    /// </summary>
    private ObstacleScript dragObject;
    private Vector3 startDragPos;
    private Vector3 originalDragPos;
    [HideInInspector]
    public bool refreshLevelEditor;
    [HideInInspector]
    public bool refreshLevelEditor2;
    private GameObject soilParent;
    private GameObject obstaclesParent;
    private GameObject ballsParent;
    /// <summary>
    /// Counts how many times in a row SetupLevel has rebuilt the same level id; building a
    /// different id resets it to 0.
    /// </summary>
    [HideInInspector]
    public int restarts;
    /// <summary>
    /// Id of the last level SetupLevel built; SetupMainMenu compares against it to avoid rebuilding
    /// the menu level it already shows.
    /// </summary>
    private int lastLevel_id;
    /// <summary>
    /// Number of fingers currently down: raised on Began, lowered on Ended or Canceled and clamped
    /// at 0. Zero means no finger is down, which is when solution frames are recorded and when a
    /// solution section ends.
    /// </summary>
    private int touchingFingers;
    /// <summary>
    /// Index of the current SolutionSection in levelData.solution.sectionList, during both
    /// recording and playback.
    /// </summary>
    private int solutionSectionIndex;
    /// <summary>
    /// Next frame of playbackFrames that FixedUpdate replays; reset to 0 whenever a new section
    /// starts.
    /// </summary>
    private int solutionPlaybackIndex;
    /// <summary>
    /// Next point of dragList the player must trace during playback; HandleTouch advances it as the
    /// finger follows the recorded path.
    /// </summary>
    private int solutionDragIndex;
    /// <summary>
    /// Screen position where the latest touch began; touches still within 10 pixels of it are
    /// checked against UI elements before they can dig.
    /// </summary>
    private Vector2 fromTouchPos = new Vector2(0, 0); 
    /// <summary>
    /// Points at the playbackFrames list of the current section, so adding to it while recording
    /// fills the level's solution directly.
    /// </summary>
    public List<SolutionPlaybackFrame> playbackFrames;
    /// <summary>
    /// Points at the current section's drag list: recording appends world positions to it, and
    /// playback reads it through solutionDragIndex.
    /// </summary>
    public List<DragPos> dragList;
    public AudioSource sandLoopSource;
    public AudioSource musicSource;
    private float levelStartTime;
    /// <summary>
    /// Time of the last finger lift or level start; the gap since then is credited to the level's
    /// time spent.
    /// </summary>
    private float lastActiveTime;
    private float timeSpent;
	/// <summary>
	/// Time.time at the end of the last SyncAllData; used for the 20-second refocus resync and for
	/// the ad-free window after a sync.
	/// </summary>
	private float lastSync;
	[HideInInspector]
    public ThemePack themePack;
    public Material frameMaterial;
	/// <summary>
	/// Level id of the main-menu scene, chosen in Awake from the screen's aspect ratio; logo
	/// obstacles are also scaled up when it is 1150.
	/// </summary>
	private int mainMenuLevelID;
    [HideInInspector]
    bool physicsPaused;

	/// <summary>
	/// Every setup step runs only for the first instance. InitLocalDB has to run here because Start
	/// and SetupLevel read localDB right away.
	/// </summary>
	void Awake () {
        if (instance == null) 
        {
            instance = this;
            UIManager.StateDidChange (GameState.loading);
            Application.targetFrameRate = 60;
            playerData = new PlayerData();
            levelData = null;
            Input.multiTouchEnabled = true;
            InitLocalDB();
            Debug.Log("screen.width=" + Screen.width);
            Debug.Log("screen.height=" + Screen.height);
            // Width divided by height below 0.5 picks the tall layout: 1080x2400 gives 0.45 and
            // menu level 1150, while 1080x1920 gives 0.5625 and menu level 1177.
            if (((float)Screen.width) / ((float)Screen.height) < 0.5f) {
				mainMenuLevelID = 1150;
			} else {
				mainMenuLevelID = 1177;
			}

        }
	}
    /// <summary>
    /// Passes the locally stored version of each data set to localDB, so it can request what
    /// changed since that version. Level stats are checked for upload between the level and
    /// solution syncs, and sign-in comes last. lastSync is stamped only after every call has
    /// returned.
    /// </summary>
    private void SyncAllData()
    {
        localDB.SyncAppConfig();
		localDB.SyncStages(localDB.GetVersion("stages"));
        localDB.SyncLevels(localDB.GetVersion("levels"));
		localDB.CheckLevelStatsToUpload();
		localDB.SyncSolutions(localDB.GetVersion("solutions"));
	    localDB.SyncProducts(localDB.GetVersion("products"));
        localDB.SignIn();
        lastSync = Time.time;
    }
	// Use this for initialization
	void Start () {
        LoadThemePack();
        fakeTouch.fingerId = 10;
        fakeTouch.position = (Vector2)Input.mousePosition;
        fakeTouch.phase = TouchPhase.Stationary;


        // reset the level and start playing   
        SetupMainMenu ();
        UIManager.StateDidChange (GameState.mainView);
        SyncAllData();
    }
    private void InitLocalDB()
    {
        // Falls back to the user id "0" when none has been stored yet.
        string user_id = PlayerPrefs.GetString("user_id", "0");
        localDB = new LocalDB(GameGlobals.local_db, user_id);
        if (localDB == null)
        {
            Debug.Log("localDB failed!!");
        }
        // Stores the local database name that was just opened.
        PlayerPrefs.SetString("db_version", GameGlobals.local_db);
    }
	public void DidSyncAppCongig (){
    }
    public void PlayButtonTapped(){
		UIManager.StateDidChange (GameState.gameView);
	}
    /// <summary>
    /// Any index at or beyond the number of themes falls back to theme 0; for example, index 5 with
    /// three themes selects theme 0.
    /// </summary>
    public void SetTheme(int themeIndex)
    {
        if (themeIndex < themePack.themeList.Count)
        {
            theme = themePack.themeList[themeIndex];
        }
        else
        {
            theme = themePack.themeList[0];
        }
    }
	/// <summary>
	/// Rebuilds only when the menu level is not already the last level built, and cleans up a
	/// current level first. Physics is resumed either way, so returning to the menu unpauses a
	/// paused level.
	/// </summary>
	public void SetupMainMenu(){

		if (lastLevel_id != mainMenuLevelID) {
			if (levelData != null) {
				CleanupLevel ();
			}
			SetupLevel (mainMenuLevelID, localDB.GetLevelDataForID(mainMenuLevelID), -1);
		}
		ResumePhysics ();
	}
	/// <summary>
	/// Builds a level in this order: soil polygons, rounded soil corners, balls and baskets, then
	/// obstacles, then lighting and colours. Holes are cut into the soil after all polygons exist,
	/// because every cut only finds polygons already present on layer 8. themeIndex -1 uses the
	/// theme of the level's stage.
	/// </summary>
	private void SetupLevel(int level_id, LevelData levelDataIn, int themeIndex = -1) {
        Debug.Log("setupLevel:" + level_id);
        // Rebuilding the same id counts as a restart; a different id starts the count again and
        // becomes the new lastLevel_id.
        if (level_id == lastLevel_id)
        {
            restarts += 1;
        }
        else
        {
            restarts = 0;
            lastLevel_id = level_id;
        }
        levelData = levelDataIn;
        levelStartTime = lastActiveTime = Time.time;
        timeSpent = 0f;
        LocalDB.Level levelRecord = localDB.GetLevelForID(level_id);
        // An unknown id only borrows level 1000's record to choose a theme; the geometry still
        // comes from levelDataIn.
        if (levelRecord == null)
        {
            Debug.Log("problem, level not found:" + level_id);
            level_id = 1000;
            levelRecord = localDB.GetLevelForID(level_id);
        }
        if (themeIndex < 0)
        {
            // A record with no valid stage is set to stage 1 so a theme can still be looked up.
            if (levelRecord.stage_id <= 0)
            {
                levelRecord.stage_id = 1;
            }
            LocalDB.Stage stage = localDB.GetStageForID(levelRecord.stage_id);
            SetTheme(stage.theme_index);
        }
        else
        {
            SetTheme(themeIndex);
        }
        // Without soil data, fills the grid row by row, indexed x + y * soilColumns. Every row is
        // filled except the last two.
        if (levelDataIn.soilItems == null || levelDataIn.soilItems.Count == 0)
        {
            levelDataIn.soilItems = new List<bool>();
            for (int y = 0; y < GameGlobals.soilRows; y++)
            {
                for (int x = 0; x < GameGlobals.soilColumns; x++)
                {
                    levelDataIn.soilItems.Add(y < (GameGlobals.soilRows - 2));
                }
            }
        }
        soilParent = GameObject.Find("GameLevel/Soil");
        obstaclesParent = GameObject.Find("GameLevel/Obstacles");
        ballsParent = GameObject.Find("GameLevel/Balls");
        // setup soil top
        float ratio = ((float)Screen.width) / (float)Screen.height;
        levelObjects = new List<GameObject>();
        // Each soil cell is split into soilMultiple by soilMultiple Poly pieces. Integer division
        // maps a piece back to its cell: with a multiple of 2, piece (5, 3) reads cell (2, 1).
        for (int x = 0; x < GameGlobals.soilColumns * GameGlobals.soilMultiple; x++)
        {
            for (int y = 0; y < GameGlobals.soilRows * GameGlobals.soilMultiple; y++)
            {
                if (levelDataIn.soilItems[x / GameGlobals.soilMultiple + (y / GameGlobals.soilMultiple) * GameGlobals.soilColumns])
                {
                    GameObject poly = GameObject.Instantiate(PrefabManager.instance.getPrefab("Poly"), new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
                    poly.name = "Poly";
                    Poly p = poly.GetComponent<Poly>();
                    p.transform.SetParent(soilParent.transform);
                    p.CreateMeshAt(x, y, theme.texture);
                    levelObjects.Add(p.gameObject);
                    // On tall screens (ratio 0.5 or less), pieces in the last two rows get a copy
                    // two rows further on, which extends the soil.
                    if (y >= GameGlobals.soilRows * GameGlobals.soilMultiple - 2 && ratio <= 0.5f)
                    {
                        poly = GameObject.Instantiate(PrefabManager.instance.getPrefab("Poly"), new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
                        poly.name = "Poly";
                        p = poly.GetComponent<Poly>();
                        p.transform.SetParent(soilParent.transform);
                        p.CreateMeshAt(x, y+2, theme.texture);
                        levelObjects.Add(p.gameObject);
                    }
                }
            }
        }

        // cut conner
        float cornerRadius = 1f*1.25f;
        {
            // Examines every 2x2 block of cells. The point the four cells share lies at ((x+1)*8,
            // (y+1)*8), and each matching pattern cuts one rounded corner there.
            for (int x = 0; x < GameGlobals.soilColumns - 1; x++)
            {
                for (int y = 0; y < GameGlobals.soilRows - 1; y++)
                {
                    
                    bool sTopLeft = levelDataIn.soilItems[x + y * GameGlobals.soilColumns];
                    bool sBottomLeft = levelDataIn.soilItems[x + (y + 1) * GameGlobals.soilColumns];
                    bool sTopRight = levelDataIn.soilItems[(x + 1) + (y) * GameGlobals.soilColumns];
                    bool sBottomRight = levelDataIn.soilItems[(x + 1) + (y + 1) * GameGlobals.soilColumns];

                    // A lone filled top-left cell gets its corner rounded at angle 0. The fillet
                    // centre moves 0.98 radius back along both axes: for x=2, y=3 the shared point
                    // is (24, 32) and the centre is (22.775, 30.775).
                    if (sTopLeft	 && !sBottomLeft	&& !sTopRight		) CutRoundedCorner(new Vector3((x + 1) * 8 - 0.98f * cornerRadius, (y + 1) * 8 - 0.98f * cornerRadius), cornerRadius, 0);
                    if (!sTopLeft	 && !sBottomLeft	&& sTopRight	&& !sBottomRight) CutRoundedCorner(new Vector3((x + 1) * 8 + 0.98f * cornerRadius, (y + 1) * 8 - 0.98f * cornerRadius), cornerRadius, 90);
                    if (!sBottomLeft && !sTopRight		&& sBottomRight		) CutRoundedCorner(new Vector3((x + 1) * 8 + 0.98f * cornerRadius, (y + 1) * 8 + 0.98f * cornerRadius), cornerRadius, 180);
                    if (!sTopLeft	 && sBottomLeft	&& !sTopRight	&& !sBottomRight) CutRoundedCorner(new Vector3((x + 1) * 8 - 0.98f * cornerRadius, (y + 1) * 8 + 0.98f * cornerRadius), cornerRadius, 270);
                }
            }
        }

        // create bowl and basket
        totalBalls = ballsLeft = 0;
		// Each ball and its basket share index i, and the basket takes the ball's current material
		// so their colours match. Soil is cleared with a 3-unit hole at the ball and a 3.5-unit
		// hole 0.85 above the basket.
		for (int i = 0; i < levelData.ballItems.Count; i++) {
            BallItem bItem = levelData.ballItems[i];
            // ball
			GameObject ball = GameObject.Instantiate (PrefabManager.instance.getPrefab("Ball")) as GameObject;
			ball.name = "Ball";
			BallScript bScript = ball.GetComponent<BallScript> ();
            ball.transform.SetParent(ballsParent.transform);
			bScript.transform.position = new Vector3(bItem.startPos.x, bItem.startPos.y, 2f);
			levelObjects.Add (bScript.gameObject);
			CutRoundHoleAt (bItem.startPos, 3f, false);
            bScript.Setup(bItem, i);
			// basket
			GameObject basket = GameObject.Instantiate (PrefabManager.instance.getPrefab("Basket")) as GameObject;
			basket.name = "Basket";
            basket.transform.SetParent(ballsParent.transform);
            basket.transform.position = new Vector3(bItem.basketPos.x, bItem.basketPos.y, 2f);
			BasketScript basketScript = basket.GetComponent<BasketScript> ();
			basketScript.Setup (bItem, i);
			// setup material
			basket.transform.GetChild(0).GetComponent<MeshRenderer>().material = bScript.currentMaterial;
			levelObjects.Add (basket.gameObject);
            CutRoundHoleAt(bItem.basketPos + new Vector2(0, 0.85f), 3.5f, false);
            totalBalls++;
            ballsLeft++;
        }

        // Box-shaped cuts grow by eDelta on every side, so a board of length 10 clears 10.2 by
        // 1.4. The 0f * eDelta offsets leave the centre where it is.
        float eDelta = 0.1f; // eat a bit more

		for (int i = 0; i < levelData.obstacles.Count; i++) {
			Obstacle oItem = levelData.obstacles [i];
			string key = oItem.type.ToString();
			GameObject obs = GameObject.Instantiate (PrefabManager.instance.getPrefab(key)) as GameObject;
			// A null instance ends the whole obstacle loop with break, so obstacles later in the
			// list are not built.
			if (obs == null) {
				Debug.Log ("prefab not found:" + key);
				break;
			}
			obs.name = key;
            obs.transform.SetParent(obstaclesParent.transform);
            obs.transform.position = new Vector3(oItem.pos.x, oItem.pos.y, 4f);
			obs.transform.eulerAngles = new Vector3 (0f, 0f, oItem.rotation);
			obs.GetComponent<ObstacleScript> ().Setup (oItem, i);
			levelObjects.Add (obs);
			switch (oItem.type) {
			case LevelData.ObstacleType.Wall:
				// The wall texture repeats once every 16 units: a wall of length 32 shows it
				// twice.
				obs.transform.localScale = new Vector3 (oItem.length, 1f, 1f);
				obs.GetComponent<MeshRenderer> ().material.SetTextureScale ("_MainTex", new Vector2 (oItem.length / 16f, 1f));
				break;
			case LevelData.ObstacleType.Board:
				obs.transform.localScale = new Vector3 (oItem.length, 1f, 1f);
				// compensate for the height so that the sand can actually reach the board
				CutBoxHoleAt (oItem.pos + new Vector2 (0f * eDelta, 0f * eDelta), new Vector2 (oItem.length + 2f * eDelta, 1.2f + 2f * eDelta), oItem.rotation, false);
				Material tm = obs.GetComponent<MeshRenderer> ().material;
				tm.SetTextureScale ("_MainTex", new Vector2 (oItem.length * 0.025f, 1f));
				tm.SetTextureOffset ("_MainTex", new Vector2 (0f, RSRandom.Value(1f)));
				break;
			case LevelData.ObstacleType.Box:
				obs.transform.localScale = new Vector3 (oItem.length, oItem.length, 9f);// deep depth to prevent ball from slipping
				// Mass grows with size at 0.22 per unit: a box of length 5 weighs 1.1.
				obs.GetComponent<Rigidbody2D> ().mass = 0.22f * oItem.length;
				CutBoxHoleAt (oItem.pos + new Vector2 (0f * eDelta, 0f * eDelta), new Vector2 (oItem.length + 2f * eDelta, oItem.length + 2f * eDelta), oItem.rotation, false);
				break;
			case LevelData.ObstacleType.IronBall:
				obs.transform.position = new Vector3 (oItem.pos.x, oItem.pos.y, 2f);
				// smaller hole to prevent sand from leaking
				CutRoundHoleAt (oItem.pos, 2.4f, false);
				break;
			case LevelData.ObstacleType.Peg:
				obs.transform.position = new Vector3 (oItem.pos.x, oItem.pos.y, 4f);
				break;
			case LevelData.ObstacleType.Trapdoor:
                    // The hinge sits at one end of the door, half its length along the rotation.
                    // For pos (20, 30), length 10 and rotation 0 it lands at (25, 30, 4).
                    Vector3 posA = new Vector3(oItem.pos.x, oItem.pos.y, 4f);
                    posA += (Vector3.right * RSMath.Cos(oItem.rotation) + Vector3.up * RSMath.Sin(oItem.rotation)) * oItem.length * 0.5f;

				CutBoxHoleAt (oItem.pos + new Vector2 (0f * eDelta, 0f * eDelta), new Vector2 (oItem.length + 2f * eDelta, 1.2f + 2f * eDelta), oItem.rotation, false);
                    // small hole for hinge
                    Vector2 offsetPosB = new Vector2(0.5f * oItem.length * Mathf.Cos((oItem.rotation) / (180f / Mathf.PI)),
                    0.5f * oItem.length * Mathf.Sin(oItem.rotation / (180f / Mathf.PI)));
                    CutRoundHoleAt (oItem.pos + offsetPosB, 0.85f, false);
                    // The parent moves to the hinge and the board child is reset to its origin, so
                    // the board turns about the hinge; the joint's connectedAnchor is set to the
                    // same point.
                    obs.transform.position = posA;
                    GameObject board = obs.transform.GetChild(0).gameObject;
                    board.transform.localScale = new Vector3(oItem.length, 1f, 1f);
                    board.transform.eulerAngles = new Vector3(0f, 0f, oItem.rotation);
                    board.transform.localPosition = Vector3.zero;
                    tm = board.GetComponent<MeshRenderer>().material;
                    tm.SetTextureScale("_MainTex", new Vector2(oItem.length * 0.025f, 1f));
                    tm.SetTextureOffset("_MainTex", new Vector2(0f, RSRandom.Value(1f)));
                    HingeJoint2D joint = board.GetComponent<HingeJoint2D>();
                    joint.connectedAnchor = posA;
                    // final position is position of the body
                    levelObjects.Add(obs);
                    break;
			case LevelData.ObstacleType.CutHole:
				// Cuts a rounded slot of the given length centred on pos. With rotation 90 and
				// length 10, dx is about 0 and dy is 5, so the slot runs from 5 below pos to 5
				// above it.
				float dx = 0.5f*oItem.length*Mathf.Cos((oItem.rotation)/(180f/Mathf.PI));
				float dy = 0.5f*oItem.length*Mathf.Sin(oItem.rotation/(180f/Mathf.PI));
				CutRoundedLine (oItem.pos + new Vector2(-dx,-dy), oItem.pos + new Vector2(dx,dy), oItem.radius, false);
				break;
			case LevelData.ObstacleType.Bomb:
				obs.transform.position = new Vector3 (oItem.pos.x, oItem.pos.y, 2f);
				// smaller hole to prevent sand from leaking
				CutRoundHoleAt (oItem.pos, 3.1f, false);
				break;
			case LevelData.ObstacleType.Star:
				obs.transform.position = new Vector3 (oItem.pos.x, oItem.pos.y, -0.2f);// hover on top of the level
				break;
			case LevelData.ObstacleType.HeavyButton:
				float dx0 = 0.5f*oItem.length*Mathf.Cos((oItem.rotation)/(180f/Mathf.PI));
				float dy0 = 0.5f*oItem.length*Mathf.Sin(oItem.rotation/(180f/Mathf.PI));
				CutRoundedLine (oItem.pos + new Vector2(-dx0,-dy0), oItem.pos + new Vector2(dx0,dy0), oItem.radius, false);
				obs.transform.position = new Vector3 (oItem.pos.x, oItem.pos.y, 2.9f);
				break;
				// On the tall layout (menu level 1150) the logo is scaled by 1.2173913. Its
				// collider outline, 1% larger, is cut out of the soil.
				case LevelData.ObstacleType.Logo_dig:
					float logoScale = 1f;
					if(mainMenuLevelID == 1150){
						logoScale = 1.2173913f;
						obs.transform.localScale = Vector3.one * logoScale;
					}
					PolygonCollider2D logoCollider = obs.GetComponent<PolygonCollider2D>();
					CutPolygon(oItem.pos, logoCollider, 1.01f * logoScale);
					obs.transform.position = new Vector3(oItem.pos.x, oItem.pos.y, 1.3f);
					break;
				case LevelData.ObstacleType.Logo_it:
					float logoScale1 = 1f;
					if(mainMenuLevelID == 1150){
						logoScale1 = 1.2173913f;
						obs.transform.localScale = Vector3.one * logoScale1;
					}
					logoCollider = obs.GetComponent<PolygonCollider2D>();
					CutPolygon(oItem.pos, logoCollider, 1.01f * logoScale1);
					obs.transform.position = new Vector3(oItem.pos.x, oItem.pos.y, 1.3f);
					break;
			}
		}
			
		// cancel out all collision between balls and baskets
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("ball"), LayerMask.NameToLayer("basket"));

		// lights
        GameObject dirLight = GameObject.Find("Directional Light");
        dirLight.GetComponent<Light>().color = theme.lightColor;

        // camera background
        Camera.main.backgroundColor = theme.backgroundColor1;

        // frame
        frameMaterial.SetColor("_Color", theme.frameColor);

        // Runs after the camera colour is set, so the gradient is updated with the new theme in
        // place.
        GradientSprite.instance.UpdateGradient();
    }
    /// <summary>
    /// Returns at once if no level has been built. Poly objects get CleanUp before they are
    /// destroyed. The marker and tutorial hand are moved far off-screen rather than hidden.
    /// </summary>
    public void CleanupLevel()
    {
        if (levelObjects == null)
        {
            return;
        }
        foreach (GameObject g in levelObjects)
        {
            if (g.GetComponent<Poly>() != null)
            {
                g.GetComponent<Poly>().CleanUp();
            }
            Destroy(g);
        }
		marker.transform.position = new Vector3 (-1000f, 0f, 0f);
        tutHand.transform.position = new Vector3(-3000f, 0f, 0f);

        levelObjects.Clear();
        isShowingSolution = false;
        solutionArrow.CleanUp();
    }
    /// <summary>
    /// Uses levelDataIn when given, otherwise loads the level from localDB. It also switches to the
    /// game view and shows or hides the level editor view.
    /// </summary>
    public void SwitchToLevel(int level_id, LevelData levelDataIn=null, bool levelEditor=false)
    {
        if (levelData != null)
        {
            CleanupLevel();
        }
        if (levelDataIn == null)
        {
            levelData = localDB.GetLevelDataForID(level_id);
        }
        else
        {
            levelData = levelDataIn;
        }
        playerData.EnterNewLevel(level_id);
        SetupLevel(level_id, levelData);
        UIManager.StateDidChange(GameState.gameView);
        UIManager.instance.levelEditorView.gameObject.SetActive(levelEditor);
        solutionArrow.CleanUp();
    }
    /// <summary>
    /// Like SwitchToLevel but always loads from localDB and does not change UI state.
    /// </summary>
    public void StartLevel(int level_id)
    {
        if (levelData != null)
        {
            CleanupLevel();
        }
        levelData = localDB.GetLevelDataForID(level_id);
        playerData.EnterNewLevel(level_id);
        SetupLevel(level_id, levelData);
        solutionArrow.CleanUp();
    }
    /// <summary>
    /// Reuses the in-memory levelData, so a just-recorded solution or editor changes survive, and
    /// SetupLevel counts it as a restart.
    /// </summary>
    public void RestartLevel()
    {
        if (levelData != null)
        {
            CleanupLevel();
        }
        SetupLevel(playerData.level_id, levelData);
        GameView.instance.Restart();
    }
    public void RestartLevelWithTheme(int themeIndex)
    {
        if (levelData != null)
        {
            CleanupLevel();
        }
        Debug.Log("restart level with theme index:" + themeIndex);
        SetupLevel(playerData.level_id, levelData, themeIndex);
        GameView.instance.Restart ();
    }
    /// <summary>
    /// A zero-distance cast is an overlap test of the circle against colliders on layer 8 (mask
    /// 256). Each hit's Poly is cut with a path whose two half-circles share one centre, which
    /// makes a full circle.
    /// </summary>
    private void CutRoundHoleAt(Vector3 pos, float radius, bool animated)
    {
        pos.z = 0;
        RaycastHit2D[] hits = Physics2D.CircleCastAll(pos, radius, Vector2.right, 0, 256);
        if (hits.Length > 0)
        {
            foreach (RaycastHit2D hit in hits)
            {
                Poly poly = hit.collider.gameObject.GetComponent<Poly>();
                cutHole(pos, poly, GetCutterTouchPath(pos, pos, radius), animated, radius);
            }
        }
    }
    /// <summary>
    /// Box overlap test on layer 8. cutHole gets radius 0 because this cut is never animated.
    /// </summary>
    private void CutBoxHoleAt(Vector3 pos, Vector2 size, float angle, bool animated)
    {
        pos.z = 0;
        RaycastHit2D[] hits = Physics2D.BoxCastAll(pos, size, angle, Vector2.right, 0, 256);
        if (hits.Length > 0)
        {
            foreach (RaycastHit2D hit in hits)
            {
                Poly poly = hit.collider.gameObject.GetComponent<Poly>();
                cutHole(pos, poly, GetCutterBoxPath(pos, size, angle), animated, 0);
            }
        }
    }
    /// <summary>
    /// Screen touches become world positions; the segment from the previous frame's position to the
    /// current one is cut out of the soil. During solution recording the positions are also stored.
    /// During solution playback, the finger has to follow the recorded path.
    /// </summary>
    private void HandleTouch(Touch touch)
    {
        // While physics is paused, touches are ignored unless a solution is being recorded or
        // shown.
        if (physicsPaused && !isShowingSolution && !isRecordingSolution)
        {
            return;
        }
        // The UI check runs only at touch start or while the finger is still within 10 pixels of
        // where it began. A drag that has moved away digs even over UI elements.
        if (touch.phase == TouchPhase.Began || (fromTouchPos - touch.position).magnitude < 10f)
        {
            if (touch.phase == TouchPhase.Began)
            {
                fromTouchPos = touch.position;
            }
            if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
            {
                return;
            }
        }
        // Setting z to minus the camera's z asks ScreenToWorldPoint for the point at that distance
        // from the camera; with the camera at z=-10 this is the z=0 plane.
        Vector3 mousePos = touch.position;
        mousePos.z = -Camera.main.transform.position.z;
        mousePos = Camera.main.ScreenToWorldPoint(mousePos);
        // toPos becomes the world point of the finger's position in the previous frame; fromPos2
        // later holds the current one.
        Vector3 fromPos = touch.position - touch.deltaPosition;
        fromPos.z = -Camera.main.transform.position.z;
        Vector2 toPos = (Vector2)Camera.main.ScreenToWorldPoint(fromPos);
        if (touch.phase == TouchPhase.Began)
        {
            fromTouchPos = touch.position;
            // On the first frame both ends are the current point, so the first cut is a circle.
            toPos = (Vector2)mousePos;
            // pause when recording solution and shows solution
            if (touchingFingers == 0 && isRecordingSolution)
            {
                PausePhysics();
            }
            if (touchingFingers == 0 && isShowingSolution)
            {
                PausePhysics();
            }
            touchingFingers++;
            if (UIManager.instance.gameView.skipButton.isShowing)
            {
                UIManager.instance.gameView.skipButton.Hide();
            }
            UIManager.instance.gameView.levelPlate.Hide(0.2f);
        }
        if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
        {
            touchingFingers--;
            if (touchingFingers < 0)
            {
                touchingFingers = 0;
            }
            // update level timespent (usage time)
            float diff = Time.time - lastActiveTime;
            if (diff > 15)
            {
                Debug.Log("too long idle, cap time");
                localDB.AddTimeSpent(playerData.level_id, 5f);
            }
            else
            {
                localDB.AddTimeSpent(playerData.level_id, diff);
            }
            lastActiveTime = Time.time;
            tutHand.transform.position = new Vector3(-3000f, 0f, 0f);
            if (touchingFingers == 0)
            {
                // if in solution mode
                if (isRecordingSolution || isShowingSolution)
                {
                    if (isRecordingSolution)
                    {
                        ResumePhysics();
                        solutionSectionIndex += 1;
                        solutionPlaybackIndex = 0;
                        solutionDragIndex = 0;
                        SolutionSection section = new SolutionSection();
                        dragList = section.dragList;
                        solutionArrow.lastDragIndex = -1;
                        playbackFrames = section.playbackFrames;
                        levelData.solution.sectionList.Add(section);
                    }
                    // During playback the next section starts only after every drag point of the
                    // current one has been traced.
                    if (isShowingSolution && solutionDragIndex >= dragList.Count)
                    {
                        solutionSectionIndex += 1;
                        if (solutionSectionIndex < levelData.solution.sectionList.Count)
                        {
                            solutionPlaybackIndex = 0;
                            solutionDragIndex = 0;
                            dragList = levelData.solution.sectionList[solutionSectionIndex].dragList;
                            if (dragList == null || dragList.Count == 0)
                            {
                                solutionArrow.CleanUp();
                            }
                            playbackFrames = levelData.solution.sectionList[solutionSectionIndex].playbackFrames;
                            solutionArrow.lastDragIndex = -1;
                            Debug.Log("section index:" + solutionSectionIndex + " of " + levelData.solution.sectionList.Count);
                        }
                        else
                        {
                            Debug.Log("solution playback done?");
                        }
                    }
                }
            }
            return;
        }else if (touch.phase == TouchPhase.Stationary)
        {
            return;
        }
        Vector2 fromPos2 = (Vector2)mousePos;
        if (isRecordingSolution)
        {
            dragList.Add(new DragPos((Vector2)mousePos));
        }
        // Moves through recorded points while both checks hold. Point A must be within 3 units of
        // the first point of this touch frame, and the next point B within 3 units of the finger;
        // segment A to B is cut each time. With points (0,0), (1,0), (2,0), (5,0) and the finger
        // at (1.5,0), two segments are cut and the loop stops at (5,0). If the first step already
        // fails, nothing is cut.
        if (isShowingSolution && dragList != null)
        {
            if (dragList.Count > 0 && solutionDragIndex < dragList.Count)
            {
                float diff = 0f;
                toPos = dragList[solutionDragIndex].ToVector2();
                for (int step = 0; diff < 3f && solutionDragIndex < dragList.Count && step < 10000; step++)
                {
                    Vector2 tempPosA = dragList[solutionDragIndex].ToVector2();
                    Vector2 tempPosB = tempPosA;
                    if (solutionDragIndex + 1 < dragList.Count)
                    {
                        tempPosB = dragList[solutionDragIndex + 1].ToVector2();
                    }
                    float diff1 = (tempPosA - toPos).magnitude;
                    float diff2 = (tempPosB - fromPos2).magnitude;
                    diff = Mathf.Max(diff1, diff2);
                    if (diff < 3f)
                    {
                        if (solutionDragIndex < dragList.Count)
                        {
                            solutionDragIndex++;
                        }
                        CutRoundedLine(tempPosA, tempPosB, GameGlobals.cutRadius, OptimizeFPS.instance.isHighEnd);
                    }
                    else
                    {
                        if (step == 0)
                        {
                            return;// not moving on
                        }
                    }
                }
            }
            // Playback cuts only along the recorded path, never along the live finger path.
            return; // no need to track fingers in show solutions mode, play back solution
        }
        // Normal digging: cuts the capsule from last frame's position to this one. The cut is
        // animated with sand only on devices OptimizeFPS marks as high-end.
        CutRoundedLine(toPos, fromPos2, GameGlobals.cutRadius, OptimizeFPS.instance.isHighEnd);
        // move tutorial hand
        if (SettingsView.instance.handOverlay)
        {
            tutHand.transform.position = fromPos2;
        }
    }
    /// <summary>
    /// A circle swept along the segment finds every soil polygon the cut can reach. The capsule
    /// path is built once and shared by all of them.
    /// </summary>
    private void CutRoundedLine(Vector2 fromPos, Vector2 toPos, float radius, bool animated)
    {
        Vector2 diff = toPos - fromPos;
        RaycastHit2D[] hits = Physics2D.CircleCastAll(fromPos, radius, diff.normalized, diff.magnitude, 256, 0f);
        if (hits.Length > 0)
        {
            System.DateTime startTime = System.DateTime.Now;
            List<IntPoint> path = GetCutterTouchPath(toPos, fromPos, radius);
            foreach (RaycastHit2D hit in hits)
            {
                Poly poly = hit.collider.gameObject.GetComponent<Poly>();
                cutHole(toPos, poly, path, animated, radius);
            }
            System.TimeSpan diffTime = System.DateTime.Now.Subtract(startTime);
        }
    }
    /// <summary>
    /// Finds soil overlapping the collider's bounding box, then cuts the outline of the collider
    /// itself.
    /// </summary>
    private void CutPolygon(Vector2 pos, PolygonCollider2D collider, float scaleUp)
    {
        RaycastHit2D[] hits = Physics2D.BoxCastAll(collider.bounds.center, collider.bounds.size, 0, Vector2.zero, 0, 256, 0f);
        if (hits.Length > 0)
        {
            List<IntPoint> path = GetPathForCollider(pos, collider, scaleUp);
            foreach (RaycastHit2D hit in hits)
            {
                Poly poly = hit.collider.gameObject.GetComponent<Poly>();
                cutHole(pos, poly, path, false, 0);
            }
        }
    }

    /// <summary>
    /// Turns the collider's local points into Clipper coordinates by scaling about pos. Point (2,
    /// -1), pos (10, 20) and scaleUp 1.01 give about (1202, 1899). Collider rotation is not
    /// applied.
    /// </summary>
    public List<IntPoint> GetPathForCollider(Vector2 pos, PolygonCollider2D collider, float scaleUp)
    {
        List<IntPoint> path = new List<IntPoint>(collider.points.Length);
        foreach (Vector2 p in collider.points)
        {
            path.Add(new IntPoint(scale * (pos.x + scaleUp * p.x), scale * (pos.y + scaleUp * p.y)));
        }
        return path;
    }
    // Update is called once per frame
    void Update () {
        // raise event for touches
        int i = 0;
		// Every active touch is handled, each frame.
		int c = Input.touchCount;
        for (i = 0; i < c; i++) {
            Touch touch = Input.GetTouch(i);
            HandleTouch(touch);
        }
	}
	/// <summary>
	/// Frames are recorded only while no finger is down and only when some object added a change;
	/// empty frames are dropped.
	/// </summary>
	private void FixedUpdate(){
		// plot solution
		if (isRecordingSolution && touchingFingers == 0) {
            // record sequence of positions
            SolutionPlaybackFrame frame = new SolutionPlaybackFrame();
            
            obstaclesParent.BroadcastMessage("RecordChanges", frame, SendMessageOptions.DontRequireReceiver);
            ballsParent.BroadcastMessage("RecordChanges", frame);
            if (frame.pList.Count > 0)
            {
                playbackFrames.Add(frame);
            }
		}
		if (isRecordingSolution) {
			// place a sprite to demonstrate solution drag movements
			Vector3 mousePos = Input.mousePosition;
			mousePos.z = -Camera.main.transform.position.z;
			marker.transform.position = Camera.main.ScreenToWorldPoint (mousePos);
		}
		// Replays one recorded frame per fixed step, so playback runs at the recording's step
		// rate. Explode and EnterBasket entries find their bomb or ball by its index and trigger
		// it directly.
		if (isShowingSolution) {
			if (solutionPlaybackIndex < playbackFrames.Count) {
				SolutionPlaybackFrame frame = playbackFrames [solutionPlaybackIndex];
				foreach (SolutionPlayback sp in frame.pList) {
                    switch (sp.action)
                    {
                        case PlaybackAction.Default:
                            obstaclesParent.BroadcastMessage("Playback", sp, SendMessageOptions.DontRequireReceiver);
                            ballsParent.BroadcastMessage("Playback", sp);
                            break;
                        case PlaybackAction.Explode:
                            foreach(GameObject go in levelObjects) {
                                // find out bomb
                                if (go.GetComponent<BombScript>() != null) {
                                    if (go.GetComponent<ObstacleScript>().index == sp.i) {
                                        go.GetComponent<BombScript>().ExplodeNow();
                                        break;
                                    }
                                }
                            }
                            break;
                        case PlaybackAction.EnterBasket:
                            // find right ball to enter basket at this right playback
                            foreach (GameObject go in levelObjects)
                            {
                                if (go.GetComponent<BallScript>() != null)
                                {
                                    if (go.GetComponent<BallScript>().index == sp.i)
                                    {
                                        go.GetComponent<BallScript>().CheckBallInBasket();
                                        break;
                                    }
                                }
                            }
                            break;
                    }
				}
				solutionPlaybackIndex += 1;
			} else {
				// Playback ends only when the last section is reached and its drag list is empty;
				// otherwise the arrow keeps guiding the player through the remaining drag points.
				if (solutionSectionIndex + 1 == levelData.solution.sectionList.Count && dragList.Count == 0) {
					Debug.Log ("solution playback done!");
					isShowingSolution = false;
					ResumePhysics ();
				} else {
					// running out of playbackframes, still need to check dragframes
					solutionArrow.UpdateArrow1(dragList, solutionDragIndex);
				}
			}
		}
	}
    /// <summary>
    /// Builds a capsule as two half-circles, steps points each. steps = 8 + 3 * (int)radius gives
    /// 11 for radius 1.5, so 22 points in all. The first arc goes round fromPos on the side facing
    /// away from toPos, the second round toPos on the far side, giving one closed convex outline.
    /// When both points are equal the arcs form a full circle.
    /// </summary>
    private List<IntPoint> GetCutterTouchPath(Vector2 toPos, Vector2 fromPos, float radius)
    {
        int steps = 8 + 3 * (int)radius;// for mesh
        radius = radius * scale;
        float angle = Mathf.Atan2(toPos.y - fromPos.y, toPos.x - fromPos.x);
        List<IntPoint> path = new List<IntPoint>(steps);
        for (int i = 0; i < steps; i++)
        {
            float cc = (Mathf.PI * i) / steps + angle + Mathf.PI / 2f;
            path.Add(new IntPoint(scale * fromPos.x + radius * Mathf.Cos(cc), scale * fromPos.y + radius * Mathf.Sin(cc)));
        }
        for (int i = 0; i < steps; i++)
        {
            float cc = (Mathf.PI * i) / steps + angle + 3f * Mathf.PI / 2f;
            path.Add(new IntPoint(scale * toPos.x + radius * Mathf.Cos(cc), scale * toPos.y + radius * Mathf.Sin(cc)));
        }
        return path;
    }
    /// <summary>
    /// Corners of a rectangle rotated by angle degrees about pos. At angle 0, pos (10, 5) and size
    /// (4, 2), they are (1200, 600), (800, 600), (800, 400) and (1200, 400) in Clipper units.
    /// </summary>
    private List<IntPoint> GetCutterBoxPath(Vector2 pos, Vector2 size, float angle)
    {
        angle = angle * Mathf.Deg2Rad;
        List<IntPoint> path = new List<IntPoint>(4);
        path.Add(new IntPoint(scale * (pos.x + 0.5f * size.x * Mathf.Cos(angle) - 0.5f * size.y * Mathf.Sin(angle)),
            scale * (pos.y + 0.5f * size.x * Mathf.Sin(angle) + 0.5f * size.y * Mathf.Cos(angle))));
        path.Add(new IntPoint(scale * (pos.x - 0.5f * size.x * Mathf.Cos(angle) - 0.5f * size.y * Mathf.Sin(angle)),
            scale * (pos.y - 0.5f * size.x * Mathf.Sin(angle) + 0.5f * size.y * Mathf.Cos(angle))));
        path.Add(new IntPoint(scale * (pos.x - 0.5f * size.x * Mathf.Cos(angle) + 0.5f * size.y * Mathf.Sin(angle)),
            scale * (pos.y - 0.5f * size.x * Mathf.Sin(angle) - 0.5f * size.y * Mathf.Cos(angle))));
        path.Add(new IntPoint(scale * (pos.x + 0.5f * size.x * Mathf.Cos(angle) + 0.5f * size.y * Mathf.Sin(angle)),
            scale * (pos.y + 0.5f * size.x * Mathf.Sin(angle) - 0.5f * size.y * Mathf.Cos(angle))));
        return path;
    }
    /// <summary>
    /// The cutter is the sliver between a quarter arc and the square corner beyond it, which rounds
    /// off one soil corner. Ten points run from startAngle up to 81 degrees past it, and the last
    /// point is the diagonal corner of the arc's bounding square. That point lies 0.02 radius
    /// beyond the shared cell corner, so the cut reaches slightly past the cell corner.
    /// </summary>
    private void CutRoundedCorner(Vector2 pos, float radius, int angle)
    {
        float startAngle = angle * (Mathf.PI / 180);
        int steps = 10;// for mesh
        radius = radius * scale;
        RaycastHit2D[] hits = Physics2D.CircleCastAll(pos, radius, Vector2.right, 0, 256);
        if (hits.Length > 0)
        {
            foreach (RaycastHit2D hit in hits)
            {
                Poly poly = hit.collider.gameObject.GetComponent<Poly>();
                List<IntPoint> path = new List<IntPoint>(steps + 1);
                for (int i = 0; i < steps; i++)
                {
                    float cc = (Mathf.PI * 0.5f * i) / steps + startAngle;
                    path.Add(new IntPoint(scale * pos.x + radius * Mathf.Cos(cc), scale * pos.y + radius * Mathf.Sin(cc)));
                }
                // Only the angles 0, 90, 180 and 270 add a closing corner point; any other angle
                // leaves the arc alone as the cutter.
                if (angle == 0)
                {
                    path.Add(new IntPoint(scale * pos.x + radius, scale * pos.y + radius));
                }
                if (angle == 90)
                {
                    path.Add(new IntPoint(scale * pos.x - radius, scale * pos.y + radius));
                }
                if (angle == 180)
                {
                    path.Add(new IntPoint(scale * pos.x - radius, scale * pos.y - radius));
                }
                if (angle == 270)
                {
                    path.Add(new IntPoint(scale * pos.x + radius, scale * pos.y - radius));
                }
                cutHole(pos, poly, path, false, 0f);
            }
        }
    }

    /// <summary>
    /// Subtracts the cutter from one soil polygon. The polygon's mesh is replaced by the first
    /// result piece, and any further pieces become new Poly objects under the soil parent and are
    /// tracked in levelObjects. The removed area is the old area minus all new areas. When
    /// animated, a Splitter gets one quarter of it, rounded up; a removed area of 10 gives 3.
    /// </summary>
    public void cutHole(Vector2 cutPosition, Poly poly, List<IntPoint> cutterPath, bool animated, float radius)
    {
        Clipper clipper = new Clipper();
        List<List<IntPoint>> subj = new List<List<IntPoint>>(1);
        subj.Add(poly.path);
        clipper.AddPaths(subj, PolyType.ptSubject, true);
        List<List<IntPoint>> clip = new List<List<IntPoint>>(1);
        clip.Add(cutterPath);
        clipper.AddPaths(clip, PolyType.ptClip, true);
        List<List<IntPoint>> solution = new List<List<IntPoint>>();
        clipper.Execute(ClipType.ctDifference, solution, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);
        // Simplifying with the positive fill rule splits self-touching results into simple
        // polygons before meshes are built.
        solution = Clipper.SimplifyPolygons(solution, PolyFillType.pftPositive);
        // If nothing is left, the polygon is deactivated rather than destroyed, so it is still in
        // levelObjects and CleanupLevel removes it.
        if (solution.Count == 0)
        {
            poly.gameObject.SetActive(false);
            return;
        }

        // Taken before UpdateMesh changes poly.area, so slicedArea ends as the area removed.
        float slicedArea = poly.area;
        int k = 0;
        foreach (List<IntPoint> path in solution)
        {
            bool validArea;
            if (k == 0)
            {
                validArea = poly.UpdateMesh(solution[0]);
                slicedArea -= poly.area;
                if (!validArea)
                {
                    poly.gameObject.SetActive(false);
                }
            }
            else
            {
                GameObject go = GameObject.Instantiate(PrefabManager.instance.getPrefab("Poly"), new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
                go.name = "Poly";
                go.transform.SetParent(soilParent.transform);
                Poly poly1 = go.GetComponent<Poly>();
                validArea = poly1.UpdateMesh(path);
                levelObjects.Add(poly1.gameObject);
                slicedArea -= poly1.area;
            }
            k++;
        }
        if (animated)
        {
            int amount = Mathf.CeilToInt(slicedArea * 0.25f);
            if (amount > 0)
            {
                GameObject splitter = GameObject.Instantiate(PrefabManager.instance.getPrefab("Splitter"), cutPosition, Quaternion.identity) as GameObject;
                SplitterScript splitterScript = splitter.GetComponent<SplitterScript>();
                splitterScript.Init(amount, radius, theme.texture);
                sandLoopSource.transform.position = cutPosition;
                // Restarting the coroutine by name resets the fade on every cut, so steady digging
                // keeps the sand sound loud.
                StopCoroutine("SandLoop");
                StartCoroutine("SandLoop");
            }
        }
    }

    /// <summary>
    /// Fades the sand loop volume from 1 to 0 over half a second with an ease-out curve. Elapsed
    /// time is clamped to the duration, so the loop always ends.
    /// </summary>
    private IEnumerator SandLoop()
    {
        float elapsedTime = 0f;
        float duration = 0.5f;
        float startVolume = 1f;
        float endVolume = 0f;
        while (elapsedTime < duration)
        {
            sandLoopSource.volume = RSLerp.EaseOutQuad(startVolume, endVolume, elapsedTime, duration);
            yield return new WaitForEndOfFrame();
            elapsedTime = Mathf.Min(duration, elapsedTime + Time.deltaTime);
        }
    }
	/// <summary>
	/// A star outline with outer and inner points taking turns, starting straight up. For the
	/// bomb's outer radius 8 it has 12 + 16 = 28 points. The global random state is saved before
	/// seeding and restored after, so other random sequences are left as they were.
	/// </summary>
	private List<IntPoint> GetCutterExplosionPath(Vector2 fromPos, float outerRadius, float innerRadius)
	{
		int steps = 12 + 2 * (int)outerRadius;// for mesh
		outerRadius = outerRadius * scale;
		innerRadius = innerRadius * scale;


        List<IntPoint> path = new List<IntPoint>(steps);
        UnityEngine.Random.State s = UnityEngine.Random.state;
        UnityEngine.Random.InitState((int)(fromPos.x));
        for (int i = 0; i < steps; i++)
		{
			float cc = (Mathf.PI * 2 * i) / steps + Mathf.PI / 2f;
            float rnd = 1;
			path.Add(new IntPoint( scale * fromPos.x + rnd*((i%2) == 0 ? outerRadius : innerRadius) * Mathf.Cos(cc), scale * fromPos.y + rnd * ((i % 2) == 0 ? outerRadius : innerRadius) * Mathf.Sin(cc)));

		}
        UnityEngine.Random.state = s;
        return path;
    }
	/// <summary>
	/// Finds soil within the outer radius and passes cutHole the average of both radii (6.75 for 8
	/// and 5.5). The cut is animated only on high-end devices.
	/// </summary>
	private void CutExplosionHoleAt(Vector3 pos, float outerRadius, float innerRadius)
	{
		pos.z = 0;
		RaycastHit2D[] hits = Physics2D.CircleCastAll(pos, outerRadius, Vector2.right, 0, 256);
		if (hits.Length > 0)
		{
			foreach (RaycastHit2D hit in hits)
			{
				Poly poly = hit.collider.gameObject.GetComponent<Poly>();
				cutHole((Vector2)pos, poly, GetCutterExplosionPath(pos, outerRadius, innerRadius), OptimizeFPS.instance.isHighEnd, (innerRadius+outerRadius)/2f);
			}
		}
	}
	/// <summary>
	/// Cuts the crater before telling obstacles and balls about the explosion, then spawns the
	/// effects. While recording, the explosion is stored as its own frame, so playback can set off
	/// the bomb with the same obstacle index.
	/// </summary>
	public bool TriggerBombExplosion(BombScript bomb){
        if(dragObject != null)
        {
            return false;
        }
        Debug.Log("trigger bomb explosion");
        CutExplosionHoleAt (bomb.transform.position, 8f, 5.5f);
        obstaclesParent.BroadcastMessage("BombDidExplode", bomb, SendMessageOptions.DontRequireReceiver);
        ballsParent.BroadcastMessage("BombDidExplode", bomb);
        GameObject boom = GameObject.Instantiate(PrefabManager.instance.getPrefab("Explosion"), bomb.transform.position, Quaternion.identity) as GameObject;
            boom = GameObject.Instantiate(PrefabManager.instance.getPrefab("BombParty"), bomb.transform.position, Quaternion.identity) as GameObject;
        levelObjects.Add(boom);

        if (isRecordingSolution) {
            SolutionPlaybackFrame tempFrame = new SolutionPlaybackFrame();
            tempFrame.pList.Add(new SolutionPlayback(PlaybackItem.obstacle, bomb.GetComponent<ObstacleScript>().index, bomb.transform.position, bomb.transform.eulerAngles.z, PlaybackAction.Explode));
            playbackFrames.Add(tempFrame);
        }
        return true;
    }

	// new theme pack with multiple themes
    public void LoadThemePack(){
        string themeName = "ThemePack";
		string relPath = "Assets/Resources/" + themeName + ".asset";
		Debug.Log ("Load ThemePack at relPath:" + relPath);
		string absPath = Application.dataPath.Substring (0, Application.dataPath.Length - "Assets".Length) + relPath;
		Debug.Log ("absPath:" + absPath);

		themePack = Resources.Load<ThemePack> (themeName);    
		if (themePack == null) {
            Debug.Log("could not load from resources: " + themeName);
        }

        if (themePack == null)
        {
            Debug.Log("could not load:" + absPath);
        }
	}
    /// <summary>
    /// Counts only while the game view is showing; a wrong colour is only logged. While recording,
    /// the entry is stored as its own frame for playback. When the last ball lands, recording ends,
    /// or else the level is marked solved, the star result goes to the UI and the next level in the
    /// stage is unlocked.
    /// </summary>
    public void BallEnteredBasket(BallScript ball, BallItem basketItem, bool correctColor)
    {
        if (UIManager.state == GameState.gameView)
        {
            if (correctColor)
            {
                ballsLeft -= 1;
                Debug.Log("balls left:" + ballsLeft);
                GameObject boom = GameObject.Instantiate(PrefabManager.instance.getPrefab("GoalParty"), ball.transform.position, Quaternion.identity) as GameObject;
                levelObjects.Add(boom);

                if (isRecordingSolution) {
                    SolutionPlaybackFrame tempFrame = new SolutionPlaybackFrame();
                    tempFrame.pList.Add(new SolutionPlayback(PlaybackItem.ball, ball.index, ball.transform.position, ball.transform.eulerAngles.z, PlaybackAction.EnterBasket));
                    playbackFrames.Add(tempFrame);
                }
                if (ballsLeft == 0)
                {
                    Debug.Log("level completed");
                    // level completed
                    if (isRecordingSolution)
                    {
                        EndRecordSolution();
                    }
                    else
                    {
                        // level completed
                        float diffX = Time.time - lastActiveTime;
                        // Unlike touch tracking, a gap of 15 seconds or more adds no time at all
                        // here.
                        if (diffX < 15)
                        {
                            localDB.AddTimeSpent(playerData.level_id, diffX);
                        }
                        bool didGetStar = localDB.DidSolveLevel(playerData.level_id);
                        UIManager.instance.LevelCompleted(playerData.level_id, didGetStar);
                        int level_id = localDB.FindNextLevelIDInStage(playerData.level_id, true);
                        // A next level id of 0 means the stage has no next level, so nothing is
                        // unlocked.
                        if (level_id != 0)
                        {
                            localDB.UnlockLevel(level_id);
                        }
                    }
                }
            }
            else
            {
                Debug.Log("wrong ball in wrong basket");
            }
        }
    }
    /// <summary>
    /// Stays on the current level when FindNextLevelIDInStage returns 0.
    /// </summary>
    public void LevelUp()
    {
        int level_id = localDB.FindNextLevelIDInStage(playerData.level_id, true);
        if (level_id != 0)
        { 
            SwitchToLevel(level_id);
        }
    }
	/// <summary>
	/// Reports the skip, unlocks the next level and moves to it through LevelUp.
	/// </summary>
	public void SkipLevel(){
		localDB.ReportLevelSkipped(playerData.level_id);
        int level_id = localDB.FindNextLevelIDInStage(playerData.level_id, true);
        instance.localDB.UnlockLevel(level_id);
        instance.LevelUp();
		UIManager.StateDidChange (GameState.gameView);
	}
    /// <summary>
    /// Stops any playback first. A recording is saved and ended; otherwise the restart is counted.
    /// Then the level is reloaded from localDB through SwitchToLevel, and an interstitial ad may be
    /// shown.
    /// </summary>
    public void RestartButtonTapped()
    {
        if (isShowingSolution)
        {
            isShowingSolution = false;
            ResumePhysics();
        }
        // end solution recording
        if(isRecordingSolution){
            EndRecordSolution();
        }else{
            localDB.DidRestartLevel(playerData.level_id);
        }
        SwitchToLevel(playerData.level_id);
		showInterstitialIfApplicable ();
        GameView.instance.Restart();
    }
	/// <summary>
	/// Ads appear only for players without no_ads and only after the ad-free seconds from app
	/// config have passed since the last sync. A sync at 100 s with ads_free_time 60 allows ads
	/// from 160 s on.
	/// </summary>
	public void showInterstitialIfApplicable(){
		if(
			!(instance.playerData.no_ads) && 
			Time.time > (lastSync + localDB.GetAppConfigInt("ads_free_time",0))){
				AdsManager.instance.ShowIntersitialOnRestartLevel();
		}
	}
	/// <summary>
	/// With no solution credits and the level's solution still locked, opens the shop. Otherwise it
	/// restarts the level and starts playback at section 0 with physics paused until a touch. The
	/// first unlock of a level's solution spends one credit. Assumes the level's solution has at
	/// least one section.
	/// </summary>
	public void HintButtonTapped(){
		LevelStats stats = localDB.GetLevelStats (playerData.level_id);
		if (playerData.solutions <= 0 && stats.solution_unlocked == 0) {
			UIManager.StateDidChange (GameState.shopView);
		} else {
			RestartLevel ();
			isShowingSolution = true;
			solutionSectionIndex = 0;
			solutionPlaybackIndex = 0;
			solutionDragIndex = 0;
			dragList = levelData.solution.sectionList [solutionSectionIndex].dragList;
			playbackFrames = levelData.solution.sectionList [solutionSectionIndex].playbackFrames;
			PausePhysics ();
			// update current level solution unlocked
			if(stats.solution_unlocked == 0){
				localDB.UnlockSolution(playerData.level_id);
				// unlock it
				playerData.AddSolutions (-1);
				localDB.consumeSolution (-1, playerData.solutions);
			}
            UIManager.instance.UpdateSolutions(playerData.solutions);
		}
	}
	/// <summary>
	/// Replaces the level's solution with a single empty section. dragList and playbackFrames point
	/// at that section's lists, so touches and physics frames go straight into it.
	/// </summary>
	public void BeginRecordSolution(){
		isShowingSolution = false;
		levelData.solution = new Solution ();
		solutionSectionIndex = 0;
		solutionPlaybackIndex = 0;
		solutionDragIndex = 0;
		SolutionSection section = new SolutionSection();
		dragList = section.dragList;
        playbackFrames = section.playbackFrames;
        levelData.solution.sectionList.Add (section);
		isRecordingSolution = true;

	}
	/// <summary>
	/// Saves the solution as JSON with the current solutions version, then rebuilds the level from
	/// the in-memory data.
	/// </summary>
	public void EndRecordSolution(){
		isRecordingSolution = false;
		marker.transform.position = new Vector3 (-1000f, 0f, 0f);
        localDB.UpdateSolution(levelData.level_id, JsonUtility.ToJson(levelData.solution), localDB.GetVersion("solutions"), 0);// version 0
        RestartLevel();
	}
    /// <summary>
    /// Pause and Resume are messages sent to every obstacle and ball; the flag makes repeat calls
    /// do nothing.
    /// </summary>
    public void PausePhysics()
    {
        if (physicsPaused)
        {
            return;
        }
        Debug.Log("Pause Physics");
        obstaclesParent.BroadcastMessage("Pause", SendMessageOptions.DontRequireReceiver);
        ballsParent.BroadcastMessage("Pause");
        physicsPaused = true;
    }
    public void ResumePhysics()
    {
        if (!physicsPaused)
        {
            return;
        }
        // Resuming also starts the music if it is switched on and not already playing.
        if (!musicSource.isPlaying && SettingsView.instance.musicOn)
        {
            musicSource.Play();
        }
        Debug.Log("Resume Physics");
        obstaclesParent.BroadcastMessage("Resume", SendMessageOptions.DontRequireReceiver);
        ballsParent.BroadcastMessage("Resume");
        physicsPaused = false;
    }
    /// <summary>
    /// Sets isUploading, which stays true until DidUploadLevel clears it. The coroutine sends the
    /// current levelData field.
    /// </summary>
    public void UploadLevel(LevelData levelData)
    {
        isUploading = true;
        Debug.Log("UploadLevel");
        StartCoroutine(TakeScreenshot());
    }

    private IEnumerator TakeScreenshot()
    {
        Debug.Log("TakeScreenshotA");
        // ReadPixels has to run after rendering finishes, so the capture waits for the end of the
        // frame.
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        Debug.Log("TakeScreenshotB");
        Texture2D screenImage = new Texture2D(Screen.width, Screen.height);

        screenImage.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenImage.Apply();
        // The screenshot is halved in each dimension before JPEG encoding: 1080x1920 becomes
        // 540x960.
        TextureScale.Bilinear(screenImage, (int)(0.5f * width), (int)(0.5f * height));
        byte[] photo = screenImage.EncodeToJPG(97);
        Destroy(screenImage);
        WWWForm form = new WWWForm();
        form.AddField("frameCount", Time.frameCount.ToString());
		form.AddField ("user_id", localDB.user_id);
        form.AddBinaryData("screenshot", photo, "level.jpg", "image/jpg");
        // The solution is taken off levelData so the level JSON leaves it out, put back straight
        // after serializing, and sent as its own field.
        Solution sol = levelData.solution;
        levelData.solution = new Solution();
        string json = JsonUtility.ToJson(levelData);
        levelData.solution = sol;
        form.AddField("leveldata", json);
        form.AddField("solution", JsonUtility.ToJson(sol));
        form.AddField("level_id", levelData.level_id);
        form.AddField("user_id", localDB.user_id);
        Debug.Log("TakeScreenshotC");
        RSPostServerWithoutChksum.Post2(GameGlobals.server_url + "upload_level.php", form, DidUploadLevel, true);
    }
    /// <summary>
    /// The server's level id is adopted only when the error code is 0. isUploading is cleared
    /// whatever the outcome.
    /// </summary>
    private void DidUploadLevel(SimpleJSON.JSONNode json, WWW www, WWWForm form)
    {
        int error = json["error"].AsInt;
        Debug.Log("Did upload level:" + json.ToString());
        if (error == 0)
        {
            levelData.level_id = json["level_id"].AsInt;
        }
        isUploading = false;
    }
	/// <summary>
	/// When the app regains focus, data is resynced only if lastSync is positive and more than 20
	/// seconds have passed since it.
	/// </summary>
	private void OnApplicationFocus(bool inFocus){
		if (inFocus) {
			float diff = Time.time - lastSync;
			if(lastSync > 0 && diff > 20){
				SyncAllData ();
			}
		}
	}

}

}
