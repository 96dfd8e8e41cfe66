/*
 * Shows one in-app pack's price and contents, and handles its purchase. Start subscribes buyme to
 * the product's change event, refreshes the price whenever the plugin reports prices, and requests
 * product details. A successful purchase shows each reward and adds hints, solutions and
 * mistake-display time to the stored prefs.
 */
using UnityEngine;
using UnityEngine.UI;
public class myinappitem : MonoBehaviour {
	public InAppRef inapp;
	public int solutions;
	public int hints;
	public int errors;
	public Text price;
	public Text nsolutions;
	public Text nindices;
	public Text timeerrors;
	void Start(){
		inapp.prop.onchange += buyme;
		// Both arguments are ignored; the price is simply read again from the product.
		PluginScript.Instance.InAppPrice += (_1,_2)=>reloadPrice();
		reloadPrice ();
		AndroidPlugin.Inapp.loadProductDetails ();
		nsolutions.text = "+" + solutions;
		nindices.text = "+" + hints;
		timeerrors.text = FishScroll.Instance.getTimeString (errors);
	}
	private void reloadPrice(){
		price.text = inapp.prop.price;
	}

	public void show(){
		CommonAnalytics.TrackTryBuy (inapp.id);
		// The result does not come back here; it arrives later through onchange, which calls
		// buyme.
		inapp.BuyFeature ("Shop");
	}

	public void buyme(bool bought){
		Debug.Log ("BUYME : " + bought + " => " + inapp.id);
		if (bought) {
			CommonAnalytics.TrackBuyOk (inapp.id);
			FishScroll.Instance.ShowHint (hints);
			FishScroll.Instance.ShowShowMistakes (errors);
			FishScroll.Instance.ShowSolution (solutions);
			Prefs.instance.count_hint.val += hints;
			Prefs.instance.count_see_solution.val += solutions;
			// errors is counted in hours and passed on as seconds, so a value of 2 becomes 2 * 60
			// * 60 = 7200.
			Prefs.instance.OnAddShowMistakes(errors * 60 * 60);
		} else
			CommonAnalytics.TrackBuyFail (inapp.id);
	}
}
