/*
 * Holds an unsigned integer of any length as 32-bit words, most significant first, in
 * value[offset..offset+intLen-1], and divides such numbers in place. Divide is the entry point: it
 * settles zero, smaller and equal operands directly, sends one-word divisors to DivideOneWord, and
 * otherwise runs word-by-word long division. That path uses LeftShift, RightShift, Mulsub, Divadd
 * and DivWord as helpers, and Normalize to drop leading zero words. Words are read as unsigned,
 * either masked into a long with LONG_MASK or offset by int.MinValue so that signed comparison
 * gives unsigned order. Methods change the receiver and their output arguments, reusing or growing
 * those objects' arrays.
 */
using System;

namespace Cryptography2.BigInteger
{
    public class MutableBigInteger
    {
        
        /// <summary>
        /// Magnitude words, most significant at value[offset]. Only the intLen words from offset
        /// count, so the array may be longer than the number; intLen 0 means zero.
        /// </summary>
        public int[] value;
        public int intLen;
        public int offset;

        /// <summary>
        /// Starts as zero with a one-word buffer, enough for DivideOneWord and Divide to write a
        /// one-word quotient without growing it.
        /// </summary>
        public MutableBigInteger()
        {
            value = new int[1];
            intLen = 0;
        }

        /// <summary>
        /// Uses the caller's array directly as storage, so later changes to either are shared;
        /// every word counts and offset stays 0.
        /// </summary>
        public MutableBigInteger(int[] val)
        {
            value = val;
            intLen = val.Length;
        }

        /// <summary>
        /// Compares magnitudes, first by word count and then word by word from the most
        /// significant. This relies on both operands having no leading zero words. Returns -1, 0 or
        /// 1.
        /// </summary>
        public int Compare(MutableBigInteger b)
        {
            if (intLen < b.intLen)
                return -1;
            if (intLen > b.intLen)
                return 1;
            
            
            for (int i = 0; i < intLen; i++)
            {
                // Adding int.MinValue flips the sign bit, so signed comparison matches unsigned
                // order: 0xFFFFFFFF becomes int.MaxValue and 0 becomes int.MinValue.
                int b1 = value[offset + i] + int.MinValue;
                int b2 = b.value[b.offset + i] + int.MinValue;

                if (b1 < b2)
                    return -1;
                if (b1 > b2)
                    return 1;
            }
            return 0;
        }
        
        /// <summary>
        /// Copies val's live words to the front of this buffer, reallocating only when the buffer
        /// is too short. Words past len keep their old contents but fall outside intLen.
        /// </summary>
        private void CopyValue(MutableBigInteger val)
        {
            int len = val.intLen;
            if (value.Length < len)
                value = new int[len];
            for (int i = 0; i < len; i++)
                value[i] = val.value[val.offset + i];
            intLen = len;
            offset = 0;
        }
        
        /// <summary>
        /// Zeroes the whole buffer, not just the live words, so callers can rely on unwritten slots
        /// being 0.
        /// </summary>
        public void Clear()
        {
            offset=intLen=0;
            for (int index=0, n=value.Length; index < n; index++)
                value[index] = 0;
        }

        
        
