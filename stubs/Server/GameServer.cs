// Stand-in for the game's certification and game servers. The game's real servers are not rebuilt;
// this only answers what the game's CustomNetwork posts (form fields index and data) on /cert and /game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServerStandIn
{
    public static class GameServer
    {
        private static readonly JsonSerializerOptions Out = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static readonly object Gate = new object();
        private static HttpListener listener;
        private static Task loop;
        private static string gameUrl, client;
        private static int serverState, nextUuid;
        private static Dictionary<string, int> accounts;
        private static Dictionary<int, (int Version, string Data)> userData;
        private static Dictionary<int, List<string>> purchases;

        public static string Start(int port = 0)
        {
            return Start(port, 0, "1.0.0");
        }

        public static string Start(int port, int state, string clientVersion)
        {
            lock (Gate)
            {
                if (listener != null)
                {
                    throw new InvalidOperationException("already started");
                }
                if (port == 0)
                {
                    TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                }
                string root = "http://127.0.0.1:" + port + "/";
                HttpListener l = new HttpListener();
                l.Prefixes.Add(root);
                l.Start();
                (listener, gameUrl, serverState, client, nextUuid) = (l, root + "game", state, clientVersion, 1);
                accounts = new Dictionary<string, int>();
                userData = new Dictionary<int, (int, string)>();
                purchases = new Dictionary<int, List<string>>();
                loop = Task.Run(() => Serve(l));
                return root + "cert";
            }
        }

        public static void Stop()
        {
            Task t;
            lock (Gate)
            {
                listener?.Close();
                (listener, t, loop) = (null, loop, null);
            }
            t?.Wait();
        }

        private static async Task Serve(HttpListener l)
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await l.GetContextAsync();
                }
                catch (Exception)
                {
                    return; // closed by Stop
                }
                _ = Task.Run(() => Reply(ctx));
            }
        }

        private static void Reply(HttpListenerContext ctx)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd().Split('&'))
            {
                string[] kv = pair.Split('=', 2);
                form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
            }
            JsonObject answer = null;
            try
            {
                form.TryGetValue("data", out string data);
                int index = int.Parse(form.GetValueOrDefault("index", ""));
                string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
                lock (Gate)
                {
                    answer = path == "/cert" ? Cert(index, data) : path == "/game" ? Game(index, data) : null;
                }
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is OverflowException || e is InvalidOperationException)
            {
            }
            byte[] bytes = Encoding.UTF8.GetBytes((answer ?? new JsonObject { ["result"] = -1 }).ToJsonString(Out));
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        // {result: code} followed by the given fields, in order.
        private static JsonObject Answer(ERROR_RESULT code, params (string Key, JsonNode Value)[] fields)
        {
            JsonObject o = new JsonObject { ["result"] = (int)code };
            foreach (var f in fields)
            {
                o[f.Key] = f.Value;
            }
            return o;
        }

        private static JsonObject Cert(int index, string data)
        {
            if (index == 1)
            {
                return Answer(ERROR_RESULT.SUCCESS, ("server_state", serverState), ("client", client));
            }
            JsonElement d = Parse(data);
            switch (index)
            {
                case 2:
                    string id = Str(d, "id");
                    bool isNew = !accounts.TryGetValue(id, out int uuid);
                    if (isNew)
                    {
                        accounts[id] = uuid = nextUuid++;
                    }
                    return Answer(ERROR_RESULT.SUCCESS, ("uuid", uuid), ("id", id), ("is_new", isNew), ("server_address", gameUrl));
                case 3:
                    string gid = Str(d, "google_id");
                    int target = Int(d, "uuid");
                    if (gid.Length == 0 || target <= 0)
                    {
                        return null;
                    }
                    if (accounts.TryAdd(gid, target))
                    {
                        return Answer(ERROR_RESULT.SUCCESS, ("uuid", target));
                    }
                    return Answer(ERROR_RESULT.EXIGST_GOOGLE_ACCOUNT);
                case 4:
                    return accounts.TryGetValue(Str(d, "id"), out int found)
                        ? Answer(ERROR_RESULT.SUCCESS, ("uuid", found), ("server_address", gameUrl))
                        : Answer(ERROR_RESULT.NOT_FOUND_ACCOUNT);
                case 5:
                    accounts.TryGetValue(Str(d, "id"), out int own);
                    bool linked = own != 0 && accounts.TryGetValue(Str(d, "gid"), out int other) && other == own;
                    return Answer(ERROR_RESULT.SUCCESS, ("uuid", own), ("linked", linked));
            }
            return null;
        }

        private static JsonObject Game(int index, string data)
        {
            if (index == 12)
            {
                return Answer(ERROR_RESULT.SUCCESS);
            }
            JsonElement d = Parse(data);
            int uuid = Int(d, "uuid");
            switch (index)
            {
                case 2:
                case 3:
                    return Answer(ERROR_RESULT.SUCCESS);
                case 10:
                    return userData.TryGetValue(uuid, out var stored)
                        ? Answer(ERROR_RESULT.SUCCESS, ("version", stored.Version), ("user_data", stored.Data))
                        : Answer(ERROR_RESULT.NOT_FOUND_PLAYER_DATA);
                case 11:
                    userData[uuid] = (Int(d, "version"), Str(d, "user_data"));
                    return Answer(ERROR_RESULT.SUCCESS);
                case 15:
                    return purchases.TryGetValue(uuid, out List<string> pids)
                        ? Answer(ERROR_RESULT.SUCCESS, ("pid", new JsonArray(pids.ConvertAll(p => (JsonNode)p).ToArray())))
                        : Answer(ERROR_RESULT.NOT_FOUND_SECIAL_PURCHASE_DATA);
                case 16:
                    string pid = Str(d, "pid");
                    if (pid.Length == 0)
                    {
                        return null;
                    }
                    purchases.TryAdd(uuid, new List<string>());
                    if (!purchases[uuid].Contains(pid))
                    {
                        purchases[uuid].Add(pid);
                    }
                    return Answer(ERROR_RESULT.SUCCESS);
                case 17:
                    return ChangePlayerData(d, uuid);
            }
            return null;
        }

        private static JsonObject ChangePlayerData(JsonElement d, int uuid)
        {
            string gid = Str(d, "google_id");
            bool setting = !d.TryGetProperty("setting", out JsonElement s) || s.GetBoolean();
            if (uuid == 0)
            {
                // With setting true the game sends uuid 0: the device's account is found by device_id.
                accounts.TryGetValue(Str(d, "device_id"), out uuid);
            }
            if (gid.Length == 0 || (!setting && uuid == 0))
            {
                return null;
            }
            bool hasGoogle = accounts.TryGetValue(gid, out int gUuid);
            if (setting && hasGoogle && userData.TryGetValue(gUuid, out var stored))
            {
                return Answer(ERROR_RESULT.EXIST_PLAYER_DATA, ("uuid", gUuid), ("user_data", stored.Data));
            }
            if (!setting)
            {
                accounts[gid] = uuid;
                userData[uuid] = (Int(d, "version"), Str(d, "user_data"));
                return Answer(ERROR_RESULT.SUCCESS, ("uuid", uuid));
            }
            if (!hasGoogle && uuid != 0)
            {
                accounts[gid] = gUuid = uuid;
            }
            return Answer(ERROR_RESULT.SUCCESS, ("uuid", gUuid));
        }

        private static JsonElement Parse(string data)
        {
            JsonElement d = JsonDocument.Parse(data ?? "").RootElement;
            return d.ValueKind == JsonValueKind.Object ? d : throw new FormatException("data is not a JSON object");
        }

        private static string Str(JsonElement d, string name)
        {
            return d.TryGetProperty(name, out JsonElement v) && v.ValueKind != JsonValueKind.Null ? v.GetString() : "";
        }

        private static int Int(JsonElement d, string name)
        {
            if (!d.TryGetProperty(name, out JsonElement v))
            {
                return 0;
            }
            return v.ValueKind == JsonValueKind.String ? int.Parse(v.GetString()) : v.GetInt32();
        }
    }
}
