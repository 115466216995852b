using System;

namespace SystemModel.DisposeModel
{
    public class ToDateLayout
    {
        /// <summary>The date text re-formatted; empty text (a null column) stays empty.</summary>
        public static string GetDate(string text, string format)
        {
            return string.IsNullOrEmpty(text) ? "" : DateTime.Parse(text).ToString(format);
        }

        /// <summary>The Chinese weekday name of the date.</summary>
        public static string Week(string dateText)
        {
            string[] names = { "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };
            return names[(int)DateTime.Parse(dateText).DayOfWeek];
        }
    }
}
