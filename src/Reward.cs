/*
 * Shows sprites[i] on icon; i must be a valid index.
 */
using UnityEngine;
using UnityEngine.UI;

public class Reward : MonoBehaviour {

	public Sprite[] sprites;
	public Image icon;
	
	void Start () {
	
	}
	
	public void SetIconSprite(int i)
	{
		icon.sprite = sprites[i];
	}
}
