/*
 * Holds the display values for one comment and raises PropertyChanged from each setter, so a bound
 * view follows any reassignment.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace Galnetix.Models
{
    /// <summary>
    /// One comment in a detail page's list. A comment the user has just posted carries a message
    /// (sending, or the server's error) that changes while it is in the list, so every setter
    /// raises a change notice.
    /// </summary>
    public class CommentItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Null until a view subscribes; every setter raises it through NotifyPropertyChanged with
        /// the property's own name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        string commentId;
        /// <summary>
        /// Setters store the value and notify even when it equals the old one.
        /// </summary>
        public string CommentId
        {
            get { return commentId; }
            set
            {
                commentId = value;
                NotifyPropertyChanged("CommentId");
            }
        }

        string content;
        public string Content
        {
            get { return content; }
            set
            {
                content = value;
                NotifyPropertyChanged("Content");
            }
        }

        string name;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NotifyPropertyChanged("Name");
            }
        }

        string commentSource;
        public string CommentSource
        {
            get { return commentSource; }
            set
            {
                commentSource = value;
                NotifyPropertyChanged("CommentSource");
            }
        }

        string time;
        public string Time
        {
            get { return time; }
            set
            {
                time = value;
                NotifyPropertyChanged("Time");
            }
        }

        string userId;
        public string UserId
        {
            get { return userId; }
            set
            {
                userId = value;
                NotifyPropertyChanged("UserId");
            }
        }

        /// <summary>
        /// The flag is only stored and announced here; nothing in this class computes it.
        /// </summary>
        bool isMyComment;
        public bool IsMyComment
        {
            get { return isMyComment; }
            set
            {
                isMyComment = value;
                NotifyPropertyChanged("IsMyComment");
            }
        }

        /// <summary>
        /// Reassigning ErrorMessage and ErrorMessageColor together raises two separate notices, one
        /// per property.
        /// </summary>
        string errorMessage;
        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                errorMessage = value;
                NotifyPropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// The class sets no default brush, so the color stays null until a caller assigns one.
        /// </summary>
        Brush errorMessageColor;
        public Brush ErrorMessageColor
        {
            get { return errorMessageColor; }
            set
            {
                errorMessageColor = value;
                NotifyPropertyChanged("ErrorMessageColor");
            }
        }

        /// <summary>
        /// The name passed in must match the property name exactly, or a bound view will not
        /// refresh that property; with no subscribers the null check skips raising.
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
