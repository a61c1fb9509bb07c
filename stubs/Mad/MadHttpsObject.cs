// Stand-in for the HTTPS client library: real HTTP to the backend stand-in, answers called back on the main thread.
using System;
using System.Net.Http;
using System.Text;
using UnityEngine;

namespace Mad
{
    public class MadHttpsObject
    {
        private static MadHttpsObject instance;
        private HttpClient client = new HttpClient();
        private int lastId;

        public static MadHttpsObject Instance { get { return instance ?? (instance = new MadHttpsObject()); } }

        public int post(string url, string body, Action<int, int, string> callback)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Backend.Server.Address(url));
            request.Content = new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded");
            return Send(request, callback);
        }

        public int get(string url, Action<int, int, string> callback)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, Backend.Server.Address(url)), callback);
        }

        private int Send(HttpRequestMessage request, Action<int, int, string> callback)
        {
            int id = ++lastId;
            Answer(id, request, callback);
            return id;
        }

        private async void Answer(int id, HttpRequestMessage request, Action<int, int, string> callback)
        {
            int status = 0;
            string text = null;
            try
            {
                HttpResponseMessage response = await client.SendAsync(request);
                status = (int)response.StatusCode;
                text = await response.Content.ReadAsStringAsync();
            }
            catch (Exception e) { Debug.Log("MadHttpsObject: " + e.Message); }
            Host.Post(() => callback(id, status, text));
        }

        public void Dispose()
        {
            client.Dispose();
            instance = null;
        }
    }
}
