/*
 * A grid cell keeps the player's colour, its solution and its lock, error and hint flags. Setting
 * state, locked or error redraws the cell through show, which picks the background, foreground and
 * mark sprite configs from the game g. A tap through clicked moves the colour from Unknown to
 * White to Black and back to Unknown, calling g.saveBack first and, when sound is true, playing
 * the colour's sound and notifying g. A locked cell plays a sound and shows a bubble instead.
 * LateUpdate redraws whenever g.locked differs from the value the last draw used.
 */
using UnityEngine;

/// <summary>
/// One grid cell: a tap cycles Unknown, White, Black; given and hinted cells are locked.
/// </summary>
public class Cell : MonoBehaviour, ICell {
	/// <summary>
	/// charState prints these values as digits, and sfx_colors is indexed by them; the modulo 3 in
	/// clicked never yields Blocked.
	/// </summary>
	public enum State { Unknown = 0, White = 1, Black = 2, Blocked = 3 }

	public game g;
	public AdvancedButton btn;
	public SpriteConfApply bg, fg, mark;
	public int x { get; set; }
	public int y { get; set; }
	public State solution { get; set; }
	public bool hinted;
	public bool asked;
	State state_;
	/// <summary>
	/// shownLocked is g.locked as of the last show, so LateUpdate can tell when the game's lock has
	/// changed.
	/// </summary>
	bool locked_, error_, shownLocked;

	/// <summary>
	/// Every set redraws, even when the value is unchanged.
	/// </summary>
	public State state {
		get { return state_; }
		set { state_ = value; show (); }
	}
	public bool locked {
		get { return locked_; }
		set { locked_ = value; show (); }
	}
	public bool error {
		get { return error_; }
		set { error_ = value; show (); }
	}

	public char charState {
		get { return state_ == State.Unknown ? ' ' : (char)('0' + (int)state_); }
	}

	void Start() {
		name = x + "," + y;
	}

	public void clicked() {
		clicked (true);
	}

	/// <summary>
	/// sound is false when game.savestate replays saved moves: the move is redone silently.
	/// </summary>
	public void clicked(bool sound) {
		// Blocked cells and a locked game ignore the tap silently.
		if (state_ == State.Blocked || g.locked) {
			return;
		}
		if (locked_) {
			if (sound) {
				SoundEventManager.I.Play (g.sfx_locked);
				// Rows in the upper half use locked_bubble2; with sy 6, rows 0 to 2 do.
				var bubble = y < g.sy / 2 ? g.locked_bubble2 : g.locked_bubble1;
				bubble.gameObject.SetActive (true);
				bubble.resetTime ();
			}
			return;
		}
		var before = state_;
		// For example, Black is 2, and (2 + 1) % 3 is 0, which is Unknown.
		var after = (State)(((int)state_ + 1) % 3);
		// saveBack sees the cell before the assignment changes it.
		g.saveBack (this);
		state = after;
		if (sound) {
			SoundEventManager.I.Play (g.sfx_colors [(int)after]);
			g.toComputeState (true);
			g.callOnCellClicked (this, before, after);
			g.callOnChanged ();
		}
	}

	public void ask() {
		asked = true;
		show ();
	}

	public void noask() {
		asked = false;
		show ();
	}

	void show() {
		// Without g there are no sprite configs to draw from.
		if (!g) {
			return;
		}
		shownLocked = g.locked;
		bool colour = state_ == State.White || state_ == State.Black;
		bool white = state_ == State.White;
		bg.conf = g.locked ? g.spritecell_disabled : (locked_ ? g.spritecell_locked : g.spritecell);
		if (state_ == State.Blocked) {
			fg.conf = g.blocked;
		} else if (!colour) {
			fg.conf = g.u;
		} else if (g.locked && !locked_) {
			fg.conf = white ? g.disabled_s1 : g.disabled_s2;
		} else if (locked_) {
			fg.conf = error_ ? (white ? g.locked_error_s1 : g.locked_error_s2) : (white ? g.locked_s1 : g.locked_s2);
		} else {
			fg.conf = error_ ? (white ? g.error_s1 : g.error_s2) : (white ? g.s1 : g.s2);
		}
		mark.conf = asked ? (colour ? g.askOptionConf : g.askConf) : null;
	}

	void LateUpdate() {
		if (g && shownLocked != g.locked) {
			show ();
		}
	}
}
