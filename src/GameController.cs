/*
 * Runs one stage: a camera flyover from the goal back to the launch point, an editor where the
 * player places Body, Jet and Float blocks on a grid around a core, and a play mode that launches
 * a copy of the built craft. Awake reads the stage number from PlayerPrefs, builds the grid, core
 * and guide blocks, and loads per-type limits. It then starts the flyover. Update branches on
 * viewFlag first, then createFlag, to run the flyover, editing, or waiting for a click on the
 * generate point. UI buttons fade the screen and use Invoke with a 0.5 second delay, so ToInit,
 * ToGame, Restart or ToRoom switches modes once the fade has covered the screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class GameController : MonoBehaviour {

    /// <summary>
    /// Placement direction for jets, cycled by the mouse wheel. The order is counterclockwise in 90
    /// degree steps, and each value indexes a row of target. dirCnt is the count used in the modulo
    /// arithmetic.
    /// </summary>
    private enum Dir
    {
        Right,
        Up,
        Left,
        Down,
        dirCnt
    };

    public int stageNum;

    public GameObject corePrefab;
    public GameObject[] partsPrefabs;
    public GameObject[] guidePrefabs;

    public GameObject createRoomUI;
    public GameObject gameUI;
    public GameObject clearPanel;
    public GameObject stagePanel;
    public GameObject messagePanel;
    public GameObject hintPanel;

    public string[] messageList;
    public string[] hintList;

    public Text messageLabel;
    public Text hintLabel;

    public CameraController cc;
    public AlphaFade fadeImage;

    public RectTransform[] partsButton;
    public Text[] remainCountLabel;
    public float selectButtonLeftDiff;

    public Transform generatePoint;

    public Material guideBlockMaterial;

    public int upperLimitWidth;
    public int upperLimitHeight;
    public Color settableColor;
    public Color unsettableColor;

    public StageManager stageMgr;
    public CameraFollow cameraFollow;

    public bool loadStage;

    public Text stageLabel;

    /// <summary>
    /// Grid offset (dx, dy) for each Dir: Right is (1, 0), Up (0, 1), Left (-1, 0), Down (0, -1).
    /// It is passed to Constitution with a jet, so the jet's facing is part of both the placement
    /// check and the stored block.
    /// </summary>
    int[,] target = new int[,] { { 1, 0 }, { 0, 1 }, { -1, 0 }, { 0, -1 } };

    GameObject guideBlockHolder;
    /// <summary>
    /// One guide per block type, indexed by the type's value; SetGuideBlock shows only the one for
    /// the selected type.
    /// </summary>
    GameObject[] guideBlocks;

    GameObject blockHolder;
    GameObject cloneObject;
    GameObject coreBlock;

    Constitution blocksData;
    Constitution.BlockType selectingBlockType;

    /// <summary>
    /// limitCount holds the stage's allowance and remainCount what is left. ResetBlockCount copies
    /// the first into the second, placing a block decrements remainCount, and AddBlock increments
    /// it.
    /// </summary>
    int[] limitCount;
    int[] remainCount;
    /// <summary>
    /// True while editing the craft and false in play mode; Update and Clear branch on it.
    /// </summary>
    bool createFlag;
    /// <summary>
    /// Cleared on each placement and set again 0.1 seconds later by BlockSettable, so holding the
    /// button places at most one block per interval.
    /// </summary>
    bool blockSettable;

    /// <summary>
    /// True during the camera flyover; Update handles no other input while it is set.
    /// </summary>
    bool viewFlag = false;
    Dir dir;

    Vector3 goalPt;
    Vector3 genPt;

    GameObject viewTarget;

    /// <summary>
    /// Distance from the generate point to the goal, used to scale the flyover speed.
    /// </summary>
    float goalDist;

    /// <summary>
    /// First child of the Jet guide, guideBlocks[1], shown only while the cursor cell accepts a
    /// block.
    /// </summary>
    GameObject fireObj;

    /// <summary>
    /// Angle in degrees the guide eases toward. While rotationFlag is true, placing, further wheel
    /// turns and deletion are skipped.
    /// </summary>
    float targetAngle;
    bool rotationFlag;

    public GameObject setEffectPrefab;
    public GameObject[] rotateEffectPrefab;
	public GameObject deleteEffectPrefab;

    public Material golfMaterial;
    public Color[] colorballColorList;

    public GameObject helpPanel;

    IEnumerator sceneChangeCoroutine;

    /// <summary>
    /// Returns one block of the given type to the stock and refreshes its label. None is ignored,
    /// so it never indexes the arrays.
    /// </summary>
    public void AddBlock(Constitution.BlockType type)
    {
        if (type == Constitution.BlockType.None)
        {
            return;
        }
        remainCount[(int)type]++;

        SetRemainCountLabel(type, remainCount[(int)type]);
    }

    /// <summary>
    /// Exposes whether the controller is in editing mode.
    /// </summary>
    public bool CreateFlag
    {
        get { return createFlag; }
    }

    void Awake()
    {
        // Gravity is set to zero for the whole physics scene, not only for this object.
        Physics.gravity = Vector3.zero;

        viewFlag = false;
        rotationFlag = false;
        blockSettable = true;

        // Stage numbers start at 1, because messageList and hintList are read at stageNum - 1;
        // stage 1 uses element 0.
        stageNum = PlayerPrefs.GetInt("StageNum");
        Debug.Log("Start Stage " + stageNum);

        createFlag = true;
        remainCount = new int[(int)Constitution.BlockType.TypeCnt];
        limitCount = new int[(int)Constitution.BlockType.TypeCnt];

        blocksData = gameObject.AddComponent<Constitution>();
        blocksData.Initialize(upperLimitWidth, upperLimitHeight, this);

        selectingBlockType = Constitution.BlockType.Body;
        SetButtonPosition(selectingBlockType);

        dir = Dir.Right;

        blockHolder = new GameObject("BlockHolder");
        blockHolder.transform.position = Vector3.zero;

        coreBlock = Instantiate(corePrefab, Vector3.zero, Quaternion.identity);
        coreBlock.name = "CoreBlock";
        coreBlock.transform.SetParent(blockHolder.transform);
        // The core takes the center cell. Update maps world (0, 0) to that cell, so with a width
        // of 20 the core's column 10 sits at world x = 0.
        blocksData.SetBlock(upperLimitWidth / 2, upperLimitHeight / 2, coreBlock, Constitution.BlockType.Body, 0, 0);

        cameraFollow.diff.z = -50f;
        cameraFollow.SetTarget(coreBlock.transform);

        guideBlockHolder = new GameObject("GuideBlockHolder");

        guideBlocks = new GameObject[(int)Constitution.BlockType.TypeCnt];

        // guidePrefabs must hold at least TypeCnt entries.
        for (int i = 0; i < guideBlocks.Length; i++)
        {
            guideBlocks[i] = Instantiate(guidePrefabs[i], Vector3.zero, Quaternion.identity);
            guideBlocks[i].name = "GuideBlock_" + i;
            guideBlocks[i].transform.SetParent(guideBlockHolder.transform);
			
        }

        SetGuideBlock();

        if (!loadStage)
        {
            // When loadStage is false, each placeable type gets 99 blocks.
            limitCount[(int)Constitution.BlockType.Body] = limitCount[(int)Constitution.BlockType.Jet] = limitCount[(int)Constitution.BlockType.Float] = 99;
        }
        else
        {
            stageMgr.LoadStage();
            generatePoint = stageMgr.GeneratePoint;
            limitCount[(int)Constitution.BlockType.Body] = stageMgr.BodyCount;
            limitCount[(int)Constitution.BlockType.Jet] = stageMgr.JetCount;
            limitCount[(int)Constitution.BlockType.Float] = stageMgr.FloatCount;
        }

        ResetBlockCount();

        SetRemainCountLabel(Constitution.BlockType.Body, remainCount[(int)Constitution.BlockType.Body]);
        SetRemainCountLabel(Constitution.BlockType.Jet, remainCount[(int)Constitution.BlockType.Jet]);
        SetRemainCountLabel(Constitution.BlockType.Float, remainCount[(int)Constitution.BlockType.Float]);

        if (messageList[stageNum - 1] != string.Empty)
        {
            messageLabel.text = messageList[stageNum - 1];
        }
        if (hintList[stageNum - 1] != string.Empty)
        {
            hintLabel.text = hintList[stageNum - 1];
        }

        blockHolder.SetActive(false);
        guideBlockHolder.SetActive(false);

        // Sets up the flyover. The view target starts at the goal and Update moves it toward the
        // generate point, while the editor holders stay hidden until ToInit.
        genPt = stageMgr.GeneratePoint.transform.position;
        goalPt = stageMgr.GoalObject.transform.localPosition;
        goalDist = Vector3.Distance(genPt, goalPt);
        viewFlag = true;

        viewTarget = new GameObject("ViewTarget");
        viewTarget.transform.position = goalPt;
        cameraFollow.transform.position = goalPt;
        cameraFollow.SetTarget(viewTarget.transform);

        Camera.main.GetComponent<CameraController>().SetView(30f);

        // The d2 format pads to two digits, so stage 7 shows as HOLE 07.
        stageLabel.text = "HOLE " + stageNum.ToString("d2");

        fireObj = guideBlocks[1].transform.GetChild(0).gameObject;

        Sound.StopBgm();
    }

    void Update ()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

        // Replaying the flyover is blocked while one is already running, and while the craft is
        // out in play mode.
        if(Input.GetKeyDown(KeyCode.D) && !viewFlag && createFlag)
        {
            SetCameraView();
        }

        if (viewFlag)
        {
            Vector3 pos = viewTarget.transform.position;

            // Each second the target moves half of goalDist, so the trip takes about two seconds
            // whatever the stage size.
            pos = Vector3.MoveTowards(pos, genPt, goalDist * Time.deltaTime * 0.5f);

            // The Vector2 conversion drops z, so only the camera's x and y are compared with the
            // generate point, and the camera's depth offset does not keep the flyover from ending.
            if(Vector2.Distance(Camera.main.transform.position, genPt) < 0.1f)
            {
                viewFlag = false;
                fadeImage.StartAlphaFadeIn();
                pos = genPt;
                // ToInit runs after 0.5 seconds, while the fade-in covers the screen.
                Invoke("ToInit", 0.5f);
            }
            viewTarget.transform.position = pos;

            // Skips editing and play input for the whole flyover.
            return;
        }

        if (createFlag)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // Intersects the mouse ray with the plane z = 0. Because t is -1 / direction.z, the
            // result's z is origin.z + direction.z * t * origin.z = origin.z - origin.z = 0.
            float t = 1f / Vector3.Dot(Vector3.back, ray.direction);
            Vector3 pt = ray.origin + ray.direction * (t * ray.origin.z);
            // Rounding snaps the point to whole-unit cells.
            pt = new Vector3(Mathf.RoundToInt(pt.x), Mathf.RoundToInt(pt.y), 0f);
            // Turns world coordinates into grid indices offset by half the grid. With a width of
            // 20, world x = -3 gives x = 7 and world x = 0 gives the core column 10.
            int x = (int)pt.x + upperLimitWidth / 2;
            int y = (int)pt.y + upperLimitHeight / 2;

            bool settable;
            bool cameraMoveFlag = true;

            // マウスポインタの座標がリミットを超えていたら
            if (x < 0 || upperLimitWidth <= x ||
                y < 0 || upperLimitHeight <= y)
            {
                // 物体が作れないようにする
                settable = false;
                guideBlockMaterial.color = Color.clear;
                // Also blocks wheel rotation while the pointer is off the grid.
                cameraMoveFlag = false;
            }
            else
            {
                // 以下、マウスポインタの座標がリミット内にある場合
                if (selectingBlockType != Constitution.BlockType.Jet)
                {
                    // A cell is settable only while stock remains for the selected type and
                    // Constitution accepts it. Blocks other than jets pass a zero offset.
                    settable = remainCount[(int)selectingBlockType] > 0 ? blocksData.CheckSettable(x, y, 0, 0) : false;
                }
                else
                {
                    // Jets add the offset of the current Dir, so the same cell can pass or fail
                    // depending on which way the jet faces.
                    settable = remainCount[(int)selectingBlockType] > 0 ? blocksData.CheckSettable(x, y, target[(int)dir, 0], target[(int)dir, 1]) : false;
                }

                guideBlockHolder.transform.position = pt;

                if (settable)
                {
                    guideBlockMaterial.color = settableColor;
                    if (!fireObj.activeSelf)
                    {
                        fireObj.SetActive(true);
                    }
                }
                else
                {
                    guideBlockMaterial.color = unsettableColor;
                    if (fireObj.activeSelf)
                    {
                        fireObj.SetActive(false);
                    }
                }
            }

            if (Input.GetKeyDown(KeyCode.Return))
            {
                blocksData.Dump();
            }

            if (rotationFlag)
            {
                Vector3 euler = guideBlockHolder.transform.eulerAngles;

                float angle = euler.z;
                angle = Mathf.MoveTowardsAngle(angle, targetAngle, 90.0f * (Time.deltaTime * 6.0f));

                // Once a frame moves less than 0.01 degrees the angle snaps to the target and
                // wheel input is accepted again. The read-back angle lies in 0..360, so the two are
                // compared as angles: a target of -90 is reached at 270.
                if (Mathf.Abs(Mathf.DeltaAngle(angle, euler.z))<0.01f)
                {
                    angle = targetAngle;
                    rotationFlag = false;
                }
                guideBlockHolder.transform.SetLocalEulerAnglesZ(angle);
            }
            else
            {
                // GetMouseButton is true every frame the button is held; blockSettable limits this
                // to one placement per 0.1 seconds.
                if (settable && Input.GetMouseButton(0))
                {
                    if (!blockSettable)
                    {
                        // This return also skips the wheel and right-click handling for the frame.
                        return;
                    }
                    blockSettable = false;

                    // The new block copies the guide's current rotation, so a jet faces the same
                    // way as its guide.
                    GameObject obj = Instantiate(partsPrefabs[(int)selectingBlockType], pt, guideBlockHolder.transform.rotation);
                    obj.name = "block_" + x + y;
                    obj.transform.SetParent(blockHolder.transform);
                     Instantiate(setEffectPrefab, pt, setEffectPrefab.transform.rotation);

                    Sound.PlaySe("set2");

                    if (selectingBlockType != Constitution.BlockType.Jet)
                    {
                        blocksData.SetBlock(x, y, obj, selectingBlockType, 0, 0);
                    }
                    else
                    {
                        blocksData.SetBlock(x, y, obj, selectingBlockType, target[(int)dir, 0], target[(int)dir, 1]);
                    }
                    // The pre-decrement makes the label show the count after this placement.
                    SetRemainCountLabel(selectingBlockType, --remainCount[(int)selectingBlockType]);
                    Invoke("BlockSettable", 0.1f);

                }

                float wheel = Input.GetAxis("Mouse ScrollWheel");

                if (Mathf.Abs(wheel) > 0.01f && cameraMoveFlag)
                {
                    rotationFlag = true;
                    float angle = guideBlockHolder.transform.eulerAngles.z;

                    if (wheel > 0)
                    {
                        // 360 / 4 is 90 in integer division, and Dir advances counterclockwise;
                        // Down (3) wraps to Right (0).
                        targetAngle = angle + 360 / (int)Dir.dirCnt;
                        dir = (Dir)(((int)dir + 1) % (int)Dir.dirCnt);

                        GameObject effect = Instantiate(rotateEffectPrefab[0], guideBlockHolder.transform.position, rotateEffectPrefab[0].transform.rotation);
                        effect.transform.SetParent(guideBlockHolder.transform);
                        Sound.PlaySe("rotate");
                    }
                    else if (wheel < 0)
                    {
                        targetAngle = angle - 360 / (int)Dir.dirCnt;
                        // Adding dirCnt before subtracting keeps the operand non-negative: Right
                        // (0) gives (0 + 4 - 1) % 4 = 3, which is Down.
                        dir = (Dir)(((int)dir + (int)Dir.dirCnt - 1) % (int)Dir.dirCnt);

                        GameObject effect = Instantiate(rotateEffectPrefab[1], guideBlockHolder.transform.position, rotateEffectPrefab[1].transform.rotation);
                        effect.transform.SetParent(guideBlockHolder.transform);
                        Sound.PlaySe("rotate");
                    }
                }
                if (Input.GetMouseButtonDown(1))
                {
                    // A right click asks Constitution to delete at the pointer's cell.
                    blocksData.DeleteBlock(x, y);
                }
            }

        }
        else
        {
            // In play mode, while the launched copy is still hidden and the generate point is
            // visible, a left click on a collider tagged GeneratePoint releases the craft there.
            if(!cloneObject.activeSelf && generatePoint.gameObject.activeSelf)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    // hit.transform stays null when the ray hits nothing, and the next check
                    // handles that case.
                    Physics.Raycast(ray, out hit);

                    if (hit.transform != null && hit.transform.CompareTag("GeneratePoint"))
                    {
                        Vector3 pt = hit.point;
                        // z is forced to 0 so the craft stays on the build plane.
                        cloneObject.transform.position = new Vector3(pt.x, pt.y, 0f);
                        cloneObject.SetActive(true);
                        generatePoint.gameObject.SetActive(false);
                        GenerateEffects(cloneObject.transform);
                        Sound.PlaySe("delete");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replays the flyover: it fades the screen, hides the editor UI and message panel, and runs
    /// StartView after 0.5 seconds. Because the message panel is turned off here, the ToInit that
    /// follows goes straight to the editor UI.
    /// </summary>
    public void SetCameraView()
    {
        if (viewFlag)
        {
            return;
        }
        fadeImage.StartAlphaFadeIn();
        createRoomUI.GetComponent<MessageSender>().SendMessageToAllReceiver("StartFadeOut");
        messagePanel.SetActive(false);
        Sound.PlaySe("button");
        Invoke("StartView", 0.5f);
    }

    /// <summary>
    /// Restarts the flyover from the goal and clears the screen fade; Update drives the rest.
    /// </summary>
    void StartView()
    {
        viewFlag = true;

        fadeImage.StartAlphaFadeOut();

        Sound.StopBgm();
        Sound.PlaySe("parts");

        stageMgr.SetGenPosEnable(true);

        Camera.main.GetComponent<CameraController>().SetView(30f);
        cameraFollow.transform.position = goalPt;
        viewTarget.transform.position = goalPt;
        cameraFollow.SetTarget(viewTarget.transform);
    }

    /// <summary>
    /// Invoked 0.1 seconds after each placement to allow the next one.
    /// </summary>
    void BlockSettable()
    {
        blockSettable = true;
    }

    /// <summary>
    /// Activates the guide that matches the selected type, taking indices 0, 1 and 2 as Body, Jet
    /// and Float. Any other type leaves the guides as they are.
    /// </summary>
    void SetGuideBlock()
    {
        switch (selectingBlockType)
        {
            case Constitution.BlockType.Body:
                guideBlocks[0].SetActive(true);
                guideBlocks[1].SetActive(false);
                guideBlocks[2].SetActive(false);
                break;
            case Constitution.BlockType.Jet:
                guideBlocks[0].SetActive(false);
                guideBlocks[1].SetActive(true);
                guideBlocks[2].SetActive(false);
                break;
            case Constitution.BlockType.Float:
                guideBlocks[0].SetActive(false);
                guideBlocks[1].SetActive(false);
                guideBlocks[2].SetActive(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Takes the integer value of a Constitution.BlockType.
    /// </summary>
    public void ChangeBlockType(int type)
    {
        selectingBlockType = (Constitution.BlockType)type;

        SetGuideBlock();

        SetButtonPosition(selectingBlockType);
    }

    /// <summary>
    /// Clears the grid and starts over with a new core and a full stock. The old core gets a
    /// fade-out message and loses its BoxCollider, and the new core takes the center cell.
    /// </summary>
    public void OnPressResetButton()
    {
        blocksData.ResetBlock();

        coreBlock.SendMessage("StartObjFadeOut");

        Destroy(coreBlock.GetComponent<BoxCollider>());
        coreBlock = Instantiate(corePrefab, Vector3.zero, Quaternion.identity);
        coreBlock.name = "CoreBlock";
        coreBlock.transform.SetParent(blockHolder.transform);
        blocksData.SetBlock(upperLimitWidth / 2, upperLimitHeight / 2, coreBlock, Constitution.BlockType.Body, 0, 0);

        cameraFollow.diff.z = -50f;
        cameraFollow.SetTarget(coreBlock.transform);

        ResetBlockCount();
        SetRemainCountLabel(Constitution.BlockType.Body, remainCount[(int)Constitution.BlockType.Body]);
        SetRemainCountLabel(Constitution.BlockType.Jet, remainCount[(int)Constitution.BlockType.Jet]);
        SetRemainCountLabel(Constitution.BlockType.Float, remainCount[(int)Constitution.BlockType.Float]);
    }
    /// <summary>
    /// Refills only Body, Jet and Float; other entries keep their values.
    /// </summary>
    void ResetBlockCount()
    {
        remainCount[(int)Constitution.BlockType.Body] = limitCount[(int)Constitution.BlockType.Body];
        remainCount[(int)Constitution.BlockType.Jet] = limitCount[(int)Constitution.BlockType.Jet];
        remainCount[(int)Constitution.BlockType.Float] = limitCount[(int)Constitution.BlockType.Float];
    }

    /// <summary>
    /// Leaves the editor: it fades the screen and the editor UI, and ToGame runs after 0.5 seconds.
    /// </summary>
    public void OnPressOkButton()
    {
        fadeImage.StartAlphaFadeIn();
        createRoomUI.GetComponent<MessageSender>().SendMessageToAllReceiver("StartFadeOut");

        Invoke("ToGame", 0.5f);
        Sound.PlaySe("button");
    }

    /// <summary>
    /// Switches to play mode. blockHolder is deactivated before it is copied, and Instantiate
    /// copies that state. The craft copy at the generate point therefore starts hidden until Update
    /// sees a click on the generate point.
    /// </summary>
    void ToGame()
    {
        guideBlockHolder.SetActive(false);
        blockHolder.SetActive(false);

        Sound.StopBgm();
        Sound.PlayBgm("game");

        createFlag = false;
        cc.SetControlFlag(true);

        if (cloneObject != null)
        {
            Destroy(cloneObject);
        }
        cloneObject = Instantiate(blockHolder, generatePoint.position, Quaternion.identity);
        cameraFollow.diff.z = -150f;
        // Child 0 is expected to be the core and to carry a Core component, which receives a
        // reference back to this controller.
        Transform clone = cloneObject.transform.GetChild(0);
        cameraFollow.SetTarget(clone);
        clone.GetComponent<Core>().Gc = this;
        cameraFollow.transform.position = clone.position;

        Camera.main.SendMessage("ResetView");

	    // Random.Range with ints excludes the upper bound, so 1 of the 10 values, about a 10%
	    // chance, tints the ball with a random colour from the list. Otherwise the ball is white.
	    if(Random.Range(0,10) == 1){
		    golfMaterial.color = colorballColorList[Random.Range(0, colorballColorList.Length)];
        }else{
            golfMaterial.color = Color.white;
	    }

        // While the hint shows, enabling the generate point is left to
        // OnPressHintPanelCloseButton.
        if (hintPanel.activeSelf && hintList[stageNum - 1] != string.Empty)
        {
            hintPanel.SendMessage("StartFadeIn");
        }
        else
        {
            stageMgr.SetGenPosEnable(true);
        }

        fadeImage.StartAlphaFadeOut();
        gameUI.GetComponent<MessageSender>().SendMessageToAllReceiver("StartFadeIn");
    }

    /// <summary>
    /// Retries within play mode. A new hidden copy of the built craft replaces the old one at the
    /// generate point and waits for the next click.
    /// </summary>
    void Restart()
    {   
        if (cloneObject != null)
        {
            Destroy(cloneObject);
        }
        cloneObject = Instantiate(blockHolder, generatePoint.position, Quaternion.identity);
        cloneObject.SetActive(false);
        cameraFollow.diff.z = -150f;
        Transform clone = cloneObject.transform.GetChild(0);
        cameraFollow.SetTarget(clone);
        clone.GetComponent<Core>().Gc = this;
        cameraFollow.transform.position = clone.position;

        cc.ResetView();

        stageMgr.SetGenPosEnable(true);

	if(Random.Range(0,10) == 1){
            golfMaterial.color = colorballColorList[Random.Range(0, colorballColorList.Length)];
	}else{
	    golfMaterial.color = Color.white;
	}

        fadeImage.StartAlphaFadeOut();
        gameUI.GetComponent<MessageSender>().SendMessageToAllReceiver("StartFadeIn");
    }

    /// <summary>
    /// Ends the flyover. It shows the editor holders and generate point, follows the core at close
    /// zoom, and then fades in the stage message. If there is no message, or the panel was turned
    /// off, it fades in the editor UI instead.
    /// </summary>
    void ToInit()
    {
        guideBlockHolder.SetActive(true);
        blockHolder.SetActive(true);
        generatePoint.gameObject.SetActive(true);

        golfMaterial.color = Color.white;

        cameraFollow.diff.z = -50f;
        Transform clone = blockHolder.transform.GetChild(0);
        cameraFollow.SetTarget(clone);
        cameraFollow.transform.position = clone.position;

        stageMgr.SetGenPosEnable(false);

        Camera.main.GetComponent<CameraController>().SetView(12f);

        Sound.PlayBgm("craft");

        fadeImage.StartAlphaFadeOut();

        // Puts the main camera at the world origin, where the core was created.
        Camera.main.transform.position = Vector3.zero;

        stageMgr.SetGenPosEnable(false);

        if (messagePanel.activeSelf && messageList[stageNum-1] != string.Empty)
        {
            messagePanel.SendMessage("StartFadeIn");
        }else
    {
            createRoomUI.GetComponent<MessageSender>().SendMessageToAllReceiver("StartFadeIn");
        }
    }

    public void OnPressRestartButton()
    {
        fadeImage.StartAlphaFadeIn();
        gameUI.GetComponent<MessageSender>().SendMessageToAllReceiver("StartFadeOut");
        Sound.PlaySe("close");

        Invoke("Restart", 0.5f);
    }

    public void OnPressReturnButton()
    {
        fadeImage.StartAlphaFadeIn();
        gameUI.GetComponent<MessageSender>().SendMessageToAllReceiver("StartFadeOut");

        // Set right away, so editing input resumes during the 0.5 second fade before ToRoom.
        createFlag = true;

        // With the hint panel off, a later ToGame skips the hint and enables the generate point
        // directly, unless something turns the panel back on.
        hintPanel.SetActive(false);

        Sound.PlaySe("close");

        Invoke("ToRoom", 0.5f);
    }

    /// <summary>
    /// Goes back to the editor. It removes the launched copy, shows the original blocks and the
    /// guide again, and follows the core.
    /// </summary>
    void ToRoom()
    {
        guideBlockHolder.SetActive(true);
        generatePoint.gameObject.SetActive(true);

        Sound.StopBgm();
        Sound.PlayBgm("craft");

        cc.SetControlFlag(false);
        Destroy(cloneObject);
        blockHolder.SetActive(true);

        cameraFollow.diff.z = -50f;
        Transform clone = blockHolder.transform.GetChild(0);
        cameraFollow.SetTarget(clone);
        cameraFollow.transform.position = clone.position;

        stageMgr.SetGenPosEnable(false);

        Camera.main.SendMessage("ResetView");
        golfMaterial.color = Color.white;
        fadeImage.StartAlphaFadeOut();
        createRoomUI.GetComponent<MessageSender>().SendMessageToAllReceiver("StartFadeIn");
    }

    /// <summary>
    /// Shows the clear panel in play mode and records progress; it is ignored while editing.
    /// </summary>
    public void Clear()
    {
        if (createFlag)
        {
            return;
        }
        clearPanel.SetActive(true);
        gameUI.GetComponent<MessageSender>().SendMessageToAllReceiver("StartFadeOut");
        clearPanel.SendMessage("StartFadeIn");

        // ClearStageCount only grows, so clearing stage 3 after stage 5 leaves it at 5.
        if (PlayerPrefs.GetInt("ClearStageCount", 0) < stageNum)
        {
            PlayerPrefs.SetInt("ClearStageCount", stageNum);
        }
    }

    /// <summary>
    /// Stores the next stage number and reloads the Game scene, whose Awake reads StageNum back.
    /// </summary>
    public void OnPressNextButton()
    {
        stageNum++;
        PlayerPrefs.SetInt("StageNum", stageNum);
        Debug.Log("Next Stage "+stageNum);
        clearPanel.SendMessage("StartFadeOut");

        sceneChangeCoroutine = SceneChange(0.5f, "Game");
        StartCoroutine(sceneChangeCoroutine);
        Sound.PlaySe("button");
    }

    /// <summary>
    /// Reloads the Game scene at the same stage.
    /// </summary>
    public void OnPressRetryButton()
    {
        PlayerPrefs.SetInt("StageNum", stageNum);
        Debug.Log("Next Stage " + stageNum);
        clearPanel.SendMessage("StartFadeOut");

        sceneChangeCoroutine = SceneChange(0.5f, "Game");
        StartCoroutine(sceneChangeCoroutine);
    }

    /// <summary>
    /// Returns to the Menu scene, fading out the clear panel only when it is open.
    /// </summary>
    public void OnPressQuitButton()
    {
        if (clearPanel.activeSelf)
        {
            clearPanel.SendMessage("StartFadeOut");
        }
        createRoomUI.GetComponent<MessageSender>().SendMessageToAllReceiver("StartFadeOut");

        sceneChangeCoroutine = SceneChange(0.5f, "Menu");
        StartCoroutine(sceneChangeCoroutine);
        Sound.PlaySe("close");
    }

    /// <summary>
    /// Widens the selected type's button to selectButtonLeftDiff and sets the others to 0.
    /// partsButton needs TypeCnt entries, and None is ignored.
    /// </summary>
    public void SetButtonPosition(Constitution.BlockType selectingBlock)
    {
        if (selectingBlock == Constitution.BlockType.None)
        {
            return;
        }

        for (int i = 0; i < (int)Constitution.BlockType.TypeCnt; i++)
        {
            Vector2 size = partsButton[i].sizeDelta;

            if (i == (int)selectingBlock)
            {
                size.x = selectButtonLeftDiff;
                partsButton[i].SendMessage("StartScale");
            }
            else
            {
                size.x = 0;
                partsButton[i].SendMessage("EndScale");
            }
            partsButton[i].sizeDelta = size;
        }

        Sound.PlaySe("parts");

    }

    /// <summary>
    /// Writes the count to the type's label and makes it flash; remainCountLabel is indexed by the
    /// type's value.
    /// </summary>
    public void SetRemainCountLabel(Constitution.BlockType blockType, int value)
    {
        remainCountLabel[(int)blockType].text = value.ToString();
        remainCountLabel[(int)blockType].SendMessage("Flash");
    }

    /// <summary>
    /// Waits delay - fadeSecond, fades in over fadeSecond, then loads the scene. When the fade is
    /// no longer than delay, the load comes about delay seconds after the call. With delay 0.5 and
    /// a 0.3 second fade, it first waits 0.2 seconds.
    /// </summary>
    public IEnumerator SceneChange(float delay, string sceneName)
    {
        float fadeSecond = fadeImage.FadeSecond;
        yield return new WaitForSeconds(delay - fadeSecond);

        fadeImage.StartAlphaFadeIn();

        yield return new WaitForSeconds(fadeSecond);

        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// Closes the stage message and brings in the editor UI.
    /// </summary>
    public void OnPressMessagePanelCloseButton()
    {
        messagePanel.SendMessage("StartFadeOut");
        createRoomUI.GetComponent<MessageSender>().SendMessageToAllReceiver("StartFadeIn");

        Sound.PlaySe("close");
    }

    /// <summary>
    /// Closing the hint enables the generate point, which ToGame did not enable while the hint was
    /// showing.
    /// </summary>
    public void OnPressHintPanelCloseButton()
    {
        hintPanel.SendMessage("StartFadeOut");
        stageMgr.SetGenPosEnable(true);

        Sound.PlaySe("close");
    }

    /// <summary>
    /// Spawns the effect half a unit along negative z, the same direction as the camera follow
    /// offsets.
    /// </summary>
    public void GenDeleteEffect(Vector3 genPos)
    {
        Instantiate(deleteEffectPrefab, genPos + Vector3.back*0.5f, Quaternion.identity);
    }

	/// <summary>
	/// Iterating a Transform yields only its direct children, so each top-level block gets one
	/// effect.
	/// </summary>
	private void GenerateEffects (Transform clone) {
        foreach (Transform parts in clone)
        {
            GenDeleteEffect(parts.position);
        }
	}

    /// <summary>
    /// Opens help and hides the editor UI; OnPressHelpCloseButton reverses both.
    /// </summary>
    public void OnPressHelpButton()
    {
        helpPanel.SendMessage("StartFadeIn");
        createRoomUI.GetComponent<MessageSender>().SendMessageToAllReceiver("StartFadeOut");

        Sound.PlaySe("button");
    }

    public void OnPressHelpCloseButton()
    {
        helpPanel.SendMessage("StartFadeOut");
        createRoomUI.GetComponent<MessageSender>().SendMessageToAllReceiver("StartFadeIn");

        Sound.PlaySe("close");
    }
}
