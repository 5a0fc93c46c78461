/*
 * Holds a static Target and level, and its object survives scene loads.
 */
using UnityEngine;

public class TargetHolder : MonoBehaviour 
{
	static public Target target;
	static public int level;

	void Start () 
	{
		DontDestroyOnLoad(this);
	}
	
	void Update () {
	
	}
}
