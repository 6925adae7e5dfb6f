/*
 * Makes a mesh appear and grow each time the object is enabled. OnEnable starts a coroutine that
 * waits a random real-time delay between MinRange and MaxRange and then sets ScalingUp; Update
 * shows the renderer and raises MyScale at ScaleSpeed per real second up to a random MaxScale
 * picked in Start. MyScale is not reset, so after the first grow the object reappears at full
 * size.
 */
using UnityEngine;
using System.Collections;

public class ScaleIn : MonoBehaviour {

    public float MaxRange = 0.3f;
    private float MaxScale = 1.0f;
    public float MinScaleRange = 1.0f, MaxScaleRange = 1.3f;
    public float MinRange = 0.0f;
    public float ScaleSpeed = 3.0f;

    private MeshRenderer MyRenderer;

    public float MyScale=0;

    private bool ScalingUp=false;


    private Vector3 OriginalScale;

    void Start() 
    {
        MyRenderer = this.gameObject.GetComponent<MeshRenderer>();

        MyRenderer.enabled = false;

        // The target is picked once; with the defaults it lies between 1.0 and 1.3, for example
        // 1.15.
        MaxScale = Random.Range(MinScaleRange,MaxScaleRange);

        OriginalScale = this.gameObject.transform.localScale;
    }
    void Update()
    {
        // While execution is paused, the scale holds still.
        if ( GlobalManagers.s_isAppExecutionPaused ) { return; }
        if (ScalingUp)
        {

            if(MyScale>MaxScale)
            {
                MyScale = MaxScale;
            }

            MyRenderer.enabled = true;
            this.gameObject.transform.localScale = OriginalScale * MyScale;
            // The scale is applied before the increment; at ScaleSpeed 3, growing from 0 to 1.15
            // takes about 0.38 real seconds.
            MyScale += UtilityMethods.GetSafeDeltaRealTime() * ScaleSpeed;
            
            // The final clamp sets exactly MaxScale and ends the growth.
            if (MyScale >= MaxScale)
            {
                MyScale = MaxScale;
                this.gameObject.transform.localScale = OriginalScale * MyScale;
                ScalingUp = false;
            }
        }
    }

    IEnumerator DelayedScale()
    {
        yield return UtilityMethods.WaitForRealtimeSeconds(this, Random.Range(MinRange, MaxRange));
        ScalingUp = true;
    }
    void OnDisable()
    {
        // The renderer is fetched here as well, so OnDisable works even if Start has not yet run.
        MyRenderer = this.gameObject.GetComponent<MeshRenderer>();

        MyRenderer.enabled = false;

        ScalingUp = false;
    }
    void OnEnable()
    {
        StartCoroutine( this.DelayedScale());

        
    }
}
