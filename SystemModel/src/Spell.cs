/*
 * Turns each two-byte GB2312 character into a letter by finding which of 23 code ranges holds its
 * two-byte code. Single-byte characters pass through unchanged.
 */
using System.Text;

namespace SystemModel.DisposeModel
{
    /// <summary>Pinyin initials of Chinese text, from the GB2312 code order of its level-one characters.</summary>
    public class Spell
    {
        /// <summary>
        /// Ascending range starts with one more entry than letters: entries i and i+1 bound the
        /// range for letters[i].
        /// </summary>
        private static readonly int[] areaStarts = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481, 55290 };
        private const string letters = "ABCDEFGHJKLMNOPQRSTWXYZ";

        public static string GetSpell(string text)
        {
            Encoding gb2312 = Encoding.GetEncoding("gb2312");
            StringBuilder initials = new StringBuilder();
            foreach (char c in text)
            {
                byte[] bytes = gb2312.GetBytes(c.ToString());
                if (bytes.Length < 2)
                {
                    initials.Append(c);
                    continue;
                }
                int code = bytes[0] * 256 + bytes[1];
                for (int i = 0; i < letters.Length; i++)
                {
                    // Code 45300 lies in [45253, 45761), so i is 1 and 'B' is appended; a code
                    // outside every range appends nothing.
                    if (code >= areaStarts[i] && code < areaStarts[i + 1])
                    {
                        initials.Append(letters[i]);
                        break;
                    }
                }
            }
            return initials.ToString();
        }
    }
}
