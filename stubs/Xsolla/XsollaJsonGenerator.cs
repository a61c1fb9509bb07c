// Stand-in for the pay station SDK: the token request's JSON, every value written as a string.
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xsolla
{
    public static class Logger
    {
        public static bool isLogRequired;
    }

    public class XsollaJsonGenerator
    {
        public class User { public string id, name, country; }
        public class UI { public bool mobile_close_btn; public string version; }
        public class Settings { public string currency, languge, mode, return_url; public UI ui = new UI(); }
        public class CustomParameter { public string payload; }

        public User user = new User();
        public Settings settings = new Settings();
        public CustomParameter customParameter = new CustomParameter();
        private long projectId;

        public XsollaJsonGenerator(string userId, long projectId)
        {
            user.id = userId;
            this.projectId = projectId;
        }

        public string GetPrepared()
        {
            JObject request = new JObject
            {
                ["user"] = new JObject { ["id"] = new JObject { ["value"] = user.id }, ["name"] = new JObject { ["value"] = user.name }, ["country"] = new JObject { ["value"] = user.country } },
                ["settings"] = new JObject
                {
                    ["project_id"] = projectId.ToString(), ["currency"] = settings.currency, ["language"] = settings.languge,
                    ["return_url"] = settings.return_url, ["mode"] = settings.mode,
                    ["ui"] = new JObject { ["version"] = settings.ui.version, ["mobile"] = new JObject { ["header"] = new JObject { ["close_button"] = settings.ui.mobile_close_btn ? "true" : "false" } } }
                },
                ["custom_parameters"] = new JObject { ["payload"] = customParameter.payload }
            };
            return request.ToString(Formatting.None);
        }

        public static string Base64Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
