/*
 * A camera component that applies a list of PostAnimationFX screen effects. Update advances each
 * effect, and OnRenderImage chains their materials so that each effect's output feeds the next.
 */
using UnityEngine;
using System.Collections.Generic;

public class PostProcessFX : MonoBehaviour 
{
    public List<PostAnimationFX> FX;
    private List<PostAnimationFX>.Enumerator fxIterator;
    RenderTexture PostTexture;
    void Update()
    {
		float deltaTime = UtilityMethods.GetSafeDeltaRealTime();
        fxIterator = FX.GetEnumerator();
        while (fxIterator.MoveNext())
        {
			bool ranOutOfTime = fxIterator.Current.TickFX( deltaTime );
			// Effects that come after a finished one skip their tick for that frame.
			if( ranOutOfTime )
			{
				//exit loop to avoid crash having removed item
				break;
			}
        }
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (FX.Count > 0)
        {
            PostTexture = RenderTexture.GetTemporary(source.width, source.height, 0, source.format);
            Graphics.Blit(source, PostTexture);
            fxIterator = FX.GetEnumerator();
            
            PostAnimationFX fxItem;
            bool doRestartFlag = false;
            while (fxIterator.MoveNext())
            {
                fxItem = fxIterator.Current;
                fxItem.SetFloat(fxItem.Intensity);
                // From the second effect on, the previous result in destination is copied back
                // into the temporary texture so it becomes the next input; with one effect, the
                // copied source goes straight through its material.
                if (doRestartFlag)
                {
                    Graphics.Blit(destination, PostTexture);
                }
                Graphics.Blit(PostTexture, destination, fxItem.GetMat());
                doRestartFlag = true;
            }
            RenderTexture.ReleaseTemporary(PostTexture);
        }

        else
        {
            // With no effects, the image passes through unchanged.
            Graphics.Blit(source, destination);
        }
        
    }
}
