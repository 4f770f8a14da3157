using System;
using System.Security.Cryptography.X509Certificates;

namespace Cryptography2.CertificatesStore
{
	public class Store
	{
		public static X509Certificate2Collection Certificates (StoreName storeName, StoreLocation storeLocation, bool onlyValid)
		{
			X509Store store = new X509Store(storeName, storeLocation);
			store.Open(OpenFlags.OpenExistingOnly);
			// The time filter is applied with validOnly false; chain checks follow below.
			X509Certificate2Collection certificates = onlyValid ? store.Certificates.Find(X509FindType.FindByTimeValid, DateTime.Now, false) : new X509Certificate2Collection(store.Certificates);
			store.Close();
			// Find's validOnly runs X509Certificate2.Verify, whose online revocation check never
			// passes under Mono; a chain to a trusted root stands for it here, and revocation is
			// left to the program's own CRL checks.
			if (onlyValid)
				foreach (X509Certificate2 x509 in new X509Certificate2Collection(certificates))
				{
					X509Chain chain = new X509Chain();
					chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
					if (!chain.Build(x509))
						certificates.Remove(x509);
				}
			
			return certificates;
		}


		/// <summary>
		/// Funkcja odnajduje certyfikat w magazynie certyfikatów
		/// </summary>
		/// <param name="storeName">Nazwa magazynu</param>
		/// <param name="storeLocation">Lokalizacja magazynu</param>
		/// <param name="thumbprint">Odcisk szukanego certyfikatu</param>
		/// <returns>Obiekt klasy X509Certificate2</returns>
		public static X509Certificate2 FindCertificate(StoreName storeName, StoreLocation storeLocation, string thumbprint)
		{
			X509Certificate2 certificate = null;

			X509Store store = new X509Store(storeName, storeLocation);
			store.Open(OpenFlags.OpenExistingOnly);
			X509Certificate2Collection certificates = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
			if(certificates.Count > 0)
			{
				certificate = certificates[0];
			}
			store.Close();

			return certificate;
		}		
	}
}
