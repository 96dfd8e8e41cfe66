/*
 * Runs a grid puzzle in which most cells take one of two colors. It builds the grid from a level
 * string, keeps undo and redo history, serializes progress, flags broken rules, detects the win,
 * and searches for the next logical deduction to drive help, hints and difficulty rating. A player
 * move reaches saveBack before the cell changes. toComputeState then stamps a time, and LateUpdate
 * turns that stamp into a computeState pass about half a second later. Rules are checked on
 * integer grids: no three equal cells in a line, no two identical complete lines, and no value
 * filling more than half a line.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;


public class game : MonoBehaviour {

	public alphainout locked_bubble1;
	public alphainout locked_bubble2;



	public RefAudioClip[] sfx_colors;
	/// <summary>
	/// GoToMove picks one of these clips in proportion to the target move number.
	/// </summary>
	public RefAudioClip[] sfx_scroll;
	public RefAudioClip sfx_errors;

	public RefAudioClip sfx_locked;

	public RefAudioClip sfx_hint;


	public Levels.LevelData level;
	public int sx, sy;
	public SpriteConf s1, s2, u, spritecell, spritecell_locked, locked_s1, locked_s2, locked_error_s1, locked_error_s2, error_s1, error_s2, askConf, askOptionConf, blocked, spritecell_disabled;
	public SpriteConf disabled_s1, disabled_s2;
	/// <summary>
	/// Raised by computeState the first time the grid is found complete and rule-abiding; won then
	/// blocks repeats until StartNewGame clears it.
	/// </summary>
	public System.Action OnWon = delegate {};
	/// <summary>
	/// Indexed [x, y], with sx columns and sy rows, and rebuilt by StartNewGame for each level.
	/// </summary>
	public Cell[,] cells;
	public bool won, locked;

	public Cell cell_model;
	private GridLayoutGroup gridlg_;
    



    public bool solutionAsked = true;


	/// <summary>
	/// The component is looked up on first use and cached, because LateUpdate reads it every frame.
	/// </summary>
	GridLayoutGroup gridlg {
		get {
			if (!gridlg_) {
				gridlg_ = GetComponent<GridLayoutGroup> ();
			}
			return gridlg_;
		}
	}

	RectTransform recttransform_;

	RectTransform recttransform {
		get {
			if (!recttransform_) {
				recttransform_ = GetComponent<RectTransform> ();
			}
			return recttransform_;
		}
	}

	/// <summary>
	/// Undo and redo history. Each entry holds a cell and the state to write back into it. Either
	/// stack may be null until first use, so most readers create them lazily.
	/// </summary>
	Stack<BackState> listBack, listRedo;
	/// <summary>
	/// Time of the last move or history jump. LateUpdate offers automatic help after three idle
	/// seconds measured from it.
	/// </summary>
	float lastClick = 0;
	public event System.Action onChanged = delegate {};
    public event System.Action<Cell, Cell.State, Cell.State> onCellClicked = delegate {};
    /// <summary>
    /// C# events can only be invoked inside their declaring class, so these two methods let other
    /// types raise onCellClicked and onChanged.
    /// </summary>
    public void callOnCellClicked(Cell a, Cell.State b, Cell.State c)
    {
        onCellClicked(a, b, c);
    }
    public void callOnChanged()
    {
        onChanged();
    }

    /// <summary>
    /// Receives the savestate string after each change, and an empty string once the level is won.
    /// </summary>
    public Action<string> saveState = delegate {};
	/// <summary>
	/// Number of moves that can be undone; the sliders' value is set to this.
	/// </summary>
	public int stackPosition { get { return listBack == null ? 0 : listBack.Count; } }
	public int stackForwardPosition { get { return listRedo == null ? 0 : listRedo.Count; } }

	/// <summary>
	/// Called before a cell changes, so the snapshot keeps the state that undo will restore. A new
	/// move discards the redo history, so redo only ever follows a run of undos.
	/// </summary>
	public void saveBack(Cell c) {
		lastClick = Time.time;
		listRedo = new Stack<BackState> ();
		if (listBack == null) {
			listBack = new Stack<BackState> ();
		}
		listBack.Push (new BackState (c));
		saveState (savestate);
		updateSliderPosition ();
	}

	public AdvancedButton next, back;
	/// <summary>
	/// Maps the history onto every slider, with a range of 0 to undo plus redo count and the value
	/// at the undo count. Example: 5 moves with 2 undone gives max 5 and value 3, with both buttons
	/// enabled. With no history the sliders sit at 0 and are disabled.
	/// </summary>
	public void updateSliderPosition() {
		if (listBack == null) {
			listBack = new Stack<BackState> ();
		}
		if (listRedo == null) {
			listRedo = new Stack<BackState> ();
		}
		if (listRedo.Count + listBack.Count != 0) {
			foreach (var a in slider_cancels) {
				a.maxValue = listRedo.Count + listBack.Count;
				a.value = listBack.Count;
				a.wholeNumbers = true;
				a.interactable = true;
			}
		} else {
			foreach (var a in slider_cancels) {
				a.value = 0;
				a.interactable = false;
			}
		}
		next.interactable = listRedo.Count > 0;
		back.interactable = listBack.Count > 0;
	}

	/// <summary>
	/// Hinted cells are written as "x,y" joined by '|', then '#', then every undoable move as
	/// "x,y-", oldest first. Example: a hint at (1,2) and moves at (0,0) then (3,1) give
	/// "1,2#0,0-3,1-". Redo history is not stored.
	/// </summary>
	public string savestate {
		get {
			if (listBack == null) {
				listBack = new Stack<BackState> ();
			}
			string str = string.Empty;
			for (int ix = 0; ix < sx; ix++) {
				for (int iy = 0; iy < sy; iy++) {
					if (cells [ix, iy].hinted) {
						if (str != string.Empty) {
							str += "|";
						}
						str += ix + "," + iy;
					}
				}
			}
			str += "#";
			// Constructing a Stack from a Stack enumerates the source top first, so the copy is
			// reversed and popping it yields the oldest move first.
			Stack<BackState> deja = new Stack<BackState> (listBack);
			while (deja.Count != 0) {
				var c = deja.Pop ().c;
				str += c.x + "," + c.y + "-";
			}
			return str;
		}
		set {
			// Every cell that is neither locked nor blocked is cleared and both stacks are emptied
			// before parsing. A string without exactly one '#', including an empty one, therefore
			// leaves a cleared grid.
			for (int iy = 0; iy < sy; iy++) {
				for (int ix = 0; ix < sx; ix++) {
					if (!cells [ix, iy].locked && cells [ix, iy].state != Cell.State.Blocked) {
						cells [ix, iy].state = Cell.State.Unknown;
					}
				}
			}
			listBack = new Stack<BackState> ();
			listRedo = new Stack<BackState> ();
			string[] v = value.Split ('#');
			if (v.Length != 2) {
				return;
			}
			// Hinted cells are restored locked and showing their solution, as hint leaves them.
			foreach (var x in v [0].Split('|')) {
				if (x == string.Empty) continue;
				int[] ii = Array.ConvertAll (x.Split (','), s => int.Parse (s));
				cells [ii [0], ii [1]].hinted = true;
				cells [ii [0], ii [1]].locked = true;
				cells [ii [0], ii [1]].state = cells [ii [0], ii [1]].solution;
			}

			// Only the clicked cell is recorded, not the state it ended in, so the grid is rebuilt
			// by replaying the clicks in order through Cell.clicked.
			foreach (var x in v [1].Split('-')) {
				if (x == string.Empty) continue;
				var xy = x.Split (',');
				var xx = int.Parse (xy [0]);
				var yy = int.Parse (xy [1]);
				cells [xx, yy].clicked (false);
			}
		}
	}

	/// <summary>
	/// Clears every cell that is not locked or blocked, drops all history, saves the cleared state
	/// and restarts the timer; locked and hinted cells keep their values.
	/// </summary>
	public void Reset() {
		listBack = new Stack<BackState> ();
		listRedo = new Stack<BackState> ();
		for (int iy = 0; iy < sy; iy++) {
			for (int ix = 0; ix < sx; ix++) {
				if (!cells [ix, iy].locked && cells [ix, iy].state != Cell.State.Blocked) {
					cells [ix, iy].state = Cell.State.Unknown;
				}
			}
		}
		saveState (savestate);
		updateSliderPosition ();
		pauseTime = startTime = Time.time;
		paused = false;
		Debug.Log ("RESET");
	}

	public void cancelMoveBTN() {
		cancelMove (true);
		saveState (savestate);
		updateSliderPosition ();
	}

	/// <summary>
	/// Undo swaps states: the redo entry snapshots the cell's current state before the popped state
	/// is written back. Passing false skips the recheck and timer update, so GoToMove can step
	/// several moves and recheck once.
	/// </summary>
	void cancelMove(bool update) {
		if (listBack.Count != 0) {
			var b = listBack.Pop ();
			if (listRedo == null) {
				listRedo = new Stack<BackState> ();
			}
			listRedo.Push (new BackState(b.c));
			b.c.state = b.s;
			if (update) {
			toComputeState(true);
			lastClick = Time.time;}
		}
	}
	public void RedoMoveMoveBTN() {
		RedoMove (true);
		saveState (savestate);
		updateSliderPosition ();
	}

	/// <summary>
	/// Mirror of cancelMove: the undo entry snapshots the current state, then the redo state is
	/// applied.
	/// </summary>
	void RedoMove(bool update) {
		if (listRedo == null) {
			listRedo = new Stack<BackState> ();
		}
		if (listRedo.Count != 0) {
			var b = listRedo.Pop ();
			listBack.Push (new BackState(b.c));
			b.c.state = b.s;
			if (update) {
			toComputeState(true);
			lastClick = Time.time;}
		}
	}

	/// <summary>
	/// Listener for the sliders' onValueChanged; the float value is rounded to a move count.
	/// </summary>
	public void cancelRedoTo(float f) {
		if (listBack == null) {
			listBack = new Stack<BackState> ();
		}
		if (listRedo == null) {
			listRedo = new Stack<BackState> ();
		}
		GoToMove ((Mathf.RoundToInt(f)));
		updateSliderPosition ();
	}

[achievment]
public string achievment_bar_zero;
	int last_indice_sfx_scroll;
	/// <summary>
	/// Undoes or redoes until the undo stack holds number entries. Example: with 6 undoable moves,
	/// number 2 gives -4 and so four undos; with 2 redoable moves, number 8 gives two redos.
	/// </summary>
	public void GoToMove(int number) {
		int saved_number = number;
		bool wasAtZero = false;
		bool hadMoved = false;
		// Jumping to 0 from a non-empty history submits the achievement, but only if some move was
		// actually undone.
		if (number == 0 && listRedo.Count + listBack.Count != 0)
		{
			wasAtZero = true;
		}
		number -= listBack.Count;

		while (number < 0) {
			cancelMove (false);
			number++;
			hadMoved = true;
		}
		while (number > 0) {
			RedoMove (false);
			number--;
			hadMoved = true;
		}
		if (wasAtZero && hadMoved)
		{
			PluginScript.Instance.submitAchievement(achievment_bar_zero);
		}
		if (hadMoved) {
			// The clip index is proportional to the target position. Example: 4 clips, 10 moves in
			// total and target 7 give 7*4/10 = 2, while target 10 gives 4, clamped to 3. A clip
			// plays only when the index differs from the previous jump's index.
			int max = listBack.Count + listRedo.Count;
			int jj = Mathf.Clamp (saved_number * sfx_scroll.Length / max, 0, sfx_scroll.Length - 1);
			if (last_indice_sfx_scroll != jj) {
				SoundEventManager.I.Play (sfx_scroll [jj], 0f);
			}
			last_indice_sfx_scroll = jj;
		}
		toComputeState(true);
		lastClick = Time.time;
		saveState (savestate);
		onChanged ();
	}

	public Slider[] slider_cancels;
	public Text[] pause_level_title;
	public void OnEnable() {
		Prefs.instance.time_show_mistakes.onchange += computeState_on_mistakes_changed;
	}
	public void OnDisable() {
		// The Prefs instance may already be gone when the grid is disabled, so the unsubscribe is
		// guarded.
		if (Prefs.instance) {
			Prefs.instance.time_show_mistakes.onchange -= computeState_on_mistakes_changed;
		}
	}

	/// <summary>
	/// Unity's bool check skips a destroyed grid. The recompute runs at once, without sound, only
	/// when no deferred recompute is waiting: toComputeState_date is 0 before any scheduling, or
	/// lies in the future after LateUpdate has run one.
	/// </summary>
	public void computeState_on_mistakes_changed(DateTime b) {
		if (!this) return;
		if (Time.time < toComputeState_date || toComputeState_date == 0) {
			toComputeState(false);
		}
	}

	public int usedHint;

	public float startTime_;
	public float startTime  {
		get {
			return startTime_;
		}
		set {
			Debug.Log ("Set Start Time : " + value+" time.time=" + Time.time);
			startTime_ = value;
		}
	}

	/// <summary>
	/// Elapsed play time, frozen at the moment of pausing while paused.
	/// </summary>
	public float time {
		get {
			return (paused?pauseTime:Time.time) - startTime;
		}
	}

	public bool thishinted;

	public Levels.LevelIdentifier identifier;
	public TranslatedString levelnumber;

	float pauseTime;
	bool paused;
	public void StartPause() {
		if (paused) return;
		pauseTime = Time.time;
		paused = true;
		Debug.Log ("start pause ;(");
	}
	/// <summary>
	/// Moves startTime forward by the paused span so that time excludes it. Example: started at 10,
	/// paused at 30 and resumed at 50 gives startTime 30, so time reads 30 at Time.time 60.
	/// </summary>
	public void EndPause() {
		if (!paused) return;
		paused = false;
		startTime += Time.time - pauseTime;
		Debug.Log ("end pause");
	}

	public void clearGame() {
		for (int i = transform.childCount - 1; i >= 0; i--) {
			Destroy (transform.GetChild (i).gameObject);
		}
	}
	public bool tuto;
	public bool giftgrid;
	public bool tuto_samenumber=false;
	public bool tuto_align3=false;
	public bool tuto_samelines=false;
	/// <summary>
	/// An empty state is tracked as a new game and a null state skips restoring. dejaseconds sets
	/// startTime back so that earlier play time keeps counting.
	/// </summary>
	public void StartNewGame(int level_number, string state, Levels.LevelIdentifier identifier, float dejaseconds = 0, bool runmusic = true) {
		// Putting lastHelped just below lastClick makes automatic help eligible again after the
		// idle delay.
		lastHelped = Time.time - 1;
		lastClick = Time.time;
		paused = false;
		if (runmusic) {
			RunMusic.instance.Resume ();
		}

		if (!identifier.dontTrack) {
            var y = (state == string.Empty ? (Action<CommonAnalytics.LevelIdentifier>)MyTracker.TrackNewGame : MyTracker.TrackResumeGame);
			y(identifier);
		}
		this.identifier = identifier;

		thishinted = false;
		usedHint = 0;
		startTime = Time.time - dejaseconds;
		foreach (var a in pause_level_title) {
			a.text = level_number == -1 ? string.Empty : "N°" + level_number;
		}
        solutionAsked = false;
		foreach (var x in slider_cancels) {
			// Removing before adding keeps one cancelRedoTo subscription per slider across
			// repeated games.
			x.onValueChanged.RemoveListener (cancelRedoTo);
			x.onValueChanged.AddListener (cancelRedoTo);
		}
		listBack = new Stack <BackState>();
		won = false;
		clearGame ();

		if (level == null || level.level == string.Empty) {
			return;
		}

		// level.level holds the start grid and the solution separated by '#', each as rows joined
		// by '|' with one character per cell. Empty rows are dropped from the start grid, and its
		// first row sets the width.
		var grd = new List<string>(level.level.Split ('#'));
        var ones = new List<string>(grd[0].Split('|'));

        var twos = new List<string>(grd[1].Split('|'));
		ones = ones.FindAll (x => !string.IsNullOrEmpty(x));

		sx = ones [0].Length;
		sy = ones.Count;

		GetComponent<AspectRatioFitter> ().aspectRatio = sx * 1f / sy;
		cells = new Cell[sx, sy];
		for (int iy = 0; iy < sy; iy++) {
			for (int ix = 0; ix < sx; ix++) {
				var c = Instantiate (cell_model);
				c.transform.SetParent (transform);
                c.btn.ui = Levels.instance.ui;
                cells [ix, iy] = c;

				c.g = this;
				c.x = ix;
				c.y = iy;
				c.transform.localScale = Vector3.one;
				c.transform.localPosition = Vector3.zero;
				// Start characters '1' and '2' become locked givens. '3' becomes Blocked, which
				// the reset loops preserve by its state rather than by a lock.
				c.state = state_of_char (ones [iy] [ix]);
				c.locked = (ones [iy] [ix] == '1' || ones [iy] [ix] == '2');
				c.solution = state_of_char (twos [iy] [ix]);
                c.btn.onClick.AddListener(c.clicked);
			}
		}

		// The savestate setter also resets both history stacks.
		if (state != null) {
			savestate = state;
		}
		this.computeState (false);
		updateSliderPosition ();
		onChanged ();
	}

	public static Cell.State state_of_char(char c) {
		return c == '1' ? Cell.State.White : (c == '2' ? Cell.State.Black : (c == '3' ? Cell.State.Blocked : Cell.State.Unknown));
	}

	/// <summary>
	/// Backtracks over the listed cells, trying 1 then 2 in each. At each full assignment it asks
	/// the check-cell computeState whether any rule breaks around those cells, and deja counts the
	/// assignments that break none. The search stops at two, so the result is 0, 1, or 2 meaning
	/// two or more. Each cell is reset to 0 on return.
	/// </summary>
	public static int countValable_max(int max, int[,] cellsgrid, int sx, int sy, List<int> cells, int i, bool useComputeState, int deja) {
		if (i == cells.Count) {
			if (computeState (cellsgrid, cells, sx, sy)) {
				return deja;
			} else {
				return deja + 1;
			}
		}
		// Cells are indexed x + y * sx; with sx = 6, index 14 is x 2, y 2.
		int ix = cells[i] % sx;
		int iy = cells[i] / sx;
		for (int c = 1; c <= 2; c++) {
			cellsgrid [ix, iy] = c;
			deja = countValable_max (max, cellsgrid, sx, sy, cells, i + 1, useComputeState, deja);
			if (deja >= 2) {
				break;
			}
		}
		cellsgrid [ix, iy] = 0;
		return deja;
	}

	public static int countValable(int[,] cellsgrid, int sx, int sy, List<int> cells, bool useComputeState, int max) {
		return countValable_max (max, cellsgrid, sx, sy, cells, 0, useComputeState, 0);
	}

	/// <summary>
	/// Trial-colors cell ce with co, then looks for a group of n other empty cells in one line that
	/// has no rule-abiding coloring. If such a group exists, co is impossible for ce and the group
	/// is returned in liout. The trial value is cleared on both exits.
	/// </summary>
	public static bool forcedcolor(int[,] specialcells, int sx, int sy, List<int> all_cells, int n, int ce, Cell.State co, out List<int> liout) {
		int ix = ce % sx;
		int iy = ce / sx;
		specialcells [ix, iy] = (int)co;
		var it = pickN (all_cells, n, specialcells, sx, sy);
		while (it.MoveNext()) {
			List<int> li = it.Current;
			if (countValable (specialcells, sx, sy, li, false, 1) == 0) {
				specialcells [ix, iy] = 0;
				liout = li;
				return true;
			}
		}
		specialcells [ix, iy] = 0;
		liout = null;
		return false;
	}

	/// <summary>
	/// Recursively enumerates combinations of n items from index start onward, writing them into o
	/// from its end. Each yield returns the same list o, so a caller must read it before advancing.
	/// Example: [a,b,c] with n 2 yields [b,a], [c,a], [c,b].
	/// </summary>
	public static IEnumerator<List<T>> pickN0<T>(List<T> all_cells, int start, List<T> o, int n) {
		if (n == 0) {
			yield return o;
		} else {
			for (int i = start; i < all_cells.Count; i++) {
				o [n - 1] = all_cells [i];
				var it = pickN0 (all_cells, i + 1, o, n - 1);
				while (it.MoveNext()) {
					yield return it.Current;
				}
			}
		}
	}

	/// <summary>
	/// Yields a copy of the whole list when n equals its size, each combination when n is smaller,
	/// and nothing when n is larger.
	/// </summary>
	public static IEnumerator<List<T>> pickN0<T>(List<T> all_cells, int n, List<T> o) {
		if (n == all_cells.Count) {
			yield return new List<T>(all_cells);
		} else if (n < all_cells.Count) {
			var it = pickN0 (all_cells, 0, o, n);
			while (it.MoveNext()) {
				yield return it.Current;
			}
		} else {
			yield break;
		}
	}

	/// <summary>
	/// Groups come only from single lines, every column first and then every row, and only from
	/// cells still 0 in grid. With n 1 each empty cell is therefore yielded twice.
	/// </summary>
	public static IEnumerator<List<int>> pickN(List<int> all_cells, int n, int[,] grid, int sx, int sy) {
		List<int> o = new List<int> ();
		while (o.Count != n) {
			o.Add (0);
		}
		for (int ix = 0; ix < sx; ix++) {
			var it = pickN0 (all_cells.FindAll (x => x % sx == ix && grid [x % sx, x / sx] == 0), n, o);
			while (it.MoveNext()) {
				yield return it.Current;
			}
		}
		for (int iy = 0; iy < sy; iy++) {
			var it = pickN0 (all_cells.FindAll (x => x / sx == iy && grid [x % sx, x / sx] == 0), n, o);
			while (it.MoveNext()) {
				yield return it.Current;
			}
		}
	}

	public static string leveldebug(int[,] grid, int sx, int sy) {
		string r = string.Empty;
		for (int iy = 0; iy < sy; iy++) {
			for (int ix = 0; ix < sx; ix++) {
				r += grid [ix, iy] + "-";
			}
			r += "\n";
		}
		return r;
	}

	//---------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------
	// DIFFICULTY


	public static int evalDifficulty(Levels.LevelData level) {
		// Rates a level by solving it from its start grid: each mhint step fills cells and returns
		// a cost, and the costs are summed until a step returns 0 or 150 steps have run. Example:
		// ten single-cell deductions and two pair deductions give 10 + 2*4 = 18, and each forced
		// reveal adds 1000.
		var lines = level.lines;
		var lines_solution = level.lines_solution;
		int sx = lines [0].Length;
		int sy = lines.Count;
		int[,] first = new int[sx,sy];
		int[,] f = new int[sx,sy];
		List<int> all = new List<int> ();
		for (int iy = 0; iy < sy; iy++) {
			for (int ix = 0; ix < sx; ix++) {
				// Both grids use 1, 2 and 3 for the same characters as state_of_char, and 0 for an
				// empty cell.
				first [ix, iy] = lines [iy] [ix] == '1' ? 1 : (lines [iy] [ix] == '2' ? 2 : (lines [iy] [ix] == '3' ? 3 : 0));
				f [ix, iy] = lines_solution [iy] [ix] == '1' ? 1 : (lines_solution [iy] [ix] == '2' ? 2 : (lines_solution [iy] [ix] == '3' ? 3 : 0));
				if (first [ix, iy] == 0) {
					all.Add (ix + iy * sx);
				}
			}
		}
		int sum = 0;
		int p = 0;
		int last = -1;
		do {
			p++;
			last = mhint (all, first, f, sx, sy);
			sum += last;
		} while (last > 0 && p < 150);
		return sum;
	}

	/// <summary>
	/// Makes one deduction on cells, filling from solution and removing filled cells from
	/// all_cells. For n 1 then 2, it first seeks a line group with exactly one valid coloring, then
	/// a cell where one color leads to a contradiction; either costs n*n. Failing both, it reveals
	/// the first mismatched cell for 1000, and returns 0 once the grid matches.
	/// </summary>
	public static int mhint(List<int> all_cells, int[,] cells, int[,] solution, int sx, int sy) {
		for (int n = 1; n <= 2; n++) {
			var it_n = pickN (all_cells, n, cells, sx, sy);
			while (it_n.MoveNext()) {
				var p_n = it_n.Current;
				// countValable is capped at 2, so 1 means the group's coloring is unique.
				if (countValable (cells, sx, sy, p_n, n > 1, 2) == 1) {
					foreach (var x in p_n) {
						int ix = x % sx;
						int iy = x / sx;
						cells [ix, iy] = solution [ix, iy];
						all_cells.Remove (x);
					}
					return n * n;
				}
			}
			for (int i = 0; i < all_cells.Count; i++) {
				if (cells [all_cells [i] % sx, all_cells [i] / sx] != 0) {
					continue;
				}
				List<int> li;
				// White is tried first, and the || stops at the first color found impossible.
				bool forced = forcedcolor (cells, sx, sy, all_cells, n, all_cells [i], Cell.State.White, out li)
					|| forcedcolor (cells, sx, sy, all_cells, n, all_cells [i], Cell.State.Black, out li);
				if (forced) {
					int ce = all_cells [i];
					int ix = ce % sx;
					int iy = ce / sx;
					cells [ix, iy] = solution [ix, iy];
					all_cells.Remove (ce);
					return n * n;
				}
			}
		}
		for (int iy = 0; iy < sy; iy++) {
			for (int ix = 0; ix < sx; ix++) {
				if (cells [ix, iy] != solution [ix, iy]) {
					cells [ix, iy] = solution [ix, iy];
					all_cells.Remove (ix + iy * sx);
					return 1000;
				}
			}
		}
		return 0;
	}

	//---------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------
	// HELP


	public void help() {
		// Runs help0 and logs the search time in milliseconds.
		var g = System.DateTime.Now;
		help0 ();
		Debug.Log ("Help ended " + (System.DateTime.Now - g).TotalMilliseconds);
	}

	/// <summary>
	/// Runs the same search as mhint on a copy of the current states. Instead of filling a cell, it
	/// calls ask on the cells found, counts one help use and sets thishinted. Only Unknown cells
	/// are candidates, and if no deduction exists nothing is marked.
	/// </summary>
	public void help0() {
		int[,] container = new int[sx, sy];
		List<int> all_cells = new List<int>();
		for (int iy = 0; iy < sy; iy++) {
			for (int ix = 0; ix < sx; ix++) {
				if (cells [ix, iy].state == Cell.State.Unknown) {
					all_cells.Add (ix + iy * sx);
				}
				container [ix, iy] = (int)cells[ix,iy].state;
			}
		}

		for (int n = 1; n <= 2; n++) {
			var it_n = pickN (all_cells, n, container, sx, sy);
			while (it_n.MoveNext()) {
				var p_n = it_n.Current;
				if (countValable (container, sx, sy, p_n, false, 2) == 1) {
					computeState (container, sx, sy, true /*samenumber*/, true /*align3*/, true /*samelines*/);
					foreach (var x in p_n) {
						cells [x % sx, x / sx].ask ();
					}
					Prefs.instance.countHelp.val += 1;
					thishinted = true;
					return;
				}
				computeState (container, sx, sy, true /*samenumber*/, true /*align3*/, true /*samelines*/);
			}
			for (int i = 0; i < all_cells.Count; i++) {
				if (container [all_cells [i] % sx, all_cells [i] / sx] != 0) {
					continue;
				}
				List<int> li;
				bool forced = forcedcolor (container, sx, sy, all_cells, n, all_cells [i], Cell.State.White, out li)
					|| forcedcolor (container, sx, sy, all_cells, n, all_cells [i], Cell.State.Black, out li);
				if (forced) {
					computeState (container, sx, sy, true /*samenumber*/, true /*align3*/, true /*samelines*/);
					cells [all_cells [i] % sx, all_cells [i] / sx].ask ();
					Prefs.instance.countHelp.val += 1;
					thishinted = true;
					return;
				}
			}
		}
	}

	/// <summary>
	/// Reveals one random cell that differs from its solution, then locks it and marks it hinted.
	/// At least one such cell must exist, because the index is drawn from that list. History
	/// entries for the cell are removed so that undo and redo cannot change it.
	/// </summary>
	public void hint() {
		SoundEventManager.I.Play (sfx_hint, 0f);
		Prefs.instance.countHint.val++;
		usedHint++;
		List<Cell> liste = new List<Cell>();
		for (int iy = 0; iy < sy; iy++) {
			for (int ix = 0; ix < sx; ix++) {
				if (cells [ix, iy].state != cells [ix, iy].solution) {
					liste.Add (cells [ix, iy]);
				}
			}
		}
		var c = liste [UnityEngine.Random.Range (0, liste.Count)];

		c.state = c.solution;
		c.locked = true;
		c.hinted = true;
		Prefs.instance.StartCoroutine (animateCell (c));
		listBack = this.filterStack (listBack, x => x.c != c);
		listRedo = this.filterStack (listRedo, x => x.c != c);
		saveState (savestate);
		toComputeState (true);
	}

	IEnumerator animateCell(Cell c) {
		var ie = Prefs.Lerp (Time.time, Time.time+0.7f, 0, 1, t => bump (t, c));
		while (ie.MoveNext()) {
			yield return ie.Current;
		}
	}

	/// <summary>
	/// Eases the scale as t + 2t²(1 - t), which rises past 1 and then returns to it: t 0.5 gives
	/// 0.75, t 0.8 about 1.06, and t 1 gives 1.
	/// </summary>
	void bump(float t, Cell c) {
		t *= t * (1 - t) * 2 + 1;
		c.transform.localScale = Vector3.one * t;
	}

	/// <summary>
	/// Keeps the matching entries in their original order: popping into p reverses them, and
	/// popping p into retu reverses them back. Example: bottom-to-top [A, B, C] without B becomes
	/// [A, C]. The source stack is left empty.
	/// </summary>
	Stack<T> filterStack<T>(Stack<T> s, Func<T, bool> predicate) {
		Stack<T> p = new Stack<T> ();
		while (s.Count != 0) {
			var c = s.Pop ();
			if (predicate (c)) {
				p.Push (c);
			}
		}
		Stack<T> retu = new Stack<T> ();
		while (p.Count != 0) {
			retu.Push (p.Pop ());
		}
		return retu;
	}

	float lastHelped;

