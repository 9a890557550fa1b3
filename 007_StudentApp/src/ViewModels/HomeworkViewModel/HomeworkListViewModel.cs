using System.Collections.Generic;
using System.Linq;
using StudentApp.Models;

namespace StudentApp.ViewModels.HomeworkViewModel
{
    /// <summary>
    /// Backs the homework tab: the same three tabs, reloads and hidden count as the hidden list,
    /// but it lists the items that are not hidden. The hidden count and its icon open the hidden
    /// list for the selected tab.
    /// </summary>
    public class HomeworkListViewModel : HiddenHomeworkListViewModel
    {
        public HomeworkListViewModel()
        {
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(CurrentHiddenCount))
                {
                    OnPropertyChanged(nameof(HiddenIcon));
                }
            };
        }

        /// <summary>
        /// Shown only while the selected tab has hidden items to open.
        /// </summary>
        public string HiddenIcon => string.IsNullOrEmpty(CurrentHiddenCount) ? "" : "ic_eye_crossed.png";

        public override List<HomeworkListD> FilteredHomeworkList
        {
            get
            {
                if (HomeworkListCurrentFuturePastData == null)
                {
                    return new List<HomeworkListD>();
                }
                return HomeworkListCurrentFuturePastData.Where(h => !h.IsHidden).ToList();
            }
        }
    }
}
