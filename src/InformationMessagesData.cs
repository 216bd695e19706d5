/*
 * Hands this component's message list to the InformationMessages singleton on wake, replacing its
 * current tables; defaults are added only when _includeDefaultMessages is set, and a missing
 * singleton only logs an error.
 */
using ZENLANIX;
using System.Collections.Generic;
using UnityEngine;
using Debug = ZENLANIX.Debug;

public class InformationMessagesData : MonoBehaviour 
{
    public bool _includeDefaultMessages = true;
    public List<InformationMessage> _messages = new List<InformationMessage>();

	// Use this for initialization
	void Awake () 
    {
        if (InformationMessages.instance != null)
        {
            InformationMessages.instance.NewDataLoaded(this, _includeDefaultMessages);
        }
        else
        {
            Debug.LogError("InformationMessages not created.");
        }
	}
}
