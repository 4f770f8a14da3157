/*
 * Signs data as a CMS (PKCS#7) SignedCms with the content embedded, and verifies such messages.
 * Both operations report failure through bool results instead of exceptions. Sign and Verify use
 * System.Security.Cryptography.Pkcs. The nested structures and the CryptSignMessage import
 * describe the parameter layout of the native crypt32 signing call.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;

namespace Cryptography2.PKCS7
{
	/// <summary>
	/// Wrapper na funkcje API Crypt32.
	/// </summary>
	public class PKCS7
	{
		private const uint X509_ASN_ENCODING = 0x00000001;
		private const uint PKCS_7_ASN_ENCODING = 0x00010000;

		/// <summary>
		/// Sequential layout keeps the field order the same as the native structure, so it can be
		/// passed by pointer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct CRYPTOAPI_BLOB
		{
			public uint cbData;
			public IntPtr pbData;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct CRYPT_ALGORITHM_IDENTIFIER 
		{
			public IntPtr pszObjId;
			public CRYPTOAPI_BLOB Parameters;
		}

		/// <summary>
		/// The native call expects cbSize to hold the structure's size in bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct CRYPT_SIGN_MESSAGE_PARA 
		{
			public uint cbSize;
			public uint dwMsgEncodingType;
			public IntPtr pSigningCert;
			public CRYPT_ALGORITHM_IDENTIFIER HashAlgorithm;
			public IntPtr pvHashAuxInfo;
			public uint cMsgCert;
			public IntPtr rgpMsgCert;
			public uint cMsgCrl;
			public IntPtr rgpMsgCrl;
			public uint cAuthAttr;
			public IntPtr rgAuthAttr;
			public uint cUnauthAttr;
			public IntPtr rgUnauthAttr;
			public uint dwFlags;
			public uint dwInnerContentType;
			public CRYPT_ALGORITHM_IDENTIFIER HashEncryptionAlgorithm;
			public IntPtr pvHashEncryptionAuxInfo;
		}

		[DllImport("crypt32.dll", EntryPoint = "CryptSignMessage", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		private static extern int CryptSignMessage(IntPtr pSignPara, int fDetachedSignature, uint cToBeSigned, IntPtr rgpbToBeSigned, uint[] rgcbToBeSigned, byte[] pbSignedBlob, ref int pcbSignedBlob);

		/// <summary>
		/// Podpisuje dane w formacie PKCS7
		/// </summary>
		public static bool Sign(X509Certificate2 x509, byte[] data, string hashAlgorithmOid, ref SignedCms cms, RSACryptoServiceProvider signerRSACryptoServiceProvider)
		{
			// Any exception, such as a missing private key or an unknown digest OID, turns into a
			// false result; cms may already hold a new unsigned object by then.
			bool result = true;

			try 
			{
				ContentInfo content = new ContentInfo(data);
				// false means not detached, so the content is embedded in the message.
				cms = new SignedCms(content, false);
				CmsSigner signer = new CmsSigner();
				signer.Certificate = x509;
				// Only the signer's own certificate is embedded, not its chain.
				signer.IncludeOption = X509IncludeOption.EndCertOnly;
				signer.DigestAlgorithm = new Oid(hashAlgorithmOid);
				// silent set to false lets the platform prompt the user, for example for a key
				// PIN.
				cms.ComputeSignature(signer, false);
			} 
			catch
			{
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Funkcja weryfikujaca podpis w formacie PKCS7 oraz zwracajaca
		/// informacje na temat walidacji podpisu. Odpowiednik API CryptVerifyMessageSignature
		/// </summary>
		/// <param name="cms">Obiekt PKCS7</param>
		/// <param name="content">Dane wyodrebnione z podpisu</param>
		/// <param name="x509">Certyfikat wyodrebniony z podpisu</param>
		/// <param name="status">Zmienna informujaca o wyniku weryfikacji</param>
		public static bool Verify(SignedCms cms, ref byte[] content, ref X509Certificate2 x509, ref bool status)
		{
			try
			{
				// status starts as false, so every exit path leaves it matching the return value.
				status = false;

				// Content and certificate are handed out before the check, so callers must look at
				// status before trusting them. x509 is left unchanged when the first signer
				// carries no certificate.
				content = cms.ContentInfo.Content;

				if(cms.SignerInfos.Count>0 && cms.SignerInfos[0].Certificate!=null) 
				{
					x509 = cms.SignerInfos[0].Certificate;
				}

				try
				{
					// Passing true checks the signature only, without building or validating the
					// certificate chain.
					cms.CheckSignature(true);
					status = true;
				}
				catch
				{
					status = false;
					return status;
				}

				return status;
				} 
			catch
			{
				return false;
			}

		}
	}
}
