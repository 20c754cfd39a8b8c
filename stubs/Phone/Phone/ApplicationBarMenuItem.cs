// Stand-in for Microsoft.Phone.Shell.ApplicationBarMenuItem: a text entry of the application
// bar's menu.
namespace Microsoft.Phone.Shell
{
    using System;

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }

        public event EventHandler Click;

        /// <summary>Raises Click, as a tap on the item does.</summary>
        internal void OnClick()
        {
            var handler = Click;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
