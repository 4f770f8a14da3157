/*
 * Reads a trust service provider element into its information block and its list of services, both
 * required. LoadXml does the parsing, and any failure is rethrown as a CryptographicException.
 */
using System;
using System.Security.Cryptography;
using System.Xml;

namespace Cryptography2.TSL
{
	public class TrustServiceProvider 
	{
		private TSPInformation tSPInformation;
		private TSPServicesList tSPServices;

		public TSPInformation TSPInformation
		{
			get { return tSPInformation; }
		}

		public TSPServicesList TSPServices
		{
			get { return tSPServices; }
		}

		public TrustServiceProvider()
		{
		}

		public TrustServiceProvider(System.Xml.XmlElement element)
		{
			LoadXml(element);
		}


		public void LoadXml(System.Xml.XmlElement value)
		{
			try
			{
				// Wczytujemy Information
				XmlNodeList nodeList = value.GetElementsByTagName(
			            "TSPInformation",
			            TSL.XmlTSLNamespaceUrl);
				if (nodeList.Count == 0)
					throw new System.Security.Cryptography.CryptographicException("Brak elementu TSPInformation");
				this.tSPInformation =
					new TSPInformation(value);

				nodeList = value.GetElementsByTagName(
			            "TSPServices",
			            TSL.XmlTSLNamespaceUrl);
				if (nodeList.Count == 0)
					throw new System.Security.Cryptography.CryptographicException("Brak elementu TSPServices");

				this.tSPServices = new TSPServicesList();
				// Every TSPService descendant of the first TSPServices element is parsed in
				// document order; with none, the list stays empty and no error is raised.
				foreach(XmlElement elementTSPService in (nodeList[0]  as XmlElement).GetElementsByTagName("TSPService", TSL.XmlTSLNamespaceUrl))
				{
					this.tSPServices.Add(new TSPService(elementTSPService));
				}

			}

			catch (System.Exception ex)
			{
				// Own "missing element" exceptions are caught here too, so callers see one
				// CryptographicException whose message is the prefix plus the inner message.
				throw new System.Security.Cryptography.CryptographicException("Błąd parsowania TrustServiceProvider\n" + ex.Message);
			}

		}

	}
}
