/*
 * Bindable problem category with a name, an id, a visibility flag and a selection flag. Each
 * setter stores its value and raises PropertyChanged under the property's name, even when the
 * value is unchanged.
 */
using Galnetix.Pattern;

namespace Galnetix.ViewModels
{
    /// <summary>
    /// 对问题分类的视图模型
    /// </summary>
    public class ProblemCategory : ViewModel
    {
        /// <summary>
        /// 问题类别名称
        /// </summary>
        private string categoryName;
        public string CategoryName
        {
            get { return categoryName; }
            set
            {
                categoryName = value;
                NotifyPropertyChanged("CategoryName");
            }
        }
        /// <summary>
        /// 问题类别编号
        /// </summary>
        private string categoryId;
        public string CategoryId
        {
            get { return categoryId; }
            set
            {
                categoryId = value;
                NotifyPropertyChanged("CategoryId");
            }
        }
        /// <summary>
        /// 问题类别是否可见
        /// </summary>
        private bool visibility { get; set; }
        /// <summary>
        /// A plain bool rather than a System.Windows.Visibility value, backed by a private
        /// auto-property; FeedbackViewModel creates its ninth category with it set to false.
        /// </summary>
        public bool Visibility
        {
            get { return visibility; }
            set
            {
                visibility = value;
                NotifyPropertyChanged("Visibility");

            }
        }
        /// <summary>
        /// 问题类别是否被选择
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// Read by FeedbackViewModel's submit query and reset to false by its ClearUserControl.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }
    }
}
