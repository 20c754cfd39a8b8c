[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Galnetix.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using Galnetix.Online;
    using Galnetix.ViewModels;
    using Galnetix.Views;
    using Microsoft.Phone.Controls;
    using PhoneHost;
    using Xunit;

    /// <summary>
    /// The app started and driven as PhoneHost does (its Phone class), against the servers'
    /// replacement. The phone is one per process (one UI thread, static view models), so the tests
    /// of the assembly run one at a time, each on a phone storage of its own.
    /// </summary>
    public class PhoneTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture server;

        public PhoneTests(ServerFixture server)
        {
            this.server = server;
        }

        internal static Phone Start(bool offline = false)
        {
            Environment.SetEnvironmentVariable("GALNETIX_PHONE_STORAGE", Path.Combine(Path.GetTempPath(), "galnetix-phone-test-" + Guid.NewGuid().ToString("N")));
            IsolatedStorageSettings.Reset();
            return new Phone(null, offline);
        }

        internal static T Named<T>(FrameworkElement page, string name)
        {
            return Assert.IsType<T>(page.FindName(name));
        }

        /// <summary>Logs in on the login page opened from the start page's user tab.</summary>
        internal static void LogIn(Phone phone, string name, string password)
        {
            phone.Select("MainPivot", 4);
            phone.Tap("登录/注册");
            phone.Type("UserNameTextBox", name);
            phone.Type("passwordBox", password);
            phone.AppBar(0, false);
            Assert.True(UserLoginSession.CheckIsUserLogin());
        }

        [Fact]
        public void StartPageHoldsTheServersDataAndAChannelOpensAndGoesBack()
        {
            // What the page's Loaded trigger loads, emptied as in a fresh process.
            Dispatcher.UI.Invoke(() =>
            {
                ViewModelLocator.MainPage.HotTodayList.Clear();
                ViewModelLocator.MainPage.PosterList.Clear();
                ViewModelLocator.MainPage.ChannelList.Clear();
            });
            using (var phone = Start())
            {
                var main = Assert.IsType<MainPageView>(phone.Page);
                Assert.Contains("ItemsControl#1 (ItemsControl) 20 items: \"", phone.Screen());
                Assert.NotEmpty(ViewModelLocator.MainPage.CurrentPoster.VideoTitle);
                Assert.Contains("Button#1 (Button) \"" + ViewModelLocator.MainPage.CurrentPoster.VideoTitle + "\"", phone.Screen());

                Assert.Null(phone.Select("MainPivot", 1));
                Assert.Contains("ItemsControl#2 (ItemsControl) 10 items: \"电视剧", phone.Screen());

                Assert.Null(phone.Item("ItemsControl#2", 0, null));
                var channel = Assert.IsType<ChannelPageView>(phone.Page);
                Assert.Equal("电视剧", Named<Pivot>(channel, "pivotControl").Title);
                Assert.NotEmpty(Named<ListBox>(channel, "listBox").ItemContainers);

                // Going back: the channel page is left with Back (it clears its lists) and the
                // start page kept on the back stack comes back.
                Assert.Null(phone.Back());
                Assert.Same(main, phone.Page);
                Assert.Empty(ViewModelLocator.ChannelPage.ContextMostViewed.VideoListForShow);
            }
        }

        [Fact]
        public void LoginTakesTheTypedNameThroughTheBinding()
        {
            using (var phone = Start())
            {
                phone.Select("MainPivot", 4);
                phone.Tap("登录/注册");
                Assert.IsType<UserLoginView>(phone.Page);
                phone.Type("UserNameTextBox", "demo");
                phone.Type("passwordBox", "galnetix");

                // An app bar button takes no focus: the name reaches the view model only through
                // the page's UpdateSource.
                Assert.Null(phone.AppBar(0, false));
                Assert.Null(phone.Box);
                Assert.IsType<MainPageView>(phone.Page);
                Assert.Equal("demo", UserLoginSession.GetUserName());
                Assert.Contains("\"用户退出\"", phone.Screen());
                UserLoginSession.UserLogout();
            }
        }

        [Fact]
        public void DeactivatedAppComesBackOnItsPagePreservedOrTombstoned()
        {
            using (var phone = Start())
            {
                phone.Select("MainPivot", 1);
                phone.Item("ItemsControl#2", 1, null);
                phone.Select("pivotControl", 1);
                var page = Assert.IsType<ChannelPageView>(phone.Page);

                phone.Deactivate();
                phone.Activate();
                Assert.Same(page, phone.Page);
                Assert.Equal(1, Named<Pivot>(page, "pivotControl").SelectedIndex);
            }

            // Tombstoned, the app's process ends; PhoneHost --resume brings it back in a new process
            // on the page it left, showing what it showed, and Back reaches the start page.
            var storage = Path.Combine(Path.GetTempPath(), "galnetix-phone-test-" + Guid.NewGuid().ToString("N"));
            var left = RunPhoneHost(storage, string.Empty, "select MainPivot 1", "item ItemsControl#2 0", "select pivotControl 2", "tombstone");
            Assert.StartsWith("page: ChannelPageView", left[3]);
            Assert.StartsWith("the app has ended: tombstoned", left[4]);
            var resumed = RunPhoneHost(storage, "--resume", "back", "select MainPivot 3", "type TextBoxSearch 长安", "enter TextBoxSearch", "tombstone");
            Assert.Equal(left[3], resumed[0]);
            Assert.StartsWith("page: MainPageView", resumed[1]);
            Assert.StartsWith("page: SearchPageView", resumed[4]);
            var again = RunPhoneHost(storage, "--resume", "back");
            Assert.Equal(resumed[4], again[0]);
            Assert.StartsWith("page: MainPageView", again[1]);
        }

        /// <summary>PhoneHost run as the user runs it, in a process of its own on the storage folder: the screens it printed, at its start and after each command.</summary>
        private string[] RunPhoneHost(string storage, string options, params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "PhoneHost.dll") + "\" --server " + server.Url + " " + options)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardInputEncoding = new UTF8Encoding(false),
                StandardOutputEncoding = Encoding.UTF8,
            };
            start.Environment["GALNETIX_PHONE_STORAGE"] = storage;
            using (var process = Process.Start(start))
            {
                process.StandardInput.Write(string.Join("\n", commands) + "\n");
                process.StandardInput.Close();
                var output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                return Regex.Split(output, "^> .*\n", RegexOptions.Multiline);
            }
        }

        [Fact]
        public void OfflineWithNoLocalVideoSaysSoAndQuits()
        {
            using (var phone = Start(offline: true))
            {
                Assert.Null(phone.Page);
                Assert.Contains("网络", phone.Box.Text);
                phone.Answer(MessageBoxResult.OK);
                Assert.StartsWith("QuitException", phone.Ended);
            }
        }
    }
}
