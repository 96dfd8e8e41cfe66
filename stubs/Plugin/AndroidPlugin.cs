// Stand-in for the maker's plugin: device, sign-in and billing calls (AndroidPlugin, CollectionEventManager), its preferences (PluginUtils) and local notifications (LocalNotif).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AndroidPlugin {
	public static class Core {
		public static bool IsAmazon() {
			return false;
		}
		public static string getUniqueID() {
			if (!PlayerPrefs.HasKey("plugin_unique_id"))
				PlayerPrefs.SetString("plugin_unique_id", Guid.NewGuid().ToString());
			return PlayerPrefs.GetString("plugin_unique_id");
		}
	}
	public static class GameServices {
		public static bool signedIn;
		public static void signIn() {
			signedIn = true;
			Debug.Log("Game services: signed in");
			CollectionEventManager.signInSucceeded();
		}
		public static bool isSignedIn() {
			return signedIn;
		}
	}
	public static class Inapp {
		public static void loadProductDetails() {
			foreach (var r in InAppRef.all) {
				r.prop.price = r.listPrice;
				PluginScript.Instance.priceLoaded(r.id, r.prop.price);
			}
		}
	}
}

public static class CollectionEventManager {
	public static event Action eventGameServices_onSignInSucceeded = delegate {};
	public static event Action eventGameServices_onSignInFailed = delegate {};
	public static event Action eventGameServices_onSignInCanceled = delegate {};
	internal static void signInSucceeded() {
		eventGameServices_onSignInSucceeded();
	}
}

public class PluginUtils {
	public static readonly PluginUtils shared = new PluginUtils();
	public PlayerPreferenceBool ask4Rate_never = new PlayerPreferenceBool { key = "ask4Rate_never" };
}

public class LocalNotif {
	public static readonly LocalNotif I = new LocalNotif();
	public List<NotifParams> pending = new List<NotifParams>();

	public void clear() {
		pending.Clear();
		Debug.Log("Notifications cleared");
	}
	public void addNotif(NotifParams p) {
		pending.Add(p);
		Debug.Log("Notification " + p.id + " at " + p.when + ": " + p.text);
	}
}

public class NotifParams {
	public DateTime when;
	public string text, id;
	public NotifParams(DateTime when, string text, string id) {
		this.when = when;
		this.text = text;
		this.id = id;
	}
}
