using System;
using System.IO;
using System.Security.Cryptography;

namespace Cryptography2.Symetric 
{
	/// <summary>
	/// Algorytm szyfrowania symetrycznego TripleDES
	/// </summary>
	public class TripleDES
	{
		/// <summary>
		/// Szyfrowanie tablicy bajtów kluczem symetrycznym
		/// </summary>
		/// <param name="data">Tablica bajtów z szyfrowanymi danymi</param>
		/// <param name="key">Tablica zawierajaca klucz do szyfrowania</param>
		/// <param name="iv">Tablica zawierajaca wektor</param>
		/// <returns>Wynikowa zaszyfranowana tablica bajtów</returns>
		public static byte[] Encrypt(byte[] data, byte[] key, byte[] iv)
		{
            // Any failure, including a key or IV of the wrong length, returns null instead of
            // throwing, so callers must check for null.
            try
            {
					TripleDESCryptoServiceProvider tripleProvider= new TripleDESCryptoServiceProvider();	
                    MemoryStream memStream = new MemoryStream();
                    CryptoStream encStream = new CryptoStream(memStream, tripleProvider.CreateEncryptor(key, iv), CryptoStreamMode.Write);
                    encStream.Write(data, 0, data.Length);
                    // FlushFinalBlock writes the last padded block; ToArray before it would miss
                    // the tail of the ciphertext.
                    encStream.FlushFinalBlock();
					return memStream.ToArray();
			}
			catch(Exception)
			{
                return null;
			}
		}

		/// <summary>
		/// Deszyfrowanie tablicy bajtów kluczem symetrycznym
		/// </summary>
		/// <param name="data">Tablica bajtów z szyfrowanymi danymi</param>
		/// <param name="key">Klucz do szyfrowania</param>
		/// <param name="iv">Wektor</param>
		/// <returns>Wynikowa odszyfrowana tablica bajtów</returns>
        public static byte[] Decrypt(byte[] data, byte[] key, byte[] iv)
        {
            try
            {
                TripleDESCryptoServiceProvider tripleProvider = new TripleDESCryptoServiceProvider();
                MemoryStream memStreamDecrypt = new MemoryStream();
                CryptoStream decStreamDecrypt = new CryptoStream(memStreamDecrypt, tripleProvider.CreateDecryptor(key, iv), CryptoStreamMode.Write);
                decStreamDecrypt.Write(data, 0, data.Length);
                 // The padding is checked and removed here; a wrong key or IV usually fails at
                 // this point, and the catch turns that into null.
                 decStreamDecrypt.FlushFinalBlock();
                 return memStreamDecrypt.ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }

	}
}
