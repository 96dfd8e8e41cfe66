// The start's part of the host: builds in code the scene that the engine would load, with its
// objects, fields and persistent listeners, under an inactive root that is activated last.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Load sets ui and themes before any helper runs, because Btn reads ui and Conf and Style read
/// themes.
/// </summary>
public static class Scene {
	static UI ui;
	static List<ThemesConf> themes;
	/// <summary>
	/// Conf and Style hand out the entry from the first theme, and the colours depend on the names
	/// "Night" and "day-clicked", so this order matters.
	/// </summary>
	static string[] themeNames = { "Current", "Day", "Night", "day-clicked" };

	/// <summary>
	/// Builds and activates the scene, then runs its first frame.
	/// </summary>
	public static GameObject Load() {
		themes = themeNames.Select (n => new ThemesConf { name = n, sprites = new List<SpriteConf> (), texts = new List<TextStyle> () }).ToList ();
		var root = new GameObject ("Canvas", typeof(RectTransform));
		// While root is inactive, the Awake and OnEnable of every component added below wait until
		// root is activated at the end of Load, so each one sees its fields already wired.
		root.SetActive (false);
		var top = root.transform;

		var sys = Node ("systems", top);
		// ui must be stored before the first Btn call, since every button gets it for its
		// in-animation check.
		ui = Add<UI> (sys);
		var prefs = Add<Prefs> (sys);
		var levels = Add<Levels> (sys);
		var tracker = Add<MyTracker> (sys);
		var plugin = Add<PluginScript> (sys);
		plugin.packageName = "game.binary.grid";
		Add<UIBack> (sys);
		Add<SoundEventManager> (sys);
		Add<RunMusic> (sys).music = Clip ("music", 90);
		var video = Add<videoproxy> (sys);
		video.default_tr = Tr ("Watch a video?");
		video.video = Node ("video", sys.transform, false);
		// Later code reads the preferences, such as the settings sliders' volumes, so they must
		// exist before the screens are built.
		SetPrefs (prefs);

		// Home
		var home = Panel ("home", top);
		// Listeners run in the order they are added, so this tracker call runs before the screen
		// switch added with the other screen listeners further down.
		var play = Btn ("play", home, null, tracker.HomePlay);
		var week = Btn ("week", home);
		var gift = Btn ("gift", home);
		Add<PopIcon> (Img ("gift_icon", gift.transform, "icn_gift"));
		var settingsBtn = Btn ("settings", home, null, tracker.HomeSettings);
		var shopBtn = Btn ("shop", home);
		var quit = Btn ("quit", home, null, tracker.TrackHomeToQuit);
		// The back key on home taps quit, which opens the quit dialog.
		home.GetComponent<Pan> ().back = quit;
		Add<WatZeDate2Day> (home).txt = Txt ("date", home.transform);
		var shadow = Add<Shadow9patch> (Img ("play_shadow", home.transform, "shadow"));
		shadow.myrect = (RectTransform)shadow.transform;
		shadow.shadowOf = (RectTransform)play.transform;
		Add<fstlevelGameObject> (home).g = Txt ("first_tip", home.transform, "Tap play to start your first grid").gameObject;
		Add<alternerboutons> (home).objets = new[] { Txt ("tip_rules", home.transform, "Three rules, two colours").gameObject, Txt ("tip_week", home.transform, "A new week grid every day").gameObject };
		var promo = Add<introscreencacheditems> (home);
		promo.images = new RawImage[2];
		// Both promo slots start with their image and button disabled.
		for (int i = 0; i < 2; i++) {
			var p = Node ("promo" + i, home.transform);
			promo.images [i] = Add<RawImage> (p);
			promo.images [i].enabled = false;
			Add<AdvancedButton> (p).ui = ui;
			p.GetComponent<AdvancedButton> ().enabled = false;
		}

		// Game
		var gameUI = Panel ("game", top);
		var board = Node ("board", gameUI.transform);
		Add<GridLayoutGroup> (board);
		Add<AspectRatioFitter> (board);
		var g = Add<game> (board);
		tracker.g = g;
		// Each public SpriteConf field of game gets the asset named after that field, so a new
		// field of that type is filled without further code.
		foreach (var f in typeof(game).GetFields ().Where (f => f.FieldType == typeof(SpriteConf))) {
			f.SetValue (g, Conf (f.Name));
		}
		// Cell.clicked indexes this array by the new state, so the order must stay Unknown, White,
		// Black.
		g.sfx_colors = new[] { Clip ("erase", .2f), Clip ("white", .2f), Clip ("black", .2f) };
		g.sfx_scroll = Enumerable.Range (0, 5).Select (i => Clip ("scroll" + i, .1f)).ToArray ();
		g.sfx_errors = Clip ("errors", .8f);
		g.sfx_locked = Clip ("locked", .3f);
		g.sfx_hint = Clip ("hint", .5f);
		g.achievment_bar_zero = "achievement_bar_zero";
		g.levelnumber = Tr ("N°%1$d");
		// Cell.clicked uses locked_bubble2 for taps in the upper half of the grid.
		g.locked_bubble1 = Bubble ("locked_bubble1", gameUI.transform);
		g.locked_bubble2 = Bubble ("locked_bubble2", gameUI.transform);
		// The prefabs node is inactive, so the cell model is neither shown nor enabled.
		var prefabs = Node ("prefabs", top, false);
		var cellGo = Img ("cell", prefabs.transform, "spritecell");
		var cell = Add<Cell> (cellGo);
		cell.btn = Add<AdvancedButton> (cellGo);
		cell.bg = cellGo.GetComponent<SpriteConfApply> ();
		cell.fg = Img ("colour", cellGo.transform, "u").GetComponent<SpriteConfApply> ();
		// With a null conf, the mark shows nothing until Cell.show sets it.
		cell.mark = Img ("ask", cellGo.transform, null).GetComponent<SpriteConfApply> ();
		g.cell_model = cell;

		var pauseBar = Node ("pause_bar", gameUI.transform, false);
		var title = Txt ("title", pauseBar.transform, "", "title");
		var pause = Btn ("pause", pauseBar);
		// The back key during a game taps pause.
		gameUI.GetComponent<Pan> ().back = pause;
		var bar = Node ("game_bar", gameUI.transform, false);
		g.back = Btn ("undo", bar, null, g.cancelMoveBTN);
		g.next = Btn ("redo", bar, null, g.RedoMoveMoveBTN);
		var history = Node ("history", bar.transform);
		var slider = Add<Slider> (history);
		g.slider_cancels = new[] { slider };
		var mark = Add<Mark> (bar);
		mark.g = g;
		mark.slider = (RectTransform)history.transform;
		mark.me = (RectTransform)Node ("bookmark", history.transform).transform;
		mark.child = (RectTransform)Btn ("goto", mark.me.gameObject, "icn_mark", mark.GoTo).transform;
		mark.clip_mark = Clip ("mark", .2f);
		mark.clip_goto = Clip ("goto", .2f);
		Btn ("mark", bar, null, mark.SetMark);
		var hint = Counter ("hint", bar, prefs, "count_hint", g.hint);
		var solution = Counter ("solution", bar, prefs, "count_see_solution", g.solve);
		Btn ("reset", bar, null, levels.Reset);
		var mistakes = Btn ("mistakes", bar, null, prefs.OnShowMistakes_video);
		// Passing null wires the game's own mistakes button; the tutorial's copy below gets the
		// Tuto.
		Mistakes (mistakes.gameObject, prefs, null);
		var offer = Img ("mistakes_offer", mistakes.transform, null);
		var ivs = Add<icnVideoSolutions> (offer);
		ivs.spa = offer.GetComponent<SpriteConfApply> ();
		ivs.s_video = Conf ("icn_video");
		ivs.s_inapp = Conf ("icn_shop");
		ivs.s_mistakes = Conf ("icn_mistakes");

		var pausePan = Panel ("pause_menu", gameUI.transform);
		// The back key on the pause menu taps resume, which calls the tracker, then g.EndPause,
		// then hides the menu.
		pausePan.GetComponent<Pan> ().back = Btn ("resume", pausePan, null, tracker.OnUnPause, g.EndPause, () => pausePan.SetActive (false));
		Btn ("retry", pausePan, null, tracker.OnPauseRetry, levels.Reset, () => pausePan.SetActive (false));
		// Forfeit hides the menu before calling levels.forfeit, the reverse of retry's order.
		Btn ("forfeit", pausePan, null, () => pausePan.SetActive (false), levels.forfeit);
		// The pause listeners are added here because pausePan is created after the pause button.
		pause.OnClick.AddListener (tracker.OnPause);
		pause.OnClick.AddListener (g.StartPause);
		pause.OnClick.AddListener (() => pausePan.SetActive (true));

		// The tutorial node starts inactive; activating it runs Tuto.OnEnable, which starts the
		// tutorial grid.
		var tutoGo = Node ("tutorial", gameUI.transform, false);
		var tuto = Add<Tuto> (tutoGo);
		tuto.g = g;
		Txt ("tutorial_text", tutoGo.transform, "Fill the grid: no three alike in a line, as many of each colour in a line, no two identical lines.");
		Mistakes (Node ("tutorial_mistakes", tutoGo.transform), prefs, tuto);

		// Good job and game over
		var goodJob = Panel ("good_job", top);
		var next = Btn ("next", goodJob, null, levels.OnGoodJobNext);
		// The back key on good job taps next.
		goodJob.GetComponent<Pan> ().back = next;
		levels.filledgoodjob = Img ("xp_bar", goodJob.transform, "xp").GetComponent<Image> ();
		levels.filledgoodjob_avance = Img ("xp_bar_new", goodJob.transform, "xp_new").GetComponent<Image> ();
		levels.goodjob_current_level = Txt ("xp_level", goodJob.transform);
		levels.goodjob_next_level = Txt ("xp_next_level", goodJob.transform);
		levels.goodjob_gift_top = (RectTransform)Img ("gift_top", goodJob.transform, "icn_gift").transform;
		var conf = Node ("confetti", goodJob.transform, false);
		var confetti = Add<confetie> (conf);
		var piece = Node ("confetto", conf.transform);
		Add<Image> (piece);
		confetti.confeties_model = (RectTransform)piece.transform;
		confetti.len = 30;
		confetti.target = levels.goodjob_gift_top;
		confetti.size = new Vector2 (20, 30);
		confetti.todisable = conf;
		levels.confeties = conf;
		var rate = Node ("ask4rate", goodJob.transform, false);
		Txt ("ask4rate_text", rate.transform, "Do you like this game? Rate it!");
		// The yes button also sets the never-ask preference, so the request stays hidden for good,
		// as rate_never does.
		Btn ("rate_yes", rate, null, () => Application.OpenURL ("market://details?id=" + plugin.packageName), () => PluginUtils.shared.ask4Rate_never.val = true, () => rate.SetActive (false));
		Btn ("rate_later", rate, null, () => rate.SetActive (false));
		Btn ("rate_never", rate, null, () => PluginUtils.shared.ask4Rate_never.val = true, () => rate.SetActive (false));
		levels.ask4Rate = rate;

		var badJob = Panel ("game_over", top);
		Txt ("game_over_text", badJob.transform, "Game over", "title");
		Btn ("gameover_next", badJob, null, levels.OnGoodJobNext);
		Btn ("gameover_retry", badJob, null, levels.RetryLostLevel);
		var overHome = Btn ("gameover_home", badJob, null, tracker.TrackGameOverHome);
		// The back key on game over taps the home button.
		badJob.GetComponent<Pan> ().back = overHome;

		// Week grids
		var weeks = Panel ("week", top);
		var days = Node ("days", weeks.transform);
		var le = Add<LayoutElement> (days);
		var pmh = Add<propageMinHeight> (days);
		pmh.le = le;
		pmh.rt = (RectTransform)days.transform;
		// Day builds one button per weekday, named day0 to day6.
		for (int i = 0; i < 7; i++) {
			Day (i, days);
		}

		// Daily gift grid
		var giftUI = Panel ("gift_grid", top);
		var daily = Add<DailyGift> (giftUI);
		daily.g = g;
		daily.levels = levels;
		// The gift grid is drawn over the game screen, so the gift_home button hides the gift
		// panel and then leaves gameUI for home.
		giftUI.GetComponent<Pan> ().back = Btn ("gift_home", giftUI, null, () => { giftUI.SetActive (false); Go (gameUI, home); });
		daily.status = Txt ("gift_status", giftUI.transform);
		var ok = Node ("gift_pick", giftUI.transform);
		daily.validateButton = Btn ("validate", ok, null, daily.Validate);
		daily.novalidateButton = Img ("validate_off", ok.transform, "button_off");
		var wait = Node ("gift_wait", giftUI.transform);
		var giftRing = Add<imageFilledTimePref> (Img ("gift_ring", wait.transform, "ring"));
		// These field names must name PlayerPreferenceDateTime fields of Prefs; ScriptField.f
		// looks them up by name through reflection.
		giftRing.countSince = Field<ScriptFieldPlayerPreferenceDateTime> (prefs, "time_gift_grid");
		giftRing.countEnd = Field<ScriptFieldPlayerPreferenceDateTime> (prefs, "time_gift_grid_next");
		var giftTimer = Add<TimerValue> (wait);
		giftTimer.iftp = giftRing;
		giftTimer.text = Txt ("gift_timer", wait.transform);
		giftTimer.toreplace = Tr ("Next gift grid in %1$s");
		var bad = Node ("gift_wrong", giftUI.transform);
		Txt ("gift_wrong_text", bad.transform, "Wrong guess: wait, or replay now");
		var replay = Btn ("replay", bad, null, daily.replay);
		daily.activateOnOk = new[] { ok };
		daily.activateOnNok = new[] { wait };
		daily.activateOnNok_badjob = new[] { bad };
		daily.need_video = new[] { replay.gameObject };
		daily.sfx_ok = Clip ("gift_ok", 1);
		daily.sfx_nok = Clip ("gift_nok", 1);
		daily.resolve_cell = Tr ("Pick one cell and guess its colour");
		daily.good_answer = Tr ("Right! Here is your reward");
		daily.bad_answer = Tr ("Wrong! Come back in two hours");
		daily.achievment_fill_one = "achievement_fill_one";
		daily.achievment_fill_multi = "achievement_fill_multi";

		// Settings
		var settings = Panel ("settings_menu", top);
		foreach (var n in new[] { "sound", "music" }) {
			var sl = Add<Slider> (Node (n, settings.transform));
			// The slider gets its stored value before the listener exists, so this first value is
			// not written back through setVolume.
			sl.value = (n == "sound" ? prefs.volume : prefs.volume_music).val;
			// The cast gives the conditional a delegate type; two method groups alone have none.
			sl.onValueChanged.AddListener (n == "sound" ? (UnityAction<float>)prefs.setVolume : prefs.setVolumeMusic);
		}
		var notif = Btn ("notifications", settings);
		var toggle = Add<SpriteConfPlayerPrefBool> (notif);
		toggle.preference = Field<ScriptFieldPlayerPreferenceBool> (prefs, "notifications_available");
		toggle.spriteConfApply = notif.GetComponent<SpriteConfApply> ();
		toggle.ok = Conf ("toggle_on");
		toggle.nok = Conf ("toggle_off");
		notif.OnClick.AddListener (toggle.onClick);
		foreach (var th in new[] { Themes.Day, Themes.Night }) {
			var b = Btn (th.ToString ().ToLower (), settings);
			var radio = Add<RadioPlayerPrefTheme> (b);
			radio.value = th;
			// The radio and its look share one ScriptField, so both follow the same theme
			// preference.
			radio.preference = Field<ScriptFieldThemePref> (prefs, "theme");
			b.OnClick.AddListener (radio.onClick);
			var look = Add<SpriteConfPlayerPrefTheme> (b);
			look.value = th;
			look.preference = radio.preference;
			look.spriteConfApply = b.GetComponent<SpriteConfApply> ();
			look.ok = Conf ("radio_on");
			look.nok = Conf ("radio_off");
		}
		Btn ("tutorial", settings, null, prefs.RedoTuto);
		var services = Add<GameServicesStateManager> (settings);
		var tile = Img ("services_tile", settings.transform, null);
		services.tuileBG = tile.GetComponent<SpriteConfApply> ();
		services.tuileFG = Img ("services_icon", tile.transform, null).GetComponent<SpriteConfApply> ();
		services.tuileBG_On = Conf ("tile_on");
		services.tuileFG_On = Conf ("icn_services_on");
		services.tuileBG_Off = Conf ("tile_off");
		services.tuileFG_Off = Conf ("icn_services_off");
		services.btn_ongamecenter = Btn ("signin", settings, null, AndroidPlugin.GameServices.signIn);
		services.NOKbtns = new[] { services.btn_ongamecenter.gameObject };
		services.OKbtns = new[] { Txt ("signed_in", settings.transform, "Signed in").gameObject };
		// An empty array, not null, for the iOS-only buttons.
		services.iOSbtns = new GameObject[0];

		// Shop
		var shop = Panel ("shop_menu", top);
		// Each pack lists hints, solutions and errors, in that order; pack1 gives 15, 5 and 24.
		int[][] packs = { new[] { 5, 1, 2 }, new[] { 15, 5, 24 }, new[] { 40, 15, 72 } };
		string[] prices = { "0.99 €", "2.99 €", "5.99 €" };
		for (int i = 0; i < 3; i++) {
			var item = Add<myinappitem> (Node ("pack" + i, shop.transform));
			item.hints = packs [i] [0];
			item.solutions = packs [i] [1];
			item.errors = packs [i] [2];
			item.inapp = new InAppRef { id = "pack" + i, listPrice = prices [i] };
			item.price = Txt ("pack" + i + "_price", item.transform);
			item.nindices = Txt ("pack" + i + "_hints", item.transform);
			item.nsolutions = Txt ("pack" + i + "_solutions", item.transform);
			item.timeerrors = Txt ("pack" + i + "_mistakes", item.transform);
			Btn ("buy" + i, item.gameObject, null, item.show);
		}
		Btn ("shop_close", shop, null, () => shop.SetActive (false));
		// The shop object is shared by prefs and video.
		prefs.shop = video.shopObj = shop;

		// Quit dialog and the reward pop-up
		var quitUI = Panel ("quit_dialog", top);
		Txt ("quit_text", quitUI.transform, "Quit the game?");
		Btn ("quit_yes", quitUI, null, tracker.TrackQuitYes, Application.Quit);
		// The back key on the quit dialog taps quit_no, which only closes the dialog.
		quitUI.GetComponent<Pan> ().back = Btn ("quit_no", quitUI, null, tracker.TrackQuitNo, () => quitUI.SetActive (false));
		var fish = Add<FishScroll> (sys);
		fish.pan = Node ("reward", top, false);
		// Each icon uses one name for its object and its sprite config.
		fish.icons = new[] { "icn_hint", "icn_solution", "icn_mistakes" }.Select (n => Img (n, fish.pan.transform, n).GetComponent<Image> ()).ToArray ();
		fish.quantity = Txt ("reward_quantity", fish.pan.transform);
		fish.legend = Txt ("reward_legend", fish.pan.transform);
		fish.days = Tr ("%1$d days");
		fish.hours = Tr ("%1$d hours");
		fish.you_earn = Tr ("You earn");
		fish.stock_full = Tr ("Your stock is full");

		// Listeners between screens
		play.OnClick.AddListener (() => Go (home, gameUI));
		// Go runs first, so the game screen is active before levels.loadGame.
		play.OnClick.AddListener (levels.loadGame);
		week.OnClick.AddListener (() => Go (home, weeks));
		gift.OnClick.AddListener (() => Go (home, gameUI));
		// The gift grid hides the game and pause bars before today's grid is loaded.
		gift.OnClick.AddListener (() => { bar.SetActive (false); pauseBar.SetActive (false); });
		gift.OnClick.AddListener (levels.loadTodayGame);
		gift.OnClick.AddListener (() => giftUI.SetActive (true));
		settingsBtn.OnClick.AddListener (() => Go (home, settings));
		shopBtn.OnClick.AddListener (() => shop.SetActive (true));
		quit.OnClick.AddListener (() => quitUI.SetActive (true));
		Btn ("pause_home", pausePan, null, tracker.OnPauseHome, () => pausePan.SetActive (false), () => Go (gameUI, home));
		overHome.OnClick.AddListener (() => { badJob.SetActive (false); Go (gameUI, home); });
		Btn ("week_home", weeks, null, () => Go (weeks, home));
		Btn ("settings_home", settings, null, () => Go (settings, home));

		// Levels
		levels.g = g;
		levels.ui = ui;
		// Each line of levels.txt, beside the program, is one level read by loadLevelData; if the
		// file is missing, ReadAllLines throws and Load fails. The tablet list stays empty.
		levels.levels_stored = new Levels.LList {
			levels_phone = File.ReadAllLines (Path.Combine (AppContext.BaseDirectory, "levels.txt")).Select (levels.loadLevelData).ToList (),
			levels_tablet = new List<Levels.LevelData> ()
		};
		levels.tutoLevel = levels.loadLevelData ("11  |   2|2 2 | 2  #1122|1212|2121|2211");
		levels.tutoObject = tutoGo;
		levels.ingame_pause_bar = pauseBar;
		levels.gameBarUI = bar;
		// The hint and solution counters are listed for levels to use on week grids.
		levels.disabledOnWeek = new[] { hint.gameObject, solution.gameObject };
		levels.gameUI = gameUI;
		levels.goodJobUI = goodJob;
		levels.badJobUI = badJob;
		levels.weeksUI = weeks;
		levels.nlost = new IntObservable ();
		levels.nwin = new IntObservable ();
		levels.skill_level = Tr ("Level %1$d");
		levels.sfx_goodjob = Clip ("goodjob", 2);
		levels.sfx_gameover = Clip ("gameover", 2);
		levels.sfx_newxp = Clip ("newxp", 1);
		levels.sfx_newlevel = Clip ("newlevel", 1);
		levels.sfx_gift = Clip ("gift", 1);
		levels.achievment_solution_asked = "achievement_solution_asked";
		levels.achievment_nohelp = "achievement_nohelp";
		levels.achievment_today_week_grid = "achievement_today_week_grid";
		levels.achievment_all_week_grid = "achievement_all_week_grid";
		g.pause_level_title = new[] { title };

		prefs.themes = themes;
		prefs.ui_home = home.GetComponent<Pan> ();
		prefs.ui_tuto = new[] { gameUI.GetComponent<Pan> () };
		prefs.show_video_mistakes = Tr ("Watch a video to see your mistakes for two hours");
		prefs.new_gift_grid = Tr ("A new gift grid is waiting for you");

		// Activating root now runs the deferred Awake and OnEnable calls; panels are still
		// inactive, so none of them joins Pan.opened yet. One frame of 1/30 s then runs.
		root.SetActive (true);
		Engine.Step (1 / 30f);
		return root;
	}

