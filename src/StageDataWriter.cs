/*
 * Saves the current scene's stage layout as a binary file when F11 is pressed while saveEnable is
 * true. SaveStageData writes four ints first: stage number and the body, jet and float counts.
 * Next come the stream area count and five doubles per area, then three doubles for the StageFrame
 * position, two for the GeneratePoint and six for the Finish position and rotation. A reader must
 * use the same order.
 */
using UnityEngine;
using System.IO;

public class StageDataWriter : MonoBehaviour {

    // ステージ番号
    public int stageNum;

    // セーブをしていいか
    public bool saveEnable;

    public int bodyCount;
    public int jetCount;
    public int floatCount;

    private string fileName;

	// Use this for initialization
	void Start () {
        // This overrides the inspector value, so saving must be enabled at runtime. It is cleared
        // after each save, so one key press writes once.
        saveEnable = false;
	}
	
	// Update is called once per frame
	void Update () {
	    if (saveEnable && Input.GetKeyDown(KeyCode.F11))
        {
            SaveStageData();
            saveEnable = false;
        }
	}


    public void SaveStageData()
    {
        // "d3" pads to three digits, so stage 7 writes "stage_007.bytes". The data is gathered in
        // memory and overwrites an existing file only once all of it is written.
        fileName = "stage_" + stageNum.ToString("d3") + ".bytes";
        // Application.dataPath is the project's Assets folder in the editor, so the file lands in
        // a Resources folder there.
        string path = Application.dataPath + "/Resources/Stage/" + fileName;
        MemoryStream ms = new MemoryStream();
        BinaryWriter bw = new BinaryWriter(ms);

        // ステージナンバー
        bw.Write(stageNum);

        // プレイヤーのパーツ数
        bw.Write(bodyCount);
        bw.Write(jetCount);
        bw.Write(floatCount);
        
        // ストリームエリアの数
        GameObject[] streamGos = GameObject.FindGameObjectsWithTag("StreamArea");
        // Ints take 4 bytes and doubles 8. With two stream areas the file is 20 + 80 + 24 + 16 +
        // 48 = 188 bytes.
        bw.Write(streamGos.Length);

        // ストリームエリアの位置と大きさ
        for (int i = 0; i < streamGos.Length; i++)
        {
            bw.Write((double)streamGos[i].transform.position.x);
            bw.Write((double)streamGos[i].transform.position.y);
            bw.Write((double)streamGos[i].transform.eulerAngles.z);
            Vector3 size = streamGos[i].GetComponent<BoxCollider>().size;
            bw.Write((double)size.x);
            bw.Write((double)size.y);
        }


        // ステージの壁の位置
        GameObject[] stageGos = GameObject.FindGameObjectsWithTag("StageFrame");
        // A wrong count is only logged, and the first match is written anyway. With no match, the
        // [0] index throws.
        if (stageGos.Length != 1)
        {
            Debug.Log("error : stageFrames");
        }
        // 根幹の位置
        bw.Write((double)stageGos[0].transform.position.x);
        bw.Write((double)stageGos[0].transform.position.y);
        bw.Write((double)stageGos[0].transform.position.z);

        // パーツ生成位置
        GameObject[] genPosGos = GameObject.FindGameObjectsWithTag("GeneratePoint");
        if (genPosGos.Length != 1)
        {
            Debug.Log("error : generatePoint");
        }
        // 生成の位置
        bw.Write((double)genPosGos[0].transform.position.x);
        bw.Write((double)genPosGos[0].transform.position.y);

        // ゴールの位置と角度
        GameObject[] goalGos = GameObject.FindGameObjectsWithTag("Finish");
        if (goalGos.Length != 1)
        {
            Debug.Log("error : goal");
        }
        bw.Write((double)goalGos[0].transform.position.x);
        bw.Write((double)goalGos[0].transform.position.y);
        bw.Write((double)goalGos[0].transform.position.z);
        bw.Write((double)goalGos[0].transform.eulerAngles.x);
        bw.Write((double)goalGos[0].transform.eulerAngles.y);
        bw.Write((double)goalGos[0].transform.eulerAngles.z);
        

        File.WriteAllBytes(path, ms.ToArray());
        bw.Close();

        Debug.Log("save complete! : stage" + stageNum);
    }
}
