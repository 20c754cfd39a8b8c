namespace Galnetix.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using Galnetix.Online;
    using Galnetix.Online.EventArguments;
    using Microsoft.Phone.Info;
    using Xunit;
    using static ServerFixture;

    /// <summary>
    /// The client's own calls (GalnetixService, UserLoginSession) against the servers' replacement.
    /// One class, so the login they keep in the phone's settings is used by one test at a time.
    /// </summary>
    public class ServerTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// Each test instance has its own service. Every request in a test, and the progress
        /// handler Upload adds, goes through this one object.
        /// </summary>
        private readonly GalnetixService service = new GalnetixService();

        /// <summary>
        /// xUnit makes a new instance per test, so this constructor runs before each test.
        /// </summary>
        public ServerTests()
        {
            // Clears any login a previous test left in the settings, so each test starts as a
            // signed-out user and must sign up or log in itself.
            UserLoginSession.UserLogout();
        }

        [Fact]
        public void HomeAndChannels()
        {
            // Only a subset is required, so the server may offer more channels than these ids.
            var channels = Call<VideoItemResultArgs<ChannelItemResult>>(h => service.GetChannelListCompleted += h, service.GetChannelListAsync);
            Assert.Subset(channels.Results.Select(c => c.ChannelId).ToHashSet(), new HashSet<string> { "97", "96", "85", "100", "95", "87", "84", "106" });
            var grid = Call<VideoItemResultArgs<PosterResultItems>>(h => service.GetNewPostersCompleted += h, service.GetNewPostersAsync);
            // The new-posters grid must come back in whole pages of 20, e.g. 20 or 40 items, never
            // 25.
            Assert.True(grid.State.Success && grid.Results.Length >= 20 && grid.Results.Length % 20 == 0);
            var banner = Call<VideoItemResultArgs<PosterResult>>(h => service.GetPostersCompleted += h, () => service.GetPostersAsync(new PosterArgs()));
            Assert.Contains(banner.Results, p => p.Type == "show" && p.VideoId.Length > 0);

            // Channel 91 holds 30 videos. Page 2 at 20 per page starts at item 21 and so holds the
            // remaining 30 - 20 = 10.
            var lastPage = Call<VideoItemResultArgs>(h => service.GetChannelVideosCompleted += h, () => service.GetChannelVideosAsync(new ChannelVideoArgs { ChannelId = "91", PageIndex = 2, PageSize = 20, OrderBy = 1 }));
            Assert.Equal(30, lastPage.Total);
            Assert.Equal(10, lastPage.Results.Length);
            // Channel "1" comes back unsuccessful with code -102 instead of an empty page.
            var noChannel = Call<VideoItemResultArgs>(h => service.GetChannelVideosCompleted += h, () => service.GetChannelVideosAsync(new ChannelVideoArgs { ChannelId = "1", PageIndex = 1, PageSize = 20, OrderBy = 1 }));
            Assert.False(noChannel.State.Success);
            Assert.Equal(-102, noChannel.State.Code);

            // The filter page sends "cat:value" from the filter groups: fewer shows, but some.
            var filters = Call<VideoItemResultArgs<FilterItemResult>>(h => service.GetFilterValuesCompleted += h, () => service.GetFilterValuesAsync(new FilterArgs { Type = "show", Cid = "97" }));
            // Builds the filter from the second group's category and the value at index
            // Title[0].ValueCount. With the values listed group after group, that index skips the
            // first group. For example, if the first group has 5 values, index 5 is the first
            // value of the second group.
            string filter = filters.Result.Title[1].Cat + ":" + filters.Result.Value[filters.Result.Title[0].ValueCount].Value;
            // A filter of just ":" selects nothing, so this call gives the unfiltered total to
            // compare with.
            var all = Call<VideoItemResultArgs<ShowItemResult>>(h => service.GetChannelShowsCompleted += h, () => service.GetChannelShowsAsync(new ChannelShowArgs { ChannelId = "97", PageIndex = 1, PageSize = 20, OrderBy = 2, Filter = ":" }));
            var some = Call<VideoItemResultArgs<ShowItemResult>>(h => service.GetChannelShowsCompleted += h, () => service.GetChannelShowsAsync(new ChannelShowArgs { ChannelId = "97", PageIndex = 1, PageSize = 20, OrderBy = 100, Filter = filter }));
            Assert.True(some.State.Success);
            // The filtered total must be at least 1 and strictly below the unfiltered one, so the
            // filter both matched and narrowed.
            Assert.InRange(some.Total, 1, all.Total - 1);
            // Shows asked for with OrderBy 2 must come sorted by play count, highest first. The
            // counts are parsed as ints so that "9" does not sort above "10".
            Assert.Equal(all.Results.Select(s => int.Parse(s.PlayCount)).OrderByDescending(n => n), all.Results.Select(s => int.Parse(s.PlayCount)));

            // Ranking and top lists are both paged by Offset starting at 1, not by PageIndex.
            var today = Call<VideoItemResultArgs>(h => service.GetRankingVideoCompleted += h, () => service.GetRankingVideoAsync(new RankingVideoArgs { Offset = 1, PageSize = 20, OrderBy = 2, Period = "today" }));
            var top = Call<VideoItemResultArgs>(h => service.GetTopVideoCompleted += h, () => service.GetTopVideosAsync(new TopVideoArgs { Offset = 1, PageSize = 20 }));
            Assert.True(today.State.Success && top.State.Success);
            Assert.Equal(20, today.Results.Length);
            // The two lists must differ, so the server does not answer both requests from one
            // source.
            Assert.NotEqual(top.Results.Select(v => v.VideoId), today.Results.Select(v => v.VideoId));
        }

        /// <summary>
        /// Follows one show down to its episodes and its first video, then exercises rating and
        /// commenting on that video.
        /// </summary>
        [Fact]
        public void DetailAndComments()
        {
            // PageSize 1 takes only the first show of channel 97.
            ShowItemResult show = Call<VideoItemResultArgs<ShowItemResult>>(h => service.GetChannelShowsCompleted += h, () => service.GetChannelShowsAsync(new ChannelShowArgs { ChannelId = "97", PageIndex = 1, PageSize = 1, OrderBy = 100, Filter = ":" })).Results[0];
            ShowDetailResult detail = Call<VideoItemResultArgs<ShowDetailResult>>(h => service.GetShowDetailsCompleted += h, () => service.GetShowDetailsAsync(new ShowDetailArgs { ShowId = show.ShowId })).Results[0];
            Assert.Equal(show.FirstVideoId, detail.FirstVideoId);
            var count = Call<VideoItemResultArgs>(h => service.GetShowVideosCompletedCount += h, () => service.GetShowVideosAsyncCount(new ShowVideoArgs { ShowId = show.ShowId, PageIndex = 1, PageSize = 1 }));
            // The episode count the count-only request reports must equal the show's last episode
            // number, e.g. a last episode of "12" means a Total of 12.
            Assert.Equal(int.Parse(show.LastEpisodeNumber), count.Total);
            var episodes = Call<VideoItemResultArgs>(h => service.GetShowVideosCompleted += h, () => service.GetShowVideosAsync(new ShowVideoArgs { ShowId = show.ShowId, PageIndex = 1, PageSize = 5 }));
            // The first five episodes must come back in episode order, stage "1" first.
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, episodes.Results.Select(v => v.Videostage));

            string id = show.FirstVideoId;
            VideoDetailResult video = Detail(id);
            Assert.Equal(show.ShowId, video.ShowId);
            // Related videos must fill the page of 10 without including the video they were asked
            // for.
            var related = Call<VideoItemResultArgs>(h => service.GetRelatedVideosCompleted += h, () => service.GetRelatedVideosAsync(new RelatedVideoArgs { VideoId = id, Offset = 1, PageSize = 10 }));
            Assert.Equal(10, related.Results.Length);
            Assert.DoesNotContain(related.Results, v => v.VideoId == id);
            Assert.True(Call<VideoItemResultArgs<object>>(h => service.EvaluateVideoCompleted += h, () => service.EvaluateVideoAsync(new EvaluateVideoArgs { VideoId = id, EvaluateOption = EvaluateOptions.Up })).State.Success);
            // Rating up adds exactly one to TotalUp, read through a fresh detail request.
            Assert.Equal(video.TotalUp + 1, Detail(id).TotalUp);
            // An unknown video id gives code -101 rather than an empty result.
            var missing = Call<VideoItemResultArgs<VideoDetailResult>>(h => service.GetVideoDetailsCompleted += h, () => service.GetVideoDetailsAsync(new VideoDetailArgs { VideoId = "nothing" }));
            Assert.Equal(-101, missing.State.Code);

            // Commenting needs a logged-in account, so a new one is registered and logged in
            // first.
            SignUp("commenter");
            int before = Comments(id).Results.Length;
            // The content mixes CJK text, "&" and "#", so it only comes back equal if the request
            // encodes it correctly.
            NewCommentArgs comment = new NewCommentArgs { VideoId = id, Content = "第一次来 & 再来 #2", CommentTempId = "t1" };
            Assert.True(Call<NewCommentResultArgs>(h => service.NewCommentCompleted += h, () => service.NewCommentAsync(comment)).State.Success);
            var after = Comments(id);
            // The new comment comes first in the list, and its CommentTotal already counts it.
            Assert.Equal((before + 1, before + 1), (after.Results.Length, after.Results[0].CommentTotal));
            Assert.Equal(("第一次来 & 再来 #2", "commenter"), (after.Results[0].Content, after.Results[0].Name));
            // Sending the same comment args again, same CommentTempId included, is refused with
            // -400.
            Assert.Equal(-400, Call<NewCommentResultArgs>(h => service.NewCommentCompleted += h, () => service.NewCommentAsync(comment)).State.Code);
        }

        /// <summary>
        /// Covers the device id, registration and login, and then the per-user lists: favourites,
        /// history, feedback and uploads.
        /// </summary>
        [Fact]
        public void AccountsAndUserLists()
        {
            // With UUID removed, GetUuid has to create and store a new one.
            IsolatedStorageSettings.ApplicationSettings.Remove("UUID");
            UserLoginSession.GetUuid();
            // The id is stored after the call has returned, so the test polls the settings for up
            // to 30 seconds.
            Assert.True(SpinWait.SpinUntil(() => IsolatedStorageSettings.ApplicationSettings.Contains("UUID"), TimeSpan.FromSeconds(30)));
            // A phone that gives no device id still starts.
            object deviceId = DeviceExtendedProperties.Values["DeviceUniqueId"];
            // Only needs to return without throwing while the property is absent.
            DeviceExtendedProperties.Values.Remove("DeviceUniqueId");
            try
            {
                UserLoginSession.GetUuid();
            }
            finally
            {
                // Restored even if GetUuid throws, so later tests still see the phone's device id.
                DeviceExtendedProperties.Values["DeviceUniqueId"] = deviceId;
            }

            // SignUp also logs in, so the user name and session cookie below come from this
            // account.
            SignUp("lin");
            Assert.Equal("lin", UserLoginSession.GetUserName());
            // The session cookie must be 32 uppercase hex digits.
            Assert.Matches("^[0-9A-F]{32}$", UserLoginSession.GetUserLoginCookie()["YOUKUSESSID"].Value);
            // Same puid "lin" with a different e-mail: the name alone is enough for a refusal.
            UserRegResult taken = Call<UserRegResult>(h => service.RegisterUserCompleted += h, () => service.RegisterUserAsync(new UserRegArgs { puid = "lin", email = "other@galnetix.example", pwd = "secret1" }));
            Assert.Equal((-4, "用户名存在"), (taken.State.Code, taken.State.Description));

            // One args object is reused for add, add again, remove and the delete at the end, all
            // against video v91_001.
            var add = new AddOrRemoveVideoArgs { VideoId = "v91_001" };
            Assert.True(Call<VideoItemResultArgs<object>>(h => service.AddFavoriteVideoCompleted += h, () => service.AddFavoriteVideoAsync(add)).State.Success);
            // Adding a favourite that is already there is refused with -4, so the list holds it
            // once.
            Assert.Equal(-4, Call<VideoItemResultArgs<object>>(h => service.AddFavoriteVideoCompleted += h, () => service.AddFavoriteVideoAsync(add)).State.Code);
            Assert.Equal("v91_001", Favourites().Results.Single().VideoId);
            Assert.True(Call<VideoItemResultArgs<object>>(h => service.RemoveFavoriteVideoCompleted += h, () => service.RemoveFavoriteVideoAsync(add)).State.Success);
            // Total must drop to 0 after the remove, not just the page.
            Assert.Equal(0, Favourites().Total);

            // Playing a video records it in the history list that GetPlayListVideo returns.
            Call<PlayHistoryArgsResult>(h => service.PlayHistoryCompleted += h, () => service.PlayHistoryAsync(new PlayHistoryArgs { Vid = "v91_002" }));
            Assert.Equal("v91_002", Call<VideoItemResultArgs>(h => service.GetPlayListVideoCompleted += h, () => service.GetPlayListVideoAsync(new FavoriteVideoArgs { PageSize = 30 })).Results.Single().VideoId);
            Assert.True(Call<VideoItemResultArgs<object>>(h => service.SendFeedbackCompleted += h, () => service.SendFeedbackAsync(new FeedbackArgs { Description = "很好", FeedbackItems = "2|5", Guid = "g" })).State.Success);

            // A session the server does not know is "not logged in", whatever the phone thinks.
            UserLoginSession.RefreshLoginSession("lin", "stale", "v", "y");
            // The phone still holds "lin" as logged in, but the session value is not one the
            // server issued.
            var stale = Favourites();
            Assert.Equal((-2, "用户尚未登录"), (stale.State.Code, stale.State.Description));

            // A wrong password is refused with -4; the right one logs "demo" in, and demo owns
            // uploads.
            var wrong = Call<UserLoginResult>(h => service.LoginUserCompleted += h, () => service.LoginUserAsync(new UserLoginArgs { uname = "demo", pwd = "wrong1" }));
            Assert.Equal(-4, wrong.State.Code);
            Assert.True(Call<UserLoginResult>(h => service.LoginUserCompleted += h, () => service.LoginUserAsync(new UserLoginArgs { uname = "demo", pwd = "galnetix" })).State.Success);
            VideoItemResult[] uploads = Uploads().Results;
            Assert.True(Call<VideoItemResultArgs<object>>(h => service.DeleteUploadVideoCompleted += h, () => service.DeleteUploadVideoAsync(new AddOrRemoveVideoArgs { VideoId = uploads[0].VideoId })).State.Success);
            // Deleting one upload lowers the server's upload total by one.
            Assert.Equal(uploads.Length - 1, Uploads().Total);
            // v91_001 is not among demo's uploads, so the delete is refused with -4 and a message.
            var notMine = Call<VideoItemResultArgs<object>>(h => service.DeleteUploadVideoCompleted += h, () => service.DeleteUploadVideoAsync(add));
            Assert.Equal((-4, "无权限删除"), (notMine.State.Code, notMine.State.Description));
        }

        [Fact]
        public void Search()
        {
            // The first recommended word and its weight are read before searching for it.
            SearchRecommendResult recommended = Call<VideoItemResultArgs<SearchRecommendResult>>(h => service.GetSearchRecommendCompleted += h, () => service.GetSearchRecommendAsync(null)).Results[0];
            var found = Call<VideoItemResultArgs>(h => service.SearchVideoCompleted += h, () => service.SearchVideoAsnyc(new SearchArgs { SearchWord = recommended.RecommendWord, PageOffset = 1, PageSize = 5 }));
            Assert.Equal(5, found.Results.Length);
            // Searching for the recommended word raises its weight by exactly one, as seen in a
            // second recommend request.
            Assert.Equal(recommended.Weight + 1, Call<VideoItemResultArgs<SearchRecommendResult>>(h => service.GetSearchRecommendCompleted += h, () => service.GetSearchRecommendAsync(null)).Results[0].Weight);
            // Suggestions for the word's first character must include the full word with a
            // positive count.
            var suggested = Call<VideoItemResultArgs<SearchSuggestionResult>>(h => service.GetSearchSuggestionCompleted += h, () => service.GetSearchSuggestionAsync(new SearchSuggestionArgs { SearchWord = recommended.RecommendWord.Substring(0, 1) }));
            Assert.Contains(suggested.Results, s => s.SuggestWord == recommended.RecommendWord && s.Count > 0);
            // An empty search word is refused with -1 instead of returning everything.
            var nothing = Call<VideoItemResultArgs>(h => service.SearchVideoCompleted += h, () => service.SearchVideoAsnyc(new SearchArgs { SearchWord = string.Empty, PageOffset = 1, PageSize = 5 }));
            Assert.Equal(-1, nothing.State.Code);
        }

        /// <summary>
        /// Reads ratings under a culture whose decimal separator is a comma. Under de-DE, "." is
        /// the group separator, so a culture-sensitive parse of "6.7" yields 67 instead of 6.7.
        /// </summary>
        [Fact]
        public void RatingsOnACommaDecimalPhone()
        {
            CultureInfo phone = CultureInfo.CurrentCulture;
            // Changes the current thread's culture, so the finally block must restore it for the
            // tests that follow.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The server writes ratings out of 10 with a decimal point, e.g. 6.7.
                var top = Call<VideoItemResultArgs>(h => service.GetTopVideoCompleted += h, () => service.GetTopVideosAsync(new TopVideoArgs { Offset = 1, PageSize = 20 }));
                var channel = Call<VideoItemResultArgs>(h => service.GetChannelVideosCompleted += h, () => service.GetChannelVideosAsync(new ChannelVideoArgs { ChannelId = "91", PageIndex = 1, PageSize = 20, OrderBy = 1 }));
                var shows = Call<VideoItemResultArgs<ShowItemResult>>(h => service.GetChannelShowsCompleted += h, () => service.GetChannelShowsAsync(new ChannelShowArgs { ChannelId = "97", PageIndex = 1, PageSize = 20, OrderBy = 100, Filter = ":" }));
                var episodes = Call<VideoItemResultArgs>(h => service.GetShowVideosCompleted += h, () => service.GetShowVideosAsync(new ShowVideoArgs { ShowId = shows.Results[0].ShowId, PageIndex = 1, PageSize = 20 }));
                var found = Call<VideoItemResultArgs>(h => service.SearchVideoCompleted += h, () => service.SearchVideoAsnyc(new SearchArgs { SearchWord = shows.Results[0].ShowName, PageOffset = 1, PageSize = 20 }));
                // Ratings from every list kind (top, channel, episodes, search and shows) must all
                // lie in 0 to 10, so a value misread as 67 fails here.
                Assert.All(new[] { top, channel, episodes, found }.SelectMany(list => list.Results).Select(v => v.Reputation).Concat(shows.Results.Select(s => s.Reputation)), r => Assert.InRange(r, 0, 10));
            }
            finally
            {
                CultureInfo.CurrentCulture = phone;
            }
        }

        [Fact]
        public void PlayUrl()
        {
            var play = Call<VideoItemResultArgs<VideoPlayUrlResult>>(h => service.GetVideoPlayUrlsCompleted += h, () => service.GetVideoPlayUrlsAsync(new VideoPlayUrlArgs { VideoId = "v92_001" }));
            // Success alone is not enough; PlayCode must also be "200".
            Assert.Equal((true, "200"), (play.State.Success, play.State.PlayCode));
            Assert.Equal("http://media.galnetix.com/media/v92_001.mp4", play.Results[0].VideoUrl);
            var media = (HttpWebRequest)WebRequest.Create(play.Results[0].VideoUrl);
            // AddRange(100) asks for bytes 100 to the end. For a 1000-byte file the answer is 206
            // Partial Content with 900 bytes.
            media.AddRange(100);
            using (var response = (HttpWebResponse)media.GetResponse())
            {
                Assert.Equal((HttpStatusCode.PartialContent, play.Results[0].Size - 100L), (response.StatusCode, response.ContentLength));
            }

            int plays = int.Parse(Detail("v92_001").PlayCount);
            // This report raises no Completed event to wait on, so the play count is polled until
            // it grows by one, for up to 30 seconds.
            service.VvPushInterface(new PlayHistoryArgs { Vid = "v92_001", PlayType = "net", PlayCode = "200" });
            Assert.True(SpinWait.SpinUntil(() => int.Parse(Detail("v92_001").PlayCount) == plays + 1, TimeSpan.FromSeconds(30)));

            var missing = Call<VideoItemResultArgs<VideoPlayUrlResult>>(h => service.GetVideoPlayUrlsCompleted += h, () => service.GetVideoPlayUrlsAsync(new VideoPlayUrlArgs { VideoId = "nothing" }));
            // Even when unsuccessful, Results is an empty array rather than null.
            Assert.Equal((false, -101, 0), (missing.State.Success, missing.State.Code, missing.Results.Length));
        }

        /// <summary>
        /// Uploads a 600000-byte file while signed out, then signed in with a pause at the halfway
        /// point and an app exit, then resumes it once with a changed file and once with the
        /// original.
        /// </summary>
        [Fact]
        public void Upload()
        {
            // Byte i is i*7 + i/1000, truncated to a byte. The i/1000 term keeps the bytes from
            // repeating every 256, so the reversed file used later differs from the original and
            // fails the MD5 check.
            byte[] file = Enumerable.Range(0, 600000).Select(i => (byte)(i * 7 + i / 1000)).ToArray();
            // Starts set, so the upload runs until PausedHalfway resets it.
            var pause = new ManualResetEvent(true);
            var recording = new PausedHalfway(file, pause);
            var upload = new VideoUploadArgs { VideoStream = recording, PauseEvent = pause, title = "海边的一天", tags = "旅行 海边", catIds = 92 };
            // Without a login the upload is refused with -12.
            Assert.Equal(-12, Uploaded(() => service.UploadVideoAsync(upload)).State.Code);

            // The user pauses halfway and leaves the app: the upload breaks off, to be resumed.
            SignUp("uploader");
            var progress = new List<double>();
            // Locked because the test reads the list while the handler may still be adding to it.
            service.UploadVideoProgressChanged += (s, e) => { lock (progress) progress.Add(e.Percent); };
            VideoUploadResult result = Uploaded(() =>
            {
                service.UploadVideoAsync(upload);
                // Waits until the upload has read past byte 300000, where PausedHalfway has reset
                // the pause event.
                Assert.True(recording.Paused.WaitOne(TimeSpan.FromSeconds(30)));
                // The exit signal is set before the upload is released, so the upload sees it as
                // soon as it continues.
                SuperUploadServerConnector.ExitApplicationEvent.Set();
                pause.Set();
            });
            // Cleared again, or every later upload in this process would stop as an app exit.
            SuperUploadServerConnector.ExitApplicationEvent.Reset();
            // An upload stopped by the app exit ends with -9, and the returned result is what the
            // resume takes.
            Assert.Equal(-9, result.State.Code);
            lock (progress)
            {
                // Progress may only rise, never fall. The range shows the upload stopped well
                // after its start and before its end.
                Assert.Equal(progress.OrderBy(p => p), progress);
                Assert.InRange(progress.Max(), 11, 89);
            }

            // Resumed with a file that changed meanwhile, it fails the MD5 check; resumed with the file, it is done.
            result.VideoStream = new MemoryStream(file.Reverse().ToArray());
            // The same bytes in reverse order give a different MD5, so the resume is refused with
            // -10.
            Assert.Equal(-10, Uploaded(() => service.ResumeUploadVideoAsync(result)).State.Code);
            result.VideoStream = new MemoryStream(file);
            // With the original bytes the resume completes. VideoPKResult then holds the new
            // video's id.
            Assert.True(Uploaded(() => service.ResumeUploadVideoAsync(result)).State.Success);

            string id = result.VideoPKResult;
            Assert.Contains(Uploads().Results, v => v.VideoId == id && v.Title == "海边的一天");
            Assert.Contains(Call<VideoItemResultArgs>(h => service.SearchVideoCompleted += h, () => service.SearchVideoAsnyc(new SearchArgs { SearchWord = "海边的一天", PageOffset = 1, PageSize = 5 })).Results, v => v.VideoId == id);
            var play = Call<VideoItemResultArgs<VideoPlayUrlResult>>(h => service.GetVideoPlayUrlsCompleted += h, () => service.GetVideoPlayUrlsAsync(new VideoPlayUrlArgs { VideoId = id }));
            // The bytes downloaded from the play URL must equal the uploaded file exactly.
            Assert.Equal(file, new WebClient().DownloadData(play.Results[0].VideoUrl));
        }

        /// <summary>
        /// Starts an upload or resume through start and returns the args of UploadVideoCompleted.
        /// </summary>
        private VideoUploadResult Uploaded(Action start)
        {
            return Call<VideoUploadResult>(h => service.UploadVideoCompleted += h, start);
        }

        /// <summary>
        /// Registers with the name as puid, then logs in by the e-mail built from the name. Both
        /// must succeed, and the phone is left logged in as that account.
        /// </summary>
        private void SignUp(string name)
        {
            Assert.True(Call<UserRegResult>(h => service.RegisterUserCompleted += h, () => service.RegisterUserAsync(new UserRegArgs { puid = name, email = name + "@galnetix.example", pwd = "secret1" })).State.Success);
            Assert.True(Call<UserLoginResult>(h => service.LoginUserCompleted += h, () => service.LoginUserAsync(new UserLoginArgs { uname = name + "@galnetix.example", pwd = "secret1" })).State.Success);
        }

        /// <summary>
        /// Returns the first detail result, so an unknown id fails on an empty Results.
        /// </summary>
        private VideoDetailResult Detail(string id)
        {
            return Call<VideoItemResultArgs<VideoDetailResult>>(h => service.GetVideoDetailsCompleted += h, () => service.GetVideoDetailsAsync(new VideoDetailArgs { VideoId = id })).Results[0];
        }

        private VideoItemResultArgs<CommentResult> Comments(string id)
        {
            // Comments are paged by Offset starting at 1, at 20 per page.
            return Call<VideoItemResultArgs<CommentResult>>(h => service.GetCommentsCompleted += h, () => service.GetCommentsAsync(new CommentArgs { VideoId = id, Offset = 1, PageSize = 20 }));
        }

        /// <summary>
        /// Reads the logged-in user's favourites, at most 12 per page. A stale session shows in its
        /// State code.
        /// </summary>
        private VideoItemResultArgs Favourites()
        {
            return Call<VideoItemResultArgs>(h => service.GetFavoriteVideoCompleted += h, () => service.GetFavoriteVideoAsync(new FavoriteVideoArgs { Fields = "vid|titl|repu|img|pv", Offset = 1, PageSize = 12 }));
        }

        private VideoItemResultArgs Uploads()
        {
            // Reads the logged-in user's uploads in the same shape as Favourites. Total counts
            // them all, not just the page.
            return Call<VideoItemResultArgs>(h => service.GetUploadVideoCompleted += h, () => service.GetUploadVideoAsync(new UploadVideoArgs { Fields = "vid|titl|repu|img|pv", Offset = 1, PageSize = 12 }));
        }

        /// <summary>A recording whose user pauses its upload once the upload has passed halfway.</summary>
        private sealed class PausedHalfway : MemoryStream
        {
            /// <summary>
            /// The upload's pause event, shared with VideoUploadArgs.PauseEvent.
            /// </summary>
            private readonly ManualResetEvent pause;

            public PausedHalfway(byte[] data, ManualResetEvent pause)
                : base(data)
            {
                this.pause = pause;
            }

            /// <summary>
            /// Set once the stream has passed halfway, so the test knows the upload is now paused.
            /// </summary>
            public ManualResetEvent Paused { get; } = new ManualResetEvent(false);

            public override long Position
            {
                get
                {
                    return base.Position;
                }

                set
                {
                    // Moves the stream first, so the reader's position is right even when this set
                    // triggers the pause.
                    base.Position = value;
                    // Fires only on the first set past Length / 2, e.g. past 300000 for the
                    // 600000-byte file. WaitOne(0) checks without blocking. Once Paused is set,
                    // later sets leave the pause event alone, so the test's Set lets the upload
                    // run on.
                    if (value > Length / 2 && !Paused.WaitOne(0))
                    {
                        // Resetting the shared event is what pauses the upload, and Paused tells
                        // the waiting test.
                        pause.Reset();
                        Paused.Set();
                    }
                }
            }
        }
    }
}