//--------------------------------------------------------------------
//--------------------------------------------------------------------
//--------------------------------------------------------------------

	float toComputeState_date;

	/// <summary>
	/// A recompute with sound runs once half a second has passed since the last toComputeState
	/// stamp; the stamp is then pushed a day ahead so the recompute does not repeat.
	/// </summary>
	void LateUpdate() {
		if (Time.time - toComputeState_date > 0.5f) {
			computeState (true);
			toComputeState_date = Time.time + 86400f;
		}
		// Spacing shrinks with width: 4 columns give 25, up to 6 give 20, 8 give 10, 12 or more
		// give 5, and other widths 7. The cell size splits what the spacing leaves, so width 700
		// with 8 columns and spacing 10 gives (700 - 70) / 8 = 78.75.
		gridlg.spacing = Vector2.one * (sx == 4?25:(sx <= 6? 20 : (sx == 8? 10 : (sx >= 12? 5:7))));
		gridlg.cellSize = Vector2.Scale (recttransform.rect.size - Vector2.Scale (new Vector2 (sx - 1, sy - 1), gridlg.spacing), new Vector2 (1f / sx, 1f / sy));
		// Fires at most once per move, after three idle seconds and outside tutorials and gift
		// grids. lastHelped advances even when mistakes are hidden and no help runs.
		if (Time.time - lastClick > 3 && lastHelped <= lastClick && !tuto && !giftgrid ) {
			lastHelped = Time.time;
			if (Prefs.instance.show_mistakes) {
				help ();
			}
		}
	}

   


    /// <summary>
    /// The win check for the filled grid happens in the deferred recompute.
    /// </summary>
    public void solve() {
		solutionAsked = true;
		for (int iy = 0; iy < sy; iy++) {
			for (int ix = 0; ix < sx; ix++) {
				if (cells [ix, iy].state != cells [ix, iy].solution) {
					cells [ix, iy].state = cells [ix, iy].solution;
				}
			}
		}
		toComputeState (true);
	}


	/// <summary>
	/// LateUpdate runs computeState about 0.5 seconds after the latest call, so a burst of changes
	/// is checked only once.
	/// </summary>
	public void toComputeState(bool toClearHints) {
		toComputeState_date = Time.time;
		if (toClearHints) {
			clearHints ();
		}
	}

	/// <summary>
	/// Error flags are always cleared; tutorials keep their ask markers.
	/// </summary>
	public void clearHints() {
		for (int iy = 0; iy < sy; iy++) {
			for (int ix = 0; ix < sx; ix++) {
				cells [ix, iy].error = false;
			}
		}
		if (!tuto) {
			for (int iy = 0; iy < sy; iy++) {
				for (int ix = 0; ix < sx; ix++) {
					cells [ix, iy].noask ();
				}
			}
		}
	}

	/// <summary>
	/// With mistakes shown, or in a tutorial, errors are marked on the cells. A tutorial checks
	/// only the rules its tuto_ flags enable, and other grids check all three. Otherwise the errors
	/// are cleared and the rules run on a copy, so nothing is marked. The error sound is skipped
	/// while it is still playing.
	/// </summary>
	public void computeState(bool sound = true) {
		bool fail = false;
		if ((!giftgrid && Prefs.instance.show_mistakes) || tuto) {
			fail = computeState (cells, sx, sy, !tuto || tuto_samenumber, !tuto || tuto_align3, !tuto || tuto_samelines);
			if (fail && sound && SoundEventManager.I.findcfg(sfx_errors).isPlaying == false) {
				SoundEventManager.I.Play (sfx_errors, 0f);
			}
		} else {
			for (int iy = 0; iy < sy; iy++) {
				for (int ix = 0; ix < sx; ix++) {
					cells [ix, iy].error = false;
				}
			}
			fail = computeState (fromcells(cells, sx, sy), sx, sy, true, true, true);
		}
		// A win needs no broken rule and no cell that is in error or Unknown. On a win the timer
		// pauses and the saved progress is replaced by an empty string.
		if (!won && !fail && sx > 0 && sy > 0) {
			won = true;
			for (int y = 0; y < sy; y++) {
				for (int x = 0; x < sx; x++) {
					if (cells [x, y].error || cells [x, y].state == Cell.State.Unknown) {
						won = false;
					}
				}
			}
			if (won) {
				StartPause ();
                saveState(string.Empty);
                Prefs.instance.countGoodJob.val++;
				OnWon ();
			}
		}
	}

	static int[,] fromcells(Cell[,] cells, int sx, int sy) {
		int[,] x = new int[sx, sy];
		for (int iy = 0; iy < sy; iy++) {
			for (int ix = 0; ix < sx; ix++) {
				x [ix, iy] = (int)cells [ix, iy].state;
			}
		}
		return x;
	}

	public static bool computeState(Cell[,] cells, int sx, int sy, bool samenumber = true, bool align3 = true, bool samelines=true) {
		var x = fromcells (cells, sx, sy);
		var markcell = new bool[sx, sy];
		for (int iy = 0; iy < sy; iy++) {
			for (int ix = 0; ix < sx; ix++) {
				cells [ix, iy].error = false;
			}
		}
		var r = computeState (x, markcell, sx, sy, samenumber, align3, samelines);
		for (int iy = 0; iy < sy; iy++) {
			for (int ix = 0; ix < sx; ix++) {
				cells[ix, iy].error = markcell [ix, iy];
			}
		}
		return r;
	}

	public static bool computeState(int[,] cells, int sx, int sy, bool samenumber = true, bool align3 = true, bool samelines=true) {
		return computeState (cells, null, sx, sy, samenumber, align3, samelines);
	}

	/// <summary>
	/// Each result is combined as call || ret, so every call runs and all violations are marked
	/// rather than only the first.
	/// </summary>
	public static bool computeState(int[,] cells, bool[,] markcells, int sx, int sy, bool samenumber = true, bool align3 = true, bool samelines=true) {
		bool ret = false;
		if (align3) {
			for (int iy = 0; iy < sy; iy++) {
				for (int ix = 0; ix < sx; ix++) {
					ret = computefail3 (cells, markcells, sx, sy, ix, iy, 1, 0, false) || ret;
					ret = computefail3 (cells, markcells, sx, sy, ix, iy, 0, 1, false) || ret;
				}
			}
		}
		if (samelines) {
			for (int ix = 0; ix < sx; ix++) {
				// Each pair of columns is compared once, walking down with step (0, 1); rows
				// follow with step (1, 0).
				for (int iy = ix+1; iy < sx; iy++) {
					ret = computesameline (cells, markcells, sx, sy, ix, 0, iy, 0, 0, 1, false) || ret;
				}
			}
			for (int iy = 0; iy < sy; iy++) {
				for (int ix = iy+1; ix < sy; ix++) {
					ret =   computesameline (cells, markcells, sx, sy, 0, iy, 0, ix, 1, 0, false) || ret;
				}
			}
		}
		if (samenumber) {
			for (int ix = 0; ix < sx; ix++) {
				ret = computeLine (cells, markcells, sx, sy, ix, 0, 0, 1, false) || ret;
			}
			for (int iy = 0; iy < sy; iy++) {
				ret = computeLine (cells, markcells, sx, sy, 0, iy, 1, 0, false) || ret;
			}
		}
		return ret;
	}


	//---------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------
	// STATE


	public static bool computeState(int[,] cells, List<int> check_cells, int sx, int sy) {
		// Used by the search: returns true at the first broken rule touching the cells or their
		// lines. For each cell it tests the six triples that can contain it, starting two, one or
		// zero steps before it; computefail3 rejects starts that fall off the grid.
		foreach (var a in check_cells) {
			int x = a % sx;
			int y = a / sx;
			if (computefail3 (cells, null, sx, sy, x - 2, y, 1, 0, true)
				|| computefail3 (cells, null, sx, sy, x, y - 2, 0, 1, true)
				|| computefail3 (cells, null, sx, sy, x - 1, y, 1, 0, true)
				|| computefail3 (cells, null, sx, sy, x, y - 1, 0, 1, true)
				|| computefail3 (cells, null, sx, sy, x, y, 1, 0, true)
				|| computefail3 (cells, null, sx, sy, x, y, 0, 1, true)) {
				return true;
			}
		}
		// check_asked marks columns at 0..sx-1 and rows at sx + y, so each line is checked once
		// and each pair of lines is compared once.
		bool[] check_asked = new bool[sx + sy];
		for (int i = 0; i < check_cells.Count; i++) {
			int ix = check_cells [i] % sx;
			if (!check_asked [ix]) {
				check_asked [ix] = true;
				for (int j = 0; j < sx; j++) {
					if (!check_asked [j] && ix != j && computesameline (cells, null, sx, sy, ix, 0, j, 0, 0, 1, true)) {
						return true;
					}
				}
				if (computeLine (cells, null, sx, sy, ix, 0, 0, 1, true)) {
					return true;
				}
			}
		}

		for (int i = 0; i < check_cells.Count; i++) {
			int iy = check_cells [i] / sx;
			if (!check_asked [sx + iy]) {
				check_asked [sx + iy] = true;
				for (int j = 0; j < sy; j++) {
					if (!check_asked [sx + j] && iy != j  && computesameline (cells, null, sx, sy, 0, iy, 0, j, 1, 0, true)) {
						return true;
					}
				}
				if (computeLine (cells, null, sx, sy, 0, iy, 1, 0, true)) {
					return true;
				}
			}
		}
		return false;
	}



	/// <summary>
	/// The zero offsets and corner anchors make the new child stretch over its parent.
	/// </summary>
	private GameObject addChild(string name, GameObject g) {
		GameObject ng = new GameObject (name, typeof(RectTransform));
		RectTransform gg = ng.GetComponent<RectTransform> ();
		gg.SetParent (g.transform);
		gg.localScale = Vector3.one;
		gg.anchorMin = Vector2.zero;
		gg.anchorMax = Vector2.one;
		gg.offsetMax =
			gg.offsetMin =
			gg.sizeDelta = Vector2.zero;
		return ng;
	}

	/// <summary>
	/// Shared count buffer indexed by cell value, so values must stay within 0 to 4; it is zeroed
	/// at the start of each call.
	/// </summary>
	static int[] computeLinecounts = new int[5];
	/// <summary>
	/// Walks one line from (x, y) by (dx, dy). known counts the cells other than 3, and any
	/// non-zero value seen more than known / 2 times breaks the rule. Example: a 6-cell line with
	/// four 1s fails, since 4 &gt; 3. With cut it returns at the first hit; otherwise it marks each
	/// offending cell.
	/// </summary>
	private static bool computeLine(int[,] cells, bool[,] markcells, int sx, int sy, int x, int y, int dx, int dy, bool cut) {
		for (int i = 0; i < computeLinecounts.Length; i++) {
			computeLinecounts [i] = 0;
		}
		int it = 0;
		int known = 0;
		while (x + it * dx < sx && y + it * dy < sy) {
			computeLinecounts [cells [x + it * dx, y + it * dy]]++;
			if (cells [x + it * dx, y + it * dy] != 3) {
				known++;
			}
			it++;
		}
		it = 0;
		bool ret = false;
		while (x + it * dx < sx && y + it * dy < sy) {
			if (cells [x + it * dx, y + it * dy] != 0 && computeLinecounts [cells [x + it * dx, y + it * dy]] > known / 2) {
				if (cut) {
					return true;
				} else {
					if (markcells != null) {
						markcells [x + it * dx, y + it * dy] = true;
					}
					ret = true;
				}
			}
			it++;
		}
		return ret;
	}

	/// <summary>
	/// True when the three cells from (x, y) stepping (dx, dy) hold the same non-zero value. A
	/// triple that would leave the grid gives false, which lets callers pass negative starts.
	/// </summary>
	private static bool computefail3(int[,] cells, bool[,] markcells, int sx, int sy, int x, int y, int dx, int dy, bool cut) {
		bool ret = false;
		if (x + dx * 2 >= sx)
			return false;
		if (y + dy * 2 >= sy)
			return false;
		if (x < 0)
			return false;
		if (y < 0)
			return false;
		if (cells [x, y] == cells [x + dx, y + dy] && cells [x, y] == cells [x + dx * 2, y + dy * 2]
		    && cells [x, y] != 0) {
			if (cut) {
				return true;
			} else {
				ret = true;
				if (markcells != null) {
					markcells [x, y] = markcells [x + dx, y + dy] = markcells [x + dx * 2, y + dy * 2] = true;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Two lines match only when both are filled and equal cell by cell; a 0 anywhere in the first
	/// line rules a match out. Example: rows 1212 and 1212 match, while 1210 and 1210 do not. A
	/// match marks both lines whole, or returns at once with cut.
	/// </summary>
	private static bool computesameline(int[,] cells, bool[,] markcells, int sx, int sy, int x1, int y1, int x2, int y2, int dx, int dy, bool cut) {
		bool ret = false;
		bool b = false;
		int i = 0;
		while (x1 + i * dx < sx && y1 + i * dy < sy) {
			if (cells [x1 + i * dx, y1 + i * dy] != cells [x2 + i * dx, y2 + i * dy] || cells [x1 + i * dx, y1 + i * dy] == 0) {
				b = true;
			}
			i++;
		}
		if (!b) {
			i = 0;
			while (x1 + i * dx < sx && y1 + i * dy < sy) {
				if (cut) {
					return true;
				} else {
					if (markcells != null) {
						markcells [x1 + i * dx, y1 + i * dy] = true;
					}
					if (markcells != null) {
						markcells [x2 + i * dx, y2 + i * dy] = true;
					}
					i++;
					ret = true;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Snapshot of a cell and the state it had when the entry was made; undo and redo write s back
	/// into c.
	/// </summary>
	private class BackState {
		public Cell c;
		public Cell.State s;
		public BackState(Cell c) {
			this.c = c;
			s = c.state;
		}
	}
}
