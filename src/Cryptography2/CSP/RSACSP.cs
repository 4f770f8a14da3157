/*
 * Opens the RSA private key linked to a Windows certificate. It reads the certificate's
 * key-provider property through Crypt32 into a native buffer, copies the container name, provider
 * name and type, key spec and flags into CspParameters, and builds an RSACryptoServiceProvider
 * over that existing key. Any failure along the way yields null rather than an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Cryptography2.CSP
{
    public class RSACSP
    {
        /// <summary>
        /// Mirrors the native key-provider info layout field for field. PtrToStructure reads the
        /// fields in declared order, so they must not be reordered, added or removed.
        /// </summary>
        private struct CRYPT_KEY_PROV_INFO
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pwszContainerName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pwszProvName;
            public int dwProvType;
            public int dwFlags;
            public int cProvParam;
            public IntPtr rgProvParam;
            public int dwKeySpec;
        }

        /// <summary>
        /// Follows the usual two-call Win32 pattern: pcbData carries the buffer size in and the
        /// needed size out, and the call returns false when the property is absent or the buffer is
        /// too small.
        /// </summary>
        [DllImport("Crypt32.dll", EntryPoint = "CertGetCertificateContextProperty")]
        private static extern bool CertGetCertificateContextProperty(IntPtr pCertContext, UInt32 dwPropId, IntPtr pvData, ref int pcbData);

        public static RSACryptoServiceProvider GetRSACSP(X509Certificate2 x509, IntPtr parentWindowHandle, SecureString password)
        {
            UInt32 CERT_KEY_PROV_INFO_PROP_ID = 2;
            int CRYPT_MACHINE_KEYSET = 0x20;
            int pcbData = 0;
            RSACryptoServiceProvider rsaService = null;
            IntPtr pProvInfo = IntPtr.Zero;

            try
            {
                // The first call passes no buffer and only learns the byte count in pcbData. A
                // certificate with no linked key container fails here.
                if (!CertGetCertificateContextProperty(x509.Handle, CERT_KEY_PROV_INFO_PROP_ID, IntPtr.Zero, ref pcbData))
                {
                    throw new InvalidOperationException();
                }

                pProvInfo = Marshal.AllocHGlobal(pcbData);

                if (!CertGetCertificateContextProperty(x509.Handle, CERT_KEY_PROV_INFO_PROP_ID, pProvInfo, ref pcbData))
                {
                    throw new InvalidOperationException();
                }

                // The structure is read out of the buffer here, before the finally block frees
                // that buffer.
                CRYPT_KEY_PROV_INFO keyProvInfo = (CRYPT_KEY_PROV_INFO)Marshal.PtrToStructure(pProvInfo, typeof(CRYPT_KEY_PROV_INFO));

                CspParameters rsaParams = new CspParameters();
                // This is the parent window for any provider prompt, such as a PIN dialog. A
                // supplied password (a PIN) is given to the provider instead of that prompt.
                rsaParams.ParentWindowHandle = parentWindowHandle;
                if (password != null)
                    rsaParams.KeyPassword = password;

                rsaParams.KeyContainerName = keyProvInfo.pwszContainerName;
                rsaParams.ProviderName = keyProvInfo.pwszProvName;
                rsaParams.ProviderType = keyProvInfo.dwProvType;
                rsaParams.KeyNumber = keyProvInfo.dwKeySpec;
                // Only the recorded key is opened, never a new one made, and in the machine's
                // key store when the flags say so (CRYPT_MACHINE_KEYSET).
                rsaParams.Flags = CspProviderFlags.UseExistingKey |
                                  (((keyProvInfo.dwFlags & CRYPT_MACHINE_KEYSET) != 0) ? CspProviderFlags.UseMachineKeyStore : CspProviderFlags.NoFlags);

                rsaService = new RSACryptoServiceProvider(rsaParams);
            }
            catch
            {
                // Any exception ends in a null return, including a failed property read or a key
                // the provider cannot open, so callers must check for null.
                rsaService = null;
            }
            finally
            {
                if (pProvInfo != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pProvInfo);
                }
            }

            return rsaService;
        }
    }
}