	/// <summary>
	/// to is activated first, so its Pan.OnEnable records from, still open, as the screen it came
	/// from. For example, Go(home, settings) sets settings.from to home; settings has no back
	/// button, so the back key closes settings and shows home again.
	/// </summary>
	static void Go(GameObject from, GameObject to) {
		to.SetActive (true);
		from.SetActive (false);
	}

	/// <summary>
	/// Every preference of Prefs is kept under its field's name.
	/// </summary>
	static void SetPrefs(Prefs prefs) {
		// Each field type's chain of base types is walked to find PlayerPreferenceBase;
		// PlayerPreference reaches it through PlayerPreferenceOf<int>. Fields of other types are
		// left alone.
		foreach (var f in typeof(Prefs).GetFields ()) {
			for (var b = f.FieldType; b != null; b = b.BaseType) {
				if (b.IsGenericType && b.GetGenericTypeDefinition () == typeof(PlayerPreferenceBase<>)) {
					var p = Activator.CreateInstance (f.FieldType);
					f.FieldType.GetField ("key").SetValue (p, f.Name);
					f.SetValue (prefs, p);
					// The search stops once the field has been filled.
					break;
				}
			}
		}
		// These defaults are returned only while the key has no stored value.
		prefs.volume.def = prefs.volume_music.def = 1;
		prefs.notifications_available.def = prefs.autoHelp.def = true;
		prefs.lastlvl.def = prefs.lastlvlWeek.def = -1;
		// On a first run, the hint counter reads 3.
		prefs.count_hint.def = 3;
		prefs.count_see_solution.def = 1;
	}

