/*
 * Serializable override wrapper that lets a Spinner style value replace a base style.
 */
using UnityEngine;

[System.Serializable]
public class Spinner_StyleOvr : OverrideField<Spinner.Style>
{
	public Spinner_StyleOvr() { }
	public Spinner_StyleOvr(Spinner.Style val) : base(val) { }
}
