/*
 * Minimal ad stub: construction registers the static instance and logs a request, and Show only
 * stores the callback and logs.
 */
using UnityEngine;

public class AdsController
{
	public static AdsController instance;
	public Actions.VoidVoid onEnd;

	public AdsController ()
	{
		instance = this;
		RequestInterstitial ();
	}
	
	private void RequestInterstitial ()
	{
		Debug.Log("RequestInterstitial");
	}
	
	public void Show (Actions.VoidVoid _onEnd)
	{
		onEnd = _onEnd;
		Debug.Log("TryShow");
	}
}