	static void Day(int i, GameObject parent) {
		var d = Btn ("day" + i, parent);
		var w = Add<GridOfWeek> (d);
		Add<LayoutElement> (d);
		d.OnClick.AddListener (w.clicked);
		w.date_day = Txt ("day" + i + "_day", d.transform);
		w.date_month = Txt ("day" + i + "_month", d.transform);
		w.date_dayname = Txt ("day" + i + "_name", d.transform);
		w.content = d.gameObject;
		w.status_done = Img ("day" + i + "_done", d.transform, "icn_done");
		w.status_play = Node ("day" + i + "_open", d.transform);
		w.buttonplay = Btn ("day" + i + "_play", w.status_play);
		w.status_wait = Node ("day" + i + "_wait", d.transform);
		w.wait = Txt ("day" + i + "_wait_time", w.status_wait.transform);
		w.status_wait_pass_video = Node ("day" + i + "_video", d.transform);
		w.buttonvideo = Btn ("day" + i + "_watch", w.status_wait_pass_video);
		w.wait_pass_video = Txt ("day" + i + "_video_time", w.status_wait_pass_video.transform);
		w.record_time = Node ("day" + i + "_record", d.transform);
		w.record_text = Txt ("day" + i + "_time", w.record_time.transform);
		w.availablein = Tr ("Available in %1$s");
	}

