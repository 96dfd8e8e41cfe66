using UnityEngine;

public class GameServicesStateManager : MonoBehaviour {
    public SpriteConfApply tuileBG;
    public SpriteConfApply tuileFG;
    public SpriteConf tuileBG_On;
    public SpriteConf tuileFG_On;
    public SpriteConf tuileBG_Off;
    public SpriteConf tuileFG_Off;
    public SpriteConf tuileBG_iOS;
    public SpriteConf tuileFG_iOS;
    public GameObject[] OKbtns;
    public GameObject[] NOKbtns;
    public GameObject[] iOSbtns;
    public AdvancedButton btn_ongamecenter;
    public bool editor_test_signedin;

    /// <summary>
    /// Initial state comes from the current sign-in; later sign-in events update it. These handlers
    /// are never removed.
    /// </summary>
    void Start() {
        set_state(AndroidPlugin.GameServices.isSignedIn());
        CollectionEventManager.eventGameServices_onSignInFailed += delegate { set_state(false); };
        CollectionEventManager.eventGameServices_onSignInCanceled += delegate { set_state(false); };
        CollectionEventManager.eventGameServices_onSignInSucceeded += delegate { set_state(true); };
    }

    /// <summary>
    /// Swaps tile sprites and toggles the signed-in and signed-out button sets.
    /// </summary>
    void set_state(bool b) {
        tuileBG.conf = (b ? tuileBG_On : tuileBG_Off);
        tuileFG.conf = (b ? tuileFG_On : tuileFG_Off);
        foreach (GameObject go in OKbtns)
            go.SetActive(b);
        foreach (GameObject go in NOKbtns)
            go.SetActive(!b);
    }
}
