// Stand-in for the maker's PHP table API (and its portal pages) on this machine, from the rows of one
// data file; writes stay in memory. It answers POST table:X/mode:Y/ (with limit:N/page:P/) under Basic
// auth, replies encrypted with CryptString, `0` for a write, `1011` past the last page, and the four
// portal pages in plain text (README, "Stand-ins").
// Usage: mono PhpApiStub.exe <data file> [prefix, default http://127.0.0.1:8081/]
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ValriTia;

namespace PhpApiStub
{
    class Table
    {
        public List<string> Columns;
        public List<string> Key;
        public List<Dictionary<string, string>> Rows = new List<Dictionary<string, string>>();
    }

    static class Program
    {
        static readonly JsonSerializerSettings Plain = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
        static readonly Dictionary<string, Table> Tables = new Dictionary<string, Table>();

        static void Main(string[] args)
        {
            foreach (var t in JsonConvert.DeserializeObject<JObject>(File.ReadAllText(args[0]), Plain).Properties())
            {
                var table = new Table { Columns = t.Value["columns"].ToObject<List<string>>(), Key = t.Value["key"]?.ToObject<List<string>>() ?? new List<string>() };
                foreach (JObject row in t.Value["rows"] ?? new JArray())
                {
                    table.Rows.Add(NewRow(table, row));
                }
                Tables[t.Name] = table;
            }
            var listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 1 ? args[1] : "http://127.0.0.1:8081/");
            listener.Start();
            Console.WriteLine("PhpApiStub listening");
            while (true)
            {
                var ctx = listener.GetContext();
                int status = 200;
                string reply;
                try
                {
                    reply = Handle(ctx.Request, ref status);
                }
                catch (Exception e)
                {
                    status = 500;
                    reply = e.Message;
                }
                Console.WriteLine(status + " " + ctx.Request.Url.AbsolutePath + " " + (reply.Length > 60 ? reply.Length + " chars" : reply));
                var bytes = Encoding.UTF8.GetBytes(reply);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "text/plain; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        static string Handle(HttpListenerRequest req, ref int status)
        {
            string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
            string path = req.Url.AbsolutePath;
            if (path.EndsWith(".php"))
            {
                return Portal(path.Substring(path.LastIndexOf('/') + 1), HttpUtility.ParseQueryString(body));
            }
            if (req.Headers["Authorization"] != "Basic " + PhpAccess.BasicAuthString)
            {
                status = 401;
                return "";
            }
            var p = path.Split('/').Where(s => s.Contains(':')).ToDictionary(s => s.Substring(0, s.IndexOf(':')), s => s.Substring(s.IndexOf(':') + 1));
            string name = p["table"], mode = p["mode"];
            Table table = Tables.ContainsKey(name) ? Tables[name] : throw new Exception("unknown table " + name);
            bool view = name == "v_timer";
            var rows = view ? ViewTimer() : table.Rows;
            var items = mode == "find" ? new JArray() : JsonConvert.DeserializeObject<JArray>(CryptString.DecryptString(HttpUtility.ParseQueryString(body)["json"]), Plain);
            if (view && mode != "find" && mode != "select")
            {
                throw new Exception("v_timer is a view");
            }
            switch (mode)
            {
                case "find":
                    return Page(rows, p);
                case "select":
                    return Page(rows.Where(r => items.Any(i => Match(r, (JObject)i["json"]))).ToList(), p);
                case "select_multi":
                    return Page(rows.Where(r => items.Any(i => i["json"].Any(f => Match(r, (JObject)f)))).ToList(), p);
                case "insert":
                    table.Rows.AddRange(items.Select(i => NewRow(table, (JObject)i["json"])).ToList());
                    return "0";
                case "update":
                    foreach (JObject i in items)
                    {
                        var json = (JObject)i["json"];
                        var key = (JObject)i["key"] ?? new JObject(table.Key.Select(k => new JProperty(k, json[k])));
                        if (key.Count == 0)
                        {
                            throw new Exception("no key for " + name);
                        }
                        foreach (var row in rows.Where(r => Match(r, key)))
                        {
                            Set(row, json, i["whitelist"]);
                        }
                    }
                    return "0";
                case "delete":
                    rows.RemoveAll(r => items.Any(i => Match(r, (JObject)i["json"])));
                    return "0";
            }
            throw new Exception("unknown mode " + mode);
        }

        // The page's rows encrypted; "1011" once a page asked for is past the last row.
        static string Page(List<Dictionary<string, string>> rows, Dictionary<string, string> p)
        {
            if (p.ContainsKey("limit"))
            {
                int limit = int.Parse(p["limit"]), page = p.ContainsKey("page") ? int.Parse(p["page"]) : 1;
                rows = rows.Skip((page - 1) * limit).Take(limit).ToList();
                if (rows.Count == 0)
                {
                    return "1011";
                }
            }
            return CryptString.EncryptString(JsonConvert.SerializeObject(rows));
        }

        static bool Match(Dictionary<string, string> row, JObject filter)
        {
            return filter.Properties().All(f => row.ContainsKey(f.Name) ? row[f.Name] == Str(f.Value) : throw new Exception("unknown column " + f.Name));
        }

        static Dictionary<string, string> NewRow(Table table, JObject src)
        {
            var row = table.Columns.ToDictionary(c => c, c => (string)null);
            Set(row, src, null);
            return row;
        }

        static void Set(Dictionary<string, string> row, JObject src, JToken whitelist)
        {
            foreach (var f in src.Properties())
            {
                if (!row.ContainsKey(f.Name))
                {
                    throw new Exception("unknown column " + f.Name);
                }
                if (whitelist == null || whitelist.Any(w => (string)w == f.Name))
                {
                    row[f.Name] = Str(f.Value);
                }
            }
        }

        // Every value is kept as the table would give it back: text, numbers as "12", bools as "1"/"0".
        static string Str(JToken v)
        {
            switch (v.Type)
            {
                case JTokenType.Null:
                    return null;
                case JTokenType.Boolean:
                    return (bool)v ? "1" : "0";
                default:
                    return Convert.ToString(((JValue)v).Value, CultureInfo.InvariantCulture);
            }
        }

        // v_timer: one row per filled time slot of each t_timer_template row, joined to m_shop.
        static List<Dictionary<string, string>> ViewTimer()
        {
            var rows = new List<Dictionary<string, string>>();
            foreach (var tt in Tables["t_timer_template"].Rows)
            {
                var shop = Tables["m_shop"].Rows.FirstOrDefault(s => s["shop_id"] == tt["shop_id"]);
                for (int n = 1; n <= 24 && shop != null; n++)
                {
                    if (!string.IsNullOrEmpty(tt["time" + n]))
                    {
                        rows.Add(Tables["v_timer"].Columns.ToDictionary(c => c, c => tt.ContainsKey(c + n) ? tt[c + n] : tt.ContainsKey(c) ? tt[c] : shop[c]));
                    }
                }
            }
            return rows;
        }

        // The portal pages: plain text, no auth, no encryption.
        static string Portal(string page, NameValueCollection form)
        {
            var themes = Tables["themelist"].Rows;
            var days = Tables["processingday"].Rows;
            switch (page)
            {
                case "getThemelist.php":
                    return JsonConvert.SerializeObject(themes);
                case "updateThemelistErr.php":
                    themes.Where(r => r["No"] == form["No"]).ToList().ForEach(r => r["Err"] = form["Err"]);
                    return "";
                case "getProcessingday.php":
                    return days.Count > 0 ? days[0]["day"] : "";
                case "updateProcessingday.php":
                    days.Where(r => r["day"] == form["OldDate"]).ToList().ForEach(r => r["day"] = form["NewDate"]);
                    return "";
            }
            throw new Exception("unknown page " + page);
        }
    }
}
