/*
 * Takes the birth date from the ID text, counts whole years up to today, and takes sex from the
 * parity of one digit.
 */
using System;
using System.Globalization;

namespace SystemModel
{
    /// <summary>Reads birthday, age and sex out of an 18- or 15-digit ID number.</summary>
    public class IdCard
    {
        public class BirthdayAgeSex
        {
            public string Birthday;
            public int Age;
            public string Sex;
        }

        public BirthdayAgeSex GetBirthdayAgeSex(string idNo)
        {
            // Fifteen characters get "19" prefixed to their yyMMdd; any other length reads
            // yyyyMMdd at index 6, so short or non-date text throws.
            string digits = idNo.Length == 15 ? "19" + idNo.Substring(6, 6) : idNo.Substring(6, 8);
            DateTime birthday = DateTime.ParseExact(digits, "yyyyMMdd", CultureInfo.InvariantCulture);
            int age = DateTime.Today.Year - birthday.Year;
            // Born 2000-06-15 with today 2024-03-01: age starts at 24, 2024-06-15 is later than
            // today, so the result is 23.
            if (DateTime.Today < birthday.AddYears(age))
            {
                age--;
            }
            char sexDigit = idNo.Length == 15 ? idNo[14] : idNo[16];
            return new BirthdayAgeSex
            {
                Birthday = birthday.ToString("yyyy-MM-dd"),
                Age = age,
                Sex = (sexDigit - '0') % 2 == 1 ? "男" : "女"
            };
        }
    }
}
