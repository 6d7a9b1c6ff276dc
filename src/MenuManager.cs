/*
 * Runs the title and stage-select menu through three flags. readyFlag blocks clicks until the
 * EnterTitle intro ends, titleFlag marks the title screen, and selectFlag marks when crates can be
 * clicked. Start loads sounds and runs EnterTitle, which animates the logo and drops demo balls
 * that Replay respawns every 20 seconds while the title stays up. A title click runs ToSelect,
 * which fades to the select view. A crate click either swaps courses through ToSelect again, or
 * stores a stage number in PlayerPrefs and loads the Game scene through SceneChange. Both
 * transitions use fadeImage's FadeSecond for timing.
 */
using UnityEngine;
using System.Collections;

public class MenuManager : MonoBehaviour
{
    // タイトル並んでるすごいやつ
    public GameObject titleLogoHolder;
    // 選択ステージ表示
    public GameObject stageSelectLabel;
    // ステージ選択ブロックのホルダー
    public GameObject[] selectBlockHolder;
    // 水オブジェクト（当たり判定あり）
    public GameObject water;
    // ボールプレハブ
    public GameObject[] ballPrefab;
    // ボールの生成位置
    public Transform[] genPosList;
    // クリックしてをみよう
    public GameObject clickLabel;
    // 同じ姿勢のタイトルのやつ（パーツに分かれているので）
    public GameObject[] titleLogoObj;
    // タイトルロゴのボール
    public GameObject titleLogoBall;
    // 爆発エフェクトのプレハブ
    public GameObject explosionEffect;

    /// <summary>
    /// This is true from Start until ToSelect first runs. Replay stops rescheduling itself once it
    /// is false.
    /// </summary>
    bool titleFlag;
    /// <summary>
    /// It is cleared on each crate hit and set again only at the end of ToSelect, so clicks during
    /// a transition are ignored.
    /// </summary>
    bool selectFlag;
    /// <summary>
    /// It stays true until the last step of EnterTitle, and Update returns early for the whole
    /// intro.
    /// </summary>
    bool readyFlag;

    // シーン遷移の際のディレイ
    public float sceneChangeDelay;
    // 爆発時、吹き飛ばしの威力
    public float explosionPower;
    // ready表示終了からボール投下までの秒数
    public float readySec;

    // カメラの目標位置
    public Vector3[] targetPosList;

    // ステージ選択クレートのリスト
    public WoodCrate[] woodCrateList;

    /// <summary>
    /// Each transition stores its new coroutine instance here before starting it.
    /// </summary>
    IEnumerator sceneChangeCoroutine;

    // ボール入れる場所
    GameObject[] ball;

    // 現在のコースのインデックス
    int currentCourseListNum;

    // setactive(false)できないので爆発のエフェクトオブジェクト登録しとく
    GameObject bigBang;

    // フェード用
    public AlphaFade fadeImage;

