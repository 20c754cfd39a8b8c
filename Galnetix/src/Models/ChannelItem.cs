/*
 * Represents one channel entry whose two commands either open the channel page or pin it to the
 * phone's Start screen. Both commands build the same relative URI to ChannelPageView.xaml,
 * carrying ChannelId and ChannelName in the query string. The pin path also uses that query text
 * to find a tile that already exists. The commands are created once in the constructor but read
 * the properties when they run, so changing ChannelId or ChannelName later changes where they
 * lead.
 */
using System;
using System.Linq;
using System.Windows.Input;

using Microsoft.Phone.Shell;

using Galnetix.Pattern.Command;
using Galnetix.Services;

namespace Galnetix.Models
{
    public class ChannelItem
    {
        public string ChannelId { get; set; }

        public string ChannelName { get; set; }

        public string ImageSource { get; set; }

        public ICommand SelectChannelCommand { get; private set; }

        public ICommand PinChannelCommand { get; private set; }

        public ChannelItem()
        {
            SelectChannelCommand = new ActionCommand(SelectChannelCommandMethod);
            PinChannelCommand = new ActionCommand(PinCommandMethod);
        }

        private void PinCommandMethod()
        {
            // If the tile already exists, update instead of creating a new one each time.
            try
            {
                // The existing tile is found by searching each active tile's NavigationUri for the
                // query fragment used at creation. For ChannelId 7 and ChannelName News, that
                // fragment is ChannelId=7&ChannelName=News.
                var tile = ShellTile.ActiveTiles.FirstOrDefault(x =>
                                                                x.NavigationUri.ToString().Contains("ChannelId=" +
                                                                                       ChannelId + "&ChannelName=" +
                                                                                       ChannelName));

                var data = new StandardTileData
                               {
                                   BackgroundImage = new Uri("/Misc/Images/Title/" + ChannelName + ".png",
                                                             UriKind.Relative),
                                   Title = ChannelName
                               };

                if (tile == null)
                {
                    ShellTile.Create(new Uri("/Views/ChannelPageView.xaml?ChannelId=" + ChannelId + "&ChannelName=" + ChannelName, UriKind.Relative), data);
                }
                else
                {
                    tile.Update(data);
                }
            }
            catch
            {
            }
        }

        private void SelectChannelCommandMethod()
        {
            InteractionService.NavigatePage(new Uri("/Views/ChannelPageView.xaml?ChannelId=" + ChannelId + "&ChannelName=" + ChannelName, UriKind.Relative));
        }
    }
}
