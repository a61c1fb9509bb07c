using UnityEngine;

public class ui_loading : MonoBehaviour {
    // Requests in flight.
    public int num_loadRequest;
}