	static counterButton Counter(string name, GameObject parent, Prefs prefs, string pref, UnityAction act) {
		var b = Btn (name, parent, "button_counter");
		var c = Add<counterButton> (b);
		c.advb = b;
		// act goes on the counter's after event, not on the button's own onClick.
		c.after = new Button.ButtonClickedEvent ();
		c.after.AddListener (act);
		c.icn_video = Conf ("icn_video");
		c.icn_shop = Conf ("icn_shop");
		c.bg_conf = Conf ("button_counter");
		c.spa = Img (name + "_icon", b.transform, null).GetComponent<SpriteConfApply> ();
		c.txt_count = Txt (name + "_count", b.transform);
		// pref must name a PlayerPreferenceTransaction field of Prefs.
		c.compteur = Field<ScriptFieldPlayerPreferenceTransaction> (prefs, pref);
		return c;
	}

	/// <summary>
	/// The show-mistakes button's look, ring, timer and sliding offer; t is set in the tutorial.
	/// </summary>
	static void Mistakes(GameObject go, Prefs prefs, Tuto t) {
		var b = Add<btnVideoShowMistakes> (go);
		b.t = t;
		b.btn = go.GetComponent<AdvancedButton> ();
		b.spa = Img (go.name + "_look", go.transform, null).GetComponent<SpriteConfApply> ();
		b.img_ok = Conf ("mistakes_on");
		b.img_nok = Conf ("mistakes_off");
		b.img_warn = Conf ("mistakes_warn");
		b.free = Tr ("Free");
		b.freefont = new Font ("regular");
		b.monofont = new Font ("mono");
		var ring = Add<imageFilledTimePref> (Img (go.name + "_ring", go.transform, "ring"));
		ring.countSince = Field<ScriptFieldPlayerPreferenceDateTime> (prefs, "time_show_mistakes");
		ring.countEnd = Field<ScriptFieldPlayerPreferenceDateTime> (prefs, "time_show_mistakes_end");
		var tv = b.tv = Add<TimerValue> (go);
		tv.t = t;
		// In the tutorial, the timer has no ring.
		tv.iftp = t ? null : ring;
		tv.text = Txt (go.name + "_timer", go.transform);
		tv.toreplace = Tr ("%1$s");
		b.mlr = Add<MoveLeftRight3Sec> (go);
		b.mlr.tomove = (RectTransform)Txt (go.name + "_offer", go.transform, "Show your mistakes for two hours").transform;
		b.mlr.left = true;
	}

