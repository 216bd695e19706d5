/*
 * Carries one Google purchase and its signed json through receipt verification. A caller adds the
 * signature and purchase. Verify then stores the success and failure callbacks and writes the
 * order id to the tracking event. It passes itself to RemoteSaves.VerifyReceipt only when json,
 * signature and purchase are all present. Success and Error forward the outcome to the stored
 * callbacks. Reading orderId or tracking also updates the tracking event's dev flag.
 */
using UnityEngine;
using Prime31;

public class IapSignatureCheck
{
	GooglePurchase			_purchase				= null;
	
	string					_json					= null;
	string					_signature				= null;
	
	System.Action<IapSignatureCheck>	_successCb	= null;
	System.Action<string, int>			_failCb		= null;

	TrackingEvent						_tracking	= null;
	
	bool									_isSandbox	= false;
	string									_orderId	= null;

	public IapSignatureCheck(TrackingEvent tracking)
	{
		_tracking = tracking;
	}

	public IapSignatureCheck(GooglePurchase purchase, TrackingEvent tracking)
	{
		_purchase = purchase;
		_tracking = tracking;
	}

	public string json										{ get { return _json; } }
	public string signature									{ get { return _signature; } }
	public string sku										{ get { return _purchase == null ? string.Empty : _purchase.productId; } }
	public string token										{ get { return _purchase == null ? string.Empty : _purchase.purchaseToken; } }
	/// <summary>
	/// A non-empty store order id clears the sandbox flag. An empty one is replaced once by "test-"
	/// plus the purchase count, which is cached and marks the purchase as sandbox. Because reading
	/// has these side effects, ToString also triggers them.
	/// </summary>
	public string orderId 
	{ 
		get 
		{ 
			if (_purchase == null)
			{
				return string.Empty;
			}

			if (_purchase.orderId.IsNotEmpty())
			{
				_isSandbox = false;	

				if (_tracking != null)
				{
					_tracking.dev = _isSandbox;
				}

				return _purchase.orderId;
			}

			if (_orderId == null)
			{
				_orderId = string.Format("test-{0}", DataPersister.instance._data.numPurchases);
				_isSandbox = true;	

				if (_tracking != null)
				{
					_tracking.dev = _isSandbox;
				}
			} 

			return _orderId;
		}
	}

	public TrackingEvent tracking									
	{ 
		get 
		{
			if (_tracking != null)
			{
				// dev is also set for admin users.
				_tracking.dev =	_isSandbox || DataPersister._isAdmin;
			}

			return _tracking; 
		} 
	}
	
	public void AddSignature(string json, string signature)
	{
		_json						= json;
		_signature					= signature;
	}
	
	public void AddGooglePurchase(GooglePurchase purchase)
	{
		_purchase					= purchase;
	}

	public bool Verify(System.Action<IapSignatureCheck>	successCb, System.Action<string, int> failCb)
	{
		_successCb					= successCb;
		_failCb						= failCb;

		if (_tracking != null)
		{
			_tracking.txt_val		= orderId;
		}

		return Verify();
	}

	public override string ToString()
	{
		return string.Format("sig({0}) sku({1}) json({2}) tracking({3}) orderId({4}) isSandbox({5})", _signature == null ? "null" : "set", sku, _json == null ? "null" : "set", _tracking == null ? "null" : "set", orderId, _isSandbox);
	}

	public bool Verify()
	{
		if (!string.IsNullOrEmpty(_json) && !string.IsNullOrEmpty(_signature) && _purchase != null)
		{
			RemoteSaves.instance.VerifyReceipt(this);
			return true;
		}

		// Returns false without calling either callback.
		return false;
	}

	public void Success()
	{
		if (_successCb != null)
		{
			_successCb(this);
		}
	}

	public void Error(string msg)
	{
		if (_failCb != null)
		{
			// The failure callback always receives code 0.
			_failCb(msg, 0);
		}
	}
}
