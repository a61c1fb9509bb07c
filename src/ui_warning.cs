/*
 * Shows warning dialogs one at a time, first in first out. Add formats the localized text at once
 * and displays it only when nothing is on screen. Next takes the following dialog, or clears
 * current when the queue is empty. OK advances before running the action, so a warning that the
 * action adds waits behind queued ones, or shows at once if none remain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ui_warning : MonoBehaviour {
    private class dialog {
        public string text;
        public string ok;
        public string cancel;
        public Action action;
    }
    private Queue<dialog> queue = new Queue<dialog>();
    private dialog current;

    public void Add(string key, string ok, string cancel, Action action, params object[] args) {
        queue.Enqueue(new dialog { text = string.Format(stringFormat.get_language(key), args), ok = ok, cancel = cancel, action = action });
        if (current == null) Next();
    }

    public void Add(string key, string ok, Action action, params object[] args) {
        // An empty cancel means an OK-only dialog, whose Cancel clicks are ignored.
        Add(key, ok, string.Empty, action, args);
    }

    private void Next() {
        current = queue.Count > 0 ? queue.Dequeue() : null;
        if (current == null) return;
        string buttons = "[" + stringFormat.get_language(current.ok) + "]";
        if (!string.IsNullOrEmpty(current.cancel)) buttons += " [" + stringFormat.get_language(current.cancel) + "]";
        Debug.Log("[warning] " + current.text + " " + buttons);
    }

    public void OnClick_Ok() {
        if (current == null) return;
        Action action = current.action;
        Next();
        if (action != null) action();
    }

    public void OnClick_Cancel() {
        if (current == null || string.IsNullOrEmpty(current.cancel)) return;
        Next();
    }
}
