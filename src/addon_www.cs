/*
 * Reports a connection unless Unity says the internet is not reachable.
 */
using UnityEngine;

public class addon_www : MonoBehaviour {
    public bool isConnected {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }
}
