/*
 * Spawns effect prefabs under a target, starts the particle, audio, audio-cue, screen and FXBase
 * components each one carries, and tracks every spawned instance in a dictionary keyed by that
 * instance. Each entry's lifetime comes from its longest one-shot component. PlayEffect and
 * StopEffect reach the dictionary through a static instance that AwakenFXManager sets, so
 * AwakenFXManager must run before either is called. UpdateFXManager counts lifetimes down each
 * frame, restarts looping screen effects, and collects expired non-looping entries for StopEffect
 * to tear down. It also swaps the black entry effect for a fade-up, toggles ghost-hint renderers
 * and caches material copies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bookkeeping for one spawned effect: CurLifetime is the seconds left, and bLooping keeps the
/// entry alive after the countdown reaches zero.
/// </summary>
public class QueuedFX
{
	public bool bActive = true;

	public bool bParticles;

	public bool bScreenFX;

	public bool bMeshFX;

	public PostAnimationFX screenFX;

	public SECTR_AudioCueInstance cueInstance;

	public bool bLooping;

	public float CurLifetime;

	public GameObject m_gameObject;
}

[Serializable]
public class FXManager
{
	public static GameObject PlayEffect(GameObject effectTarget, GameObject effectPrefab)
	{
		return FXManager.PlayEffect(effectTarget, effectPrefab, false);
	}

	public void RegisterGhostHint(MeshRenderer renderer)
	{
		// Duplicates are ignored, so each renderer is toggled once per call.
		if (!this.m_ghostHints.Contains(renderer))
		{
			this.m_ghostHints.Add(renderer);
		}
	}

	public void TurnOnGhostHints(bool on)
	{
		// Returns before the flag is updated, so with no renderers registered the stored state
		// stays as it was.
		if (this.m_ghostHints.Count <= 0)
		{
			return;
		}
		// The flag starts true, so a first call with true changes nothing.
		if (this.m_showingGhostHints == on)
		{
			return;
		}
		this.m_showingGhostHints = on;
		this.m_ghostHintIterator = this.m_ghostHints.GetEnumerator();
		while (this.m_ghostHintIterator.MoveNext())
		{
			this.m_ghostHintIterator.Current.enabled = on;
		}
	}

	public void AwakenFXManager()
	{
		this.m_entryEffectPlayed = false;
		FXManager.m_FXManager = this;
		Shader.SetGlobalFloat("_SpeedOverride", 1f);
		// A ValueCollection is a live view of m_ActiveFX, so this one cached reference still sees
		// entries added and removed later.
		this.m_ActiveFXValues = this.m_ActiveFX.Values;
	}

	public void StartFXManager()
	{
		this.PlayEntryEffect();
	}

	public void PlayEntryEffect()
	{
		// The black effect stays up until UpdateFXManager sees no save/load in progress and
		// replaces it with the fade-up.
		this.m_currentEntryEffect = FXManager.PlayEffect(WorldManager.s_PlayerBody.gameObject, this.m_BlackFXPrefab);
	}

	public static void PlayScreenEffect(PostAnimationFX effectPrefab)
	{
		effectPrefab.Play();
	}

	public static GameObject PlayEffect(GameObject effectTarget, GameObject effectPrefab, bool bUseTargetOrientation)
	{
		Transform effectParent = effectTarget.transform;
		BodyComponent body = effectTarget.GetComponent<BodyComponent>();
		// When the target has a BodyComponent with a body center, the effect is attached there
		// instead of at the object's root.
		if (body && null != body.m_BodyCenter)
		{
			effectParent = body.m_BodyCenter;
		}
		return FXManager.PlayEffect(effectParent, effectPrefab, bUseTargetOrientation);
	}

	public static GameObject PlayEffect(Transform targetTransform, GameObject effectPrefab, bool bUseTargetOrientation)
	{
		if (null == effectPrefab)
		{
			return null;
		}
		Quaternion rotation = (!bUseTargetOrientation) ? effectPrefab.transform.rotation : targetTransform.rotation;
		QueuedFX queuedFX = new QueuedFX();
		GameObject effectObject = UnityEngine.Object.Instantiate(effectPrefab, targetTransform.position, rotation) as GameObject;
		effectObject.transform.position = targetTransform.position;
		effectObject.transform.rotation = rotation;
		effectObject.transform.SetParent(targetTransform);
		queuedFX.m_gameObject = effectObject;
		ParticleSystem particles = effectObject.GetComponent<ParticleSystem>();
		AudioSource audioSource = effectObject.GetComponent<AudioSource>();
		MeshRenderer meshRenderer = effectObject.GetComponent<MeshRenderer>();
		AudioCueFX audioCueFX = effectObject.GetComponent<AudioCueFX>();
		PostAnimationFX screenFX = effectObject.GetComponent<PostAnimationFX>();
		FXBase fxBase = effectObject.GetComponent<FXBase>();
		float lifetime = 0f;
		GlobalManagers globalManagers = GlobalManagers.GetInstance();
		// During a save restore or while loading, one-shot particles and sounds are not started,
		// but their lengths still set the lifetime, so the entry expires on schedule. Looping
		// parts always start.
		bool isRestoringOrLoading = globalManagers.m_SaveLoadManager.IsRestoringSceneFromSaveFile() || !globalManagers.IsFinishedLoading();
		if (particles)
		{
			particles.enableEmission = true;
			if (particles.loop)
			{
				particles.Play();
				queuedFX.bLooping = true;
			}
			else
			{
				if (!isRestoringOrLoading)
				{
					particles.Play();
				}
				// For example, a startLifetime of 2 plus a duration of 1 gives 3 seconds, so the
				// last particles can finish before removal.
				lifetime = particles.startLifetime + particles.duration;
			}
			queuedFX.bParticles = true;
		}
		if (audioSource)
		{
			AudioClip clip = audioSource.clip;
			if (audioSource.loop)
			{
				audioSource.Play();
				queuedFX.bLooping = true;
			}
			else
			{
				if (!isRestoringOrLoading)
				{
					audioSource.PlayOneShot(clip);
				}
				// The lifetime is the longest of the components: particles at 3 s and a 4.5 s clip
				// give 4.5.
				if (audioSource.clip.length > lifetime)
				{
					lifetime = audioSource.clip.length;
				}
			}
		}
		if (audioCueFX)
		{
			SECTR_AudioCue audioCue = audioCueFX.AudioCue;
			if (audioCue.Loops)
			{
				queuedFX.bLooping = true;
				queuedFX.cueInstance = SECTR_AudioSystem.Play(audioCue, targetTransform, Vector3.zero, true);
			}
			else if (!isRestoringOrLoading)
			{
				queuedFX.cueInstance = SECTR_AudioSystem.Play(audioCue, targetTransform, Vector3.zero, false);
				float cueLength = audioCue.MaxClipLength();
				lifetime = ((cueLength <= lifetime) ? lifetime : cueLength);
			}
		}
		if (screenFX)
		{
			screenFX.Play();
			queuedFX.screenFX = screenFX;
			if (screenFX.bLooping)
			{
				queuedFX.bLooping = true;
			}
			if (screenFX.lifetime > lifetime)
			{
				lifetime = screenFX.lifetime;
			}
		}
		if (meshRenderer)
		{
			// Any MeshRenderer makes the effect looping, so it stays until StopEffect is called
			// for it.
			queuedFX.bLooping = true;
			queuedFX.bMeshFX = true;
		}
		if (fxBase)
		{
			fxBase.PlayFX();
			// FXBase can only set looping, never clear a flag that an earlier component set.
			queuedFX.bLooping = ((!fxBase.bLooping) ? queuedFX.bLooping : true);
		}
		queuedFX.CurLifetime = lifetime;
		// The indexer overwrites any entry with the same key.
		FXManager.m_FXManager.m_ActiveFX[queuedFX.m_gameObject] = queuedFX;
		return effectObject;
	}

	public void UpdateFXManager(float fDeltaSeconds)
	{
		float completionRatio;
		bool saveLoadInProgress = GlobalManagers.GetInstance().m_SaveLoadManager.IsSaveLoadInProgress(out completionRatio);
		if (!this.m_entryEffectPlayed && !saveLoadInProgress)
		{
			// Runs once, on the first update with no save/load in progress.
			FXManager.StopEffect(this.m_currentEntryEffect);
			FXManager.PlayEffect(WorldManager.s_PlayerBody.gameObject, this.m_FadeUpFXPrefab);
			this.m_entryEffectPlayed = true;
		}
		if (this.m_ActiveFX.Count == 0)
		{
			return;
		}
		this.deadObjects.Clear();
		this.m_ActiveFXValuesEnumerator = this.m_ActiveFXValues.GetEnumerator();
		while (this.m_ActiveFXValuesEnumerator.MoveNext())
		{
			QueuedFX current = this.m_ActiveFXValuesEnumerator.Current;
			// An entry whose countdown goes negative, such as 0.05 minus 0.1, is handled on the
			// next update.
			if (current.CurLifetime > 0f)
			{
				current.CurLifetime -= fDeltaSeconds;
			}
			else if (current.CurLifetime <= 0f)
			{
				if (current.bLooping)
				{
					// Looping entries without a screen effect stay at zero and are never removed
					// here.
					if (current.screenFX)
					{
						current.screenFX.Loop();
						current.CurLifetime = current.screenFX.lifetime;
					}
				}
				else
				{
					if (current.screenFX)
					{
						current.screenFX.Stop();
					}
					// Removal is deferred to the second loop because StopEffect removes dictionary
					// entries, which cannot happen while the values are being enumerated.
					this.deadObjects.Add(current.m_gameObject);
				}
			}
		}
		this.m_deadObjectsEnumerator = this.deadObjects.GetEnumerator();
		while (this.m_deadObjectsEnumerator.MoveNext())
		{
			GameObject effectToRemove = this.m_deadObjectsEnumerator.Current;
			FXManager.StopEffect(effectToRemove);
		}
	}

	public static void StopEffect(GameObject effectToRemove)
	{
		if (effectToRemove)
		{
			QueuedFX queuedFX;
			if (FXManager.m_FXManager.m_ActiveFX.TryGetValue(effectToRemove, out queuedFX))
			{
				FXBase fxBase = queuedFX.m_gameObject.GetComponent<FXBase>();
				queuedFX.cueInstance.Stop(true);
				if (null != queuedFX.screenFX)
				{
					queuedFX.screenFX.Stop();
				}
				// Effects with an FXBase are handed to StopFX and not destroyed. Others are
				// unparented, then destroyed.
				if (null == fxBase)
				{
					effectToRemove.transform.SetParent(null);
					UnityEngine.Object.Destroy(effectToRemove);
				}
				else
				{
					fxBase.StopFX();
				}
			}
			// The key is removed even when the lookup failed.
			FXManager.m_FXManager.m_ActiveFX.Remove(effectToRemove);
		}
	}

	public static Material ReplaceSharedMaterial(Material mat)
	{
		Material replacement;
		// One copy is made per source material, named with an "_R" suffix and reused on later
		// calls.
		if (!FXManager.m_FXManager.m_materialFXReplacements.TryGetValue(mat, out replacement))
		{
			replacement = new Material(mat);
			replacement.name = mat.name + "_R";
			FXManager.m_FXManager.m_materialFXReplacements.Add(mat, replacement);
		}
		return replacement;
	}

	[SerializeField]
	public GameObject m_BlackFXPrefab;

	[SerializeField]
	public GameObject m_FadeUpFXPrefab;

	private GameObject m_currentEntryEffect;

	private bool m_entryEffectPlayed;

	[SerializeField]
	public GameObject m_decodeLoopPrefab;

	[SerializeField]
	public GameObject m_decodeFlashPrefab;

	/// <summary>
	/// Keyed by the spawned instance, which is also the handle returned to callers and passed to
	/// StopEffect.
	/// </summary>
	private Dictionary<GameObject, QueuedFX> m_ActiveFX = new Dictionary<GameObject, QueuedFX>(128);

	private Dictionary<GameObject, QueuedFX>.ValueCollection m_ActiveFXValues;

	private Dictionary<GameObject, QueuedFX>.ValueCollection.Enumerator m_ActiveFXValuesEnumerator;

	private List<GameObject> deadObjects = new List<GameObject>(8);

	private List<GameObject>.Enumerator m_deadObjectsEnumerator;

	private List<MeshRenderer> m_ghostHints = new List<MeshRenderer>(8);

	private List<MeshRenderer>.Enumerator m_ghostHintIterator;

	private bool m_showingGhostHints = true;

	private Dictionary<Material, Material> m_materialFXReplacements = new Dictionary<Material, Material>(128);

	private static FXManager m_FXManager = null;
}
