/*
 * Builds one stage from a binary record. LoadStage reads the stage number from PlayerPrefs, loads
 * the matching TextAsset from Resources, writes its bytes to a file under data/ and reads them
 * back in a fixed order. Each section of the record drives one of the private Inst methods, which
 * instantiate a prefab and parent it under a fresh StageHolder object. Destroying that holder on
 * the next load removes the whole previous stage.
 */
using UnityEngine;
using System.IO;

public class StageManager : MonoBehaviour {

	private const int StageCount = 10;

	public GameObject[] stageFrames;
	public GameObject streamPrefab;
	public GameObject goalPrefab;
	public GameObject generatePointPrefab;

	/// <summary>
	/// These are valid only after LoadStage has reached GeneratePointInst and GoalInst; before that
	/// the backing fields are null.
	/// </summary>
	public Transform GeneratePoint{get{return generatePoint.transform;}}
	public Transform GoalObject{get{return goalObject.transform;}}
	public int BodyCount{get{return bodyCount;}}
	public int JetCount{get{return jetCount;}}
	public int FloatCount{get{return floatCount;}}

	private int stageNum;
	private int bodyCount;
	private int jetCount;
	private int floatCount;

	private GameObject stageHolder;
	private GameObject generatePoint;
	private GameObject goalObject;

	private byte[] raw_data;
	private string fileName;
	public bool debug;

	public void LoadStage(){
		stageNum = PlayerPrefs.GetInt("StageNum");
		Debug.Log ("Load Stage "+stageNum);
		if(stageHolder != null){
			Destroy(stageHolder);
		}
		stageHolder = new GameObject("StageHolder");

		// The d3 format pads to three digits, so stage 7 loads Resources path Stage/stage_007 and
		// writes data/Stage/stage_007.bytes.
		string stagePath = "Stage/stage_"+stageNum.ToString ("d3");
		fileName = stagePath + ".bytes";
		TextAsset stageFile = Resources.Load (stagePath) as TextAsset;
		raw_data = stageFile.bytes;
		string filePath = "data/"+fileName;
		File.WriteAllBytes (filePath, raw_data);


		// The using declaration closes the file if a read throws (a truncated file, say).
		using FileStream fs = new FileStream (filePath, FileMode.Open, FileAccess.Read);
		BinaryReader br = new BinaryReader (fs);
		// The record opens with its own stage number. On a mismatch the load stops after the old
		// stage was already destroyed, leaving an empty holder and the previous counts.
		int fileStageNum = br.ReadInt32 ();
		if (fileStageNum != stageNum) {
			Debug.Log ("failed!");
			br.Close ();
			return;
		}
		bodyCount = br.ReadInt32 ();
		jetCount = br.ReadInt32 ();
		floatCount = br.ReadInt32 ();
		if(debug){
			bodyCount = jetCount = floatCount = 99;
		}
		int streamCount = br.ReadInt32 ();
		for (int i = 0; i < streamCount; i++) {
			// Each stream takes five doubles: x, y, z rotation in degrees, box width and box
			// height. C# evaluates arguments left to right, so the reads keep the file order.
			// After the streams come three doubles for the frame, two for the generate point and
			// six for the goal.
			StreamInst (new Vector3 ((float)br.ReadDouble (), (float)br.ReadDouble (), 0.0f),  
									Quaternion.Euler (0, 0, (float)br.ReadDouble ()), new Vector3 ((float)br.ReadDouble (), (float)br.ReadDouble (), 0.0f)); 	
		}
		StageFrameInst (new Vector3 ((float)br.ReadDouble (), (float)br.ReadDouble (), (float)br.ReadDouble ()));

		GeneratePointInst (new Vector3 ((float)br.ReadDouble (), (float)br.ReadDouble (), 0));
		GoalInst (new Vector3 ((float)br.ReadDouble (), (float)br.ReadDouble (), (float)br.ReadDouble ()), new Vector3 ((float)br.ReadDouble (), (float)br.ReadDouble (), (float)br.ReadDouble ()));
		br.Close ();
		return;
	}

	public void SetGenPosEnable(bool enable){
		generatePoint.SetActive (enable);
	}
		
	// 流れ
	void StreamInst(Vector3 pos, Quaternion quaternion, Vector3 size){
		GameObject stream = Instantiate (streamPrefab, pos, quaternion);
		BoxCollider col = stream.GetComponent<BoxCollider> ();
		col.transform.rotation = quaternion;
		col.size = size;
		stream.transform.SetParent (stageHolder.transform);
		// Awake and OnEnable already ran inside Instantiate with the prefab's collider size, so
		// Initialize must run again now that the size is set.
		var sr = stream.GetComponent<StreamArea> ();
		sr.Initialize ();
	}

	// 生成場所
	void GeneratePointInst(Vector3 pos){
		generatePoint = Instantiate (generatePointPrefab, pos, Quaternion.identity);
		generatePoint.transform.position = pos;
		generatePoint.transform.SetParent (stageHolder.transform);
	}

	// ゴール
	void GoalInst(Vector3 pos, Vector3 euler){
		goalObject = Instantiate (goalPrefab, pos, Quaternion.identity);
		goalObject.transform.eulerAngles = euler;
		goalObject.transform.SetParent (stageHolder.transform);
	}

	// 箱
	void StageFrameInst(Vector3 pos){
		// Stage numbers start at 1 here, so stage 1 uses stageFrames[0].
		var frame = Instantiate (stageFrames[stageNum-1], pos, Quaternion.identity);
		frame.transform.SetParent (stageHolder.transform);
	}
}