        /// <summary>
        /// Performs the same unsigned 64-by-32-bit division as DivWord, with the quotient in
        /// result[0] and the remainder in result[1].
        /// </summary>
        private void divWord(int[] result, long n, int d)
        {
            long dLong = (long)d & LONG_MASK;

            if (dLong == 1)
            {
                result[0] = (int)n;
                result[1] = 0;
                return;
            }

            // Approximate the quotient and remainder
            long q = BigInteger.UnsignedLongRightShiftOperator(n, 1) / BigInteger.UnsignedLongRightShiftOperator(dLong, 1);
            long r = n - q * dLong;

            // Correct the approximation
            while (r < 0)
            {
                r += dLong;
                q--;
            }
            while (r >= dLong)
            {
                r -= dLong;
                q++;
            }
            // n - q*dlong == r && 0 <= r <dLong, hence we're done.
            result[0] = (int)q;
            result[1] = (int)r;
        }
        
        
        /// <summary>
        /// Divides this number by one unsigned word, writing the quotient into quotient and leaving
        /// the remainder as this number's only word. Each step divides the 64-bit value (remainder
        /// &lt;&lt; 32 | next word). Example: words [5, 0] divided by 3 give quotient word 1 with
        /// remainder 2, then (2 &lt;&lt; 32) / 3 gives 2863311530 with remainder 2, so the quotient
        /// is [1, 2863311530].
        /// </summary>
        public void DivideOneWord(int divisor, MutableBigInteger quotient)
        {

            long divisorLong = (long)divisor & LONG_MASK;
            // With a single-word dividend, one 64-bit division gives both results, and a zero
            // quotient or remainder is stored as length 0.
            if (intLen == 1)
            {
                long dividendValue = (long)value[offset] & LONG_MASK;

				quotient.value[0] = (int)(dividendValue / divisorLong);
				quotient.intLen = (quotient.value[0] == 0 ? 0 : 1);
                quotient.offset = 0;
				value[0] = (int)(dividendValue - (quotient.value[0] * divisorLong));
                offset = 0;
                intLen = (value[0] == 0 ? 0 : 1);
                return;
            }
            if (quotient.value.Length < intLen)
                quotient.value = new int[intLen];
            quotient.offset = 0;
            quotient.intLen = intLen;

            int shift = 32 - BigInteger.BitLen(divisor);

            int remWord = value[offset];
            long rem = (long)remWord & LONG_MASK;
            // The leading quotient word is 0 when the top dividend word is below the divisor;
            // Normalize at the end then drops it.
            if (rem < divisorLong)
            {
                quotient.value[0] = 0;
            }
            else
            {
                quotient.value[0] = (int)(rem / divisorLong);
                remWord = (int)(rem - ((quotient.value[0]) * divisorLong));

                rem = (long)remWord & LONG_MASK;
            }
            int quotientIndex = intLen;
            int[] result = new int[2];
			while ((--quotientIndex) > 0)
			{
				long longValue = ((rem << 32)) | (((long)value[offset + intLen - quotientIndex]) & LONG_MASK);
				// A non-negative 64-bit value divides correctly with signed division, but a value
				// with its top bit set needs DivWord's unsigned handling.
				if (longValue >= 0L)
				{
					result[0] = (int)(longValue / divisorLong);
					result[1] = (int)(longValue - ((result[0]) * divisorLong));
				}
				else
				{
					DivWord(result, longValue, divisor);
				}
				quotient.value[intLen - quotientIndex] = result[0];
				remWord = result[1];
				rem = (long)remWord & LONG_MASK;
			}

            if (shift > 0)
            {
                value[0] = remWord = ((int)(remWord % divisor));
            }
            else
            {
                value[0] = remWord;
            }

            // The remainder fits in one word, so the length becomes 1, or 0 when the division is
            // exact.
            intLen = (value[0] == 0 ? 0 : 1);
            quotient.Normalize();
        }


        
        /// <summary>
        /// Shifts the live words left by n bits in place without changing their count, so the top n
        /// bits of the high word must be free or they are lost. n must be between 1 and 31, because
        /// C# masks a shift count of 32 to 0.
        /// </summary>
        private void PrimitiveLeftShift(int n)
        {
            int[] val = value;
            
            int n2 = 32 - n;
         
            int c = offset;
            int b = val[c];
            // Walks from the most significant word down; each word keeps its own bits shifted left
            // and takes in the top n bits of the next lower word.
            for (int i = c + intLen-1; c < i; c++)
            {
                int a = b;
                b = val[c+1];
                val[c] = (a << n) | (int)((uint)(b) >> n2);
            }
            val[offset+intLen-1] <<= n;
        }
        
        /// <summary>
        /// Adopts val as storage without copying, with the number starting at index 0.
        /// </summary>
        public void SetValue(int[] val, int length)
        {
            value = val;
            intLen = length;
            offset = 0;
        }

