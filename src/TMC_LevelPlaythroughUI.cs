using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the health slider from the body's health as a fraction of its maximum.
/// </summary>
public class TMC_LevelPlaythroughUI : MonoBehaviour
{
    public Slider m_ProHealthSlider;
    public BodyComponentNPC m_ProBody;
    private float m_proMaxHealth;

	// Use this for initialization
	void Start ()
    {
        // The maximum is read once here, so a later change to it is not reflected by the slider.
        m_proMaxHealth = m_ProBody.GetMaxHealth();
	}
	
	// Update is called once per frame
	void Update ()
    {
        float currentProHealth = m_ProBody.GetCurrentHealth();

        // The slider value is a fraction, so it expects a 0 to 1 range; 30 of 60 health gives 0.5.
        m_ProHealthSlider.value = (currentProHealth / m_proMaxHealth);



	}
}
