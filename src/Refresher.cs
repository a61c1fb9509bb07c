using System;
using UnityEngine.Events;

public static class Refresher {
    // The screens listen to it.
    public static event Action onRefresh;
    // Invoked at start and after a cloud load.
    public static UnityEvent Initiate = new UnityEvent();

    public static void UI() {
        if (onRefresh != null) onRefresh();
    }
}
