/*
 * Scrolls the main texture of one renderer material sideways at a steady rate.
 */
using UnityEngine;

public class uvscroll : MonoBehaviour {
	
	public float scrollSpeed = 0.01f;
	public int matID = 1;
	
	float offset = 0;
	
	private Renderer myRenderer;
	
	
	void Update () {
		// matID indexes the materials array, so the renderer needs more than matID materials.
		myRenderer.materials[matID].SetTextureOffset("_MainTex", new Vector2(offset, 0));
		offset += Time.deltaTime * scrollSpeed;
	}
	
	void Awake(){
		myRenderer = this.renderer;
	}
}
