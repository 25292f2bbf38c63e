// Stand-in for graphQL-client-unity's GraphApi (GraphQlClient.Core): named queries from the asset, posted as JSON over HTTP.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace GraphQlClient.Core
{
    public class GraphApi : ScriptableObject
    {
        public string url;
        public List<Query> queries = new List<Query>();
        string authToken;

        public void SetAuthToken(string auth) => authToken = auth;

        public Query GetQueryByName(string queryName, Query.Type type) => queries.FirstOrDefault(q => q.name == queryName && q.type == type);

        public Task<UnityWebRequest> Post(Query query)
        {
            var request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST)
            {
                uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(new JObject { ["query"] = query.query }.ToString())),
                downloadHandler = new DownloadHandlerBuffer(),
            };
            request.SetRequestHeader("Content-Type", "application/json");
            if (!string.IsNullOrEmpty(authToken)) request.SetRequestHeader("Authorization", "Bearer " + authToken);
            var done = new TaskCompletionSource<UnityWebRequest>();
            request.SendWebRequest().completed += _ =>
            {
                if (request.result != UnityWebRequest.Result.Success) Debug.LogError($"[GraphApi] {query.name}: {request.error}");
                done.SetResult(request);
            };
            return done.Task;
        }

        [Serializable]
        public class Query
        {
            public enum Type { Query, Mutation }

            public string name;
            public Type type;
            public string queryString;
            /// <summary>
            /// Here the fields are a flat list of names, joined into one selection set. The
            /// library's fields are Field objects that can nest.
            /// </summary>
            public string[] fields;
            public string query;

            public void SetArgs(object inputObject)
            {
                string args = Literal(JToken.FromObject(inputObject));
                string selection = fields != null && fields.Length > 0 ? $" {{ {string.Join(" ", fields)} }}" : "";
                query = $"{type.ToString().ToLowerInvariant()} {name} {{ {queryString}({args.Substring(1, args.Length - 2)}){selection} }}";
            }

            static string Literal(JToken token) => token switch
            {
                JObject o => "{" + string.Join(", ", o.Properties().Select(p => p.Name + ": " + Literal(p.Value))) + "}",
                JArray a => "[" + string.Join(", ", a.Select(Literal)) + "]",
                _ => token.ToString(Newtonsoft.Json.Formatting.None),
            };
        }
    }
}

namespace GraphQlClient.EventCallbacks
{
    public abstract class Event<T> where T : Event<T> { }
}
