/*
 * Builds the share address for a video: on page load, the fixed playlist address is formatted with
 * the video id supplied through SharePageViewModelArgs.
 */
using System;
using System.Windows.Input;
using Galnetix.Pattern;
using Galnetix.Pattern.Command;
using Galnetix.Models;

namespace Galnetix.ViewModels
{
    public class SharePageViewModel : ViewModel
    {
        private string shareToSinaUrl;

        public string ShareToSinaUrl
        {
            get { return shareToSinaUrl; }
            set { shareToSinaUrl = value;this.NotifyPropertyChanged("ShareToSinaUrl"); }
        }

        public ICommand PageLoadedCommand { get; set; }

        protected override void RegisterCommands()
        {
            base.RegisterCommands();
            this.PageLoadedCommand = new ActionCommand(this.PageLoadedCommandMethod);
        }

        private void PageLoadedCommandMethod()
        {
            var args = this.NavigateParam as SharePageViewModelArgs;

            // Without arguments the method returns early and the previous ShareToSinaUrl stays
            // unchanged.
            if (args == null)
            {
                return;
            }

            // The video id is inserted as-is into the address path. An empty id still produces an
            // address.
            this.ShareToSinaUrl = String.Format("http://v.galnetix.example/v_playlist/{0}.html", args.VideoId);
        }
    }

    public class SharePageViewModelArgs
    {
        public string VideoId { get; set; }
    }
}
