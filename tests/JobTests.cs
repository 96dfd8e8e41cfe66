/*
 * Plays the game through text commands passed to Do ("tap", "wait", "slide", "pause", "show"), run
 * in order, with waits moving the game clock forward. Each test then checks either the text that
 * "show" returns or live scene objects and Prefs values. Board, Count and Free read the grid, and
 * Named and Source find scene components by name. Most tests start from Launch, with given
 * preference pairs, or from LaunchPlayer, so each begins from a known save.
 * LevelToolsCanonicalFlipAndDifficulty loads a level line straight from levels.txt instead.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test for each of the game's jobs, each played through the start's commands on a fresh scene.
/// </summary>
public class JobTests : Fixture {
	/// <summary>
	/// The board as `show` prints it, one row a line.
	/// </summary>
	static string[] Board() {
		var s = Do ("show");
		// The rows start on the line after the one holding "sliders:", so that label must come
		// before the board in the "show" text. If the label is missing, IndexOf returns -1 and the
		// outer IndexOf throws. Removing empty entries keeps a trailing newline from adding a row.
		return s.Substring (s.IndexOf ('\n', s.IndexOf ("sliders:")) + 1).Split ('\n', StringSplitOptions.RemoveEmptyEntries);
	}

	static int Count(char c) {
		// Counts one marker character over every printed row, so tests can compare totals such as
		// locked '+' cells before and after a hint.
		return Board ().Sum (r => r.Count (x => x == c));
	}

	static T Named<T>(string name) where T : Component {
		// First throws if no object of type T has that name, so a renamed object fails here rather
		// than later.
		return UnityEngine.Object.FindObjectsOfType<T> ().First (x => x.name == name);
	}

	static AudioSource Source(string clip) {
		return UnityEngine.Object.FindObjectsOfType<AudioSource> ().First (a => a.clip.name == clip);
	}

	/// <summary>
	/// A cell still to fill whose solution is s.
	/// </summary>
	static Cell Free(Cell.State s) {
		// Picks a cell the player can still change and whose right answer is known, so a test can
		// tap it to a chosen correct or wrong value. First throws if no such cell is left.
		return G.cells.Cast<Cell> ().First (c => !c.locked && c.state == Cell.State.Unknown && c.solution == s);
	}

	[Fact]
	public void FirstLaunchTutorialThenFirstLevel() {
		Launch ();
		Assert.Contains ("tutorial_text", Do ("show"));
		// During the tutorial the bare "pause" command does not bring up the pause menu, which it
		// does in normal play.
		Assert.DoesNotContain ("pause_menu", Do ("pause", "show"));
		Assert.Equal (4, Board ().Length);
		Solve ();
		// Solving the 4-row tutorial grid leads, after the wait, to level N°0, which has 6 rows.
		Assert.Contains ("title: N°0", Do ("wait 4", "show"));
		Assert.Equal (6, Board ().Length);
		Restart ();
		Assert.Contains ("screens: home", Do ("show"));
	}

	[Fact]
	public void PlayFromHomeMarksErrorsWinsAndGoesNext() {
		Launch (("tutoDone", 1), ("countGoodJob", 1));
		// One tap on each of three cells of row 0 sets each to 1, and after 0.6 s each is printed
		// with '!'.
		Do ("tap play", "tap 0,0", "tap 1,0", "tap 2,0", "wait 0.6");
		Assert.StartsWith ("1!1!1!", Board () [0]);
		Solve ();
		var s = Do ("wait 5", "show");
		Assert.Contains ("screens: good_job", s);
		Assert.Contains ("xp_level: 0\nxp_next_level: 1", s);
		// 10 experience from the win, against the 60 needed for level 0, fills the bar to 0.1667,
		// checked to 3 decimals.
		Assert.Equal (10f / 60, Find<Levels> ().filledgoodjob_avance.fillAmount, 3);
		Assert.Contains ("title: N°367", Do ("tap next", "wait 2", "show"));
		// A second win in a row with a hint: 10 * (int) (sqrt (2) - 1) is raised to 5.
		Do ("tap hint", "wait 1");
		Solve ();
		Do ("wait 5");
		// The first win's 10 plus the second win's 5 gives the 15 now held in experience_delta.
		Assert.Equal (15, Prefs.instance.experience_delta.val);
	}

	[Fact]
	public void UndoRedoHistoryAndBookmark() {
		LaunchPlayer ();
		// Tapping 0,0 twice takes it from empty to 1 to 2, then 1,0 becomes 1, which gives three
		// history steps.
		Do ("tap play", "tap 0,0", "tap 0,0", "tap 1,0");
		Assert.StartsWith ("2 1 .", Board () [0]);
		// No bookmark is set yet, so goto has no button and Do reports it instead of tapping.
		Assert.StartsWith ("no button goto", Do ("tap goto"));
		Do ("tap undo");
		Assert.StartsWith ("2 . .", Board () [0]);
		Do ("tap redo");
		Assert.StartsWith ("2 1 .", Board () [0]);
		Do ("slide history 1");
		Assert.StartsWith ("1 . .", Board () [0]);
		// Sliding back to step 1 keeps the later steps, so the redo button is listed.
		Assert.Contains (" redo ", Do ("show"));
		// The mark is set on step 1 before sliding to step 3, which is why goto returns to "1 .
		// .".
		Do ("tap mark", "slide history 3");
		Assert.StartsWith ("2 1 .", Board () [0]);
		Do ("tap goto");
		Assert.StartsWith ("1 . .", Board () [0]);
	}

	[Fact]
	public void ResetPauseAndBackground() {
		LaunchPlayer ();
		// Reset clears every player move, so row 0 shows no values again.
		Do ("tap play", "tap 0,0", "tap reset");
		Assert.StartsWith (". . .", Board () [0]);
		Do ("tap pause");
		float t = G.time;
		Assert.Contains ("pause_menu", Do ("wait 3", "show"));
		// G.time stays frozen for the 3 s the pause menu is open.
		Assert.Equal (t, G.time);
		Do ("tap resume", "wait 2");
		// Allows 1.9 to 2.3 s for the 2 s wait, to cover frame steps.
		Assert.InRange (G.time, t + 1.9f, t + 2.3f);
		Assert.DoesNotContain ("pause_menu", Do ("show"));
		Assert.Contains ("pause_menu", Do ("pause", "show"));
	}

	[Fact]
	public void HintStoredOrByVideoAndAutomaticHelp() {
		LaunchPlayer ();
		Do ("tap play");
		int locked = Count ('+');
		// LaunchPlayer starts with 3 stored hints, so using one leaves 2, and exactly one cell
		// becomes hinted, locked and set to its solution.
		Assert.Contains ("hint_count: 2", Do ("tap hint", "show"));
		var c = G.cells.Cast<Cell> ().Single (x => x.hinted);
		Assert.True (c.locked && c.state == c.solution);
		Assert.Equal (locked + 1, Count ('+'));
		Prefs.instance.count_hint.val = 0;
		VideoReward.Instance.ready = false;
		// With no stored hints and no video ready, the hint opens the shop and locks nothing.
		Assert.Contains ("shop_menu", Do ("tap hint", "show"));
		Assert.Equal (locked + 1, Count ('+'));
		VideoReward.Instance.ready = true;
		// With a video ready, the hint is granted after the wait and locks a second cell.
		Do ("tap shop_close", "tap hint", "wait 4");
		Assert.Equal (locked + 2, Count ('+'));
		Assert.Equal (0, Count ('?'));
		Launch (("tutoDone", 1), ("countGoodJob", 1));
		Do ("tap play", "wait 2.5");
		Assert.Equal (0, Count ('?'));
		Do ("wait 1");
		// On this fresh level no '?' shows at 2.5 s but some do by 3.5 s, so the automatic help
		// starts between those two times.
		Assert.NotEqual (0, Count ('?'));
	}

	[Fact]
	public void SolutionGameOverRetryAndForfeit() {
		// Past ten wins, a quick win jumps ahead; the loss then goes halfway back to the last win.
		Launch (("tutoDone", 1), ("countGoodJob", 20), ("level_number", 367));
		Do ("tap play", "wait 3");
		Solve ();
		// From 367 a quick win jumps to 380, 13 levels ahead.
		Assert.Contains ("title: N°380", Do ("wait 5", "tap next", "wait 2", "show"));
		Assert.Contains ("game_over", Do ("tap solution", "wait 2", "show"));
		Assert.Equal (0, Prefs.instance.count_see_solution.val);
		// No stored solution is left, so asking for one ends the game, and the level drops halfway
		// back: (380 + 367) / 2 = 373.5, kept as 373.
		Assert.Equal (373, Prefs.instance.level_number.val);
		// Retry replays 380 although the stored level is already 373. A forfeit then moves play to
		// 373.
		Assert.Contains ("title: N°380", Do ("wait 2", "tap gameover_retry", "wait 1", "show"));
		Assert.Contains ("title: N°373", Do ("tap pause", "tap forfeit", "wait 2", "show"));
	}

	[Fact]
	public void QuitMidLevelResumesIt() {
		LaunchPlayer ();
		Do ("tap play", "tap 0,0", "tap hint", "wait 5");
		var c = "tap " + Free (Cell.State.White).name;
		// The cell's name serves as its tap target. The two taps and the undo leave a redo entry
		// in the history before the quit.
		Do (c, c, "tap undo");
		var b = Board ();
		float t = G.time;
		Restart ();
		Do ("tap play");
		Assert.Equal (b, Board ());
		// After Restart the same board comes back and the clock resumes within 0.2 s of where it
		// stopped.
		Assert.InRange (G.time, t - .2f, t + .2f);
	}

	[Fact]
	public void WeekGridsRecordAndFutureDayByVideo() {
		LaunchPlayer ();
		var today = DateTime.Today;
		var s = Do ("tap week", "show");
		// The week screen runs from two days ago (day0) to four days ahead (day6), so day2 is
		// today and opens the grid numbered with today's day of year.
		Assert.Contains ("day0_day: " + today.AddDays (-2).Day + "\n", s);
		Assert.Contains ("day6_day: " + today.AddDays (4).Day + "\n", s);
		Assert.Contains ("title: N°" + today.DayOfYear + "\n", Do ("tap day2", "show"));
		// The hidden week cells do not follow the moves.
		var err = new StringWriter ();
		var old = Console.Error;
		// Standard error is captured while solving so any logged "Error" line can be found. The
		// old writer is put back before the asserts.
		Console.SetError (err);
		Solve ();
		Console.SetError (old);
		Assert.DoesNotContain ("Error", err.ToString ());
		s = Do ("wait 3", "show");
		Assert.Contains ("screens: week", s);
		Assert.DoesNotContain ("day2 ", s);
		Assert.Contains (UnityEngine.Object.FindObjectsOfType<Image> (), i => i.name == "day2_done");
		// The time is written as 00:ss from the game's seconds, padded to two digits, which only
		// fits a win in under a minute.
		Assert.Contains ("day2_time: 00:" + ((int)Find<Levels> ().g.time).ToString ("D2"), s);
		Assert.Contains ("title: N°" + today.AddDays (1).DayOfYear + "\n", Do ("tap day3", "show"));
		Do ("tap pause", "tap pause_home", "tap week", "tap week_home", "tap week");
		// Clearing events lets Single check that the watch tap raised exactly one event.
		PluginScript.Instance.events.Clear ();
		Do ("tap day4_watch");
		// "NewGame/LevelDay_" is 17 characters and the day of year is padded to 5 digits, so the
		// first 22 characters cover both.
		Assert.Equal ("NewGame/LevelDay_" + today.AddDays (2).DayOfYear.ToString ("D5"), Assert.Single (PluginScript.Instance.events).Substring (0, 22));
	}

	[Fact]
	public void GiftGridRightAndWrongGuess() {
		LaunchPlayer ();
		Do ("tap gift");
		var b = Free (Cell.State.Black).name;
		// Two taps put the value 2 in a cell whose solution is black, so the guess is right.
		var s = Do ("tap " + b, "tap " + b, "tap validate", "show");
		Assert.Contains ("gift_status: Right! Here is your reward", s);
		Assert.Contains ("reward_legend: YOU EARN", s);
		var next = Prefs.instance.time_gift_grid_next.val;
		Assert.InRange ((next - DateTime.Now).TotalMinutes, 119, 120);
		// The next gift time about two hours ahead is also the exact time of the single pending
		// local notification.
		Assert.Equal (next, LocalNotif.I.pending.Single ().when);
		LaunchPlayer ();
		Do ("tap gift");
		var c = Free (Cell.State.Black);
		// A single tap puts 1 in a cell whose solution is black, so this guess is wrong.
		s = Do ("tap " + c.name, "tap validate", "show");
		Assert.Contains ("gift_status: Wrong! Come back in two hours", s);
		Assert.Contains (" replay", s);
		Assert.InRange ((Prefs.instance.time_gift_grid_next.val - DateTime.Now).TotalMinutes, 119, 120);
		s = Do ("tap replay", "show");
		Assert.Contains ("gift_status: Pick one cell", s);
		// Each cell takes two characters in a row, so cell x starts at x * 2. The replayed cell
		// shows its solution, 2, locked with '+'.
		Assert.Equal ("2+", Board () [c.y].Substring (c.x * 2, 2));
	}

	[Fact]
	public void ShowMistakesFreeThenByVideoElseShop() {
		Launch (("tutoDone", 1), ("countGoodJob", 1));
		// With one win and the tutorial done, showing mistakes is offered free.
		Assert.Contains ("mistakes_timer: Free", Do ("tap play", "show"));
		LaunchPlayer ();
		VideoReward.Instance.ready = false;
		Assert.Contains ("shop_menu", Do ("tap play", "tap mistakes", "show"));
		Assert.False (Prefs.instance.show_mistakes);
		VideoReward.Instance.ready = true;
		var s = Do ("tap shop_close", "tap mistakes", "show");
		Assert.InRange ((Prefs.instance.time_show_mistakes_end.val - DateTime.Now).TotalMinutes, 119, 120);
		// A two-hour grant shows as 01:59:5x a few seconds later.
		Assert.Contains ("mistakes_timer: 01:59:5", s);
	}

	[Fact]
	public void ShopPurchaseIsUnpaidUnlessBillingPays() {
		LaunchPlayer ();
		Do ("tap shop", "tap buy0");
		// Without a paid answer from billing the stock stays at the start values of 3 hints and 1
		// solution, and a Fail event is logged.
		Assert.Equal (3, Prefs.instance.count_hint.val);
		Assert.Equal (1, Prefs.instance.count_see_solution.val);
		Assert.Contains ("Buy/Fail/pack0", PluginScript.Instance.events);
		InAppRef.answerPaid = true;
		Do ("tap buy0");
		// Once paid, pack0 adds 5 hints and 1 solution.
		Assert.Equal (8, Prefs.instance.count_hint.val);
		Assert.Equal (2, Prefs.instance.count_see_solution.val);
	}

	[Fact]
	public void NightThemeRecoloursAndPressedButtonsTakeClickedLook() {
		LaunchPlayer ();
		Do ("tap settings", "tap night", "wait 1");
		var night = Prefs.instance.findTheme ("Night");
		Assert.Equal (night.sprites.Find (x => x.name == "panel").c, Named<Image> ("settings_menu").color);
		Assert.Equal (night.texts.Find (x => x.name == "text").textColor, Named<Text> ("signed_in").color);
		var b = Named<AdvancedButton> ("settings_home");
		var spa = b.GetComponent<SpriteConfApply> ();
		Color pressed = default;
		// The listener reads the button's target colour during the click, so the pressed look can
		// be compared after the tap.
		b.onClick.AddListener (() => pressed = spa.ct.targetColor);
		Do ("tap settings_home");
		Assert.Equal (Prefs.instance.findTheme ("day-clicked").sprites.Find (x => x.name == spa.conf.name).c, pressed);
	}

	[Fact]
	public void SettingsVolumesNotificationsTutorialAndSignIn() {
		Launch (("tutoDone", 1), ("countGoodJob", 2), ("firstSignedin", 1));
		// With two wins and a sign-in already recorded, local notifications are scheduled at
		// launch. Turning notifications off clears them.
		Assert.NotEmpty (LocalNotif.I.pending);
		var s = Do ("tap settings", "slide sound 0.3", "slide music 0.5", "tap notifications", "tap signin", "show");
		Assert.Equal (.3f, Prefs.instance.volume.val);
		Assert.Equal (.5f, Prefs.instance.volume_music.val);
		Assert.Equal (.5f, Source ("music").volume);
		Assert.Empty (LocalNotif.I.pending);
		Assert.Contains ("signed_in: Signed in", s);
		Restart ();
		// Both slider values are read back from the saved preferences after Restart.
		Assert.Contains ("sliders: sound=0.3 music=0.5", Do ("tap settings", "show"));
		// The tutorial button makes the next play open the tutorial again.
		Assert.Contains ("tutorial_text", Do ("tap tutorial", "tap settings_home", "tap play", "show"));
	}

	[Fact]
	public void MusicPlaysCellsSoundAndGoodJobPausesMusic() {
		LaunchPlayer ();
		Prefs.instance.volume.val = .3f;
		Prefs.instance.volume_music.val = .6f;
		Assert.True (Source ("music").isPlaying);
		Do ("tap play", "tap 0,0");
		Assert.True (Source ("white").isPlaying);
		Solve ();
		Do ("wait 4");
		Assert.False (Source ("music").isPlaying);
		// The reward sound plays at the sound volume, 0.3, while music stops on the good-job
		// screen.
		Assert.Equal (.3f, Source ("newxp").volume);
	}

	[Fact]
	public void AnalyticsOfMenuPauseAndQuit() {
		LaunchPlayer ();
		Do ("tap play", "tap pause", "tap resume", "tap pause", "tap pause_home", "tap quit", "tap quit_no");
		// Every screen change and button is logged in order, with the level number padded to 5
		// digits.
		Assert.Equal (new[] { "Home/Play", "NewGame/Level_00000", "Pause/Level_00000", "PauseResume/Level_00000", "Pause/Level_00000", "PauseHome/Level_00000", "Home/Quit", "Quit/No" }, PluginScript.Instance.events);
	}

	[Fact]
	public void CrossPromotionFromCachedList() {
		LaunchPlayer ();
		var icon = Path.Combine (data, "icon.png");
		File.WriteAllBytes (icon, new byte[] { 1, 2, 3 });
		// Doubled braces in the interpolated string give literal JSON braces. The icon URL is a
		// file URI to the three-byte file written above.
		var items = new[] { "a", "b" }.Select (p => $"{{\"appid\":\"{p}\",\"name\":\"{p}\",\"pname\":\"game.{p}\",\"url\":\"https://example.com/{p}\",\"iconurl\":\"{new Uri (icon)}\"}}");
		File.WriteAllText (Path.Combine (data, "mmusiaprehomejsoncache"), "{\"OK\":1,\"items\":[" + string.Join (",", items) + "]}");
		// The cached list is written before Restart so the home screen reads it at start and lists
		// one promo button per item.
		Restart ();
		Assert.Contains (" promo0 promo1", Do ("wait 0.1", "show"));
		var err = new StringWriter ();
		var old = Console.Error;
		Console.SetError (err);
		Do ("tap promo1");
		Console.SetError (old);
		// promo1 is the second item, "b", so its URL is opened and its package name is logged.
		Assert.Contains ("OpenURL: https://example.com/b", err.ToString ());
		Assert.Contains ("HomePromo/Click/game.b", PluginScript.Instance.events);
	}

	[Fact]
	public void LevelToolsCanonicalFlipAndDifficulty() {
		// Uses level index 400 of levels.txt.
		var l = new Levels.LevelData { level = File.ReadAllLines (Path.Combine (AppContext.BaseDirectory, "levels.txt")) [400] };
		// Reverses a row and swaps 1 and 2, keeping spaces: "12 " becomes " 21" and then " 12".
		Func<string, string> m = r => new string (r.Reverse ().Select (c => c == '1' ? '2' : (c == '2' ? '1' : c)).ToArray ());
		var mirror = new Levels.LevelData { level = string.Join ("|", l.lines.Select (m)) + "#" + string.Join ("|", l.lines_solution.Select (m)) };
		Assert.NotEqual (l.level, mirror.level);
		Assert.Equal (l.canonical.level, mirror.canonical.level);
		var f = new Levels.LevelData { level = l.level };
		for (int i = 0; i < 4; i++) {
			f.flipandturn ();
		}
		// Four flip-and-turn steps keep the free-cell count, and every given cell still matches
		// the solution.
		Assert.Equal (l.countFreeCell, f.countFreeCell);
		var sol = new int[f.sx, f.sy];
		for (int y = 0; y < f.sy; y++) {
			for (int x = 0; x < f.sx; x++) {
				// Converts each solution digit character to its number.
				sol [x, y] = f.lines_solution [y] [x] - '0';
				Assert.True (f.lines [y] [x] == ' ' || f.lines [y] [x] == f.lines_solution [y] [x]);
			}
		}
		// The full solution breaks no rule, so computeState returns false.
		Assert.False (game.computeState (sol, f.sx, f.sy));
		Assert.InRange (game.evalDifficulty (l), 1, 999);
	}

	[Fact]
	public void ScreenEffects() {
		Launch (("tutoDone", 1), ("countGoodJob", 2), ("experience_delta", 50));
		var s = Do ("show");
		// The date is shown in the English long date format.
		Assert.Contains ("date: " + DateTime.Today.ToString ("D", CultureInfo.GetCultureInfo ("en")), s);
		bool even = DateTime.Today.DayOfYear % 2 == 0;
		// Even days of the year show the rules tip, odd days the week tip, and never both.
		Assert.Contains (even ? "tip_rules" : "tip_week", s);
		Assert.DoesNotContain (even ? "tip_week" : "tip_rules", s);
		var icon = Named<PopIcon> ("gift_icon").transform;
		var scales = Enumerable.Range (0, 20).Select (i => {
			Do ("wait 0.1");
			return icon.localScale.x;
		}).ToList ();
		// Twenty samples 0.1 s apart must catch the gift icon popping above 1.5 and resting at
		// exactly 1.
		Assert.True (scales.Max () > 1.5f && scales.Min () == 1);
		var play = (RectTransform)Named<AdvancedButton> ("play").transform;
		play.offsetMin = new Vector2 (10, 20);
		var shadow = Find<Shadow9patch> ();
		Do ("wait 0.1");
		// After one wait the shadow has followed the play button's new offset, less its own
		// shadowMin.
		Assert.Equal (play.offsetMin - shadow.shadowMin, shadow.myrect.offsetMin);
		Do ("tap play");
		var offer = (RectTransform)Named<Text> ("mistakes_offer").transform;
		Assert.True (offer.offsetMin.x < 0);
		Do ("wait 0.5");
		// The mistakes offer starts to the left of its place and slides to x = 0 within 0.5 s.
		Assert.Equal (0, offer.offsetMin.x);
		Do ("tap 4,0");
		// Tapping 4,0 starts a fade that is caught partway. Three seconds later locked_bubble is
		// gone from the "show" text.
		Assert.InRange (Find<alphainout> ().cg.alpha, .01f, .99f);
		Assert.DoesNotContain ("locked_bubble", Do ("wait 3", "show"));
		Solve ();
		Assert.Null (Find<confetie> ());
		Do ("wait 5");
		// There is no confetti right after solving; after 5 s it exists and its images use more
		// than one colour.
		Assert.True (Find<confetie> ().GetComponentsInChildren<Image> ().Select (i => i.color).Distinct ().Count () > 1);
	}
}
