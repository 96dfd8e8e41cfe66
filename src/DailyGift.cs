/*
 * Runs the daily gift grid: once the cooldown stored in Prefs has passed, the player may change
 * one cell of the game grid and validate it. Cell clicks arrive through the game's onCellClicked
 * event, which is subscribed between OnEnable and OnDisable, and only the last clicked cell is
 * kept. Validate checks that cell against its solution, starts a new cooldown, saves the grid text
 * to Prefs and plays sounds, rewards and achievements. fixStatus then shows the UI for the open,
 * closed or failed state. Replay clears the cooldown, through a rewarded video if the cooldown is
 * still running.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class DailyGift:MonoBehaviour  {
    public game g;
    public AdvancedButton validateButton;
    public GameObject novalidateButton;
    Cell lastCell;
    public Text status;
    public Levels levels;
    public GameObject[] activateOnOk;
    public GameObject[] activateOnNok;
    public GameObject[] activateOnNok_badjob;
    public GameObject[] need_video;
    public RefAudioClip sfx_ok;
    public RefAudioClip sfx_nok;
    /// <summary>
    /// Set by a wrong answer and cleared on enable or replay; it picks which closed-state objects
    /// fixStatus shows.
    /// </summary>
    bool badjob;
    public TranslatedString resolve_cell;
    [achievment]
    public string achievment_fill_one;
    [achievment]
    public string achievment_fill_multi;
    public TranslatedString good_answer;
    public TranslatedString bad_answer;

    public void replay2() {
        // Moving the next time one hour into the past makes error_daily_time true, so the reloaded
        // grid opens unlocked. Disabling before the load and enabling after keeps the click
        // handler subscribed only once.
        Prefs.instance.time_gift_grid.val = DateTime.Now.AddHours(-3);
        Prefs.instance.time_gift_grid_next.val= DateTime.Now.AddHours(-1);
        OnDisable();
        levels.loadTodayGame();
        OnEnable();
    }

    public void replay() {
        badjob = false;
        // When the cooldown is already over, no video is asked for.
        if (error_daily_time)
            replay2();
        else
            videoproxy.instance.show(delegate {
                replay2();
            });
    }

    bool error_daily_time {
        get {
            // True once the cooldown has ended, which means a guess is allowed now.
            return Prefs.instance.time_gift_grid_next.val < DateTime.Now;
        }
    }

    void fixStatus() {
        bool ok = error_daily_time;
        g.locked = !ok;


        foreach (GameObject go in activateOnOk)
            go.SetActive(ok);
        foreach (GameObject go in activateOnNok)
            go.SetActive(!ok && !badjob);
        foreach (GameObject go in activateOnNok_badjob)
            go.SetActive(!ok && badjob);
        if (!VideoReward.Instance.IsReady())
            foreach (GameObject go in need_video)
                go.SetActive(false);

        // The real button and its placeholder are exclusive: the placeholder shows until a cell
        // holds a guess, and neither shows while the grid is closed.
        novalidateButton.SetActive(!validateButton.interactable && ok);
        validateButton.gameObject.SetActive(validateButton.interactable && ok);
    }

    void OnEnable() {
        badjob = false;
        fixStatus();

        g.onCellClicked += clickedCell;
        validateButton.interactable = false;
        lastCell = null;
        if (g.won)
            Prefs.instance.dayLevelSaved.val = string.Empty;
        status.text = resolve_cell.str;
    }

    void OnDisable() {
        g.onCellClicked -= clickedCell;
    }

    /// <summary>
    /// Only one cell may be guessed at a time: a previously clicked other cell is reset to Unknown
    /// before the new one is taken.
    /// </summary>
    void clickedCell(Cell cell,Cell.State before,Cell.State after) {
        // A different earlier cell loses its guess, so at most one guessed cell reaches Validate.
        if (lastCell != null && lastCell != cell) {
            lastCell.state = Cell.State.Unknown;
        }
        lastCell = cell;
        validateButton.interactable = (after != Cell.State.Unknown);
        novalidateButton.SetActive(!validateButton.interactable);
        validateButton.gameObject.SetActive(validateButton.interactable);
    }

    
    public void Validate() {
        // Expects a cell to have been clicked since the last enable; a cell set back to Unknown
        // changes nothing but the status display.
        if (lastCell.state != Cell.State.Unknown) {
            bool savedokay = Prefs.instance.error_daily.val;
            Prefs.instance.time_gift_grid.val = DateTime.Now;
            Prefs.instance.time_gift_grid_next.val = DateTime.Now.AddMinutes(Prefs.nminuts_gift_grid);
            g.locked = true;
            bool ok = (lastCell.state == lastCell.solution);
            // The cell is forced to its solution either way, so the saved grid shows the answer.
            lastCell.state = lastCell.solution;
            status.text = ok ? good_answer.str : bad_answer.str;
            string line = g.level.solution;
            List<string> L = g.level.lines;
            // Each row string gets the character state of every cell in that row; cells are
            // indexed [column, row].
            for (int i = 0; i < g.sy; ++i)
                for (int j = 0; j < g.sx; ++j)
                    L[i] = withchar(L[i], j, g.cells[j, i].charState);
            // Saved as the rows joined by '|', then '#', then the solution text; a won grid clears
            // it again just below.
            Prefs.instance.dayLevelSaved.val = Levels.LevelData.concat(L, "|") + "#" +line;
            if (g.won) {
                Prefs.instance.dayLevelSaved.val = string.Empty;
                Prefs.instance.error_daily.val = false;
                // The one-try achievement needs this answer right and no earlier wrong answer
                // recorded in error_daily.
                if (ok && !savedokay)
                    PluginScript.Instance.submitAchievement(achievment_fill_multi);// fill in one try a grid
            }
            SoundEventManager.I.Play(ok ? sfx_ok : sfx_nok,0);
            if (ok) {
                Prefs.instance.recompense();
                PluginScript.Instance.submitAchievement(achievment_fill_one);
            } else {
                badjob = true;
                Prefs.instance.error_daily.val = true;
            }
        }
        fixStatus();
    }
    /// <summary>
    /// Replaces one character, e.g. withchar("abc", 1, 'x') gives "axc"; index must lie inside the
    /// string.
    /// </summary>
    string withchar(string s, int index,char c) {
        return s.Substring(0, index) + c + s.Substring(index + 1);
    }
}
