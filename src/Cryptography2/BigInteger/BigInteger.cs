using System;

namespace Cryptography2.BigInteger
{
    public class BigInteger
    {
        public BigInteger(int signum, sbyte[] magnitude) { throw new NotImplementedException(); }
        public string ToString(int radix) { throw new NotImplementedException(); }
        public static long UnsignedLongRightShiftOperator(long value, int shift) { throw new NotImplementedException(); }
        public static int BitLen(int value) { throw new NotImplementedException(); }
        public static void PrimitiveLeftShift(int[] a, int len, int n) { throw new NotImplementedException(); }
    }
}
