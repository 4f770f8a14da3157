/*
 * Loads a trusted-service list XML from a caller's document, a file path, or a URL downloaded
 * through a proxy, then runs Parse, which fills three pieces of shared state: the first
 * SchemeInformation, the TrustServiceProvider entries under the first TrustServiceProviderList,
 * and the first XML-DSig Signature loaded into a SignedXml. The query methods only read that
 * parsed state. GetOtherTSLPointersBySchemeTerritory feeds the single-argument Verify, which
 * checks the signer certificate, the signature itself and the issue and next-update times in that
 * order. Each constructor turns any load or parse failure into a CryptographicException.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Schema;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;

namespace Cryptography2.TSL
{
	public class TSL
	{
		/// <summary>
		/// Namespace that Parse passes to GetElementsByTagName, so elements with the same local
		/// name in other namespaces are ignored.
		/// </summary>
		public static string XmlTSLNamespaceUrl = "http://uri.etsi.org/02231/v2#";
      public static string XmlTSLAdditionalTypes = "http://uri.etsi.org/02231/v2/additionaltypes#";

		public static string EUlistofthelistsUri = "http://uri.etsi.org/TrstSvc/TrustedList/TSLType/EUlistofthelists";
		public static string EUgenericUri = "http://uri.etsi.org/TrstSvc/TrustedList/TSLType/EUgeneric";
		public static string CClistUri = "http://uri.etsi.org/TrstSvc/TrustedList/TSLType/CClist";

      public static string TSLXmlMimeType = "application/vnd.etsi.tsl+xml";

      public static ArrayList CountryAlfa2CodeISO3166ToETSI119612 = new ArrayList() { "GB", "UK", "GR", "EL" };

      private XmlDocument document;
      private SchemeInformation schemeInformation;
      private TrustServiceProviderList trustServiceProviderList;
      private XmlElement signatureElement;
      /// <summary>
      /// Built over the document's root element, so CheckSignature resolves the signed references
      /// within this same loaded document.
      /// </summary>
      private SignedXml signature;

      public XmlDocument XmlDocument
      {
         get
         {
            return this.document;
         }
      }

      public SchemeInformation SchemeInformation
      {
         get
         {
            return this.schemeInformation;
         }
      }

      public TrustServiceProviderList TrustServiceProviderList
      {
         get
         {
            return this.trustServiceProviderList;
         }
      }

      public XmlElement SignatureElement
      {
         get
         {
            return this.signatureElement;
         }
      }

      public SignedXml Signature
      { 
		   get
		   {
			   return this.signature;
		   }
      }

      /// <summary>
      /// Uses the caller's document as it is, including its PreserveWhitespace setting, which the
      /// other constructors force to true before loading.
      /// </summary>
      public TSL(XmlDocument document)
      {
         try
         {
            this.document = document;
          
         }
         catch
         {
            throw new CryptographicException(@"Błąd pobierania listy TSL");
         }
         try
         {
            this.Parse();
         }
         catch (Exception ex)
         {
            throw new CryptographicException(@"Błąd parsowanie listy TSL /n" + ex.Message);
         }
      }

      public TSL(string path)
      {
         XmlTextReader textReader = null;
         
         try
         {
            document = new XmlDocument();
            // Keeping whitespace preserves the exact signed content; dropping it would change the
            // canonical bytes and make CheckSignature report a mismatch.
            document.PreserveWhitespace = true; 

            textReader = new XmlTextReader(path);
            // With no resolver, the load does not fetch external DTDs or entities named in the
            // file.
            textReader.XmlResolver = null;
            document.Load(textReader);

            textReader.Close();
         }
         catch
         {
            // The reader is closed on both paths; the rethrown exception carries only a fixed
            // message, not the original error.
            if (textReader != null)
            {
               textReader.Close();
            }
            throw new CryptographicException(@"Błąd pobierania listy TSL");
         }
         try
         {
            Parse();
         }
         catch (Exception ex)
         {
            throw new CryptographicException(@"Błąd parsowanie listy TSL /n" + ex.Message);
         }
      }

		public TSL(Uri uri, WebProxy proxy)
		{
         XmlTextReader textReader = null;
         try
         {
            document = new XmlDocument();
            document.PreserveWhitespace = true; 

            WebClient client = new WebClient();
            client.Proxy = proxy;
            // The whole response is buffered in memory before parsing, so a download error
            // surfaces here and is reported with its message appended.
            MemoryStream stream = new MemoryStream(client.DownloadData(uri));

            textReader = new XmlTextReader(stream);
            textReader.XmlResolver = null;
            document.Load(textReader);

            textReader.Close();
         }
			catch(Exception ex)
			{
            if (textReader != null)
            {
               textReader.Close();
            }
            throw new CryptographicException(@"Błąd pobierania listy TSL" + "\n\n" + ex.Message);
			}
			try
            {
               Parse();
         }
         catch (Exception ex)
         {
            throw new CryptographicException(@"Błąd parsowania listy TSL /n" + ex.Message);
         }
      }

      /// <summary>
      /// Runs three steps in a fixed order; the first and third require their element, while the
      /// provider list may be absent.
      /// </summary>
      private void Parse()
      {
         try
         {
            XmlNodeList schemeInformationNodes = this.document.GetElementsByTagName(@"SchemeInformation", XmlTSLNamespaceUrl);
            if (schemeInformationNodes.Count == 0)
            {
               // This exception is caught just below and replaced by a generic message, so the
               // missing-element case looks the same as any other SchemeInformation failure.
               throw new CryptographicException(@"Brak elementu SchemeInformation");
            }
            this.schemeInformation = new SchemeInformation(schemeInformationNodes[0] as XmlElement);
         }
         catch(Exception ex)
         {
            throw new CryptographicException(@"Błąd pobierania SchemeInformation");
         }
         try
         {
            XmlNodeList trustServiceProviderListNodes = this.document.GetElementsByTagName(@"TrustServiceProviderList", XmlTSLNamespaceUrl);
            // Starts empty so the query methods can still iterate when the document has no
            // provider list.
            this.trustServiceProviderList = new TrustServiceProviderList();
            if (trustServiceProviderListNodes.Count > 0)
            {
               // GetElementsByTagName searches all descendants, so providers nested at any depth
               // under the first list are collected in document order.
               foreach (XmlElement element in (trustServiceProviderListNodes[0] as XmlElement).GetElementsByTagName(@"TrustServiceProvider", XmlTSLNamespaceUrl))
               {
                  this.trustServiceProviderList.Add(new TrustServiceProvider(element));
               } 
            }
         }
         catch (Exception ex)
         {
            throw new CryptographicException(@"Błąd pobierania TrustServiceProviderList /n" + ex.Message);
         }
         try
         {
            this.signature = new SignedXml(this.document.DocumentElement);
            // Takes the first XML-DSig Signature anywhere in the document; a list with no
            // signature fails to parse at all.
            XmlNodeList signatureNodes = this.document.GetElementsByTagName(@"Signature", "http://www.w3.org/2000/09/xmldsig#");
            if (signatureNodes.Count == 0)
            {
               throw new CryptographicException(@"Brak elementu Signature"); 
            }          
            this.signature.LoadXml(signatureNodes[0] as XmlElement);
            this.signatureElement = (XmlElement)signatureNodes[0];
         }
         catch (Exception ex)
         {
            throw new CryptographicException(@"Błąd pobierania TrustServiceProviderList /n" + ex.Message);
         }


   }

		/// <summary>
		/// Its signature matches the schema ValidationEventHandler delegate; when attached, it
		/// shows each validation error in a Windows Forms message box.
		/// </summary>
		private static void ValidationEventHandler(object sender, ValidationEventArgs e) 
		{
			System.Windows.Forms.MessageBox.Show(e.Exception.Message, @"Schema");
		}

		/// <summary>
		/// Collects each pointer that has at least one string entry in AdditionalInformation equal
		/// to territory; the comparison is exact and case-sensitive, and non-string entries are
		/// skipped. For example, "EU" matches an entry "EU" but not "eu", and a null territory
		/// matches nothing, giving an empty result.
		/// </summary>
		public OtherTSLPointers GetOtherTSLPointersBySchemeTerritory(string territory)
		{
			OtherTSLPointers pointers = new OtherTSLPointers();
			try
			{
				foreach(OtherTSLPointer pointer in this.SchemeInformation.PointersToOtherTSL)
				{
					for(int i = 0; i < pointer.AdditionalInformation.Count; i++)
					{
                  if (pointer.AdditionalInformation[i].GetType().Equals(typeof(System.String)) &&
						   (pointer.AdditionalInformation[i] as System.String).Equals(territory))
						{
							pointers.Add(pointer);
							// Stops after the first match so a pointer with several matching
							// entries is added only once.
							break;
						}
					}
				}
			}
			catch(Exception ex)
			{
				throw ex;
			}
			return pointers;
		}

		/// <summary>
		/// Walks providers and then their services in list order, so the result keeps document
		/// order.
		/// </summary>
		public TSPServicesList GetTSPServicesByServiceType(TrustServiceType serviceType)
		{
			TSPServicesList servicesList = new TSPServicesList();
			try
			{
				foreach(TrustServiceProvider trustServiceProvider in this.trustServiceProviderList)
				{
					foreach(TSPService tspService in trustServiceProvider.TSPServices)
					{
						if(tspService.ServiceInformation.ServiceTypeIdentifier.Equals(serviceType))
						{
							servicesList.Add(tspService); 							 
						}
					}
				} 
			}
			catch(Exception ex)
			{
				throw ex;
			}
			return servicesList;
		}

		/// <summary>
		/// Uses no instance state; it only filters the given service's supply points.
		/// </summary>
		public ArrayList GetTSCRLDistributionServiceSupplyPoints(TSPService service)
		{
			ArrayList uris = new ArrayList();
			try
			{
				foreach(Uri uri in service.ServiceInformation.ServiceSupplyPoints)
				{
                if (uri.AbsoluteUri.ToUpper().EndsWith(@".CRL"))
					{
						uris.Add(uri);
					}
				}
			}
			catch(Exception ex)
			{
				throw ex;
			}
			return uris;
		}

		/// <summary>
		/// Searches in two phases. Phase one matches the subject name against each service's
		/// current digital identities. Phase two searches history instances and runs only if phase
		/// one found nothing anywhere in the list. If the name appears only in a history instance
		/// of one service, phase one returns empty and phase two adds that service.
		/// </summary>
		public TSPServicesList GetTSPServicesByDigitalId(string x509SubjectName)
		{
         TSPServicesList servicesList = new TSPServicesList();
         Boolean named = false;
         try
         {
            foreach (TrustServiceProvider provider in this.trustServiceProviderList)
            {
               foreach (TSPService service in provider.TSPServices)
               {
                  foreach (ServiceDigitalIdentity identity in service.ServiceInformation.ServiceDigitalIdentities)
                  {
                     if (identity.DigitalId.X509SubjectName != null &&
                        identity.DigitalId.X509SubjectName.Equals(x509SubjectName))
                     {
                        servicesList.Add(service);
                        // Breaking here adds a service once even if several of its identities
                        // carry the same name.
                        break;
                     }
                  }
               }
            }
            if (servicesList.Count == 0)
            {
               foreach (TrustServiceProvider provider in this.trustServiceProviderList)
               {
                  foreach (TSPService service in provider.TSPServices)
                  {
                     // Reset per service so a match in one service does not break the history loop
                     // of the next.
                     named = false;
                     foreach (ServiceHistoryInstance serviceHistory in service.ServiceHistory)
                     {
                        foreach (ServiceDigitalIdentity identity in serviceHistory.ServiceDigitalIdentities)
                        {
                           named = identity.DigitalId.X509SubjectName != null &&
                              identity.DigitalId.X509SubjectName.Equals(x509SubjectName);
                           if (named)
                           {
                              servicesList.Add(service);
                              break;
                           }
                        }
                        // Carries the inner match outward so the service is not added again for a
                        // later history instance.
                        if (named)
                        {
                           break;
                        }
                     }
                  }
               }
            }
         }
         catch (Exception ex)
         {
            throw ex;
         }
			return servicesList;
		}

      /// <summary>
      /// The space argument selects the phases: ServiceInformation runs only the current-identity
      /// search, HistoryInstance only the history search (always reached with an empty list), and
      /// ServiceInformationAndHistoryInstance behaves like the single-argument overload. Any value
      /// other than these three returns an empty list.
      /// </summary>
      public TSPServicesList GetTSPServicesByDigitalId(string x509SubjectName, ServiceSearchSpace space)
      {
         TSPServicesList servicesList = new TSPServicesList();
         Boolean named = false;
         try
         {
            if(space == ServiceSearchSpace.ServiceInformationAndHistoryInstance ||
               space == ServiceSearchSpace.ServiceInformation)
            { 
               foreach (TrustServiceProvider provider in this.trustServiceProviderList)
               {
                  foreach (TSPService service in provider.TSPServices)
                  {
                     foreach (ServiceDigitalIdentity identity in service.ServiceInformation.ServiceDigitalIdentities)
                     {
                        if (identity.DigitalId.X509SubjectName != null &&
                           identity.DigitalId.X509SubjectName.Equals(x509SubjectName))
                        {
                           servicesList.Add(service);
                           break;
                        }
                     }
                  }
               } 
            }
            if (space == ServiceSearchSpace.ServiceInformationAndHistoryInstance ||
               space == ServiceSearchSpace.HistoryInstance)
            { 
               if (servicesList.Count == 0)
               {
                  foreach (TrustServiceProvider provider in this.trustServiceProviderList)
                  {
                     foreach (TSPService service in provider.TSPServices)
                     {
                        named = false;
                        foreach (ServiceHistoryInstance serviceHistory in service.ServiceHistory)
                        {
                           foreach (ServiceDigitalIdentity identity in serviceHistory.ServiceDigitalIdentities)
                           {
                              named = identity.DigitalId.X509SubjectName != null &&
                                 identity.DigitalId.X509SubjectName.Equals(x509SubjectName);
                              if (named)
                              {
                                 servicesList.Add(service);
                                 break;
                              }
                           }
                           if (named)
                           {
                              break;
                           }
                        }
                     }
                  }
               }
            }                   
            
         }
         catch (Exception ex)
         {
            throw ex;
         }
         return servicesList;
      }

      /// <summary>
      /// Matches only current service identities, never history instances, using the Equals of the
      /// identity's stored certificate.
      /// </summary>
      public TSPServicesList GetTSPServicesByDigitalId(System.Security.Cryptography.X509Certificates.X509Certificate2 x509)
      {
         TSPServicesList servicesList = new TSPServicesList();
         try
         {
            foreach (TrustServiceProvider provider in this.trustServiceProviderList)
            {
               foreach (TSPService service in provider.TSPServices)
               {
                  foreach (ServiceDigitalIdentity identity in service.ServiceInformation.ServiceDigitalIdentities)
                  {
                     if (identity.DigitalId.X509Certificate != null &&
                        identity.DigitalId.X509Certificate.Equals(x509))
                     {
                        servicesList.Add(service);
                        break;
                     }
                  }
               }
            }
         }
         catch (Exception ex)
         {
            throw ex;
         }
         return servicesList;
      }

		/// <summary>
		/// Checks run in sequence, and each later check runs only while the status is still Valid
		/// or Incomplete, so the first failing check decides the result. Incomplete means the
		/// KeyInfo held no usable signer certificate: the signature check is skipped, but the date
		/// checks still apply.
		/// </summary>
		public TSLVerificationStatus Verify(DateTime validationTime)
		{
         TSLVerificationStatus status = TSLVerificationStatus.Valid;

			if(status == TSLVerificationStatus.Valid)
			{
				try
				{
					X509Certificate2 signerCertificate = null;

					// Takes the first X509Data clause holding exactly one certificate; clauses
					// with none or several certificates are skipped.
					foreach(KeyInfoClause clause in this.signature.KeyInfo)
					{
						KeyInfoX509Data x509 = clause as KeyInfoX509Data;
						if(x509 != null && x509.Certificates.Count == 1)
						{
                     signerCertificate = (X509Certificate2)x509.Certificates[0];
							break;
						}
					}

					status = signerCertificate == null ? TSLVerificationStatus.Incomplete : TSLVerificationStatus.Valid;

					if(status == TSLVerificationStatus.Valid)
					{
						Boolean isSigner = false;
						// The signer is looked up only for a list-of-lists type, among pointers
						// tagged "EU". For any other type, isSigner stays false and the result
						// becomes UnknownSchemeOperator, which skips every later check.
						if (this.SchemeInformation.TSLType == TSLTypes.EUlistofthelists)
						{
							foreach (OtherTSLPointer pointer in this.GetOtherTSLPointersBySchemeTerritory(@"EU"))
							{
								foreach (ServiceDigitalIdentity identity in pointer.ServiceDigitalIdentities)
								{
									// An identity with no certificate makes this call throw, and
									// the catch below turns that into a CryptographicException.
									isSigner = identity.DigitalId.X509Certificate.Equals(signerCertificate);
									if (isSigner)
									{
										break;
									}
								}
								if (isSigner)
								{
									break;
								}
							}
						}
						status = isSigner ? TSLVerificationStatus.Valid : TSLVerificationStatus.UnknownSchemeOperator;
					}

					if(status == TSLVerificationStatus.Valid || status == TSLVerificationStatus.Incomplete)
					{
						// Passing true checks only the cryptographic signature against the
						// certificate's key, without building or validating its chain.
						status = signerCertificate == null || this.signature.CheckSignature(signerCertificate, true) ? status : TSLVerificationStatus.NotValid;
					}

					if(status == TSLVerificationStatus.Valid || status == TSLVerificationStatus.Incomplete)
					{
						// Strict comparison against the validation time in UTC: a validation time
						// equal to the issue time yields NotYetValid.
						status = this.SchemeInformation.ListIssueDateTime < validationTime.ToUniversalTime() ? status : TSLVerificationStatus.NotYetValid;
					}

					if(status == TSLVerificationStatus.Valid || status == TSLVerificationStatus.Incomplete)
					{
						// Likewise strict: a validation time equal to NextUpdate yields Expired.
						status = this.SchemeInformation.NextUpdate > validationTime.ToUniversalTime() ? status : TSLVerificationStatus.Expired;
					}
				}
				catch(Exception ex)
            {
               // Shows the message, stack trace and any inner message in Windows Forms message
               // boxes before wrapping the error.
               System.Windows.Forms.MessageBox.Show(ex.Message);
               System.Windows.Forms.MessageBox.Show(ex.StackTrace);
               if (ex.InnerException != null)
               {
                  System.Windows.Forms.MessageBox.Show(ex.InnerException.Message);
               }
					throw new CryptographicException(@"Błąd weryfikacji listy LOTL/n" + ex.Message);
				}
			}

         return status;		
		}

      /// <summary>
      /// Same check sequence as the single-argument Verify, but the signer is looked up in the
      /// pointers the caller passes, whatever the list type. An empty collection gives
      /// UnknownSchemeOperator once a signer certificate is found, and a null one throws and is
      /// wrapped.
      /// </summary>
      public TSLVerificationStatus Verify(DateTime validationTime, OtherTSLPointers territoryPointers)
		{
			TSLVerificationStatus status = TSLVerificationStatus.Valid;
			try
			{
				X509Certificate2 signerCertificate = null;

				foreach(KeyInfoClause clause in this.signature.KeyInfo)
				{
					KeyInfoX509Data x509 = clause as KeyInfoX509Data;
					if(x509 != null && x509.Certificates.Count == 1)
					{
                  signerCertificate = (X509Certificate2)x509.Certificates[0];
                  break;
					}
				}

				status = signerCertificate == null ? TSLVerificationStatus.Incomplete : TSLVerificationStatus.Valid;

				if(status == TSLVerificationStatus.Valid)
				{
					Boolean isSigner = false;
					foreach (OtherTSLPointer pointer in territoryPointers)
					{
						foreach (ServiceDigitalIdentity identity in pointer.ServiceDigitalIdentities)
						{
							isSigner = identity.DigitalId.X509Certificate.Equals(signerCertificate);
							if (isSigner)
							{
								break;
							}
						}
						if (isSigner)
						{
							break;
						}
					}
					status = isSigner ? TSLVerificationStatus.Valid : TSLVerificationStatus.UnknownSchemeOperator;
				}

				if(status == TSLVerificationStatus.Valid || status == TSLVerificationStatus.Incomplete)
				{
					status = signerCertificate == null || this.signature.CheckSignature(signerCertificate, true) ? status : TSLVerificationStatus.NotValid;
				}

				if(status == TSLVerificationStatus.Valid || status == TSLVerificationStatus.Incomplete)
				{
					status = this.SchemeInformation.ListIssueDateTime < validationTime.ToUniversalTime() ? status : TSLVerificationStatus.NotYetValid;
				}

				if(status == TSLVerificationStatus.Valid || status == TSLVerificationStatus.Incomplete)
				{
					status = this.SchemeInformation.NextUpdate > validationTime.ToUniversalTime() ? status : TSLVerificationStatus.Expired;
				}
			}
			catch(Exception ex)
			{
				throw new CryptographicException(@"Błąd weryfikacji listy TSL/n" + ex.Message);
			}
			return status;
		}
      
	}
}
