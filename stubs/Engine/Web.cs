// Stand-in for the Unity engine's WWW and WWWForm (a real HTTP POST of the form fields) and
// JsonUtility (handing on to Newtonsoft.Json with public fields only, as the engine does; null or
// empty text gives null).
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<string> request;
        public string error;

        public WWW(string url, WWWForm form)
        {
            request = Post(url, form);
        }

        async Task<string> Post(string url, WWWForm form)
        {
            try
            {
                HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                // A reply with an error status is still read as text and leaves error null,
                // whereas Unity's WWW sets error for it.
                return await response.Content.ReadAsStringAsync();
            }
            catch (System.Exception e)
            {
                error = e.Message;
                return string.Empty;
            }
        }

        public bool isDone { get { return request.IsCompleted; } }
        public string text { get { return request.IsCompleted ? request.Result : string.Empty; } }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }

    public static class JsonUtility
    {
        class PublicFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(System.Type objectType)
            {
                return new List<MemberInfo>(objectType.GetFields(BindingFlags.Public | BindingFlags.Instance));
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new PublicFields() };

        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, settings); }

        public static T FromJson<T>(string json)
        {
            return string.IsNullOrEmpty(json) ? default(T) : JsonConvert.DeserializeObject<T>(json, settings);
        }
    }
}
