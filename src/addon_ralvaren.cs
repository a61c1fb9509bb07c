/*
 * Talks to the game's backend for cloud save and load, coupons, mail rewards, ban checks and
 * notices. Post AES-encrypts a JSON body and sends it as a form string, while Get fetches a plain
 * URL. Both store the caller's callback in request_dict under the id the HTTPS object returns;
 * Result or Result_Notice removes it and invokes it once with the status code and text. Only
 * successful Post replies are decrypted. Update polls bans, mail and notices while signed in, and
 * the shared json field holds whichever request body was built last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

using SimpleJSON_Ex;

public class addon_ralvaren : MonoBehaviour {

	private const string ralvaren_url = "https://pf.backend.example";
	private const int ivSize = 32;

	public const string serviceName = "girlAdrift";		//서버로 보낸 data임을 구분하기 위한 상품별 구분 코드
	public const string ralvarenKey = "SERVICE_KEY_PLACEHOLDER";
    public const string SAVEKEY = "SAVE_KEY_PLACEHOLDER";
	private JSONNode json;
	private JSONNode json_res;
	private IEnumerator cor;
	/// <summary>
	/// Maps request ids to pending callbacks; each entry is removed before its callback runs, so a
	/// callback runs at most once.
	/// </summary>
	private Dictionary<int, Action<int, string>> request_dict = new Dictionary<int, Action<int, string>> ();
    [System.NonSerialized]
    public addon_ralvaren_notice notice = new addon_ralvaren_notice();

    private string Notice_URL = "https://notice.backend.example/serviceNotice/girlAdrift.json";

    private const float COOLTIME = 1200f; // 20분
    /// <summary>
    /// Counts down to the next ban, mail and notice poll; Refresh_Init sets it to 0, so polling
    /// resumes on the next eligible frame.
    /// </summary>
    private float cooltime_now;

    public void Post(int id, string funcName, string jsonStr, Action<int, string> action) {
		string encodingData = MadUtil.MadCrypt.AESEncrypt256(jsonStr, ralvarenKey, ivSize);
		string ralvaren_header = "serviceName=" + serviceName;
		string header  = "&function=" + funcName;
		string body = "&data=" + encodingData;
		// The length field carries the character count of the plain JSON, not of the encrypted
		// text.
		string length = "&length=" + jsonStr.Length;

		// Produces a form string shaped like
		// serviceName=...&function=userDataBackup&data=...&length=123.
		string fullHeader = ralvaren_header + header + body + length;

		Mad.MadHttpsObject wsObject = Mad.MadHttpsObject.Instance;
		// The id returned by the HTTPS object keys the callback, so Result can find it when the
		// reply arrives.
		int _id = wsObject.post(ralvaren_url, fullHeader, Result);
		request_dict[_id] = action;

		MyDebug.Log(string.Format("Posting id {0} for Action - {1}", _id, action.Method.Name));

	}

	public void Get(string url, Action<int, string> action) {
		Mad.MadHttpsObject wsObject = Mad.MadHttpsObject.Instance;

		// Replies to Get go to Result_Notice, which passes the text through without decryption.
		int _id = wsObject.get(url, Result_Notice);
		request_dict[_id] = action;

		MyDebug.Log(string.Format("Posting id {0} for Action - {1}", _id, action.Method.Name));
	}

	public void Result(int id, int responseStatusCode, string resJson)
	{
		// Unknown or already handled ids are ignored.
		if(!request_dict.ContainsKey(id))
			return;

		Action<int, string> act = request_dict[id];
		request_dict.Remove(id);

		if (resJson != null && resJson.Length > 0) 
		{
			string result = resJson;
			// Only a 200 reply is decrypted with the service key. Any other status passes the raw
			// text to the callback after logging it, and an empty or null reply reaches the
			// callback unchanged.
			if (responseStatusCode == (int)System.Net.HttpStatusCode.OK) {

				result = MadUtil.MadCrypt.AESDecrypt256(resJson, ralvarenKey, ivSize);

				if(act != null)
					act(responseStatusCode, result);
			}
			else {
				MyDebug.Log("Wrong Response Status Code Error : " + responseStatusCode);
				if(act != null)
					act(responseStatusCode, result);
			}						
			act = null;
		} 
		else if (act != null)
			act(responseStatusCode, resJson);
	}

	public void Result_Notice(int id, int responseStatusCode, string resJson) {
		if (!request_dict.ContainsKey(id))
			return;

		Action<int, string> act = request_dict[id];
		request_dict.Remove(id);

		if (resJson != null && resJson.Length > 0) {
			if (act != null)
				act(responseStatusCode, resJson);
			act = null;
		}
		else {
			/* 응답값이 없으면 */
			MyDebug.Log("Result() response fail 1");
			if (act != null)
				act(responseStatusCode, resJson);
		}
    }




	public void Cloud_Save_Warn () {

        // Checks run in order, each with its own alert: tester mode, then sign-in (which also
        // starts signing in), then a base rank of at least miracle; only then is the player asked
        // to confirm.
        if (Main.ins.BuildOptions.TesterMod) {
            ui.ins.alert.alert("alert_unavaliable_in_tester_mode", true);
            return;
        }

        if (!addon.ins.social.isConnected) {
            ui.ins.alert.alert("alert_addon_gpgs_needConnect", true);
            addon.ins.social.SignIn();
            return;
        }
        if (player.ins.character.base_rank < rank_rule.elem.rank.miracle) {
            ui.ins.alert.alert("alert_ralvaren_needRank", true);
            return;
        }
        ui.ins.warning.Add("warning_ralvaren_save", "continue", "cancel",
        () => {
            // A confirmed save shows alerts for its result and shows an interstitial after
            // success.
            Cloud_Save(true, true);
        }
        );

    }

    /// <summary>
    /// Silent variant for automatic saves: it needs the autosave setting plus the same mode,
    /// sign-in and rank conditions, and it never alerts.
    /// </summary>
    public void Cloud_Save_Auto() {
        if (!addon.ins.setting.autosave)
            return;
        if (Main.ins.BuildOptions.TesterMod)
            return;
        if (!addon.ins.social.isConnected)
            return;
        if (player.ins.character.base_rank < rank_rule.elem.rank.miracle)
            return;
        Cloud_Save(false, false);
    }

	public void Cloud_Save(bool alert, bool show_interstitial_after_save = false) {

        if (Main.ins.BuildOptions.TesterMod) {
            ui.ins.alert.alert("alert_unavaliable_in_tester_mode", true);
            return;
        }

        if (!addon.ins.social.isConnected) {
            if(alert)
                ui.ins.alert.alert("alert_addon_gpgs_needConnect", true);
            addon.ins.social.SignIn();
		    return;
	    }

        // Passes when a gpgs_id is stored, or when Check_GPGS_id accepts the signed-in account id;
        // the request then sends player.ins.setting.gpgs_id as uid.
        if (string.IsNullOrEmpty(player.ins.setting.gpgs_id) && !player.ins.setting.Check_GPGS_id(addon.ins.social.id)) {
            if (alert)
                ui.ins.alert.alert("alert_addon_gpgs_need_rank", true);
            return;
        }
        if (player.ins.character.base_rank < rank_rule.elem.rank.miracle) {
            if (alert)
                ui.ins.alert.alert("alert_addon_gpgs_need_rank", true);
            return;
        }

        MyDebug.Log("RALVAREN_SAVE:START");
		// Saves locally before player.ins.json is copied into the request as data.
		player.ins.Save();

		json = new JSONClass();
		json ["uid"] = player.ins.setting.gpgs_id.ToString();
		json ["data"] = player.ins.json;

		Action<int, string> Act = (response_status_code, www_data) => {

            // A 200 reply with a body is parsed, and its success flag picks the success or fail
            // alert; alerts appear only when alert is true.
            if (response_status_code == (int)System.Net.HttpStatusCode.OK && !String.IsNullOrEmpty(www_data)) {
                json_res = JSONNode.Parse(www_data);
                if (json_res["success"].AsBool) {
                    if(alert)
                        ui.ins.alert.alert("alert_ralvaren_save_success", true);
                    if (show_interstitial_after_save)
                        addon.ins.admob_interstitial.ShowInterstitial();
                }
                else if (alert)
                    ui.ins.alert.alert("alert_ralvaren_save_fail", true);
            }
			else {
                if (alert)
                    ui.ins.alert.alert("alert_ralvaren_save_fail", true);
            }

            // This matches the increment before Post on every reply path, so the loading counter
            // returns to its earlier value once the reply arrives.
            ui.ins.loading.num_loadRequest--;

        };
        ui.ins.loading.num_loadRequest++;
        Post (0, "userDataBackup", json.ToString(), Act);
	}

	public void Cloud_Load_Warn(string user_id_to_load) {
        if (!addon.ins.social.isConnected) {
            ui.ins.alert.alert("alert_addon_gpgs_needConnect", true);
            addon.ins.social.SignIn();
            return;
        }
        Cloud_Load(user_id_to_load);
    }

    public void Cloud_Load(string user_id_to_load) {

        if (!addon.ins.social.isConnected) {
            ui.ins.alert.alert("alert_addon_gpgs_needConnect", true);
            addon.ins.social.SignIn();
            return;
        }

        json = new JSONClass();
		json ["uid"] = user_id_to_load;

		Action<int, string> Act = (response_status_code, www_data) => {

            if (response_status_code == (int)System.Net.HttpStatusCode.OK && !String.IsNullOrEmpty(www_data)) {

                json_res = JSONNode.Parse(www_data);

                if (json_res["success"].AsBool) {
                    // detail is first tried as plain JSON. If that parse gives null, the
                    // Base64-decoded value is AES-decrypted with SAVEKEY, then with the service
                    // key, and the first text that parses is kept.
                    string data_load = json_res["detail"].ToString();
                    JSONNode save = JSONNode.Parse(data_load);

                    //SAVE KEY 로 컨버팅
                    if(save == null) {
                        data_load = MadUtil.MadCrypt.AESDecrypt256(MadUtil.MadCrypt.Base64Decoding(json_res["detail"].Value), SAVEKEY, ivSize);
                        save = JSONNode.Parse(data_load);
                        MyDebug.Log("SAVE KEY");
                    }

                    //서비스 KEY로 컨버팅
                    if (save == null) {
                        data_load = MadUtil.MadCrypt.AESDecrypt256(MadUtil.MadCrypt.Base64Decoding(json_res["detail"].Value), ralvarenKey, ivSize);
                        save = JSONNode.Parse(data_load);
                        MyDebug.Log("RALVAREN KEY");
                    }

                    if (save == null) {
                        ui.ins.alert.alert("alert_ralvaren_load_fail", true);
                        MyDebug.Log("fail");
                    }
                    else if (save["version"].AsFloat > Main.ins.BuildOptions.Version) {
                        ui.ins.alert.alert("alert_ralvaren_load_version", true, save["version"].AsFloat, Main.ins.BuildOptions.Version);
                    }
                    else {
                        // The player sees the save time, and loading happens only on confirm,
                        // using whichever text parsed.
                        ui.ins.warning.Add("warning_ralvaren_load", "continue", "cancel",
                        () => player.ins.LoadCloud(data_load),
                        save["savetime"].Value
                        );

                    }
                }
				else {
                    ui.ins.alert.alert("alert_ralvaren_load_fail", true);
                    MyDebug.Log("fail");
                }
            }
			else {
                ui.ins.alert.alert("alert_ralvaren_load_fail", true);
                MyDebug.Log("No Data");
            }

            ui.ins.loading.num_loadRequest--;

        };
        ui.ins.loading.num_loadRequest++;
		Post (0, "userDataRestore", json.ToString(), Act);
		
	}

	public void Coupon_Request (string coupon, bool alert) {

        if (Main.ins.BuildOptions.TesterMod) {
            ui.ins.alert.alert("alert_unavaliable_in_tester_mode", true);
            return;
        }

        if (!addon.ins.social.isConnected) {
            if(alert)
                ui.ins.alert.alert("alert_addon_gpgs_needConnect", true);
            addon.ins.social.SignIn();
		    return;
	    }

		// Same id rule as Cloud_Save, but with its own wrong-id alert.
		if(string.IsNullOrEmpty(player.ins.setting.gpgs_id) && !player.ins.setting.Check_GPGS_id(addon.ins.social.id)) {
			if (alert)
				ui.ins.alert.alert("alert_addon_gpgs_wrongId", true);
			return;
		}

		json = new JSONClass();
		json ["coupon"] = coupon;
		json ["userId"] = player.ins.setting.gpgs_id.ToString();

		Action<int, string> Act = (response_status_code, www_data) => {

            if (response_status_code == (int)System.Net.HttpStatusCode.OK && !String.IsNullOrEmpty(www_data)) {

                JSONNode result = JSONNode.Parse(www_data);
                
                // On success the listed items are granted. Otherwise the alert key is built from
                // the detail code, e.g. detail 3 gives ralvaren_coupon_detail_3. A non-200 or
                // empty reply shows nothing but still releases the loading counter.
                if (result["success"].AsBool) {
                    List<CurNumPair> pairs = new List<CurNumPair>();

                    // Only item keys found in the currency dictionary are granted; e.g. items
                    // {a:100, b:5} with only a registered add one pair of 100.
                    IEnumerable<string> keys = result["item"].Keys;
                    foreach (string key in keys)
                    {
                        if (data.ins.currency.dic.ContainsKey(key))
						{
                            pairs.Add(
                                new CurNumPair(
                                    data.ins.currency.Get_Dic(key),
                                    result["item"][key].AsInt
                                    )
                                );
						}
                    }
                    if (pairs.Count > 0)
                        player.ins.currency.Adds(pairs, Vector3.zero);                    

					// After a redeemed coupon, the player is asked to confirm a cloud save.
					addon.ins.ralvaren.Cloud_Save_Warn ();
                    
                }
                
				else if(alert)
					ui.ins.alert.alert (string.Format ("ralvaren_coupon_detail_{0}", result["detail"].AsInt), true);
			}

            ui.ins.loading.num_loadRequest--;

        };
        ui.ins.loading.num_loadRequest++;
        Post (0, "confirmCoupon", json.ToString(), Act);

    }

	public void Mail_Request () {

		// Needs only a usable gpgs_id, not a live sign-in check; Update checks the connection
		// before calling.
		if(string.IsNullOrEmpty(player.ins.setting.gpgs_id) && !player.ins.setting.Check_GPGS_id(addon.ins.social.id))
		{
			MyDebug.Log("Ralvaren_Mail : NO Social ID");
			return;
		}

		json = new JSONClass();
		json ["userId"] = player.ins.setting.gpgs_id.ToString();		
		Action<int, string> getAct = (response_status_code, www_data) => {
            if (response_status_code != (int)System.Net.HttpStatusCode.OK || String.IsNullOrEmpty(www_data)) {
                MyDebug.Log("error:" + www_data + ((System.Net.HttpStatusCode)response_status_code).ToString());
                return;
            }

            JSONNode result_getMail = JSONNode.Parse(www_data);
            if (result_getMail == null) {
                MyDebug.Log("error");
                return;
            }
            Action action_reward = null;
            // Mail works in two steps: ids from getMailList are collected and their rewards
            // queued, and the queue runs only after confirmMail succeeds.
            JSONNode mailIDs = new JSONArray();
            int resultCnt = result_getMail["result"].Count;
            for (int i = 0; i < resultCnt; i++) {
                mailIDs.Add(result_getMail["result"][i]["mailId"].Value);
                List<string> keys = result_getMail["result"][i]["item"].Keys.ToList();
                foreach (string key in keys)
                {
                    MyDebug.Log(key);
                    if (data.ins.currency.dic.ContainsKey(key))
					{
                        // pair and message are declared inside the loop, so each queued delegate
                        // keeps its own values rather than the last iteration's.
                        CurNumPair pair = new CurNumPair(data.ins.currency.Get_Dic(key), result_getMail["result"][i]["item"][key].AsInt);
                        string message = result_getMail["result"][i]["message"].Value;
                        MyDebug.Log(message);
                        action_reward += delegate { player.ins.mail.Add(pair, message); };
                    }
                }
            }

            // With no mails, no confirm request is sent.
            if (mailIDs.Count <= 0)
                return;
            
            // Overwrites the shared json field with the confirm body: every collected mailId plus
            // isDel set to true.
            json = new JSONClass();
            json["mailId"] = mailIDs;
            json["isDel"].AsBool = true;
            MyDebug.Log(json.ToString());

            Action<int, string> confirmAct = (_response_status_code, www_data_) => {
                if (_response_status_code != (int)System.Net.HttpStatusCode.OK || String.IsNullOrEmpty(www_data_)) {
                    MyDebug.Log("error");
                    return;
                }
                JSONNode result_confirmMail = JSONNode.Parse(www_data_);

                if (!result_confirmMail["success"].AsBool) {
                    MyDebug.Log("error");
                    return;
                }

                // Rewards reach the in-game mailbox only after the server accepts the confirm,
                // followed by the cloud save prompt.
                if (action_reward != null)
                    action_reward();
                addon.ins.ralvaren.Cloud_Save_Warn ();
            };

            Post(0, "confirmMail", json.ToString(), confirmAct);
		};
		Post (0, "getMailList", json.ToString(), getAct);
	}

    public void Ban_Request() {
        if (!addon.ins.social.isConnected)
            return;

        json = new JSONClass();
        // Sends the signed-in social id rather than gpgs_id.
        json["userId"] = addon.ins.social.id;

        Action<int, string> Act = (response_status_code, www_data) => {

            if (response_status_code == (int)System.Net.HttpStatusCode.OK && !String.IsNullOrEmpty(www_data)) {

                JSONNode result = JSONNode.Parse(www_data);

                if (result["success"].AsBool) {

                    // A successful reply whose info is 0 shows a warning with a quit button and
                    // the social id; any other reply does nothing.
                    if (result["info"].AsInt == 0) {

                        ui.ins.warning.Add("warning_ralvaren_ban", "quit",
                            () => Application.Quit(),
                            addon.ins.social.id
                            );
                    }
                }
            }
            
        };
        Post(0, "getBannedUser", json.ToString(), Act);

    }

    public void Get_Notice(Action<JSONNode> onNoticeReceiveSuccess, Action onNoticeReceiveFail) {
        // Without a sign-in, neither callback runs.
        if (!addon.ins.social.isConnected)
            return;

        json = new JSONClass();
        json["userId"] = addon.ins.social.id;

        Action<int, string> Act = (response_status_code, www_data) => {
            // The reply arrives through Result_Notice, so it is parsed as plain JSON.
            if (response_status_code == (int)System.Net.HttpStatusCode.OK && !String.IsNullOrEmpty(www_data)) {
                JSONNode notice_root = JSONNode.Parse(www_data);
                if (onNoticeReceiveSuccess != null)
                    onNoticeReceiveSuccess(notice_root);
            }
            else {
                MyDebug.Log("Notice GET Failed, response code : " + response_status_code);
                if (onNoticeReceiveFail != null)
                    onNoticeReceiveFail();
            }
        };

        Get(Notice_URL, Act);
        


    }
	#region setting

    void Awake(){
        // Refresh_Init runs on each Refresher.Initiate broadcast and clears the cooldown.
        Refresher.Initiate.AddListener(Refresh_Init);
	}
    
	void Refresh_Init() {
		cooltime_now = 0;
	}

	void Update () {
		// While the cooldown runs, this only counts down. At zero, each frame waits for sign-in, a
		// base rank no lower than one below miracle, and a network connection; then it sends the
		// ban, mail and notice requests and restarts the cooldown.
		if (cooltime_now > 0) cooltime_now -= Time.deltaTime;
		else if (!addon.ins.social.isConnected) return;
		else if (player.ins.character.base_rank < rank_rule.elem.rank.miracle - 1) return;
		else if (!addon.ins.www.isConnected) return;

		else {
			addon.ins.ralvaren.Ban_Request();
			addon.ins.ralvaren.Mail_Request();
            addon.ins.ralvaren.notice.Connect();
			cooltime_now = COOLTIME;
		}
	}

	void OnApplicationQuit(){

		// Releases the shared HTTPS object when the application quits.
		Mad.MadHttpsObject.Instance.Dispose ();

	}
	#endregion
}
