using UnityEngine;

/// <summary>
/// Copies the sorting layer to the particle renderer, so particles layer with sprites.
/// </summary>
public class CParticleSort : MonoBehaviour {
	public string m_strSortingLayer = "Default";

	// Use this for initialization
	void Start () {
		particleSystem.renderer.sortingLayerName = m_strSortingLayer;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
