/*
 * Opens the trophy screen through SocialAct when tapped, but only while the button shows as
 * active. While the object is enabled, a coroutine checks device orientation every 0.1 seconds. It
 * lights the button fully in portrait and greys it at half alpha in any other orientation.
 */
using UnityEngine;
using System.Collections;

public class TropheeBut : TapAct 
{

	private bool isVis;

	DeviceOrientation lastOrient;

	// Use this for initialization
	void Awake () 
	{
		lastOrient = DeviceOrientation.Portrait;
	}
	
	public override void tapLate (Vector3 pos)
	{
		if(!isVis)
			return;

		SocialAct.diff.ShowTrophee();

	}

	void OnEnable()
	{
		StartCoroutine("Orientation");
	}
	
	void OnDisable()
	{
		StopCoroutine("Orientation");
	}

	IEnumerator Orientation()
	{

		while(true)
		{
			DeviceOrientation newOrient = Input.deviceOrientation;

			// FaceUp right after portrait still counts as portrait. FaceUp never replaces
			// lastOrient, so laying the device flat keeps the previous state.
			if(lastOrient == DeviceOrientation.Portrait 
			   && newOrient == DeviceOrientation.FaceUp)
			{
				newOrient = DeviceOrientation.Portrait;
			}

			if(newOrient == DeviceOrientation.Portrait && !isVis)
			{
				isVis = true;

				GetComponent<Renderer>().material.color = new Color(1,1,1,1f);
			}
			else if(newOrient != DeviceOrientation.Portrait && isVis)
			{
				isVis = false;
					
				GetComponent<Renderer>().material.color = new Color(0.5f,0.5f,0.5f,.5f);
			}


		
			if(Input.deviceOrientation != DeviceOrientation.FaceUp)
			{
				lastOrient = newOrient;
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

}
