/*
 * Shows one connecting visitor in the void scene: a screen-space label that follows this object,
 * and a hidden world mesh that appears once the visitor is let in. Start builds the label under
 * the shared canvas, spawns the mesh and an entry particle system as children, gives them all one
 * random tint and registers with the VoidControlScript. That script later calls TurnOnConnection,
 * Authenticating and BastardLetIn in that order. Update then runs two real-time countdowns before
 * revealing the mesh, and LateUpdate keeps the label placed and scaled over this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class InternetBastardUI : MonoBehaviour {

    public Canvas m_bastardCanvas;
    public GameObject m_bastardLabelingPrefab;
    public VoidControlScript m_voidControl;
    private GameObject m_bastardLabelInstance;
    public GameObject m_skybastardPrefab;
    private GameObject m_skybastardInstance;
    private Text m_statusText;
    private RectTransform m_bastardGUITransform;
    private Image m_ConnectingImage;
    private Image m_authenticatingImage;
    private float m_WidthPixels;
    private Text m_skybastardName;
    private bool m_connectingActive;
    private Camera m_mainCam;
    private Color m_bastardColor;
    public GameObject m_entryParticlePrefab;
    private ParticleSystem m_entryParticles;
    private bool m_becomePhysical;
    private bool m_particleWait;
    private float m_particleTimer;
    private float m_physicalityInterval;
    private float m_particleInterval = 0.5f;
	// Use this for initialization
	void Start () {

        // The label is created without a parent and moved under m_bastardCanvas a few lines later;
        // LateUpdate positions its RectTransform.
        m_bastardLabelInstance = Instantiate(m_bastardLabelingPrefab) as GameObject;
        
        m_skybastardInstance = Instantiate(m_skybastardPrefab) as GameObject;
        m_skybastardInstance.transform.SetParent(transform);
        m_skybastardInstance.transform.localPosition = Vector3.zero;
        m_skybastardInstance.transform.localRotation = Quaternion.identity;
        // The mesh starts inactive and is only activated by Update after the entry particles have
        // played.
        m_skybastardInstance.SetActive(false);
        m_bastardGUITransform = m_bastardLabelInstance.GetComponent<RectTransform>();
        m_bastardLabelInstance.transform.parent = m_bastardCanvas.transform;
        m_authenticatingImage = m_ConnectingImage = m_bastardLabelInstance.transform.FindChild("Authenticating").GetComponent<Image>();
        m_authenticatingImage.enabled = false;
        m_ConnectingImage = m_bastardLabelInstance.transform.FindChild("ConnectingImage").GetComponent<Image>();
        // Canvas width in the same pixel units as the fixed 1050 canvas height, taken from the
        // screen aspect; at 1920x1080 this is about 1866.7.
        m_WidthPixels = ((float)Screen.width / (float)Screen.height) * 1050.0f;
        m_mainCam = Camera.main;
        // VoidControlScript connects its list front to back, so registration order decides
        // connection order.
        m_voidControl.RegisterSceneBastard(this);
        m_skybastardName = m_bastardLabelInstance.transform.FindChild("NameLabel").FindChild("Text").GetComponent<Text>();
        m_statusText = m_bastardLabelInstance.transform.FindChild("StatusTextLabel").FindChild("Text").GetComponent<Text>();
        // Each channel is drawn from 0.1 to 1.0, and the same colour goes below to the mesh
        // material, both status images and both label backgrounds.
        m_bastardColor = new Color(Random.RandomRange(0.1f, 1.0f), Random.RandomRange(0.1f, 1.0f), Random.RandomRange(0.1f, 1.0f), 1.0f);
        m_skybastardInstance.renderer.material.SetColor("_Color", m_bastardColor);
        m_ConnectingImage.color = m_bastardColor;
        m_authenticatingImage.color = m_bastardColor;
        m_bastardLabelInstance.transform.FindChild("NameLabel").GetComponent<Image>().color = m_bastardColor;
        m_bastardLabelInstance.transform.FindChild("StatusTextLabel").GetComponent<Image>().color = m_bastardColor;
        GameObject entryParticlesGameObject = Instantiate(m_entryParticlePrefab) as GameObject;
        entryParticlesGameObject.transform.SetParent(this.transform);
        entryParticlesGameObject.transform.localPosition = Vector3.zero;
        m_entryParticles = entryParticlesGameObject.GetComponent<ParticleSystem>();
        // A random delay of 0.01 to 0.25 s, counted down in Update after BastardLetIn, so visitors
        // let in on the same frame appear staggered.
        m_physicalityInterval = Random.Range(0.01f, 0.25f);
	}

    public void TurnOnConnection(string name)
    {
        m_skybastardName.text = name;
        m_connectingActive = true;
        m_statusText.text = "Connecting...";
    }

    public void Authenticating()
    {
        m_statusText.text = "Authenticating...";
        m_ConnectingImage.enabled = false;
        m_authenticatingImage.enabled = true;
    }

    public void BastardLetIn()
    {
        // Only arms the countdown; the visible change happens in Update.
        m_becomePhysical = true;
    }

    private void EntryEffect()
    {
        m_entryParticles.Play();
        m_particleWait = true;
    }

    // Update is called once per frame
	void Update () 
    {
        // Stage one counts the physicality delay down in real time; at zero it plays the
        // particles, hides the authenticating icon and moves to stage two. Each stage clears its
        // own flag, so after the reveal Update does nothing.
        if(m_becomePhysical)
        {
            if(m_physicalityInterval <= 0.0f)
            {
                EntryEffect();
                m_becomePhysical = false;
                m_authenticatingImage.enabled = false;
                m_particleTimer = 1.0f;
                
            }
            else
            {
                m_physicalityInterval -= UtilityMethods.GetSafeDeltaRealTime();
            }
        }
        else if(m_particleWait)
        {
            // Stage two: after 0.5 s of particles, show the mesh, hide the status label's parent
            // panel and stop new emission, which lets the live particles finish.
            if(m_particleInterval <= 0.0f)
            {
                m_skybastardInstance.SetActive(true);
                m_statusText.transform.parent.gameObject.SetActive(false);
                m_particleWait = false;
                m_entryParticles.enableEmission = false;
                
            }
            else
            {
                m_particleInterval -= UtilityMethods.GetSafeDeltaRealTime();
            }
        }
    }

    // Delay to draw after other items for their positions to all be final.
    void LateUpdate()
    {
        // Screen point in pixels, with z as depth in front of the camera; a negative z means the
        // object is behind it.
        Vector3 screenWorldPos = m_mainCam.WorldToScreenPoint(transform.position);
        bool isPaused;
        // If we're behind the camera hide the indicator.
        if (screenWorldPos.z < 0.0f || !m_connectingActive || UtilityMethods.IsTimePausedByUI(out isPaused))
        {
            // Besides being behind the camera, the label stays hidden until TurnOnConnection has
            // run and while UI has paused time.
            if (m_bastardGUITransform.gameObject.activeSelf)
                m_bastardGUITransform.gameObject.SetActive(false);

            return;
        }

        if (m_bastardGUITransform.gameObject.activeSelf == false && m_connectingActive == true)
        {
            m_bastardGUITransform.gameObject.SetActive(true);
        }

        // Canvas are in pixel units, so we multiply by the height of our canvas.
        screenWorldPos.x = screenWorldPos.x / Screen.width;
        screenWorldPos.y = screenWorldPos.y / Screen.height;


        // Turns the normalised 0..1 values into canvas pixels measured from the centre, so the
        // screen centre maps to (0,0). At 1920x1080, screen (1440, 270) gives (0.75, 0.25) and
        // then about (466.7, -262.5).
        screenWorldPos.x = ((screenWorldPos.x * m_WidthPixels) - (m_WidthPixels * 0.5f));
        screenWorldPos.y = ((screenWorldPos.y * 1050.0f) - (1050.0f * 0.5f));
        
        // The scale is 20 divided by the distance to the camera, with a floor of 0.1: at 10 units
        // it is 2.0, at 100 units 0.2, and from 200 units on it stays at 0.1.
        float indicatorScale = Mathf.Max(0.1f, Mathf.Abs((1.0f / ((transform.position - m_mainCam.transform.position).magnitude * 0.01f))) * 0.2f);


        // Set the indicator.
        m_bastardGUITransform.anchoredPosition = new Vector2 (screenWorldPos.x, screenWorldPos.y );
        m_bastardGUITransform.localScale = Vector3.one * indicatorScale;
    }
}
