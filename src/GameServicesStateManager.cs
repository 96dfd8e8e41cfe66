/*
 * Reflects the game-services sign-in state in the UI by swapping tile sprite configurations and
 * showing either the signed-in or the signed-out button group. It reads the state once at Start,
 * then follows sign-in success, failure and cancel events until it is destroyed.
 */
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

    System.Action signedOut, signedIn;

    /// <summary>
    /// Initial state comes from the current sign-in; later sign-in events update it until this is
    /// destroyed.
    /// </summary>
    void Start() {
        set_state(AndroidPlugin.GameServices.isSignedIn());
        // Kept in fields so that OnDestroy can remove the same delegate instances it added.
        signedOut = delegate { set_state(false); };
        signedIn = delegate { set_state(true); };
        CollectionEventManager.eventGameServices_onSignInFailed += signedOut;
        CollectionEventManager.eventGameServices_onSignInCanceled += signedOut;
        CollectionEventManager.eventGameServices_onSignInSucceeded += signedIn;
    }

    void OnDestroy() {
        CollectionEventManager.eventGameServices_onSignInFailed -= signedOut;
        CollectionEventManager.eventGameServices_onSignInCanceled -= signedOut;
        CollectionEventManager.eventGameServices_onSignInSucceeded -= signedIn;
    }

    void set_state(bool b) {
        tuileBG.conf = (b ? tuileBG_On : tuileBG_Off);
        tuileFG.conf = (b ? tuileFG_On : tuileFG_Off);
        foreach (GameObject go in OKbtns)
            go.SetActive(b);
        foreach (GameObject go in NOKbtns)
            go.SetActive(!b);
    }
}
