using UnityEngine;
using System.Collections;

public class FallSequenceScript : CustomTriggerScript 
{
	public BloodPlacedScripted Blood;
	PlayerInput PlayerInputVar;
	Transform PlayerColor;
	public float ScaleStart;
	public float CurTime;
	bool playing;
	public Vector3 ScaleInit;
	public float ScaleTime;
	public Vector3 Scale;
    public GameObject[] ColorDisables;

    public SECTR_AudioCue FinishAudio;
    public Transform FinishAudioLoc;

    WellObjectScript wellScript;

    public GameObject m_TrainingVolume;

	// Use this for initialization
	void Start () 
	{
        //grab the WellObjectScript to use as neccessary
        wellScript = this.GetComponent<WellObjectScript>();

		// Needs a MainCamera-tagged object with PlayerInput and an object named Player with a
		// ColorMesh child, or Start throws.
		PlayerInputVar = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<PlayerInput>();
		PlayerColor = GameObject.Find("Player").transform.FindChild("ColorMesh");
		ScaleInit = PlayerColor.transform.localScale;
	}

    public override void ScriptEnd()
    {
        // FinishAudioLoc is passed as the place to play the cue and is not checked.
        if(null != FinishAudio)
        {
            TMCVOManager.PlayAudioCue(FinishAudio, FinishAudioLoc, 0.0f, GlowAudio.OldPro, null, null);
        }

		//We're done here!  Give control back to the player.
		WorldManager.s_playerInventory.m_playerCanSpray = true;
		WorldManager.s_playerInventory.m_playerCanInspect = true;
		WorldManager.s_PlayerFunctionsScript.SetEquippedSpray(SpraySelection.Trap);

		//show the training volume!!
		if(m_TrainingVolume) {
			m_TrainingVolume.SetActive(true);
		}
    }

	IEnumerator Run()
	{	
		// Runs from CurTime up to ScaleStart + ScaleTime; scaling begins only after ScaleStart has
		// passed.
		while(CurTime < ScaleTime + ScaleStart)
		{
			// While the app is paused the coroutine waits without advancing CurTime.
			if (GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
			}
			else
			{
				if(CurTime >= ScaleStart)
				{
					// The weight goes from 1 to 0, so the scale moves from Scale back to
					// ScaleInit. Example: ScaleStart 1, ScaleTime 2, CurTime 2 gives weight 0.5.
					PlayerColor.localScale = Vector3.Lerp(ScaleInit,Scale,((ScaleTime + ScaleStart) - CurTime) / ScaleTime);
					UtilityMethods.Log("Scaling PlayerColor: " + PlayerColor.localScale.ToString("0.0"), gameObject);
				}

				CurTime += UtilityMethods.GetSafeDeltaRealTime();
				yield return null;
			}
		}

	}
	
	public override void Trigger ()
	{
        // CurTime is never reset, so a second trigger continues from where the last run stopped.
        StartCoroutine(Run());
        // Turning frobbing off keeps the well from being used again during the fall.
        wellScript.IsFrobbable = false;

        //Resetting the color on all the things.
        for (int i = 0; i < ColorDisables.Length; i++)
        {
            //get the gameobject from the ColorDisable list
            GameObject inGameObj = ColorDisables[i];

            //readability boolean -- make sure it exists
            if (!inGameObj)
                continue;

            //enable the renderer if we have one as a child
            Transform colorMeshTransform = inGameObj.transform.FindChild("ColorMesh");
            if (colorMeshTransform)
            {
                colorMeshTransform.renderer.enabled = true;
            }

            // Every listed object needs its own renderer even when it has a ColorMesh child, or
            // this line throws.
            inGameObj.renderer.material.SetFloat("_ColorFill", 0f);
            inGameObj.renderer.material.SetFloat("_EmissiveStrength", 0.40f);
        }

		//turn PLAYER renderer back on, enlarge it
        PlayerColor.renderer.enabled = true;
        // The player is set to the enlarged scale here, and Run shrinks it back to ScaleInit.
        PlayerColor.localScale = Scale;
		Debug.Log(PlayerColor.transform.localScale);
	}
}
