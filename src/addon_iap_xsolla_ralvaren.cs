/*
 * Runs a purchase through the Xsolla pay station: it gets a developer payload from the game
 * server, trades it for an access token from the Xsolla merchant API, and shows the pay station in
 * a web view. It then asks the server which item that payload paid for. Control passes by
 * callbacks, from onXsollaShop through getXsollaPayLoad, onResponsePayload, FreshToken and
 * openWebView. Reaching the return URL or pressing back leads to onResponsePurchaseResult,
 * requestXsollaItem and onResponsePurchaseItem. _inproccess blocks a second shop while one runs,
 * and the shared loading counter is raised on entry and lowered on failure or when the web view
 * closes. Payloads are stored with the player before the item request, dropped once the server
 * answers with status 200, and resent by Restore_Xsolla_Item on initialize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xsolla;
using SimpleJSON_Ex;

/// <summary>
/// Serves as the Xsolla backend of the generic IAP interface, so the game's IAP layer reaches the
/// pay station through initialize, Purchase and the two price methods.
/// </summary>
public class addon_iap_xsolla_ralvaren : MonoBehaviour, IGarlicIapInterface
{
    #region const
    //가입된 정보 쓰자
    public long MERCHANT_ID = 0;      //merchant id placeholder
    public long PROJECT_ID = 0;       //project id placeholder
    /// <summary>
    /// Joined with MERCHANT_ID as "merchant:key" in AUTHORIZATION for the token request header.
    /// </summary>
    public string API_KEY = "YOUR_XSOLLA_API_KEY";
    /// <summary>
    /// Sent as user.name in the token request.
    /// </summary>
    public string userAlias = "Agirladrift";
    #endregion

    /// <summary>
    /// The member name itself is sent as the language setting, via ToString; showXsollaShop passes
    /// cn.
    /// </summary>
    public enum Language
    {
        en,
        cn,
        ko
    }
    /// <summary>
    /// Member names are sent as the currency setting and also used as the prefix of
    /// localizedPriceString.
    /// </summary>
    public enum Currency
    {
        USD,
        CNY,
        KRW
    }
    /// <summary>
    /// Sent as user.country through ToString.
    /// </summary>
    public enum Country
    {
        US,
        CN,
        KO
    }
    /// <summary>
    /// Derived by XsollaItemResponse from whichever payment block was parsed; Error means neither
    /// was set.
    /// </summary>
    public enum XsollaItemType
    {
        currency,
        item,
        Error
    }

    //====================
    public static addon_iap_xsolla_ralvaren ins;

    /// <summary>
    /// Chooses the sandbox pay station host and adds the sandbox mode to the token request.
    /// </summary>
    public bool isSandbox;

    /// <summary>
    /// Stored by onXsollaShop and called from onResponsePurchaseItem; each new shop call replaces
    /// the pair.
    /// </summary>
    private Action<string> onSuccess;
    private Action<string> onFailed;

    /// <summary>
    /// Created on demand in openWebView and destroyed in closeWebView; a destroyed Unity object
    /// compares equal to null, so the next openWebView builds a fresh one.
    /// </summary>
    private WebViewObject _webViewObj;
    private string _responseFromWebview;


    /// <summary>
    /// One-shot handler for the payload reply, cleared by getXsollaPayLoad after its first use.
    /// </summary>
    private Action<string> _callbackXsollaPayLoad;
    /// <summary>
    /// Kept by showXsollaShop so that, after the web view ends, onResponsePurchaseResult can ask
    /// which item this payload bought.
    /// </summary>
    private string _developerPayload;
    /// <summary>
    /// One-shot handler for item replies, cleared in requestXsollaItem after it is called once.
    /// </summary>
    private Action<string, int> _callbackxsollaItem;
    /// <summary>
    /// True from an accepted payload until onResponsePurchaseItem, closeWebView or a failed token
    /// request resets it.
    /// </summary>
    private bool _inproccess;

    /// <summary>
    /// Keyed by server function name, so each name holds at most one pending request id; DsResult
    /// searches it by id.
    /// </summary>
    private Dictionary<string, int> _dsRequestId = new Dictionary<string, int>();

    /// <summary>
    /// Sent to Xsolla as return_url; a web view page load whose URL contains it ends the purchase
    /// flow.
    /// </summary>
    private const string RETURN_URL = "https://xsolla.payments.example/return";
    /// <summary>
    /// The token from FreshToken is appended directly after "access_token=".
    /// </summary>
    private const string XSOLLA_SHOP_URL = "https://secure.xsolla.com/paystation2/?access_token=";
    private const string SANDBOX_SHOP_URL = "https://sandbox-secure.xsolla.com/paystation2/?access_token=";
    private const string SANDBOX_MODE = "sandbox";

    /// <summary>
    /// For merchant 12345 this yields ".../merchant/merchants/12345/token".
    /// </summary>
    private string TOKEN_URL(long merchantId)
    {
        string url = "https://api.xsolla.com/merchant/merchants/" + merchantId + "/token";
        return url;
    }

    /// <summary>
    /// Builds the credential string as merchant id, colon, key (merchant 12 with key "k" gives
    /// "12:k") and Base64-encodes it; FreshToken prefixes "Basic ".
    /// </summary>
    private string AUTHORIZATION(long merchantId, string apiKey)
    {
        StringBuilder base64 = new StringBuilder();
        base64.Append(merchantId).Append(":").Append(apiKey);
        return XsollaJsonGenerator.Base64Encode(base64.ToString());
    }


    private void Awake()
    {
        if (ins == null)
        {
            ins = this;
        }
    }

    /// <summary>
    /// Resends payloads left by earlier purchases whose item request never got a status 200 reply.
    /// </summary>
    void IGarlicIapInterface.initialize()
    {
        Restore_Xsolla_Item();
    }

    /// <summary>
    /// The product argument is not read; the pay station decides what is bought, and the sku handed
    /// to the inner callbacks is not passed on to success or failed.
    /// </summary>
    void IGarlicIapInterface.Purchase(data_iap_element product, Action success, Action failed)
    {
        onXsollaShop(sku => { if (success != null) success(); }, sku => { if (failed != null) failed(); });
    }

    // Prices from the product table, in the pay station's currency (CNY).
    string IGarlicIapInterface.localizedPriceString(string name_withoutPrefix)
    {
        // A price of 6 gives "CNY 6.00"; throws if the name is missing from data.ins.iap.
        return Currency.CNY + " " + data.ins.iap[name_withoutPrefix].price.ToString("0.00");
    }

    decimal IGarlicIapInterface.localizedPrice(string name_withoutPrefix)
    {
        return data.ins.iap[name_withoutPrefix].price;
    }

    public string userId
    {
        get { return addon.ins.social.id; }
    }

    /// <summary>
    /// Raises the loading counter once; every path out of the flow is meant to lower it again,
    /// through onResponsePayload, FreshToken's error branch, RequestPost's payload failure or
    /// closeWebView.
    /// </summary>
    public void onXsollaShop(Action<string> onSuccess, Action<string> onFailed)
    {
        this.onSuccess = onSuccess;
        this.onFailed = onFailed;
        requestXsollaPayLoad(userId, onResponsePayload);

        ui.ins.loading.num_loadRequest++;
    }

    /// <summary>
    /// A null payload means the server refused it, and _inproccess means another purchase is
    /// already open; both undo the counter raised in onXsollaShop without opening anything.
    /// </summary>
    private void onResponsePayload(string payload)
    {
        if (_inproccess || payload == null)
        {
            ui.ins.loading.num_loadRequest--;
            return;
        }

        _inproccess = true;
        showXsollaShop(payload, isSandbox);
    }

    public bool showing { get; private set; }

    /// <summary>
    /// Even after backing out, the server is still asked for the item tied to the current payload,
    /// so a payment completed before the back press is still delivered.
    /// </summary>
    public void onBackKeyDown()
    {
        Debug.Log("Xsolla onbackkeydown");
        closeWebView();

        onResponsePurchaseResult();
    }

    /// <summary>
    /// Saves the payload for the later item request, then starts the token request with Chinese
    /// language, CNY and country CN.
    /// </summary>
    public void showXsollaShop(string payload, bool isSandbox)
    {
        _developerPayload = payload;
        StartCoroutine(FreshToken(MERCHANT_ID,
                                    PROJECT_ID,
                                    API_KEY,
                                    userId,
                                    userAlias,
                                    payload,
                                    Language.cn,
                                    Currency.CNY,
                                    Country.CN,
                                    onResponseToken,
                                    isSandbox));
    }

    private void openXsollaShop(string token, bool isSandbox)
    {
        string url = null;
        if (isSandbox)
        {
            url = SANDBOX_SHOP_URL + token;
        }
        else
        {
            url = XSOLLA_SHOP_URL + token;
        }

        openWebView(url);
    }

    /// <summary>
    /// With a null token nothing opens, and neither the loading counter nor _inproccess is reset
    /// here.
    /// </summary>
    private void onResponseToken(string token, bool isSandbox)
    {
        if (token != null)
        {
            openXsollaShop(token, isSandbox);
        }
    }

    /// <summary>
    /// Reached either from the web view hitting RETURN_URL or from onBackKeyDown; both rely on
    /// _developerPayload set earlier by showXsollaShop.
    /// </summary>
    private void onResponsePurchaseResult()
    {
        Debug.Log("onResponsePurchaseResult");
        requestRequestXsollaItem(userId, _developerPayload, onResponsePurchaseItem);
    }

    /// <summary>
    /// "error" arrives from requestXsollaItem's failure branch, where quantity carries the server's
    /// info code, or from XsollaItemResponse.sku when no payment block was parsed; on success
    /// quantity is 1.
    /// </summary>
    private void onResponsePurchaseItem(string sku, int quantity)
    {
        if (sku.CompareTo("error") == 0)
        {
            closeWebView();
            if (onFailed != null)
            {
                onFailed(sku); //뭔가 실패했다는 정보 바로 알리자
            }
        }
        else
        {
            StringBuilder str = new StringBuilder();
            str.AppendFormat("Item Name : {0}\n Item Count : {1}", sku, quantity);
            Debug.Log(str.ToString());

            //돈지불 결과 뭔가 성공 했다면 화살표 옆에 있는 ()callback에 등록해둔 함수 콜한다.
            //돈지불한 item에 따라 코인 주기뿐 아니라 이것저것 해줘야 한다.
            if (onSuccess != null)
            {
                onSuccess(sku);
            }
        }


        // Clearing the flag here lets the next onXsollaShop call open the shop again.
        _inproccess = false;
    }

    /// <summary>
    /// Coroutine that builds the pay station settings, POSTs them to the merchant token endpoint
    /// and hands the reply's "token" field to tokenCallback together with the sandbox flag.
    /// </summary>
    private IEnumerator FreshToken(long merchantId, long projectId, string apiKey, string userId, string userAlias, string payload, Language language, Currency currency, Country country, Action<string, bool> tokenCallback, bool isSandbox)
    {
        Xsolla.Logger.isLogRequired = true;
        XsollaJsonGenerator jsonGenerator = new XsollaJsonGenerator(userId, projectId);
        jsonGenerator.user.name = userAlias;
        jsonGenerator.user.country = country.ToString();
        jsonGenerator.settings.currency = currency.ToString();
        jsonGenerator.settings.languge = language.ToString();
        jsonGenerator.settings.ui.mobile_close_btn = true;
        jsonGenerator.settings.ui.version = "mobile";

        if (isSandbox)
        {
            jsonGenerator.settings.mode = SANDBOX_MODE;
        }
        jsonGenerator.settings.return_url = RETURN_URL;
        jsonGenerator.customParameter.payload = payload;

        string request = jsonGenerator.GetPrepared();
        Debug.Log("Xsolla Req : " + request);
        // The generator writes every value as a string; these replacements turn "true"/"false"
        // into JSON booleans, such as mobile_close_btn, and for project 777 rewrite
        // "project_id":"777" to "project_id":777.
        request = request.Replace("\"true\"", "true");
        request = request.Replace("\"false\"", "false");
        request = request.Replace("\"project_id\":\"" + projectId + "\"", "\"project_id\":" + projectId); //project_id 에 " 있으면 invalid argument error 남, " 지우고 넣자
        string url = TOKEN_URL(merchantId);
        WWWForm form = new WWWForm();
        form.AddField("data", request);
        string authrization = "Basic " + AUTHORIZATION(merchantId, apiKey);
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("Authorization", authrization);
        dictionary.Add("Accept", "application/json");
        dictionary.Add("Content-Type", "application/json");
        byte[] send_byte = new byte[request.Length];
        send_byte = Encoding.UTF8.GetBytes(request);
        // Passing a body and a header dictionary makes WWW send a POST with the raw UTF-8 JSON as
        // its body.
        WWW wwwRequest = new WWW(url, send_byte, dictionary);
        yield return wwwRequest;

        // On error no web view exists, so closeWebView would not lower the counter; this branch
        // lowers it and clears _inproccess itself before showing the connection alert.
        if (wwwRequest.error == null) //error 없다면
        {
            JSONNode rootNode = JSON.Parse(wwwRequest.text);
            tokenCallback(rootNode["token"].Value, isSandbox);
        }
        else //실패한 경우
        {
            ui.ins.loading.num_loadRequest--;
            _inproccess = false;
            ui.ins.alert.alert("alert_www_connect", true);
        }
    }

    /// <summary>
    /// Sends {"userId": ...} to the server function getXsollaPayLoad; the reply comes back through
    /// RequestPost to getXsollaPayLoad.
    /// </summary>
    private void requestXsollaPayLoad(string userId, Action<string> requestCallback)
    {
        _callbackXsollaPayLoad = requestCallback;

        JSONClass jsonReq = new JSONClass();
        jsonReq["userId"] = userId;
        string reqData = jsonReq.ToString();

        RequestPost("getXsollaPayLoad", reqData, getXsollaPayLoad);
    }

    /// <summary>
    /// Asks the server, by user and payload, which item the payment granted; the reply goes through
    /// RequestPost to requestXsollaItem and then to requestCallback.
    /// </summary>
    private void requestRequestXsollaItem(string userId, string developerPayLoad, Action<string, int> requestCallback)
    {
        Debug.Log("devPayload : " + developerPayLoad);
        _callbackxsollaItem = requestCallback;

        JSONClass jsonReq = new JSONClass();
        jsonReq["userId"] = userId;
        jsonReq["developerPayLoad"] = developerPayLoad;
        string reqData = jsonReq.ToString();

        // Stored before the request is sent, so the payload survives a failed or lost reply and
        // Restore_Xsolla_Item can retry it later.
        add_payload_info(developerPayLoad); //실패하더라도 payload 쌓인 것 복구하게 인클루드

        RequestPost("requestXsollaItem", reqData, requestXsollaItem);
    }

    //디비에 없던 payload 정보가 추가되면 player 쪽 player ins infos에 저장
    private void add_payload_info(string payload)
    {
        player.ins.iap.add_payload(payload);
    }

    //payload 가지고 있던 정보가 디비에 추가되었다면 player ins 제거
    private void remove_payload_info(string payload)
    {
        player.ins.iap.remove_payload(payload);
    }

    /// <summary>
    /// Sends one item request per stored payload; each status 200 reply removes its payload in
    /// RequestPost.
    /// </summary>
    public void Restore_Xsolla_Item()
    {
        Debug.Log("Try restoring xsolla item... payloads : " + player.ins.iap.payloads.Count);
        for (int i = 0; i < player.ins.iap.payloads.Count; i++)
        {
            JSONClass jsonReq = new JSONClass();
            jsonReq["userId"] = userId;
            jsonReq["developerPayLoad"] = player.ins.iap.payloads[i];
            string reqData = jsonReq.ToString();
            RequestPost("requestXsollaItem", reqData, requestXsollaItem);
        }
    }

    /// <summary>
    /// Wraps the server call: a reply counts as success only with status 200 and a non-empty body,
    /// and in that case resultAction runs before any payload cleanup.
    /// </summary>
    private void RequestPost(string ralvarenFuncName, string reqData, Action<string> resultAction)
    {
        Action<int, string> response = (response_status_code, www_data) =>
        {
            if (response_status_code == 200 && !string.IsNullOrEmpty(www_data)) //성공
            {
                if (resultAction != null)
                {
                    resultAction(www_data);
                }

                // The payload to remove is read back from the request JSON, not from the reply, so
                // it is dropped on any status 200 reply even when the reply's success field is
                // false.
                if (ralvarenFuncName.Equals("requestXsollaItem")) //복습 - reqData json{usreId, developerPayLoad}
                {
                    JSONNode jsonNode = JSONNode.Parse(reqData);
                    if (jsonNode != null && jsonNode["developerPayLoad"] != null)
                    {
                        remove_payload_info(jsonNode["developerPayLoad"]);
                    }
                }
            }
            else  //실패, 쿨백 안해도 됨 이 함수들 쿨백 타임 아웃 안넘었으면 try again되니까 ㅋㅋ
            {
                // Only a payload failure lowers the counter here, because no web view exists yet
                // and closeWebView lowers it only when one does.
                if (ralvarenFuncName.Equals("getXsollaPayLoad")) //failed before any web view: release the loading
                {
                    ui.ins.loading.num_loadRequest--;
                }
                // Also clears _inproccess and showing, so the next onXsollaShop call is not
                // blocked.
                closeWebView();
            }
        };

        addon.ins.ralvaren.Post(0, ralvarenFuncName, reqData, response);
    }

    /// <summary>
    /// On success the server's developerPayLoad goes to the pending callback; success false passes
    /// null, which onResponsePayload treats as a refusal and uses to lower the loading counter.
    /// </summary>
    private void getXsollaPayLoad(string resJson)
    {
        if ((resJson != null) && (resJson.Length > 0))
        {
            JSONNode jsonNode = JSONNode.Parse(resJson);

            if (jsonNode["success"].AsBool)
            {
                StringBuilder str = new StringBuilder();
                str.AppendFormat("getXsollaPayLoad : {0}", jsonNode["developerPayLoad"]);
                Debug.Log("ExamXsolla.getXsollaPayLoad() response success\n" + str.ToString() + "\n_callbackXsollaPayLoad : " + _callbackXsollaPayLoad);

                if (_callbackXsollaPayLoad != null)
                {
                    _callbackXsollaPayLoad(jsonNode["developerPayLoad"]);
                    _callbackXsollaPayLoad = null;
                }
            }
            else
            {
                Debug.Log("ExamXsolla.getXsollaPayLoad() response fail 2");

                if (_callbackXsollaPayLoad != null)
                {
                    _callbackXsollaPayLoad(null);
                    _callbackXsollaPayLoad = null;
                }

                closeWebView();
            }
        }
        else
        {
            Debug.Log("ExamXsolla.getXsollaPayLoad() response fail 1");
            closeWebView();
        }
    }

    /// <summary>
    /// Parses the reply into XsollaItemResponse; success passes the sku with quantity 1, and
    /// failure passes "error" with the info code in the quantity slot.
    /// </summary>
    private void requestXsollaItem(string resJson)
    {
        //바끼는 화폐 정보 얻어오는 함수, pii 돌아가는 것 검수
        if ((resJson != null) && (resJson.Length > 0))
        {
            Debug.Log("ExamXsolla.requestXsollaItem() resJson : " + resJson);
            XsollaItemResponse xir = xsollaItemResponseStrToObj(resJson);

            if (xir.success)
            {
                Debug.Log("addon_iap_xsolla_ralvaren.requestXsollaItem() response success, type : \n" + xir.sku);

                if (_callbackxsollaItem != null)
                {
                    _callbackxsollaItem(xir.sku, 1); //amount를 일단 1로 돌림
                    _callbackxsollaItem = null;
                }
            }
            else
            {
                Debug.Log("ExamXsolla.requestXsollaItem() response fail, info : " + xir.info);

                if (_callbackxsollaItem != null)
                {
                    _callbackxsollaItem("error", xir.info);
                    _callbackxsollaItem = null;
                }
            }
        }
        else
        {
            closeWebView(); //이 함수 두번째 시도, 디비로부터 아무 응답도 못얻으니까 웹뷰 닫아줌
            Debug.Log("ExamXsolla.requestXsollaItem() response fail / resJson str null or empty"); //에러 문자열 반응 안오는 경우
        }
    }

    /// <summary>
    /// Finds the function name whose stored id equals id, taking the first match, removes it and
    /// calls the method of that name on this GameObject with resJson; for example, the key
    /// "requestXsollaItem" leads to requestXsollaItem(resJson). An unknown id is ignored.
    /// </summary>
    public void DsResult(int id, string resJson)
    {
        Debug.Log("ExamXsolla.DsResult() id : " + id);
        string ralvarenFuncName = null;

        foreach (var item in _dsRequestId)
        {
            if (item.Value == id)
            {
                ralvarenFuncName = item.Key;
                break;
            }
        }

        if (ralvarenFuncName == null)
        {
            return;
        }

        _dsRequestId.Remove(ralvarenFuncName);
        gameObject.SendMessage(ralvarenFuncName, resJson);
    }

    public class XsollaPayloadResponse
    {
        public bool success;
        public int info;
        public string developerPayLoad;
    }

    /// <summary>
    /// Filled from paymentData.virtual_currency when the reply has no virtual_items block.
    /// </summary>
    public class VirtualCurrency
    {
        public string name;
        public int quantity;
        public string currency;
        public int amount;
        public string sku;
    }

    public class VirtualItem
    {
        public VirtualItem(string sku, int amount)
        {
            this.sku = sku;
            this.amount = amount;
        }
        public string sku;
        public int amount;
    }

    /// <summary>
    /// Currency code and amount of the whole payment, read from paymentData.total.
    /// </summary>
    public class Total
    {
        public string currency;
        public int amount;
    };

    public class CurrencyPaymentData
    {
        public VirtualCurrency virtual_currency;
        public Total total;
    }

    public class ItemPaymentData
    {
        public VirtualItem[] virtual_items;
        public string item_currency;
        public int item_amount;
        public Total total;
    }

    /// <summary>
    /// Parsed server reply for an item request; its computed properties pick the block that was
    /// filled.
    /// </summary>
    public class XsollaItemResponse
    {
        public bool success;
        public int info;

        /// <summary>
        /// When both blocks are set, the item block wins; when neither is set, the type is Error.
        /// </summary>
        public XsollaItemType itemType
        {
            get
            {
                if (itemPaymentData != null)
                {
                    return XsollaItemType.item;
                }
                else if (currencyPaymentData != null)
                {
                    return XsollaItemType.currency;
                }
                else
                {
                    return XsollaItemType.Error;
                }
            }
        }

        /// <summary>
        /// For items only the first entry counts, so items [A×2, B×1] give "A"; the Error type
        /// gives "error", the same string onResponsePurchaseItem checks for.
        /// </summary>
        public string sku
        {
            get
            {
                switch (itemType)
                {
                    case XsollaItemType.currency:
                        return currencyPaymentData.virtual_currency.sku;
                    case XsollaItemType.item:
                        return itemPaymentData.virtual_items[0].sku;
                    default:
                        return "error";
                }
            }
        }

        public string payment_currency
        {
            get
            {
                switch (itemType)
                {
                    case XsollaItemType.currency:
                        return currencyPaymentData.total.currency;
                    case XsollaItemType.item:
                        return itemPaymentData.total.currency;
                    default:
                        return "error";
                }
            }
        }

        /// <summary>
        /// Returns 0 for the Error type, so a failed parse reads as no payment.
        /// </summary>
        public int payment_amount
        {
            get
            {
                switch (itemType)
                {
                    case XsollaItemType.currency:
                        return currencyPaymentData.total.amount;
                    case XsollaItemType.item:
                        return itemPaymentData.total.amount;
                    default:
                        return 0;
                }
            }
        }

        public ItemPaymentData itemPaymentData;
        public CurrencyPaymentData currencyPaymentData;
    }

    /// <summary>
    /// Fills itemPaymentData when paymentData has a virtual_items block and currencyPaymentData
    /// otherwise; a reply without success true only records info, leaving it 0 when absent.
    /// </summary>
    public XsollaItemResponse xsollaItemResponseStrToObj(string res)
    {
        JSONNode rootNode = JSONNode.Parse(res);
        XsollaItemResponse resObj = new XsollaItemResponse();

        if (rootNode["success"].AsBool)
        {
            resObj.success = true;
            resObj.info = rootNode["info"].AsInt;

            if (rootNode["paymentData"]["virtual_items"] != null)  //virtual_items 가 구조가 잘 짜임, 아래는 currency
            {
                resObj.itemPaymentData = new ItemPaymentData();
                // Item entries are read from virtual_items.items, and the array is sized to that
                // count before each sku and amount is copied.
                JSONArray items = rootNode["paymentData"]["virtual_items"]["items"].AsArray;
                int cnt = items.Count;
                resObj.itemPaymentData.virtual_items = new VirtualItem[cnt];

                for (int i = 0; i < cnt; i++)
                {
                    resObj.itemPaymentData.virtual_items[i] = new VirtualItem(items[i]["sku"], items[i]["amount"].AsInt);
                }

                resObj.itemPaymentData.item_currency = rootNode["paymentData"]["currency"];
                resObj.itemPaymentData.item_amount = rootNode["paymentData"]["amount"].AsInt;
                resObj.itemPaymentData.total = new Total();
                resObj.itemPaymentData.total.currency = rootNode["paymentData"]["total"]["currency"];
                resObj.itemPaymentData.total.amount = rootNode["paymentData"]["total"]["amount"].AsInt;
            }
            else
            {
                resObj.currencyPaymentData = new CurrencyPaymentData();
                resObj.currencyPaymentData.virtual_currency = new VirtualCurrency();
                resObj.currencyPaymentData.virtual_currency.name = rootNode["paymentData"]["virtual_currency"]["name"];
                resObj.currencyPaymentData.virtual_currency.quantity = rootNode["paymentData"]["virtual_currency"]["quantity"].AsInt;
                resObj.currencyPaymentData.virtual_currency.currency = rootNode["paymentData"]["virtual_currency"]["currency"];
                resObj.currencyPaymentData.virtual_currency.amount = rootNode["paymentData"]["virtual_currency"]["amount"].AsInt;
                resObj.currencyPaymentData.virtual_currency.sku = rootNode["paymentData"]["virtual_currency"]["sku"];
                resObj.currencyPaymentData.total = new Total();
                resObj.currencyPaymentData.total.currency = rootNode["paymentData"]["total"]["currency"];
                resObj.currencyPaymentData.total.amount = rootNode["paymentData"]["total"]["amount"].AsInt;
            }
        }
        else
        {
            resObj.success = false;
            if (rootNode["info"] != null)
            {
                resObj.info = rootNode["info"].AsInt;
            }
        }

        return resObj;
    }

    /// <summary>
    /// Reuses the existing web view object when it is alive and registers log callbacks; the load
    /// callback watches each loaded URL for RETURN_URL.
    /// </summary>
    private void openWebView(string url)
    {
        if (_webViewObj == null)
        {
            _webViewObj = new GameObject("WebViewObject").AddComponent<WebViewObject>();
        }

        _webViewObj.name = "WebView";

        _webViewObj.Init(
            cb: (msg) =>
            {
                Debug.Log("WebView cbMsg : " + msg);
            },
            ld: (msg) =>
            {
                Debug.Log("WebView ldMsg : " + msg);

                if (msg.Contains(RETURN_URL))
                {
                    // Keeps the query string from the first "?" onward, e.g.
                    // "...return?status=done" gives "?status=done".
                    _responseFromWebview = msg.Substring(msg.IndexOf("?", 0));
                    Debug.Log("WebView response msg : " + _responseFromWebview);

                    // The web view is closed before the item request, so the loading counter is
                    // lowered once and _inproccess is cleared before the item reply arrives.
                    closeWebView();
                    onResponsePurchaseResult();
                }
            },
            err: (msg) =>
            {
                Debug.Log("WebView errMSg : " + msg);
            });

        // Insets the web view from the screen edges, in the order left, top, right, bottom.
        _webViewObj.SetMargins(50, 80, 50, 80);
        _webViewObj.LoadURL(url);
        _webViewObj.SetVisibility(true);
        // Exposed so outside code, such as back-key handling, can tell whether the pay station is
        // on screen.
        showing = true;
    }

    /// <summary>
    /// Lowers the loading counter only when a web view object exists, matching the raise in
    /// onXsollaShop; _inproccess and showing are cleared in every case.
    /// </summary>
    public void closeWebView()
    {
        Debug.Log("closeWebView");
        if (_webViewObj != null)
        {
            Debug.Log("webviewobj not null, setvisibility false");
            _webViewObj.SetVisibility(false);
            Destroy(_webViewObj.gameObject);
            ui.ins.loading.num_loadRequest--;
        }
        else
        {
            Debug.Log("webviewobj null");
        }

        _inproccess = false;
        showing = false;
    }
}
