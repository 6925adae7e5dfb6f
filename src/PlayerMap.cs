/*
 * Runs an overhead world map that is viewed through this object's own orthographic camera. DrawMap
 * registers itself as a sim pauser, swaps the main camera for the map camera and spawns icon
 * objects for active visible wells, for creatures in MapManager's edited bodies, for undiscovered
 * discovery guides and for the player. HideMap destroys all of those icons and restores the
 * cameras, cursor and view. While the map is open, Update polls zoom and pan input, then either
 * drags the view or selects the icon under the cursor by raycast, and shows info for that
 * selection; JumpToWell then acts on it. Unlocked map areas set shader flags on a quad, and they
 * are saved and loaded as a list of ints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerMap : MonoBehaviour, SaveLoadComponentInterface
{
	/// <summary>
	/// Pairs a spawned map icon with the well it stands for, along with the icon's spawn position
	/// and prefab scale. ScaleMapIcons multiplies origScale by the zoom ratio.
	/// </summary>
	private class WellJumps
	{
		public GameObject UIWell;

		public WellObjectScript WellScript;

		public Vector3 Origpos;

		public Vector3 origScale;
	}

	/// <summary>
	/// Pairs a creature's map icon with its body. FixCreatureOverlap stores in finalPos the icon
	/// position reached after pushing it clear of other icons.
	/// </summary>
	private class Creatures
	{
		public GameObject UICreature;

		public BodyComponentNPC CreatureBody;

		public Vector3 Origpos;

		public Vector3 finalPos;

		public Vector3 origScale;
	}

	private Camera MapCam;

	private Camera MainCam;

	/// <summary>
	/// Multiplies both scroll-wheel and right-stick zoom steps, which are measured in
	/// orthographic-size units.
	/// </summary>
	public float m_mapZoomRate = 1f;

	/// <summary>
	/// Scales keyboard, stick and mouse-drag panning. Every pan step is also multiplied by the
	/// orthographic size, so a pan moves the view by a similar fraction of the screen at any zoom.
	/// </summary>
	public float m_mapPanRate = 1f;

	private GameObject[] Wells;

	/// <summary>
	/// Scratch list that DrawMap fills with active visible wells and clears again before it
	/// returns.
	/// </summary>
	private List<GameObject> m_visibleWellsList = new List<GameObject>();

	private List<WellJumps> m_mapWells = new List<WellJumps>();

	private List<Creatures> m_mapCreatures = new List<Creatures>();

	/// <summary>
	/// Discovery-guide icons spawned by DrawMap and destroyed by HideMap.
	/// </summary>
	private List<GameObject> m_mapDiscoveryPoints = new List<GameObject>(16);

	private GameObject VisibleMap;

	public GameObject VisiblePlayer;

	public GameObject VisibleWell;

	/// <summary>
	/// Fallback icon that ChooseIcon returns when a creature's group ID matches none of the
	/// serialized IDs below.
	/// </summary>
	public GameObject VisibleCreature;

	public GameObject VisibleJuggo;

	public GameObject VisibleHowler;

	public GameObject VisibleHiver;

	public GameObject VisibleWhirly;

	public GameObject VisibleProbot;

	public GameObject VisibleSpacerat;

	public GameObject VisibleFlamer;

	public GameObject VisibleWizard;

	public GameObject VisibleRock;

	public GameObject VisibleKey;

	public GameObject VisibleVolcanicRock;

	public GameObject VisibleWorm;

	public GameObject VisibleCerebra;

	public GameObject VisibleMushroom;

	public GameObject VisibleSentinel;

	public GameObject VisibleSecuritron;

	public GameObject VisibleTeleporter;

	public GameObject VisibleCorpse;

	public GameObject VisibleTractorBot;

	public GameObject VisibleHellhound;

	public GameObject VisibleDiscoveryGuide;

	public GameObject VisibleDiscoveryGuideSpace;

	public Canvas m_keyBoardCanvasPrefab;

	public Canvas m_gamePadCanvasPrefab;

	private Canvas m_gamePadCanvasInstance;

	private Text m_mapSummonText;

	private Text m_mapTeleportText;

	private Text m_mapSelectText;

	private Text m_mapPanText;

	private Text m_mapZoomText;

	/// <summary>
	/// Each group ID is compared in ChooseIcon with a creature's self identifier and paired with
	/// one Visible prefab above; the first match in ChooseIcon's order wins.
	/// </summary>
	[SerializeField]
	private GroupIDCreature m_groupIDJuggo;

	[SerializeField]
	private GroupIDCreature m_groupIDHiver;

	[SerializeField]
	private GroupIDCreature m_groupIDHowler;

	[SerializeField]
	private GroupIDCreature m_groupIDCyberRat;

	[SerializeField]
	private GroupIDCreature m_groupIDProBot;

	[SerializeField]
	private GroupIDCreature m_groupIDWhirlyBird;

	[SerializeField]
	private GroupIDCreature m_groupIDRock;

	[SerializeField]
	private GroupIDCreature m_groupIDFlamer;

	[SerializeField]
	private GroupIDCreature m_groupIDWizard;

	[SerializeField]
	private GroupIDCreature m_groupIDKey;

	[SerializeField]
	private GroupIDCreature m_groupIDVolcanicRock;

	[SerializeField]
	private GroupIDCreature m_groupIDWorm;

	[SerializeField]
	private GroupIDCreature m_groupIDCerebra;

	[SerializeField]
	private GroupIDCreature m_groupIDSentinel;

	[SerializeField]
	private GroupIDCreature m_groupIDMushroom;

	[SerializeField]
	private GroupIDCreature m_groupIDSecuritron;

	[SerializeField]
	private GroupIDCreature m_groupIDTeleporter;

	[SerializeField]
	private GroupIDCreature m_groupIDCorpse;

	[SerializeField]
	private GroupIDCreature m_groupIDTractorBot;

	[SerializeField]
	private GroupIDCreature m_groupIDHellHound;

	private GameObject PlayerMarker;

	/// <summary>
	/// Enumerators are kept as fields and shared between methods, so a method that iterates a list
	/// must not call another method that reuses the same field for that list.
	/// </summary>
	private List<GameObject>.Enumerator m_visibleWellsListIterator;

	private List<WellJumps>.Enumerator m_mapWellsIterator;

	private List<Creatures>.Enumerator m_mapCreaturesIterator;

	/// <summary>
	/// Separate from m_mapCreaturesIterator because CheckCreatureAgainstCreatureList walks the
	/// creature list while FixCreatureOverlap is partway through it; sharing one field would reset
	/// the outer loop.
	/// </summary>
	private List<Creatures>.Enumerator m_mapCreaturesSubIterator;

	private List<GameObject>.Enumerator m_mapDiscoveryPointsIterator;

	private List<WellObjectScript>.Enumerator m_wellIterator;

	private List<BodyComponentNPC>.Enumerator m_bodyIterator;

	private List<DiscoveryGuide>.Enumerator m_discoveryGuideIterator;

	/// <summary>
	/// Gates Update, OnGUI, LateUpdate and the FindPlayer loop; DrawMap sets it and HideMap clears
	/// it.
	/// </summary>
	private bool mapOpen;

	public WellObjectScript CurrentSelectedWell;

	public BodyComponentNPC CurrentSelectedBody;

	/// <summary>
	/// The icon currently enlarged as the selection, remembered so its scale can be put back when
	/// another icon is hit.
	/// </summary>
	private GameObject CurrentSelectedMapObject;

	/// <summary>
	/// Unlocked areas. UnlockMapArea refuses duplicates, but LoadComponent appends without
	/// checking.
	/// </summary>
	public List<MapArea> m_VisibleMapAreas = new List<MapArea>();

	private List<MapArea>.Enumerator m_VisibleMapAreasIterator;

	/// <summary>
	/// Captured in Start. It is the baseline for the icon scale ratio and the size HideMap
	/// restores.
	/// </summary>
	protected float m_OriginalOrthoSize;

	protected Vector3 m_OriginalPosition;

	private bool bHasDisplayedWellHelp;

	private bool bHasDisplayedCreatureHelp;

	/// <summary>
	/// Current orthographic size divided by the original. Icons are scaled by it so they keep
	/// roughly the same on-screen size; zooming out to twice the original size gives 2 and doubles
	/// every icon.
	/// </summary>
	private float m_orthographicSizeRatio = 1f;

	protected MapMode m_mapMode;

	public Material MapMat;

	protected Transform m_textTransform;

	/// <summary>
	/// Ramps up with real time while pan input is held, capped at 3, and drops back to 1 on
	/// release.
	/// </summary>
	private float m_panSpeedMultiplier = 1f;

	/// <summary>
	/// Same ramp for stick zoom, capped at 8.
	/// </summary>
	private float m_zoomSpeedMultiplier = 1f;

	/// <summary>
	/// Static scratch list reused by every SaveComponent call.
	/// </summary>
	private static List<int> s_intList = new List<int>();

	private static List<int>.Enumerator s_intListIterator;

	/// <summary>
	/// One-time setup that DrawMap depends on: the help-text anchor, both cameras, the hidden map
	/// quad and the hidden gamepad canvas with its text fields.
	/// </summary>
	private void Start()
	{
		GameObject helpParent = new GameObject("helpParent");
		// Tagging keeps this runtime helper out of save data; VisibleMap is tagged the same way.
		helpParent.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		m_textTransform = helpParent.transform;
		MainCam = GameObject.FindGameObjectWithTag("MainCamera").camera;
		MapCam = base.camera;
		m_textTransform.parent = base.transform;
		m_textTransform.localPosition = Vector3.zero;
		// The map camera renders layer 25 only, and UpdateSelecting raycasts with the same mask.
		// Icons are put on the layer named Map, so they are seen and pickable only if that layer
		// is 25.
		MapCam.cullingMask = 1 << 25;
		VisibleMap = new GameObject("VisibleMap");
		VisibleMap.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		// Parenting and then unparenting copies the camera's position and rotation onto the quad
		// and leaves it fixed in world space, so later panning and zooming move the camera over
		// the map instead of dragging the map along.
		VisibleMap.transform.parent = base.transform;
		VisibleMap.transform.localPosition = Vector3.zero;
		VisibleMap.transform.localRotation = Quaternion.identity;
		VisibleMap.transform.parent = null;
		VisibleMap.layer = LayerMask.NameToLayer("Map");
		MeshFilter meshFilter = VisibleMap.AddComponent<MeshFilter>();
		MeshRenderer meshRenderer = VisibleMap.AddComponent<MeshRenderer>();
		Mesh mesh = MakeMapQuad();
		meshFilter.mesh = mesh;
		meshRenderer.material = MapMat;
		// Kept hidden until DrawMap turns it on. ClearMapVisibility must run after this, because
		// it reads the renderer's material.
		meshRenderer.enabled = false;
		GlobalManagers.GetInstance().m_MapManager.m_PlayerMap = this;
		ClearMapVisibility();
		m_OriginalOrthoSize = MapCam.orthographicSize;
		m_OriginalPosition = MapCam.transform.position;
		// The factor 0.00333 ties the text scale to the zoom; an orthographic size of 300 gives a
		// scale of about 1.
		m_textTransform.localScale = MapCam.orthographicSize * 0.00333f * Vector3.one;
		// Puts the text at the horizontal centre, 40% up the screen, just past the near clip
		// plane.
		m_textTransform.position = MapCam.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, (float)Screen.height * 0.4f, MapCam.nearClipPlane + 0.01f));
		// The canvas children are found by name. If a child with that name is missing, FindChild
		// returns null and the GetComponent call throws.
		m_gamePadCanvasInstance = Instantiate(m_gamePadCanvasPrefab) as Canvas;
		m_mapPanText = m_gamePadCanvasInstance.transform.FindChild("PanText").GetComponent<Text>();
		m_mapSelectText = m_gamePadCanvasInstance.transform.FindChild("SelectText").GetComponent<Text>();
		m_mapTeleportText = m_gamePadCanvasInstance.transform.FindChild("TeleportText").GetComponent<Text>();
		m_mapZoomText = m_gamePadCanvasInstance.transform.FindChild("ZoomText").GetComponent<Text>();
		m_mapSummonText = m_gamePadCanvasInstance.transform.FindChild("SummonText").GetComponent<Text>();
		m_gamePadCanvasInstance.enabled = false;
	}

	/// <summary>
	/// Zoom and pan are polled first. Holding the right or middle mouse button then switches the
	/// frame to dragging; otherwise the frame does hover selection.
	/// </summary>
	private void Update()
	{
		if (!mapOpen)
		{
			return;
		}
		if (GlobalManagers.s_isAppExecutionPaused)
		{
			return;
		}
		PollForZoomInput();
		PollForPanningInput();
		if (Input.GetMouseButton(2) || Input.GetMouseButton(1))
		{
			m_mapMode = MapMode.Dragging;
		}
		else
		{
			m_mapMode = MapMode.Selecting;
		}
		switch (m_mapMode)
		{
		case MapMode.Dragging:
			UpdateMouseDrag();
			break;
		case MapMode.Selecting:
			UpdateSelecting();
			break;
		}
		// The body is checked first, so creature info is shown whenever a creature is selected.
		if (CurrentSelectedBody)
		{
			Vector3 screenPosition = MapCam.WorldToScreenPoint(CurrentSelectedBody.transform.position);
			string displayName = CurrentSelectedBody.GetDisplayName();
			GlobalManagers.GetInstance().m_screenManager.m_mapScreen.ShowMapCreatureInfo(CurrentSelectedBody, displayName, screenPosition);
		}
		else if (CurrentSelectedWell)
		{
			Vector3 screenPosition = MapCam.WorldToScreenPoint(CurrentSelectedWell.transform.position);
			string text = TMCStrings.MAP_TRAVELTO + "\n";
			// An empty area description falls back to the word Well.
			text += ((CurrentSelectedWell.m_areaDescription.Length <= 0) ? "Well" : UtilityMethods.GetOptionallyLocalizedString(CurrentSelectedWell.m_areaDescription));
			GlobalManagers.GetInstance().m_screenManager.m_mapScreen.ShowMapWellInfo(CurrentSelectedWell, text, screenPosition);
		}
	}

	/// <summary>
	/// Scroll-wheel input takes precedence; the right stick is read only when the wheel is idle.
	/// Positive input shrinks the orthographic size, which zooms in, down to a floor of 10. For
	/// example, size 100 with axis 0.1 and rate 50 becomes 95.
	/// </summary>
	private void PollForZoomInput()
	{
		float axis = Input.GetAxis("Mouse ScrollWheel");
		if (axis != 0f)
		{
			// Any manual zoom cancels the opening FindPlayer animation. StopCoroutine by name
			// works because DrawMap started it by the same name.
			StopCoroutine("FindPlayer");
			MapCam.orthographicSize = Mathf.Max(10f, MapCam.orthographicSize - axis * m_mapZoomRate);
		}
		else
		{
			float rawValue = InControl.InputManager.ActiveDevice.RightStickY.RawValue;
			// Stick values within ±0.33 count as idle. Each active frame steps by 0.01 × input ×
			// rate × multiplier, and the multiplier grows by real delta time, so after holding for
			// about two seconds the steps are three times larger.
			if (Mathf.Abs(rawValue) > 0.33f)
			{
				StopCoroutine("FindPlayer");
				MapCam.orthographicSize = Mathf.Max(10f, MapCam.orthographicSize + 0.01f * (0f - rawValue) * m_mapZoomRate * m_zoomSpeedMultiplier);
				m_zoomSpeedMultiplier = Mathf.Min(8f, m_zoomSpeedMultiplier + UtilityMethods.GetSafeDeltaRealTime());
			}
			else
			{
				m_zoomSpeedMultiplier = 1f;
			}
		}
		// Recomputed and applied every frame even with no input, which also resets any selection
		// highlight before UpdateSelecting reapplies it.
		m_orthographicSizeRatio = MapCam.orthographicSize / m_OriginalOrthoSize;
		ScaleMapIcons(m_orthographicSizeRatio);
	}

	/// <summary>
	/// The pan step is the input times the rate times 1% of the orthographic size. Input x = 1 at
	/// size 200 and rate 1 moves x by 2 world units, times the ramp multiplier. Only x and z
	/// change.
	/// </summary>
	private void PollForPanningInput()
	{
		Vector3 movementInput = TMCInputManager.GetMovementInput();
		float x = movementInput.x * m_mapPanRate * MapCam.orthographicSize * 0.01f;
		float z = movementInput.z * m_mapPanRate * MapCam.orthographicSize * 0.01f;
		Vector3 pan = new Vector3(x, 0f, z);
		if (pan.sqrMagnitude > 0f)
		{
			StopCoroutine("FindPlayer");
			if (!TMCInputManager.IsUsingMouseAndKeyboard())
			{
				// Gamepad panning is halved relative to keyboard.
				pan *= 0.5f;
			}
			MapCam.transform.position += m_panSpeedMultiplier * pan;
			m_panSpeedMultiplier = Mathf.Min(3f, m_panSpeedMultiplier + UtilityMethods.GetSafeDeltaRealTime());
		}
		else
		{
			m_panSpeedMultiplier = 1f;
		}
	}

	/// <summary>
	/// Mouse deltas are scaled by 10% of the orthographic size and subtracted, so the camera moves
	/// against the mouse motion.
	/// </summary>
	private void UpdateMouseDrag()
	{
		float x = Input.GetAxis("Mouse X") * m_mapPanRate * MapCam.orthographicSize * 0.1f;
		float z = Input.GetAxis("Mouse Y") * m_mapPanRate * MapCam.orthographicSize * 0.1f;
		Vector3 drag = new Vector3(x, 0f, z);
		if (drag.sqrMagnitude > 0f)
		{
			StopCoroutine("FindPlayer");
			MapCam.transform.position -= drag;
		}
	}

	private void UpdateSelecting()
	{
		// With a gamepad, the ray comes from the screen centre, where OnGUI draws the reticle box.
		Vector3 mousePosition = (!TMCInputManager.IsUsingMouseAndKeyboard()) ? new Vector3((float)(Screen.width / 2), (float)(Screen.height / 2), 0f) : Input.mousePosition;
		Ray ray = MapCam.ScreenPointToRay(mousePosition);
		RaycastHit hitInfo;
		// Selection happens on hover and needs no click. The loops do not break, but since a
		// collider belongs to one icon, at most one entry matches.
		if (Physics.Raycast(ray, out hitInfo, 900f, 1 << 25))
		{
			for (int i = 0; i < m_mapWells.Count; i++)
			{
				if (hitInfo.collider.gameObject == m_mapWells[i].UIWell)
				{
					if (CurrentSelectedMapObject)
					{
						// Resets the previous highlight to the plain zoom ratio before enlarging
						// the new hit: wells by 1.5 and creatures by 2.3.
						CurrentSelectedMapObject.transform.localScale = Vector3.one * m_orthographicSizeRatio;
					}
					CurrentSelectedMapObject = m_mapWells[i].UIWell;
					CurrentSelectedMapObject.transform.localScale = 1.5f * m_orthographicSizeRatio * Vector3.one;
					CurrentSelectedWell = m_mapWells[i].WellScript;
					CurrentSelectedBody = null;
				}
			}
			for (int j = 0; j < m_mapCreatures.Count; j++)
			{
				if (hitInfo.collider.gameObject == m_mapCreatures[j].UICreature)
				{
					if (CurrentSelectedMapObject)
					{
						CurrentSelectedMapObject.transform.localScale = Vector3.one * m_orthographicSizeRatio;
					}
					CurrentSelectedMapObject = m_mapCreatures[j].UICreature;
					CurrentSelectedMapObject.transform.localScale = 2.3f * m_orthographicSizeRatio * Vector3.one;
					CurrentSelectedBody = m_mapCreatures[j].CreatureBody;
					CurrentSelectedWell = null;
				}
			}
		}
		else
		{
			// On a miss, both selections are cleared, so JumpToWell then does nothing and returns
			// false.
			if (CurrentSelectedMapObject)
			{
				CurrentSelectedMapObject.transform.localScale = Vector3.one * m_orthographicSizeRatio * 2f;
				CurrentSelectedMapObject = null;
			}
			CurrentSelectedWell = null;
			CurrentSelectedBody = null;
		}
	}

	private void OnGUI()
	{
		if (mapOpen)
		{
			bool isUsingMouse = TMCInputManager.IsUsingMouseAndKeyboard();
			// The cursor is shown only with mouse and keyboard; otherwise a box marks the
			// screen-centre point used for selection.
			Screen.showCursor = isUsingMouse;
			if (!isUsingMouse)
			{
				float boxWidth = Screen.width / 20f;
				float boxHeight = Screen.height / 15f;
				GUI.Box(new Rect((float)(Screen.width / 2) - boxWidth / 2f, (float)(Screen.height / 2) - boxHeight / 2f, boxWidth, boxHeight), string.Empty, WorldManager.s_PlayerFunctionsScript.TrapStyle);
			}
		}
	}

	private void LateUpdate()
	{
		// Runs after the frame's zoom and pan, so the help text follows the camera's final size
		// and position.
		if (null != m_textTransform && mapOpen)
		{
			m_textTransform.localScale = MapCam.orthographicSize * 0.00333f * Vector3.one;
			m_textTransform.position = MapCam.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, (float)Screen.height * 0.4f, MapCam.nearClipPlane + 0.01f));
		}
	}

	/// <summary>
	/// Acts on the current selection and returns whether anything happened. A selected well
	/// teleports the player and wins over a body. A body is summoned next to the player unless the
	/// player is ghosted, in which case a 2-second popup is shown and the call returns false.
	/// </summary>
	public bool JumpToWell()
	{
		GlobalManagers instance = GlobalManagers.GetInstance();
		if (CurrentSelectedWell)
		{
			instance.m_TutorialManager.ResetTimeOfLastPresentation(TutorialEnum.MapTraining);
			CurrentSelectedWell.PlayerDeathTeleport(WorldManager.s_PlayerObject);
			return true;
		}
		if (CurrentSelectedBody)
		{
			if (WorldManager.s_PlayerBody.ShouldBeGhosted())
			{
				string popUpMsg = UtilityMethods.GetLocalizedString("MapSummonWhileGhosted");
				instance.m_screenManager.ShowPopUpHelp(popUpMsg, 2f, Color.red, false);
				return false;
			}
			instance.m_TutorialManager.ResetTimeOfLastPresentation(TutorialEnum.SummonPets);
			// Places the creature at the player's collider centre, facing back toward the main
			// camera.
			CurrentSelectedBody.TeleportBody(WorldManager.s_PlayerBody.GetColliderCenter(), Quaternion.LookRotation(-MainCam.transform.forward), true, true);
			BrainComponentAI brain = CurrentSelectedBody.GetBrain();
			if (brain)
			{
				brain.ResetBrain(true);
			}
			if (!CurrentSelectedBody.IsBeingCarried())
			{
				// Creatures not being carried get a forward push of 8 along the player's facing
				// and a movement potential of their radius plus 2.5 to 3.
				CurrentSelectedBody.ApplyVelocityMotor(WorldManager.s_PlayerObject, WorldManager.s_PlayerBody.transform.forward * 8f, 0.8f);
				CurrentSelectedBody.InjectMovementPotential(CurrentSelectedBody.GetEffectiveRadius() + UnityEngine.Random.Range(2.5f, 3f));
			}
			BehaviorComCreature behaviorComCreature = CurrentSelectedBody.GetBehaviorCapabilities(true) as BehaviorComCreature;
			if (behaviorComCreature && behaviorComCreature.DetermineAllegianceToHero() == TMCAllegiance.Ally)
			{
				instance.m_TutorialManager.AttemptTutorialPresentation(TutorialEnum.SummonAllAllies, null, null);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Opens the map. Once it is open, every Update calls ScaleMapIcons, which dereferences
	/// PlayerMarker, so this must finish before the map is polled. Each call spawns a fresh set of
	/// icons, which HideMap destroys.
	/// </summary>
	public void DrawMap()
	{
		GlobalManagers instance = GlobalManagers.GetInstance();
		instance.AddSimPauser(this);
		string selectControl = string.Empty;
		string panControl = string.Empty;
		string zoomControl = string.Empty;
		m_gamePadCanvasInstance.enabled = true;
		string selectLabel = UtilityMethods.GetLocalizedString("SELECT");
		string panLabel = UtilityMethods.GetLocalizedString("PAN");
		string zoomLabel = UtilityMethods.GetLocalizedString("ZOOM");
		string summonHelp = UtilityMethods.GetLocalizedString("MAP_SUMMON_HELP");
		string teleportHelp = UtilityMethods.GetLocalizedString("MAP_TELEPORT_HELP");
		if (TMCInputManager.IsUsingMouseAndKeyboard())
		{
			selectControl = TMCStrings.LEFT_MOUSE_BUTTON;
			panControl = TMCStrings.RIGHT_MOUSE_BUTTON;
			zoomControl = TMCStrings.MOUSE_WHEEL;
		}
		else
		{
			selectControl = TMCStrings.RIGHT_TRIGGER;
			panControl = TMCStrings.LEFT_STICK;
			zoomControl = TMCStrings.RIGHT_STICK;
		}
		m_mapSummonText.text = selectControl + " " + summonHelp;
		m_mapTeleportText.text = selectControl + " " + teleportHelp;
		m_mapPanText.text = panControl + ":" + panLabel;
		m_mapSelectText.text = selectControl + ":" + selectLabel;
		m_mapZoomText.text = zoomControl + ":" + zoomLabel;
		instance.m_screenManager.OnMapShow();
		UtilityMethods.LockPlayerCursorToMouseLook(false);
		Screen.lockCursor = false;
		UpdateMapVisiblity();
		MindSpaceUIManager.ClearMindspaceText(true);
		m_mapMode = MapMode.Selecting;
		MainCam.enabled = false;
		mapOpen = true;
		// Only wells that are both active and flagged visible on the map get icons.
		m_wellIterator = instance.m_LifePoolManager.m_LifeWells.GetEnumerator();
		while (m_wellIterator.MoveNext())
		{
			WellObjectScript current = m_wellIterator.Current;
			if (current && current.bWellActive && current.m_VisibleOnMap)
			{
				m_visibleWellsList.Add(current.gameObject);
			}
		}
		m_visibleWellsListIterator = m_visibleWellsList.GetEnumerator();
		int layer = LayerMask.NameToLayer("Map");
		while (m_visibleWellsListIterator.MoveNext())
		{
			GameObject well = m_visibleWellsListIterator.Current;
			// Icons are dropped to y = 0. Discovery guides and the player marker keep their world
			// height.
			GameObject wellIcon = Instantiate(VisibleWell, new Vector3(well.transform.position.x, 0f, well.transform.position.z), Quaternion.identity) as GameObject;
			wellIcon.layer = layer;
			WellJumps wellJumps = new WellJumps();
			wellJumps.UIWell = wellIcon;
			wellJumps.Origpos = wellIcon.transform.position;
			wellJumps.origScale = wellIcon.transform.localScale;
			wellJumps.WellScript = well.GetComponent<WellObjectScript>();
			m_mapWells.Add(wellJumps);
		}
		m_bodyIterator = MapManager.m_EditedBodies.GetEnumerator();
		while (m_bodyIterator.MoveNext())
		{
			BodyComponentNPC body = m_bodyIterator.Current;
			// Creatures flagged always immobile get no icon and so cannot be summoned from the
			// map.
			if (body.m_alwaysImmobile)
			{
				continue;
			}
			GameObject creatureIcon = ChooseIcon(body.GetBehaviorCapabilities(false).GetSelfIdentifierFromBehavior());
			creatureIcon = Instantiate(creatureIcon, new Vector3(body.transform.position.x, 0f, body.transform.position.z), Quaternion.identity) as GameObject;
			creatureIcon.layer = layer;
			Renderer renderer = creatureIcon.transform.FindChild("WellPlane").renderer;
			if (body.ShouldBeGhosted())
			{
				// Reading renderer.material gives this icon its own material instance, so the 0.5
				// alpha marks only ghosted creatures.
				Color color = renderer.material.GetColor("_Color");
				renderer.material.SetColor("_Color", new Color(color.r, color.g, color.b, 0.5f));
			}
			Creatures creatures = new Creatures();
			creatures.UICreature = creatureIcon;
			creatures.CreatureBody = body;
			// Doubled here, although ScaleMapIcons overwrites creature scales with twice the zoom
			// ratio on the next frame.
			creatureIcon.transform.localScale *= 2f;
			creatures.origScale = creatureIcon.transform.localScale;
			creatures.Origpos = creatureIcon.transform.position;
			creatures.finalPos = creatures.Origpos;
			m_mapCreatures.Add(creatures);
		}
		m_discoveryGuideIterator = instance.m_MapManager.m_discoveryPoints.GetEnumerator();
		// Guides are shown only when the player can see ghosts, and only those not yet discovered.
		if (WorldManager.s_playerInventory.m_playerCanSeeGhosts)
		{
			while (m_discoveryGuideIterator.MoveNext())
			{
				DiscoveryGuide guide = m_discoveryGuideIterator.Current;
				if (!guide.m_discovered)
				{
					GameObject guidePrefab = ((!guide.m_isInSpace) ? VisibleDiscoveryGuide : VisibleDiscoveryGuideSpace);
					GameObject guideIcon = Instantiate(guidePrefab, guide.transform.position, Quaternion.identity) as GameObject;
					guideIcon.layer = layer;
					m_mapDiscoveryPoints.Add(guideIcon);
				}
			}
		}
		Transform playerTransform = WorldManager.s_PlayerObject.transform;
		PlayerMarker = Instantiate(VisiblePlayer, playerTransform.position, playerTransform.rotation) as GameObject;
		PlayerMarker.layer = layer;
		m_visibleWellsList.Clear();
		VisibleMap.renderer.enabled = true;
		MapCam.enabled = true;
		MapManager.m_DisplayingMap = true;
		instance.m_MindSpaceUIManager.m_CurrentCam = MapCam;
		ShowMapHelp();
		// Started by name so that input handlers can stop it with StopCoroutine("FindPlayer").
		StartCoroutine("FindPlayer");
		FixCreatureOverlap();
		// A null well with empty text resets the well info panel.
		instance.m_screenManager.m_mapScreen.ShowMapWellInfo(null, string.Empty, Vector3.zero);
	}

	/// <summary>
	/// Linear first-match lookup from a creature group ID to its icon prefab; unmatched IDs get the
	/// generic VisibleCreature.
	/// </summary>
	private GameObject ChooseIcon(GroupID ID)
	{
		if (ID == m_groupIDJuggo)
		{
			return VisibleJuggo;
		}
		if (ID == m_groupIDHiver)
		{
			return VisibleHiver;
		}
		if (ID == m_groupIDHowler)
		{
			return VisibleHowler;
		}
		if (ID == m_groupIDCyberRat)
		{
			return VisibleSpacerat;
		}
		if (ID == m_groupIDProBot)
		{
			return VisibleProbot;
		}
		if (ID == m_groupIDWhirlyBird)
		{
			return VisibleWhirly;
		}
		if (ID == m_groupIDRock)
		{
			return VisibleRock;
		}
		if (ID == m_groupIDFlamer)
		{
			return VisibleFlamer;
		}
		if (ID == m_groupIDWizard)
		{
			return VisibleWizard;
		}
		if (ID == m_groupIDKey)
		{
			return VisibleKey;
		}
		if (ID == m_groupIDVolcanicRock)
		{
			return VisibleVolcanicRock;
		}
		if (ID == m_groupIDWorm)
		{
			return VisibleWorm;
		}
		if (ID == m_groupIDCerebra)
		{
			return VisibleCerebra;
		}
		if (ID == m_groupIDSentinel)
		{
			return VisibleSentinel;
		}
		if (ID == m_groupIDMushroom)
		{
			return VisibleMushroom;
		}
		if (ID == m_groupIDSecuritron)
		{
			return VisibleSecuritron;
		}
		if (ID == m_groupIDTeleporter)
		{
			return VisibleTeleporter;
		}
		if (ID == m_groupIDCorpse)
		{
			return VisibleCorpse;
		}
		if (ID == m_groupIDTractorBot)
		{
			return VisibleTractorBot;
		}
		if (ID == m_groupIDHellHound)
		{
			return VisibleHellhound;
		}
		return VisibleCreature;
	}

	/// <summary>
	/// Pushes each creature icon, in list order, away from the first creature or well icon it
	/// overlaps. Each push goes along the line between the two centres, by the length of the icon's
	/// bounds extents. Icons already settled are not revisited, so a later push can land on them
	/// again.
	/// </summary>
	private void FixCreatureOverlap()
	{
		int tries = 0;
		m_mapCreaturesIterator = m_mapCreatures.GetEnumerator();
		while (m_mapCreaturesIterator.MoveNext())
		{
			Creatures current = m_mapCreaturesIterator.Current;
			GameObject icon = current.UICreature;
			Creatures overlappingCreature = CheckCreatureAgainstCreatureList(current);
			WellJumps overlappingWell = CheckCreatureAgainstWellList(current);
			while (overlappingCreature != null || overlappingWell != null)
			{
				if (overlappingCreature != null)
				{
					GameObject otherIcon = overlappingCreature.UICreature;
					// If the two centres coincide, normalized gives a zero vector and the icon
					// does not move, so the loop runs until the cap.
					Vector3 pushDirection = (icon.transform.position - otherIcon.transform.position).normalized;
					float pushLength = icon.collider.bounds.extents.magnitude;
					icon.transform.position += pushDirection * pushLength * 1f;
				}
				if (overlappingWell != null)
				{
					GameObject wellIcon = overlappingWell.UIWell;
					Vector3 pushDirection = (icon.transform.position - wellIcon.transform.position).normalized;
					float pushLength = icon.collider.bounds.extents.magnitude;
					icon.transform.position += pushDirection * pushLength * 1f;
				}
				overlappingCreature = CheckCreatureAgainstCreatureList(current);
				overlappingWell = CheckCreatureAgainstWellList(current);
				tries++;
				// After 51 passes, the icon stays wherever it has reached.
				if (tries > 50)
				{
					current.finalPos = icon.transform.position;
					tries = 0;
					break;
				}
			}
			tries = 0;
			current.finalPos = icon.transform.position;
		}
	}

	/// <summary>
	/// Returns the first other creature icon whose collider bounds intersect this one, or null.
	/// </summary>
	private Creatures CheckCreatureAgainstCreatureList(Creatures curCreature)
	{
		m_mapCreaturesSubIterator = m_mapCreatures.GetEnumerator();
		while (m_mapCreaturesSubIterator.MoveNext())
		{
			Creatures current = m_mapCreaturesSubIterator.Current;
			if (current == curCreature)
			{
				continue;
			}
			GameObject uICreature = current.UICreature;
			if (uICreature.collider.bounds.Intersects(curCreature.UICreature.collider.bounds))
			{
				return current;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first well icon whose collider bounds intersect the creature's icon, or null.
	/// </summary>
	private WellJumps CheckCreatureAgainstWellList(Creatures curCreature)
	{
		m_mapWellsIterator = m_mapWells.GetEnumerator();
		while (m_mapWellsIterator.MoveNext())
		{
			WellJumps current = m_mapWellsIterator.Current;
			GameObject uIWell = current.UIWell;
			if (uIWell.collider.bounds.Intersects(curCreature.UICreature.collider.bounds))
			{
				return current;
			}
		}
		return null;
	}

	/// <summary>
	/// Creature icons get twice the ratio with the prefab scale ignored, wells get their prefab
	/// scale times the ratio, and guides and the player marker get the ratio alone. A ratio of 0.5
	/// gives creatures a scale of 1.
	/// </summary>
	private void ScaleMapIcons(float orthoRatio)
	{
		m_mapCreaturesIterator = m_mapCreatures.GetEnumerator();
		while (m_mapCreaturesIterator.MoveNext())
		{
			Creatures current = m_mapCreaturesIterator.Current;
			current.UICreature.transform.localScale = Vector3.one * orthoRatio * 2f;
		}
		m_mapWellsIterator = m_mapWells.GetEnumerator();
		while (m_mapWellsIterator.MoveNext())
		{
			WellJumps well = m_mapWellsIterator.Current;
			well.UIWell.transform.localScale = well.origScale * orthoRatio;
		}
		m_mapDiscoveryPointsIterator = m_mapDiscoveryPoints.GetEnumerator();
		while (m_mapDiscoveryPointsIterator.MoveNext())
		{
			GameObject discoveryPoint = m_mapDiscoveryPointsIterator.Current;
			discoveryPoint.transform.localScale = Vector3.one * orthoRatio;
		}
		PlayerMarker.transform.localScale = Vector3.one * orthoRatio;
	}

	/// <summary>
	/// Reverses DrawMap and removes the sim pauser it added. Icons are deactivated before Destroy
	/// because Destroy is deferred to the end of the frame, and they would otherwise render for one
	/// more frame.
	/// </summary>
	public void HideMap()
	{
		VisibleMap.renderer.enabled = false;
		m_gamePadCanvasInstance.enabled = false;
		mapOpen = false;
		GlobalManagers instance = GlobalManagers.GetInstance();
		instance.m_screenManager.OnMapHide();
		m_mapWellsIterator = m_mapWells.GetEnumerator();
		while (m_mapWellsIterator.MoveNext())
		{
			WellJumps current = m_mapWellsIterator.Current;
			current.UIWell.SetActive(false);
			UnityEngine.Object.Destroy(current.UIWell);
		}
		m_mapWells.Clear();
		m_mapCreaturesIterator = m_mapCreatures.GetEnumerator();
		while (m_mapCreaturesIterator.MoveNext())
		{
			Creatures creature = m_mapCreaturesIterator.Current;
			creature.UICreature.SetActive(false);
			UnityEngine.Object.Destroy(creature.UICreature);
		}
		m_mapCreatures.Clear();
		m_mapDiscoveryPointsIterator = m_mapDiscoveryPoints.GetEnumerator();
		while (m_mapDiscoveryPointsIterator.MoveNext())
		{
			GameObject discoveryPoint = m_mapDiscoveryPointsIterator.Current;
			discoveryPoint.SetActive(false);
			UnityEngine.Object.Destroy(discoveryPoint);
		}
		m_mapDiscoveryPoints.Clear();
		if (null != m_textTransform)
		{
			m_textTransform.localScale = Vector3.one;
		}
		PlayerMarker.SetActive(false);
		UnityEngine.Object.Destroy(PlayerMarker);
		MindSpaceUIManager.ClearMindspaceText(true);
		// Restoring the original size and position makes the next opening start from the same view
		// before FindPlayer runs.
		MapCam.orthographicSize = m_OriginalOrthoSize;
		MapCam.transform.position = m_OriginalPosition;
		MapCam.enabled = false;
		MainCam.enabled = true;
		MapManager.m_DisplayingMap = false;
		TMCInputManager.InhibitInput(0.25f, false);
		instance.m_MindSpaceUIManager.m_CurrentCam = MainCam;
		UtilityMethods.LockPlayerCursorToMouseLook(true);
		Screen.lockCursor = true;
		instance.RemoveSimPauser(this);
	}

	/// <summary>
	/// Builds a quad whose half-height is the starting orthographic size and whose width is 16:9
	/// (1.7777778), set 1 unit in front along local z. A size of 300 gives half-width 533.3. The
	/// two triangles are 0-1-2 and 0-2-3, and the UVs cover the whole texture.
	/// </summary>
	private Mesh MakeMapQuad()
	{
		float halfHeight = MapCam.orthographicSize;
		float halfWidth = 1.7777778f * halfHeight;
		Mesh mesh = new Mesh();
		Vector3 topLeft = new Vector3(0f - halfWidth, halfHeight, 1f);
		Vector3 topRight = new Vector3(halfWidth, halfHeight, 1f);
		Vector3 bottomRight = new Vector3(halfWidth, 0f - halfHeight, 1f);
		Vector3 bottomLeft = new Vector3(0f - halfWidth, 0f - halfHeight, 1f);
		Vector3[] vertices = new Vector3[4] { topLeft, topRight, bottomRight, bottomLeft };
		Vector2[] uv = new Vector2[4]
		{
			new Vector2(0f, 1f),
			new Vector2(1f, 1f),
			new Vector2(1f, 0f),
			new Vector2(0f, 0f)
		};
		int[] triangles = new int[6] { 0, 1, 2, 0, 2, 3 };
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		return mesh;
	}

	/// <summary>
	/// Only records the area; the shader flag changes the next time DrawMap calls
	/// UpdateMapVisiblity.
	/// </summary>
	public void UnlockMapArea(MapArea Area)
	{
		if (!m_VisibleMapAreas.Contains(Area))
		{
			m_VisibleMapAreas.Add(Area);
		}
	}

	/// <summary>
	/// Zeroes the six area flags in the map material.
	/// </summary>
	private void ClearMapVisibility()
	{
		Material material = VisibleMap.renderer.material;
		material.SetFloat("_Area1", 0f);
		material.SetFloat("_Area2", 0f);
		material.SetFloat("_Area3", 0f);
		material.SetFloat("_Area4", 0f);
		material.SetFloat("_Area5", 0f);
		material.SetFloat("_Area6", 0f);
	}

	/// <summary>
	/// Shows at most one help popup each time the map opens. Fast-travel help appears first, once
	/// any active visible well exists. Summon help appears only on a later opening, after the well
	/// help has been shown, and only if edited bodies exist.
	/// </summary>
	private void ShowMapHelp()
	{
		if (!bHasDisplayedWellHelp)
		{
			m_wellIterator = GlobalManagers.GetInstance().m_LifePoolManager.m_LifeWells.GetEnumerator();
			while (m_wellIterator.MoveNext())
			{
				WellObjectScript current = m_wellIterator.Current;
				if (current.bWellActive && current.m_VisibleOnMap)
				{
					string popUpMsg = UtilityMethods.GetLocalizedString("TutorialFastTravel");
					GlobalManagers.GetInstance().m_screenManager.ShowPopUpHelp(popUpMsg, 8f, Color.red, false);
					bHasDisplayedWellHelp = true;
					break;
				}
			}
		}
		else if (!bHasDisplayedCreatureHelp && MapManager.m_EditedBodies.Count > 0)
		{
			string popUpMsg = UtilityMethods.GetLocalizedString("TutorialMapSummon");
			GlobalManagers.GetInstance().m_screenManager.ShowPopUpHelp(popUpMsg, 8f, Color.green, false);
			bHasDisplayedCreatureHelp = true;
		}
	}

	/// <summary>
	/// Turns on the shader flag for each unlocked area, numbered one to six. Flags are never set
	/// back to 0 here, and enum values not listed are ignored.
	/// </summary>
	private void UpdateMapVisiblity()
	{
		Material material = VisibleMap.renderer.material;
		m_VisibleMapAreasIterator = m_VisibleMapAreas.GetEnumerator();
		while (m_VisibleMapAreasIterator.MoveNext())
		{
			MapArea current = m_VisibleMapAreasIterator.Current;
			switch (current)
			{
			case MapArea.StartArea:
				material.SetFloat("_Area1", 1f);
				break;
			case MapArea.HowlerForest:
				material.SetFloat("_Area2", 1f);
				break;
			case MapArea.SpaceDungeon:
				material.SetFloat("_Area3", 1f);
				break;
			case MapArea.SpikeMountain:
				material.SetFloat("_Area4", 1f);
				break;
			case MapArea.Badlands:
				material.SetFloat("_Area5", 1f);
				break;
			case MapArea.Causeway:
				material.SetFloat("_Area6", 1f);
				break;
			}
		}
	}

	/// <summary>
	/// Over one second of real time, glides the camera from its original position to above the
	/// player marker at the original height, while the size moves toward 280. The lerp factor falls
	/// from 1 to 0; at timer 0.25 the camera is 75% of the way. Pressing the right or middle mouse
	/// button, closing the map, or any zoom or pan stops it.
	/// </summary>
	private IEnumerator FindPlayer()
	{
		float StartTime = 1f;
		float timer = StartTime;
		while (mapOpen && timer > 0f && !Input.GetMouseButtonDown(1) && !Input.GetMouseButtonDown(2))
		{
			MapCam.transform.position = Vector3.Lerp(new Vector3(PlayerMarker.transform.position.x, m_OriginalPosition.y, PlayerMarker.transform.position.z), m_OriginalPosition, timer / StartTime);
			MapCam.orthographicSize = Mathf.Lerp(280f, m_OriginalOrthoSize, timer / StartTime);
			timer -= UtilityMethods.GetSafeDeltaRealTime();
			m_orthographicSizeRatio = MapCam.orthographicSize / m_OriginalOrthoSize;
			ScaleMapIcons(m_orthographicSizeRatio);
			yield return null;
		}
	}

	public bool ShouldSaveLoadTheTransform()
	{
		// Only the unlocked areas are saved; this object's transform is not.
		return false;
	}

	public string CreateSaveTag(string savedInstanceID, string propertyName)
	{
		// For instance, ID "abc" with "mapEnum" gives "abc.PlayerMap.mapEnum".
		return savedInstanceID + ".PlayerMap." + propertyName;
	}

	/// <summary>
	/// Stores the unlocked areas as their integer enum values under a single tag.
	/// </summary>
	public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
	{
		s_intList.Clear();
		m_VisibleMapAreasIterator = m_VisibleMapAreas.GetEnumerator();
		while (m_VisibleMapAreasIterator.MoveNext())
		{
			s_intList.Add((int)m_VisibleMapAreasIterator.Current);
		}
		activeWriter.Write(s_intList, CreateSaveTag(savedInstanceID, "mapEnum"));
	}

	public void PreLoadComponent()
	{
	}

	public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
	{
		// Appends the stored values cast back to MapArea, without clearing the list first or
		// skipping duplicates.
		List<int> savedAreas = activeReader.ReadList<int>(CreateSaveTag(savedInstanceID, "mapEnum"));
		s_intListIterator = savedAreas.GetEnumerator();
		while (s_intListIterator.MoveNext())
		{
			m_VisibleMapAreas.Add((MapArea)s_intListIterator.Current);
		}
	}

	public void PostLoadComponent()
	{
	}
}
