/*
 * The engine's part of loading a scene: builds the objects that the Main and LevelPicker scenes
 * hold, with the public fields the scripts use wired, as the engine would deserialise them before
 * Awake. Art is blank: materials, sprites, clips and textures hold nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using DigIt;
using Stores;

public static class SceneBuilder
{
    /// <summary>
    /// Program.Setup hands this map to LayerMask.SetLayers, and the prefabs below look layers up by
    /// name. An unknown name throws KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<string, int> layers = new Dictionary<string, int> {
        { "Default", 0 }, { "UI", 5 }, { "soil", 8 }, { "ball", 9 }, { "basket", 10 }, { "basket_ball", 11 }, { "obstacle", 12 }, { "hidden", 13 }, { "star", 14 }
    };

    /// <summary>
    /// Any scene name other than LevelPicker builds Main. BeginScene and EndScene bracket all of
    /// the construction. Program calls this for the first scene and also installs it as the
    /// engine's scene loader.
    /// </summary>
    public static void Build(string scene)
    {
        EngineLoop.BeginScene();
        if (scene == "LevelPicker") {
            BuildLevelPicker();
        } else {
            BuildMain();
        }
        EngineLoop.EndScene();
    }

    /// <summary>
    /// The RectTransform is added before parenting. Passing false to SetParent keeps the new
    /// object's local position, rotation and scale as they are, instead of keeping its world
    /// placement.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, bool rect = false)
    {
        GameObject go = new GameObject(name);
        if (rect) {
            go.AddComponent<RectTransform>();
        }
        if (parent != null) {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    /// <summary>
    /// Unlike Obj, rect defaults to true here, so UI parts get a RectTransform. Audio sources and
    /// particles pass false.
    /// </summary>
    static T Add<T>(string name, Transform parent, bool rect = true) where T : Component
    {
        return Obj(name, parent, rect).AddComponent<T>();
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    static Button Btn(string name, Transform parent)
    {
        Button button = Add<Button>(name, parent);
        // The button's image is the Image on its own object.
        button.image = button.gameObject.AddComponent<Image>();
        return button;
    }

    static AudioSource Audio(string name, Transform parent)
    {
        return Add<AudioSource>(name, parent, false);
    }

    static Material Mat()
    {
        return new Material(Shader.Find("Standard"));
    }

    static Sprite Blank()
    {
        // A 1 × 1 texture with its pivot at the bottom-left corner.
        return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
    }

    static RectTransform Size(Component c, float w, float h)
    {
        // The cast throws if the object was built without a RectTransform, so only rect objects
        // may be sized. The returned RectTransform allows chained use, as in the stage picker's
        // content.
        RectTransform rt = (RectTransform)c.transform;
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    // a view: the ViewScript on NAME, its controls under NAME/Container
    static T View<T>(string name, Transform parent) where T : ViewScript
    {
        // The view fills the screen. Fade is a sibling of Container, not inside it, so it stays
        // outside the controls that the container holds.
        T view = Add<T>(name, parent);
        Size(view, Screen.width, Screen.height);
        view.container = Obj("Container", view.transform, true);
        view.fade = Add<Image>("Fade", view.transform);
        return view;
    }

    static void BuildMain()
    {
        // The holder is deactivated before anything is built under it, so every prefab and
        // template parked there is inactive in the hierarchy.
        GameObject prefabs = Obj("Prefabs");
        prefabs.SetActive(false);

        GameObject gm = Obj("Game Manager");
        GameManager gameManager = gm.AddComponent<GameManager>();
        PrefabManager prefabManager = gm.AddComponent<PrefabManager>();
        gm.AddComponent<AdsManager>();
        gm.AddComponent<LocalizationManager>();
        gm.AddComponent<RSNotificationManager>();
        gm.AddComponent<OptimizeFPS>();
        // BuildSettings gets a fixed version string.
        gm.AddComponent<BuildSettings>().version = "1.0 (1)";
        gameManager.sandLoopSource = Audio("SandLoop", gm.transform);
        // The music source made here is found again by path in BuildUI, so it must exist before
        // BuildUI runs.
        gameManager.musicSource = Audio("Music", gm.transform);
        gameManager.frameMaterial = Mat();

        GameObject camera = Obj("Main Camera");
        // The MainCamera tag is what Unity's Camera.main lookup matches.
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(20f, 27f, -60f);
        Camera cam = camera.AddComponent<Camera>();
        cam.fieldOfView = 60f;
        Obj("Directional Light").AddComponent<Light>();

        GameObject level = Obj("GameLevel");
        gameManager.gameLevel = level;
        // Soil, Obstacles and Balls are empty holders under GameLevel, which gives paths such as
        // GameLevel/Balls/Ball#0 for the host's commands.
        Obj("Soil", level.transform);
        Obj("Obstacles", level.transform);
        Obj("Balls", level.transform);
        gameManager.marker = Obj("Marker");
        gameManager.tutHand = Obj("TutorialHand");

        // The arrow's line and its start and end transforms are its own children, while the three
        // dot templates sit under the inactive Prefabs holder.
        SolutionScript solution = Obj("SolutionArrow").AddComponent<SolutionScript>();
        solution.line = Add<LineRenderer>("Line", solution.transform, false);
        solution.startTRN = Obj("Start", solution.transform).transform;
        solution.endTRN = Obj("End", solution.transform).transform;
        solution.dotPrefab = Obj("Dot", prefabs.transform).transform;
        solution.startPrefab = Obj("StartDot", prefabs.transform).transform;
        solution.endPrefab = Obj("EndDot", prefabs.transform).transform;
        gameManager.solutionArrow = solution;

        // The UI is built before the prefabs and before the background, whose rect is looked up by
        // path below.
        BuildUI(gm.transform, cam);
        prefabManager.prefabs = BuildPrefabs(prefabs.transform);

        GradientSprite gradient = Obj("Background").AddComponent<GradientSprite>();
        gradient.gameObject.AddComponent<MeshRenderer>();
        // The background takes the UI Manager's screen-sized rect, found by the path that BuildUI
        // created.
        gradient.rectTransform = (RectTransform)GameObject.Find("Game Manager/UI Manager").transform;
    }

    static void BuildUI(Transform gm, Camera cam)
    {
        // The UI Manager is a screen-sized child of Game Manager that also carries the Canvas, and
        // the camera's CameraScript points at that canvas.
        UIManager ui = Add<UIManager>("UI Manager", gm);
        Size(ui, Screen.width, Screen.height);
        Canvas canvas = ui.gameObject.AddComponent<Canvas>();
        cam.gameObject.AddComponent<CameraScript>().canvas = canvas;
        Transform t = ui.transform;
        ui.rewardContainer = Obj("Rewards", t, true).transform;
        ui.levelLabel = Label("LevelLabel", t);
        ui.infoLabel = Label("InfoLabel", t);
        ui.failedLabel = Label("FailedLabel", t);
        ui.levelButton = Btn("LevelButton", t);
        // The level editor view is a plain ViewScript with no controls under its container.
        ui.levelEditorView = View<ViewScript>("LevelEditorView", t);

        MainView main = View<MainView>("MainView", t);
        ui.mainMenu = main;
        main.buttons = new List<Button>();
        // Buttons are added in this order, so buttons[0] is PlayButton, which receives the
        // localised label below.
        foreach (string name in new[] { "PlayButton", "StagesButton", "ShopButton", "SettingsButton" }) {
            main.buttons.Add(Btn(name, main.container.transform));
        }
        main.logo_dig = Obj("LogoDig", main.container.transform, true);
        main.logo_it = Obj("LogoIt", main.container.transform, true);
        LocalizedText play = Label("Label", main.buttons[0].transform).gameObject.AddComponent<LocalizedText>();
        // The key and the English fallback are both Play.
        play.key = play.defaultEnglish = "Play";

        StageView stageView = View<StageView>("StageView", t);
        ui.stageView = stageView;
        stageView.scrollRect = Add<ScrollRect>("Scroll", stageView.container.transform);
        StagePicker2 picker = Add<StagePicker2>("StagePicker", stageView.scrollRect.transform);
        // The content is one screen wide and 1600 high, and the same RectTransform is the
        // ScrollRect's content and the picker's rTRN.
        stageView.scrollRect.content = picker.rTRN = Size(picker, Screen.width, 1600f);
        // StagePicker2 places the content and its panels by their left edges, from the view's left edge
        RectTransform scroll = Size(stageView.scrollRect, Screen.width, Screen.height);
        // With the x pivot at 0, the rect's left edge sits at the anchored x. On a 1080-wide
        // screen, -540 puts that edge at the view's left edge.
        scroll.anchoredPosition = new Vector2(-Screen.width / 2f, 0f);
        scroll.pivot = picker.rTRN.pivot = new Vector2(0f, 0.5f);
        picker.leftButton = Btn("LeftButton", stageView.container.transform);
        picker.rightButton = Btn("RightButton", stageView.container.transform);
        picker.closeButton = Btn("CloseButton", stageView.container.transform);
        // The panel template is built under the picker itself.
        picker.prefab = BuildStagePanel(picker.transform);
        stageView.stagePicker = picker;

        GameView gameView = View<GameView>("GameView", t);
        ui.gameView = gameView;
        Transform gc = gameView.container.transform;
        gameView.solutionButton = Btn("SolutionButton", gc);
        ui.solutionsLabel = Label("Solutions", gameView.solutionButton.transform);
        gameView.restartButton = Btn("RestartButton", gc);
        gameView.skipButton = Add<SkipButton>("SkipButton", gc);
        // The skip button's trn is its own RectTransform.
        gameView.skipButton.trn = (RectTransform)gameView.skipButton.transform;
        gameView.levelPlate = Add<LevelPlateScript>("LevelPlate", gc);
        gameView.levelPlate.gameObject.AddComponent<CanvasGroup>();
        gameView.levelPlate.levelLabel = Label("Label", gameView.levelPlate.transform);

        ShopView shop = View<ShopView>("ShopView", t);
        // The shop gets four pack buttons and a no-ads button, all built alike.
        shop.iapButton1 = ShopButton("Pack1", shop);
        shop.iapButton2 = ShopButton("Pack2", shop);
        shop.iapButton3 = ShopButton("Pack3", shop);
        shop.iapButton4 = ShopButton("Pack4", shop);
        shop.noAdsButton = ShopButton("NoAds", shop);

        SettingsView settings = View<SettingsView>("SettingsView", t);
        Transform sc = settings.container.transform;
        settings.musicIcon = Add<Image>("MusicIcon", sc);
        settings.soundIcon = Add<Image>("SoundIcon", sc);
        settings.vibrateIcon = Add<Image>("VibrateIcon", sc);
        settings.restoreIcon = Add<Image>("RestoreIcon", sc);
        settings.adminButton = Btn("AdminButton", sc).gameObject;
        // Each on and off icon gets its own blank sprite.
        settings.musicOnSprite = Blank(); settings.musicOffSprite = Blank();
        settings.soundOnSprite = Blank(); settings.soundOffSprite = Blank();
        settings.vibrateOnSprite = Blank(); settings.vibrateOffSprite = Blank();
        settings.musicLabel = Label("MusicLabel", sc);
        settings.soundLabel = Label("SoundLabel", sc);
        settings.vibrateLabel = Label("VibrateLabel", sc);
        settings.restoreLabel = Label("RestoreLabel", sc);
        settings.versionLabel = Label("VersionLabel", sc);
        // The mixer snapshots are created with names only.
        settings.allOnSnapshot = new AudioMixerSnapshot { name = "AllOn" };
        settings.allOffSnapshot = new AudioMixerSnapshot { name = "AllOff" };
        settings.soundOffSnapshot = new AudioMixerSnapshot { name = "SoundOff" };
        settings.musicOffSnapshot = new AudioMixerSnapshot { name = "MusicOff" };
        // This is the AudioSource named Music under Game Manager, which LevelCompleteView below
        // shares.
        settings.musicSource = GameObject.Find("Game Manager/Music").GetComponent<AudioSource>();

        LevelCompleteView complete = View<LevelCompleteView>("LevelCompleteView", t);
        ui.levelCompleteView = complete;
        Transform lc = complete.container.transform;
        complete.continueButton = Btn("ContinueButton", lc);
        Label("Text", complete.continueButton.transform, "Continue");
        complete.stageObject = Obj("Stage", lc, true);
        complete.stageTitle = Label("StageTitle", complete.stageObject.transform);
        complete.stageText = Label("StageText", complete.stageObject.transform);
        complete.stageImage = Add<Image>("StageImage", complete.stageObject.transform);
        complete.topImage = Add<Image>("TopImage", lc);
        // The particle system and audio sources are non-rect objects inside the UI container.
        complete.levelParty = Add<ParticleSystem>("LevelParty", lc, false);
        complete.audioSource = Audio("WinSound", lc);
        complete.musicSource = settings.musicSource;
        complete.confettiSource = Audio("Confetti", lc);
        LevelRatingRequest rating = Add<LevelRatingRequest>("LevelRating", lc);
        // Five star buttons are children of the rating object, with two blank sprites for its
        // images.
        rating.star1 = Btn("Star1", rating.transform);
        rating.star2 = Btn("Star2", rating.transform);
        rating.star3 = Btn("Star3", rating.transform);
        rating.star4 = Btn("Star4", rating.transform);
        rating.star5 = Btn("Star5", rating.transform);
        rating.image0 = Blank();
        rating.image1 = Blank();
        complete.levelRatingRequest = rating;

        AlertView alert = View<AlertView>("AlertView", t);
        Transform ac = alert.container.transform;
        alert.title = Label("Title", ac);
        alert.body = Label("Body", ac);
        // OK and Cancel each get a Text child that holds their caption.
        alert.okButton = Btn("OKButton", ac);
        alert.okButtonText = Label("Text", alert.okButton.transform);
        alert.cancelButton = Btn("CancelButton", ac);
        alert.cancelButtonText = Label("Text", alert.cancelButton.transform);

        GDPRView gdpr = View<GDPRView>("GDPRView", t);
        // The GDPR view gets only a decline button, stored as its GameObject.
        gdpr.declineButton = Btn("DeclineButton", gdpr.container.transform).gameObject;
    }

    static IAPButton ShopButton(string name, ShopView shop)
    {
        // The IAPButton and a Button share one object, which also holds the labels and a spinner
        // child.
        IAPButton button = Add<IAPButton>(name, shop.container.transform);
        button.gameObject.AddComponent<Button>();
        button.amountlabel = Label("Amount", button.transform);
        button.pricelabel = Label("Price", button.transform);
        button.spinner = Obj("Spinner", button.transform, true);
        return button;
    }

    // the stage panel that StagePicker2 clones once per stage, with the level cell it clones per level
    static GameObject BuildStagePanel(Transform parent)
    {
        StageScript stage = Add<StageScript>("StagePanel", parent);
        // The template is hidden as soon as it is made, so the template itself never shows.
        stage.gameObject.SetActive(false);
        // The panel is 900 × 1500, and its left-edge pivot matches the content's pivot set in
        // BuildUI.
        stage.rTRN = Size(stage, 900f, 1500f);
        stage.rTRN.pivot = new Vector2(0f, 0.5f);
        Transform st = stage.transform;
        stage.stageTitle = Label("Title", st);
        stage.stageBody = Label("Body", st);
        stage.titleLabel = Label("TitleLabel", st);
        stage.stageLabel = Label("StageLabel", st);
        stage.starLabel = Label("StarLabel", st);
        stage.illustration = Add<Image>("Illustration", st);
        stage.background = Add<Image>("Background", st);
        stage.lockImage = Add<Image>("Lock", st);
        // The panel's container is its own transform.
        stage.container = st;
        stage.nextLevelButton = Btn("NextLevelButton", st).gameObject;
        stage.levelGrid = Obj("LevelGrid", st, true);

        // The cell template sits under LevelGrid, with one colour for each cell status and blank
        // sprites for its icons.
        LevelCellScript cell = Add<LevelCellScript>("LevelCell", stage.levelGrid.transform);
        cell.buttonImage = cell.gameObject.AddComponent<Image>();
        cell.levelLabel = Label("Label", cell.transform);
        cell.statusImage = Add<Image>("Status", cell.transform);
        cell.currentImage = Add<Image>("Current", cell.transform);
        cell.lockSprite = Blank(); cell.playSprite = Blank(); cell.checkSprite = Blank(); cell.starSprite = Blank();
        cell.normalColor = Color.white;
        cell.solvedColor = Color.green;
        cell.skippedColor = Color.yellow;
        cell.lockedColor = Color.gray;
        cell.currentColor = Color.cyan;
        // The cell is hidden only after all of its parts are set.
        cell.gameObject.SetActive(false);
        stage.levelCellPrefab = cell.gameObject;

        // This party's particle template goes under a separate Particles child of the panel, not
        // under the party.
        stage.party = StarParty("Party", st, Obj("Particles", st, true).transform);
        return stage.gameObject;
    }

    static StarParty StarParty(string name, Transform parent, Transform particles = null)
    {
        StarParty party = Add<StarParty>(name, parent);
        // rectTRN and partyTRN are the same 200 × 200 RectTransform.
        party.rectTRN = party.partyTRN = Size(party, 200f, 200f);
        // The particle template is parked inactive, under the given holder or else under the party
        // itself.
        StarParticle particle = Add<StarParticle>("Particle", particles ?? party.transform);
        particle.rectTRN = (RectTransform)particle.transform;
        particle.star = Obj("Star", particle.transform, true).transform;
        particle.tail = Obj("Tail", particle.transform, true).transform;
        particle.gameObject.SetActive(false);
        party.particlePrefab = particle.transform;
        return party;
    }

    static GameObject Prefab(string name, Transform holder, int layer = 0)
    {
        GameObject go = Obj(name, holder);
        // The layer defaults to 0, which is Default in the layers map.
        go.layer = layer;
        return go;
    }

    static MeshRenderer Mesh(GameObject go, int materials = 1)
    {
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        // Each slot gets its own new material, one by default. The bomb asks for two.
        Material[] list = new Material[materials];
        for (int i = 0; i < materials; i++) {
            list[i] = Mat();
        }
        renderer.materials = list;
        return renderer;
    }

    static T Obstacle<T>(string name, Transform holder, List<GameObject> list) where T : ObstacleScript
    {
        // The object is put on the obstacle layer and appended to the list before its script is
        // added, so the list follows the order of the calls.
        GameObject go = Prefab(name, holder, layers["obstacle"]);
        list.Add(go);
        return go.AddComponent<T>();
    }

    static List<GameObject> BuildPrefabs(Transform holder)
    {
        // The list ends with 19 entries in the order they are built: Poly, Ball, Basket, the seven
        // plain obstacles, Trapdoor, Bomb, HeavyButton, the two logos, Splitter, Explosion,
        // BombParty and GoalParty.
        List<GameObject> list = new List<GameObject>();

        GameObject poly = Prefab("Poly", holder, layers["soil"]);
        poly.AddComponent<MeshFilter>();
        Mesh(poly);
        poly.AddComponent<PolygonCollider2D>();
        poly.AddComponent<Poly>();
        list.Add(poly);

        GameObject ballObject = Prefab("Ball", holder, layers["ball"]);
        ballObject.AddComponent<Rigidbody2D>();
        // The ball's collider has radius 1.
        ballObject.AddComponent<CircleCollider2D>().radius = 1f;
        BallScript ball = ballObject.AddComponent<BallScript>();
        ball.materialGreen = Mat();
        ball.materialYellow = Mat();
        ball.materialBlue = Mat();
        ball.scaleObject = Obj("Scale", ballObject.transform).transform;
        ball.rotateObject = Obj("Rotate", ball.scaleObject).transform;
        ball.renderer = Mesh(ball.rotateObject.gameObject);
        ball.shineObject = Obj("Shine", ball.scaleObject).transform;
        ball.shine = Mesh(ball.shineObject.gameObject);
        ball.rollSource = Audio("Roll", ballObject.transform);
        ball.audioSource = Audio("Hit", ballObject.transform);
        // All four clip fields share one array that holds a single empty clip.
        ball.sandClips = ball.woodClips = ball.wallClips = ball.ballClips = new[] { new AudioClip() };
        list.Add(ballObject);

        GameObject basketObject = Prefab("Basket", holder, layers["basket"]);
        // The Inside child has its own mesh, while basket.rend is the basket's own renderer.
        Mesh(Obj("Inside", basketObject.transform));
        BasketScript basket = basketObject.AddComponent<BasketScript>();
        basket.rend = Mesh(basketObject);
        list.Add(basketObject);

        // These obstacles get a mesh and a box collider but no body.
        foreach (string name in new[] { "Wall", "Board", "Peg", "CutHole", "Star" }) {
            GameObject go = Obstacle<ObstacleScript>(name, holder, list).gameObject;
            Mesh(go);
            go.AddComponent<BoxCollider2D>();
        }
        // Box and IronBall also get a Rigidbody2D.
        foreach (string name in new[] { "Box", "IronBall" }) {
            GameObject go = Obstacle<ObstacleScript>(name, holder, list).gameObject;
            Mesh(go);
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<BoxCollider2D>();
        }

        // The trapdoor root holds only its script. The door child carries the mesh, body, box
        // collider and hinge.
        TrapDoorScript trapdoor = Obstacle<TrapDoorScript>("Trapdoor", holder, list);
        trapdoor.door = Obj("Door", trapdoor.transform);
        Mesh(trapdoor.door);
        trapdoor.door.AddComponent<Rigidbody2D>();
        trapdoor.door.AddComponent<BoxCollider2D>();
        trapdoor.door.AddComponent<HingeJoint2D>();

        GameObject bombObject = Obstacle<ObstacleScript>("Bomb", holder, list).gameObject;
        bombObject.AddComponent<Rigidbody2D>();
        // The bomb's collider has radius 1.5, and its renderer has two material slots.
        bombObject.AddComponent<CircleCollider2D>().radius = 1.5f;
        BombScript bomb = bombObject.AddComponent<BombScript>();
        bomb.audioSource = Audio("Sound", bombObject.transform);
        bomb.bombClips = new AudioClip[] { new AudioClip() };
        bomb.renderer = Mesh(bombObject, 2);

        HeavyButtonScript heavy = Obstacle<HeavyButtonScript>("HeavyButton", holder, list);
        heavy.leftCylinder = Obj("Left", heavy.transform);
        heavy.rightCylinder = Obj("Right", heavy.transform);
        heavy.midCube = Obj("Mid", heavy.transform);
        // The three parts of the heavy button get meshes but no colliders.
        Mesh(heavy.leftCylinder); Mesh(heavy.rightCylinder); Mesh(heavy.midCube);

        // the logos' outlines, cut out of the soil: blank placeholders, a box each
        Obstacle<LogoDigScript>("Logo_dig", holder, list).gameObject.AddComponent<PolygonCollider2D>().points =
            new[] { new Vector2(-6f, -3f), new Vector2(6f, -3f), new Vector2(6f, 3f), new Vector2(-6f, 3f) };
        // Logo_it is an 8 × 6 box, where Logo_dig is 12 × 6.
        Obstacle<LogoItScript>("Logo_it", holder, list).gameObject.AddComponent<PolygonCollider2D>().points =
            new[] { new Vector2(-4f, -3f), new Vector2(4f, -3f), new Vector2(4f, 3f), new Vector2(-4f, 3f) };

        // The splitter stays on the Default layer and joins the list directly rather than through
        // Obstacle. Its part template has empty clip arrays.
        SplitterScript splitter = Prefab("Splitter", holder).AddComponent<SplitterScript>();
        SplitterPart part = Obj("Part", splitter.transform).AddComponent<SplitterPart>();
        part.renderer = Mesh(part.gameObject);
        part.audioSource = part.gameObject.AddComponent<AudioSource>();
        part.sandClips = part.woodClips = part.wallClips = new AudioClip[0];
        splitter.prefab = part;
        list.Add(splitter.gameObject);

        // Add gives the explosion a RectTransform, and it carries an Image like a UI element.
        Explosion explosion = Add<Explosion>("Explosion", holder);
        explosion.image = explosion.gameObject.AddComponent<Image>();
        list.Add(explosion.gameObject);

        foreach (string name in new[] { "BombParty", "GoalParty" }) {
            StarParty party = StarParty(name, holder);
            // Both party prefabs move and play when they are enabled.
            party.moveOnEnable = party.playOnEnable = true;
            list.Add(party.gameObject);
        }
        return list;
    }

    static void BuildLevelPicker()
    {
        // The LevelPicker scene is a root canvas of screen size holding the picker, a slider
        // limited to 1 through 20, two labels and two buttons.
        Canvas canvas = Add<Canvas>("Canvas", null);
        Size(canvas, Screen.width, Screen.height);
        LevelPicker picker = Add<LevelPicker>("LevelPicker", canvas.transform);
        picker.slider = Add<Slider>("Slider", picker.transform);
        picker.slider.minValue = 1;
        picker.slider.maxValue = 20;
        picker.label = Label("Label", picker.transform);
        picker.versionLabel = Label("VersionLabel", picker.transform);
        Btn("PlayButton", picker.transform);
        Btn("VideoButton", picker.transform);
    }
}
