/*
 * Makes a lightning material's _WidthScale shader property pulse once per cycleTime in a
 * triangular bump. The bump is centred on a random moment between 20% and 80% of the cycle, and a
 * new moment is drawn each time the timer wraps.
 */
using UnityEngine;

public class cs_zeus_lightning_2 : MonoBehaviour {
	public float cycleTime ;
	private float timer ;
	private float startWidthScale ;
	private float randomTime ;
	
	// Use this for initialization
	void  Start (){
	    timer = 0f;
	    startWidthScale = this.GetComponent<Renderer>().material.GetFloat ("_WidthScale");
	    randomTime = Random.Range (cycleTime * 0.2f, cycleTime * 0.8f);
	}
	
	// Update is called once per frame
	void  Update (){
	
	    timer += Time.deltaTime;
	    if ((timer > (randomTime - cycleTime * 0.1f) && timer < randomTime))
	    {
	        // For example, with cycleTime 2 and randomTime 1.0 the width climbs from timer 0.8 to
	        // base + 0.4, then falls back by 1.2.
	        this.GetComponent<Renderer>().material.SetFloat ("_WidthScale", startWidthScale + (timer - (randomTime - cycleTime * 0.1f)) * 2f);
	    }
	    else if ((timer > randomTime && timer < (randomTime + cycleTime * 0.1f)))
	    {
	        this.GetComponent<Renderer>().material.SetFloat ("_WidthScale", startWidthScale + (randomTime + cycleTime * 0.1f - timer) * 2f);
	    }
	    else
	    {
	        this.GetComponent<Renderer>().material.SetFloat ("_WidthScale", startWidthScale);
	    }
	    if ((timer > cycleTime))
	    {
	        timer -= cycleTime;
	        randomTime = Random.Range (cycleTime * 0.2f, cycleTime * 0.8f);
	    }
	}
}
