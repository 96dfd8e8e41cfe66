/*
 * Holds the level catalogue and drives a run from level choice to the end-of-level screens. Each
 * level is a text grid of the form "grid#solution", with rows split by '|', and can be flipped,
 * rotated or have its '1' and '2' symbols swapped. loadGame, loadWeekGame and loadTodayGame each
 * set the game's level, wire its win and save callbacks, and start it. A win or forfeit runs a
 * coroutine that records the result in Prefs, picks the next level through findLevel, and animates
 * XP. OnGoodJobNext or RetryLostLevel then calls loadGame again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class Levels : MonoBehaviour {
	public game g;

	public RefAudioClip sfx_goodjob;
	public RefAudioClip sfx_gameover;
	public RefAudioClip sfx_newxp;
	public RefAudioClip sfx_newlevel;
	public RefAudioClip sfx_gift;

	[System.Serializable]
	public class LevelData {
		private LevelData(LevelData o){
			this.difficulty = o.difficulty;
			this.level = o.level;
		}
		public LevelData(){
		}

		public int difficulty;
		public string level;

		/// <summary>
		/// Width is the length of the first grid row, so rows are expected to share one length.
		/// </summary>
		public int sx {
			get{ return lines [0].Length; }
		}
		public int sy {
			get{ return lines.Count; }
		}

		/// <summary>
		/// Splitting on '#' puts the grid at index 0 and the solution at index 1; any further '#'
		/// sections are ignored by every property here.
		/// </summary>
		public List<string> lst {
			get {
				return new List<string> (level.Split (new char[] { '#' }));
			}
		}
		public List<string> lines {
			get {
				return new List<string>(lst[0].Split('|')).FindAll((x)=>!string.IsNullOrEmpty(x));
			}
		}

		public string solution {
			get {
				return lst[1];
			}
		}

		public List<string> lines_solution {
			get {
				return new List<string>(lst[1].Split('|')).FindAll((x)=>!string.IsNullOrEmpty(x));
			}
		}

		/// <summary>
		/// Counts the space characters in the grid; loadTodayGame uses this count in the gift
		/// analytics name.
		/// </summary>
		public int countFreeCell {
			get {
				int c = 0;
				foreach(string s in lines){
					foreach(char i in s){
						if (i == ' ') {
							c++;
						}
					}
				}
				return c;
			}
		}
		public string name {
			get {
				// For example, a grid with 5-character rows and 7 rows gives "5x7".
				return sx + "x" + sy;
			}
		}

		#region flips
		private static List<System.Func<List<string>, List<string>>> flips_ = null;
		/// <summary>
		/// Built once and cached in a static field: each of the five transforms doubles the list,
		/// so it holds 1·2⁵ = 32 functions, one for every subset of the transforms. The transforms
		/// chosen later in r are applied first.
		/// </summary>
		public static List<System.Func<List<string>, List<string>>> flips {
			get {
				if (flips_ != null)
					return flips_;
				List<System.Func<List<string>, List<string>>> o = new List<System.Func<List<string>, List<string>>> ();
				o.Add ((x) => x);
				List<System.Func<List<string>, List<string>>> r = new List<System.Func<List<string>, List<string>>> ();
				r.Add (flipV);
				r.Add (flipH);
				r.Add (rot);
				r.Add ((x) => rot (rot (rot (x))));
				r.Add (swap);

				foreach (System.Func<List<string>, List<string>> f in r) {
					System.Func<List<string>, List<string>> tm = f;
					List<System.Func<List<string>, List<string>>> n = new List<System.Func<List<string>, List<string>>> ();
					foreach (System.Func<List<string>, List<string>> t in o) {
						System.Func<List<string>, List<string>> tt = t;
						// tt and tm are copied to locals so each lambda captures this iteration's
						// functions.
						n.Add ((x) => tt (tm (x)));
						n.Add (tt);
					}
					o = n;
				}

				flips_ = o;
				return o;
			}
		}
		public void flipandturn()
		{
			// Applies one random transform to both grid and solution so they stay aligned, and
			// redraws until the grid is no wider than it is tall.
			do{
				List<System.Func<List<string>, List<string>>> o = flips;
				int i = UnityEngine.Random.Range(0,o.Count);
				var l = o[i];
				string s = concat(l(lines_solution),"|");
				level = concat(l(lines),"|")+"#"+s;
			} while (sx>sy);
		}

		/// <summary>
		/// Folds every transform through compareWith, so the result is the variant whose joined
		/// solution sorts lowest under string.Compare. On a tie the earlier variant is kept.
		/// </summary>
		public LevelData canonical {
			get {
				LevelData o = this;
				List<System.Func<List<string>, List<string>>> li = flips;
				foreach (System.Func<List<string>, List<string>> i in li) {
					o = compareWith(o,i);
				}
				return o;
			}
		}

		/// <summary>
		/// Always transforms this level, not l1, and returns a copy only when the transformed
		/// solution sorts strictly before l1's; otherwise l1 itself is returned unchanged.
		/// </summary>
		public LevelData compareWith(LevelData l1,System.Func<List<string>, List<string>> rotation) {
			// The private copy constructor keeps difficulty on the new variant.
			LevelData o = new LevelData (this);
			string s = concat(rotation(this.lines_solution),"|");
			int u = string.Compare(s,concat(l1.lines_solution,"|"));
			if (u<0) {
				o.level = concat (rotation(this.lines), "|") + "#" + s;
			} else {
				o = l1;
			}
			return o;
		}

		private static List<string> flipV(List<string> li){
			li = new List<string> (li);
			li.Reverse ();
			return li;
		}
		private static List<string> swap(List<string> li){
			// Exchanges '1' and '2' in every row, using 'A' as a temporary character.
			return li.ConvertAll<string> ((i) => i.Replace ('1', 'A').Replace ('2', '1').Replace ('A','2'));
		}
		private static List<string> flipH(List<string> li){
			li = new List<string> (li);
			for(int i =0;i<li.Count;i++){
				li[i] = Reverse(li[i]);
			}
			return li;
		}
		/// <summary>
		/// Rotates a quarter turn clockwise: new row x is old column x read from bottom to top, so
		/// ["ab","cd"] becomes ["ca","db"]. A row shorter than the first row makes an index go out
		/// of range; that case is logged and rethrown.
		/// </summary>
		private static List<string> rot(List<string> li){
			int sx = li [0].Length;
			int sy = li.Count;

			List<List<string>> tab = new List<List<string>> ();
			for (int x = 0; x < sx; x++) {
				tab.Add (new List<string> ());
				for (int y = 0; y < sy; y++) {
					int yr = sy - 1 - y;
					int xr = x;
					try {
						tab [x].Add ("" + li [yr] [xr]);
					} catch (System.IndexOutOfRangeException e) {
						Debug.LogError ("FAILED : " + li.Count + "-" + yr);
						Debug.LogError ("------ : " + li [yr] + "-" + xr);
						throw e;
					} catch (System.ArgumentOutOfRangeException e) {
						Debug.LogError ("FAILED : " + li.Count + "-" + yr);
						Debug.LogError ("------ : " + li [yr] + "-" + xr);
						throw e;
					}
				}
			}
			return tab.ConvertAll ((x) => concat (x, ""));
		}
		#endregion

		#region utils
		/// <summary>
		/// While the accumulated string is still empty, the next item replaces it rather than being
		/// appended, so empty leading items add no separator.
		/// </summary>
		public static string concat(List<string> li,string sep){
			string c = "";
			foreach (string i in li) {
				if (c == "") {
					c = i;
				} else {
					c = c + sep + i;
				}
			}
			return c;
		}

		/// <summary>
		/// Builds the result by prepending each character in turn.
		/// </summary>
		public static string Reverse( string str )
		{
			string str2 = "";
			for( int i = 0; i < str.Length; i++ ) {
				str2 = str [i] + str2;
			}
			return str2;
		}
		#endregion
	}

	[System.Serializable]
	public class LList {
		public List<LevelData> levels_phone;
		public List<LevelData> levels_tablet;

		public LevelData this [int index]{
			get{ 
				if (index < levels_phone.Count) {
					return levels_phone [index];
				} else {
					return levels_tablet [index-levels_phone.Count];
				}
			}
		}

		public int Count {
			get {
				// Tablet levels are counted only on big tablets. Callers that clamp or search by
				// Count therefore never reach them on other devices.
				return levels_phone.Count+(Utils.isBigTablet ? levels_tablet.Count : 0);
			}
		}
	}
	[HideInInspector]
	public LList levels_stored;

	private static Levels instance_ = null;
	public static Levels instance {
		get {
			// Looked up once and cached; Unity's null check on a destroyed object makes it look
			// the object up again.
			if (!instance_)
				instance_ = FindObjectOfType<Levels> ();
			return instance_;
		}
	}

	public LevelData loadLevelData(string s) {
		return new LevelData{ level = s };
	}

	public GameObject ingame_pause_bar;
	public GameObject[] disabledOnWeek;

	public bool bypassInterstitiel = false;
	public LevelData tutoLevel;
	public GameObject tutoObject;
	/// <summary>
	/// Sets the tutorial flag before loading, so the loadGame call at the end of the coroutine
	/// starts a normal level instead of returning to the tutorial.
	/// </summary>
	public void endTutoAnim(){
		Prefs.instance.tutoDone.val = true;
		ui.animateFor (2f);
		StartCoroutine (endTutoAnim_ ());
	}
	private IEnumerator endTutoAnim_(){
		gameUI.SetActive (false);
		// Waits frame by frame until the UI animation finishes before swapping in the real level.
		while (ui.inAnim) {
			yield return 1;
		}
		loadGame ();
		gameUI.SetActive (true);
	}

	public void loadGame(){
		g.locked = false;
		g.giftgrid = false;

		if (!Prefs.instance.tutoDone.val) {
			runTuto ();
			return;
		}
		ingame_pause_bar.SetActive (true);
		gameBarUI.SetActive (true);
		tutoObject.SetActive (false);
		foreach (GameObject go in disabledOnWeek) {
			go.SetActive (true);
		}
		g.OnWon = () => {
			goodJob();
		};
		// Stores the snapshot together with the level number. loadGame then resumes a snapshot
		// only when the chosen level matches that stored number.
		g.saveState = (s) => {
			Prefs.instance.lastlvl_time.val = g.time;
			Prefs.instance.lastlvl.val = Prefs.instance.level_number.val;
			Prefs.instance.lastsaved.val = s;
		};
		// Clamps the saved level into 0..Count-1 so the indexer and levelsLoaded stay in range.
		if (Prefs.instance.level_number.val < 0) {
			Prefs.instance.level_number.val = 0;
		}
		if (Prefs.instance.level_number.val >= levels_stored.Count) {
			Prefs.instance.level_number.val = levels_stored.Count - 1;
		}
		Prefs.instance.levelsLoaded [Prefs.instance.level_number.val] = true;
		g.level = levels_stored[Prefs.instance.level_number.val];
		g.StartNewGame (Prefs.instance.level_number.val,
			Prefs.instance.level_number.val == Prefs.instance.lastlvl.val ? Prefs.instance.lastsaved.val : string.Empty,new LevelIdentifier (Prefs.instance.level_number.val),
			Prefs.instance.level_number.val == Prefs.instance.lastlvl.val ? Prefs.instance.lastlvl_time.val : 0,true);
		// No interstitial on the first load since this component was created, or right after a
		// failed level. Otherwise, when a fresh level starts rather than a resumed one, every
		// third start shows one.
		if (!bypassInterstitiel && !firstHomePlay) {
			if ((Prefs.instance.level_number.val != Prefs.instance.lastlvl.val) || 
				(Prefs.instance.lastsaved.val == string.Empty)) {
				Prefs.instance.pressed_load_game.val++;
				bypassInterstitiel = false;
				if (Prefs.instance.pressed_load_game.val % 3 == 0) {
					UIBack.lastFakePause = System.DateTime.Now;
					PluginScript.Instance.InterstitielShow ();
				}
			}
		}
		firstHomePlay = false;
	}
	private bool firstHomePlay = true;

	/// <summary>
	/// Day of year, 1 to 366, is used directly as the level index for daily grids; findLevel keeps
	/// regular play at 367 and above.
	/// </summary>
	public int week_level_of_date(System.DateTime d){
		return d.DayOfYear;
	}

	public void runTuto(){
		g.locked = false;
		Debug.Log ("Levels.runTuto");
		g.giftgrid = false;
		// Tutorial progress is never saved.
		g.saveState = (s) => {
			return;
		};
		g.level = tutoLevel;
		tutoObject.SetActive (true);
	}

	private System.DateTime week_date = new System.DateTime ();
	public void loadWeekGame(System.DateTime d){
		g.locked = false;
		g.giftgrid = false;
		tutoObject.SetActive (false);
		foreach (GameObject go in disabledOnWeek) {
			go.SetActive (false);
		}
		ingame_pause_bar.SetActive (true);
		week_date = d;
		// Records when this weekday's grid was started, indexed by DayOfWeek (0 = Sunday).
		Prefs.instance.grids_week_date_start [(int)week_date.DayOfWeek] = week_date;
		g.OnWon = () => {
			goodJobWeek();
		};
		int level_number = week_level_of_date (d);
		Prefs.instance.levelsLoaded [level_number] = true;
		Debug.Log ("level number : " + level_number + "-" +Prefs.instance.lastlvlWeek.val + " - "+ Prefs.instance.lastsavedWeek.val);
		g.saveState = (s) => {
			// The last run time changes only when a different daily grid is saved, not on every
			// save of the same one.
			if (level_number != Prefs.instance.lastlvlWeek.val){
				Prefs.instance.lastTimeRunWeek.val = System.DateTime.Now;
			}
			Prefs.instance.lastlvlWeek.val = level_number;
			Prefs.instance.lastsavedWeek.val = s;
			Prefs.instance.runWeek_time.val = g.time;
		};
		g.level = levels_stored[level_number];
		g.StartNewGame (level_number,
			level_number == Prefs.instance.lastlvlWeek.val ? Prefs.instance.lastsavedWeek.val : string.Empty,new LevelIdentifier(level_number,d),
			level_number == Prefs.instance.lastlvlWeek.val ? Prefs.instance.runWeek_time.val : 0,true);
	}

	/// <summary>
	/// Returns the nearest level not yet loaded, from 367 to the last level, skipping the
	/// daily-grid range; the end of the search when all are loaded.
	/// </summary>
	private int findLevel(int index){
		// The three branches handle a start below the regular range, a start at or past the last
		// level, and a start in between. In the first two the scan stops at the far end even when
		// that level is already loaded.
		if (index <= 367) {
			index = 367;
			while (index < levels_stored.Count-1 && Prefs.instance.levelsLoaded [index]) {
				index++;
			}
			return index;
		} else if (index >= levels_stored.Count-1) {
			index = levels_stored.Count-1;
			while (index > 367 && Prefs.instance.levelsLoaded [index]) {
				index--;
			}
			return index;
		} else {
			int index_m = index;
			int index_p = index;
			// Searches outward in both directions at once; each probe stops at its end of the
			// regular levels.
			while (Prefs.instance.levelsLoaded [index_m] && Prefs.instance.levelsLoaded [index_p]
				&& (index_m > 367 || index_p < levels_stored.Count-1)) {
				if (index_m > 367) {
					index_m--;
				}
				if (index_p < levels_stored.Count-1) {
					index_p++;
				}
			}
			// When both probes stop on unloaded levels at the same step, the lower one wins. For
			// example, from 400 with 398–402 loaded and 397 not, the result is 397.
			return Prefs.instance.levelsLoaded [index_m] ? index_p : index_m;
		}
	}

	/// <summary>
	/// Analytics name for a run. D5 pads the level number to five digits, so level 42 gives
	/// "Level_00042"; the date and cell-count variants append to that.
	/// </summary>
	public class LevelIdentifier : CommonAnalytics.LevelIdentifier {
		private string s;
		public bool dontTrack = false;
		public LevelIdentifier(int level_number) {
			s = "Level_" + level_number.ToString ("D5");
		}
		public LevelIdentifier() {
			s = "Tuto";
			dontTrack = true;
		}
		public LevelIdentifier(int level_number,System.DateTime date){
			s = "LevelDay_" + level_number.ToString ("D5")+"_"+date.Year+"_"+ date.Month + "_" + date.Day;
		}
		public LevelIdentifier(int level_number,int ncells){
			s = "LevelGift_" + level_number.ToString ("D5")+"_"+ncells.ToString ("D3");
		}
		string CommonAnalytics.LevelIdentifier.analystring(){
			return s;
		}
	}
	/// <summary>
	/// Gift grids are locked, never saved, and do nothing on win. The level comes from the saved
	/// day-level text when present; otherwise it is the nearest unplayed level to the one before
	/// the last regular level, which is then marked loaded.
	/// </summary>
	public void loadTodayGame(){
		g.giftgrid = true;
		g.locked = true;
		LevelData levelData = new LevelData ();

		levelData.level = Prefs.instance.dayLevelSaved.val;
		if (levelData.level == string.Empty) {
			int index = findLevel (Prefs.instance.lastlvl.val - 1);
			levelData = levels_stored [index];
			Prefs.instance.levelsLoaded [index] = true;
			Prefs.instance.lastgiftLevel.val = index;
		}
		tutoObject.SetActive (false);
		foreach (GameObject go in disabledOnWeek) {
			go.SetActive (false);
		}
		g.OnWon = () => {
			return;
		};
		g.saveState = (s) => {
			return;
		};
		g.level = levelData;
		// Level number -1 and an empty snapshot start the gift grid fresh.
		g.StartNewGame (-1, string.Empty,new LevelIdentifier(Prefs.instance.lastgiftLevel.val,levelData.countFreeCell),0,true);
	}

	public void Reset(){
		g.Reset ();
	}

	public GameObject goodJobUI,gameUI,badJobUI,gameBarUI,weeksUI;
	public UnityEngine.UI.Image filledgoodjob,filledgoodjob_avance;
	public UI ui;

	public IntObservable nlost;
	public IntObservable nwin;

	[achievment]
	public string achievment_solution_asked;
	[achievment]
	public string achievment_nohelp;
	[achievment]
	public string achievment_today_week_grid;
	[achievment]
	public string achievment_all_week_grid;

	private void goodJobWeek(){
		ui.animateFor (2f);
		ui.StartCoroutine (goodJob2_week ());
		RunMusic.instance.Pause ();
		SoundEventManager.I.Play (sfx_goodjob);
	}
	/// <summary>
	/// Clearing lastlvlWeek stops the finished grid from being resumed. The time is stored in whole
	/// seconds under this weekday.
	/// </summary>
	private	IEnumerator goodJob2_week(){
		CommonAnalytics.TrackGoodJob (g.identifier);

		yield return new WaitForSeconds (2f);
		gameUI.SetActive(false);

		weeksUI.SetActive (true);

		Prefs.instance.lastlvlWeek.val = -1;
		int seconds = (int)g.time;
		Prefs.instance.week_record [(int)week_date.DayOfWeek] = seconds;
		Prefs.instance.grids_week_date [(int)week_date.DayOfWeek] = week_date;

		if (week_date.DayOfWeek == System.DateTime.Now.DayOfWeek) {
			PluginScript.Instance.submitAchievement (achievment_today_week_grid);
		}
		// Takes the earliest completion date across the seven weekday slots, starting from now.
		// The all-week achievement is submitted when that date falls on today's weekday.
		System.DateTime min = System.DateTime.Now;
		foreach (System.DayOfWeek j in System.Enum.GetValues(typeof(System.DayOfWeek))) {
			System.DateTime l = Prefs.instance.grids_week_date [(int)j];
			if (l < min)
				min = l;
		}
		if (min.DayOfWeek == System.DateTime.Now.DayOfWeek) {
			PluginScript.Instance.submitAchievement (achievment_all_week_grid);
		}
	}

	private void goodJob(){
		ui.animateFor (2f);

		ui.StartCoroutine (goodJob2 ());
	}

	/// <summary>
	/// Applies the forfeit penalty right away, then moves straight on to the next level.
	/// </summary>
	public void forfeit(){
		g.solutionAsked = true;
		ui.animateFor (2f);
		forfeit2 ();
		OnGoodJobNext ();
	}

	/// <summary>
	/// Picks a lower level after a loss, based on the last level won. With three or more losses in
	/// a row it goes to three quarters of that level (400 → 300). A failed level less than 10 above
	/// it gives one below (failed 405, good 400 → 399). Otherwise it takes the midpoint (failed
	/// 500, good 400 → 450). findLevel then moves to the nearest unplayed level.
	/// </summary>
	private void forfeit2(){
		nlost.v++;
		nwin.v = 0;
		int lvlBefore = Prefs.instance.level_number.val;
		lastfailedlevel = lvlBefore;
		int lvlAfter = Prefs.instance.last_good_level_number.val;
		int lvlNext;
		if (nlost >= 3) {
			lvlNext = lvlAfter * 3 / 4;
		} else if (lvlBefore - 10 < lvlAfter) {
			lvlNext = lvlAfter-1;
		} else {
			lvlNext = (lvlBefore + lvlAfter) / 2;
		}
		Prefs.instance.level_number.val = findLevel (lvlNext);
		bypassInterstitiel = false;
	}
	private int lastfailedlevel = 0;
	private	IEnumerator goodJob2(){
		// Asking for the solution counts as a loss. bypassInterstitiel is then set so the next
		// loadGame shows no ad.
		if (g.solutionAsked) {
			RunMusic.instance.Pause ();
			CommonAnalytics.TrackGameOver (g.identifier);
			SoundEventManager.I.Play (sfx_gameover);
			PluginScript.Instance.submitAchievement (achievment_solution_asked);
			gameBarUI.SetActive(false);
			badJobUI.SetActive (true);
			ingame_pause_bar.SetActive (false);
			ui.animateFor (1f);
			yield return new WaitForSeconds (.5f);
			forfeit2 ();

			bypassInterstitiel = true;
		} else {
			bypassInterstitiel = false;
			CommonAnalytics.TrackGoodJob (g.identifier);
			RunMusic.instance.Pause ();
			SoundEventManager.I.Play (sfx_goodjob);
			if (!g.thishinted) {
				PluginScript.Instance.submitAchievement (achievment_nohelp);
			}
			nlost.v = 0;
			nwin.v++;
			gameBarUI.SetActive(false);
			gameUI.SetActive (false);
			ui.animateFor (1f);
			yield return new WaitForSeconds (1f);
			goodJobUI.SetActive (true);
			int lvlBefore = Prefs.instance.level_number.val;
			Prefs.instance.last_good_level_number.val = lvlBefore;
			int lvlAfter;
			// Moves up by one near the end of the list or for the first ten wins. Otherwise it
			// jumps by remaining levels ÷ √seconds played ÷ 10 ÷ (1 + hints), at least 1. With
			// 2000 levels, level 500, 100 s and no hints, that is 1500/10/10 = 15, so level 515.
			// With one hint it is 7.
			if (levels_stored.Count-100 < lvlBefore || Prefs.instance.countGoodJob.val < 10) {
				lvlAfter = lvlBefore + 1;
			} else {
				int delta = levels_stored.Count - lvlBefore;
				lvlAfter = lvlBefore + (int) Mathf.Max (1, delta / Mathf.Sqrt (Time.time - g.startTime) / 10 / (1 + g.usedHint));
				Debug.Log ("On passe de " + lvlBefore + " à " + lvlAfter + " deltatimesqrt = " + Mathf.Sqrt (Time.time - g.startTime) + " hints = " + g.usedHint);
			}
			Prefs.instance.level_number.val = findLevel (lvlAfter);
			int ex_experience_delta = Prefs.instance.experience_delta.val;
			int ex_level = Prefs.instance.experience_lvl.val;
			// The streak less the hints used, kept between 5 and 20 XP.
			Prefs.instance.experience_delta.val += Mathf.Min(20,Mathf.Max(5,10*(int)(Mathf.Sqrt(nwin)-g.usedHint)));
			// Overflowing XP rolls into the next level, and one win can cross several levels. At
			// level 10, which needs 90, a delta of 85 plus 20 becomes level 11 with 15 of 93.
			int xpneed = this.experienceNeededFor(Prefs.instance.experience_lvl.val);
			int ex_xpneed = xpneed;
			while (Prefs.instance.experience_delta.val >= xpneed) {
				Prefs.instance.experience_delta.val -= xpneed;
				Prefs.instance.experience_lvl.val++;
				xpneed = this.experienceNeededFor(Prefs.instance.experience_lvl.val);
			}
			ui.animateFor (2f);
			// The old and new level, XP and requirement are passed so the animation can replay
			// each level crossed.
			StartCoroutine (anim (ex_level, ex_experience_delta, ex_xpneed,  Prefs.instance.experience_lvl.val,  Prefs.instance.experience_delta.val, xpneed));
			// The rating prompt appears only after more than three wins, on reaching a level that
			// is a multiple of 3, unless the player declined it for good.
			if (Prefs.instance.countGoodJob.val > 3 && ex_level != Prefs.instance.experience_lvl.val){
				if (!PluginUtils.shared.ask4Rate_never.val) {
					if (Prefs.instance.experience_lvl.val % 3 == 0) {
						ui.animateFor (2f);
						yield return new WaitForSeconds (2f);
						ask4Rate.SetActive (true);
						CommonAnalytics.ShowAsk4RateIngame ();
					}
				}
			}

			if (ex_level != Prefs.instance.experience_lvl.val) {
				ui.animateFor (3f);
				yield return new WaitForSeconds (3f);
				confeties.SetActive (true);
			}
		}
	}
	public UnityEngine.GameObject confeties,ask4Rate;
	private int maxAngleGift = 215;
	/// <summary>
	/// Opens the gift lid from 0 to maxAngleGift over half a second, then grants the reward through
	/// Prefs.
	/// </summary>
	private IEnumerator AnimRecompense(){
		float st = Time.time;
		IEnumerator ie = Prefs.Lerp (st, st + 0.5f, 0, maxAngleGift, (t) => {
			goodjob_gift_top.localEulerAngles = new Vector3(0,0,t);
		});
		SoundEventManager.I.Play(sfx_gift);
		while (ie.MoveNext()){
			yield return ie.Current;
		}
		Prefs.instance.recompense ();
		yield return new WaitForSeconds (0.15f);
	}
	public TranslatedString skill_level;
	public Text goodjob_current_level,goodjob_next_level;
	public RectTransform goodjob_gift_top;
	/// <summary>
	/// Plays a full bar for each level crossed, then a final partial bar. A gift opens the first
	/// time the bar passes half. dejacadeau starts true when the old XP was already past half, so
	/// that gift is not given twice.
	/// </summary>
	private IEnumerator anim(int ex_level,int ex_xp_delta,int ex_xp_needed,int level,int xp_delta,int xp_needed){
		filledgoodjob_avance.fillAmount = 0;
		filledgoodjob.fillAmount = (float)ex_xp_delta/ex_xp_needed;
		goodjob_current_level.text = "" + ex_level;
		goodjob_next_level.text = "" + (ex_level+1);
		filledgoodjob.fillAmount = (float)ex_xp_delta/ex_xp_needed;
		bool dejacadeau = filledgoodjob.fillAmount >= 0.5f;
		goodjob_gift_top.localEulerAngles = new Vector3(0,0,dejacadeau ? maxAngleGift : 0);
		yield return new WaitForSeconds (2f);
		for (int i = ex_level; i < level; i++) {
			goodjob_gift_top.localEulerAngles = new Vector3(0,0,dejacadeau ? maxAngleGift : 0);
			goodjob_current_level.text = "" + i;
			goodjob_next_level.text = "" + (i+1);
			float startT = Time.time;
			float endT = Time.time+1.0f;
			IEnumerator ie = Prefs.Lerp (startT, endT, (float)ex_xp_delta / ex_xp_needed, 1f, (t) => {
				filledgoodjob_avance.fillAmount = t;
			});
			AudioClipConfig s = SoundEventManager.I.findcfg(sfx_newxp);
			SoundEventManager.I.PlayLoop(s);
			while (ie.MoveNext()){
				float dt = (Time.time-startT)/(endT-startT);
				// The looping sound stays at full volume for 90% of the second and fades to zero
				// over the last tenth: dt*10-9 goes from 0 at 0.9 to 1 at 1.0.
				s.globalMulVolume = 1-Mathf.Clamp01(dt*10-9);
				if (filledgoodjob_avance.fillAmount >= 0.5f && !dejacadeau){
					StartCoroutine (AnimRecompense ());
					dejacadeau = true;
					confeties.SetActive (true);
				}
				yield return ie.Current;
			}
			s.globalMulVolume = 0;
			SoundEventManager.I.StopLoopNow(s,1.0f);
			filledgoodjob.fillAmount = 0;
			// After a level-up the next bar starts empty.
			ex_xp_delta = 0;
			SoundEventManager.I.Play(sfx_newlevel);
			dejacadeau = false;
		}
		goodjob_current_level.text = "" + level;
		goodjob_next_level.text = "" + (level+1);
		goodjob_gift_top.localEulerAngles = new Vector3(0,0,dejacadeau ? maxAngleGift : 0);
		{
			float startT = Time.time;
			float endT = Time.time+1.0f;
			// Runs from the carried-over start (0 if any level was crossed) to the new XP
			// fraction.
			IEnumerator ie = Prefs.Lerp (startT, endT, (float)ex_xp_delta / xp_needed, (float)xp_delta / xp_needed, (t) => {
				filledgoodjob_avance.fillAmount = t;
			});
			AudioClipConfig s= SoundEventManager.I.findcfg(sfx_newxp);
			SoundEventManager.I.PlayLoop(s);
			while (ie.MoveNext()){
				float dt = (Time.time-startT)/(endT-startT);
				s.globalMulVolume = 1-Mathf.Clamp01(dt*10-9);
				if (filledgoodjob_avance.fillAmount >= 0.5f && !dejacadeau){
					StartCoroutine (AnimRecompense ());
					dejacadeau = true;
					confeties.SetActive (true);
				}
				yield return ie.Current;
			}
			s.globalMulVolume = 0;
			SoundEventManager.I.StopLoopNow(s,1.0f);
		}
	}

	public int experienceNeededFor(int level) {
		// Level 0 needs 60 XP, and each level adds 3: level 10 needs 90.
		return 60 + level*3;
	}


	public void RetryLostLevel(){
		videoproxy.instance.show ( () => {
			// Resetting lastlvl stops loadGame from resuming the failed attempt's saved snapshot.
			Prefs.instance.lastlvl.val = -1;
			Prefs.instance.level_number.val = lastfailedlevel;
			this.loadGame ();
			goodJobUI.SetActive (false);
			badJobUI.SetActive (false);
			gameUI.SetActive (true);
			ingame_pause_bar.SetActive (true);
			gameBarUI.SetActive(true);
		});
	}

	public void OnGoodJobNext(){
		StartCoroutine (OnGoodJobNext2 ());
	}
	/// <summary>
	/// The result panels are hidden first, and the one-second wait lets their transition play
	/// before the next level loads.
	/// </summary>
	private IEnumerator OnGoodJobNext2(){
		goodJobUI.SetActive (false);
		badJobUI.SetActive (false);
		ui.animateFor (2f);
		yield return new WaitForSeconds (1f);
		g.EndPause ();
		this.loadGame ();
		gameUI.SetActive (true);
		ingame_pause_bar.SetActive (true);
		gameBarUI.SetActive(true);
	}

}
