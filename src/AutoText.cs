/*
 * Fills a TextMesh with UI text from SpeechAct.diff and animates it between its placed position
 * and a point just past one viewport edge, or fades its material alpha instead. Awake records the
 * visible state and computes the hidden one. MenuOn and MenuOff copy the open or close settings
 * into the shared cur fields, then restart the single DoTween coroutine. DoTween waits the delay,
 * eases over the duration and then snaps to the end state.
 */
using UnityEngine;
using System.Collections;


public class AutoText : MonoBehaviour {
	public bool DisplayText = true;

	public Cotes direction = Cotes.top;
	
	private Vector3 onpos;
	private Vector3 offpos;
	private float curDelay;
	public float openDelay;
	public float closeDelay;
	
	private Tweens curTween = Tweens.none;
	private double curTime = 1;
	private float curAlpha = 1;
	private Color oncol;
	private Color offcol;
	public bool noSpeText;
	
	public Tweens openTween = Tweens.none;
	public double openTime = 1;
	public Tweens closeTween = Tweens.none;
	public double closeTime = 0.8f;
	
	private TextMesh text;
	
	private bool isMoving;
	
	// Use this for initialization
	public void Awake () {
		text = GetComponent<TextMesh>();
		
		onpos = transform.position;
		oncol = GetComponent<Renderer>().material.color;
		
		switch(direction){
		case Cotes.bottom :
			// Viewport y of -0.1 places the hidden point a tenth of the screen below the bottom
			// edge, centred horizontally.
			offpos = Camera.main.ViewportToWorldPoint(new Vector3(0.5f,-0.1f,Camera.main.transform.position.x));
			break;
		case Cotes.left :
			offpos = Camera.main.ViewportToWorldPoint(new Vector3(-0.1f,0.5f,Camera.main.transform.position.x));
			break;
		case Cotes.right :
			offpos = Camera.main.ViewportToWorldPoint(new Vector3(1.10f,0.5f,Camera.main.transform.position.x));
			break;
		// Fade mode returns early, so no hidden position is set and the start-hidden placement
		// below is skipped.
		case Cotes.alpha :
			oncol = GetComponent<Renderer>().material.color;
			oncol = new Color(oncol.r,oncol.g,oncol.b,0);
			return;
		default :
			offpos = Camera.main.ViewportToWorldPoint(new Vector3(0.5f,1.10f,Camera.main.transform.position.x));
			break;
		}
		
		// The text starts hidden only when an open tween exists, so MenuOn has somewhere to slide
		// it from.
		if(openTween != Tweens.none){
			transform.position = offpos;
		}
	}
	
	void Start (){
		if(text && !noSpeText){
			SpeechAct.diff.SetSpecialFont(text);
		}
		
		if(text && DisplayText){
			text.text = SpeechAct.diff.GetUIText(name, 0);
		}
	}
	
	public void MenuOn(){
		if(openTween == Tweens.none) return;
		
		curTween = openTween;
		curTime = openTime;
		curDelay = openDelay;
		curAlpha = 1;
		
		// Stopping by name first makes a new open or close replace a running one.
		StopCoroutine("DoTween");
		StartCoroutine("DoTween", onpos);
	}
	
	public void MenuOff(){
		if(closeTween == Tweens.none) return;
		
		curTween = closeTween;
		curTime = closeTime;
		curDelay = closeDelay;
		curAlpha = 0;
		
		StopCoroutine("DoTween");
		StartCoroutine("DoTween", offpos);
	}
	
	public bool UnactiveParentOnClose;
	
	
	IEnumerator DoTween( Vector3 target ){
		Vector3 opos = transform.position;
		
		double t = 0;
		double multit = 1/curTime;

	yield return new WaitForSeconds(curDelay);
		
		while(t < curTime){
			float tt = 0;
			
			switch(curTween){
				case Tweens.linear : 
					tt = (float)(t*multit);
					break;
				case Tweens.fall : 
					tt = (float)Easing.BounceEaseOut(t,0.7f,0.3f,curTime);
					break;
				case Tweens.smooth : 
					tt = (float)Easing.BackEaseOut(t, 0, 1f, curTime);
					break;
			}
			
			if(direction == Cotes.alpha){
				GetComponent<Renderer>().material.color = Color.Lerp(oncol,new Color(oncol.r,oncol.g,oncol.b,curAlpha),tt);
			}else{
				transform.position = Vector3.Lerp(opos,target,tt);
			}
			
			
			t += Time.deltaTime;
		
		yield return 0;
		}
		if(direction == Cotes.alpha){
			GetComponent<Renderer>().material.color = Color.Lerp(oncol,new Color(oncol.r,oncol.g,oncol.b,curAlpha),1f);
			// Keeping the final colour makes the next fade start from it.
			oncol = GetComponent<Renderer>().material.color;
		}else{
			transform.position = target;
		}
		
		// A finished run counts as a close when MenuOff started it (curAlpha 0).
		if(UnactiveParentOnClose && curAlpha == 0){
			transform.parent.gameObject.SetActive(false);
		}
		
	}
}
