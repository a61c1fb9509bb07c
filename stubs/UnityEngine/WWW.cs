// Stand-in for the engine's WWW: real HTTP, sent to the backend stand-in; done on the main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
    public class WWW
    {
        private static HttpClient client = new HttpClient();
        public bool isDone { get; private set; }
        public string error;
        public string text;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            // Unity's WWW sends a GET when postData is null; this stub always sends a POST, to the
            // local server.
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Backend.Server.Address(url)) { Content = new ByteArrayContent(postData) };
            foreach (KeyValuePair<string, string> h in headers)
                if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            Send(request);
        }

        private async void Send(HttpRequestMessage request)
        {
            string body = null, fault = null;
            try
            {
                HttpResponseMessage response = await client.SendAsync(request);
                body = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode) fault = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) { fault = e.Message; }
            Host.Post(() => { text = body; error = fault; isDone = true; });
        }
    }

    public class WWWForm
    {
        private Dictionary<string, string> fields = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) { fields[fieldName] = value; }
    }
}
