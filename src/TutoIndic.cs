using UnityEngine;

public class TutoIndic : MonoBehaviour {


	// Use this for initialization
	void Start () 
	{
		if(PlayerPrefs.HasKey("tuto"))
		{
			gameObject.SetActive(false);
		}
	}

}
