/*
 * On start, reads a cached JSON list of promoted apps from persistent storage, keeps the items
 * that have all five required fields, and, if there are enough items, gives each RawImage the icon
 * of the item at the same index. Icons come from a local image cache, or they are downloaded and
 * then saved to it. Once an icon is set, its image and button are enabled, and a click opens the
 * item's URL and reports the click through preHomeClick, which posts a form to the API and records
 * an analytics event.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Nix.Text.Json;
using System.IO;
using UnityEngine.Events;

public class introscreencacheditems : MonoBehaviour {

	public RawImage[] images;
	private  List<MagmaIntroScreen.preHome.preHomeItem> apiPreHome = null;

	void Start () {
		if(Application.isPlaying){
			// The list is only ever read from this file; if the file is missing, apiPreHome stays
			// null and Start returns at the count check below.
			if(File.Exists(Application.persistentDataPath + "/mmusiaprehomejsoncache")){
				string text = File.ReadAllText(Application.persistentDataPath + "/mmusiaprehomejsoncache");
				Dictionary<string, object> dict = MagmaJson.Deserialize(text) as Dictionary<string, object>;
				// The file is accepted only when "OK" converts to the string "1"; each element of
				// items is cast to a dictionary, so an element of any other type throws.
				if(dict != null && dict.ContainsKey("OK") && dict.ContainsKey("items") && dict["OK"].ToString() == "1"){
					Debug.Log(((List<object>)dict["items"]).Count);
					List<object> set = (List<object>)dict["items"];
					apiPreHome = new List<MagmaIntroScreen.preHome.preHomeItem>();
					foreach(Dictionary<string, object>item in set){
						// Items missing any of the five keys are dropped, so positions in
						// apiPreHome can differ from positions in the raw JSON.
						if(item.ContainsKey("appid") && item.ContainsKey("name") && item.ContainsKey("pname") && item.ContainsKey("url") && item.ContainsKey("iconurl")){
							MagmaIntroScreen.preHome.preHomeItem ph = new MagmaIntroScreen.preHome.preHomeItem();
							ph.appid = item["appid"].ToString();
							ph.name = item["name"].ToString();
							ph.pname = item["pname"].ToString();
							ph.url = item["url"].ToString();
							ph.iconurl = item["iconurl"].ToString();
							apiPreHome.Add(ph);
						}
					}
				}
			}
			// There must be at least one valid item per image; with 3 images and 2 valid items, no
			// icon is loaded at all.
			if(apiPreHome == null || apiPreHome.Count < images.Length)
				return;
			int loop = 0;
			foreach(RawImage img in images){
				// The image and its item are fixed here, so the callback uses them even though it
				// may run frames later, after loop has moved on.
				RawImage _img = img;
				MagmaIntroScreen.preHome.preHomeItem _ph = apiPreHome[loop];
				// On a cache hit the callback runs right away; on a download error it never runs,
				// so that image stays disabled and unclickable.
				StartCoroutine(getImageCacheCoroutine(_ph.iconurl, (Texture t) => {
					_img.texture = t;
					_img.enabled = true;
					_img.GetComponent<Selectable>().enabled = true;
					_img.GetComponent<AdvancedButton>().OnClick.AddListener(() => {
						Debug.Log("url = " + _ph.url);
						Application.OpenURL(_ph.url);
						preHomeClick(_ph);
					});
				}));

				loop++;
			}
		}
	}

	/// <summary>
	/// Sends the click without waiting for the result: the response is handed to a coroutine on the
	/// PluginScript instance and is not read here, and a tracking event named after the clicked
	/// package is recorded.
	/// </summary>
	public static void preHomeClick(MagmaIntroScreen.preHome.preHomeItem ns)
	{
		WWWForm form = new WWWForm();
		form.AddField("di", AndroidPlugin.Core.getUniqueID());
		form.AddField("a",  "cph");
		// The language is "fr" only when the system language is French, and "en" for every other
		// language.
		form.AddField("lng",  SystemLanguage.French.Equals(Application.systemLanguage)?"fr":"en");
		form.AddField("pn",  PluginScript.Instance.packageName);
		form.AddField("pn2",  ns.pname);
		form.AddField("os", MagmaIntroScreen.getPlatformString());
		
		Dictionary<string,string> headers = new Dictionary<string,string>();
		headers.Add("Accept-Encoding","gzip, deflate");

		WWW www = new WWW(MagmaIntroScreen.apiUrl, form.data,headers);
		PluginScript.Instance.StartCoroutine(MagmaIntroScreen.ignoreResponse (www));
		PluginScript.Instance.track("HomePromo/Click/"+ns.pname);
	}
	
	/// <summary>
	/// A cache hit reads the file from the imgcache folder synchronously and calls act in the same
	/// step, while a miss yields until the download finishes and calls act only if there was no
	/// error.
	/// </summary>
	IEnumerator getImageCacheCoroutine(string url, Action<Texture> act){
		byte[] content = null;
		if(string.IsNullOrEmpty(url))
			content = new byte[0];
		if(IntroScreenImageCacheManager.isUrlInCache(url)){
			string fname = IntroScreenImageCacheManager.getFilename(url);
			if(fname == string.Empty)
				content = new byte[0];
			using(FileStream fs = File.OpenRead(Application.persistentDataPath + "/imgcache/" + fname))
				content = IntroScreenImageCacheManager.ReadFully(fs);
			
			// LoadImage replaces the texture's size with the image's own size, so 200x200 is only
			// the starting size.
			Texture2D tex = new Texture2D(200, 200, TextureFormat.ARGB32, false);
			tex.LoadImage(content);
			act(tex);
		}else{
			WWW _www = new WWW(url);
			yield return _www;
			if(string.IsNullOrEmpty(_www.error)){
				// Each read of texture makes a new one, so it is read once.
				Texture2D tex = _www.texture;
				// The downloaded image is re-encoded as PNG, so the cache always stores PNG bytes,
				// whatever format was downloaded.
				content = tex.EncodeToPNG();
				IntroScreenImageCacheManager.saveImageCache(url, content);
				act(tex);
			}
			// The request is disposed on both the success path and the error path.
			_www.Dispose();
		}
	}

	
}
