/*
 * Drives one day cell of a week view of grids. The cell's position among its sibling cells fixes
 * its date, starting two days before today for the first cell. changeStatus then shows the cell as
 * done with its record time, in progress with its running time, playable, or locked behind a
 * countdown that a rewarded video can skip. While enabled, it redraws whenever the week level or
 * the week dates in Prefs change, and its play and video buttons load that date's week game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.Globalization;


public class GridOfWeek : MonoBehaviour {
    public int index;
    public GameObject status_done;
    public GameObject status_play;
    public GameObject status_wait_pass_video;
    public GameObject status_wait;
    
    public Text wait_pass_video;
    public Text wait;
    public GameObject content;
    public Text date_day;
    public Text date_month;
    public Text date_dayname;
    public AdvancedButton buttonplay;
    public AdvancedButton buttonvideo;
    public Text record_text;
    public GameObject record_time;
    public string debug;
    public TranslatedString availablein;
    DateTime d;
    bool listening;

    void OnEnable() {
        // Siblings are found through the parent, so the order of the cells in the hierarchy
        // decides each date.
        index = new List<GridOfWeek>(this.transform.parent.GetComponentsInChildren<GridOfWeek>()).IndexOf(this);

        d = DateTime.Today;
        DateTimeFormatInfo dateTimeFormat = null;
        // Takes the first culture whose English name starts with the system language name, e.g.
        // French matches a culture named French; a culture that throws is skipped.
        foreach (var culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
        {
            try
            {
                if (culture.EnglishName.ToLower().StartsWith(Application.systemLanguage.ToString().ToLower()))
                {
                    dateTimeFormat = culture.DateTimeFormat;
                    break;
                }
            }
            catch (Exception)
            {
            }
        }
        if (dateTimeFormat == null)
            dateTimeFormat = DateTimeFormatInfo.CurrentInfo;
        // Index 0 is two days ago, index 2 is today, and higher indexes are future days.
        d=d.AddDays(-2);
        d=d.AddDays(index);
        buttonplay.ui = FindObjectOfType<UI>();
        buttonvideo.ui = FindObjectOfType<UI>();
        if (Application.isPlaying) {
            GetComponent<LayoutElement>().ignoreLayout = false;
            changeStatus(d);
            date_day.text = "" + d.Day;
            date_month.text = d.ToString("MMMM", dateTimeFormat);
            date_dayname.text = d.ToString("dddd", dateTimeFormat);
            // While enabled, the status follows the week preferences.
            Prefs.instance.lastlvlWeek.onchange += levelChanged;
            Prefs.instance.grids_week_date.onchange += dateChanged;
            // Button handlers are added once; they use the date of the latest enable.
            if (listening)
                return;
            listening = true;
            buttonplay.onClick.AddListener(delegate {
                Levels.instance.weeksUI.SetActive(false);
                Levels.instance.loadWeekGame(d);
                Levels.instance.gameUI.SetActive(true);
                Levels.instance.gameBarUI.SetActive(true);
            });

            buttonvideo.onClick.AddListener(delegate {
                videoproxy.instance.show(delegate {
                    Levels.instance.weeksUI.SetActive(false);
                    Levels.instance.loadWeekGame(d);
                    Levels.instance.gameUI.SetActive(true);
                    Levels.instance.gameBarUI.SetActive(true);
                });
            });
        }
    }

    void OnDisable() {
        Prefs.instance.lastlvlWeek.onchange -= levelChanged;
        Prefs.instance.grids_week_date.onchange -= dateChanged;
    }

    void levelChanged(int n) {
        changeStatus(d);
    }

    void dateChanged(DateTime date) {
        changeStatus(d);
    }

    void changeStatus(DateTime d) {
        DateTime Today = DateTime.Today;
        // A countdown of the previous status is stopped.
        StopAllCoroutines();
        status_done.SetActive(false);
        status_play.SetActive(false);
        status_wait_pass_video.SetActive(false);
        status_wait.SetActive(false);
        record_time.SetActive(false);
        int lastweek_n = Prefs.instance.lastlvlWeek.val;
        // Slots are per weekday: the day counts as done when that weekday's stored play date is
        // less than seven days before this date.
        if (Prefs.instance.grids_week_date[(int)d.DayOfWeek].AddDays(7).CompareTo(d) > 0) {
            debug = "dejafait " + Prefs.instance.grids_week_date[(int)d.DayOfWeek].ToString();
            status_done.SetActive(true);
            record_time.SetActive(true);
            int tr = Prefs.instance.week_record[(int)d.DayOfWeek];
            // Hours appear only from one hour up: 3725 seconds gives 01:02:05, and 125 gives
            // 02:05.
            record_text.text = ((tr >= 3600) ? (tr / 3600).ToString("D2") + ":" : "") + ((tr / 60) % 60).ToString("D2") + ":" + (tr % 60).ToString("D2");
            record_time.SetActive(true);
        }
        else if (Levels.instance && lastweek_n==Levels.instance.week_level_of_date(d)) {
            debug = "continue " + Levels.instance.week_level_of_date(d);
            record_time.SetActive(true);
            status_play.SetActive(true);

            int t = (int)Prefs.instance.runWeek_time.val ;
            record_text.text = ((t >= 3600) ? (t / 3600).ToString("D2") + ":" : "") + ((t / 60) % 60).ToString("D2") + ":" + (t % 60).ToString("D2");                    
          

        }
        else if (d.CompareTo(Today)<=0||
                 Prefs.instance.grids_week_date_start[(int)d.DayOfWeek].AddDays(7).CompareTo(d)>0
                 ) {
            debug = "aujourd'hui ou avant";
            record_time.SetActive(false);
            status_play.SetActive(true);
        }
        else {
            debug = "forward";
            status_wait_pass_video.SetActive(true);
         
            // Future dates show a countdown.
            StartCoroutine(statusDefile(d));
        } 
        // StartCoroutine runs statusDefile up to its first wait at once, so a future day without a
        // ready video has already switched to the plain wait status here and becomes
        // non-interactable.
        if (status_wait_pass_video.activeSelf || status_play.activeSelf)
            GetComponent<AdvancedButton>().interactable = true;
        else
            GetComponent<AdvancedButton>().interactable = false;
    }

    public void clicked() {
        // Passes a click on the whole cell to whichever action its current status offers.
        if (status_wait_pass_video.activeSelf) {
            buttonvideo.OnClick.Invoke();
        }
        if (status_play.activeSelf) {
            buttonplay.OnClick.Invoke();
        }
    }



    IEnumerator statusDefile(DateTime d

        ) {

        record_time.SetActive(false);
        // Refreshes twice a second and checks video readiness each time, until StopAllCoroutines
        // in a later changeStatus ends it.
        while (true) {
            bool video = VideoReward.Instance.IsReady();
            Text wait = (video) ? this.wait_pass_video : this.wait;
            wait.gameObject.SetActive(true);
            status_wait.SetActive(!video);
            status_wait_pass_video.SetActive(video);
            DateTime Now = DateTime.Now;
            // d is midnight of that date, so the hours can exceed 24, e.g. 30:05:10 at 17:54:50
            // two days before.
            wait.text = ((int)(d - Now).TotalHours).ToString("D2") + ":" + (d - Now).Minutes.ToString("D2") + ":" + (d - Now).Seconds.ToString("D2") ;
            yield return new WaitForSeconds(0.5f);
        }
    }
    

}
