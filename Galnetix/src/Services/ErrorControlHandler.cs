/*
 * Holds the state that an error panel binds to: whether an error is shown, a title and a detail
 * text, a loading-image flag, and an optional retry command with its caption, parameter and
 * visibility flag. Every setter stores the value and raises PropertyChanged with that property's
 * name, so bound controls refresh. Reset returns the panel to the no-error state. Callers such as
 * the ranking list context call Reset first and then set only the fields that a given failure
 * needs.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace Galnetix.Services
{
    public class ErrorControlHandler : INotifyPropertyChanged
    {
        #region 字段与属性
        bool hasError;
        public bool HasError
        {
            get { return hasError; }
            set
            {
                hasError = value;
                NotifyPropertyChanged("HasError");
            }
        }

        bool loadImageVisible;
        public bool LoadImageVisible
        {
            get { return loadImageVisible; }
            set 
            {
                loadImageVisible = value;
                NotifyPropertyChanged("LoadImageVisible");
            }
        }

        string errorTitle;
        public string ErrorTitle
        {
            get { return errorTitle; }
            set 
            {
                errorTitle = value;
                NotifyPropertyChanged("ErrorTitle"); 
            }
        }

        string errorDetail;
        public string ErrorDetail
        {
            get { return errorDetail; }
            set
            {
                errorDetail = value;
                NotifyPropertyChanged("ErrorDetail");
                // HasErrorDetail is computed from ErrorDetail and has no setter, so its change is
                // announced here, right after the detail itself changes.
                NotifyPropertyChanged("HasErrorDetail");
            }
        }

        string reDoCommandTitle;
        public string ReDoCommandTitle
        {
            get { return reDoCommandTitle; }
            set 
            {
                reDoCommandTitle = value;
                NotifyPropertyChanged("ReDoCommandTitle"); 
            }
        }

        ICommand reDoCommand;
        public ICommand ReDoCommand
        {
            get { return reDoCommand; }
            set 
            { 
                reDoCommand = value;
                NotifyPropertyChanged("ReDoCommand");
            }
        }

        object reDoCommandParameter;
        public object ReDoCommandParameter
        {
            get 
            { 
                // This getter never returns null. A placeholder object is created on the first
                // read, or after the parameter was set to null, and creating it raises no change
                // notification.
                if (reDoCommandParameter == null)
                {
                    reDoCommandParameter = new object();
                }
                return reDoCommandParameter;
            }
            set 
            {
                reDoCommandParameter = value;
                NotifyPropertyChanged("ReDoCommandParameter");
            }
        }

        bool showReDoCommand;
        public bool ShowReDoCommand
        {
            get { return showReDoCommand; }
            set 
            { 
                showReDoCommand = value;
                NotifyPropertyChanged("ShowReDoCommand");
            }
        }

        public bool HasErrorDetail
        {
            get { return !string.IsNullOrEmpty(ErrorDetail); }
        }
        #endregion

        #region 公开方法
        /// <summary>
        /// LoadImageVisible is not touched here. Each assignment raises its own notification.
        /// Setting ReDoCommandParameter to null makes the next read return a fresh placeholder
        /// object.
        /// </summary>
        public void Reset()
        {
            HasError = false;
            ErrorTitle = string.Empty;
            ErrorDetail = string.Empty;
            ReDoCommandTitle = string.Empty;
            ReDoCommand = null;
            ReDoCommandParameter = null;
            ShowReDoCommand = false;
        }
        #endregion

        #region INotifyPropertyChanged成员

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            // Checking for subscribers first avoids a NullReferenceException when nothing is bound
            // yet.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
