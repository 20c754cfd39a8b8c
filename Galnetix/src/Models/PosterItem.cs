/*
 * Holds one poster's data and a command that opens its detail page. When Type is "video", the
 * command first asks GalnetixService for the video's details, and the completion handler copies
 * the first result's ShowId into TId before navigating. Other items navigate at once with the
 * stored TId. Both paths build the same detail-page URI from VideoId, the escaped VideoTitle,
 * ShowId and an empty ChannelId.
 */
using System;
using System.Windows.Input;
using Galnetix.Online.EventArguments;
using Galnetix.Online;
using Galnetix.Pattern.Command;
using Galnetix.Services;

namespace Galnetix.Models
{
    public class PosterItem
    {
        public string TId { get; set; }

        public string Type { get; set; }
        
        public string ImageSource { get; set; }

        public string VideoId { get; set; }

        public string VideoTitle { get; set; }

        public string PlayView { get; set; }

        public ICommand DetailCommand { get; private set; }

        public PosterItem()
        {
            // The command is created once per item and can only be set here.
            this.DetailCommand = new ActionCommand(this.DetailCommandMethod);
        }

        private void DetailCommandMethod()
        {
            try
            {
                // An exact, case-sensitive match; any other value, including null, takes the
                // direct navigation path.
                if (this.Type == "video")
                {
                    VideoDetailArgs arg = new VideoDetailArgs();
                    arg.VideoId = VideoId;
                    GalnetixService client = new GalnetixService();
                    // Both handlers are attached before the async call starts, so the completion
                    // event has a listener when it fires.
                    client.GetVideoDetailsBegin += this.GetVideoDetailsBeginHelper;
                    client.GetVideoDetailsCompleted += this.GetVideoDetailsCompletedHelper;
                    client.GetVideoDetailsAsync(arg);  
                }
                else
                {
                    // A null VideoTitle makes EscapeDataString throw, and the empty catch below
                    // then swallows it, so nothing happens.
                    InteractionService.NavigatePage(
                        new Uri("/Views/DetailPageView.xaml?VideoId=" + this.VideoId + "&Title="+Uri.EscapeDataString(this.VideoTitle)+"&ShowId="+ this.TId + "&ChannelId=", UriKind.Relative));
                }               
            }
            catch
            {
               
            }
        }

        private void GetVideoDetailsBeginHelper(object sender, VideoDetailArgs e)
        {

        }

        private void GetVideoDetailsCompletedHelper(object sender, VideoItemResultArgs<VideoDetailResult> e)
        {
            try
            {
                    // An empty result list throws here and the catch tells the user.
                    TId = e.Results[0].ShowId;
                    InteractionService.NavigatePage(
                                    new Uri("/Views/DetailPageView.xaml?VideoId=" + this.VideoId + "&Title=" + Uri.EscapeDataString(this.VideoTitle) + "&ShowId=" + this.TId + "&ChannelId=", UriKind.Relative));                
            }
            catch
            {
                // Any failure in this handler, including a null title during escaping, ends here
                // instead of navigating.
                InteractionService.ShowMessageBox("无法获取视频详情");
            }
        }

    }
}
