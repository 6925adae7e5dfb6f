/*
 * Renders a separate ghost view for this camera and blends it into the finished frame as an image
 * effect. Update records whether the player body can see ghosts. When it can, OnPreRender renders
 * the ghost camera at quarter resolution into a temporary texture and derives a depth texture from
 * it; during a transition it also renders the transition and depth cameras. OnRenderImage then
 * feeds those textures to the ghost material, composites the frame and releases them, so both
 * callbacks must run in that order each frame. Rotation of the main camera between composited
 * frames accumulates in deltaX and deltaY, which the shaders receive as offsets.
 */
using UnityEngine;

[RequireComponent (typeof(Camera))]
[ExecuteInEditMode]


public class GhostScriptC : MonoBehaviour {

    public Texture noiseTexture;
    public Texture ghostTexture;
    public Texture depthTexture;  
    
    /// <summary>
    /// DepthTex and GhostTex are taken from the temporary pool in OnPreRender and released at the
    /// end of OnRenderImage, so they hold valid data only between those two calls.
    /// </summary>
    private RenderTexture DepthTex;
    private RenderTexture GhostTex;
    private RenderTexture BloodTex;
    private RenderTexture BloodDepth;
    
    // Transition Textures
    private RenderTexture TransitionDepth;
    private RenderTexture TransitionTex;

    private BodyComponentPlayer m_playerBody;
    private EdgeDetectWhiteC    m_EdgeDetect;
    
    public Shader ghostShader;
    public Material GhostTransMat;
    
    private Material m_ghostMaterial;
    private Material m_ghostSolidShader;

    /// <summary>
    /// h and v hold the main camera's current x and y Euler angles; oldH and oldV keep the angles
    /// from the last composited frame.
    /// </summary>
    private float oldH,oldV,h,v;
    public float deltaX;
    public float deltaY;

    public float offsetTweak = 1.0f;

    private Camera GhostCam;
    private Camera DepthCam;
    private Transform m_mainTransform;
    private Camera TransCam;
    private Camera BloodCam;

    private GameObject BloodCamHolder;
    public Material BloodCamMat;

    public Material DepthOutput;

    public bool GhostTransitioning;
    public float TransitionLerp;

    public Light Sunlight;
    Color m_aliveColor;
    Color m_deadColor = Color.black;

    /// <summary>
    /// Set once in Update and read by both render callbacks, so the pre-render pass and the
    /// composite agree on whether ghost textures exist this frame.
    /// </summary>
    bool m_playerCouldSeeGhostsLastFrame = false;

    private void Awake()
    {
		// The child objects GhostCam, DepthCam, TransGhostCam and BloodCam must exist; FindChild
		// returns null otherwise and the chained call throws.
		GhostCam = transform.FindChild("GhostCam").gameObject.GetComponent<Camera>();
		DepthCam = transform.FindChild("DepthCam").gameObject.GetComponent<Camera>();
		TransCam = transform.FindChild("TransGhostCam").gameObject.GetComponent<Camera>();

        // The parent must carry a BodyComponentPlayer, which OnRenderImage reads while the game is
        // playing.
        m_playerBody = transform.parent.GetComponent<BodyComponentPlayer>();
        // The ghost camera's starting background colour is kept as the alive colour; OnRenderImage
        // switches between it and black.
        m_aliveColor = GhostCam.backgroundColor;
        m_EdgeDetect = GhostCam.GetComponent<EdgeDetectWhiteC>();

        // Blood
		BloodCam = transform.FindChild("BloodCam").gameObject.GetComponent<Camera>();
        BloodCam.enabled = false;


        m_ghostMaterial = new Material( ghostShader );

        // GetComponentsInChildren includes this object's own camera, so the loop gives every
        // camera, the main one included, the main camera's field of view and keeps the views lined
        // up.
        Camera[] camArray = GetComponentsInChildren<Camera>();
        Camera mainCam = GetComponent<Camera>();
        m_mainTransform = mainCam.transform;
        float oldFOV = mainCam.fieldOfView;

        for ( int i = camArray.Length, iter = 0; iter < i; iter++ )
        {
            camArray[iter].fieldOfView = oldFOV;
        }
    }

    private void Update()
    {
        // Without a player body, ghosts count as not visible and both render passes are skipped.
        m_playerCouldSeeGhostsLastFrame = null != WorldManager.s_PlayerBody && WorldManager.s_PlayerBody.CanSeeGhosts();
    }

