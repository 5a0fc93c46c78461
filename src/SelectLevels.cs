/*
 * Component whose Start and Update are empty, so it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectLevels : MonoBehaviour {

	void Start  ()   {
	}
	
	void Update () {
	
	}
}