	static alphainout Bubble(string name, Transform parent) {
		var go = Node (name, parent, false);
		var a = Add<alphainout> (go);
		a.cg = Add<CanvasGroup> (go);
		a.mgr = Txt (name + "_text", go.transform, "This cell is given: it can't be changed");
		a.r = (RectTransform)go.transform;
		return a;
	}

	/// <summary>
	/// T is only constrained by new(), so script and field are set through reflection; T needs
	/// public fields with those names.
	/// </summary>
	static T Field<T>(MonoBehaviour script, string field) where T : new() {
		var f = new T ();
		typeof(T).GetField ("script").SetValue (f, script);
		typeof(T).GetField ("field").SetValue (f, field);
		return f;
	}

	static TranslatedString Tr(string s) {
		return new TranslatedString { str = s };
	}

	static RefAudioClip Clip(string name, float seconds) {
		// Silent mono clips at 44100 Hz; 0.2 s gives 8820 samples.
		return new RefAudioClip { clip = AudioClip.Create (name, (int)(seconds * 44100), 1, 44100, false) };
	}

	static C Add<C>(GameObject go) where C : Component {
		return go.AddComponent<C> ();
	}

	static C Add<C>(Component c) where C : Component {
		return c.gameObject.AddComponent<C> ();
	}

