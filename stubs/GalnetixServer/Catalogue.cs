// Replacement of the Galnetix servers: the state they keep, in memory. The catalogue (channels,
// shows and episodes, videos, filters, home-page layout, keywords) is built from catalogue.xml
// beside the server; users, sessions, devices, favourites, history, comments, votes, plays,
// feedback, searches and uploads are added by the requests.
namespace GalnetixServer
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml.Linq;

    public enum ActivityKind
    {
        Play,
        Up,
        Down,
        Favourite,
    }

    /// <summary>One thing done to a video at a time: rankings count these over a period.</summary>
    public sealed class Activity
    {
        public DateTime Time { get; set; }

        public ActivityKind Kind { get; set; }

        public User User { get; set; }
    }

    public sealed class Comment
    {
        public string Id { get; set; }

        public string Content { get; set; }

        public string Name { get; set; }

        public string UserId { get; set; }

        public string Source { get; set; }

        public DateTime Time { get; set; }
    }

    public sealed class Filter
    {
        public string Cat { get; set; }

        public string Title { get; set; }

        public string[] Values { get; set; }
    }

    public sealed class Channel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public List<Filter> Filters { get; } = new List<Filter>();

        public List<Show> Shows { get; } = new List<Show>();

        public List<Video> Videos { get; } = new List<Video>();
    }

    public sealed class Show
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Channel Channel { get; set; }

        public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();

        public int EpisodeTotal { get; set; }

        /// <summary>The aired episodes, in stage order.</summary>
        public List<Video> Episodes { get; } = new List<Video>();

        public DateTime Created { get; set; }

        public int Count(ActivityKind kind)
        {
            return Episodes.Sum(v => v.Count(kind, DateTime.MinValue));
        }

        public int CommentCount
        {
            get { return Episodes.Sum(v => v.Comments.Count); }
        }
    }

    public sealed class Video
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Tags { get; set; }

        public Channel Channel { get; set; }

        public Show Show { get; set; }

        /// <summary>The episode's stage: its number, or its air date for variety shows.</summary>
        public string Stage { get; set; }

        public int Duration { get; set; }

        public DateTime Published { get; set; }

        /// <summary>The user who uploaded it, or null for the catalogue's own videos.</summary>
        public User Owner { get; set; }

        /// <summary>The uploaded file, or null: the media bytes are then generated.</summary>
        public byte[] Data { get; set; }

        public List<Activity> Activities { get; } = new List<Activity>();

        /// <summary>Newest first.</summary>
        public List<Comment> Comments { get; } = new List<Comment>();

        public int Count(ActivityKind kind, DateTime since)
        {
            return Activities.Count(a => a.Kind == kind && a.Time >= since);
        }

        /// <summary>The rating out of 10, from the votes up and down.</summary>
        public double Reputation
        {
            get
            {
                int up = Count(ActivityKind.Up, DateTime.MinValue);
                return Math.Round(10.0 * (up + 1) / (up + Count(ActivityKind.Down, DateTime.MinValue) + 2), 1);
            }
        }

        public int Size
        {
            get { return Data != null ? Data.Length : 16384 + Duration * 500; }
        }
    }

    public sealed class User
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        /// <summary>MD5 of the password, upper-case hex.</summary>
        public string PasswordMd5 { get; set; }

        /// <summary>Newest first.</summary>
        public List<Video> Favourites { get; } = new List<Video>();

        /// <summary>Most recently played first, each video once.</summary>
        public List<Video> History { get; } = new List<Video>();
    }

    /// <summary>An upload's details (addInfo), kept by its sid until the finish makes the video.</summary>
    public sealed class UploadTask
    {
        public User Owner { get; set; }

        public string Title { get; set; }

        public string Tags { get; set; }

        public string Memo { get; set; }

        public Channel Channel { get; set; }
    }

    /// <summary>A file of an upload (genFileID), filled in order by the upload socket: kept by its file id, so a paused or broken upload goes on where it stopped.</summary>
    public sealed class UploadFile
    {
        public User Owner { get; set; }

        /// <summary>Null until the socket's create gives the size.</summary>
        public byte[] Data { get; set; }

        /// <summary>How many of the first bytes have come.</summary>
        public int Received { get; set; }
    }

    /// <summary>The servers' whole state. Callers hold its lock while they read or change it.</summary>
    public sealed class Catalogue
    {
        private readonly Random random;

        private int nextId;

        public Catalogue(string file)
        {
            XElement root = XDocument.Load(file).Root;
            Partner = (string)root.Attribute("partner");
            Images = (string)root.Attribute("images");
            Media = (string)root.Attribute("media");
            random = new Random((int)root.Attribute("seed"));
            Now = DateTime.Now;
            int perChannel = (int)root.Attribute("videos");
            XElement[] comments = root.Elements("comment").ToArray();

            foreach (XElement c in root.Elements("channel"))
            {
                var channel = new Channel { Id = (string)c.Attribute("id"), Name = (string)c.Attribute("name") };
                int length = (int)c.Attribute("length");
                Channels.Add(channel);
                foreach (XElement f in c.Elements("filter"))
                {
                    channel.Filters.Add(new Filter { Cat = (string)f.Attribute("cat"), Title = (string)f.Attribute("title"), Values = f.Value.Split('|') });
                }

                foreach (XElement s in c.Elements("show"))
                {
                    var show = new Show { Id = "s" + channel.Id + "_" + (channel.Shows.Count + 1).ToString("00"), Name = (string)s.Attribute("name"), Description = s.Value, Channel = channel, EpisodeTotal = (int)s.Attribute("episodes") };
                    foreach (Filter f in channel.Filters)
                    {
                        show.Attributes[f.Cat] = (string)s.Attribute(f.Cat);
                    }

                    channel.Shows.Add(show);
                    int aired = (int)s.Attribute("aired");
                    show.Created = Now.AddDays(-7 * aired - random.Next(1, 60));
                    for (int stage = 1; stage <= aired; stage++)
                    {
                        DateTime published = show.Created.AddDays(7 * stage);
                        string number = channel.Id == "85" ? published.ToString("yyyy-MM-dd") : stage.ToString();
                        Video v = AddVideo(show.Id + "_" + stage.ToString("00"), aired == 1 ? show.Name : show.Name + " " + number, channel, length, published);
                        v.Show = show;
                        v.Stage = number;
                        v.Description = show.Description;
                        v.Tags = channel.Name + " " + show.Name + " " + string.Join(" ", show.Attributes.Values);
                        show.Episodes.Add(v);
                    }
                }

                string[] stems = ((string)c.Attribute("titles") ?? string.Empty).Split('|', StringSplitOptions.RemoveEmptyEntries);
                for (int n = 0; stems.Length > 0 && n < perChannel; n++)
                {
                    string title = stems[n % stems.Length] + " 第" + (n / stems.Length + 1) + "期";
                    AddVideo("v" + channel.Id + "_" + (n + 1).ToString("000"), title, channel, length, Now.AddHours(-random.Next(1, 24 * 90)));
                }
            }

            foreach (XElement u in root.Elements("user"))
            {
                User user = AddUser((string)u.Attribute("name"), (string)u.Attribute("email"), (string)u.Attribute("password"));
                foreach (XElement up in u.Elements("upload"))
                {
                    Video v = AddVideo("u" + user.Id + "_" + (Videos.Values.Count(x => x.Owner == user) + 1), up.Value, Channel((string)up.Attribute("channel")), 60, Now.AddDays(-random.Next(1, 30)));
                    v.Owner = user;
                    v.Tags = (string)up.Attribute("tags");
                }
            }

            // Every video gets plays, votes, favourites and comments spread over the last 60 days,
            // more of them lately, so that each ranking period has its own order.
            foreach (Video v in Videos.Values)
            {
                foreach (ActivityKind kind in Enum.GetValues<ActivityKind>())
                {
                    int count = random.Next(0, kind == ActivityKind.Play ? 80 : kind == ActivityKind.Down ? 4 : 12);
                    for (int i = 0; i < count; i++)
                    {
                        v.Activities.Add(new Activity { Kind = kind, Time = PastTime() });
                    }
                }

                for (int i = random.Next(0, 4); i > 0 && comments.Length > 0; i--)
                {
                    XElement c = comments[random.Next(comments.Length)];
                    v.Comments.Add(new Comment { Id = NewId("c"), Content = c.Value, Name = (string)c.Attribute("by"), UserId = "0", Source = "WindowsPhone", Time = PastTime() });
                }

                v.Comments.Sort((a, b) => b.Time.CompareTo(a.Time));
            }

            GridChannels = root.Element("grid").Value.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Channel).ToList();
            foreach (XElement k in root.Elements("keyword"))
            {
                Keywords[k.Value] = (int)k.Attribute("weight");
            }
        }

        /// <summary>The partner id that every API request must carry as pid.</summary>
        public string Partner { get; private set; }

        /// <summary>Where images are said to be: the start of every img URL.</summary>
        public string Images { get; private set; }

        /// <summary>Where the media files are: the start of every redirected play URL.</summary>
        public string Media { get; private set; }

        /// <summary>The time the catalogue was built: the seeded activity lies before it.</summary>
        public DateTime Now { get; private set; }

        public List<Channel> Channels { get; } = new List<Channel>();

        /// <summary>Every video by id, in the order they were added.</summary>
        public Dictionary<string, Video> Videos { get; } = new Dictionary<string, Video>();

        /// <summary>The channels whose sections make up the home grid, in order.</summary>
        public List<Channel> GridChannels { get; private set; }

        /// <summary>Recommended keywords and their weight; every search adds one.</summary>
        public Dictionary<string, int> Keywords { get; } = new Dictionary<string, int>();

        public List<User> Users { get; } = new List<User>();

        /// <summary>Logged-in users by their session token (the k cookie).</summary>
        public Dictionary<string, User> Sessions { get; } = new Dictionary<string, User>();

        /// <summary>The guid given to each device id.</summary>
        public Dictionary<string, string> Devices { get; } = new Dictionary<string, string>();

        /// <summary>Each feedback and each play statistic, as the query strings that carried them.</summary>
        public List<string> Feedback { get; } = new List<string>();

        public List<string> PlayLog { get; } = new List<string>();

        /// <summary>Uploads by sid, and their files by file id.</summary>
        public Dictionary<string, UploadTask> UploadTasks { get; } = new Dictionary<string, UploadTask>();

        public Dictionary<string, UploadFile> UploadFiles { get; } = new Dictionary<string, UploadFile>();

        public IEnumerable<Show> Shows
        {
            get { return Channels.SelectMany(c => c.Shows); }
        }

        public Channel Channel(string id)
        {
            return Channels.FirstOrDefault(c => c.Id == id);
        }

        public Video Video(string id)
        {
            Video v;
            return id != null && Videos.TryGetValue(id, out v) ? v : null;
        }

        public Show Show(string id)
        {
            return Shows.FirstOrDefault(s => s.Id == id);
        }

        public string NewId(string prefix)
        {
            return prefix + (++nextId).ToString(CultureInfo.InvariantCulture);
        }

        public static string Md5(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        public User AddUser(string name, string email, string password)
        {
            var user = new User { Id = (Users.Count + 1).ToString(CultureInfo.InvariantCulture), Name = name, Email = email, PasswordMd5 = Md5(password) };
            Users.Add(user);
            return user;
        }

        public Video AddVideo(string id, string title, Channel channel, int length, DateTime published)
        {
            var v = new Video { Id = id, Title = title, Description = "None", Tags = channel.Name, Channel = channel, Duration = length * random.Next(70, 131) / 100, Published = published };
            Videos.Add(id, v);
            channel.Videos.Add(v);
            return v;
        }

        /// <summary>Takes a video out of the catalogue and of every user's lists.</summary>
        public void RemoveVideo(Video v)
        {
            Videos.Remove(v.Id);
            v.Channel.Videos.Remove(v);
            foreach (User u in Users)
            {
                u.Favourites.Remove(v);
                u.History.Remove(v);
            }
        }

        /// <summary>Videos whose title, tags or show name hold every word of the text, best matches first.</summary>
        public IEnumerable<Video> Search(string text)
        {
            string[] words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return Videos.Values
                .Select(v => new { v, ranks = words.Select(w => Rank(v.Title, w) * 2 + Math.Max(Rank(v.Tags, w), v.Show == null ? 0 : Rank(v.Show.Name, w))).ToList() })
                .Where(x => x.ranks.Count > 0 && x.ranks.All(r => r > 0))
                .OrderByDescending(x => x.ranks.Sum())
                .ThenByDescending(x => x.v.Count(ActivityKind.Play, DateTime.MinValue))
                .Select(x => x.v);
        }

        /// <summary>Videos ordered as the ob parameter says: 1 newest, 3 comments, 4 favourites, 5 votes up, else plays; counted since the given time.</summary>
        public static IEnumerable<Video> Order(IEnumerable<Video> videos, int orderBy, DateTime since)
        {
            switch (orderBy)
            {
                case 1:
                    return videos.OrderByDescending(v => v.Published);
                case 3:
                    return videos.OrderByDescending(v => v.Comments.Count(c => c.Time >= since)).ThenByDescending(v => v.Comments.Count);
                case 4:
                    return videos.OrderByDescending(v => v.Count(ActivityKind.Favourite, since));
                case 5:
                    return videos.OrderByDescending(v => v.Count(ActivityKind.Up, since));
                default:
                    return videos.OrderByDescending(v => v.Count(ActivityKind.Play, since)).ThenByDescending(v => v.Count(ActivityKind.Play, DateTime.MinValue));
            }
        }

        private static int Rank(string text, string word)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }

            int at = text.IndexOf(word, StringComparison.OrdinalIgnoreCase);
            return at == 0 ? 2 : at > 0 ? 1 : 0;
        }

        private DateTime PastTime()
        {
            double days = random.NextDouble();
            return Now.AddDays(-60 * days * days);
        }
    }
}
