using System.IO.IsolatedStorage;

namespace Galnetix.ViewModels
{
    /// <summary>
    /// Detail page of a video opened from inside a detail page. It is a detail page with two tabs,
    /// 0 details and 1 comments (no related tab), and its own tombstone keys. ViewModelLocator holds
    /// it apart from DetailPage, so the first detail page keeps its state underneath.
    /// </summary>
    public class SecondDetailPageViewModel : DetailPageViewModel
    {
        /// <summary>
        /// Each tab loads on first view only; tab 1 holds the comments here.
        /// </summary>
        protected override void PivotPanelChanged()
        {
            switch (PivotIndex)
            {
                case 0:
                    base.PivotPanelChanged();
                    break;
                case 1:
                    if (CommentList.Count == 0)
                    {
                        LoadCommentsCommand.Execute(null);
                    }
                    break;
            }
        }

        #region 墓碑方法
        /// <summary>
        /// 回收前进行墓碑保护. All keys are written together, so restore reads them under one check.
        /// </summary>
        public void SaveTombstoneSencondDetail()
        {
            IsolatedStorageSettings.ApplicationSettings["SecondDetailTitle"] = Title;
            IsolatedStorageSettings.ApplicationSettings["SecondDetailImageUrl"] = VideoDetail.ImageHDSource;
            IsolatedStorageSettings.ApplicationSettings["SecondDetailVideoDetail"] = VideoDetail.Description;
            IsolatedStorageSettings.ApplicationSettings["SecondDetailReputation"] = VideoDetail.Reputation;
            IsolatedStorageSettings.ApplicationSettings["SecondDetailPivot"] = PivotIndex;
        }

        /// <summary>
        /// 返回时恢复状态, after PageLoadedTombstoneCommandMethod. The texts show until the details
        /// load again: the pivot is set last, and its tab loads as on a first visit. Each key is
        /// removed once read, so a saved state restores only once.
        /// </summary>
        public void RestoreTomstoneSecondDetail()
        {
            if (!IsolatedStorageSettings.ApplicationSettings.Contains("SecondDetailPivot"))
            {
                return;
            }
            Title = (string)IsolatedStorageSettings.ApplicationSettings["SecondDetailTitle"];
            VideoDetail.ImageHDSource = (string)IsolatedStorageSettings.ApplicationSettings["SecondDetailImageUrl"];
            VideoDetail.Description = (string)IsolatedStorageSettings.ApplicationSettings["SecondDetailVideoDetail"];
            VideoDetail.Reputation = (string)IsolatedStorageSettings.ApplicationSettings["SecondDetailReputation"];
            int pivot = (int)IsolatedStorageSettings.ApplicationSettings["SecondDetailPivot"];
            foreach (string key in new[] { "SecondDetailTitle", "SecondDetailImageUrl", "SecondDetailVideoDetail", "SecondDetailReputation", "SecondDetailPivot" })
            {
                IsolatedStorageSettings.ApplicationSettings.Remove(key);
            }
            PivotIndex = pivot;
        }
        #endregion
    }
}