    // Use this for initialization
    void Start()
    {
        // Global gravity is zeroed for every Rigidbody. PlayerParts adds its own downward pull
        // only inside water.
        Physics.gravity = Vector3.zero;
        titleFlag = true;
        selectFlag = false;
        readyFlag = true;
        // This sets the layer on the referenced prefab, so every later Instantiate copy starts on
        // layer 10.
        explosionEffect.layer = 10;
        ball = new GameObject[2];
        // The camera starts at the first target, and ToSelect later moves it to targetPosList[1].
        Camera.main.transform.position = targetPosList[0];

        fadeImage.gameObject.SetActive(true);
        titleLogoBall.SetActive(false);

        sceneChangeCoroutine = EnterTitle();
        StartCoroutine(sceneChangeCoroutine);

        Sound.LoadSe("explosion", "explosion");
        Sound.LoadSe("back", "back");
        Sound.LoadSe("set", "set");
        Sound.LoadSe("set2", "set2");
        Sound.LoadSe("hit", "hit");
        Sound.LoadSe("ball", "ball");
        Sound.LoadSe("delete", "delete");
        Sound.LoadSe("rotate", "rotate");
        Sound.LoadSe("parts", "parts");
        Sound.LoadSe("button", "button");
        Sound.LoadSe("close", "close");

        Sound.LoadBgm("sea", "sea");
        Sound.LoadBgm("title", "title2");
        Sound.LoadBgm("game", "game");
        Sound.LoadBgm("craft", "craft");

        Sound.StopBgm();
        Sound.PlayBgm("title");
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
        // The Escape check comes before this return, so quitting works during the intro too.
        if (readyFlag)
        {
            return;
        }
        // クリックされたら
        if (Input.GetButtonDown("Fire1"))
        {
            if (titleFlag)
            {
                CameraShake shake = Camera.main.GetComponent<CameraShake>();
                shake.ShakeCamera(60, 5.0f, 0.5f, 1);
                // StartCoroutine runs ToSelect up to its first yield at once, which clears
                // titleFlag. A second click during the same transition therefore matches neither
                // branch.
                sceneChangeCoroutine = ToSelect(1.0f);
                StartCoroutine(sceneChangeCoroutine);
            }
            else if (selectFlag)
            {
                RaycastHit hitData;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                Debug.Log("1");
                // The bool result is not checked. On a miss hitData stays default with a null
                // transform, which the checks below rely on.
                Physics.Raycast(ray, out hitData);
                if (hitData.transform != null
                    && hitData.transform.CompareTag("WoodCrate"))
                {
                    Debug.Log("2");

                    selectFlag = false;

                    WoodCrate crate = hitData.transform.GetComponent<WoodCrate>();
                    if (crate == null)
                    {
                        Debug.Log("objName:" + hitData.transform.name + "    failed!");

                    }
                    // Crate numbers are 1-based, so crate n sits at woodCrateList[n - 1].
                    int stageNum = hitData.transform.GetComponent<WoodCrate>().stageNum;

                    // 衝撃波エフェクトの生成
                    if (bigBang != null)
                    {
                        Destroy(bigBang);
                    }
                    bigBang = Instantiate(explosionEffect,
                       hitData.point, Quaternion.identity);

                    Sound.PlaySe("explosion");

                    // カメラシェイク
                    CameraShake shake = Camera.main.GetComponent<CameraShake>();
                    shake.ShakeCamera(60, 5.0f, 0.5f, 1);

                    Vector3 explosionCenter = woodCrateList[stageNum - 1].transform.position;

                    // 爆風を起こす
                    for (int i = 0 + currentCourseListNum * 10; i < 10 + currentCourseListNum * 10; i++)
                    {
                        if (stageNum - 1 == i)
                        {
                            woodCrateList[i].gameObject.SetActive(false);
                        }
                        else
                        {
                            Vector3 pos = woodCrateList[i].transform.position - explosionCenter;

                            woodCrateList[i].GetComponent<Rigidbody>().AddForce(Vector3.Normalize(pos) * explosionPower, ForceMode.Impulse);
                        }


                    }

                    // インコースとアウトコースの変更処理
                    if (stageNum == 10 || stageNum == 11)
                    {
                        currentCourseListNum ^= 1;
                        sceneChangeCoroutine = ToSelect(1.0f);
                        StartCoroutine(sceneChangeCoroutine);
                    }
                    // シーン切り替えのコルーチンの開始
                    else
                    {
                        // Stored numbers skip the two switch crates. Crates 1–9 keep their numbers
                        // and crates from 12 up drop by 2, so crate 12 saves 10 and crate 20 saves
                        // 18.
                        if (stageNum < 10)
                        {
                            PlayerPrefs.SetInt("StageNum", stageNum);
                        }
                        else if (stageNum > 11)
                        {
                            PlayerPrefs.SetInt("StageNum", stageNum - 2);
                        }
                        sceneChangeCoroutine = SceneChange(0.5f, "Game");
                        StartCoroutine(sceneChangeCoroutine);
                    }
                }
                else if (hitData.transform != null)
                {
                    Debug.Log("hit:" + hitData.transform.name);
                }
                else
                {
                    Debug.Log("failed");
                }
            }
        }
    }

