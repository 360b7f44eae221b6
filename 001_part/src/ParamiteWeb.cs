/*
 * Draws a thin camera-facing strip from a top point, fixed when the web is enabled, down to an
 * anchor transform. Awake builds one four-corner mesh and hides the renderer. EnableWeb records
 * the top point, shows the renderer and shapes the strip. While the web is shown and attached,
 * LateUpdate reshapes the strip each frame. After Detach the strip stops updating until Attach is
 * called.
 */
using UnityEngine;

public class ParamiteWeb : MonoBehaviour
{
	private Vector3 m_vecTopAnchor;
	
	public Transform m_cAnchor;
	public float m_fWidth = 0.05f;
	public float m_fVerticalTextureResolution = 1f;
	
	public Material m_cWebMaterial;
	
	[HideInInspector]
	public bool m_bDetached;
	
	[HideInInspector]
	public Vector3 m_vecDetachedBottomAnchor;
	
	private MeshFilter cMeshFilter;
	private Renderer cRenderer;
	
	private void Awake()
	{
		cMeshFilter = GetComponent<MeshFilter>();
		cRenderer = GetComponent<Renderer>();
		
		// Without a material no mesh is built, so EnableWeb also returns early here.
		if(m_cWebMaterial == null)
		{
			cRenderer.enabled = false;
			return;
		}
		
		cRenderer.material = m_cWebMaterial;
		
		CreateMesh();
		
		// The renderer stays hidden until EnableWeb sets the top point; LateUpdate does nothing
		// while it is hidden.
		cRenderer.enabled = false;
	}
	
	private void LateUpdate()
	{
		if(cRenderer.enabled == false)
			return;
		
		if(m_bDetached == false)
			UpdateMesh();
	}
	
	private void CreateMesh()
	{
		Mesh cMesh = new Mesh();
		cMesh.vertices = new Vector3[4];
		cMesh.uv = new Vector2[4];
		cMesh.normals = new Vector3[4];
		cMesh.tangents = new Vector4[4];
		
		int[] triangles = new int[6];
		
		// Triangles 0-1-2 and 0-2-3 cover the quad in the corner order that UpdateMesh fills.
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
		triangles[3] = 0;
		triangles[4] = 2;
		triangles[5] = 3;
		
		cMesh.triangles = triangles;
		
		cMesh.Optimize();
		
		cMeshFilter.sharedMesh = cMesh;
	}
	
	private void UpdateMesh()
	{
		Mesh cMesh = cMeshFilter.sharedMesh;
		
		// Vertices are offsets from the object, so moving it to the top point makes vecBottomPoint
		// relative to it.
		transform.position = m_vecTopAnchor;
		
		Vector3 vecBottomPoint;
		
		if(m_bDetached == false)
			vecBottomPoint = m_cAnchor.position - m_vecTopAnchor;
		else
			vecBottomPoint = m_vecDetachedBottomAnchor - m_vecTopAnchor;
		
		Vector3[] vecVertices = cMesh.vertices;
		
		// Corners lie along the camera's right axis, so the strip faces the view and is 2*m_fWidth
		// wide.
		vecVertices[0] = App.camera.transform.right * -m_fWidth;
		vecVertices[1] = App.camera.transform.right * m_fWidth;
		vecVertices[2] = vecBottomPoint + App.camera.transform.right * m_fWidth;
		vecVertices[3] = vecBottomPoint + App.camera.transform.right * -m_fWidth;
		cMesh.vertices = vecVertices;
		
		Vector2[] uvs = cMesh.uv;
		
		uvs[0] = new Vector2(0, 0);
		uvs[1] = new Vector2(1, 0);
		// V grows with length: a 3-unit strand at resolution 1 runs V from 0 to 3, so the texture
		// tiles three times instead of stretching.
		uvs[2] = new Vector2(1, vecBottomPoint.magnitude * m_fVerticalTextureResolution);
		uvs[3] = new Vector2(0, vecBottomPoint.magnitude * m_fVerticalTextureResolution);
		cMesh.uv = uvs;
		
		Vector3[] normals = cMesh.normals;
		
		normals[0] = -App.camera.transform.forward;
		normals[1] = -App.camera.transform.forward;
		normals[2] = -App.camera.transform.forward;
		normals[3] = -App.camera.transform.forward;
		cMesh.normals = normals;
		
		Vector4[] tangents = cMesh.tangents;
		
		tangents[0] = normals[0];
		tangents[1] = normals[1];
		tangents[2] = normals[2];
		tangents[3] = normals[3];
		cMesh.tangents = tangents;
		
		cMesh.RecalculateBounds();
	}
	
	public void Detach()
	{
		m_bDetached = true;
		
		// Copies the anchor's position, so the bottom stays put even if the anchor moves later.
		m_vecDetachedBottomAnchor = new Vector3(m_cAnchor.position.x, m_cAnchor.position.y, m_cAnchor.position.z);
	}
	
	public void Attach()
	{
		m_bDetached = false;
		
		m_vecDetachedBottomAnchor = Vector3.zero;
	}
	
	public void EnableWeb()
	{
		if(m_cWebMaterial == null)
			return;
		
		renderer.enabled = true;
		
		m_vecTopAnchor = new Vector3(m_cAnchor.position.x, m_cAnchor.position.y, m_cAnchor.position.z);
		
		UpdateMesh();
	}
}
