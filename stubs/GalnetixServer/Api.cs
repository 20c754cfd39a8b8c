// Replacement of the Galnetix servers: what each API call does. Every handler runs under the
// catalogue's lock, reads its query, changes the state and returns the children of the answer's
// root (after its status), or throws a Failure with the code the client knows.
namespace GalnetixServer
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;
    using Galnetix.Online;
    using Microsoft.AspNetCore.Http;
    using static Replies;

    public sealed class Api
    {
        private const string NotLoggedIn = "用户尚未登录";

        private const string NoVideo = "视频不存在";

        private static readonly Regex EmailPattern = new Regex(@"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$");

        /// <summary>The session cookie is named as the client names it: the 4th cookie that UserLoginSession.GetUserLoginCookie makes.</summary>
        private static readonly string SessionCookie = CookieNames(typeof(UserLoginSession).GetMethod("GetUserLoginCookie"))[3];

        private readonly Catalogue catalogue;

        private readonly string uploadHost;

        /// <summary>uploadHost: where the upload socket listens (port 80).</summary>
        public Api(Catalogue catalogue, string uploadHost)
        {
            this.catalogue = catalogue;
            this.uploadHost = uploadHost;
        }

        /// <summary>E1: registers the device (its id is raw base64, so '+' stays '+') and gives it a guid that stays the same.</summary>
        public object Initial(HttpContext c)
        {
            string raw = (c.Request.QueryString.Value ?? string.Empty).TrimStart('?');
            string part = raw.Split('&').FirstOrDefault(p => p.StartsWith("deviceid=", StringComparison.Ordinal));
            string device = part == null ? string.Empty : Uri.UnescapeDataString(part.Substring("deviceid=".Length));
            if (device.Length == 0)
            {
                throw new Failure(-1, "参数错误: deviceid");
            }

            string guid;
            if (!catalogue.Devices.TryGetValue(device, out guid))
            {
                guid = Guid.NewGuid().ToString("N").ToUpperInvariant();
                catalogue.Devices[device] = guid;
            }

            return new XElement("guid", guid);
        }

        /// <summary>E2: by nick name or e-mail, with the password's MD5. The session goes out as four cookies.</summary>
        public object Login(HttpContext c)
        {
            string name = Query(c, "uname") ?? string.Empty;
            string md5 = Query(c, "pwd") ?? string.Empty;
            User user = catalogue.Users.FirstOrDefault(u => u.Name == name || string.Equals(u.Email, name, StringComparison.OrdinalIgnoreCase));
            if (user == null || !string.Equals(user.PasswordMd5, md5, StringComparison.OrdinalIgnoreCase))
            {
                throw new Failure(-1, "用户名或密码错误");
            }

            string token = Token();
            catalogue.Sessions[token] = user;
            c.Response.Headers.Append("Set-Cookie", "u=" + Uri.EscapeDataString(user.Name) + "; path=/");
            c.Response.Headers.Append("Set-Cookie", "k=" + token + "; path=/");
            c.Response.Headers.Append("Set-Cookie", "v=" + Catalogue.Md5(user.Id + token) + "; path=/");
            c.Response.Headers.Append("Set-Cookie", SessionCookie + "=" + Token() + "; path=/");
            return null;
        }

        /// <summary>E3: codes 0 (bad name, e-mail or password), 1 (name taken), 2 (e-mail taken).</summary>
        public object Register(HttpContext c)
        {
            string name = Query(c, "puid");
            string email = Query(c, "email");
            string password = Query(c, "pwd");
            if (string.IsNullOrWhiteSpace(name) || name.Length > 16 || email == null || !EmailPattern.IsMatch(email) || password == null || password.Length < 6 || password.Length > 16)
            {
                throw new Failure(0, "用户名或email非法");
            }

            if (catalogue.Users.Any(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new Failure(1, "用户名存在");
            }

            if (catalogue.Users.Any(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase)))
            {
                throw new Failure(2, "email存在");
            }

            catalogue.AddUser(name, email, password);
            return null;
        }

        /// <summary>E4: newest first.</summary>
        public object Favourites(HttpContext c)
        {
            return Page(c, CurrentUser(c).Favourites, v => VideoItem(catalogue, v));
        }

        /// <summary>E5: codes -1 (no id), -2 (not logged in), -3 (no such video), -4 (already a favourite).</summary>
        public object AddFavourite(HttpContext c)
        {
            User user = CurrentUser(c);
            string id = Query(c, "vid");
            if (string.IsNullOrEmpty(id))
            {
                throw new Failure(-1, "参数错误");
            }

            Video v = catalogue.Video(id) ?? throw new Failure(-3, NoVideo);
            if (user.Favourites.Contains(v))
            {
                throw new Failure(-4, "已收藏");
            }

            user.Favourites.Insert(0, v);
            v.Activities.Add(new Activity { Kind = ActivityKind.Favourite, Time = DateTime.Now, User = user });
            return null;
        }

        /// <summary>E6: the ids are comma-separated; code -3 when none of them was a favourite.</summary>
        public object RemoveFavourites(HttpContext c)
        {
            User user = CurrentUser(c);
            string ids = Query(c, "vid");
            if (string.IsNullOrEmpty(ids))
            {
                throw new Failure(-1, "参数错误");
            }

            List<Video> removed = user.Favourites.Where(v => ids.Split(',').Contains(v.Id)).ToList();
            if (removed.Count == 0)
            {
                throw new Failure(-3, "删除失败");
            }

            foreach (Video v in removed)
            {
                user.Favourites.Remove(v);
                v.Activities.RemoveAll(a => a.Kind == ActivityKind.Favourite && a.User == user);
            }

            return null;
        }

        /// <summary>E7: the latest pz plays; the client never asks for a second page, so the total is what is sent.</summary>
        public object History(HttpContext c)
        {
            List<Video> recent = CurrentUser(c).History.Take(Number(c, "pz", 30, 1)).ToList();
            return new object[] { new XElement("total", recent.Count), new XElement("results", recent.Select(v => VideoItem(catalogue, v))) };
        }

        /// <summary>E8</summary>
        public object AddHistory(HttpContext c)
        {
            User user = CurrentUser(c);
            Video v = catalogue.Video(Query(c, "vid")) ?? throw new Failure(-3, NoVideo);
            user.History.Remove(v);
            user.History.Insert(0, v);
            return null;
        }

        /// <summary>E9: the user's own videos, newest first.</summary>
        public object Uploads(HttpContext c)
        {
            User user = CurrentUser(c);
            return Page(c, catalogue.Videos.Values.Where(v => v.Owner == user).OrderByDescending(v => v.Published), v => VideoItem(catalogue, v));
        }

        /// <summary>E10: all the listed videos or none; codes -1 (no such video) and -2 (not the user's, or not logged in).</summary>
        public object DeleteUploads(HttpContext c)
        {
            User user = CurrentUser(c);
            List<Video> videos = (Query(c, "vid") ?? string.Empty).Split(',').Select(id => catalogue.Video(id) ?? throw new Failure(-1, "删除失败")).ToList();
            if (videos.Any(v => v.Owner != user))
            {
                throw new Failure(-2, "无权限删除");
            }

            videos.ForEach(catalogue.RemoveVideo);
            return null;
        }

        /// <summary>E11: kept as it came, which may be cut short where the client's text made a fragment.</summary>
        public object Feedback(HttpContext c)
        {
            catalogue.Feedback.Add(c.Request.QueryString.Value);
            return null;
        }

        /// <summary>E12: the rankings (by period) and a channel's videos (by cid), ordered by ob.</summary>
        public object Hot(HttpContext c)
        {
            IEnumerable<Video> videos = catalogue.Videos.Values;
            string channelId = Query(c, "cid");
            if (channelId != null)
            {
                videos = (catalogue.Channel(channelId) ?? throw new Failure(-102, "频道不存在")).Videos;
            }

            DateTime since;
            switch (Query(c, "period"))
            {
                case null:
                    since = DateTime.MinValue;
                    break;
                case "today":
                    since = DateTime.Now.AddDays(-1);
                    break;
                case "week":
                    since = DateTime.Now.AddDays(-7);
                    break;
                case "month":
                    since = DateTime.Now.AddMonths(-1);
                    break;
                default:
                    throw new Failure(-1, "参数错误: period");
            }

            return Page(c, Catalogue.Order(videos, Number(c, "ob", 2, int.MinValue), since), v => VideoItem(catalogue, v));
        }

        /// <summary>E13: the most played of all.</summary>
        public object Top(HttpContext c)
        {
            return Page(c, Catalogue.Order(catalogue.Videos.Values, 2, DateTime.MinValue), v => VideoItem(catalogue, v));
        }

        /// <summary>E14: the most played shows, then the most played video outside any show.</summary>
        public object Banner(HttpContext c)
        {
            IEnumerable<XElement> shows = catalogue.Shows.OrderByDescending(s => s.Count(ActivityKind.Play)).Take(4)
                .Select(s => new XElement("item", Poster(catalogue, s, null), new XElement("vid", s.Episodes[0].Id)));
            Video single = Catalogue.Order(catalogue.Videos.Values.Where(v => v.Show == null), 2, DateTime.MinValue).First();
            return new XElement("banner", shows, new XElement("item", Poster(catalogue, null, single), new XElement("vid", single.Id)));
        }

        /// <summary>E15: one section of exactly 20 posters per grid channel (the app shows the first 4 of each): its shows, then its videos, most played first.</summary>
        public object Grid(HttpContext c)
        {
            var sections = new XElement("datalist");
            foreach (Channel channel in catalogue.GridChannels)
            {
                List<XElement> items = channel.Shows.OrderByDescending(s => s.Count(ActivityKind.Play))
                    .Select(s => new XElement("item", Poster(catalogue, s, null), new XElement("pv", s.Count(ActivityKind.Play))))
                    .Concat(Catalogue.Order(channel.Videos, 2, DateTime.MinValue).Select(v => new XElement("item", Poster(catalogue, null, v), new XElement("pv", v.Count(ActivityKind.Play, DateTime.MinValue)))))
                    .Take(20).ToList();
                if (items.Count == 20)
                {
                    sections.Add(new XElement("item", new XElement("title", channel.Name), new XElement("result", items)));
                }
            }

            return sections;
        }

        /// <summary>E16</summary>
        public object Channels(HttpContext c)
        {
            return new XElement("results", catalogue.Channels.Select(ch => new XElement("item", new XElement("id", ch.Id), new XElement("name", ch.Name))));
        }

        /// <summary>E17: a show channel's shows, filtered by "cat:value" (":" for none) and ordered by ob (1 newest, 2 plays, 3 comments, else the catalogue's order).</summary>
        public object Shows(HttpContext c)
        {
            Channel channel = catalogue.Channel(Query(c, "cid"));
            if (channel == null || channel.Shows.Count == 0)
            {
                throw new Failure(-102, "频道不存在");
            }

            IEnumerable<Show> shows = channel.Shows;
            string[] filter = (Query(c, "filter") ?? ":").Split(':', 2);
            if (filter[0].Length > 0 || (filter.Length > 1 && filter[1].Length > 0))
            {
                if (!channel.Filters.Any(f => f.Cat == filter[0]) || filter.Length < 2)
                {
                    throw new Failure(-1, "参数错误: filter");
                }

                shows = shows.Where(s => s.Attributes[filter[0]] == filter[1]);
            }

            switch (Number(c, "ob", 100, int.MinValue))
            {
                case 1:
                    shows = shows.OrderByDescending(s => s.Created);
                    break;
                case 2:
                    shows = shows.OrderByDescending(s => s.Count(ActivityKind.Play));
                    break;
                case 3:
                    shows = shows.OrderByDescending(s => s.CommentCount);
                    break;
            }

            return Page(c, shows, s => ShowItem(catalogue, s));
        }

        /// <summary>E18: the channel's filter groups, each with its values.</summary>
        public object Filters(HttpContext c)
        {
            string type = Query(c, "type");
            if (type != "show" && type != "video")
            {
                throw new Failure(-1, "参数错误: type");
            }

            Channel channel = catalogue.Channel(Query(c, "cid")) ?? throw new Failure(-102, "频道不存在");
            return new XElement("results", channel.Filters.Select(f => new XElement(
                "item",
                new XElement("title", f.Title),
                new XElement("cat", f.Cat),
                new XElement("items", f.Values.Select(value => new XElement("item", new XElement("title", value)))))));
        }

        /// <summary>E19</summary>
        public object ShowDetail(HttpContext c)
        {
            return Replies.ShowDetail(catalogue, FindShow(c));
        }

        /// <summary>E20: the aired episodes in stage order; the count call reads only the total.</summary>
        public object ShowVideos(HttpContext c)
        {
            return Page(c, FindShow(c).Episodes, v => Episode(catalogue, v));
        }

        /// <summary>E21</summary>
        public object VideoDetail(HttpContext c)
        {
            return Replies.VideoDetail(catalogue, FindVideo(c));
        }

        /// <summary>E22: the other episodes of its show, then the most played of its channel.</summary>
        public object Related(HttpContext c)
        {
            Video video = FindVideo(c);
            IEnumerable<Video> episodes = video.Show == null ? Enumerable.Empty<Video>() : video.Show.Episodes;
            return Page(c, episodes.Concat(Catalogue.Order(video.Channel.Videos, 2, DateTime.MinValue)).Distinct().Where(v => v != video), v => VideoItem(catalogue, v));
        }

        /// <summary>E23: newest first.</summary>
        public object Comments(HttpContext c)
        {
            return Page(c, FindVideo(c).Comments, CommentItem);
        }

        /// <summary>E24: codes -2 (not logged in), -106 (empty), -401 (too long), -400 (the same again).</summary>
        public object AddComment(HttpContext c)
        {
            User user = CurrentUser(c);
            Video video = FindVideo(c);
            string content = Query(c, "content");
            if (string.IsNullOrWhiteSpace(content))
            {
                throw new Failure(-106, "参数错误");
            }

            if (content.Length > 300)
            {
                throw new Failure(-401, "内容过长");
            }

            if (video.Comments.Any(x => x.UserId == user.Id && x.Content == content))
            {
                throw new Failure(-400, "评论重复");
            }

            video.Comments.Insert(0, new Comment { Id = catalogue.NewId("c"), Content = content, Name = user.Name, UserId = user.Id, Source = Query(c, "os") ?? "WindowsPhone", Time = DateTime.Now });
            return null;
        }

        /// <summary>E25: a vote up or down (no cookies come with it).</summary>
        public object Evaluate(HttpContext c)
        {
            Video video = FindVideo(c);
            switch ((string)c.Request.RouteValues["option"])
            {
                case "up":
                    video.Activities.Add(new Activity { Kind = ActivityKind.Up, Time = DateTime.Now });
                    return null;
                case "down":
                    video.Activities.Add(new Activity { Kind = ActivityKind.Down, Time = DateTime.Now });
                    return null;
                default:
                    throw new Failure(-1, "参数错误");
            }
        }

        /// <summary>E26: one file; its URL answers with a redirect (E27).</summary>
        public object PlayUrls(HttpContext c)
        {
            Video video = FindVideo(c);
            return Replies.PlayUrls(video, "http://" + Program.ApiHost + "/play/" + video.Id + ".mp4");
        }

        /// <summary>E29: a play begins; it counts in the rankings.</summary>
        public object Play(HttpContext c)
        {
            Video video = catalogue.Video(Query(c, "id")) ?? throw new Failure(-101, NoVideo);
            video.Activities.Add(new Activity { Kind = ActivityKind.Play, Time = DateTime.Now });
            catalogue.PlayLog.Add(c.Request.QueryString.Value);
            return null;
        }

        /// <summary>E30: the keyword is the path's last part before ".xml"; each search that finds something adds to the recommended keywords.</summary>
        public object Search(HttpContext c)
        {
            string word = ((string)c.Request.RouteValues["keyword"] ?? string.Empty).Trim();
            word = word.EndsWith(".xml", StringComparison.Ordinal) ? word.Substring(0, word.Length - 4).Trim() : word;
            if (word.Length == 0)
            {
                throw new Failure(-1, "请输入关键词");
            }

            List<Video> found = catalogue.Search(word).ToList();
            int weight;
            if (found.Count > 0)
            {
                catalogue.Keywords.TryGetValue(word, out weight);
                catalogue.Keywords[word] = weight + 1;
            }

            return Page(c, found, v => VideoItem(catalogue, v));
        }

        /// <summary>E31: show names, keywords and titles that hold the typed text, with how many videos each finds.</summary>
        public object Suggest(HttpContext c)
        {
            string word = Query(c, "keywords");
            if (string.IsNullOrWhiteSpace(word))
            {
                throw new Failure(-1, "请输入关键词");
            }

            IEnumerable<string> words = catalogue.Shows.Select(s => s.Name).Concat(catalogue.Keywords.Keys).Concat(catalogue.Videos.Values.Where(v => v.Show == null).Select(v => v.Title));
            var found = words.Distinct().Where(w => w.Contains(word.Trim(), StringComparison.OrdinalIgnoreCase))
                .Select(w => new { w, count = catalogue.Search(w).Count() }).Where(x => x.count > 0).OrderByDescending(x => x.count).Take(Number(c, "pz", 8, 1));
            return new XElement("results", found.Select(x => new XElement("item", new XElement("keyword", x.w), new XElement("count", x.count))));
        }

        /// <summary>E32: the keywords with the greatest weight.</summary>
        public object Recommend(HttpContext c)
        {
            return new XElement("results", catalogue.Keywords.OrderByDescending(k => k.Value).Take(Number(c, "pz", 8, 1))
                .Select(k => new XElement("item", new XElement("title", k.Key), new XElement("weight", k.Value))));
        }

        /// <summary>U1: the host whose port 80 takes the upload socket.</summary>
        public object UploadInit(HttpContext c)
        {
            CurrentUser(c);
            return uploadHost;
        }

        /// <summary>U2: a new upload of the user, by its sid; errorcode 1 (no title), 2 (tags shorter than 2), 5 (no such channel).</summary>
        public object UploadInfo(HttpContext c)
        {
            User user = CurrentUser(c);
            string title = (Query(c, "title") ?? string.Empty).Trim();
            string tags = (Query(c, "tags") ?? string.Empty).Trim();
            Channel channel = catalogue.Channel(Query(c, "catIds"));
            int error = title.Length == 0 ? 1 : tags.Length < 2 ? 2 : channel == null ? 5 : 0;
            string sid = "0";
            if (error == 0)
            {
                sid = catalogue.NewId(string.Empty);
                catalogue.UploadTasks[sid] = new UploadTask { Owner = user, Title = title, Tags = tags, Memo = Query(c, "memo"), Channel = channel };
            }

            return "{\"sid\":" + sid + ",\"errorcode\":" + error + ",\"desc\":\"\"}";
        }

        /// <summary>U3: a new file id of the user, which the upload socket then fills.</summary>
        public object UploadFileId(HttpContext c)
        {
            string id = Token().ToLowerInvariant();
            catalogue.UploadFiles[id] = new UploadFile { Owner = CurrentUser(c) };
            return id;
        }

        /// <summary>U5: the user's whole file becomes a video of the upload, and its id is the answer; "false" when the file is not whole or its size or MD5 differ, and after an MD5 that differs the bytes are dropped, to be sent again.</summary>
        public object UploadFinish(HttpContext c)
        {
            User user = CurrentUser(c);
            string sid = Query(c, "sid") ?? string.Empty;
            string fileId = Query(c, "fileid") ?? string.Empty;
            UploadTask task;
            UploadFile file;
            if (!catalogue.UploadTasks.TryGetValue(sid, out task) || task.Owner != user || !catalogue.UploadFiles.TryGetValue(fileId, out file) || file.Owner != user)
            {
                throw new Failure(-1, "上传任务不存在");
            }

            bool whole = file.Data != null && file.Received == file.Data.Length && Query(c, "filesize") == file.Data.Length.ToString(CultureInfo.InvariantCulture);
            if (!whole || !string.Equals(Convert.ToHexString(MD5.HashData(file.Data)), Query(c, "md5"), StringComparison.OrdinalIgnoreCase))
            {
                file.Received = whole ? 0 : file.Received;
                return "false";
            }

            catalogue.UploadTasks.Remove(sid);
            catalogue.UploadFiles.Remove(fileId);
            Video v = catalogue.AddVideo(catalogue.NewId("u" + user.Id + "_"), task.Title, task.Channel, 60, DateTime.Now);
            v.Owner = user;
            v.Tags = task.Tags;
            v.Description = task.Memo ?? v.Description;
            v.Data = file.Data;
            return v.Id;
        }

        /// <summary>E27: the play URL sends the player on to the media file.</summary>
        public IResult Redirect(HttpContext c)
        {
            lock (catalogue)
            {
                Video video = catalogue.Video((string)c.Request.RouteValues["vid"]);
                return video == null ? Results.NotFound() : Results.Redirect(catalogue.Media + "/media/" + video.Id + ".mp4");
            }
        }

        /// <summary>E28: the media file, with ranges: the uploaded bytes, or bytes made up for the video (an MP4 type box, then a pattern).</summary>
        public IResult Media(HttpContext c)
        {
            byte[] data;
            lock (catalogue)
            {
                Video video = catalogue.Video((string)c.Request.RouteValues["vid"]);
                if (video == null)
                {
                    return Results.NotFound();
                }

                data = video.Data;
                if (data == null)
                {
                    data = new byte[video.Size];
                    byte[] head = Encoding.ASCII.GetBytes("\0\0\0\x18" + "ftypmp42\0\0\0\0mp42isom");
                    int seed = video.Id.Sum(ch => ch);
                    for (int i = 0; i < data.Length; i++)
                    {
                        data[i] = i < head.Length ? head[i] : (byte)((i * 31) ^ seed);
                    }
                }
            }

            return Results.Bytes(data, "video/mp4", enableRangeProcessing: true);
        }

        /// <summary>The names given to new Cookie(name, value) in a method, from its IL: the first string loaded (ldstr) before each such constructor (newobj).</summary>
        private static List<string> CookieNames(MethodInfo method)
        {
            byte[] il = method.GetMethodBody().GetILAsByteArray();
            var strings = new List<string>();
            var names = new List<string>();
            for (int i = 0, mark = 0; i + 4 < il.Length; i++)
            {
                int token = BitConverter.ToInt32(il, i + 1);
                if (il[i] == 0x72 && il[i + 4] == 0x70)
                {
                    strings.Add(method.Module.ResolveString(token));
                    i += 4;
                }
                else if (il[i] == 0x73 && il[i + 4] == 0x0A && method.Module.ResolveMethod(token).DeclaringType == typeof(Cookie))
                {
                    names.Add(strings[mark]);
                    mark = strings.Count;
                    i += 4;
                }
            }

            return names;
        }

        private static string Token()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        }

        private User CurrentUser(HttpContext c)
        {
            User user;
            string token = c.Request.Cookies["k"];
            if (token == null || !catalogue.Sessions.TryGetValue(token, out user))
            {
                throw new Failure(-2, NotLoggedIn);
            }

            return user;
        }

        private Video FindVideo(HttpContext c)
        {
            return catalogue.Video((string)c.Request.RouteValues["vid"]) ?? throw new Failure(-101, NoVideo);
        }

        private Show FindShow(HttpContext c)
        {
            return catalogue.Show((string)c.Request.RouteValues["showid"]) ?? throw new Failure(-103, "节目不存在");
        }
    }
}
