/*
 * Collects a feedback description and the selected problem categories, and sends them as
 * FeedbackArgs through a GalnetixService. CategoryList is built once, on first read, and keeps the
 * same ProblemCategory items; the submit query reads their IsSelected flags. ClearUserControl
 * empties the description and resets those flags, both on page load and after a successful send.
 * FeedbackCommandMethod fills the arguments, then either stops with a message or starts the
 * request. The request's Begin and Completed handlers raise and free the busy signal and show the
 * outcome.
 */
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Galnetix.Online;
using Galnetix.Online.EventArguments;
using Galnetix.Pattern;
using Galnetix.Pattern.Command;
using Galnetix.Services;

namespace Galnetix.ViewModels
{
    /// <summary>
    /// 优酷反馈的视图模型
    /// </summary>
    public class FeedbackViewModel : ViewModel
    {
        #region 字段
        private string description;
        private ObservableCollection<ProblemCategory> categoryList;

        #endregion
        #region 属性
        /// <summary>
        /// 反馈描述
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                NotifyPropertyChanged("Description");
            }
        }
        /// <summary>
        /// 反馈选项列表
        /// </summary>
        public ObservableCollection<ProblemCategory> CategoryList
        {
            get
            {
                // Built only on first read, so selections persist across page loads until
                // ClearUserControl resets them on these same items.
                if (categoryList == null)
                {
                    // Nine categories with ids "1" to "9". The ninth is created with Visibility
                    // false, and its id "9" is also what FeedbackCommandMethod sends when nothing
                    // is selected.
                    categoryList = new ObservableCollection<ProblemCategory>(){
                        new ProblemCategory(){  CategoryId ="1", CategoryName=AppResources.FeedTitle1 , Visibility = true, IsSelected = false},
                        new ProblemCategory(){  CategoryId ="2", CategoryName=AppResources.FeedTitle2 , Visibility = true, IsSelected = false},
                        new ProblemCategory(){  CategoryId ="3", CategoryName=AppResources.FeedTitle3 , Visibility = true, IsSelected = false},
                        new ProblemCategory(){  CategoryId ="4", CategoryName=AppResources.FeedTitle4 , Visibility = true, IsSelected = false},
                        new ProblemCategory(){  CategoryId ="5", CategoryName=AppResources.FeedTitle5 , Visibility = true, IsSelected = false},
                        new ProblemCategory(){  CategoryId ="6", CategoryName=AppResources.FeedTitle6 , Visibility = true, IsSelected = false},
                        new ProblemCategory(){  CategoryId ="7", CategoryName=AppResources.FeedTitle7 , Visibility = true, IsSelected = false},
                        new ProblemCategory(){  CategoryId ="8", CategoryName=AppResources.FeedTitle8 , Visibility = true, IsSelected = false},
                        new ProblemCategory(){  CategoryId ="9", CategoryName=AppResources.FeedTitle9 , Visibility = false, IsSelected = false}
                    };

                }
                return categoryList;
            }
        }

        #endregion
        #region 命令
        /// <summary>
        /// 反馈提交按钮命令
        /// </summary>
        public ICommand FeedbackCommand
        {
            get;
            set;
        }
        /// <summary>
        /// 页面加载命令(清空数据)
        /// </summary>
        public ICommand PageLoadedCommand
        {
            get;
            set;
        }
        #endregion
        #region 方法
        #region 重写父类对象
        /// <summary>
        /// Base registration runs first; both commands then point at the private methods below.
        /// </summary>
        protected override void RegisterCommands()
        {
            base.RegisterCommands();
            FeedbackCommand = new ActionCommand(FeedbackCommandMethod);
            PageLoadedCommand = new ActionCommand(PageLoadedCommandMethod);
        }
        #endregion
        /// <summary>
        /// 反馈提交
        /// </summary>
        private void FeedbackCommandMethod()
        {
            //读取类别选择项目
            var problemIdGroup = from item in CategoryList where item.IsSelected == true select item.CategoryId;
            //生成反馈对象
            FeedbackArgs feedBack = new FeedbackArgs();
            // problemIdGroup is a deferred query, so each Count and the Join read the IsSelected
            // flags at that moment: selecting categories 2 and 5 gives "2|5", and selecting none
            // gives "9".
            feedBack.Description = this.Description;
            //得到类别
            feedBack.FeedbackItems = problemIdGroup.Count() == 0 ? "9" : string.Join("|", problemIdGroup);

            //读取当前用户或者生成用户
            if (IsolatedStorageSettings.ApplicationSettings.Contains("UUID"))
            {
                // A stored UUID setting is used when present; otherwise the phone application id
                // from StorageService identifies the sender.
                feedBack.Guid = IsolatedStorageSettings.ApplicationSettings["UUID"].ToString();
            }
            else
            {
                feedBack.Guid = StorageService.PhoneApplicationId;
            }
            //判断
            if (this.Description == "" && problemIdGroup.Count() == 0)
            {
                // The send is refused only when the description is empty and no category is
                // selected; either one alone is enough. The arguments are already built, but
                // nothing is sent when this check fails.
                InteractionService.ShowMessageBox("请至少选填一项反馈信息");
                return;
            }
            //核心
            GalnetixService service = new GalnetixService();
            service.SendFeedbackBegin += new System.EventHandler<FeedbackArgs>(SendFeedbackBeginHelper);
            service.SendFeedbackCompleted += new System.EventHandler<VideoItemResultArgs<object>>(SendFeedbackCompletedHelper);
            service.SendFeedbackAsync(feedBack);
        }

        /// <summary>
        /// 页面加载命令
        /// </summary>
        private void PageLoadedCommandMethod()
        {
            ClearUserControl();
        }

        #region 反馈命令内部方法
        /// <summary>
        /// 发送反馈-开始
        /// </summary>
        /// <param name="sender">原始事件发送者</param>
        /// <param name="e">开始事件参数</param>
        private void SendFeedbackBeginHelper(object sender, FeedbackArgs e)
        {
            // Paired with RequestFreeSignal in SendFeedbackCompletedHelper.
            RequestBusySignal();
        }
        /// <summary>
        /// 发送反馈-完成
        /// </summary>
        /// <param name="sender">原始事件发送者</param>
        /// <param name="e">完成事件参数</param>
        private void SendFeedbackCompletedHelper(object sender, VideoItemResultArgs<object> e)
        {
            // The busy signal is freed first, so both the failure path and the success path
            // release it.
            RequestFreeSignal();
            if (!e.State.Success)
            {
                InteractionService.ShowMessageBox(AppResources.FeedTitle10);
                return;
            }

            InteractionService.ShowMessageBox(AppResources.FeedTitle11);
            // Only a successful send clears the form; after a failure, the description and
            // selections stay for another attempt.
            ClearUserControl();
        }
        #endregion
        #region 私有方法
        /// <summary>
        /// 清空用户数据
        /// </summary>
        private void ClearUserControl()
        {
            // Resets the flags on the existing items rather than replacing CategoryList, so the
            // view's bound items stay the same objects.
            this.Description = string.Empty;
            foreach (var item in this.CategoryList)
            {
                item.IsSelected = false;
            }
        }
        #endregion
        #endregion
    }
}
