/*
 * Holds the signed-in flag and five per-user counters for display. Each setter overwrites its
 * backing field and then raises PropertyChanged with its own property name, so a bound view
 * re-reads just that value.
 */
using System.ComponentModel;

namespace Galnetix.Models
{
    /// <summary>
    /// The signed-in user's summary shown on the home and profile pages: whether a user is logged
    /// in, and the counts of their history, favourites, uploads and local videos. Every setter
    /// raises a change notice.
    /// </summary>
    public class UserSession : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        bool isUserLogin;
        public bool IsUserLogin
        {
            get { return isUserLogin; }
            set
            {
                // The value is stored before the notice, so a handler that reads the property back
                // already sees the new value.
                isUserLogin = value;
                // The string must match the property name exactly, because listeners compare the
                // notified name with the member they read and ignore other names.
                NotifyPropertyChanged("IsUserLogin");
            }
        }

        int favoriteVideoCount;
        public int FavoriteVideoCount
        {
            get { return favoriteVideoCount; }
            set
            {
                favoriteVideoCount = value;
                NotifyPropertyChanged("FavoriteVideoCount");
            }
        }

        int uploadVideoCount;
        public int UploadVideoCount
        {
            get { return uploadVideoCount; }
            set
            {
                uploadVideoCount = value;
                NotifyPropertyChanged("UploadVideoCount");
            }
        }

        int playHistoryCount;
        public int PlayHistoryCount
        {
            get { return playHistoryCount; }
            set
            {
                playHistoryCount = value;
                NotifyPropertyChanged("PlayHistoryCount");
            }
        }

        int localVideoCount;
        public int LocalVideoCount
        {
            get { return localVideoCount; }
            set
            {
                localVideoCount = value;
                NotifyPropertyChanged("LocalVideoCount");
            }
        }

        int viewHistoryVideoCount;
        public int ViewHistoryVideoCount
        {
            get { return viewHistoryVideoCount; }
            set
            {
                viewHistoryVideoCount = value;
                NotifyPropertyChanged("ViewHistoryVideoCount");
            }
        }

        /// <summary>
        /// With no subscriber, PropertyChanged is null and nothing is raised. Setters call this
        /// even when the new value equals the old one, so every assignment reaches the listeners.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
