/*
 * Gives scene objects a set of overridable tap, two-finger, drag, slide, pinch and fusion hooks,
 * which do nothing by default. The one built-in behaviour: tapDown on an object tagged "but" plays
 * a short bounce-scale pulse with a select sound, then calls tapLate. The resting and enlarged
 * scales are captured on Start and again on every OnEnable.
 */
using UnityEngine;
using System.Collections;

public class TapAct : MonoBehaviour {
	private Vector3 oriscale;
	private Vector3 tscale;

	// Use this for initialization
	void Start () {
		oriscale=transform.localScale;
		tscale=transform.localScale*1.1f;
	}

	void OnEnable () {
		oriscale=transform.localScale;
		tscale=transform.localScale*1.1f;
	}

	public virtual bool tapDown(Vector3 pos){
		// Any running reaction is stopped by name before a new one starts, so a fresh tap restarts
		// the sequence.
		if(transform.tag=="but"){StopCoroutine("Tapreaction");StartCoroutine("Tapreaction",pos);}
		return true;
	}
	public virtual bool tap2Down(Vector3 pos){//make return false to inform other object you want to process more than one tap.
		return true;
	}
	public virtual bool tapDown2(Transform other,Vector3 pos1,Vector3 pos2){//make return false to inform other object you want to process more than one tap.
		return true;
	}
	public virtual void tap2Release(Vector3 pos){
	}
	public virtual void tapRelease2(Transform other,Vector3 pos1,Vector3 pos2){
	}
	public virtual bool tap2DragStart(Vector3 pos){
		return false;
	}
	public virtual void tap2DragStop(Vector3 pos){
	}
	public virtual void tap2Drag(Vector3 pos){
	}
	public virtual bool tapDragStart(Vector3 pos){
		return false;
	}
	public virtual void tapDragStop(Vector3 pos){
	}
	public virtual void tapDrag(Vector3 pos){
	}
	public virtual void tapRelease(Vector3 pos){
	}
	public virtual void tapSlide(Vector3 direction){
	}
	public virtual void tapEnlarge(float after,float before){
	}
	public virtual void tapFusion(System.Collections.Generic.Dictionary<Transform,Vector3> fusionlist){
	}
	IEnumerator Tapreaction(Vector3 pos){
		// Waiting on the pulse means tapLate fires only after the button has finished bouncing.
		yield return StartCoroutine("DoSinMove");
		tapLate(pos);
	}
	public virtual void tapLate(Vector3 pos){
	}
	protected void SinMove(){
		StartCoroutine("DoSinMove");
	}
	IEnumerator DoSinMove(){
		float t=0f;
		// The sound is skipped when no JukeBox.diff exists.
		if(JukeBox.diff)JukeBox.diff.PlaySelect();
		while(t<1f){
			transform.localScale=Vector3.Lerp(oriscale,tscale,(float)Easing.BounceEaseIn(t,0,1,1));
			// At 4 per second each half lasts about 0.25 s; at 60 fps that is roughly 15 frames of
			// 0.067.
			t+=Time.deltaTime*4f;
			yield return 0;
		}
		while(t>0){
			transform.localScale=Vector3.Lerp(oriscale,tscale,(float)Easing.BounceEaseOut(t,0,1,1));
			t-=Time.deltaTime*4f;
			yield return 0;
		}
		// t overshoots past 0, so the scale is snapped back exactly.
		transform.localScale=oriscale;
	}
}
