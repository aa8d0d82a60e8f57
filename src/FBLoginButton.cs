/*
 * Holds the login and logout button objects and hides each one that is set on Start; the enable,
 * disable and `fbChange` handlers have empty bodies.
 */
using UnityEngine;
using Prime31;

public class FBLoginButton : MonoBehaviour {

    public GameObject loginButton;
    public GameObject logoutButton;

	// Use this for initialization
	void Start () {
        if (loginButton != null) {
            loginButton.SetActive(false);
        }
        if (logoutButton != null) {
            logoutButton.SetActive(false);
        }
    }
	
	void OnEnable() {
	}

    void OnDisable() {
    }

    void fbChange() {
    }
}