    // Additional camera
    void OnPreRender()
    {   
        if( !m_playerCouldSeeGhostsLastFrame )
        {
            return;
        }

        int w,height;
        if(!camera.targetTexture)
        {
            w = Screen.width;
            height = Screen.height;
        }
        else
        {   
            w = camera.targetTexture.width;
            height = camera.targetTexture.height;
        }

        // Integer division: a 1920x1080 screen gives 480x270 ghost and depth textures.
        GhostTex = RenderTexture.GetTemporary(w/4, height/4, 16);
        // Point filtering on the float target keeps depth values from being blended between
        // texels.
        DepthTex = RenderTexture.GetTemporary(w/4, height/4, 16, RenderTextureFormat.ARGBFloat);
        DepthTex.filterMode = FilterMode.Point;

        Vector3 ctmp = m_mainTransform.eulerAngles;
        h = ctmp.x;
        v = ctmp.y;

        // Mathf.DeltaAngle returns oldH minus h wrapped to -180..180, so h = 350 and oldH = 10 add
        // 20 (times offsetTweak) rather than -340.
        deltaX += Mathf.DeltaAngle(h, oldH) * offsetTweak;
        deltaY += Mathf.DeltaAngle(v, oldV) * offsetTweak;     
        GhostTex.filterMode = FilterMode.Point;

        if(Sunlight != null)
        {
            // Shadows are switched off for the ghost render and set to Soft afterwards, whatever
            // the light's setting was before.
            Sunlight.shadows = LightShadows.None; 
        }
        // Fog is turned off only for the ghost render and the saved setting is put back.
        bool fogEnabled = RenderSettings.fog;
        RenderSettings.fog = false;
        GhostCam.targetTexture = GhostTex;
        GhostCam.Render();
        RenderSettings.fog = fogEnabled;

        Graphics.Blit( GhostTex, DepthTex, DepthOutput );

        if(GhostTransitioning)
        {
			// The depth camera sees layer 22 only while transitioning and is set to layer 8
			// afterwards.
			LayerMask TL = (LayerMask)(1 << 22);
			DepthCam.cullingMask = TL;
			
			// The transition colour is rendered at full resolution and its depth at half
			// resolution.
			TransitionTex = RenderTexture.GetTemporary( w/1, height/1, 24);
			TransitionDepth = RenderTexture.GetTemporary( w/2, height/2, 24, RenderTextureFormat.Depth);
			
			TransCam.targetTexture = TransitionTex;
			TransCam.Render();
			DepthCam.targetTexture = TransitionDepth;
			DepthCam.Render();
			
			LayerMask TLN = (LayerMask)(1 << 8);
			DepthCam.cullingMask = TLN;
        }

        if(Sunlight != null)
        {
            Sunlight.shadows = LightShadows.Soft; 
        }
    }

    // Called by camera to apply image effect
    void OnRenderImage (RenderTexture source, RenderTexture destination)
    {
        if( !m_playerCouldSeeGhostsLastFrame )
        {
            // Nothing was allocated in OnPreRender on this path, so the frame passes through
            // unchanged and only the ghost hints are turned off.
            Graphics.Blit( source, destination );
            FXManager FXManScript = null;
            FXManScript = GlobalManagers.GetInstance().m_FXManager;
            if(FXManScript != null)
            {
                GlobalManagers.GetInstance().m_FXManager.TurnOnGhostHints(false);
            }
            return;
        }

        float playerDead = 0.0f;
        // In edit mode the player body is not queried and playerDead stays 0.
        if ( Application.isPlaying )
        {
            if ( m_playerBody.WasAliveAndWellLastFrame() )
            {
                m_EdgeDetect.enabled = true;
                playerDead = 0.0f;
                GhostCam.backgroundColor = m_aliveColor;
                GlobalManagers.GetInstance().m_FXManager.TurnOnGhostHints(false);
            }
            else
            {
                m_EdgeDetect.enabled = false;
                playerDead = 1.0f;
                GhostCam.backgroundColor = m_deadColor;
                GlobalManagers.GetInstance().m_FXManager.TurnOnGhostHints(true);
            }
        }

        m_ghostMaterial.SetFloat("_PlayerDead", playerDead);
        // The axes are swapped: _deltaX gets the accumulated yaw scaled by -0.5, _deltaY the
        // pitch; a yaw sum of 20 sends -10.
        m_ghostMaterial.SetFloat("_deltaX", deltaY * -(0.5f)); 
        m_ghostMaterial.SetFloat("_deltaY", deltaX);
        m_ghostMaterial.SetTexture("_NoiseTex", noiseTexture);
        m_ghostMaterial.SetTexture("_GhostTex", GhostTex);
        m_ghostMaterial.SetTexture("_DepthTex", DepthTex);

        BloodCamMat.SetTexture("_BloodDepth", BloodDepth);
        BloodCamMat.SetTexture("_BloodColor", BloodTex);

        if(GhostTransitioning)
        {
            GhostTransMat.SetFloat("_deltaX", deltaY * -(0.5f)); 
            GhostTransMat.SetFloat("_deltaY", deltaX);
            GhostTransMat.SetFloat("_Transition", TransitionLerp);
            GhostTransMat.SetTexture("_TDepthTex", TransitionDepth);
            GhostTransMat.SetTexture("_GhostTex", TransitionTex);
            GhostTransMat.SetTexture("_NoiseTex", noiseTexture);
        
        }
        // While transitioning, the ghost pass writes to an intermediate texture of the source's
        // size and format, which the transition material then blits to the destination.
        RenderTexture composite = GhostTransitioning ? RenderTexture.GetTemporary(source.width, source.height, 0, source.format) : destination;
        Graphics.Blit (source, composite, m_ghostMaterial,0);

        if (GhostTransitioning)
        {
            Graphics.Blit( composite, destination, GhostTransMat, 0 );
            RenderTexture.ReleaseTemporary(composite);
        }

        if(GhostTransitioning)
        {
            RenderTexture.ReleaseTemporary(TransitionDepth);
            RenderTexture.ReleaseTemporary(TransitionTex);
        }

        RenderTexture.ReleaseTemporary(GhostTex);
        RenderTexture.ReleaseTemporary(DepthTex);
        // The old angles advance only here, so after frames without ghost vision the next delta
        // covers the whole rotation since the last composited frame.
        oldH = h;
        oldV = v;
    }
}
