/*
 * Makes sure the listed Android permissions are granted before the caller continues. IE_Check
 * starts requestPermission, then yields each frame until isDone turns true. That happens only when
 * onRequestPermissionResult reports success, either at once when nothing is missing or later from
 * the plugin's request callback. If any missing permission needs a rationale, an explanatory
 * warning comes first, and its button starts the real request. A failed request shows a warning
 * whose button quits the app, while the coroutine keeps waiting.
 */
using UnityEngine;
using System.Collections;

using System;

using System.Collections.Generic;

public class addon_android : MonoBehaviour {
	
	private bool isDone = false;

	private string string_prefix = "android.permission.";

	#region Permissions
	private string[] _permissionNames = new string[] {
		"android.permission.READ_PHONE_STATE",
        "android.permission.WRITE_EXTERNAL_STORAGE"
	};

	#endregion

	public IEnumerator IE_Check() {
		this.isDone = false;

		MadPlugin.instance.setPluginDebug(false);

		// Exceptions from the plugin are only logged; isDone then stays false, and the loop below
		// keeps waiting.
		try {
			requestPermission();
		} catch(Exception e) {
			MyDebug.Log(e);
		}

		while (!isDone)
		{
			yield return null;
		}
	}

	public void requestPermission() {
		List<string> requestPermissionNames = checkPermission(_permissionNames);

		// Nothing missing counts as success, which ends IE_Check's wait when it next resumes.
		if (requestPermissionNames.Count <= 0) {
			this.onRequestPermissionResult(true, null);
			return;
		}

		List<string> needDescriptionPermission = getNeedDescriptionPermission(requestPermissionNames);

		// If even one missing permission needs a rationale, the description covers every missing
		// permission, not just that one.
		if (needDescriptionPermission.Count > 0) {
			MyDebug.Log("need description count for permission:  " + needDescriptionPermission.Count);
			this.showPermissionDescription(requestPermissionNames);
		}
		else {
			this.requestPermission(requestPermissionNames);
		}
	}

	//---------------------------- Check Permission -------------------------------
	private List<string> checkPermission(string[] permissionNames) {
		List<string> requestPermissionNames = new List<string>();

		foreach (string permissionName in permissionNames) {
			if (!MadPlugin.instance.checkPermission(permissionName)) {
				requestPermissionNames.Add(permissionName);
			}
		}

		return requestPermissionNames;
	}

	private List<string> getNeedDescriptionPermission(List<string> requestPermissionNames) {
		MyDebug.Log("getNeedDescriptionPermission() ss");

		List<string> result = new List<string>();

		foreach (string requestPermissionName in requestPermissionNames) {
			bool checkResult = MadPlugin.instance.shouldShowRequestPermissionRationale(requestPermissionName);
			if (checkResult) {
				MyDebug.Log("shouldShowRequestPermissionRationale()  " + requestPermissionName + "-" + checkResult);
				result.Add(requestPermissionName);
			}
		}

		MyDebug.Log("getNeedDescriptionPermission() ee result count : " + result.Count);
		return result;
	}

	//--------      within Request Permission    ------------------------------------------------
	private void requestPermission(List<string> requestPermissionNames) {
		string permissionNames = string.Empty;
		if (requestPermissionNames.Count <= 0) return;
		// The plugin takes the names as one comma-separated string, e.g.
		// "android.permission.READ_PHONE_STATE,android.permission.WRITE_EXTERNAL_STORAGE".
		permissionNames = string.Join(",", requestPermissionNames.ToArray());

		MadPlugin.instance.requestPermission(permissionNames, this.onRequestPermissionResult);
	}

	//----------------------    DESCRIPTION    ------------------------------------------
	private void onRequestPermissionResult(bool success, string[] failPermission) {
		if (success) {
			isDone = true;
		} else {
			this.showGameNotiQuit();
		}
	}

	private void showPermissionDescription(List<string> needPermission) {
		int count = needPermission.Count;		
		if (count > 0) {
			string[] nArray = new string[count];
			for (int i = 0; i < count; i++) {
				// For example, android.permission.READ_PHONE_STATE gives the key
				// warning_android_READ_PHONE_STATE; appending to the null array slot yields just
				// the looked-up text.
				string nKey = needPermission[i].Replace(this.string_prefix, string.Empty);
				nArray[i] += stringFormat.get_language("warning_android_" + nKey);
			}
			string message = string.Join("\n", nArray);
			// The warning's button runs the actual request with the same list, so the system
			// prompt appears only after the player moves past the explanation.
			ui.ins.warning.Add("warning_android_info",  "next", string.Empty, 
				() => requestPermission(needPermission)
			, message);
		} else {
			ui.ins.warning.Add("warning_android_info_none",  "next", string.Empty, 
				() => requestPermission(needPermission)
			);
		}
	}

	private void showGameNotiQuit() {
		ui.ins.warning.Add("warning_android_quit",  "quit", string.Empty, 
			() => Application.Quit()
		);
	}
}