    /// <summary>
    /// The fade-in starts at delay - FadeSecond; with delay 1.0 and FadeSecond 0.3 it begins at 0.7
    /// s. The view swaps after another FadeSecond + sceneChangeDelay, and selectFlag returns after
    /// a final FadeSecond.
    /// </summary>
    public IEnumerator ToSelect(float delay)
    {

        if (titleFlag)
        {
            // 衝撃波の発生
            Vector3 genPos = Camera.main.ScreenToWorldPoint(titleLogoBall.transform.position);
            genPos.z = 0.0f;

            if (bigBang != null)
            {
                Destroy(bigBang);
            }
            bigBang = Instantiate(explosionEffect, genPos, Quaternion.identity);

            titleFlag = false;
        }

        Sound.PlaySe("explosion");

        float fadeSecond = fadeImage.FadeSecond;

        yield return new WaitForSeconds(delay - fadeSecond);

        fadeImage.StartAlphaFadeIn();

        yield return new WaitForSeconds(fadeSecond + sceneChangeDelay);

        titleLogoHolder.SetActive(false);
        stageSelectLabel.SetActive(true);
        selectBlockHolder[currentCourseListNum].SetActive(true);
        // XOR with 1 picks the other course's block so that it is hidden.
        selectBlockHolder[currentCourseListNum ^ 1].SetActive(false);

        // インコースアウトコースそれぞれのラストの箱は表示させる
        woodCrateList[9].gameObject.SetActive(true);
        woodCrateList[10].gameObject.SetActive(true);

        stageSelectLabel.GetComponent<UnityEngine.UI.Text>().text =
            (currentCourseListNum == 0) ? "OUT COURSE [BEGINNER]" : "IN COURSE [EXPERT]";
        water.GetComponent<BoxCollider>().enabled = false;

        Camera.main.transform.position = targetPosList[1];


        fadeImage.StartAlphaFadeOut();

        // 爆発エフェクトの破棄
        Destroy(bigBang);
        // ボールの破棄
        if (ball[0] != null)
        {
            Destroy(ball[0]);
        }
        if (ball[1] != null)
        {
            Destroy(ball[1]);
        }
        // After the first Destroy, Unity's overloaded null comparison treats the label as null, so
        // later calls skip it.
        if (clickLabel != null)
        {
            Destroy(clickLabel);
        }

        yield return new WaitForSeconds(fadeSecond);
        selectFlag = true;

        Debug.Log("end");
    }

    /// <summary>
    /// It uses the same fade timing as ToSelect, then stops the music and loads the named scene.
    /// </summary>
    public IEnumerator SceneChange(float delay, string sceneName)
    {
        float fadeSecond = fadeImage.FadeSecond;

        yield return new WaitForSeconds(delay - fadeSecond);

        fadeImage.StartAlphaFadeIn();

        yield return new WaitForSeconds(fadeSecond + sceneChangeDelay);

        Sound.StopBgm();
        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
    }

    IEnumerator EnterTitle()
    {
        float titleWaitSecond = 0.2f;

        // The logo parts fade in after 0.6 s: 0 and 4 first, then 1 and 3, then 2, each step 0.2 s
        // apart.
        yield return new WaitForSeconds(titleWaitSecond * 3);

        titleLogoObj[0].SendMessage("StartFadeIn");
        titleLogoObj[4].SendMessage("StartFadeIn");

        yield return new WaitForSeconds(titleWaitSecond);

        titleLogoObj[1].SendMessage("StartFadeIn");
        titleLogoObj[3].SendMessage("StartFadeIn");

        yield return new WaitForSeconds(titleWaitSecond);


        titleLogoObj[2].SendMessage("StartFadeIn");

        yield return new WaitForSeconds(titleWaitSecond);

        titleLogoBall.SetActive(true);

        float scale = 1.0f;
        // scale drops by 5 per second, so the ball shrinks from 9 to 1 in about 0.2 s. The loop
        // ends when Clamp01 reaches 0.
        while (scale > float.Epsilon)
        {
            titleLogoBall.transform.localScale = Vector3.one * (scale * 8f + 1);
            scale = Mathf.Clamp01(scale - Time.deltaTime * 5.0f);
            yield return null;
        }


        Sound.PlaySe("ball");

        for (int i = 0; i < titleLogoObj.Length; i++)
        {
            titleLogoObj[i].GetComponent<ScalingImage>().StartScale();
        }
        titleLogoBall.GetComponent<ScalingImage>().StartScale();
        titleLogoBall.transform.localScale = Vector3.one;

        Camera.main.GetComponent<CameraShake>().ShakeCamera(40, 3, 0, Mathf.PI * 2);

        yield return new WaitForSeconds(titleWaitSecond);

        // ボールを上から落とす
        ball[0] = Instantiate(ballPrefab[0], genPosList[0].position, Quaternion.identity);
        ball[1] = Instantiate(ballPrefab[1], genPosList[1].position, Quaternion.identity);
        // This starts the respawn cycle, which Replay continues every 20 seconds.
        Invoke("Replay", 20.0f);

        yield return new WaitForSeconds(readySec);

        clickLabel.SetActive(true);
        // Clicks are accepted only after the balls drop and readySec has passed.
        readyFlag = false;
    }

    void Replay()
    {
        // Once ToSelect has cleared titleFlag, this returns without rescheduling, which ends the
        // loop.
        if (!titleFlag)
        {
            return;
        }
        Destroy(ball[0]);
        Destroy(ball[1]);
        ball[0] = Instantiate(ballPrefab[0], genPosList[0].position, Quaternion.identity);
        ball[1] = Instantiate(ballPrefab[1], genPosList[1].position, Quaternion.identity);

        Invoke("Replay", 20.0f);
    }
}
