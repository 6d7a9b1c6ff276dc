/*
 * Draws a patch of moving streaks inside a box collider and pushes Player-tagged bodies that stay
 * in it. Initialize sizes the arrays from particleCount and scatters centers across the collider's
 * width and height. Each frame, Update moves the centers along local y at their own speeds, then
 * rebuilds every quad into the one mesh. The wind force is fixed inside Initialize from the z
 * rotation, so Initialize must run again after the rotation or box size changes.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]

public class StreamArea : MonoBehaviour {

	public int particleCount;
	public float windPower;
	// 下から上に流れる力
	public float streamMaxSpeed;
	public float streamMinSpeed;
	public float streamLength;
	public float streamWidth;
	public Material material;

	private Vector3 windDirection;
	private float width;
	private float height;
	private MeshRenderer mr;
	private MeshFilter mf;
	private Mesh mesh;
	private Vector3[] center;
	private Vector3[] vertices;
	private Vector2[] uv;
	private int[] triangles;
	private float[] speed;

	// Use this for initialization
	void Awake () {
		Initialize();
	}

	// in case cloned
	void OnEnable(){
		Initialize ();
	}

	/// <summary>
	/// Called on Awake, OnEnable and again by the loader, so every call rebuilds all arrays and a
	/// new mesh (destroying the one before) from the current box size and rotation.
	/// </summary>
	public void Initialize(){
		var box = GetComponent<BoxCollider> ();
		Vector3 size = box.size;
		width = size.x;
		height = size.y;
		// Adding 90 degrees makes zero rotation blow along +y: z = 0 gives (0, windPower, 0), and
		// z = 90 gives (-windPower, 0, 0).
		float radian = (transform.eulerAngles.z + 90) * Mathf.Deg2Rad;
		windDirection = new Vector3 (Mathf.Cos (radian) * windPower, Mathf.Sin (radian) * windPower, 0);
		center = new Vector3[particleCount];
		// Each particle owns four vertices and six triangle indices, so particle i uses vertices
		// 4i to 4i+3.
		vertices = new Vector3[particleCount * 4]; 
		uv =  new Vector2[particleCount * 4]; 
		triangles = new int[particleCount * 6];	
		speed = new float[particleCount];

		mf = GetComponent<MeshFilter>();
		mr = GetComponent<MeshRenderer>();
		if (mesh != null) {
			Destroy (mesh);
		}
		mesh = new Mesh();
		mesh.name = "ActiveParticleMesh";

		float px = width / 2;
		float nx = -width / 2;
		float py = height / 2;
		float ny = -height / 2;
		for (int i = 0; i < particleCount; i++) {
			center[i] = new Vector3 (Random.Range(nx, px), Random.Range(ny, py), 0);
			speed[i] = Random.Range(streamMinSpeed, streamMaxSpeed);
		}

		UpdateVertexPosition();
		mf.mesh = mesh;
		mr.material = material;
	}

	// Update is called once per frame
	void Update () {
		UpdateCenterPosition();
		UpdateVertexPosition();
	}

	// 中心位置の更新
	private void UpdateCenterPosition () {
		float py = height / 2;
		float ny = -height / 2;
		for (int i = 0; i < particleCount; i++) {
			center[i].y += Time.deltaTime * speed[i];
			// Centers wrap within the box: with height 4, a center moving to 2.1 drops to -1.9.
			// The else branch covers negative speeds.
			if (center[i].y > py) {
				center[i].y -= height;
			} else if (center[i].y < ny) {
				center[i].y += height;
			}
		}
	}

	// 四角形の頂点位置の更新
	private void UpdateVertexPosition () {

		// 上から時計回りに
		Vector3[]	corner = new Vector3[] {
							new Vector3 (0.0f, streamWidth/2,0.0f),
							new Vector3 (streamWidth/2,0.0f,0.0f),
							new Vector3 (0.0f,-streamWidth * streamLength,0.0f),
							new Vector3 (-streamWidth/2,0.0f,0.0f)
			};
		Vector2[] baseUV = new Vector2[] {
							new Vector2 (1, 1),
							new Vector2 (1, 0),
							new Vector2 (0, 0),
							new Vector2 (0, 1)
			};

		for (int i = 0; i < particleCount; i++) {
			Vector3 tempCenter = center[i];
			int v = i * 4;
			vertices[v    ] = tempCenter + corner[0];
			vertices[v + 1] = tempCenter + corner[1];
			// The bottom corner trails streamWidth*streamLength below the center, for example 1.0
			// below for width 0.2 and length 5.
			vertices[v + 2] = tempCenter + corner[2];
			vertices[v + 3] = tempCenter + corner[3];
			
			uv[v    ] = baseUV[0];
			uv[v + 1] = baseUV[1];
			uv[v + 2] = baseUV[2];
			uv[v + 3] = baseUV[3];
			
			int t = i * 6;
			// Two triangles, (v, v+1, v+2) and (v+2, v+3, v), cover the diamond-shaped quad.
			triangles[t    ] = v;
			triangles[t + 1] = v + 1;
			triangles[t + 2] = v + 2;
			triangles[t + 3] = v + 2;
			triangles[t + 4] = v + 3;
			triangles[t + 5] = v;
		}

		// Vertices are assigned before triangles so every index already points at an existing
		// vertex.
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uv;
	}

	// 当たり判定で風を加える
	void OnTriggerStay(Collider other) {
		if (other.CompareTag ("Player")) {
			// This runs on every physics step while the bodies overlap, so the push keeps adding
			// up for as long as the body stays inside.
			other.attachedRigidbody.AddForce (windDirection);
		}
	}
}
