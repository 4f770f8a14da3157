using System;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using XAdES;
using Cryptography2.Certificates;
using Cryptography2.CRLs;


namespace CyvoDor
{
  /// <summary>
  /// Summary description for SignatureInfo.
  /// </summary>
  public class SignatureInfo
	{
		//propiedades de clase

		//////
		//Propiedades y campos para la informacion comun de las firmas
		// tipo de firma
		private SignatureType signatureType;
		public SignatureType SignatureType
		{
			get{return this.signatureType;}
			set{this.signatureType = value;}
		}

		// tema de contrafirma
		private bool counterSigned	= false;
		public bool CounterSigned
		{
			get{return this.counterSigned;}
			set{this.counterSigned = value;}
		}

		//tema de la firma con contrafirma
		private bool topCounterSignature = false;
		public bool TopCounterSignature
		{
			get{return this.topCounterSignature;}
      set{this.topCounterSignature = value;}
		}

		// identificador de esta firma
		private string signatureId		= string.Empty;
		public string SignatureId
		{
			get { return this.signatureId; }
			set { this.signatureId = value; }
		}

		// identificador del elemento SignatureValue
		public string SignatureValueId
		{
			// Drops the first five characters of SignatureId and prefixes "sv-id-", so "abcdeX1"
			// gives "sv-id-X1". Substring throws ArgumentOutOfRangeException when SignatureId has
			// fewer than five characters, including its empty default, so set SignatureId before
			// reading this.
			get { return string.Format("sv-id-{0}",signatureId.Substring(5));}
		}

		// referencias que aparecen en el documento
		private ArrayList references	= null;
		/// <summary>
		/// Stays null until assigned, so callers must check for null before iterating.
		/// </summary>
		public ArrayList References
		{
			get{return this.references;}
			set{this.references = value;}
		}

		// estado de la firma tras su verificacion
		private SignatureStatus status;
		public SignatureStatus Status
		{
			get{return this.status;}
			set{this.status = value;}
		}

		//estado del elemento Object de KeyInformation
		public SignatureAttributesStatus objectStatus;

		//estado del elemento SigningTime
		public SignatureAttributesStatus signingTimeStatus;

		//estado del elemento TimeStamp
		public SignatureAttributesStatus timeStampStatus;

		//estado del elemento ArchiveTimeStamp
		public SignatureAttributesStatus archiveTimeStampStatus;

		/// <summary>
		/// DateTime cannot be null, so DateTime.MinValue is the value when no signing time has been
		/// assigned; compare against it rather than testing for null.
		/// </summary>
		private DateTime signingTime	= DateTime.MinValue;
		public DateTime SigningTime
		{
			get{return this.signingTime;}
			set{this.signingTime = value;}
		}

		/// <summary>
		/// Same rule as SigningTime: DateTime.MinValue until a timestamp time is assigned.
		/// </summary>
		private DateTime timeStamp		= DateTime.MinValue;
		public DateTime TimeStamp
		{
			get{return this.timeStamp;}
			set{this.timeStamp = value;}
		}

		/// <summary>
		/// Defaults to true, so a new instance reports verification on signing time unless a caller
		/// sets it to false.
		/// </summary>
		private bool verificationOnSigningTime = true;
		public bool VerificationOnSigningTime
		{
			get {return this.verificationOnSigningTime;}
			set {this.verificationOnSigningTime= value;}
		}

		//es XAdES_A
		public bool isXAdESA = false;

		//Fin Propiedades y campos para la informacion comun de las firmas
		//////



		//////
		//Propiedades y campos para la informacion de los certificados de la firma

		private X509Certificate2 signerX509Certificate;
		public X509Certificate2 SignerX509Certificate
		{
			get{return this.signerX509Certificate;}
			set{this.signerX509Certificate = value;}
		}

		//algoritmo digestMethod del certificado
		private string signerX509CertificateDigestMethod;
		public string SignerX509CertificateDigestMethod
		{
			get{return this.signerX509CertificateDigestMethod;}
			set{this.signerX509CertificateDigestMethod = value;}
		}

		//DigestValue del hash del certificado
		private byte[] signerX509CertificateDigestValue;
		public byte[] SignerX509CertificateDigestValue
		{
			get{return this.signerX509CertificateDigestValue;}
			set{this.signerX509CertificateDigestValue = value;}
		}

		//cadena de certificacion del certificado de firma
		public X509Chain x509Chain;

		//Campos y propiedades para los prestores de certificados y OCSP
		//de la clase ArchiveTimeStamp
		private X509Chain archiveX509Chain;

		public X509Chain ArchiveX509Chain
		{
			get
			{
				return archiveX509Chain;
			} 
			set
			{
				archiveX509Chain = value;
			}
		}
		//fin Campos y propiedades para los prestores de certificados y OCSP
		//de la clase ArchiveTimeStamp

		private X509CertificateStatus signerX509CertificateStatus;
		public X509CertificateStatus SignerX509CertificateStatus
		{
			get{return this.signerX509CertificateStatus;}
			set{this.signerX509CertificateStatus = value;}
		}

		//Fin Propiedades y campos para la informacion de los certificados de la firma
		//////



		//////
		//Propiedades y campos para la informacion de los certificados del TimeStamp

		private X509Certificate2 tsaX509Certificate;
		public X509Certificate2 TSAX509Certificate
		{
			get{return this.tsaX509Certificate;}
			set{this.tsaX509Certificate = value;}
		}

		//Campos y propiedades para los prestores de certificados y OCSP
		//de la clase ArchiveTimeStamp
			private X509Chain archiveTSAX509Chain;
			public X509Chain ArchiveTSAX509Chain
			{
				get
				{
					return archiveTSAX509Chain;
				} 
				set
				{
					archiveTSAX509Chain = value;
				}
			}
		//fin Campos y propiedades para los prestores de certificados y OCSP
		//de la clase ArchiveTimeStamp

		private X509CertificateStatus tsaX509CertificateStatus;
		public X509CertificateStatus TSAX509CertificateStatus
		{
			get{return this.tsaX509CertificateStatus;}
			set{this.tsaX509CertificateStatus = value;}
		}

		//Fin Propiedades y campos para la informacion de los certificados del TimeStamp
		//////

		//Datos de archiveTimeStamp
		public DateTime archiveTimeStampDateTime;
		public DateTime archiveTimeStampDateTimeUtc;
		public CRLCollection crlStore;
		/// <summary>
		/// Null until an archive timestamp authority certificate is assigned.
		/// </summary>
		public X509Certificate2 x509ArchiveTimeStampTSA = null;
	}
}
