/*
 * On start, plays the assigned movie texture on a loop with point filtering.
 */
using UnityEngine;

public class LazerMovieScript : MonoBehaviour 
{
	public MovieTexture MovieTex;

	void Start () 
	{
		MovieTex.filterMode = FilterMode.Point;
		MovieTex.loop = true;
		MovieTex.Play();
	}
}
