/*
 * Drives the app as a user would, through the phone object from Start: picking pivot tabs, tapping
 * list items and app bar buttons, scrolling and answering message boxes. Each result is checked
 * against the rendered Screen text, the view models, and answers fetched straight from the same
 * server through a separate GalnetixService. The class fixture supplies one Catalogue that every
 * test shares, so a test that edits it does so under lock(server) and undoes the edit in finally.
 * Where two commands must race, both run inside one Dispatcher.UI.Invoke, so the second request
 * goes out before the first reply can be handled on the UI thread. Settle then lets the replies
 * land before the check.
 */
namespace Galnetix.Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using Galnetix.Models;
    using Galnetix.Online;
    using Galnetix.Online.EventArguments;
    using Galnetix.Services;
    using Galnetix.ViewModels;
    using Galnetix.Views;
    using PhoneHost;
    using Xunit;
    using static PhoneTests;
    using static ServerFixture;

    /// <summary>
    /// The browsing jobs as a user does them on the phone (channels and filters, rankings, search,
    /// a video's detail with comments, rating and favourites, playback), checked against what the
    /// servers' replacement then answers.
    /// </summary>
    public class BrowseJobTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// Used only by the helpers at the end, to ask the server directly what a list should hold.
        /// Each helper hands Call a subscription to one Completed event and the matching Async
        /// request, then reads Results from the event arguments it returns.
        /// </summary>
        private readonly GalnetixService service = new GalnetixService();

        /// <summary>
        /// xUnit gives every test of this class the same fixture, so this catalogue is shared: any
        /// edit must be locked and reverted, as the later tests do.
        /// </summary>
        private readonly GalnetixServer.Catalogue server;

        public BrowseJobTests(ServerFixture fixture)
        {
            server = fixture.Catalogue;
        }

        [Fact]
        public void ChannelTabsAndAFilterValueListTheServersShows()
        {
            using (var phone = Start())
            {
                // Pinning a channel shows the start screen with its tile; a second pin of it only updates the tile.
                phone.Select("MainPivot", 1);
                // Item 0 of the channel list, with the pin entry given instead of null. The screen
                // check below expects channel id 97 and its name in the tile's navigation address.
                phone.Item("ItemsControl#2", 0, "固定到开始屏幕");
                Assert.Contains("start screen: [0] \"电视剧\" /Views/ChannelPageView.xaml?ChannelId=97&ChannelName=电视剧", phone.Screen());
                phone.Back();
                phone.Item("ItemsControl#2", 0, "固定到开始屏幕");
                Assert.IsType<MainPageView>(phone.Page);
                Assert.Single(Microsoft.Phone.Shell.ShellTile.ActiveTiles);

                // A null entry opens the item itself, here channel 97's page.
                phone.Item("ItemsControl#2", 0, null);
                var channel = Assert.IsType<ChannelPageView>(phone.Page);
                // Each tab's ListBox name is paired with the OrderBy its list should match, and
                // the tab index is the array index. So tab 1 (listBox1) must equal the server's
                // OrderBy 3 list with filter ":".
                var tabs = new[] { ("listBox", 2), ("listBox1", 3), ("listBox2", 1) };
                for (int tab = 0; tab < tabs.Length; tab++)
                {
                    phone.Select("pivotControl", tab);
                    // Titles flattens the two-show rows, and Assert.Equal compares in order, so
                    // the tab must keep the server's order and not just its set.
                    Assert.Equal(Shows(tabs[tab].Item2, ":"), Titles(Named<ListBox>(channel, tabs[tab].Item1)));
                }

                // The list has run out: no more is offered, until another channel's list is loaded.
                phone.Select("pivotControl", 0);
                // The drag draws the short list to its end, after which the shared ChannelPage
                // view model's most-viewed context must offer no further page.
                phone.Scroll("listBox");
                Assert.False(ViewModelLocator.ChannelPage.ContextMostViewed.LoadVideoCommandVisible);
                phone.Back();
                // Opening another channel (item 3) reloads the same context, which turns the flag
                // back on. Channel 0 is then reopened fresh for the filter checks.
                phone.Item("ItemsControl#2", 3, null);
                Assert.True(ViewModelLocator.ChannelPage.ContextMostViewed.LoadVideoCommandVisible);
                phone.Back();
                phone.Item("ItemsControl#2", 0, null);
                channel = Assert.IsType<ChannelPageView>(phone.Page);

                phone.Select("pivotControl", 3);
                // The fourth tab lists four filter values; only the first two are matched here.
                Assert.Contains("ItemsControl#1 (ItemsControl) 4 items: \"古装\", \"武侠\"", phone.Screen());
                phone.Item("ItemsControl#1", 1, null);
                var filter = Assert.IsType<Filter>(phone.Page);
                Assert.Contains("\"武侠\"", phone.Screen());
                // Pins the server's answer for OrderBy 100 with filter genre:武侠 to one show, so
                // the next check compares the filter page against a known list rather than an
                // empty one.
                Assert.Equal(new[] { "江湖夜雨" }, Shows(100, "genre:武侠"));
                Assert.Equal(new[] { "江湖夜雨" }, Titles(Named<ListBox>(filter, "listBox")));
            }
        }

        [Fact]
        public void RankingTabsTakeAPeriodAndLoadMore()
        {
            using (var phone = Start())
            {
                phone.Select("MainPivot", 2);
                // Tapping this entry opens the ranking page on its second pivot item, as the
                // SelectedIndex=1 check shows.
                phone.Tap("评论榜");
                Assert.IsType<RankingPageView>(phone.Page);
                RankingPageViewModel ranking = ViewModelLocator.RankingPage;
                Assert.Contains("SelectedIndex=1: [0] \"播放榜\"", phone.Screen());
                // The comment list must equal the server's OrderBy 3, today, page 1 answer.
                Assert.Equal(Ranked(3, "today", 1), Ids(ranking.ContextMostComment.VideoList));

                phone.Select("Pivot#1", 0);
                phone.Tap("周榜");
                phone.Tap("加载更多");
                // Picking the week period reloads page 1, and load-more appends page 2 after it.
                // Concat keeps page 1 first, so a list that put page 2 ahead or repeated page 1
                // fails.
                Assert.Equal(Ranked(2, "week", 1).Concat(Ranked(2, "week", 2)), Ids(ranking.ContextMostViewed.VideoList));

                phone.Select("Pivot#1", 2);
                phone.Tap("月榜");
                Assert.Equal(Ranked(4, "month", 1), Ids(ranking.ContextCollected.VideoList));
                // A full first page renders all twenty rows in the third tab's ListBox.
                Assert.Contains("ListBox#3 (ListBox) 20 items", phone.Screen());

                // A second period picked before the first one's reply: the list holds the second's page alone.
                Dispatcher.UI.Invoke(() =>
                {
                    // Both executions happen in one UI-thread call, so the week request is sent
                    // before the today reply can be handled. After Settle the list must hold week
                    // page 1 only, with no today items and no mix of the two.
                    ranking.SelectPeriodCommand.Execute("today");
                    ranking.SelectPeriodCommand.Execute("week");
                });
                phone.Settle();
                Assert.Equal(Ranked(4, "week", 1), Ids(ranking.ContextCollected.VideoList));
            }
        }

        [Fact]
        public void SearchListsTheResultsAndPagesToTheEnd()
        {
            using (var phone = Start())
            {
                phone.Select("MainPivot", 3);
                // Typing and then Enter in the search box opens the search page with page 1 for 夜.
                phone.Type("TextBoxSearch", "夜");
                phone.Enter("TextBoxSearch");
                var page = Assert.IsType<SearchPageView>(phone.Page);
                SearchPageViewModel search = ViewModelLocator.SearchPage;
                Assert.Equal(Found("夜", 1), Ids(search.VideoList));
                Assert.True(search.LoadVideoCommandVisible);

                // The second page is short: the list ends there and a further drag asks for nothing.
                phone.Scroll("listBox");
                // Worked: page 1 holds 20, so a total of 34 means page 2 held 14. That is fewer
                // than PageSize 20, which is what ends the list.
                List<string> all = Found("夜", 1).Concat(Found("夜", 2)).ToList();
                Assert.Equal(34, all.Count);
                Assert.Equal(all, Ids(search.VideoList));
                Assert.False(search.LoadVideoCommandVisible);
                phone.Scroll("listBox");
                // After a second drag the ListBox still has 34 item containers, so nothing was
                // appended.
                Assert.Equal(34, Named<ListBox>(page, "listBox").ItemContainers.Count);
            }
        }

        [Fact]
        public void DetailTakesACommentARatingAndAFavourite()
        {
            using (var phone = Start())
            {
                // A logged-in user is needed for the comment, vote and favourite below. The
                // refused cases without login are in
                // DetailRefusesWhatItCannotDoAndAFailedPlayCanBeRetried.
                LogIn(phone, "demo", "galnetix");
                phone.Select("MainPivot", 1);
                // Channel item 5, then its first video.
                phone.Item("ItemsControl#2", 5, null);
                phone.Item("listBox", 0, null);
                Assert.IsType<DetailPageView>(phone.Page);
                DetailPageViewModel detail = ViewModelLocator.DetailPage;
                string id = detail.VideoDetail.ID;
                // Server state before any change, so the vote count can be compared afterwards.
                VideoDetailResult before = Detail(id);
                Assert.Contains("pivotControl (Pivot) \"" + before.Title + "\"", phone.Screen());

                phone.Select("pivotControl", 2);
                CommentResult[] comments = Comments(id);
                // The app shows the comments in the reverse of the server's order: server order A,
                // B, C must read C, B, A in the list.
                Assert.Equal(comments.Reverse().Select(c => c.Content), detail.CommentList.Select(c => c.Content));
                phone.Type("textBoxNewComment", "画面很清楚");
                // On the comments tab, app bar button 0 posts the typed text.
                phone.AppBar(0, false);
                // The header counts the new comment: with n comments before, it reads 评论：n+1.
                Assert.Contains("\"评论：" + (comments.Length + 1) + "\"", phone.Screen());
                // Index 0 of the server's reply is the comment just posted. Its text carries the
                // line the app appends after the user's words.
                CommentResult mine = Comments(id)[0];
                Assert.Equal(("demo", "画面很清楚\n一一来自于示例视频WP7客户端"), (mine.Name, mine.Content));

                // A second comment posted before the first one's reply: the replies confirm both.
                Dispatcher.UI.Invoke(() =>
                {
                    detail.NewCommentCommand.Execute("第一条");
                    detail.NewCommentCommand.Execute("第二条");
                });
                phone.Settle();
                // Each of the user's own comments must end with an empty ErrorMessage, so each of
                // the two racing replies was matched to its own comment.
                Assert.All(detail.CommentList.Where(c => c.IsMyComment), c => Assert.Empty(c.ErrorMessage));

                phone.Select("pivotControl", 0);
                // Back on the first tab, button 0 votes up and button 2 adds a favourite. Each
                // result comes as a message box that must be answered before the next step.
                phone.AppBar(0, false);
                Assert.Equal("顶成功", phone.Box.Text);
                phone.Answer(MessageBoxResult.OK);
                phone.AppBar(2, false);
                Assert.Equal("收藏成功", phone.Box.Text);
                phone.Answer(MessageBoxResult.OK);
                // One vote raises TotalUp by exactly one over the snapshot taken before.
                Assert.Equal(before.TotalUp + 1, Detail(id).TotalUp);
                // The favourites are read from the server, first page of 12, and must include this
                // video's id.
                Assert.Contains(Call<VideoItemResultArgs>(h => service.GetFavoriteVideoCompleted += h, () => service.GetFavoriteVideoAsync(new FavoriteVideoArgs { Offset = 1, PageSize = 12 })).Results, v => v.VideoId == id);

                // Sharing opens the browser; Back returns to the detail page.
                phone.AppBar(3, false);
                // The share address embeds the video's id in the page URL.
                Assert.Contains("task open: WebBrowserTask Uri=http://v.t.sina.com.cn/share/share.php?appkey=YOUR_SINA_APP_KEY&url=http://v.video.example/v_show/id_" + id + ".html", phone.Screen());
                // Back from the browser task restores the detail page with the same title.
                phone.Back();
                Assert.Contains("pivotControl (Pivot) \"" + before.Title + "\"", phone.Screen());
            }
        }

        [Fact]
        public void ChannelVideosPageOnWhenNewVideosPushTheListDown()
        {
            // Everything added is kept here so the finally block can remove it even when an
            // assertion fails, leaving channel 98 as the other tests expect.
            var added = new List<GalnetixServer.Video>();
            lock (server)
            {
                for (int n = 0; n < 15; n++)
                {
                    // Fifteen videos dated 100 to 114 days back, one day apart, make channel 98
                    // long enough for the three pages read below.
                    added.Add(server.AddVideo("t98_" + n, "往期赛事 " + n, server.Channel("98"), 600, server.Now.AddDays(-100 - n)));
                }
            }

            try
            {
                using (var phone = Start())
                {
                    phone.Select("MainPivot", 1);
                    // Channel item 8, then its third tab, whose list is held by ContextLatest.
                    phone.Item("ItemsControl#2", 8, null);
                    phone.Select("pivotControl", 2);
                    VideoListContext latest = ViewModelLocator.ChannelPage.ContextLatest;
                    Assert.Equal(20, latest.VideoList.Count);

                    // Five new videos move the second page down by five: those come again and are
                    // skipped, and the third page still follows.
                    lock (server)
                    {
                        for (int n = 0; n < 5; n++)
                        {
                            // Dated now, these five are the newest videos of the channel.
                            added.Add(server.AddVideo("t98_new" + n, "今日赛事 " + n, server.Channel("98"), 600, System.DateTime.Now));
                        }
                    }

                    phone.Scroll("listBox2");
                    // Worked: the server's page 2 now starts with the last five videos of the old
                    // page 1. Those are dropped as already listed, so 20 + 20 − 5 = 35.
                    Assert.Equal(35, latest.VideoList.Count);
                    phone.Scroll("listBox2");
                    // The third page adds ten, none of them a repeat, so 35 + 10 = 45.
                    Assert.Equal(45, latest.VideoList.Count);
                }
            }
            finally
            {
                lock (server)
                {
                    added.ForEach(server.RemoveVideo);
                }
            }
        }

        [Fact]
        public void PostersWithAnAmpersandInTheTitleOpenTheirDetail()
        {
            GalnetixServer.Show show;
            GalnetixServer.Video video;
            string[] titles;
            lock (server)
            {
                show = server.Show("s97_02");
                video = GalnetixServer.Catalogue.Order(server.Channel("91").Videos, 2, System.DateTime.MinValue).First();
                // The original names are saved before the renames so the finally block can put
                // both back.
                titles = new[] { show.Name, video.Title };
                show.Name = "夜雨 & 风雪";
                video.Title = "早间 & 晚间";
            }

            // As in a new process, the start page loads its posters afresh.
            Dispatcher.UI.Invoke(() => ViewModelLocator.MainPage.HotTodayList.Clear());
            try
            {
                using (var phone = Start())
                {
                    List<PosterItem> posters = ViewModelLocator.MainPage.HotTodayList.ToList();
                    // A show's poster opens at once, a video's after its details come.
                    foreach (var poster in new[] { ("s97_02", "夜雨 & 风雪"), (video.Id, "早间 & 晚间") })
                    {
                        // Each poster is found by its TId, so the test does not depend on where
                        // the server places it in the list.
                        phone.Item("ItemsControl#1", posters.FindIndex(p => p.TId == poster.Item1), null);
                        Assert.IsType<DetailPageView>(phone.Page);
                        // The title must arrive in DetailPageArgs whole, with the ampersand and
                        // the text after it.
                        Assert.Equal(poster.Item2, ((DetailPageArgs)ViewModelLocator.DetailPage.NavigateParam).VideoTitle);
                        phone.Back();
                    }
                }
            }
            finally
            {
                lock (server)
                {
                    (show.Name, video.Title) = (titles[0], titles[1]);
                }
            }
        }

        [Fact]
        public void ShowDetailListsTheEpisodesWithTheirRatingAndPlaysTheLatest()
        {
            // The latest of 长安月's aired episodes (12 of 40) has no votes: its rating is a whole 5.
            GalnetixServer.Video latest;
            List<GalnetixServer.Activity> votes;
            lock (server)
            {
                latest = server.Show("s97_01").Episodes.Last();
                // Only up and down votes are taken away, and the other activities of the episode
                // stay. The removed items are kept for the finally block.
                votes = latest.Activities.Where(a => a.Kind == GalnetixServer.ActivityKind.Up || a.Kind == GalnetixServer.ActivityKind.Down).ToList();
                // RemoveAll with votes.Contains removes exactly the instances collected, which
                // AddRange puts back later.
                latest.Activities.RemoveAll(votes.Contains);
            }

            try
            {
                using (var phone = Start())
                {
                    Dispatcher.UI.Invoke(() =>
                    {
                        // The page is opened from code on the UI thread, with its argument set
                        // before NavigatePage is called.
                        ViewModelLocator.ShowDetailPage.NavigateParam = new DetailPageArgs { ShowId = "s97_01", ChannelId = "97", VideoTitle = "长安月" };
                        InteractionService.NavigatePage(Pages.ShowDetailPage);
                    });
                    phone.Settle();
                    Assert.IsType<ShowDetailPageView>(phone.Page);
                    phone.Select("pivotControl", 1);
                    ShowDetailPageViewModel show = ViewModelLocator.ShowDetailPage;
                    Assert.Equal(12, show.VideoList.Count);
                    // With no votes the rating is the string "5", with no decimal part.
                    Assert.Equal("5", show.VideoList.Single(v => v.VideoId == latest.Id).Reputation);
                    // Every rating has at most one decimal digit: "4.5" and "5" pass, "4.50" does
                    // not.
                    Assert.All(show.VideoList, v => Assert.Matches(@"^\d+(\.\d)?$", v.Reputation));

                    phone.Select("pivotControl", 0);
                    // Play on the first tab launches the latest episode.
                    phone.Tap("播放");
                    Assert.Contains("task open: MediaPlayerLauncher Media=http://media.galnetix.com/media/" + latest.Id + ".mp4 ", phone.Screen());
                }
            }
            finally
            {
                lock (server)
                {
                    latest.Activities.AddRange(votes);
                }
            }
        }

        [Fact]
        public void PlayLaunchesTheMediaPlayerAndIsRecorded()
        {
            using (var phone = Start())
            {
                LogIn(phone, "demo", "galnetix");
                phone.Select("MainPivot", 1);
                phone.Item("ItemsControl#2", 5, null);
                phone.Item("listBox", 1, null);
                string id = ViewModelLocator.DetailPage.VideoDetail.ID;
                // The play count before the tap, read from the server and parsed as a number.
                int plays = int.Parse(Detail(id).PlayCount);

                phone.Tap("播放");
                // The deactivation line must come directly before the launcher line, separated by
                // the platform newline.
                Assert.Contains("(the app is deactivated)" + System.Environment.NewLine + "task open: MediaPlayerLauncher Media=http://media.galnetix.com/media/" + id + ".mp4 ", phone.Screen());
                Assert.Equal(plays + 1, int.Parse(Detail(id).PlayCount));
                // The user's play list on the server must start with the video just played.
                Assert.Equal(id, Call<VideoItemResultArgs>(h => service.GetPlayListVideoCompleted += h, () => service.GetPlayListVideoAsync(new FavoriteVideoArgs { PageSize = 30 })).Results[0].VideoId);
                // The local list in StorageService must also start with it.
                Assert.Equal(id, StorageService.GetInstance().VideoList[0].VideoId);
            }
        }

        [Fact]
        public void ListsOfferARetryWithoutNetworkAndSaySoWhenNothingIsFound()
        {
            using (var phone = Start())
            {
                phone.Select("MainPivot", 1);
                // Only the channel tap runs without the network, so the retry tap below reaches
                // the server.
                WithoutNetwork(() => phone.Item("ItemsControl#2", 5, null));
                Assert.Contains("\"加载失败，请检查您的网络设置\"", phone.Screen());
                phone.Tap("重试");
                // After the retry a full page of 20 shows, and the retry button is gone.
                Assert.Contains("listBox (ListBox) 20 items", phone.Screen());
                Assert.DoesNotContain("重试", phone.Screen());

                // A show channel's retry asks for the page that failed.
                phone.Back();
                // Channel item 0 lists shows rather than videos; after its retry the first page's
                // three shows must appear.
                WithoutNetwork(() => phone.Item("ItemsControl#2", 0, null));
                phone.Tap("重试");
                Assert.Contains("listBox (ListBox) 3 items: \"江湖夜雨", phone.Screen());

                phone.Back();
                phone.Select("MainPivot", 2);
                WithoutNetwork(() => phone.Tap("播放榜"));
                Assert.Contains("\"加载失败，请检查您的网络设置\"", phone.Screen());
                phone.Tap("重试");
                // The ranking retry fills a full page of 20.
                Assert.Equal(20, ViewModelLocator.RankingPage.ContextMostViewed.VideoList.Count);

                phone.Back();
                phone.Select("MainPivot", 3);
                phone.Type("TextBoxSearch", "没有这个词");
                phone.Enter("TextBoxSearch");
                // An empty result gives the no-results text and no retry, unlike a failed request.
                Assert.Contains("\"暂无相关结果\"", phone.Screen());
                Assert.DoesNotContain("重试", phone.Screen());
            }
        }

        [Fact]
        public void DetailRefusesWhatItCannotDoAndAFailedPlayCanBeRetried()
        {
            using (var phone = Start())
            {
                phone.Select("MainPivot", 1);
                phone.Item("ItemsControl#2", 5, null);
                phone.Item("listBox", 2, null);
                string id = ViewModelLocator.DetailPage.VideoDetail.ID;
                int ups = Detail(id).TotalUp;
                var answers = new List<string>();
                // Not logged in: the favourite (button 2) is refused, the first up vote (button 0)
                // succeeds and the second is refused. The message texts are collected in that
                // order.
                foreach (int button in new[] { 2, 0, 0 })
                {
                    phone.AppBar(button, false);
                    answers.Add(phone.Box.Text);
                    phone.Answer(MessageBoxResult.OK);
                }

                phone.Select("pivotControl", 2);
                phone.Type("textBoxNewComment", "没登录");
                phone.AppBar(0, false);
                answers.Add(phone.Box.Text);
                phone.Answer(MessageBoxResult.OK);
                Assert.Equal(new[] { "请先登录，再收藏视频", "顶成功", "您已经顶过", "请先登录，再发表评论" }, answers);
                // The refused second vote leaves the server's count only one above the start.
                Assert.Equal(ups + 1, Detail(id).TotalUp);

                phone.Select("pivotControl", 0);
                // The play tap and its message box both run while the network is off. The box is
                // answered inside, so the proxy is restored only after it.
                WithoutNetwork(() =>
                {
                    phone.Tap("播放");
                    Assert.Equal("当前网络不可用，该视频只能在WiFi网络下观看", phone.Box.Text);
                    phone.Answer(MessageBoxResult.OK);
                });
                // With the network back, the same Play tap launches the player.
                phone.Tap("播放");
                Assert.Contains("task open: MediaPlayerLauncher Media=http://media.galnetix.com/media/" + id + ".mp4 ", phone.Screen());
            }
        }

        /// <summary>Runs the user's steps with the phone's requests going nowhere.</summary>
        private static void WithoutNetwork(System.Action steps)
        {
            // The process-wide default proxy, put back in finally even when a step's assertion
            // throws, so later steps and tests reach the server again.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // Requests that use the default proxy go to this loopback address instead of the
            // server.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
            try
            {
                steps();
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
        }

        /// <summary>The show titles a list of two-show rows holds.</summary>
        private static IEnumerable<string> Titles(ListBox list)
        {
            // Each row holds two shows, and an empty slot's title is null and is dropped. So three
            // shows in two rows yield three titles.
            return list.ItemsSource.Cast<BaseVideoItem>().SelectMany(row => new[] { row.FirstItem.Title, row.SecondItem.Title }).Where(title => title != null);
        }

        private static IEnumerable<string> Ids(IEnumerable<VideoItem> videos)
        {
            return videos.Select(v => v.VideoId);
        }

        private IEnumerable<string> Shows(int orderBy, string filter)
        {
            // Channel 97, first page of 20 only, so a longer list is compared on its first twenty.
            return Call<VideoItemResultArgs<ShowItemResult>>(h => service.GetChannelShowsCompleted += h, () => service.GetChannelShowsAsync(new ChannelShowArgs { ChannelId = "97", PageIndex = 1, PageSize = 20, OrderBy = orderBy, Filter = filter })).Results.Select(s => s.ShowName);
        }

        private IEnumerable<string> Ranked(int orderBy, string period, int page)
        {
            // Offset carries the page number here, 1 for the first page.
            return Call<VideoItemResultArgs>(h => service.GetRankingVideoCompleted += h, () => service.GetRankingVideoAsync(new RankingVideoArgs { Offset = page, PageSize = 20, OrderBy = orderBy, Period = period })).Results.Select(v => v.VideoId);
        }

        private IEnumerable<string> Found(string word, int page)
        {
            return Call<VideoItemResultArgs>(h => service.SearchVideoCompleted += h, () => service.SearchVideoAsnyc(new SearchArgs { SearchWord = word, PageOffset = page, PageSize = 20 })).Results.Select(v => v.VideoId);
        }

        private VideoDetailResult Detail(string id)
        {
            // The detail reply holds one result, taken at index 0.
            return Call<VideoItemResultArgs<VideoDetailResult>>(h => service.GetVideoDetailsCompleted += h, () => service.GetVideoDetailsAsync(new VideoDetailArgs { VideoId = id })).Results[0];
        }

        private CommentResult[] Comments(string id)
        {
            // First page of 20 comments, in the server's order.
            return Call<VideoItemResultArgs<CommentResult>>(h => service.GetCommentsCompleted += h, () => service.GetCommentsAsync(new CommentArgs { VideoId = id, Offset = 1, PageSize = 20 })).Results;
        }
    }
}
