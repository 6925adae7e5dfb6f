using UnityEngine;

//behavior class to make a light flicker
public class LightFlicker : MonoBehaviour 
{
	// max and min range for flicker
	public float FlickerMin;
	public float FlickerMax;
	public float FlickerIntensity;
	private float StartIntensity;

	private Vector3 StartPos;
	public bool FireMovement; // affects object this light is attatched to
	public float MoveMax;
	public float MoveMin;
	public float m_MinUpdateTime;
	private float m_updateTimer;
	public float MoveIntensity;
	// other objects like lamp post gas light would like to have emissive material change.
	public Renderer[] m_EmissiveObject = new Renderer[0];

	public bool m_ObjectUseLightColor;

	private float m_MatStartEmissive;
	public float m_TimeOffset;
	public FlickerType m_FlickerType;

	// Use this for initialization
	void Start () 
	{
		// just grab intenstiy to feed back
		if( gameObject.light )
		{
			// StartIntensity stays zero without a light, so the emissive ratio in Update becomes a
			// division by zero.
			StartIntensity = gameObject.light.intensity;
			StartPos = transform.localPosition;
		}

		foreach ( var item in m_EmissiveObject )
		{
			// Only the first material's brightness is read, and the last listed renderer's value
			// is the one kept for all of them.
			m_MatStartEmissive = item.material.GetFloat("_EmissiveBrightness");

			if( m_ObjectUseLightColor )
			{
				//set emissive color for multi material
				for( int i = 0; i < item.materials.Length; ++i )
				{
					// Reads the light's colour directly, so a light is required whenever
					// m_ObjectUseLightColor is set.
					item.materials[i].SetColor( "_EmissiveColor", gameObject.light.color );
				}
			}
		}

	}
	
	// Update is called once per frame
	void Update () 
	{
		switch( m_FlickerType )
		{
		case FlickerType.FireFlutter:
			if( gameObject.light )
			{
				// The light is eased toward a random target each frame, so FlickerIntensity sets
				// how quickly it follows the noise.
				gameObject.light.intensity = Mathf.Lerp( gameObject.light.intensity, StartIntensity * Random.Range( FlickerMin, FlickerMax ), UtilityMethods.GetSafeDeltaScaledTime() * FlickerIntensity );

				if( FireMovement )
				{
					Vector3 Dir = new Vector3( Random.Range( MoveMin, MoveMax ), Random.Range( MoveMin, MoveMax ), Random.Range( MoveMin, MoveMax ) );
					// The jitter is around the starting local position, so the object never drifts
					// away from it.
					transform.localPosition = Vector3.Lerp( transform.localPosition, StartPos + Dir, UtilityMethods.GetSafeDeltaScaledTime() * MoveIntensity );
				}
			}
			break;
		case FlickerType.BrokenLight:
			// Switches at most once every m_MinUpdateTime seconds.
			if( gameObject.light && m_updateTimer > m_MinUpdateTime )
			{
				var newIntensity =  Random.Range( FlickerMin, FlickerMax );
				newIntensity = Mathf.Clamp01( newIntensity );
				// After clamping and flooring, the light is fully on only when the random value is
				// at least 1; with a range of 0 to 2, that is about half the time.
				newIntensity = Mathf.Floor ( newIntensity );

				var lightColor = newIntensity > 0 ? StartIntensity : 0.0f;

				gameObject.light.intensity = lightColor;

				m_updateTimer = 0f;
			}
			else
			{
				m_updateTimer += UtilityMethods.GetSafeDeltaScaledTime();
			}
			break;
		case FlickerType.Pulse:
			if( gameObject.light )
			{
				// abs(sin) repeats every PI / FlickerIntensity seconds; m_TimeOffset staggers
				// lights that share the same settings.
				float lightBrightness = Mathf.Lerp( FlickerMin, FlickerMax, Mathf.Abs ( Mathf.Sin ( GlobalManagers.s_appRealTimeSinceStartup*FlickerIntensity + m_TimeOffset) ));
				gameObject.light.intensity = StartIntensity * lightBrightness;
			}
			break;
		}


		foreach ( var item in m_EmissiveObject )
		{
			// Emissive glow tracks the light's intensity as a fraction of its starting value.
			var newGlow = gameObject.light.intensity / StartIntensity * m_MatStartEmissive;

			//set emissive brightness for multi material
			for( int i = 0; i < item.materials.Length; ++i )
			{
				item.materials[i].SetFloat( "_EmissiveBrightness", newGlow );
			}
		}
	}
}
