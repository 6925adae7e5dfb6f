/*
 * Once, in Start, swaps the materials on this object's renderer, Image and RawImage for the ones
 * FXManager.ReplaceSharedMaterial returns.
 */
using UnityEngine;

public class ReplaceSharedMaterial : MonoBehaviour 
{
	void Awake()
	{
		// GetComponent returns the first ReplaceSharedMaterial on the object, so any later
		// duplicate fails this assertion.
		UtilityMethods.Assert( this == GetComponent<ReplaceSharedMaterial>(), "Duplicate ReplaceSharedMaterial detected", gameObject );
	}

	// Use this for initialization
	void Start () 
	{
        UnityEngine.UI.Image qguiComponent   = GetComponent< UnityEngine.UI.Image >();
        UnityEngine.UI.RawImage qguiRawImage = GetComponent< UnityEngine.UI.RawImage >();

        if (renderer)
        {
            if (renderer.sharedMaterials.Length > 1)
            {
                // The whole array is rebuilt and assigned at once, because sharedMaterials hands
                // back a copy and writing into that copy would not change the renderer.
                Material[] materialSet = new Material[renderer.sharedMaterials.Length];
                for (int i = 0; i < renderer.sharedMaterials.Length; ++i)
                {
                    Material curMaterial = renderer.sharedMaterials[i];
                    Material replacement = FXManager.ReplaceSharedMaterial(curMaterial);
                    materialSet[i] = replacement;
                }
                renderer.sharedMaterials = materialSet;
            }
			else
			{
	            // Renderers with zero or one material take this path.
	            Material curMaterial = renderer.sharedMaterial;
	            Material replacement = FXManager.ReplaceSharedMaterial(curMaterial);
                renderer.sharedMaterial = replacement;
			}
        }

        if( qguiComponent )
        {
            qguiComponent.material = FXManager.ReplaceSharedMaterial( qguiComponent.material );
        }

        if( qguiRawImage )
        {
            qguiRawImage.material = FXManager.ReplaceSharedMaterial( qguiRawImage.material );
        }
	}
}