        /// <summary>
        /// Shifts the live words right by n bits in place, from the least significant word upward,
        /// so each word pulls in the low n bits of the next higher word. The lowest n bits are
        /// discarded, and n must be between 1 and 31.
        /// </summary>
        private void PrimitiveRightShift(int n) {
	    int[] val = value;
            
	    int n2 = 32 - n;
            
	    int c = offset + intLen - 1;
	    int a = val[c];
	    for (; c > offset; c--) {
		int b = a;
		a = val[c - 1];
		val[c] = (a << n2) | (int)((uint)(b) >> n);
	    }
	    val[offset] = (int) ((uint)(val[offset]) >> n);
	}
        
        
        /// <summary>
        /// Multiplies by 2^n in place, adding whole words plus at most one more. Example: a single
        /// word 0x80000000 shifted by 1 has no free high bits, so newLen is 2. The array becomes
        /// [0x80000000, 0], and a 31-bit right shift then yields [1, 0], which is 2^32.
        /// </summary>
        public void LeftShift(int n)
        {
            if (intLen == 0)
                return;
			int nInts = (int)((uint)n >> 5);
            int nBits = n & 0x1F;
            int bitsInHighWord = BigInteger.BitLen(value[offset]);
         
            
            // The whole shift fits in the high word's leading zero bits, so no words are added.
            if (n <= (32 - bitsInHighWord))
            {
                PrimitiveLeftShift(nBits);
                return;
            }

            
            // An extra word is needed only when the leftover bits overflow the high word's free
            // bits.
            int newLen = intLen + nInts + 1;
            if (nBits <= (32 - bitsInHighWord))
                newLen--;
            // Three storage cases: copy into a new array; zero the words after the number when the
            // buffer has room past offset; otherwise move the number to index 0 and zero the new
            // tail.
            if (value.Length < newLen)
            {
                
                int[] result = new int[newLen];
                for (int i = 0; i < intLen; i++) 
                    result[i] = value[offset+i];
                SetValue(result, newLen);
            }
            else if (value.Length - offset >= newLen)
            {
                for(int i=0; i<newLen - intLen; i++)
                    value[offset+intLen+i] = 0;
            }
            else
            {
                for (int i = 0; i < intLen; i++)
                    value[i] = value[offset+i];
                for (int i=intLen; i < newLen; i++)
                    value[i] = 0;
                    
                offset=0;
            }
            intLen = newLen;
            if (nBits == 0)
                return;
            // Once an extra word is appended, shifting left by nBits is the same as shifting the
            // widened frame right by 32 - nBits.
            if (nBits <= (32 - bitsInHighWord))
                PrimitiveLeftShift(nBits);
            else
                PrimitiveRightShift(32-nBits);
        }

        
        /// <summary>
        /// Divides n, read as an unsigned 64-bit value, by the unsigned word d; the quotient must
        /// fit in 32 bits. Halving both with unsigned shifts makes signed division usable for an
        /// estimate, which the two loops then correct until 0 &lt;= r &lt; d.
        /// </summary>
        private void DivWord(int[] result, long n, int d)
        {
            long dLong = (long)d & LONG_MASK;

            // A divisor of 1 gives the low word of n with no remainder.
            if (dLong == 1)
            {
                result[0] = (int)n;
                result[1] = 0;
                return;
            }
            long q = BigInteger.UnsignedLongRightShiftOperator(n, 1) / BigInteger.UnsignedLongRightShiftOperator(dLong, 1);
            long r = n - q * dLong;
            while (r < 0)
            {
                r += dLong;
                q--;
            }
            while (r >= dLong)
            {
                r -= dLong;
                q++;
            }
            result[0] = (int)q;
            result[1] = (int)r;
        }
        
        
        /// <summary>
        /// Returns true when one is greater than two as unsigned 64-bit values, using the same
        /// sign-bit flip as Compare.
        /// </summary>
        private bool UnsignedLongCompare(long one, long two)
        {
            return  (one + long.MinValue) > (two + long.MinValue);
        }        
        
        
        /// <summary>
        /// Subtracts a[0..len-1] times the unsigned word x from q[offset+1..offset+len] in place,
        /// starting at the least significant word. Returns the carry still owed by q[offset].
        /// </summary>
        private int Mulsub(int[] q, int[] a, int x, int len, int offset)
        {
            long xLong = (long)x & LONG_MASK;
            long carry = 0;

            offset += len;

            for (int j = len - 1; j >= 0; j--)
            {
				long product = (a[j] & LONG_MASK) * xLong + carry;
				long difference = ((long)q[offset]) - product;
                q[offset--] = (int)difference;
                // The carry is the product's high word, plus one when the low-word subtraction
                // wrapped; a wrap shows as the stored difference being above the complement of the
                // product's low word.
                carry = BigInteger.UnsignedLongRightShiftOperator(product, 32)
                         + (((difference & LONG_MASK) >
                     ((~(int)product) & LONG_MASK)) ? 1 : 0);
            }
            return (int)carry;
        }
        

