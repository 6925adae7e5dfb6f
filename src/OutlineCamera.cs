/*
 * A camera image effect that draws an outline pass and a low-resolution pass over the main
 * camera's image, and it also runs in the editor. Update keeps the per-instance blur and combine
 * materials in step with the render-target size. OnPreRender takes temporary render textures,
 * publishes them as global shader textures, renders the OutlineCam child with OutlineShader while
 * the sun light is off, and prepares the low-res buffers. OnRenderImage combines and blurs the
 * outline, passes the results to the low-res material and writes the destination. It then releases
 * every temporary taken in OnPreRender, so the two methods must run as a pair each frame.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class OutlineCamera : MonoBehaviour {
    public bool m_outlineActive = true;
    public bool m_lowresActive = true;
    public Shader OutlineShader;
	
    public Material BlurMat;
    public Material ApplyMat;
    public Material LowResMat;
	
    public Material DepthCombiner;
    public Material DepthOutput;
    /// <summary>
    /// Normalised full-viewport rectangle passed to SetupLowRes.
    /// </summary>
    Rect FullRect = new Rect(0, 0, 1, 1);
    
    public Texture m_replacementOutlineDepth;
    public Texture m_replacementSpaceDepth;
    Material m_burMatReplace;
    Material m_ApplyMatReplace;
    Material m_lowResMatReplace;
    Material m_CombineReplace;
    
    public RenderTexture OutlineTex;	
	private Camera cam;
    float storedShadowDist;
    public Material CombineMaterial;
	private RenderTexture TempOutline;
	private RenderTexture BlurredLine;
	
	private RenderTexture LowResDepth;
	private RenderTexture LowResTex;
    
	private RenderTexture CombinedTex;
    public Shader[] TranslucentShaders;
    Camera mainCam;
    LowResWorldPostFX m_lowResFXScript;
    public Light m_Sunlight;
	
    int m_lastKnownScreenWidth;
    int m_lastKnownScreenHeight;
    
    void Awake() {
        m_lowResFXScript = new LowResWorldPostFX();
        // Re-reads the quality shadow distance whenever the stored value is zero or no longer
        // matches.
        if (storedShadowDist == 0 || storedShadowDist != QualitySettings.shadowDistance) {
            storedShadowDist = QualitySettings.shadowDistance;
        }
        if (m_outlineActive == true)
            cam = transform.FindChild("OutlineCam").GetComponent<Camera>();

        mainCam = gameObject.camera;
        
        if (LowResMat == null) {
            LowResMat = Resources.Load("Materials/LowRes", typeof(Material)) as Material;
        }
        m_lowResFXScript.InitLowRes(mainCam);
        
        // Initialize
        m_lastKnownScreenWidth = 0;
        m_lastKnownScreenHeight = 0;
        
        // Currently delegate modifiable materials
        m_ApplyMatReplace = new Material(ApplyMat);
        m_CombineReplace = new Material(CombineMaterial);
        m_burMatReplace = new Material(BlurMat);
        m_lowResMatReplace = new Material(LowResMat);

        // Setup material parameters
        CheckForScreenSizeChange();
        
    }
    
    void Update() {
        CheckForScreenSizeChange();
    }
    
    
    void CheckForScreenSizeChange() {
        int screenWidth;
        int screenHeight;
        // When the camera renders into a texture, that texture's size is used instead of the
        // screen's.
        if (camera.targetTexture == null) {
            screenWidth = Screen.width;
            screenHeight = Screen.height;
        } else {
            screenWidth = camera.targetTexture.width;
            screenHeight = camera.targetTexture.height;
        }
        // These are the values that should change as a user attempts 
        // to resize the window
        bool hasResized = (
            (screenWidth != m_lastKnownScreenWidth) ||
            (screenHeight != m_lastKnownScreenHeight)
        );
        if (hasResized) {
            if(m_burMatReplace != null) {
                // Sizes are pushed only when they change, which avoids setting them every frame.
                m_burMatReplace.SetFloat("_ScreenWidth", screenWidth);
                m_burMatReplace.SetFloat("_ScreenHeight", screenHeight);
            }
            if(m_CombineReplace != null) {
                m_CombineReplace.SetFloat("_ScreenWidth", screenWidth);
                m_CombineReplace.SetFloat("_ScreenHeight", screenHeight);
            }
            // Update known size values
            m_lastKnownScreenWidth = screenWidth;
            m_lastKnownScreenHeight = screenHeight;
        }
    }
    
    void OnPreRender() {
        int lowResPixelHeight = 240;
        // The low-res buffers are always 240 pixels high, with the width taken from the aspect
        // ratio: 16:9 gives FloorToInt(240 × 1.777…) = 426.
        int lowResPixelWidth = Mathf.FloorToInt(lowResPixelHeight * camera.aspect);
        LowResDepth = RenderTexture.GetTemporary(lowResPixelWidth, lowResPixelHeight, 16, RenderTextureFormat.ARGBFloat);
        LowResTex = RenderTexture.GetTemporary(lowResPixelWidth, lowResPixelHeight, 16, RenderTextureFormat.ARGBFloat);
        // Taken at the last size recorded by CheckForScreenSizeChange, so Update must have run on
        // the current size first.
        OutlineTex = RenderTexture.GetTemporary (m_lastKnownScreenWidth, m_lastKnownScreenHeight, 16, RenderTextureFormat.ARGB32);
        // Publishes the texture globally under this name so any shader can sample it.
        OutlineTex.SetGlobalShaderProperty("_OutlineDepth");
        LowResDepth.SetGlobalShaderProperty("_SDepth");
        
        if(m_Sunlight != null) {
            // The sun is switched off for the outline and low-res setup renders and switched back
            // on at the end of this method.
            m_Sunlight.enabled = false;
        }
        //Check for changes to shadow distances
        if (storedShadowDist == 0 || storedShadowDist != QualitySettings.shadowDistance) {
            storedShadowDist = QualitySettings.shadowDistance;
        }
        if (m_outlineActive == true) {
            //Copy properties for the outline camera
            if (cam.fieldOfView != mainCam.fieldOfView) {
                cam.fieldOfView = mainCam.fieldOfView;
            }

            if (cam.aspect != mainCam.aspect) {
                cam.aspect = mainCam.aspect;
            }
            
            TempOutline = RenderTexture.GetTemporary (m_lastKnownScreenWidth, m_lastKnownScreenHeight, 16, RenderTextureFormat.ARGBFloat);
        
            if (!RenderOptimizationManager.m_lowQualityShader) {
                // The blur target is needed only by the high-quality path in OnRenderImage, which
                // is why its release is guarded.
                BlurredLine = RenderTexture.GetTemporary (m_lastKnownScreenWidth, m_lastKnownScreenHeight, 16, RenderTextureFormat.ARGBFloat);
            }
            cam.targetTexture = OutlineTex;
            // Objects are drawn with the replacement shader according to their RenderEffect tag,
            // and the result goes into OutlineTex.
            cam.RenderWithShader (OutlineShader, "RenderEffect");
        }
        if (m_lowresActive == true) {
            // Point filtering samples the nearest texel, so the low-res buffers stay blocky.
            LowResTex.filterMode = FilterMode.Point;
            LowResDepth.filterMode = FilterMode.Point;
            m_lowResFXScript.SetupLowRes(mainCam, ref LowResDepth, ref LowResTex, FullRect, DepthOutput);
        }
        if (m_Sunlight != null) {
            m_Sunlight.enabled = true;
        }
    }
    
    [ImageEffectOpaque()]
    void OnRenderImage (RenderTexture source, RenderTexture destination) {
        if (m_outlineActive == true) {
            if (!RenderOptimizationManager.m_lowQualityShader) {
                m_CombineReplace.SetTexture("_OutlineTex", OutlineTex);
                // High-quality chain: the scene and outline are combined into TempOutline, blurred
                // into BlurredLine, and both outline textures are handed to the low-res material.
                Graphics.Blit (source, TempOutline, m_CombineReplace, 0);
                Graphics.Blit (TempOutline, BlurredLine, m_burMatReplace, 0);
                m_lowResMatReplace.SetTexture("_BlurOutlineTex", BlurredLine);
                m_lowResMatReplace.SetTexture("_OutlineDepthTex", OutlineTex);
            } else {
                m_lowResMatReplace.SetTexture("_OutlineTex", OutlineTex);
            }
        } else {
            // With the outline off, the source is copied straight through first; the low-res pass
            // below may then overwrite the destination.
            Graphics.Blit (source, destination);
        }
        if (m_lowresActive) {
            if (RenderOptimizationManager.m_lowQualityShader) {
                LowResWorldPostFX.RenderLowRes(source, ref destination, m_lowResMatReplace, LowResTex, LowResDepth);
            } else {
                LowResWorldPostFX.RenderLowRes(source, ref destination, m_lowResMatReplace, LowResTex, LowResDepth);
            }
        } else if (m_outlineActive) {
            // With the outline on and low-res off, the plain source is copied to the destination.
            Graphics.Blit (source, destination);
        }
        if (m_outlineActive) {
            if (BlurredLine) {
                // Every temporary from OnPreRender is returned here, and the fields are cleared so
                // that no released texture is used in a later frame.
                RenderTexture.ReleaseTemporary (BlurredLine);
            }
            RenderTexture.ReleaseTemporary (TempOutline);
        }
        
        RenderTexture.ReleaseTemporary (OutlineTex);
        RenderTexture.ReleaseTemporary (LowResTex);
        RenderTexture.ReleaseTemporary (LowResDepth);
        OutlineTex = null;
        BlurredLine = null;
        TempOutline = null;
        CombinedTex = null;
    }
}
