// Replacement of the Galnetix servers: the XML the client's parsers read. Every answer is UTF-8
// XML with a Content-Length; a failure is either HTTP 200 with status, code and desc (for the
// calls the client makes with WebClient) or HTTP 400 with the same body (for its HttpWebRequest
// calls).
namespace GalnetixServer
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Security;
    using System.Text;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using Microsoft.AspNetCore.Http;

    /// <summary>A request the server refuses: its code and description go into the failure body.</summary>
    public sealed class Failure : Exception
    {
        public Failure(int code, string description)
            : base(description)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }

    public static class Replies
    {
        /// <summary>What a WebClient call's failure carries besides status, code and desc, so the client's parser still finds its elements.</summary>
        public const string List = "<total>0</total><results/>";

        /// <summary>A failure of the home grid's layout.</summary>
        public const string Grid = "<datalist/>";

        /// <summary>A failure of the banner's layout.</summary>
        public const string Banner = "<banner/>";

        /// <summary>A failure of the play URL: its parser looks for the format element even then.</summary>
        public const string NoPlayUrls = "<results><3gphd></3gphd></results>";

        /// <summary>A failure with nothing more (details, votes, feedback).</summary>
        public const string Bare = "";

        private const string Declaration = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n";

        /// <summary>Runs a handler and writes its answer. failTail null means failures go out as HTTP 400.</summary>
        public static Task Run(HttpContext context, Catalogue catalogue, string failTail, Func<HttpContext, object> handler)
        {
            string body;
            int status = 200;
            try
            {
                lock (catalogue)
                {
                    if (Query(context, "pid") != catalogue.Partner)
                    {
                        throw new Failure(-1, "合作方编号无效");
                    }

                    object content = handler(context);
                    body = content as string ?? Declaration + new XElement("result", new XElement("status", "success"), content).ToString(SaveOptions.DisableFormatting);
                }
            }
            catch (Failure f)
            {
                status = failTail == null ? 400 : 200;
                body = Declaration + "<result><status>fail</status><code>" + f.Code.ToString(CultureInfo.InvariantCulture) + "</code><desc>" + SecurityElement.Escape(f.Message) + "</desc>" + failTail + "</result>";
            }

            return Send(context, status, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(body));
        }

        /// <summary>Runs an upload call, whose answer is plain text; a refusal goes out as HTTP 400 with its description. A partner id, where given, must be the partner's.</summary>
        public static Task Text(HttpContext context, Catalogue catalogue, Func<HttpContext, object> handler)
        {
            string body;
            int status = 200;
            try
            {
                lock (catalogue)
                {
                    if ((Query(context, "partnerid") ?? catalogue.Partner) != catalogue.Partner)
                    {
                        throw new Failure(-1, "合作方编号无效");
                    }

                    body = (string)handler(context);
                }
            }
            catch (Failure f)
            {
                status = 400;
                body = f.Message;
            }

            return Send(context, status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(body));
        }

        public static Task Send(HttpContext context, int status, string contentType, byte[] body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength = body.Length;
            return context.Response.Body.WriteAsync(body, 0, body.Length);
        }

        /// <summary>A query parameter, decoded as form data; null when absent.</summary>
        public static string Query(HttpContext context, string name)
        {
            return context.Request.Query.TryGetValue(name, out var value) ? value.ToString() : null;
        }

        /// <summary>A whole-number query parameter: its default when absent, a failure when not a number or below the least allowed.</summary>
        public static int Number(HttpContext context, string name, int fallback, int least)
        {
            string text = Query(context, name);
            int value;
            if (text == null)
            {
                return fallback;
            }

            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) || value < least)
            {
                throw new Failure(-1, "参数错误: " + name);
            }

            return value;
        }

        /// <summary>One page of a list (pg is 1-based, pz the page size), with the list's total.</summary>
        public static IEnumerable<object> Page<T>(HttpContext context, IEnumerable<T> items, Func<T, XElement> write)
        {
            int page = Number(context, "pg", 1, 1);
            int size = Number(context, "pz", 20, 1);
            List<T> all = items.ToList();
            yield return new XElement("total", all.Count);
            yield return new XElement("results", all.Skip((page - 1) * size).Take(size).Select(write));
        }

        public static XElement VideoItem(Catalogue catalogue, Video v)
        {
            return new XElement(
                "item",
                new XElement("videoid", v.Id),
                new XElement("title", v.Title),
                new XElement("img", catalogue.Images + "/" + v.Id + "_s.jpg"),
                new XElement("reputation", v.Reputation),
                new XElement("total_pv", v.Count(ActivityKind.Play, DateTime.MinValue)),
                new XElement("duration", v.Duration));
        }

        public static XElement Episode(Catalogue catalogue, Video v)
        {
            XElement item = VideoItem(catalogue, v);
            item.Add(new XElement("show_videostage", v.Stage), new XElement("cats", v.Channel.Name));
            return item;
        }

        public static XElement VideoDetail(Catalogue catalogue, Video v)
        {
            return new XElement(
                "results",
                new XElement("videoid", v.Id),
                new XElement("title", v.Title),
                new XElement("desc", v.Description),
                new XElement("img_hd", catalogue.Images + "/" + v.Id + "_l.jpg"),
                new XElement("total_pv", v.Count(ActivityKind.Play, DateTime.MinValue)),
                new XElement("total_up", v.Count(ActivityKind.Up, DateTime.MinValue)),
                new XElement("total_down", v.Count(ActivityKind.Down, DateTime.MinValue)),
                new XElement("total_fav", v.Count(ActivityKind.Favourite, DateTime.MinValue)),
                new XElement("reputation", v.Reputation),
                new XElement("duration", v.Duration),
                new XElement("pubdate", Date(v.Published)),
                new XElement("showid", v.Show == null ? string.Empty : v.Show.Id));
        }

        /// <summary>The elements a show has both in channel lists and in its detail.</summary>
        public static IEnumerable<XElement> ShowFields(Catalogue catalogue, Show s)
        {
            yield return new XElement("showid", s.Id);
            yield return new XElement("showname", s.Name);
            yield return new XElement("show_thumburl", catalogue.Images + "/" + s.Id + "_h.jpg");
            yield return new XElement("showtotal_vv", s.Count(ActivityKind.Play));
            yield return new XElement("reputation", Math.Round(s.Episodes.Average(v => v.Reputation), 1));
            yield return new XElement("showlength", s.Episodes[0].Duration);
            yield return new XElement("episode_total", s.EpisodeTotal);
            yield return new XElement("episode_last", s.Episodes.Count);
            yield return new XElement("firstepisode_videoid", s.Episodes[0].Id);
            yield return new XElement("lastepisode_videoid", s.Episodes[s.Episodes.Count - 1].Id);
        }

        public static XElement ShowItem(Catalogue catalogue, Show s)
        {
            return new XElement("item", ShowFields(catalogue, s), new XElement("show_vthumburl", catalogue.Images + "/" + s.Id + "_v.jpg"));
        }

        public static XElement ShowDetail(Catalogue catalogue, Show s)
        {
            return new XElement(
                "results",
                ShowFields(catalogue, s),
                new XElement("showdesc", s.Description),
                new XElement("showtotal_up", s.Count(ActivityKind.Up)),
                new XElement("showtotal_down", s.Count(ActivityKind.Down)),
                new XElement("showtotal_fav", s.Count(ActivityKind.Favourite)),
                new XElement("showtotal_comment", s.CommentCount),
                new XElement("showcreatetime", Date(s.Created)));
        }

        public static XElement CommentItem(Comment c)
        {
            return new XElement(
                "item",
                new XElement("id", c.Id),
                new XElement("content", c.Content),
                new XElement("name", c.Name),
                new XElement("post_source", c.Source),
                new XElement("time", Date(c.Time)),
                new XElement("uid", c.UserId));
        }

        /// <summary>A poster of the home page: a show, or a video that belongs to none.</summary>
        public static IEnumerable<XElement> Poster(Catalogue catalogue, Show s, Video v)
        {
            yield return new XElement("img", catalogue.Images + "/" + (s != null ? s.Id + "_h" : v.Id + "_l") + ".jpg");
            yield return new XElement("tid", s != null ? s.Id : v.Id);
            yield return new XElement("type", s != null ? "show" : "video");
            yield return new XElement("title", s != null ? s.Name : v.Title);
        }

        /// <summary>The play URL's answer. The format element's name starts with a digit, so it is written as text.</summary>
        public static string PlayUrls(Video v, string url)
        {
            return Declaration + "<result><status>success</status><results><3gphd><item><seconds>" + v.Duration.ToString(CultureInfo.InvariantCulture) + "</seconds><url>"
                + SecurityElement.Escape(url) + "</url><size>" + v.Size.ToString(CultureInfo.InvariantCulture) + "</size></item></3gphd></results></result>";
        }

        public static string Date(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
