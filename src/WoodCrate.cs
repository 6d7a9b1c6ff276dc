using UnityEngine;

public class WoodCrate : MonoBehaviour {

	public int stageNum;
	public float initAccel;
	public float maxTorque;
	public Vector3 startPos;

	private Rigidbody rb;

	void Initialize(){
		// A random angle from 0 to 2π picks the drift direction; sine and cosine make its length
		// always initAccel.
		var angle = Random.Range (0.0f, 2.0f*Mathf.PI);
		rb = GetComponent<Rigidbody> ();
		// 本体の初期設定
		rb.MovePosition(startPos);
		rb.MoveRotation(Quaternion.identity);
		// 外から漂ってくるように力をくわえる
		rb.AddForce (Mathf.Sin(angle)*initAccel, Mathf.Cos(angle)*initAccel, 0.0f,ForceMode.Acceleration); 
		rb.AddTorque(Random.Range (0.0f, maxTorque), Random.Range (0.0f, maxTorque), Random.Range (0.0f, maxTorque));

	}

	void OnEnable(){
		// Runs the setup once each time the crate is enabled, the first time included, so a
		// re-enabled crate again starts at startPos with a new push and spin.
		Initialize ();
	}
	
	// Update is called once per frame
	void Update () {
	}

}
