/*
 * Keeps the current level number; Awake publishes the instance as Instance.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour {

	public static LevelManager Instance;
	public int currentLevel;

	void Awake () {
		Instance = this;
	}
}
