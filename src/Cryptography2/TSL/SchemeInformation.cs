/*
 * Parses the scheme information element of a trusted list into read-only fields that the getters
 * expose. LoadXml looks up each expected child in the TSL namespace in a fixed order and reads the
 * first match. It converts each match into an integer, a date, raw text, a URI list or a nested
 * object built from that element. Every element except DistributionPoints is required, and a
 * missing one throws. Any failure is caught and rethrown as one CryptographicException, and fields
 * parsed before the failure keep their values.
 */
using System;
using System.Security.Cryptography;
using System.Xml;

namespace Cryptography2.TSL
{
	public class SchemeInformation 
	{
		private int tslVersionIdentifier;
		private int tslSequenceNumber;
		private TSLTypes tslType;
		private InternationalNames schemeOperatorName;
		private Address schemeOperatorAddress;
		private InternationalNames schemeName;
		private NonEmptyMultiLangURIList schemeInformationURI;
		private NonEmptyMultiLangURI statusDeterminationApproach;
		private NonEmptyMultiLangURIList schemeTypeCommunityRules;
		private string schemeTerritory;
		private PolicyOrLegalnotices policyOrLegalNotice;
		private int historicalInformationPeriod;
		private OtherTSLPointers pointersToOtherTSL;
		private DateTime listIssueDateTime;
		private DateTime nextUpdate;
		private NonEmptyURIList distributionPoints;

		public int TSLVersionIdentifier
		{
			get { return tslVersionIdentifier; }
		}

		public int TSLSequenceNumber
		{
			get { return tslSequenceNumber; }
		}

		public TSLTypes TSLType
		{
			get { return tslType; }
		}

		public InternationalNames SchemeOperatorName
		{
			get { return schemeOperatorName; }
		}

		public Address SchemeOperatorAddress
		{
			get { return schemeOperatorAddress; }
		}

		public InternationalNames SchemeName
		{
			get { return schemeName; }
		}

		public NonEmptyMultiLangURIList SchemeInformationURI
		{
			get { return schemeInformationURI; }
		}

		public NonEmptyMultiLangURI StatusDeterminationApproach
		{
			get { return statusDeterminationApproach; }
		}

		public NonEmptyMultiLangURIList SchemeTypeCommunityRules
		{
			get { return schemeTypeCommunityRules; }
		}

		public string SchemeTerritory
		{
			get { return schemeTerritory; }
		}

		public PolicyOrLegalnotices PolicyOrLegalNotice
		{
			get { return policyOrLegalNotice; }
		}

		public int HistoricalInformationPeriod
		{
			get { return historicalInformationPeriod; }
		}

		public OtherTSLPointers PointersToOtherTSL
		{
			get { return pointersToOtherTSL; }
		}

		public DateTime ListIssueDateTime
		{
			get { return listIssueDateTime; }
		}

		public DateTime NextUpdate
		{
			get { return nextUpdate; }
		}

		public NonEmptyURIList DistributionPoints
		{
			get { return distributionPoints; }
		}

		/// <summary>
		/// Leaves every field at its default (zeros, nulls, DateTime.MinValue) until LoadXml is
		/// called; no getter checks for that state.
		/// </summary>
		public SchemeInformation()
		{
		}

		/// <summary>
		/// Parses at once, so a malformed element makes construction itself throw
		/// CryptographicException.
		/// </summary>
		public SchemeInformation(System.Xml.XmlElement element)
		{
			LoadXml(element);
		}

