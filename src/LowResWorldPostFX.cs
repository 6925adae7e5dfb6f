/*
 * Drives an extra camera that renders a subset of layers into caller-owned textures and blends
 * them into the frame. InitLowRes must run first: it finds or creates a child named LowRes on the
 * main camera, gives it a camera copied from the main one and restricts that camera to
 * m_lowresLmask. SetupLowRes then renders into CamTex and derives CamDepth from it with
 * DepthOutput, and RenderLowRes hands both textures to LowResMat and blits the frame through it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LowResWorldPostFX
{
    //temp value for setting low res mask
    public LayerMask m_lowresLmask = (LayerMask)(0x6D000000);

    public GameObject m_lowResObject = (null);
    public Camera m_lowResCam = null;

    public void InitLowRes( Camera mainCam )
    {
        Transform lowResTrans = mainCam.transform.FindChild("LowRes");

        if (null != lowResTrans)
        {
            m_lowResObject = lowResTrans.gameObject;
        }
        else
        {
            m_lowResObject = new GameObject("LowRes");
        }

        m_lowResObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
        lowResTrans = m_lowResObject.transform;

        if ( m_lowResObject.camera )
        {
            m_lowResCam = m_lowResObject.camera;
        }
        else
        {
            m_lowResCam = (Camera)m_lowResObject.AddComponent<Camera>();
        }

        // CopyFrom also copies the culling mask, so the mask is set after it.
        m_lowResCam.CopyFrom(mainCam);
        m_lowResCam.cullingMask = m_lowresLmask;
        // Parenting with zero local position and rotation makes the low-res camera follow the main
        // camera exactly.
        lowResTrans.SetParent(mainCam.transform);
        lowResTrans.localPosition = Vector3.zero;
        lowResTrans.localRotation = Quaternion.identity;
    }

    public void SetupLowRes( Camera mainCam, ref RenderTexture CamDepth, ref RenderTexture CamTex, Rect CamRect, Material DepthOutput)
    {
        // FOV and aspect are synced every call so later changes to the main camera carry over.
        if (m_lowResCam.fieldOfView != mainCam.fieldOfView)
        {
            m_lowResCam.fieldOfView = mainCam.fieldOfView;
        }

        if (m_lowResCam.aspect != mainCam.aspect)
        {
            m_lowResCam.aspect = mainCam.aspect;
        }

        m_lowResCam.renderingPath = RenderingPath.DeferredLighting;
        m_lowResCam.targetTexture = CamTex;
        m_lowResCam.Render();

        // The rect is assigned after Render, so it first takes effect on the following call.
        m_lowResCam.rect = CamRect;

        Graphics.Blit(CamTex, CamDepth, DepthOutput);
        
    }

    public static void RenderLowRes(RenderTexture source, ref RenderTexture destination, Material LowResMat, RenderTexture CamTex, RenderTexture CamDepth )
    {   
        LowResMat.SetTexture("_SpaceTex", CamTex);
        LowResMat.SetTexture("_SpaceDepth", CamDepth);
        
        Graphics.Blit(source, destination, LowResMat);
    }
}
