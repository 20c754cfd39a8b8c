/*
 * Plain data holder with four settable properties: a channel id and name, a default pivot index
 * and a first-load flag. It has no logic of its own.
 */
using System.Windows;
using Galnetix.ViewModels;
using Galnetix.Pattern;
using Galnetix.Models;
using Galnetix.Pattern.Command;
using Galnetix.Online.EventArguments;
using Galnetix.Online;

namespace Galnetix.ViewModels
{
    public class ChannelPageViewModelArgs
    {
        public bool IsFirstLoadVideo { get; set; }

        public string ChannelId { get; set; }

        public string ChannelName { get; set; }

        public int DefaultPivotIndex {get;set;}
    }
}
