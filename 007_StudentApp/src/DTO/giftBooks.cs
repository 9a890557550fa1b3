/*
 * Plain data holder for a gift row; StudentId is a long and GiftId an int, while scores, counts
 * and button text are all strings.
 */
namespace StudentApp.DTO
{
    internal class giftBooks
    {
        public string RowNumber { get; set; }
        public long StudentId { get; set; }
        public int GiftId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string GiftScore { get; set; }
        public string Image { get; set; }
        public string ImagePath { get; set; }// تصویر
        public string ScoreMaxCount { get; set; }
        public string ScoreUseTime { get; set; }

        public string UseScore { get; set; }

        public string GiftExists { get; set; }
        public string SelectBtnText { get; set; }
        /// <summary>
        /// IsActive, like GiftExists, is a string rather than a bool.
        /// </summary>
        public string IsActive { get; set; }
    }
}