        /// <summary>
        /// Adds a into result with a[0] aligned to result[offset], carrying from the least
        /// significant word, and returns the carry out of the top word.
        /// </summary>
        private int Divadd(int[] a, int[] result, int offset)
        {
            long carry = 0;

            for (int j = a.Length - 1; j >= 0; j--)
            {
                long sum = ((((long)a[j]) & LONG_MASK) +
                             ((long)result[j+offset] & LONG_MASK) + carry);
                result[j+offset] = (int)sum;
				carry = BigInteger.UnsignedLongRightShiftOperator(sum, 32);
            }
            return (int)carry;
        }
        

        /// <summary>
        /// Right shift this MutableBigInteger by n bits.
        /// </summary>
        /// <param name="n"></param>
        public void RightShift(int n)
        {
            if (intLen == 0)
                return;
			// Whole words are dropped by shortening intLen, because the least significant words
			// sit at the end.
			int nInts = (int)((uint)n >> 5);
            int nBits = n & 0x1F;
            intLen -= nInts;
            if (nBits == 0)
                return;
            int bitsInHighWord = BigInteger.BitLen(value[offset]);
            // When the bits to drop reach the high word's bit length, that word empties, and
            // shifting left by 32 - nBits then dropping the last word gives the same result.
            // Example: [1, 0] shifted right by 1 becomes [0x80000000, 0], then one word, which is
            // 2^31.
            if (nBits >= bitsInHighWord)
            {
                this.PrimitiveLeftShift(32 - nBits);
                intLen--;
            }
            else
            {
                this.PrimitiveRightShift(nBits);
            }
        }
        
        /// <summary>
        /// Drops leading zero words by advancing offset. Example: [0, 0, 7] with offset 0 and
        /// length 3 becomes offset 2 and length 1; an all-zero number becomes length 0 with offset
        /// 0.
        /// </summary>
        public void Normalize()
        {
            if (intLen == 0)
            {
                offset = 0;
                return;
            }
            int index = offset;
            if (value[index] != 0)
                return;
            
            int indexBound = index+intLen;
            do {
                index++;
            } while(index < indexBound && value[index]==0);
            
            int numZeros = index - offset;
            intLen -= numZeros;
            offset = (intLen==0 ?  0 : offset+numZeros);
        }
        

