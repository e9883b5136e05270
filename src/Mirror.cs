/*
 * Swaps the renderer's main texture between the interior and exterior textures.
 */
using UnityEngine;

public class Mirror : MonoBehaviour 
{
	public Texture exterior;
	public Texture interior;
	
	public void SwitchMirrors(bool on) 
	{
		if (on) 
		{
			renderer.material.mainTexture = interior;
		}
		else 
		{
			renderer.material.mainTexture = exterior;
		}
	}
}