	static GameObject Node(string name, Transform parent, bool active = true) {
		var go = new GameObject (name, typeof(RectTransform));
		go.transform.SetParent (parent);
		go.SetActive (active);
		var rt = (RectTransform)go.transform;
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		// Zero offsets with full anchors make each node fill its parent.
		rt.offsetMin = rt.offsetMax = Vector2.zero;
		return go;
	}

	static GameObject Panel(string name, Transform parent) {
		var go = Img (name, parent, "panel");
		// A panel starts inactive, so its Pan joins Pan.opened only when shown.
		go.SetActive (false);
		Add<Pan> (go);
		return go;
	}

	static GameObject Img(string name, Transform parent, string conf) {
		var go = Node (name, parent);
		Add<Image> (go);
		// A null conf leaves the image with no default sprite config.
		Add<SpriteConfApply> (go).default_value = conf == null ? null : Conf (conf);
		return go;
	}

	static AdvancedButton Btn(string name, GameObject parent, string conf = null, params UnityAction[] acts) {
		var go = Img (name, parent.transform, conf ?? "button");
		var b = Add<AdvancedButton> (go);
		// Buttons get the ui that Load stored at its start.
		b.ui = ui;
		Add<SpriteConfButtonTransition> (go);
		foreach (var a in acts) {
			b.OnClick.AddListener (a);
		}
		return b;
	}

