/*
 * Swaps materials on a renderer and restores them later. Init records the renderer's shared
 * materials once, DoSwap writes materialToSet into slot 0, slot 1 or every slot depending on the
 * mode, and OnReuse puts the recorded array back.
 */
using UnityEngine;

[System.Serializable]
public class SwapMaterial {
	public enum Mode {
		ReplaceFirst,
		ReplaceSecond,
		ReplaceAll
	}
	public Renderer targetRenderer;
	public Material materialToSet;
	public Mode materialReplaceMode;
	
	/// <summary>
	/// Captured on the first Init and never refreshed, so it holds the materials from before any
	/// swap.
	/// </summary>
	private Material[] initialMaterials = null;
	
	//
	// Methods
	//
	public void OnReuse()
	{
		Init();
		
		if ( targetRenderer != null ) {
			if ( initialMaterials != null && initialMaterials.Length > 0 ) {
				targetRenderer.materials = initialMaterials;
			}
		}
	}

	public void DoSwap()
	{
		Init ();
		
		if ( targetRenderer != null ) {
			if ( materialToSet != null ) {
				Material[] sharedMaterials = targetRenderer.sharedMaterials;
				switch ( materialReplaceMode )
				{
				    case Mode.ReplaceFirst:
						// ReplaceSecond needs at least two material slots on the renderer, and
						// ReplaceFirst at least one, or the indexing throws.
						sharedMaterials[0] = materialToSet;
						break;
					case Mode.ReplaceSecond:
						sharedMaterials[1] = materialToSet;
						break;
					default:
						for ( int i = 0; i < targetRenderer.materials.Length; i++ ) {
							sharedMaterials[i] = materialToSet;
						}
						break;
				}
				targetRenderer.materials = sharedMaterials;
			}
		}
	}

	public void Init()
	{
		if ( initialMaterials == null ) {
			if ( targetRenderer != null ) {
				initialMaterials = targetRenderer.sharedMaterials;
			}
		}
	}
}
