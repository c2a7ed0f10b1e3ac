/*
 * Accumulates distance moved while the attached Rigidbody2D is awake, restoring the stored total
 * at start and storing it every twenty seconds and on quit.
 */
using UnityEngine;
using System.Collections;
public class CalcDist : MonoBehaviour {
	float dist;
	Vector3 lastpos = Vector3.zero;
	// Use this for initialization
	void Start () {
		lastpos = transform.position;
		if(PlayerPrefs.HasKey("dist")){
			dist = DataStore.Load<float>("dist");
		} else {
			Reset();
		}

		StartCoroutine("Saving");
	}

	public void Reset () {
	}

	void Update () {
		if(GetComponent<Rigidbody2D>().IsAwake()){
			dist += Vector3.Magnitude(transform.position - lastpos);
			lastpos = transform.position;
		}
	}
	public string TreatDist(int input){
		// Dividing by 100f keeps the fraction, so 250 becomes "2.5 m".
		float f = input / 100f;
		return f.ToString() + " m";
	}

	IEnumerator Saving () {
		// The first save runs as soon as Start launches this; then it repeats every twenty
		// seconds.
		while (true) {
			DataStore.Save<float>("dist",dist);
			yield return new WaitForSeconds(20);
		}
	}
	void OnApplicationQuit() {
		DataStore.Save<float>("dist",dist);
	}
	
}
