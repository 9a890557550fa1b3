/*
 * Homework response: a total record count plus homework and quiz lists, both holding HomeworkListD
 * items.
 */
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace StudentApp.Models
{
    public class HomeworkListDataModel
    {
        public int TotalRecordCount { get; set; }
        public List<HomeworkListD> HomeworkList { get; set; }
        public List<HomeworkListD> QuizList { get; set; }
    }
}
