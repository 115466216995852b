namespace SystemModel.DisposeModel
{
    public class SystemGetID
    {
        /// <summary>The number in base 36 (digits, then capital letters), zero-padded to width.</summary>
        public static string Get36Coding(string number, int width)
        {
            long value = long.Parse(number);
            string coded = "";
            do
            {
                coded = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ"[(int)(value % 36)] + coded;
                value /= 36;
            }
            while (value > 0);
            return coded.PadLeft(width, '0');
        }
    }
}
