using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scenes Menu, Game and StageEditor in code, as their scene files would lay them out;
/// plain placeholders stand where the art would be.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Sizes StageManager.stageFrames and GameController's messageList and hintList, so index i
    /// belongs to stage i + 1.
    /// </summary>
    public const int StageTotal = 18;

    /// <summary>
    /// Every stage lies here, away from the build room at the world origin.
    /// </summary>
    public static readonly Vector3 StageCentre = new Vector3(100f, 0f, 0f);

    /// <summary>
    /// A later Register under the same name replaces the builder, since SceneManager stores
    /// builders by name in a dictionary.
    /// </summary>
    public static void Register()
    {
        UnityEngine.SceneManagement.SceneManager.Register("Menu", BuildMenu);
        UnityEngine.SceneManagement.SceneManager.Register("Game", BuildGame);
        UnityEngine.SceneManagement.SceneManager.Register("StageEditor", BuildStageEditor);
    }

    /// <summary>
    /// The position is set after SetParent, so it is the object's world position rather than an
    /// offset from the parent.
    /// </summary>
    static GameObject Make(string name, Vector3 position, Transform parent = null, string tag = "Untagged")
    {
        var go = new GameObject(name);
        go.tag = tag;
        if (parent != null)
        {
            go.transform.SetParent(parent);
        }
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// Every prefab is built at the origin with no parent. Once marked, it and its children never
    /// run, and only Instantiate copies of it come alive.
    /// </summary>
    static GameObject Prefab(string name, string tag = "Untagged")
    {
        return Engine.MakePrefab(Make(name, Vector3.zero, null, tag));
    }

    /// <summary>
    /// Returns the RectTransform itself, which is why Goal can cast this Transform to RectTransform
    /// without failing.
    /// </summary>
    static Transform Canvas()
    {
        return Make("Canvas", Vector3.zero).AddComponent<RectTransform>();
    }

    /// <summary>
    /// A UI object at the centre of the screen.
    /// </summary>
    static GameObject Ui(string name, Transform parent, bool active)
    {
        var go = Make(name, new Vector3(640f, 360f, 0f), parent);
        go.AddComponent<RectTransform>();
        // Deactivating here wakes nothing, because the builder is still running. An object left
        // inactive also skips Awake when the scene loads.
        go.SetActive(active);
        return go;
    }

    static Text Label(string name, Transform parent, string text, bool active = true)
    {
        var go = Ui(name, parent, active);
        var label = go.AddComponent<Text>();
        label.text = text;
        return label;
    }

    static ScalingFade Panel(string name, Transform parent, bool fadeInOnAwake = false, bool active = true)
    {
        var go = Ui(name, parent, active);
        var fade = go.AddComponent<ScalingFade>();
        fade.fadeSec = 0.2f;
        fade.verticalFade = fade.horizontalFade = true;
        // Only StagePanel and ReadyPopup pass true; every other panel keeps the default of false.
        fade.fadeInOnAwake = fadeInOnAwake;
        return fade;
    }

    /// <summary>
    /// The one black full-screen AlphaFade, handed to MenuManager or GameController as fadeImage.
    /// </summary>
    static AlphaFade FadeImage(Transform canvas)
    {
        var go = Make("FadeImage", new Vector3(640f, 360f, 0f), canvas);
        go.AddComponent<Image>().color = Color.black;
        var fade = go.AddComponent<AlphaFade>();
        fade.fadeSec = 0.3f;
        fade.fadeOnAwake = true;
        fade.disableAlphaZero = true;
        return fade;
    }

    static MessageSender Sender(string name, Transform parent, params GameObject[] receivers)
    {
        var sender = Make(name, Vector3.zero, parent).AddComponent<MessageSender>();
        sender.receiver = receivers;
        return sender;
    }

    /// <summary>
    /// The MainCamera tag is what lets Camera.main find this camera, and the host uses Camera.main
    /// for mouse positions and screen dumps. CursorCamera has no tag, so it is never taken for the
    /// main camera.
    /// </summary>
    static Camera MainCamera(Vector3 position, float fieldOfView)
    {
        var cam = Make("Main Camera", position, null, "MainCamera").AddComponent<Camera>();
        cam.fieldOfView = fieldOfView;
        cam.gameObject.AddComponent<CameraShake>();
        return cam;
    }

    static GameObject Effect(string name, float duration, string tag = "Untagged")
    {
        var go = Prefab(name, tag);
        go.AddComponent<ParticleSystem>().duration = duration;
        go.AddComponent<AutoDestroyEffect>();
        return go;
    }

    /// <summary>
    /// The layer is 0 unless given. Water in Menu uses 4, and the Game triggers use
    /// Physics.IgnoreRaycastLayer.
    /// </summary>
    static BoxCollider Box(GameObject go, Vector3 size, bool trigger, int layer = 0)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        go.layer = layer;
        return box;
    }

    // Menu

    static void BuildMenu()
    {
        // MenuManager.targetPosList starts at this position; its second entry is 40 units lower,
        // level with the crate rows at y -37 and -43 from CratePosition.
        var cam = MainCamera(new Vector3(0f, 0f, -20f), 60f);
        Transform canvas = Canvas();
        AlphaFade fade = FadeImage(canvas);

        var logo = Make("TitleLogo", Vector3.zero, canvas);
        var parts = new GameObject[5];
        for (int i = 0; i < parts.Length; i++)
        {
            // The five parts sit 120 apart on a row at y 500. For example, i = 4 gives x = 400 +
            // 480 = 880.
            parts[i] = Make("TitleLogo_" + i, new Vector3(400f + 120f * i, 500f, 0f), logo.transform);
            parts[i].AddComponent<RectTransform>();
            var fadePart = parts[i].AddComponent<ScalingFade>();
            fadePart.fadeSec = 0.2f;
            fadePart.verticalFade = fadePart.horizontalFade = true;
            Scaling(parts[i]);
        }
        var ball = Make("TitleLogoBall", new Vector3(640f, 380f, 0f), logo.transform);
        ball.AddComponent<RectTransform>();
        Scaling(ball);

        var selectLabel = Label("StageSelectLabel", canvas, "", false).gameObject;
        var clickLabel = Label("ClickLabel", canvas, "CLICK", false).gameObject;

        var holders = new[] { Make("OutCourse", Vector3.zero), Make("InCourse", Vector3.zero) };
        var crates = new WoodCrate[20];
        for (int i = 0; i < crates.Length; i++)
        {
            int j = i % 10;
            // Integer division i / 10 sends crates 1 to 10 to OutCourse and 11 to 20 to InCourse;
            // "d2" names them WoodCrate_01 to WoodCrate_20.
            var go = Make("WoodCrate_" + (i + 1).ToString("d2"), Vector3.zero, holders[i / 10].transform, "WoodCrate");
            go.AddComponent<Rigidbody>();
            Box(go, new Vector3(2f, 2f, 2f), false);
            crates[i] = go.AddComponent<WoodCrate>();
            crates[i].stageNum = i + 1;
            crates[i].initAccel = 3f;
            crates[i].maxTorque = 1f;
            crates[i].startPos = CratePosition(i + 1);
        }
        // The holders are turned off only after their crates exist. At load the whole crate tree
        // stays asleep until a holder is activated.
        holders[0].SetActive(false);
        holders[1].SetActive(false);

        var water = Make("Water", new Vector3(0f, -5f, 0f), null, "Water");
        Box(water, new Vector3(60f, 30f, 10f), true, 4);

        var balls = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            balls[i] = Prefab("Ball_" + i);
            balls[i].AddComponent<Rigidbody>();
            Box(balls[i], Vector3.one, false);
            balls[i].AddComponent<PlayerParts>();
        }

        var explosion = Effect("Explosion", 1f, "Explosion");
        Box(explosion, new Vector3(6f, 6f, 6f), true);

        // The fields set below are all in place before MenuManager's Awake, because activation
        // waits for the builder to return.
        var menu = Make("MenuManager", Vector3.zero).AddComponent<MenuManager>();
        menu.titleLogoHolder = logo;
        menu.stageSelectLabel = selectLabel;
        menu.selectBlockHolder = holders;
        menu.water = water;
        menu.ballPrefab = balls;
        // Two spawn points mirrored about x = 0, one for each ball prefab slot.
        menu.genPosList = new[] { Make("BallPoint_0", new Vector3(-6f, 6f, 0f)).transform, Make("BallPoint_1", new Vector3(6f, 6f, 0f)).transform };
        menu.clickLabel = clickLabel;
        menu.titleLogoObj = parts;
        menu.titleLogoBall = ball;
        menu.explosionEffect = explosion;
        menu.sceneChangeDelay = 0.2f;
        menu.explosionPower = 10f;
        menu.readySec = 1f;
        menu.targetPosList = new[] { cam.transform.position, new Vector3(0f, -40f, -20f) };
        menu.woodCrateList = crates;
        menu.fadeImage = fade;
    }

    /// <summary>
    /// Where crate N starts: each course's ten crates in two rows of five before the select camera.
    /// </summary>
    public static Vector3 CratePosition(int crate)
    {
        // Stages 1 to 10 and 11 to 20 share the same slots. Crate 14 gives j = 3, so x = -10 + 15
        // = 5 and y = -37. Crate 7 gives j = 6, so x = -10 + 5 = -5 and y = -37 - 6 = -43. Crate 0
        // gives j = -1, because C# remainder keeps the sign, so x = -15 and y = -37.
        int j = (crate - 1) % 10;
        return new Vector3(-10f + 5f * (j % 5), -37f - 6f * (j / 5), 0f);
    }

    /// <summary>
    /// Shared by the logo parts, the logo ball and the three part buttons.
    /// </summary>
    static ScalingImage Scaling(GameObject go)
    {
        var scaling = go.AddComponent<ScalingImage>();
        scaling.scalingSize = 0.05f;
        scaling.scalingSecond = 2f;
        scaling.vertical = scaling.horizontal = true;
        return scaling;
    }

    // Game and stage pieces

    static GameObject Frame(int stage, Vector3 position)
    {
        // Names run StageFrame_01 to StageFrame_18. The Water child sits at the frame's own
        // position as a 40 by 40 trigger.
        var frame = Make("StageFrame_" + stage.ToString("d2"), position, null, "StageFrame");
        var water = Make("Water", position, frame.transform, "Water");
        Box(water, new Vector3(40f, 40f, 10f), true, Physics.IgnoreRaycastLayer);
        return frame;
    }

    /// <summary>
    /// In Game it is a prefab with a unit box. In StageEditor it is a live 6 by 8 area.
    /// </summary>
    static GameObject Stream(Vector3 position, Vector3 size, Material material)
    {
        var go = Make("StreamArea", position, null, "StreamArea");
        Box(go, size, true, Physics.IgnoreRaycastLayer);
        var stream = go.AddComponent<StreamArea>();
        stream.particleCount = 8;
        stream.windPower = 20f;
        stream.streamMinSpeed = 2f;
        stream.streamMaxSpeed = 4f;
        stream.streamLength = 4f;
        stream.streamWidth = 0.2f;
        stream.material = material;
        return go;
    }

    static GameObject StartPoint(Vector3 position)
    {
        var go = Make("GeneratePoint", position, null, "GeneratePoint");
        Box(go, new Vector3(3f, 3f, 1f), false);
        return go;
    }

    /// <summary>
    /// label.canvas is a cast, so a canvas that is not a RectTransform would throw; the objects
    /// from Canvas() always qualify.
    /// </summary>
    static GameObject Goal(Vector3 position, Transform canvas)
    {
        var go = Make("Goal", position, null, "Finish");
        Box(go, new Vector3(8f, 4f, 4f), true, Physics.IgnoreRaycastLayer);
        var label = go.AddComponent<FollowLabel>();
        label.canvas = (RectTransform)canvas;
        label.objectName = "GoalLabel";
        label.labelText = "GOAL";
        label.fontSize = 24;
        label.font = new Font();
        return go;
    }

    /// <summary>
    /// Core, Body, Jet and Float all start from this prefab, so each part has a Rigidbody, a unit
    /// box, a joint and an ObjectFade.
    /// </summary>
    static GameObject Block(string name)
    {
        var go = Prefab(name, "Player");
        go.AddComponent<Rigidbody>();
        Box(go, Vector3.one, false);
        go.AddComponent<ConfigurableJoint>();
        var fade = go.AddComponent<ObjectFade>();
        fade.fadeSec = 0.2f;
        fade.fadeOnAwake = true;
        fade.autoDestroy = true;
        return go;
    }

    static void BuildGame()
    {
        var cam = MainCamera(new Vector3(0f, 0f, -50f), 60f);
        var follow = cam.gameObject.AddComponent<CameraFollow>();
        follow.speed = 5f;
        var control = cam.gameObject.AddComponent<CameraController>();
        // The camera starts at fieldOfView 60, the upper limit of the range set here.
        control.upperLimitView = 60f;
        control.lowerLomitView = 5f;
        control.scroolSpeed = 100f;

        Transform canvas = Canvas();
        AlphaFade fade = FadeImage(canvas);

        var partsPanel = Panel("PartsPanel", canvas);
        var buttonPanel = Panel("ButtonPanel", canvas);
        var playPanel = Panel("PlayPanel", canvas);
        var createRoomUI = Sender("CreateRoomUI", canvas, partsPanel.gameObject, buttonPanel.gameObject);
        var gameUI = Sender("GameUI", canvas, playPanel.gameObject);
        // Built inactive, so ClearPanel and its CLEAR! label do not wake when the scene loads.
        var clearPanel = Panel("ClearPanel", canvas, false, false);
        Label("ClearLabel", clearPanel.transform, "CLEAR!");
        var stagePanel = Panel("StagePanel", canvas, true);
        var messagePanel = Panel("MessagePanel", canvas);
        var hintPanel = Panel("HintPanel", canvas);
        var helpPanel = Panel("HelpPanel", canvas);
        // In this scene the help pages are strings, shown on the Text of the HelpPage object
        // itself.
        var slide = Label("HelpPage", helpPanel.transform, "").gameObject.AddComponent<ImageSlide>();
        slide.dispSprite = new[] { "Build a craft around the core.", "Jets push toward the block they face.", "Floats rise in the water." };
        slide.screenImage = slide.GetComponent<Text>();
        slide.pageLabel = Label("HelpPageLabel", helpPanel.transform, "");

        var buttons = new RectTransform[3];
        var counts = new Text[3];
        string[] typeNames = { "Body", "Jet", "Float" };
        // Index order is Body, Jet, Float. The same order holds for partsButton, remainCountLabel,
        // partsPrefabs and guidePrefabs. Buttons step down 80 from y 600, to 520 and then 440.
        for (int i = 0; i < 3; i++)
        {
            buttons[i] = Make(typeNames[i] + "Button", new Vector3(100f, 600f - 80f * i, 0f), partsPanel.transform).AddComponent<RectTransform>();
            Scaling(buttons[i].gameObject);
            counts[i] = Label(typeNames[i] + "Count", buttons[i], "0");
            var flash = counts[i].gameObject.AddComponent<ImegeFlash>();
            flash.flashScale = 0.5f;
            flash.flashSec = 0.2f;
            flash.vert = flash.horiz = true;
        }

        var guideMaterial = new Material { name = "Guide" };
        var streamMaterial = new Material { name = "Stream" };
        var setEffect = Effect("SetEffect", 0.5f);
        var deleteEffect = Effect("DeleteEffect", 0.5f);
        var rotateEffects = new[] { Effect("RotateEffectLeft", 0.3f), Effect("RotateEffectRight", 0.3f) };

        // Core stays out of partsPrefabs and reaches GameController only as corePrefab.
        var core = Block("Core").AddComponent<Core>();
        core.goalEffectPrefab = Effect("GoalEffect", 1f);
        core.effectSize = 1f;
        var body = Block("Body");
        body.AddComponent<PlayerParts>();
        var jet = Block("Jet").AddComponent<Jet>();
        jet.power = new Vector3(30f, 0f, 0f);
        // Fire is a child inside the Jet prefab. When a jet is copied, CopyFields remaps
        // references into the copied tree, so each copy's fireParticlePrefab points at its own
        // Fire rather than at the prefab's.
        jet.fireParticlePrefab = Make("Fire", new Vector3(-0.7f, 0f, 0f), jet.transform);
        jet.fireParticlePrefab.AddComponent<ParticleSystem>().loop = true;
        var floatBlock = Block("Float").AddComponent<Float>();
        floatBlock.bouyancy = 20f;

        var guides = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            guides[i] = Prefab("Guide" + typeNames[i]);
            guides[i].AddComponent<MeshFilter>();
            guides[i].AddComponent<MeshRenderer>().material = guideMaterial;
        }
        // Mirrors the Fire child, so the Jet guide shows fire at the same offset as the real jet.
        Make("GuideFire", new Vector3(-0.7f, 0f, 0f), guides[1].transform).AddComponent<ParticleSystem>().loop = true;

        var stageMgr = Make("StageManager", Vector3.zero).AddComponent<StageManager>();
        stageMgr.stageFrames = new GameObject[StageTotal];
        for (int i = 0; i < StageTotal; i++)
        {
            // All 18 frames are prefabs at the origin, and frame i + 1 sits at index i. Their
            // Water children become part of each prefab and never run on their own.
            stageMgr.stageFrames[i] = Engine.MakePrefab(Frame(i + 1, Vector3.zero));
        }
        stageMgr.streamPrefab = Engine.MakePrefab(Stream(Vector3.zero, Vector3.one, streamMaterial));
        stageMgr.goalPrefab = Engine.MakePrefab(Goal(Vector3.zero, canvas));
        stageMgr.generatePointPrefab = Engine.MakePrefab(StartPoint(Vector3.zero));

        var subCamera = Make("CursorCamera", new Vector3(500f, 500f, -10f)).AddComponent<Camera>();
        subCamera.orthographic = true;
        Make("Cursor", Vector3.zero).AddComponent<FollowMouse>().subCamera = subCamera;

        // ReadyPopup fades in on awake and carries an AutoDestroyImage with a 2 s lifetime.
        var popup = Panel("ReadyPopup", canvas, true);
        popup.gameObject.AddComponent<Text>().text = "BUILD YOUR CRAFT";
        popup.gameObject.AddComponent<AutoDestroyImage>().lifeTime = 2f;

        var gc = Make("GameController", Vector3.zero).AddComponent<GameController>();
        gc.corePrefab = core.gameObject;
        gc.partsPrefabs = new[] { body, jet.gameObject, floatBlock.gameObject };
        gc.guidePrefabs = guides;
        gc.createRoomUI = createRoomUI.gameObject;
        gc.gameUI = gameUI.gameObject;
        gc.clearPanel = clearPanel.gameObject;
        gc.stagePanel = stagePanel.gameObject;
        gc.messagePanel = messagePanel.gameObject;
        gc.hintPanel = hintPanel.gameObject;
        gc.messageList = new string[StageTotal];
        gc.hintList = new string[StageTotal];
        for (int i = 0; i < StageTotal; i++)
        {
            // Stages 1, 4, 7, 10, 13 and 16 get a message; for example, i = 3 gives "Hole 4: reach
            // the goal.". Odd-numbered stages get the hint. Every other entry is empty.
            gc.messageList[i] = i % 3 == 0 ? "Hole " + (i + 1) + ": reach the goal." : string.Empty;
            gc.hintList[i] = i % 2 == 0 ? "Hint: a jet under the core lifts it." : string.Empty;
        }
        gc.messageLabel = Label("MessageLabel", messagePanel.transform, "");
        gc.hintLabel = Label("HintLabel", hintPanel.transform, "");
        gc.stageLabel = Label("StageLabel", stagePanel.transform, "");
        gc.cc = control;
        gc.fadeImage = fade;
        gc.partsButton = buttons;
        gc.remainCountLabel = counts;
        gc.selectButtonLeftDiff = 20f;
        // This is the same Material instance the guide prefabs render with.
        gc.guideBlockMaterial = guideMaterial;
        gc.upperLimitWidth = 10;
        gc.upperLimitHeight = 10;
        gc.settableColor = new Color(0f, 1f, 0f, 0.5f);
        gc.unsettableColor = new Color(1f, 0f, 0f, 0.5f);
        gc.stageMgr = stageMgr;
        gc.cameraFollow = follow;
        gc.loadStage = true;
        gc.setEffectPrefab = setEffect;
        gc.rotateEffectPrefab = rotateEffects;
        gc.deleteEffectPrefab = deleteEffect;
        gc.golfMaterial = new Material { name = "Ball" };
        gc.colorballColorList = new[] { new Color(1f, 0.5f, 0.5f), new Color(0.5f, 0.5f, 1f) };
        gc.helpPanel = helpPanel.gameObject;
    }

    // Stage editor

    static void BuildStageEditor()
    {
        // Nothing here is a prefab, so every piece runs at load. At distance 150, a 12 degree
        // field of view shows a height of 2 × 150 × tan 6°, about 31.5 units, which is less than
        // the frame's 40 unit Water box.
        MainCamera(StageCentre + new Vector3(0f, 0f, -150f), 12f);
        Stream(StageCentre + new Vector3(0f, -2f, 0f), new Vector3(6f, 8f, 0f), new Material());
        Frame(1, StageCentre);
        StartPoint(StageCentre + new Vector3(0f, -10f, 0f));
        // Goal gets a fresh Canvas root, since this scene builds no other UI.
        Goal(StageCentre + new Vector3(0f, 10f, 0f), Canvas());
        var writer = Make("StageDataWriter", Vector3.zero).AddComponent<StageDataWriter>();
        // StageDataWriter is set up for stage 1 with counts of 3 Body, 2 Jet and 1 Float.
        writer.stageNum = 1;
        writer.bodyCount = 3;
        writer.jetCount = 2;
        writer.floatCount = 1;
    }
}
