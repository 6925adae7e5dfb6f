using UnityEngine;

public class ChangeLayerOnStart : MonoBehaviour {

	public string m_layer;


	// Use this for initialization
	void Start () {
		// NameToLayer returns -1 for an unknown name, and Unity rejects -1 as a layer.
		gameObject.layer = LayerMask.NameToLayer(m_layer);
	}
}
