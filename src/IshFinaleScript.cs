using UnityEngine;

/// <summary>
/// Holds a reference only; the methods have no behaviour.
/// </summary>
public class IshFinaleScript : MonoBehaviour {
	public DemoRebootSequence m_rebootSequence;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void ProChat()
	{
	}
}