        /// <summary>
        /// Divides this mutable object by object b, the quotient goes into quotient and the remainder into rem
        /// </summary>
        public void Divide(MutableBigInteger b, MutableBigInteger quotient, MutableBigInteger rem)
        {
            // A zero divisor throws ArithmeticException.
            if (b.intLen == 0)
                throw new System.ArithmeticException();

            
            if (intLen == 0)
            {
                quotient.intLen = quotient.offset = rem.intLen = rem.offset = 0;
                return;
            }

            // The comparison settles the cases that need no long division: a smaller dividend is
            // its own remainder, and an equal one gives quotient 1.
            int cmp = Compare(b);
           
            if (cmp < 0)
            {
                quotient.intLen = quotient.offset = 0;
                rem.CopyValue(this);
                return;
            }
           
            if (cmp == 0)
            {               
                quotient.value[0] = quotient.intLen = 1;
                quotient.offset = rem.intLen = rem.offset = 0;
                return;
            }

           
            // The clear is needed because the loop below never writes quotient words whose
            // estimate is 0, so those slots must already hold zero.
            quotient.Clear();
            if (b.intLen == 1) {
                rem.CopyValue(this);
                rem.DivideOneWord(b.value[b.offset], quotient);
                return;
            }

            
            // The divisor is copied so that normalizing it below leaves b unchanged.
            int[] divisor = new int[b.intLen];
            for (int i=0; i<b.intLen; i++)
                divisor[i] = b.value[b.offset+i];
            int dlen = b.intLen;
            
            // rem takes the dividend at offset 1, leaving room for one more word in case the
            // normalizing shift adds one.
            if (rem.value.Length < (intLen+1)) 
                rem.value = new int[intLen+1];
            for (int i=0; i<intLen; i++)
                rem.value[i+1] = value[i+offset];
            rem.intLen = intLen;
            rem.offset = 1;
                                               
            int nlen = rem.intLen;
            // The quotient has at most nlen - dlen + 1 words; for operands of 5 and 2 words that
            // is 4.
            int limit = nlen - dlen + 1;
            if (quotient.value.Length < limit)
            {
                quotient.value = new int[limit];
                quotient.offset = 0;
            }
            quotient.intLen = limit;
            
            int[] quotientValue = quotient.value;

            
            // Shifting both operands so the divisor's top bit is set keeps each quotient-word
            // estimate at most two above the true value.
            int shift = 32 - BigInteger.BitLen(divisor[0]);
            if (shift > 0)
            {
                BigInteger.PrimitiveLeftShift(divisor, dlen, shift);
                rem.LeftShift(shift);
            }

            
            // When the shift added no word, the spare front word becomes a zero, so rem always has
            // nlen + 1 words and every step can read two leading words.
            if (rem.intLen == nlen)
            {
                rem.offset = 0;
                rem.value[0] = 0;
                rem.intLen++;
            }

            
            int dh = divisor[0];
            long dhLong = ((long) dh & LONG_MASK);
            int dl = divisor[1];
            int[] qWord = new int[2];


            for (int j=0; j<limit; j++)
            {
                
                int qhat = 0;
                int qrem = 0;
                bool skipCorrection = false;
                
                // Each step estimates one quotient word by dividing the two top remainder words,
                // nh and nm, by dh.
                int nh = rem.value[j+rem.offset];
                int nh2 = nh + int.MinValue;
                int nm = rem.value[j+1+rem.offset];
                
                // When nh equals dh the estimate would overflow a word, so it is capped at
                // 0xFFFFFFFF (-1) with remainder nh + nm. If that sum wrapped past 32 bits, the
                // remainder is at least 2^32 and the correction test cannot fire, so it is
                // skipped.
                if (nh == dh)
                {
                    qhat = -1;
                    qrem = nh +	nm;
	                        
		    skipCorrection = qrem + int.MinValue < nh2;
                }
                else
                {
                    // Otherwise the 64-bit value nh:nm is divided by dh, with signed division when
                    // it is non-negative and through DivWord when its top bit is set.
                    long nChunk = (long)nh << 32 | (nm & LONG_MASK);
				    if (nChunk >= 0L)
				    {
					    qhat = (int)(nChunk / dhLong);
					    qrem = (int)(nChunk - ((qhat) * dhLong));
				    }
				    else
				    {
					    DivWord(qWord, nChunk, dh);
					    qhat = qWord[0];
					    qrem = qWord[1];
				    }
                }
                
                if (qhat != 0)
                {
                    if (!skipCorrection)
                    {
			// If dl * qhat exceeds qrem:nl, the estimate is too large: it drops by one, qrem grows
			// by dh, and the test repeats once unless qrem wrapped.
			long nl = (long) rem.value[j+2 + rem.offset] & LONG_MASK;
                        
			long rs = ((qrem & LONG_MASK) << 32) | nl;

                        long estProduct = ((dl & LONG_MASK) * (qhat & LONG_MASK));

                        if (UnsignedLongCompare(estProduct, rs))
                        {
                            qhat--;
                            
			    qrem = (int)( ( qrem & LONG_MASK ) + dhLong );
                            if ((qrem & LONG_MASK) >= (dh & LONG_MASK))
                            {
                                estProduct = ((dl & LONG_MASK) * (qhat & LONG_MASK));

                                rs = ((qrem & LONG_MASK) << 32) | nl;

                                if (UnsignedLongCompare(estProduct, rs))
                                    qhat--;
                            }
                        }
                    }
                    
                    // The top word is cleared because Mulsub writes only the words below it; the
                    // borrow it returns is compared against the saved nh instead.
                    rem.value[j+rem.offset] = 0;
                    int borrow = Mulsub(rem.value, divisor, qhat, dlen, j+rem.offset);

                    
                    // A borrow larger than nh, read as unsigned, means the product overshot, so
                    // the divisor is added back once and the estimate is lowered.
                    int borrowAdjusted = borrow + int.MinValue;
                    if (borrowAdjusted > nh2)
                    {
                        Divadd(divisor, rem.value, j+1+rem.offset);
                        qhat--;
                    }

                    
                    quotientValue[j] = qhat;
                }

            }

            
            // Undoing the normalizing shift leaves the true remainder in rem; both results then
            // lose their leading zero words.
            if (shift > 0)
                rem.RightShift(shift);

            rem.Normalize();
            quotient.Normalize();



        }

        
        // Fields
		private static long LONG_MASK = 0xffffffffL;
    }


}
