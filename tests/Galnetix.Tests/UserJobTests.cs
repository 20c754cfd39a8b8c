/*
 * Runs whole user tasks on the simulated phone UI: signing up, the profile's lists, recording and
 * uploading, offline videos, feedback and form checks. Each test asserts on the phone's screen
 * dump and on the server's Catalogue. The phone is driven by name and index through PhoneTests and
 * Phone, and screen text is compared with exact lines built from AppResources strings. Reads of
 * the catalogue happen inside lock(server). Tests that log in end by logging out, and shared
 * singletons or events are cleared before or after use, so no state is carried from one test into
 * the next.
 */
namespace Galnetix.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Threading;
    using Galnetix.Online;
    using Galnetix.Online.EventArguments;
    using Galnetix.Services;
    using Galnetix.ViewModels;
    using Galnetix.Views;
    using GalnetixServer;
    using Microsoft.Phone.Net.NetworkInformation;
    using PhoneHost;
    using Xunit;
    using static ServerFixture;

    /// <summary>
    /// The user's own jobs (an account, the profile's lists, recording and uploading, offline
    /// videos, feedback) done on the phone against the servers' replacement, each checked on the
    /// screen and in what the server then holds.
    /// </summary>
    public class UserJobTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// The catalogue the servers answer from, shared with the fixture. Tests read it, and
        /// sometimes change it, to check what requests did.
        /// </summary>
        private readonly Catalogue server;

        public UserJobTests(ServerFixture fixture)
        {
            server = fixture.Catalogue;
        }

        [Fact]
        public void RegistrationAfterTheAgreementThenTheNewAccountLogsIn()
        {
            // Starts the app on the phone. Disposing it at the end of the using block closes that
            // session.
            using (var phone = PhoneTests.Start())
            {
                phone.Select("MainPivot", 4);
                phone.Tap("登录/注册");
                // The second app bar button on the login page opens registration.
                phone.AppBar(1, false);
                var page = Assert.IsType<UserRegisterView>(phone.Page);
                phone.Type("EmailTextBox", "mei@galnetix.example");
                phone.Type("nickNameTextBox", "小梅");
                phone.Type("PasswordBox#1", "secret12");
                phone.Type("PasswordBox#2", "secret12");

                // Not yet agreed: the licence opens instead; accepting it only ticks the box.
                phone.AppBar(0, false);
                // The first submit without agreement opens the licence popup instead of sending
                // anything.
                Assert.True(PhoneTests.Named<Popup>(page, "EULAPopup").IsOpen);
                phone.Tap(AppResources.ButtonText1);
                Assert.True(PhoneTests.Named<CheckBox>(page, "acceptConventionCheckBox").IsChecked);
                // No message box yet: accepting only ticks the box, and nothing is sent until the
                // next submit.
                Assert.Null(phone.Box);
                phone.AppBar(0, false);
                Assert.Equal(AppResources.TiShiYu41, phone.Box.Text);
                phone.Answer(MessageBoxResult.OK);

                // Back on the login page with the e-mail filled in: the password logs the new account in.
                Assert.Contains("UserNameTextBox (TextBox) Text=\"mei@galnetix.example\"", phone.Screen());
                phone.Type("passwordBox", "secret12");
                phone.AppBar(0, false);
                Assert.IsType<MainPageView>(phone.Page);
                Assert.Contains("\"小梅\"", phone.Screen());
                // Read under the catalogue's lock, the same lock the upload test uses to hold the
                // server, so the user list is not read while a request changes it.
                lock (server)
                {
                    Assert.Equal("小梅", server.Users.Single(u => u.Email == "mei@galnetix.example").Name);
                }

                // The test must end logged out, or the next phone session would start with this
                // account.
                LogOut(phone);
            }
        }

        [Fact]
        public void ProfileListsFavouritesHistoryAndUploadsWithTheirCountsAndDeletes()
        {
            // The viewing history another test left in the storage singleton, emptied as in a fresh process.
            Dispatcher.UI.Invoke(() => StorageService.GetInstance().Clear());
            using (var phone = PhoneTests.Start())
            {
                PhoneTests.LogIn(phone, "demo", "galnetix");
                // Demo starts with three uploads, shown as the count under the entry.
                Assert.Contains(Counted("我的上传", 3), phone.Screen());

                // A show's detail: favourite it, play its first episode (Back from the player, then to the start page).
                phone.Select("MainPivot", 0);
                // Opens the first show on the start page. A null button means the item itself is
                // tapped.
                phone.Item("ItemsControl#1", 0, null);
                // The third app bar button favourites the show. Its message is confirmed with OK.
                phone.AppBar(2, false);
                phone.Answer(MessageBoxResult.OK);
                phone.Select("pivotControl", 1);
                // Plays the first episode from the episodes pivot, which puts it in the viewing
                // history. The first Back then leaves the player and the second leaves the show.
                phone.Item("ItemsControl#2", 0, "播放");
                phone.Back();
                phone.Back();
                phone.Select("MainPivot", 4);
                Assert.Contains(Counted("观看记录", 1), phone.Screen());
                Assert.Contains(Counted("我的收藏", 1), phone.Screen());

                phone.Tap("观看记录");
                var profile = Assert.IsType<UserProfileView>(phone.Page);
                Assert.Single(PhoneTests.Named<ListBox>(profile, "listBox").ItemContainers);
                phone.Select("ThePivot", 1);
                // Deletes the one favourite from its list. Afterwards the list has no item
                // containers left.
                phone.Item("listBox1", 0, AppResources.ButtonText7);
                phone.Answer(MessageBoxResult.OK);
                Assert.Empty(PhoneTests.Named<ListBox>(profile, "listBox1").ItemContainers);
                phone.Select("ThePivot", 2);
                Assert.Contains("ItemsControl#3 (ItemsControl) 3 items", phone.Screen());
                phone.Item("ItemsControl#3", 0, AppResources.ButtonText7);
                phone.Answer(MessageBoxResult.OK);
                // Deleting an upload takes the list from 3 to 2 items.
                Assert.Contains("ItemsControl#3 (ItemsControl) 2 items", phone.Screen());

                phone.Back();
                Assert.Contains(Counted("我的上传", 2), phone.Screen());
                // The favourites count of 1 must be gone after the delete.
                Assert.DoesNotContain(Counted("我的收藏", 1), phone.Screen());
                lock (server)
                {
                    User demo = server.Users.Single(u => u.Name == "demo");
                    // On the server: no favourites, one history entry, and two videos still owned
                    // by demo.
                    Assert.Equal((0, 1, 2), (demo.Favourites.Count, demo.History.Count, server.Videos.Values.Count(v => v.Owner == demo)));
                }

                // An upload deleted elsewhere meanwhile: the server refuses its delete, and the page says so.
                phone.Tap("我的上传");
                lock (server)
                {
                    // Removes the video the page lists first straight from the catalogue, so the
                    // page still shows an upload the server no longer has.
                    server.RemoveVideo(server.Videos[ViewModelLocator.UserProfilePage.MyUpload.VideoList[0].VideoId]);
                }

                phone.Item("ItemsControl#3", 0, AppResources.ButtonText7);
                phone.Answer(MessageBoxResult.OK);
                // The delete fails, and the page shows that refusal as text.
                Assert.Contains("\"" + AppResources.TiShiYu28 + "\"", phone.Screen());
                phone.Back();
                LogOut(phone);
            }
        }

        [Fact]
        public void RecordedVideoUploadsWithProgressAndIsThenAmongTheUploads()
        {
            // Registers "lu" directly through the service, with the password the phone login below
            // uses.
            SignUp("lu");

            // As in a new process, the start page loads (and keeps) the channels the upload offers.
            Dispatcher.UI.Invoke(() => ViewModelLocator.MainPage.ChannelList.Clear());
            using (var phone = PhoneTests.Start())
            {
                PhoneTests.LogIn(phone, "lu@galnetix.example", "secret12");
                phone.Tap("我的上传");
                phone.AppBar(0, false);
                Assert.IsType<UploadVideoView>(phone.Page);
                phone.Tap(AppResources.MyUploadTitle15);
                var camera = Assert.IsType<RecordVideoView>(phone.Page);

                // Back after a fast app switch, the new recording's clock starts again from zero.
                TextBlock clock = PhoneTests.Named<TextBlock>(camera, "timerText");
                // Waits up to 10 seconds for the recording clock to show two seconds.
                Assert.True(SpinWait.SpinUntil(() => Dispatcher.UI.Invoke(() => clock.Text) == "0:0:2", TimeSpan.FromSeconds(10)));
                phone.Deactivate();
                phone.Activate();
                // After deactivate and activate, the clock must move away from two seconds and
                // read one. That means it restarted from zero instead of going on to three.
                Assert.True(SpinWait.SpinUntil(() => Dispatcher.UI.Invoke(() => clock.Text) != "0:0:2", TimeSpan.FromSeconds(10)));
                Assert.Equal("0:0:1", Dispatcher.UI.Invoke(() => clock.Text));
                // The recording's file name in isolated storage, kept to compare with the bytes
                // the server receives.
                string recording = ViewModelLocator.UploadVideoPage.GetUploadFileName();
                // The first app bar button stops recording and returns to the upload page.
                phone.AppBar(0, false);
                Assert.IsType<UploadVideoView>(phone.Page);
                Assert.Contains("\"" + AppResources.MyUploadTitle16 + "\"", phone.Screen());

                phone.Type("titleTextBox", "海边的一天");
                phone.Type("tagsTextBox", "旅行 海边");
                // Picks the second channel in the list. The server later records it as channel
                // "96".
                Assert.Null(phone.Select("ListBox#1", 1));
                var shown = new List<string>();
                // Every new uploading item gets a PropertyChanged handler that records its
                // InfoValue. The list is locked because these changes arrive while the test reads
                // it.
                ViewModelLocator.UploadVideoPage.VideoList.CollectionChanged += (s, e) =>
                {
                    foreach (UploadVideoPageViewModel.UploadingItem item in e.NewItems ?? new object[0])
                    {
                        item.PropertyChanged += (o, p) => { lock (shown) { shown.Add(item.InfoValue); } };
                    }
                };

                // The agreement is asked for on upload; accepting it goes on with the upload.
                phone.AppBar(0, false);
                // Accepting the agreement starts the upload and goes to the profile page.
                phone.Tap(AppResources.MyUploadTitle9);
                Assert.IsType<UserProfileView>(phone.Page);
                // Waits up to 30 seconds for the item's text to reach TiShiYu31. Settle then lets
                // the screen catch up before it is read.
                Assert.True(SpinWait.SpinUntil(() => { lock (shown) { return shown.Contains(AppResources.TiShiYu31); } }, TimeSpan.FromSeconds(30)));
                phone.Settle();
                Assert.Contains("海边的一天 | " + AppResources.TiShiYu31, phone.Screen());
                // At least one progress text began with TiShiYu50 and ended in a percent sign.
                Assert.Contains(shown, s => s.StartsWith(AppResources.TiShiYu50, StringComparison.Ordinal) && s.EndsWith("%", StringComparison.Ordinal));

                phone.Back();
                phone.Tap("我的上传");
                Assert.Contains("ItemsControl#3 (ItemsControl) 1 items: \"海边的一天", phone.Screen());
                lock (server)
                {
                    Video video = server.Videos.Values.Single(v => v.Owner != null && v.Owner.Name == "lu");
                    // The server must hold the title, tags and channel "96" chosen on the phone.
                    Assert.Equal(("海边的一天", "旅行 海边", "96"), (video.Title, video.Tags, video.Channel.Id));
                    using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    using (var file = store.OpenFile(recording, FileMode.Open, FileAccess.Read))
                    {
                        var bytes = new MemoryStream();
                        file.CopyTo(bytes);
                        // The server's video bytes must equal the recorded file in storage
                        // exactly.
                        Assert.Equal(bytes.ToArray(), video.Data);
                    }
                }

                // A second upload, paused once it runs and then deleted, ends and is not tried again.
                UploadVideoPageViewModel.UploadingItem second = null;
                // Catches the item titled 落日 as it is added, so the test can pause it and later
                // check its status.
                ViewModelLocator.UploadVideoPage.VideoList.CollectionChanged += (s, e) =>
                {
                    foreach (UploadVideoPageViewModel.UploadingItem item in e.NewItems ?? new object[0])
                    {
                        if (item.Title == "落日")
                        {
                            second = item;
                        }
                    }
                };
                // Records a second video: open the camera, stop it, then fill in the form.
                phone.AppBar(0, false);
                phone.Tap(AppResources.MyUploadTitle15);
                phone.AppBar(0, false);
                phone.Type("titleTextBox", "落日");
                phone.Type("tagsTextBox", "旅行 海边");
                phone.AppBar(0, false);

                // The server is held until the running upload is paused, so the upload cannot end first.
                Task<string> accepted;
                lock (server)
                {
                    // The tap runs on another task so this thread can keep the lock while the
                    // upload starts. The upload cannot finish while the server is held.
                    accepted = Task.Run(() => phone.Tap(AppResources.MyUploadTitle9));
                    Assert.True(SpinWait.SpinUntil(() => second != null && second.TheUploadStatus == UploadVideoPageViewModel.UploadStatus.Uploading, TimeSpan.FromSeconds(10)));
                    // DetailCommand is run on the UI thread while the item is uploading; here it
                    // pauses the upload.
                    Dispatcher.UI.Invoke(() => second.DetailCommand.Execute(null));
                }

                // Once the lock is released the server answers again, and the tap's task can
                // complete.
                accepted.Wait();
                Assert.Contains("ItemsControl#2 (ItemsControl) 1 items: \"落日 | " + AppResources.TiShiYu46, phone.Screen());
                phone.Item("ItemsControl#2", 0, AppResources.ButtonText7);
                // Deleting the paused item ends its upload. The test waits for its recorded
                // result, which must be a failure.
                Assert.True(SpinWait.SpinUntil(() => second.ProgressRecorded != null, TimeSpan.FromSeconds(30)));
                phone.Settle();
                Assert.False(second.ProgressRecorded.State.Success);
                // The item ends Closed, so it is not tried again.
                Assert.Equal(UploadVideoPageViewModel.UploadStatus.Closed, second.TheUploadStatus);

                phone.Back();
                LogOut(phone);
            }
        }

        [Fact]
        public void DownloadedVideoIsListedLocallyAndPlaysInAnOfflineStart()
        {
            // The phone is declared outside the using so the same variable can hold the offline
            // sessions below.
            Phone phone = PhoneTests.Start();
            string id;
            using (phone)
            {
                phone.Select("MainPivot", 1);
                // Opens the sixth item of the second list on pivot 1, then that item's first
                // video.
                phone.Item("ItemsControl#2", 5, null);
                phone.Item("listBox", 0, null);
                Assert.IsType<DetailPageView>(phone.Page);
                id = ViewModelLocator.DetailPage.VideoDetail.ID;
                // Adds the video to the download list. The message confirms the addition.
                phone.AppBar(0, true);
                Assert.Equal("成功将视频加入缓存列表当中", phone.Box.Text);
                phone.Answer(MessageBoxResult.OK);
                phone.Back();
                phone.Back();
                phone.Select("MainPivot", 4);
                // Local videos shows a count of one.
                Assert.Contains(Counted("本地视频", 1), phone.Screen());
                phone.Tap("本地视频");
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                using (var file = store.OpenFile(id + ".mp4", FileMode.Open, FileAccess.Read))
                {
                    lock (server)
                    {
                        Video video = server.Videos[id];
                        // The local list shows the server's title and the duration formatted as
                        // hh:mm:ss. For example, 75 seconds shows as 00:01:15.
                        Assert.Contains("ItemsControl#1 (ItemsControl) 1 items: \"" + video.Title + " | 时长: | " + TimeSpan.FromSeconds(video.Duration).ToString(@"hh\:mm\:ss"), phone.Screen());
                        // The downloaded file must be as long as the server's video.
                        Assert.Equal(video.Size, file.Length);
                    }
                }

                // Closing the app sets the upload exit signal, which the next start must not
                // inherit.
                phone.Close();
            }

            // A new start, as of a new process: the closed app's stop of uploads is gone with it.
            SuperUploadServerConnector.ExitApplicationEvent.Reset();
            IsolatedStorageSettings.Reset();
            // This start shows no page, only a message about offline viewing. OK opens the local
            // videos page.
            using (phone = new Phone(null, true))
            {
                Assert.Null(phone.Page);
                Assert.Contains("离线观看", phone.Box.Text);
                phone.Answer(MessageBoxResult.OK);
                Assert.IsType<LocalVideoPageView>(phone.Page);
                phone.Item("ItemsControl#1", 0, "播放");
                // Playing hands the file in isolated storage to the media player launcher.
                Assert.Contains("task open: MediaPlayerLauncher Media=" + id + ".mp4 Location=Data", phone.Screen());

                // Back from the player a second later: the page tells how long the video played.
                Thread.Sleep(TimeSpan.FromSeconds(1));
                phone.Back();
                // After about one second in the player, the page shows a play time between 1 and 9
                // seconds.
                Assert.Matches("ItemsControl#1 \\(ItemsControl\\) 1 items: \".* \\| 00:00:0[1-9] \\| 播放", phone.Screen());

                // Deleted, it is gone from the list and from the phone's storage.
                phone.Item("ItemsControl#1", 0, AppResources.ButtonText7);
                // The delete is checked in the view model's list and in the storage, not only on
                // screen.
                Assert.Empty(ViewModelLocator.LocalVideoPage.CompleteContext.VideoList);
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    Assert.False(store.FileExists(id + ".mp4"));
                }
            }

            // With none kept, an offline start quits also when Back dismisses its message.
            using (phone = new Phone(null, true))
            {
                // Answering Cancel to the offline message ends the app with QuitException when no
                // local video is kept.
                phone.Answer(MessageBoxResult.Cancel);
                Assert.StartsWith("QuitException", phone.Ended);
            }
        }

        [Fact]
        public void FeedbackReachesTheServer()
        {
            using (var phone = PhoneTests.Start())
            {
                // This app bar entry on the start page opens the feedback page.
                phone.AppBar(0, true);
                Assert.IsType<FeedbackPageView>(phone.Page);
                phone.Type("Description", "播放时偶尔卡顿");
                phone.Tap("Question");
                phone.AppBar(0, false);
                Assert.Equal(AppResources.FeedTitle11, phone.Box.Text);
                phone.Answer(MessageBoxResult.OK);
                // After a successful send the description box is emptied.
                Assert.Contains("Description (TextBox) Text=\"\"", phone.Screen());
                lock (server)
                {
                    // The server keeps feedback as it arrived, so it is URL-decoded before the
                    // text is searched.
                    Assert.Contains(server.Feedback, f => WebUtility.UrlDecode(f).Contains("播放时偶尔卡顿"));
                }
            }
        }

        [Fact]
        public void FormsRefuseWhatCannotBeSent()
        {
            using (var phone = PhoneTests.Start())
            {
                // Uploading needs an account.
                phone.Select("MainPivot", 4);
                phone.Tap("我的上传");
                // Signed out, the upload button shows TiShiYu29 and stays on the profile page.
                phone.AppBar(0, false);
                Assert.Equal(AppResources.TiShiYu29, phone.Box.Text);
                phone.Answer(MessageBoxResult.OK);
                Assert.IsType<UserProfileView>(phone.Page);
                phone.Back();

                // Registering: the confirmation must match the password; a taken name gets the server's word.
                phone.Tap("登录/注册");
                phone.AppBar(1, false);
                phone.Type("EmailTextBox", "xin@galnetix.example");
                phone.Type("nickNameTextBox", "demo");
                phone.Type("PasswordBox#1", "secret12");
                phone.Type("PasswordBox#2", "secret21");
                phone.Tap("acceptConventionCheckBox");
                // Passwords that differ are refused on the phone with TiShiYu38 before anything is
                // sent.
                phone.AppBar(0, false);
                Assert.Equal(AppResources.TiShiYu38, phone.Box.Text);
                phone.Answer(MessageBoxResult.OK);
                phone.Type("PasswordBox#2", "secret12");
                phone.AppBar(0, false);
                // With matching passwords the request goes out, and the server's own message for
                // the taken name "demo" is shown.
                Assert.Equal("用户名存在", phone.Box.Text);
                phone.Answer(MessageBoxResult.OK);
                Assert.IsType<UserRegisterView>(phone.Page);
                lock (server)
                {
                    // The refused registration must not leave a user with that e-mail on the
                    // server.
                    Assert.DoesNotContain(server.Users, u => u.Email == "xin@galnetix.example");
                }

                // An empty feedback is not sent.
                phone.Back();
                phone.Back();
                // The feedback count before the empty submit, to show that nothing reached the
                // server.
                int feedback = server.Feedback.Count;
                phone.AppBar(0, true);
                phone.AppBar(0, false);
                Assert.Equal("请至少选填一项反馈信息", phone.Box.Text);
                phone.Answer(MessageBoxResult.OK);
                Assert.Equal(feedback, server.Feedback.Count);
            }
        }

        [Fact]
        public void OffWiFiADownloadWaitsForTheUsersYes()
        {
            // Switched off for the whole test and switched back on in the finally block, so later
            // tests download over WiFi.
            DeviceNetworkInformation.IsWiFiEnabled = false;
            try
            {
                using (var phone = PhoneTests.Start())
                {
                    phone.Select("MainPivot", 1);
                    phone.Item("ItemsControl#2", 5, null);
                    phone.Item("listBox", 1, null);
                    string id = ViewModelLocator.DetailPage.VideoDetail.ID;
                    phone.AppBar(0, true);
                    // Off WiFi the download asks first. Cancel opens the connection settings
                    // instead of downloading.
                    Assert.Contains("2G或3G", phone.Box.Text);
                    phone.Answer(MessageBoxResult.Cancel);
                    Assert.Contains("task open: ConnectionSettingsTask", phone.Screen());
                    phone.Back();
                    Assert.IsType<DetailPageView>(phone.Page);

                    // Not downloaded: it waits on the local videos page until the user says yes there.
                    phone.Back();
                    phone.Back();
                    phone.Select("MainPivot", 4);
                    phone.Tap("本地视频");
                    phone.Select("pivot", 1);
                    lock (server)
                    {
                        // The video the user declined waits on the second pivot of the local
                        // videos page.
                        Assert.Contains("ItemsControl#2 (ItemsControl) 1 items: \"" + server.Videos[id].Title + " | 等待缓存", phone.Screen());
                    }

                    phone.Item("ItemsControl#2", 0, "缓存");
                    // Confirming the waiting item there adds it to the downloads and empties the
                    // waiting list.
                    phone.Answer(MessageBoxResult.OK);
                    Assert.Equal("成功将视频加入缓存列表当中", phone.Box.Text);
                    phone.Answer(MessageBoxResult.OK);
                    Assert.Contains("ItemsControl#2 (ItemsControl) 0 items", phone.Screen());
                    phone.Select("pivot", 0);
                    // Deletes the downloaded video so the local list ends empty.
                    phone.Item("ItemsControl#1", 0, AppResources.ButtonText7);
                    Assert.Empty(ViewModelLocator.LocalVideoPage.CompleteContext.VideoList);
                }
            }
            finally
            {
                DeviceNetworkInformation.IsWiFiEnabled = true;
            }
        }

        /// <summary>The start page's user area: the entry with the count shown under it.</summary>
        private static string Counted(string entry, int count)
        {
            // Builds the screen dump's text for a user-area entry: the entry in quotes, a new
            // line, two spaces, then the count in quotes. For example, the count 3 adds the line
            // "3".
            return "\"" + entry + "\"" + Environment.NewLine + "  \"" + count + "\"";
        }

        /// <summary>
        /// Logs out from the user pivot and confirms. Afterwards the session must report no login.
        /// </summary>
        private static void LogOut(Phone phone)
        {
            phone.Select("MainPivot", 4);
            phone.Tap(AppResources.TiShiYu69);
            phone.Answer(MessageBoxResult.OK);
            Assert.False(UserLoginSession.CheckIsUserLogin());
        }

        private static void SignUp(string name)
        {
            // A separate service instance, since this class holds none.
            var service = new GalnetixService();
            // Only registers; the test then logs in through the phone with the e-mail and password
            // used here.
            Assert.True(Call<UserRegResult>(h => service.RegisterUserCompleted += h, () => service.RegisterUserAsync(new UserRegArgs { puid = name, email = name + "@galnetix.example", pwd = "secret12" })).State.Success);
        }
    }
}
