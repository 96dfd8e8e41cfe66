/*
 * Checks the grid rules and searches in game, parsing of LevelData strings and their symmetries,
 * save strings, undo history, level progression, experience, rewards and saved preferences. Grid
 * turns '|'-separated rows into an int[x, y] through game.state_of_char, and Check runs
 * computeState and prints its marks, so rule cases read as strings. Later tests drive a live level
 * through G and Do, and read it back with Board, Row0 and Wiped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests : Fixture {
	/// <summary>
	/// The width comes from the first row, and the array is indexed [x, y], so GetLength (0) is the
	/// width. A shorter row leaves its last cells at 0, and a longer row throws.
	/// </summary>
	static int[,] Grid(string rows) {
		var r = rows.Split ('|');
		var g = new int[r [0].Length, r.Length];
		for (int y = 0; y < r.Length; y++) {
			for (int x = 0; x < r [y].Length; x++) {
				g [x, y] = (int)game.state_of_char (r [y] [x]);
			}
		}
		return g;
	}

	/// <summary>
	/// Runs the three-rule check with the flags given and returns its result with the marked cells,
	/// one row per '|', 'x' for a marked cell.
	/// </summary>
	static string Check(string rows, bool samenumber = true, bool align3 = true, bool samelines = true) {
		var g = Grid (rows);
		int sx = g.GetLength (0), sy = g.GetLength (1);
		var m = new bool[sx, sy];
		// computeState sets m for each cell that breaks an enabled rule. Its result is True when
		// any cell is marked, as every case below shows.
		bool r = game.computeState (g, m, sx, sy, samenumber, align3, samelines);
		return r + ":" + string.Join ("|", Enumerable.Range (0, sy).Select (y => new string (Enumerable.Range (0, sx).Select (x => m [x, y] ? 'x' : '.').ToArray ())));
	}

	[Fact]
	public void GridRulesMarkTheirCells() {
		const string align = "111220|     2|     2|     2|     1|     1";
		// "111" at the start of row 0 breaks the three-in-a-row rule, and so does column 5 with
		// three 2s in rows 1 to 3.
		Assert.Equal ("True:xxx...|.....x|.....x|.....x|......|......", Check (align));
		Assert.Equal ("False:......|......|......|......|......|......", Check (align, align3: false));
		// Row 0 has four 1s of six; row 1 has three 1s of the four cells not blocked.
		const string half = "11 11 |3131 1|      |      |      |      ";
		// With four free cells, half is 2, and three 1s go over it, so all three are marked.
		Assert.Equal ("True:xx.xx.|.x.x.x|......|......|......|......", Check (half));
		Assert.Equal ("False:......|......|......|......|......|......", Check (half, samenumber: false));
		// Rows 0 and 1 are equal and full; rows 2 and 3 differ only by an empty cell.
		const string same = "112212|112212|221121|22112 |      |      ";
		Assert.Equal ("True:xxxxxx|xxxxxx|......|......|......|......", Check (same));
		Assert.Equal ("False:......|......|......|......|......|......", Check (same, samelines: false));
		// This full 4x4 grid has two of each value in every row and column, no triple, and no two
		// equal rows or columns, so nothing is marked.
		Assert.Equal ("False:....|....|....|....", Check ("1122|1212|2121|2211"));
	}

	static List<int> Empty(int[,] g) {
		int sx = g.GetLength (0);
		// Flat index i = x + y * sx, so index 12 in a 4-wide grid is x 0, y 3.
		return Enumerable.Range (0, g.Length).Where (i => g [i % sx, i / sx] == 0).ToList ();
	}

	[Fact]
	public void SolutionCountingStopsAtTwoAndRestoresTheGrid() {
		var tuto = Grid ("11  |   2|2 2 | 2  ");
		var empty = Grid ("    |    |    |    ");
		// Cell 2,0 can be neither 1 (three in row 0) nor 2 (three in column 2).
		var none = Grid ("11  |  2 |  2 |    ");
		foreach (var (g, n) in new[] { (tuto, 1), (empty, 2), (none, 0) }) {
			var before = (int[,])g.Clone ();
			var cells = g == none ? new List<int> { 2 } : Empty (g);
			// The count stops at the limit of 2, so the open grid reports 2 and the tutorial grid
			// its unique 1. After each call the grid equals its clone, so every value tried is
			// undone.
			Assert.Equal (n, game.countValable (g, 4, 4, cells, false, 2));
			Assert.Equal (before, g);
		}
		// With 0,1 set to 1, column 0 holds three 1s whatever 0,3 is; with 2 it has a filling.
		var f = Grid ("1   |    |1   |    ");
		var f0 = (int[,])f.Clone ();
		var all = Empty (f);
		List<int> li;
		// Only White is forced at 0,3, the returned cell 12, and both calls leave the grid as it
		// was.
		Assert.True (game.forcedcolor (f, 4, 4, all, 1, 4, Cell.State.White, out li));
		Assert.Equal (new[] { 12 }, li);
		Assert.Equal (f0, f);
		Assert.False (game.forcedcolor (f, 4, 4, all, 1, 4, Cell.State.Black, out li));
		Assert.Equal (f0, f);
		// Pairs of empty cells: columns 1, 6, 6, 6 and rows 3, 6, 3, 6.
		var pairs = new List<int[]> ();
		var it = game.pickN (all, 2, f, 4, 4);
		while (it.MoveNext ()) {
			// Each pair is copied with ToArray so the list holds its own arrays.
			pairs.Add (it.Current.ToArray ());
		}
		// The pair counts per column, 1 + 6 + 6 + 6, plus those per row, 3 + 6 + 3 + 6, make 37.
		Assert.Equal (37, pairs.Count);
		Assert.Equal (37, pairs.Select (p => p.Min () + "," + p.Max ()).Distinct ().Count ());
		Assert.All (pairs, p => Assert.True (p [0] != p [1] && (p [0] % 4 == p [1] % 4 || p [0] / 4 == p [1] / 4)));
		Assert.All (pairs, p => Assert.All (p, c => Assert.Equal (0, f [c % 4, c / 4])));
	}

	[Fact]
	public void LevelDataParsesRowsAndDropsEmptyPieces() {
		var l = new Levels.LevelData { level = "1 2|  1||#122|211|" };
		Assert.Equal (new[] { "1 2", "  1" }, l.lines);
		Assert.Equal (new[] { "122", "211" }, l.lines_solution);
		// '#' splits the given rows from the solution rows, and empty pieces between '|' are
		// dropped. The free cells are the three spaces: one in row 0 and two in row 1.
		Assert.Equal ((3, 2, 3, "3x2"), (l.sx, l.sy, l.countFreeCell, l.name));
	}

	[Fact]
	public void FlipsGiveOneCanonicalForAllTransforms() {
		// Level 367: no transform leaves its solution unchanged, so none ties with another.
		var l = new Levels.LevelData { level = " 1   2| 22 21|  121 |21121 |11  22| 2 221#212112|122121|221211|211212|112122|121221" };
		var flips = Levels.LevelData.flips;
		// 32 flips but only 16 distinct results, so each result comes from two flips.
		Assert.Equal (32, flips.Count);
		var all = flips.Select (f => new Levels.LevelData { level = Levels.LevelData.concat (f (l.lines), "|") + "#" + Levels.LevelData.concat (f (l.lines_solution), "|") }).ToList ();
		// The square's eight symmetries, each with or without the colours swapped.
		Assert.Equal (16, all.Select (x => x.level).Distinct ().Count ());
		string c = l.canonical.level;
		Assert.Contains (c, all.Select (x => x.level));
		Assert.All (all, x => Assert.Equal (c, x.canonical.level));
		// The canonical form has the ordinally smallest solution of all 16 forms.
		Assert.All (all, x => Assert.True (string.CompareOrdinal (l.canonical.solution, x.solution) <= 0));
		l.flipandturn ();
		// One flip-and-turn step gives one of the listed forms.
		Assert.Contains (l.level, all.Select (x => x.level));
	}

	/// <summary>
	/// The board: each cell's state, then '+' if locked and 'h' if hinted.
	/// </summary>
	static string Board() {
		var g = G;
		string b = "";
		for (int y = 0; y < g.sy; y++) {
			for (int x = 0; x < g.sx; x++) {
				var c = g.cells [x, y];
				// Prints each state as its number, with '+' for locked and 'h' for hinted, and
				// ends each row with '|'.
				b += (int)c.state + (c.locked ? "+" : "") + (c.hinted ? "h" : "") + " ";
			}
			b += "|";
		}
		return b;
	}

	static string Row0() {
		// Reads the states of the first four cells of row 0 as digits, e.g. "2100".
		return string.Concat (Enumerable.Range (0, 4).Select (x => (int)G.cells [x, 0].state));
	}

	static void Wiped() {
		Assert.All (G.cells.Cast<Cell> ().Where (c => !c.locked), c => Assert.Equal (Cell.State.Unknown, c.state));
		// Every unlocked cell is empty again and both history positions are back to 0.
		Assert.Equal ((0, 0), (G.stackPosition, G.stackForwardPosition));
	}

	[Fact]
	public void SaveStringRestoresMovesAndHintsIntoTheGame() {
		LaunchPlayer ();
		// Level 0, row 0 solves as 2,1,1,2: the moves are right, so the hint takes another cell.
		Do ("tap play", "wait 3", "tap 0,0", "tap 0,0", "tap 1,0", "tap hint");
		var h = G.cells.Cast<Cell> ().Single (c => c.hinted);
		string s = G.savestate, board = Board ();
		// The save string is the hinted cell "x,y", then '#', then each move as "x,y-" in order.
		Assert.Equal (h.x + "," + h.y + "#0,0-0,0-1,0-", s);
		G.StartNewGame (0, s, new Levels.LevelIdentifier (0));
		// Restarting level 0 from that string rebuilds the same board and string, with position 3
		// for the three moves.
		Assert.Equal ((board, s, 3), (Board (), G.savestate, G.stackPosition));
		Do ("tap undo");
		Assert.Equal ("20", Row0 ().Substring (0, 2));
		Do ("tap undo");
		Assert.Equal ("10", Row0 ().Substring (0, 2));
		foreach (var bad in new[] { "0,0-1,0-", "#0,0-#1,0-" }) {
			G.savestate = s;
			// Setting the good string first makes each bad one, without '#' or with two, start
			// from the full state. After it the moves are wiped, but the hinted cell stays solved.
			G.savestate = bad;
			Wiped ();
			Assert.True (G.cells [h.x, h.y].hinted && G.cells [h.x, h.y].state == G.cells [h.x, h.y].solution);
		}
	}

	[Fact]
	public void UndoRedoAndHistoryRestoreStates() {
		LaunchPlayer ();
		Do ("tap play", "wait 3", "tap 0,0", "tap 0,0", "tap 1,0", "tap 2,0", "tap undo");
		// After four moves and one undo, position is 3 and one redo step is held.
		Assert.Equal (("2100", 3, 1), (Row0 (), G.stackPosition, G.stackForwardPosition));
		Do ("tap undo", "tap undo");
		Assert.Equal ("1000", Row0 ());
		Do ("tap redo");
		Assert.Equal (("2000", 2, 2), (Row0 (), G.stackPosition, G.stackForwardPosition));
		Do ("tap 3,0");
		// A new move after an undo drops the redo step, so the forward count is 0 and redo has no
		// button.
		Assert.Equal (("2001", 0), (Row0 (), G.stackForwardPosition));
		Assert.Contains ("no button redo", Do ("tap redo"));
		Do ("slide history 1");
		// Sliding to step 1 keeps both later steps: position 1, forward 2.
		Assert.Equal (("1000", 1, 2), (Row0 (), G.stackPosition, G.stackForwardPosition));
		Do ("slide history 3");
		Assert.Equal ("2001", Row0 ());
		Assert.DoesNotContain ("achievement_bar_zero", PluginScript.Instance.achievements);
		Do ("slide history 0");
		Assert.Equal (("0000", 0, 3), (Row0 (), G.stackPosition, G.stackForwardPosition));
		// The bar-zero achievement comes only when the slider reaches step 0.
		Assert.Contains ("achievement_bar_zero", PluginScript.Instance.achievements);
	}

	static int Level {
		get { return Prefs.instance.level_number.val; }
	}

	static void Win() {
		Solve ();
		Do ("wait 2");
	}

	[Fact]
	public void LevelMovesOnWinAndForfeitSkippingLoadedLevels() {
		// Past 10 wins, within 100 of the end of the 700 levels: one step at a time.
		// Won about 4 s after the start, a jump would be 99 / sqrt (4) / 10: 4 levels.
		Launch (("tutoDone", 1), ("countGoodJob", 20), ("level_number", 601));
		Do ("tap play");
		Win ();
		Assert.Equal (602, Level);
		// Marking 603 as loaded makes the next win skip it and land on 604.
		Prefs.instance.levelsLoaded [603] = true;
		Do ("wait 8", "tap next", "wait 3");
		Win ();
		Assert.Equal (604, Level);
		// In the first 10 wins too, far from the end.
		Launch (("tutoDone", 1), ("countGoodJob", 2), ("level_number", 367));
		Do ("tap play", "wait 3");
		Win ();
		Assert.Equal (368, Level);
		// Forfeits: halfway to the last win, then one below it (389 is loaded), then 3/4 of it (292,
		// a week grid, so the first progression level not loaded).
		Launch (("tutoDone", 1), ("countGoodJob", 20), ("level_number", 400), ("last_good_level_number", 390), ("levelsLoaded_389", 1), ("levelsLoaded_367", 1));
		Do ("tap play", "wait 3");
		foreach (int n in new[] { 395, 388, 368 }) {
			Do ("tap pause", "tap forfeit", "wait 3");
			Assert.Equal (n, Level);
			// Each forfeit is checked both in the preference and in the title shown.
			Assert.Contains ("title: N°" + n + "\n", Do ("show"));
		}
	}

	[Fact]
	public void ExperienceOverflowCarriesAcrossLevelUps() {
		// 200 + 10 for the win, less 60, 63 and 66 for levels 0 to 2, leaves level 3 with 21.
		Launch (("tutoDone", 1), ("countGoodJob", 2), ("experience_delta", 200));
		Do ("tap play", "wait 3");
		Win ();
		// The result is level 3 with 21 experience left over.
		Assert.Equal ((3, 21), (Prefs.instance.experience_lvl.val, Prefs.instance.experience_delta.val));
		var o = Do ("wait 10", "show");
		Assert.Contains ("xp_level: 3\n", o);
		// After the 10 s wait the screen shows level 3 and next level 4.
		Assert.Contains ("xp_next_level: 4\n", o);
	}

	static void Near(DateTime expected, DateTime actual) {
		// Fails if the actual time is before the expected time or more than 5 s after it.
		Assert.InRange ((actual - expected).TotalSeconds, 0, 5);
	}

	[Fact]
	public void RewardOnlyFromThoseAllowed() {
		Launch (("count_hint", 10), ("count_see_solution", 10));
		var p = Prefs.instance;
		// Hints and solutions are full at 10 each; mistakes are full when they end after 1 h 50.
		foreach (var end in new[] { 120, 115 }) {
			p.time_show_mistakes_end.val = DateTime.Now.AddMinutes (end);
			// 115 minutes left is still past 1 h 50, so nothing is granted.
			Assert.False (p.recompense ());
		}
		Assert.Contains ("reward_legend: YOUR STOCK IS FULL\n", Do ("show"));
		foreach (var end in new[] { -1, 105, -1 }) {
			p.time_show_mistakes_end.val = DateTime.Now.AddMinutes (end);
			var now = DateTime.Now;
			Assert.True (p.recompense ());
			// With 105 minutes left, under 110, mistakes are granted, and the end is set to two
			// hours from now rather than extended.
			Near (now.AddHours (2), p.time_show_mistakes_end.val);
		}
		// With the others full, the one still under 10 is granted.
		p.time_show_mistakes_end.val = DateTime.Now.AddMinutes (120);
		p.count_see_solution.val = 9;
		Assert.True (p.recompense ());
		p.count_hint.val = 9;
		Assert.True (p.recompense ());
		// Each grant raises the one stock left below 10, bringing both to 10.
		Assert.Equal ((10, 10), (p.count_hint.val, p.count_see_solution.val));
	}

	[Fact]
	public void MistakesTimeOnlyExtendsOrAdds() {
		Launch ();
		var p = Prefs.instance;
		var end = DateTime.Now.AddHours (3);
		p.time_show_mistakes_end.val = end;
		p.OnShowMistakes (3600);
		// Granting one hour while three remain keeps the later end.
		Assert.Equal (end, p.time_show_mistakes_end.val);
		var now = DateTime.Now;
		p.OnShowMistakes (5 * 3600);
		Near (now.AddHours (5), p.time_show_mistakes_end.val);
		Near (now, p.time_show_mistakes.val);
		end = p.time_show_mistakes_end.val;
		p.OnAddShowMistakes (3600);
		// Adding extends a future end by exactly one hour.
		Assert.Equal (end.AddHours (1), p.time_show_mistakes_end.val);
		p.time_show_mistakes_end.val = DateTime.Now.AddMinutes (-1);
		now = DateTime.Now;
		p.OnAddShowMistakes (3600);
		// From an end already past, adding starts from now.
		Near (now.AddHours (1), p.time_show_mistakes_end.val);
	}

	[Fact]
	public void RewardPopUpsQueueInOrder() {
		Launch ();
		var f = FishScroll.Instance;
		// Prints the pop-up's legend, quantity and the names of its active icons, or "" while it
		// is hidden.
		Func<string> shown = () => f.pan.activeSelf ? f.legend.text + " " + f.quantity.text + " " + string.Concat (f.icons.Where (i => i.gameObject.activeSelf).Select (i => i.name)) : "";
		f.ShowHint (1);
		f.ShowSolution (2);
		f.ShowFull ();
		f.ShowShowMistakes (72);
		var seen = new List<string> ();
		foreach (var t in new[] { "0.5", "2", "1", "3", "3", "3" }) {
			Do ("wait " + t);
			seen.Add (shown ());
		}
		// The samples fall at 0.5, 2.5, 3.5, 6.5, 9.5 and 12.5 s. Each pop-up shows in turn;
		// "full" has no quantity or icon, and 72 shows as 3 DAYS.
		Assert.Equal (new[] { "YOU EARN x1 icn_hint", "", "YOU EARN x2 icn_solution", "YOUR STOCK IS FULL  ", "YOU EARN 3 DAYS icn_mistakes", "" }, seen);
	}

	static string Kept() {
		var p = Prefs.instance;
		return string.Join (" ", p.volume.val, p.notifications_available.val, p.theme.val, p.count_hint.val, p.count_see_solution.val, p.lastlvl.val, p.lastsaved.val, p.time_show_mistakes_end.val.Ticks);
	}

	[Fact]
	public void PreferencesSurviveARestart() {
		LaunchPlayer ();
		// The values LaunchPlayer starts from: volume 1, notifications on, Day theme, 3 hints, 1
		// solution and lastlvl -1.
		Assert.Equal ("1 True Day 3 1 -1  0", Kept ());
		Do ("tap settings", "wait 3", "slide sound 0.25", "tap notifications", "tap night", "tap settings_home", "wait 3");
		var now = DateTime.Now;
		Do ("tap play", "wait 3", "tap 0,0", "tap hint", "tap mistakes");
		var kept = Kept ();
		// After the changes: volume 0.25, notifications off, Night theme, one hint used and
		// lastlvl 0.
		Assert.StartsWith ("0.25 False Night 2 1 0 ", kept);
		Near (now.AddHours (2), Prefs.instance.time_show_mistakes_end.val);
		Restart ();
		Assert.Equal (kept, Kept ());
	}

	[Fact]
	public void PurchaseGrantsThePackOnlyWhenPaid() {
		LaunchPlayer ();
		Do ("tap shop");
		var item = UnityEngine.Object.FindObjectsOfType<myinappitem> ().Single (i => i.inapp.id == "pack1");
		var p = Prefs.instance;
		item.buyme (false);
		// An unpaid purchase leaves the stock and the mistakes end untouched.
		Assert.Equal ((3, 1, 0L), (p.count_hint.val, p.count_see_solution.val, p.time_show_mistakes_end.val.Ticks));
		var now = DateTime.Now;
		item.buyme (true);
		Assert.Equal ((18, 6), (p.count_hint.val, p.count_see_solution.val));
		// A paid pack1 adds 15 hints, 5 solutions and 24 h of mistakes.
		Near (now.AddHours (24), p.time_show_mistakes_end.val);
		Assert.Equal (new[] { "Buy/Fail/pack1", "Buy/Ok/pack1" }, PluginScript.Instance.events.Where (e => e.StartsWith ("Buy/")));
	}
}
