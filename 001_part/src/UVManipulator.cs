/*
 * Animates texture coordinates on two lists of renderers. Each frame it can scroll the main
 * texture offset, and optionally the normal map's, one way for the first list and the opposite way
 * for the second. It can also stretch the vertical tiling to follow the distance between two
 * bones. Start applies that scale once before the first Update, and Update repeats both steps
 * every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class UVManipulator : MonoBehaviour {
	
	public bool m_bScrollUVs;
	public bool m_bScaleUVs;
	
	public List<Transform> m_lstScrollInDirection;
	public List<Transform> m_lstScrollInOppositeDirection;
	
	public float m_fScrollMultiplier;
	
	public Vector2 m_vecDirection;
	
	public bool m_bScrollNormalMap;
	
	public Transform m_cBoneA;
	public Transform m_cBoneB;

	public float m_fTextureScale = 1f;
	
	void Start () {
		if (m_bScaleUVs) {
			// Only the bones' x and y are used. Tiling is (1, distance / m_fTextureScale), so
			// bones 3 units apart with m_fTextureScale 1.5 give a vertical tiling of 2 while
			// horizontal tiling stays 1.
			var d = (new Vector2(m_cBoneA.position.x, m_cBoneA.position.y) - new Vector2(m_cBoneB.position.x, m_cBoneB.position.y)).magnitude;
			var scale = d / m_fTextureScale;
			
			for (int i = 0; i < m_lstScrollInDirection.Count; i++) {
				m_lstScrollInDirection[i].renderer.material.SetTextureScale("_MainTex", new Vector2(1f, scale));
				// The normal map gets the same tiling only when m_bScrollNormalMap is set, which
				// keeps it aligned with the main texture.
				if (m_bScrollNormalMap) {
					m_lstScrollInDirection[i].renderer.material.SetTextureScale("_BumpMap", new Vector2(1f, scale));
				}
			}
			for (int i = 0; i < m_lstScrollInOppositeDirection.Count; i++) {
				m_lstScrollInOppositeDirection[i].renderer.material.SetTextureScale("_MainTex", new Vector2(1f, scale));
				if (m_bScrollNormalMap) {
					m_lstScrollInOppositeDirection[i].renderer.material.SetTextureScale("_BumpMap", new Vector2(1f, scale));
				}
			}
		}
	}
	
	void Update () {
		if (m_bScrollUVs) {
			// The offset scales with frame time: direction (0,1), multiplier 0.5 and a 0.02 s
			// frame move v by 0.01. The second list subtracts the same amount.
			var offset = m_vecDirection * (Time.deltaTime * m_fScrollMultiplier); // Arbitary
			for (int i = 0; i < m_lstScrollInDirection.Count; i++) {
				var x = m_lstScrollInDirection[i].renderer.material.GetTextureOffset("_MainTex") + offset;
				x = LoopVector2(x);
				m_lstScrollInDirection[i].renderer.material.SetTextureOffset("_MainTex", x);
				
				if (m_bScrollNormalMap) {
					var x2 = m_lstScrollInDirection[i].renderer.material.GetTextureOffset("_BumpMap") + offset;
					x2 = LoopVector2(x2);
					m_lstScrollInDirection[i].renderer.material.SetTextureOffset("_BumpMap", x2);
				}
			}
			
			for (int i = 0; i < m_lstScrollInOppositeDirection.Count; i++) {
				var x = m_lstScrollInOppositeDirection[i].renderer.material.GetTextureOffset("_MainTex") - offset;
				x = LoopVector2(x);
				m_lstScrollInOppositeDirection[i].renderer.material.SetTextureOffset("_MainTex", x);
				
				if (m_bScrollNormalMap) {
					var x2 = m_lstScrollInOppositeDirection[i].renderer.material.GetTextureOffset("_BumpMap") - offset;
					x2 = LoopVector2(x2);
					m_lstScrollInOppositeDirection[i].renderer.material.SetTextureOffset("_BumpMap", x2);
				}
			}
		}
		
		if (m_bScaleUVs) {
			var d = (new Vector2(m_cBoneA.position.x, m_cBoneA.position.y) - new Vector2(m_cBoneB.position.x, m_cBoneB.position.y)).magnitude;
			var scale = d / m_fTextureScale; // Arbitrary
			
			for (int i = 0; i < m_lstScrollInDirection.Count; i++) {
				m_lstScrollInDirection[i].renderer.material.SetTextureScale("_MainTex", new Vector2(1f, scale));
				if (m_bScrollNormalMap) {
					m_lstScrollInDirection[i].renderer.material.SetTextureScale("_BumpMap", new Vector2(1f, scale));
				}
			}
			for (int i = 0; i < m_lstScrollInOppositeDirection.Count; i++) {
				m_lstScrollInOppositeDirection[i].renderer.material.SetTextureScale("_MainTex", new Vector2(1f, scale));
				if (m_bScrollNormalMap) {
					m_lstScrollInOppositeDirection[i].renderer.material.SetTextureScale("_BumpMap", new Vector2(1f, scale));
				}
			}
		}
	}
	
	/// <summary>
	/// Mathf.Repeat wraps each component into [0,1), so 1.03 becomes 0.03 and -0.02 becomes 0.98.
	/// This keeps stored offsets from growing without bound while scrolling continues.
	/// </summary>
	private Vector2 LoopVector2(Vector2 vec) {
		Vector2 n;
		n.x = Mathf.Repeat(vec.x, 1f);
		n.y = Mathf.Repeat(vec.y, 1f);
		return n;
	}
}