		/// <summary>
		/// Each lookup calls GetElementsByTagName on value, which searches all descendants and not
		/// only direct children, and only the first match in document order is read, so later
		/// duplicates are ignored.
		/// </summary>
		public void LoadXml(System.Xml.XmlElement value)
		{
			try
			{
				// Wczytujemy Information
				XmlNodeList nodeList = value.GetElementsByTagName(
			            "TSLVersionIdentifier",
			            TSL.XmlTSLNamespaceUrl);
				if (nodeList.Count == 0)
					throw new System.Security.Cryptography.CryptographicException("Brak elementu TSLVersionIdentifier");
				// InnerText must be an integer in Int32 range; empty or non-numeric text makes
				// Convert throw FormatException and too-large values throw OverflowException, both
				// of which the catch below wraps.
				tslVersionIdentifier = Convert.ToInt32(nodeList[0].InnerText);
			
				nodeList = value.GetElementsByTagName(
			            "TSLSequenceNumber",
			            TSL.XmlTSLNamespaceUrl);
				if (nodeList.Count == 0)
					throw new System.Security.Cryptography.CryptographicException("Brak elementu TSLSequenceNumber");
				tslSequenceNumber = Convert.ToInt32(nodeList[0].InnerText);

				nodeList = value.GetElementsByTagName(
			           "TSLType",
			             TSL.XmlTSLNamespaceUrl);
				if (nodeList.Count == 0)
					throw new System.Security.Cryptography.CryptographicException("Brak elementu TSLType");

				// Only the two known URIs are recognised. Any other text, including an unknown or
				// empty value, is classed as NonEUCountry and raises no error.
				if (nodeList[0].InnerText.Equals(TSL.EUlistofthelistsUri))
					this.tslType = TSLTypes.EUlistofthelists;
				else
					this.tslType = (nodeList[0].InnerText.Equals(TSL.EUgenericUri) ? TSLTypes.EUCountry : TSLTypes.NonEUCountry);
					
				nodeList = value.GetElementsByTagName(
			            "SchemeOperatorName",
			            TSL.XmlTSLNamespaceUrl);
				if (nodeList.Count == 0)
					throw new System.Security.Cryptography.CryptographicException("Brak elementu SchemeOperatorName");
				this.schemeOperatorName = new InternationalNames();
				// Every Name descendant of the first SchemeOperatorName is collected in document
				// order; with none the list stays empty and no error is raised.
				foreach(XmlElement elementName in (nodeList[0] as XmlElement).GetElementsByTagName("Name", TSL.XmlTSLNamespaceUrl))
				{
					this.schemeOperatorName.Add(new MultiLangNormString(elementName));
				}
				// Adres
				nodeList = value.GetElementsByTagName(
			            "SchemeOperatorAddress",
			            TSL.XmlTSLNamespaceUrl);
				if (nodeList.Count == 0)
					throw new System.Security.Cryptography.CryptographicException("Brak elementu SchemeOperatorAddress");
				this.schemeOperatorAddress = new Address(nodeList[0] as XmlElement);

				// schemeName
				nodeList = value.GetElementsByTagName(
			            "SchemeName",
			            TSL.XmlTSLNamespaceUrl);
				if (nodeList.Count == 0)
					throw new System.Security.Cryptography.CryptographicException("Brak elementu SchemeName");
				this.schemeName = new InternationalNames();

				foreach(XmlElement elementName in (nodeList[0] as XmlElement).GetElementsByTagName("Name", TSL.XmlTSLNamespaceUrl))
				{
					this.schemeName.Add(new MultiLangNormString(elementName));
				}



				// schemeInformationURI
				nodeList = value.GetElementsByTagName(
			            "SchemeInformationURI",
			            TSL.XmlTSLNamespaceUrl);
				if (nodeList.Count == 0)
					throw new System.Security.Cryptography.CryptographicException("Brak elementu SchemeInformationURI");
				this.schemeInformationURI = new NonEmptyMultiLangURIList();

				// Each URI descendant becomes one list entry, parsed by NonEmptyMultiLangURI; an
				// element without URI children yields an empty list.
				foreach(XmlElement elementName in (nodeList[0] as XmlElement).GetElementsByTagName("URI", TSL.XmlTSLNamespaceUrl))
				{
					this.schemeInformationURI.Add(new NonEmptyMultiLangURI(elementName));
				}
				




				// statusDeterminationApproach
				nodeList = value.GetElementsByTagName(
			            "StatusDeterminationApproach",
			            TSL.XmlTSLNamespaceUrl);
				if (nodeList.Count == 0)
					throw new System.Security.Cryptography.CryptographicException("Brak elementu StatusDeterminationApproach");

				// Unlike the URI lists, the element itself is handed to NonEmptyMultiLangURI, with
				// no search for child URI elements.
				this.statusDeterminationApproach = new NonEmptyMultiLangURI(nodeList[0] as XmlElement);

				// schemeTypeCommunityRules
				nodeList = value.GetElementsByTagName(
			            "SchemeTypeCommunityRules",
			            TSL.XmlTSLNamespaceUrl);
				if (nodeList.Count == 0)
					throw new System.Security.Cryptography.CryptographicException("Brak elementu SchemeTypeCommunityRules");
				this.schemeTypeCommunityRules = new NonEmptyMultiLangURIList();

				foreach(XmlElement elementName in (nodeList[0] as XmlElement).GetElementsByTagName("URI", TSL.XmlTSLNamespaceUrl))
				{
					this.schemeTypeCommunityRules.Add(new NonEmptyMultiLangURI(elementName));
				}

				// schemeTerritory
				nodeList = value.GetElementsByTagName(
			            "SchemeTerritory",
			            TSL.XmlTSLNamespaceUrl);
				if (nodeList.Count == 0)
					throw new System.Security.Cryptography.CryptographicException("Brak elementu SchemeTerritory");
				// Stored as raw text, with no trimming and no check of its content.
				this.schemeTerritory = nodeList[0].InnerText;

				



				// PolicyOrLegalNotice
				nodeList = value.GetElementsByTagName(
			            "PolicyOrLegalNotice",
			            TSL.XmlTSLNamespaceUrl);
				if (nodeList.Count == 0)
					throw new System.Security.Cryptography.CryptographicException("Brak elementu PolicyOrLegalNotice");
				this.policyOrLegalNotice = new PolicyOrLegalnotices();

				// All TSLPolicy entries are added before all TSLLegalNotice entries, so the list
				// order does not follow how the two kinds interleave in the XML.
				foreach(XmlElement elementName in (nodeList[0] as XmlElement).GetElementsByTagName("TSLPolicy", TSL.XmlTSLNamespaceUrl))
				{
					this.policyOrLegalNotice.Add(new TSLPolicy(elementName));
				}
				foreach(XmlElement elementName in (nodeList[0] as XmlElement).GetElementsByTagName("TSLLegalNotice", TSL.XmlTSLNamespaceUrl))
				{
					this.policyOrLegalNotice.Add(new TSLLegalNotice(elementName));
				}

				// HistoricalInformationPeriod
				nodeList = value.GetElementsByTagName(
			            "HistoricalInformationPeriod",
			            TSL.XmlTSLNamespaceUrl);
				if (nodeList.Count == 0)
					throw new System.Security.Cryptography.CryptographicException("Brak elementu HistoricalInformationPeriod");
				this.historicalInformationPeriod = Convert.ToInt32(nodeList[0].InnerText);

				// PointersToOtherTSL
				nodeList = value.GetElementsByTagName(
			            "PointersToOtherTSL",
			            TSL.XmlTSLNamespaceUrl);
				// The empty list is created before the presence check, so when the element is
				// missing the field holds an empty list while the exception propagates.
				this.pointersToOtherTSL = new OtherTSLPointers();
				if (nodeList.Count == 0)
					throw new System.Security.Cryptography.CryptographicException("Brak elementu PointersToOtherTSL");
				foreach(XmlElement elementName in (nodeList[0] as XmlElement).GetElementsByTagName("OtherTSLPointer", TSL.XmlTSLNamespaceUrl))
				{
					this.pointersToOtherTSL.Add(new OtherTSLPointer(elementName));
				}

				// ListIssueDateTime
				nodeList = value.GetElementsByTagName(
			            "ListIssueDateTime",
			            TSL.XmlTSLNamespaceUrl);
				if (nodeList.Count == 0)
					throw new System.Security.Cryptography.CryptographicException("Brak elementu ListIssueDateTime");
				// Utc mode converts a value that carries an offset to UTC, so 12:00:00+01:00
				// becomes 11:00:00 with Kind Utc; text that is not a valid xs:dateTime throws
				// FormatException.
				this.listIssueDateTime = XmlConvert.ToDateTime(nodeList[0].InnerText, XmlDateTimeSerializationMode.Utc);

				// NextUpdate
				nodeList = value.GetElementsByTagName(
			            "NextUpdate",
			            TSL.XmlTSLNamespaceUrl);
				if (nodeList.Count == 0)
					throw new System.Security.Cryptography.CryptographicException("Brak elementu NextUpdate");
				// Unlike ListIssueDateTime, the value is read from the first dateTime descendant
				// of NextUpdate; if there is none the lookup fails and the catch reports it.
				this.nextUpdate = XmlConvert.ToDateTime(((nodeList[0] as XmlElement).GetElementsByTagName("dateTime", TSL.XmlTSLNamespaceUrl))[0].InnerText, XmlDateTimeSerializationMode.Utc);


				nodeList = value.GetElementsByTagName(
			            "DistributionPoints",
			            TSL.XmlTSLNamespaceUrl);
				// Optional element: when it is absent the field is an empty list rather than null,
				// so callers can enumerate it without a null check.
				distributionPoints = new NonEmptyURIList();
             
				if (nodeList.Count > 0)
				{
					foreach(XmlElement elementName in (nodeList[0] as XmlElement).GetElementsByTagName("URI", TSL.XmlTSLNamespaceUrl))
					{
						// UriBuilder adds the http scheme when the text has none; text it cannot
						// parse as a URI throws UriFormatException, which the catch below wraps.
						this.distributionPoints.Add(new System.UriBuilder(elementName.InnerText).Uri);
					}
				}


			}

			catch (System.Exception ex)
			{
				// Every exception from the steps above, including the CryptographicExceptions
				// thrown for missing elements, is replaced by a new one whose message is the fixed
				// prefix plus the original message; the original exception object is not attached
				// as an inner exception.
				throw new System.Security.Cryptography.CryptographicException("Błąd parsowania SchemeInformation\n" + ex.Message);
			}

		}

	}
}
