/*
 * Wraps an AdvancedButton so each click spends one unit of a persisted counter before running the
 * after event. At zero it offers a rewarded video, or the shop if none is ready, and the icon and
 * count text follow. In edit mode it only captures the button's configured OnClick into after.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class counterButton : MonoBehaviour
{
    public AdvancedButton advb;
    public Button.ButtonClickedEvent after;

    public SpriteConf icn_video;
    public SpriteConf icn_shop;
    public SpriteConf bg_conf;

    public SpriteConfApply spa;
    public SpriteConfApply spa_bg;
    public Text txt_count;
    public ScriptFieldPlayerPreferenceTransaction compteur;

    public int increment = 0;

    void Awake()
    {
        spa_bg = GetComponent<SpriteConfApply>();
        if (spa_bg.conf != null)
            bg_conf = spa_bg.conf;
        
        if (Application.isPlaying)
        {
            Debug.Log("removing listeners");
            // Replaces the button's listeners with clicked, whose branches call the saved after
            // event themselves.
            advb.OnClick = new Button.ButtonClickedEvent();
            advb.onClick.AddListener(clicked);

            compteur.f.onchange += changed;
            // Also refreshes when countGoodJob changes, since that decides whether the counter
            // shows at all.
            Prefs.instance.countGoodJob.onchange += (x) => changed(compteur.f.val);

            changed(compteur.f.val);
        }
        else
            after = advb.OnClick;
    }

    void OnEnable()
    {
        if (!Application.isPlaying)
            after = advb.OnClick;
        else
            reloadme();
    }

    void reloadme()
    {
        changed(compteur.f.val);
    }

    void changed(int count)
    {
        // Unsubscribing first keeps at most one reloadme handler registered; only the shop branch
        // adds it back.
        videoproxy.instance.onVideoStateChanged -= reloadme;
        txt_count.text = "" + count;
        // Until countGoodJob exceeds 1, the button is plain, with no count, icon or background.
        if (Prefs.instance.countGoodJob.val <= 1)
        {
            txt_count.enabled = false;
            spa.conf = null;
            spa_bg.conf = null;
        }
        else if (count == 0)
        {
            if (VideoReward.Instance.IsReady())
            {
                spa.conf = icn_video;
                txt_count.enabled = false;
                spa_bg.conf = bg_conf;
            }
            else if (AndroidPlugin.Core.IsAmazon())
            {
                spa.conf = null;
                txt_count.enabled = true;
                spa_bg.conf = bg_conf;
            }
            else
            {
                videoproxy.instance.onVideoStateChanged += reloadme;
                spa.conf = icn_shop;
                txt_count.enabled = false;
                spa_bg.conf = bg_conf;
            }
        }
        else
        {
            spa.conf = null;
            txt_count.enabled = true;
            spa_bg.conf = bg_conf;
        }
    }

    void clicked()
    {
        if (Prefs.instance.countGoodJob.val <= 1)
        {
            after.Invoke();
            return;
        }
            
        if (compteur.f.val == 0)
        {
            if (VideoReward.Instance.IsReady())
            {
                videoproxy.instance.show(() =>
                {
                    if (increment != 0)
                        compteur.f.val += increment;
                    else
                        after.Invoke();
                });
            }
            else if (!AndroidPlugin.Core.IsAmazon())
                videoproxy.instance.showShop();
        }
        else
        {
            compteur.f.val--;
            after.Invoke();
        }
    }
}
