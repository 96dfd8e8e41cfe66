/*
 * Shows a reward popup with an icon picked by index and a quantity, or with a stock-full message.
 * The popup is visible for two seconds, then hidden for a one-second gap. Requests made while a
 * popup is running are chained into Cont and played one after another once it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class FishScroll : MonoBehaviour {
    public static FishScroll Instance {
        get {
            // Unity's null check also treats a destroyed instance as missing, so a new one is
            // looked up.
            if (!instance)
                instance = FindObjectOfType<FishScroll>();
            return instance;
        }
    }
    static FishScroll instance;
    public Image[] icons;
    public Text quantity;
    public Text legend;
    public GameObject pan;
    Action Cont;
    bool inie;
    public TranslatedString days;
    public TranslatedString hours;
    public TranslatedString you_earn;
    public TranslatedString stock_full;

    public void ShowHint(int quantity) {
        Show(0,"x"+ quantity);
    }
    

    public void ShowSolution(int quantity) {
        Show(1,"x" +quantity);
    }

    public void ShowShowMistakes(int quantity) {
        Show(2, getTimeString(quantity) );
    }

    public string getTimeString(int errors) {
        // Whole multiples of a day from 48 upward read as days, e.g. 72 gives 3; anything else, 24
        // included, stays in hours.
        if (errors >= 48 && (errors % 24) == 0)
            return days.str.Replace("%1$d", string.Empty + errors/24f).ToUpper();
        else
            return hours.str.Replace("%1$d",string.Empty+ errors).ToUpper();
    }

    public void Show(int indice,string quantity) {
        // Each queued call wraps the earlier chain, so queued popups run in request order.
        if (inie) {
            if (Cont == null)
                Cont = delegate {
                    Show(indice,quantity);
                };
            else {
                Action old = Cont;
                Cont = delegate {
                    old();
                    Show(indice, quantity);
                };
            }
        } else {
            legend.text = you_earn.str.ToUpper();
            for (int k=0;k<icons.Length;++k)
                icons[k].gameObject.SetActive(k == indice);
            this.quantity.text = quantity;
            StartCoroutine(showHide());
        }
    }

    public void ShowFull() {
        if (inie) {
            if (Cont == null)
                Cont = delegate {
                    ShowFull( );
                };
            else {
                Action old = Cont;
                Cont = delegate {
                    old();
                    ShowFull();
                };
            }
        } else {
            legend.text = stock_full.str.ToUpper();
            for (int k = 0; k < icons.Length; ++k)
                icons[k].gameObject.SetActive(false);
            quantity.text = string.Empty;
            StartCoroutine(showHide());
        }
    }

    IEnumerator showHide() {
        inie = true;
        pan.SetActive(true);
        yield return new WaitForSeconds(2f);
        pan.SetActive(false);
        yield return new WaitForSeconds(1);
        Action A = Cont;
        Cont = null;
        inie = false;
        // Cont and inie are reset before the chain runs. The first replayed Show starts a new
        // coroutine, which sets inie again at once, so the remaining calls queue behind it and do
        // not overlap.
        if (A != null)
            A();
    }



}
