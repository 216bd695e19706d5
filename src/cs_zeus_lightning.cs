/*
 * Makes a lightning material's _WidthScale shader property pulse twice per cycleTime: once in a
 * triangular bump peaking at mid-cycle, and again peaking as the timer wraps. Otherwise it holds
 * the width read at start.
 */
using UnityEngine;

public class cs_zeus_lightning : MonoBehaviour {
	public float cycleTime ;
	private float timer ;
	private float startWidthScale ;
	
	// Use this for initialization
	void  Start (){
	    timer = 0f;
	    startWidthScale = this.GetComponent<Renderer>().material.GetFloat ("_WidthScale");
	}
	
	// Update is called once per frame
	void  Update (){
	    timer += Time.deltaTime ;
	    // Slopes are 2 per second. For example, with cycleTime 2 the width climbs from timer 0.8
	    // to base + 0.4 at 1.0, then falls back by 1.2; a timer exactly on a boundary takes the
	    // else branch.
	    if ((timer > cycleTime * 0.4f && timer < cycleTime * 0.5f))
	    {
	        this.GetComponent<Renderer>().material.SetFloat ("_WidthScale", startWidthScale + (timer - cycleTime * 0.4f) * 2f);
	    }
	    else if ((timer > cycleTime * 0.5f && timer < cycleTime * 0.6f))
	    {
	        this.GetComponent<Renderer>().material.SetFloat ("_WidthScale", startWidthScale + (cycleTime * 0.6f - timer) * 2f);
	    }
	    else if ((timer > 0f && timer < cycleTime * 0.1f))
	    {
	        this.GetComponent<Renderer>().material.SetFloat ("_WidthScale", startWidthScale + (cycleTime * 0.1f - timer) * 2f);
	    }
	    else if ((timer > cycleTime * 0.9f && timer < cycleTime))
	    {
	        this.GetComponent<Renderer>().material.SetFloat ("_WidthScale", startWidthScale + (timer - cycleTime * 0.9f) * 2f);
	    }
	    else
	    {
	        this.GetComponent<Renderer>().material.SetFloat ("_WidthScale", startWidthScale);
	    }
	    if ((timer > cycleTime))
	    {
	        // Subtracting rather than zeroing keeps the overshoot, so the phase does not drift.
	        timer -= cycleTime;
	    }
	}
}
