// Stand-in for the ranking server (RankService.ashx): keeps each user's best score per board and answers the ranking XML.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace RankServer
{
    /// <summary>
    /// GET /RankService.ashx?act=a&amp;userId=&amp;userName=&amp;eScore=&amp;dScore=&amp;cScore=&amp;oScore= records the user's name and
    /// scores, then answers every board's top list and the user's own place:
    /// &lt;ranklist&gt;&lt;eRank&gt;&lt;user value="SCORE"&gt;NAME&lt;/user&gt;…&lt;/eRank&gt;…&lt;eUserRank&gt;&lt;rank value="PLACE"&gt;NAME&lt;/rank&gt;&lt;/eUserRank&gt;…
    /// Boards e, d, c keep the highest score; board o (occupy) keeps the lowest time. A score of 0 or less is no score, and
    /// so is an occupy time of 9999 or more (the game's "no time yet"). The own place is left out on a board without a score.
    /// </summary>
    public sealed class RankService : IDisposable
    {
        public const int TOP = 50;
        public const int NO_TIME = 9999;
        static readonly string[] Boards = { "e", "d", "c", "o" };

        sealed class User
        {
            public string name = string.Empty;
            public readonly int[] best = new int[4];
        }

        readonly Dictionary<string, User> _users = new Dictionary<string, User>();
        HttpListener _listener;

        /// <summary>The service address to give the game (RANK_SERVER_URL).</summary>
        public string Url { get; private set; }

        /// <summary>Serves http://127.0.0.1:PORT/RankService.ashx on a background thread.</summary>
        public void Start(int port)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            Url = "http://127.0.0.1:" + port + "/RankService.ashx";
            new Thread(serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            if (_listener != null) _listener.Close();
            _listener = null;
        }

        void serve()
        {
            HttpListener listener = _listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                string body = ctx.Request.Url.AbsolutePath.EndsWith("/RankService.ashx", StringComparison.OrdinalIgnoreCase)
                    ? Answer(ctx.Request.QueryString) : null;
                ctx.Response.StatusCode = body == null ? 400 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? "bad request");
                ctx.Response.ContentType = body == null ? "text/plain" : "text/xml; charset=utf-8";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        /// <summary>The XML answer to one request, or null when it is not act=a with a userId.</summary>
        public string Answer(NameValueCollection query)
        {
            string id = query["userId"];
            if (query["act"] != "a" || string.IsNullOrEmpty(id)) return null;
            lock (_users)
            {
                User user;
                if (!_users.TryGetValue(id, out user)) _users[id] = user = new User();
                if (!string.IsNullOrEmpty(query["userName"])) user.name = query["userName"];
                for (int b = 0; b < Boards.Length; b++)
                {
                    int score;
                    if (!int.TryParse(query[Boards[b] + "Score"], out score) || score <= 0 || (b == 3 && score >= NO_TIME)) continue;
                    if (user.best[b] == 0 || (b == 3 ? score < user.best[b] : score > user.best[b])) user.best[b] = score;
                }
                XElement root = new XElement("ranklist");
                for (int b = 0; b < Boards.Length; b++)
                {
                    int board = b;
                    List<User> ranked = _users.Values.Where(u => u.best[board] > 0)
                        .OrderBy(u => board == 3 ? u.best[board] : -u.best[board]).ToList();
                    root.Add(new XElement(Boards[b] + "Rank",
                        ranked.Take(TOP).Select(u => new XElement("user", new XAttribute("value", u.best[board]), u.name))));
                    int place = ranked.IndexOf(user);
                    if (place >= 0)
                        root.Add(new XElement(Boards[b] + "UserRank", new XElement("rank", new XAttribute("value", place + 1), user.name)));
                }
                return root.ToString(SaveOptions.DisableFormatting);
            }
        }
    }
}
