/*
 * Runs a helper camera that renders into an HDR texture published globally as _Colorize and passes
 * each rendered frame through a copy of MaskMat. Every frame it moves the camera 20 units ahead of
 * the main camera along its level facing, plus VerticalOffset, and publishes that position as
 * _ColorCamPos. The texture drops from 2048 to 1024 square while masterTextureLimit is above zero,
 * and goes back up when it returns to zero.
 */
using UnityEngine;

public class LocalColorCamScript : MonoBehaviour {
    public Material MaskMat;
    public Vector3 VerticalOffset;

    RenderTexture colorTex;
    Transform m_mainCamTransform;
	bool m_lowResColor = false;

    Vector3 m_facing = Vector3.zero;
    Vector4 m_colorCamPos = Vector4.zero;

    void Start() 
    {
        m_mainCamTransform = GameObject.FindGameObjectWithTag( "MainCamera" ).transform;
        colorTex = RenderTexture.GetTemporary(2048, 2048, 0, RenderTextureFormat.DefaultHDR);
        colorTex.filterMode = FilterMode.Bilinear;
        camera.targetTexture = colorTex;
        Shader.SetGlobalTexture("_Colorize", colorTex);
        MaskMat = new Material(MaskMat);
    }

	void Update()
	{
		// m_lowResColor makes the swap happen once per quality change, not every frame. The camera
		// target and the global binding are pointed at the new texture because the old one is
		// released.
		if( QualitySettings.masterTextureLimit > 0 && !m_lowResColor )
		{
			m_lowResColor = true;

			RenderTexture.ReleaseTemporary( colorTex );
			colorTex = RenderTexture.GetTemporary( 1024, 1024, 0, RenderTextureFormat.DefaultHDR );
			camera.targetTexture = colorTex;
			Shader.SetGlobalTexture( "_Colorize", colorTex );
		}
		else if( m_lowResColor && QualitySettings.masterTextureLimit == 0 )
		{
			m_lowResColor = false;

			RenderTexture.ReleaseTemporary( colorTex );
			colorTex = RenderTexture.GetTemporary( 2048, 2048, 0, RenderTextureFormat.DefaultHDR );
			camera.targetTexture = colorTex;
			Shader.SetGlobalTexture( "_Colorize", colorTex );
		}

		Vector3 playerForward   = m_mainCamTransform.forward;
		m_facing.x              = playerForward.x;
		// The vertical part of the forward vector is dropped so the offset stays level. Looking
		// straight up or down leaves a near-zero vector that Normalize turns into zero, and the
		// camera then sits at the main camera position plus VerticalOffset.
		m_facing.y              = 0.0f;
		m_facing.z              = playerForward.z;
		m_facing.Normalize();

		Vector3 playerPos   = m_mainCamTransform.position + VerticalOffset + m_facing * 20.0f;
		
		transform.position      = playerPos;
		m_colorCamPos.x         = playerPos.x;
		m_colorCamPos.y         = playerPos.y;
		m_colorCamPos.z         = playerPos.z;
		Shader.SetGlobalVector( "_ColorCamPos", m_colorCamPos );
	}

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, MaskMat);
    }

    void OnDestroy()
    {
        // This releases whichever size of texture is current.
        if (colorTex != null)
        {
            RenderTexture.ReleaseTemporary(colorTex);
            colorTex = null;
        }
    }

}
