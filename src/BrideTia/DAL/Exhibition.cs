/*
 * Data holder for one exhibition, filled and saved by the admin editor. Its start and end dates
 * are nullable, and DateText derives a display string from them.
 */
using System;

namespace BrideTia.DAL
{
    /// <summary>展会实体</summary>
    public class Exhibition
    {
        public int Id { get; set; }
        public string Name { get; set; }           // 展会名称
        public string Category { get; set; }       // 分类
        /// <summary>
        /// Null when no date is set; DateText then returns an empty string.
        /// </summary>
        public DateTime? StartDate { get; set; }   // 开始日期
        public DateTime? EndDate { get; set; }     // 结束日期
        public string Location { get; set; }       // 展馆/地点
        public string Banner { get; set; }         // 封面横幅（图片路径）
        public string Summary { get; set; }        // 简介
        public string Content { get; set; }        // 展览介绍（富文本HTML）
        public string ScheduleHtml { get; set; }   // 参展安排（HTML）
        public string ActivityHtml { get; set; }   // 相关活动（HTML）
        public string Contact { get; set; }        // 联系方式
        public string RegUrl { get; set; }         // 观众预登记链接
        public string ActivityRegUrl { get; set; } // 活动报名链接
        public bool IsRecommend { get; set; }      // 是否推荐
        /// <summary>
        /// The editor stores 999 here when the order box is empty or not a number.
        /// </summary>
        public int RecommendOrder { get; set; }    // 推荐序
        public int Status { get; set; }            // 状态
        /// <summary>
        /// The edit form never sets this, so objects it builds carry 0.
        /// </summary>
        public int CreateBy { get; set; }          // 创建人

        /// <summary>日期文本</summary>
        public string DateText
        {
            get
            {
                // Example: start only gives 'yyyy-MM-dd'. Start and end give the start date, ' 至
                // ', then the end's month-day, even when both fall on the same day.
                if (!StartDate.HasValue) return "";
                if (!EndDate.HasValue) return StartDate.Value.ToString("yyyy-MM-dd");
                return StartDate.Value.ToString("yyyy-MM-dd") + " 至 " + EndDate.Value.ToString("MM-dd");
            }
        }
    }
}
