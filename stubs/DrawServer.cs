// Stand-in for the game's server: answers the /draw/*.php endpoints that Network posts to, on a
// loopback port, keeping players and games in memory. Not the real server; started by the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Stubs
{
    public class DrawServer : IDisposable
    {
        /// <summary>
        /// Word lists by language code: 0 english, 1 spanish, 2 norwegian.
        /// </summary>
        public static readonly string[][] Words =
        {
            new[] { "cat", "house", "tree", "car", "sun", "boat" },
            new[] { "gato", "casa", "arbol", "coche", "sol", "barco" },
            new[] { "katt", "hus", "tre", "bil", "sol", "bat" },
        };

        private class Game
        {
            public int Id, Language, Drawer;
            public List<int> Players = new List<int>();
            public string Word, Data;
            public HashSet<int> Guessed = new HashSet<int>();
            public List<string> Rounds = new List<string>();
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> names = new List<string>();
        private readonly List<Game> games = new List<Game>();
        private readonly Random random = new Random();

        public string Address { get; private set; }

        public DrawServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(Address + "/draw/");
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return; // closed
            }
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in new StreamReader(context.Request.InputStream).ReadToEnd().Split('&'))
            {
                string[] kv = pair.Split('=');
                if (kv.Length == 2)
                    form[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = Uri.UnescapeDataString(kv[1].Replace('+', ' '));
            }
            string reply;
            try
            {
                lock (games)
                {
                    reply = Answer(context.Request.Url.AbsolutePath, form);
                }
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                reply = e.Message;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private string Answer(string path, Dictionary<string, string> form)
        {
            if (path == "/draw/user.php")
            {
                string name = form["u"];
                if (!form.ContainsKey("p"))
                    return names.Contains(name) ? (names.IndexOf(name) + 1).ToString() : "No player is named " + name;
                if (name.Length == 0)
                    return "Choose a username";
                if (names.Contains(name))
                    return "The username " + name + " is taken";
                names.Add(name);
                return names.Count.ToString();
            }
            int user = int.Parse(form["u"]);
            if (path == "/draw/search.php")
                return string.Concat(names.Select((name, i) => i + 1 == user || !name.Contains(form["s"]) ? "" : (i + 1) + "%" + name + "\n"));
            if (path == "/draw/cg.php")
            {
                Game created = new Game { Id = games.Count + 1, Language = int.Parse(form["l"]) };
                created.Players.Add(user);
                foreach (string row in form["d"].Split('\n').Where(row => row.Length > 1))
                    created.Players.Add(int.Parse(row.Split('%')[0]));
                games.Add(created);
                return created.Id.ToString();
            }
            if (path == "/draw/w.php")
                return string.Join("#", Words[int.Parse(form["l"])].OrderBy(word => random.Next()).Take(3));
            if (path == "/draw/gl.php")
            {
                StringBuilder rows = new StringBuilder();
                foreach (Game g in games.Where(g => g.Players.Contains(user)))
                {
                    bool drawing = g.Players[g.Drawer] == user;
                    bool answered = drawing ? g.Data != null : g.Data == null || g.Guessed.Contains(user);
                    string others = string.Join("%", g.Players.Where(p => p != user).Select(p => names[p - 1]));
                    rows.Append(g.Id + "&" + others + "&" + (drawing ? 1 : 0) + "&" + (answered ? 1 : 0) + "\n");
                }
                return rows.ToString();
            }
            Game game = games[int.Parse(form["gId"]) - 1];
            if (path == "/draw/draw.php")
            {
                game.Word = form["word"];
                game.Data = form["data"];
                game.Rounds.Add(names[user - 1] + "&" + game.Word);
                return "";
            }
            if (path == "/draw/getdraw.php")
                return game.Word + "#" + game.Language + "#" + game.Data;
            if (path == "/draw/guess.php")
            {
                game.Guessed.Add(user);
                if (game.Guessed.Count == game.Players.Count - 1)
                {
                    game.Drawer = (game.Drawer + 1) % game.Players.Count;
                    game.Word = game.Data = null;
                    game.Guessed.Clear();
                }
                return string.Concat(game.Rounds.Select(round => round + "\n")) + "%";
            }
            throw new ArgumentException("No such endpoint: " + path);
        }
    }
}
