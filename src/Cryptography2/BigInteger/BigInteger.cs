using System;
using System.Text;

namespace Cryptography2.BigInteger
{
    public class BigInteger
    {
        private int signum;
        private int[] mag;

        /// <summary>
        /// Builds the number from its sign (-1, 0, 1) and a big-endian magnitude.
        /// </summary>
        public BigInteger(int signum, sbyte[] magnitude)
        {
            int start = 0;
            while (start < magnitude.Length && magnitude[start] == 0)
                start++;
            mag = new int[(magnitude.Length - start + 3) / 4];
            for (int i = start; i < magnitude.Length; i++)
            {
                int index = mag.Length - 1 - (magnitude.Length - 1 - i) / 4;
                mag[index] = (mag[index] << 8) | (byte)magnitude[i];
            }
            if (signum < -1 || signum > 1 || (signum == 0 && mag.Length > 0))
                throw new FormatException();
            this.signum = mag.Length == 0 ? 0 : signum;
        }

        /// <summary>
        /// Returns the number in the given radix (2-36, else 10), dividing it by the largest power of
        /// the radix that fits in a long and writing the remainders as digit groups.
        /// </summary>
        public string ToString(int radix)
        {
            if (signum == 0)
                return "0";
            if (radix < 2 || radix > 36)
                radix = 10;
            long groupRadix = radix;
            int groupDigits = 1;
            while (groupRadix <= long.MaxValue / radix)
            {
                groupRadix *= radix;
                groupDigits++;
            }
            MutableBigInteger divisor = new MutableBigInteger(new int[] { (int)(groupRadix >> 32), (int)groupRadix });
            MutableBigInteger quotient = new MutableBigInteger((int[])mag.Clone());
            StringBuilder result = new StringBuilder();
            while (quotient.intLen > 0)
            {
                MutableBigInteger dividend = quotient;
                MutableBigInteger remainder = new MutableBigInteger();
                quotient = new MutableBigInteger();
                dividend.Divide(divisor, quotient, remainder);
                long group = 0L;
                for (int i = 0; i < remainder.intLen; i++)
                    group = (group << 32) | (remainder.value[remainder.offset + i] & 0xffffffffL);
                StringBuilder digits = new StringBuilder();
                do
                {
                    digits.Insert(0, "0123456789abcdefghijklmnopqrstuvwxyz"[(int)(group % radix)]);
                    group /= radix;
                } while (group > 0L);
                if (quotient.intLen > 0)
                    digits.Insert(0, "0", groupDigits - digits.Length);
                result.Insert(0, digits.ToString());
            }
            if (signum < 0)
                result.Insert(0, "-");
            return result.ToString();
        }

        /// <summary>
        /// Java's unsigned right shift (value &gt;&gt;&gt; shift).
        /// </summary>
        public static long UnsignedLongRightShiftOperator(long value, int shift)
        {
            return (long)((ulong)value >> shift);
        }

        /// <summary>
        /// Number of significant bits of the word taken as unsigned (32 for a negative one).
        /// </summary>
        public static int BitLen(int value)
        {
            int length = 0;
            for (uint bits = (uint)value; bits != 0; bits >>= 1)
                length++;
            return length;
        }

        /// <summary>
        /// Shifts the first len words of a left by n bits (0 &lt;= n &lt; 32); the bits shifted out of a[0] are lost.
        /// </summary>
        public static void PrimitiveLeftShift(int[] a, int len, int n)
        {
            if (len == 0 || n == 0)
                return;
            int n2 = 32 - n;
            for (int i = 0; i < len - 1; i++)
                a[i] = (a[i] << n) | (int)((uint)a[i + 1] >> n2);
            a[len - 1] <<= n;
        }
    }
}