	static Text Txt(string name, Transform parent, string text = "", string style = "text") {
		var go = Node (name, parent);
		var t = Add<Text> (go);
		t.text = text;
		var s = Add<TextStyleApply> (go);
		s.text = t;
		s.textStyle = Style (style);
		return t;
	}

	/// <summary>
	/// The "Current" asset of that name, made with its Day, Night and day-clicked versions: blank
	/// placeholder sprites, distinct colours.
	/// </summary>
	static SpriteConf Conf(string name) {
		// A name already made returns the same shared asset.
		var c = themes [0].sprites.Find (x => x.name == name);
		if (c) {
			return c;
		}
		// The remainder lies between -359 and 359, and Abs maps it to 0 to 359; for a hash of
		// -725, the remainder is -5 and the hue is 5.
		float hue = Math.Abs (name.GetHashCode () % 360);
		var sprite = new Sprite { name = name };
		foreach (var th in themes) {
			var s = ScriptableObject.CreateInstance<SpriteConf> ();
			s.name = name;
			s.s = sprite;
			// All themes share the sprite and the 0.6 saturation; lightness is 0.3 for Night, 0.45
			// for day-clicked and 0.7 otherwise.
			s.c = new ColorHsl { h = hue, s = .6f, l = th.name == "Night" ? .3f : (th.name == "day-clicked" ? .45f : .7f) }.getRGBColor ();
			th.sprites.Add (s);
		}
		// The asset just added to the first theme is the last in its list.
		return themes [0].sprites [themes [0].sprites.Count - 1];
	}

	static TextStyle Style(string name) {
		var c = themes [0].texts.Find (x => x.name == name);
		if (c) {
			return c;
		}
		foreach (var th in themes) {
			var s = ScriptableObject.CreateInstance<TextStyle> ();
			s.name = name;
			// Titles are bold at 60, every other style regular at 40.
			s.font = new Font (name == "title" ? "bold" : "regular");
			s.fontSize = name == "title" ? 60 : 40;
			// Night uses a light text colour, every other theme a dark one.
			s.textColor = th.name == "Night" ? new Color (.9f, .9f, .95f) : new Color (.15f, .15f, .2f);
			th.texts.Add (s);
		}
		return themes [0].texts.Find (x => x.name == name);
	}
}
