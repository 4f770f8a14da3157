/*
 * Shows, in a read-only rich text box on a fixed-size dialog, a Polish-language report on one
 * signature of a signed document and on the data that signature covers. The constructor only
 * stores its arguments in fields, turning the document status number into an enum and the signing
 * certificate hash into lower-case hex. The Load handler then reads those fields and writes the
 * report from top to bottom: document, signature, signer certificate, signature attributes, signed
 * references and, when present, the archive form. The eIDAS object classifies both the signer
 * certificate and the time-stamp certificate by trust service type.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using XAdES;
using Cryptography2.eIDAS;
using Cryptography2.Certificates;
using Cryptography2.TSL;

namespace CyvoDor
{
    public class FormSignDetails : Form
    {
        private IContainer components;
        private Button buttonCancel;
        private Label labelSignDetails;
        private RichTextBox richTextBoxSignDetails;

        /// <summary>
        /// Disposes the designer container only on an explicit Dispose (disposing is true), not
        /// from the finalizer. The base form then releases its own controls and handles.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Builds the controls in code. The Cancel result on the button, together with CancelButton
        /// on the form, lets both the button and the Escape key close the dialog. The Load event is
        /// wired here, so the report is written only after this has run.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelSignDetails = new System.Windows.Forms.Label();
            this.richTextBoxSignDetails = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(360, 532);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Zamknij";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // labelSignDetails
            // 
            this.labelSignDetails.AutoSize = true;
            this.labelSignDetails.Location = new System.Drawing.Point(8, 13);
            this.labelSignDetails.Name = "labelSignDetails";
            this.labelSignDetails.Size = new System.Drawing.Size(97, 13);
            this.labelSignDetails.TabIndex = 5;
            this.labelSignDetails.Text = "Szczegóły podpisu";
            // 
            // richTextBoxSignDetails
            // 
            this.richTextBoxSignDetails.BackColor = System.Drawing.SystemColors.Window;
            this.richTextBoxSignDetails.Location = new System.Drawing.Point(11, 30);
            this.richTextBoxSignDetails.Name = "richTextBoxSignDetails";
            this.richTextBoxSignDetails.ReadOnly = true;
            this.richTextBoxSignDetails.Size = new System.Drawing.Size(424, 492);
            this.richTextBoxSignDetails.TabIndex = 7;
            this.richTextBoxSignDetails.Text = "Dokument:";
            // 
            // FormSignDetails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(447, 567);
            this.Controls.Add(this.labelSignDetails);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.richTextBoxSignDetails);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSignDetails";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Szczegóły podpisu";
            this.Load += new System.EventHandler(this.FormSignDetails_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #region Variables

        /// <summary>
        /// The constructor fills these fields and only the Load handler reads them, so their
        /// initial values are replaced before the form can be shown.
        /// </summary>
        XAdES.DocumentStatus documentStatus;
        Cryptography2.eIDAS.eIDAS eidas;
        FormMain.SignatureInfo signatureInfo=new FormMain.SignatureInfo();
        string document = string.Empty;
        ArrayList references = new ArrayList();
        ArrayList referenceDigestValues = new ArrayList();
        string hashValue = string.Empty;


        #endregion


        /// <summary>
        /// Konstruktor klasy SignDetails
        /// </summary>
        /// <param name="eidas">Obiekt eIDAS</param>
        /// <param name="document">Nazwa dokumentu</param>
        /// <param name="documentStatus">Status dokumentu</param>
        /// <param name="references">Nazwy dokumentów</param>
        /// <param name="referenceDigestValues">Hashe dokumentów</param>
        /// <param name="signatureInfo">Informacje o podpisie</param>
        public FormSignDetails(Cryptography2.eIDAS.eIDAS eidas, string document, int documentStatus, ArrayList references, ArrayList referenceDigestValues, FormMain.SignatureInfo signatureInfo)
        {
            this.InitializeComponent();
            this.eidas = eidas;
            this.document = document;
            // Enum.Parse accepts the decimal text of the number, so a status of 2 becomes the
            // DocumentStatus member whose value is 2.
            this.documentStatus =(XAdES.DocumentStatus) Enum.Parse(typeof(DocumentStatus),documentStatus.ToString());
            this.references = references;
            this.referenceDigestValues = referenceDigestValues;
            this.signatureInfo = signatureInfo;
            // Computed once here for the fingerprint line. Lower-casing it matches the lower-cased
            // digests printed under the signed data.
            this.hashValue = NetCryptoApi.ByteArrayToHexString(signatureInfo.signingCertificateHash).ToLower();
        }

        private void FormSignDetails_Load(object sender, EventArgs e)
        {
            // Wraps the signer's X.509 certificate once. It supplies the subject, issuer and
            // expiry lines and is the object the eIDAS classification below examines.
            Certificate certificate= new Certificate(signatureInfo.x509);
            // ogólne informacje
            this.richTextBoxSignDetails.Clear();
            // The Clear above drops the designer's initial "Dokument:" text, so this heading is
            // not printed twice.
            this.richTextBoxSignDetails.AppendText("Dokument:\n");
            this.richTextBoxSignDetails.AppendText(string.Format(" • nazwa: {0}\n", document));
            // Each finished block ends with "\n\r" instead of a plain "\n". The same ending closes
            // the certificate block and the time-stamp block further down.
            this.richTextBoxSignDetails.AppendText(string.Format(" • status weryfikacji: {0}\n\r", XAdESXmlDocument.StatusFriendlyName(documentStatus)));
            // podpis
            this.richTextBoxSignDetails.AppendText("Podpis:\n");
            this.richTextBoxSignDetails.AppendText(string.Format(" • podpisujący: {0}\n", certificate.SubjectSimpleName));
            // The countersignature flag sets this label and, further down, decides how each
            // reference that is not the signing time is titled.
            this.richTextBoxSignDetails.AppendText(string.Format(" • rodzaj: {0}\n", signatureInfo.countersignature ? "Kontrasygnata" : "Podpis"));
            // Maps the SignatureMethod URI to a short label. Only these four RSA URIs are
            // recognised. Any other value, null included, falls to "nieznany".
            switch (signatureInfo.signatureAlgorithm)
            {
                case "http://www.w3.org/2000/09/xmldsig#rsa-sha1":
                    this.richTextBoxSignDetails.AppendText(string.Format(" • algorytm podpisu: {0}\n", "RSA-SHA-1"));
                    break;
                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256":
                    this.richTextBoxSignDetails.AppendText(string.Format(" • algorytm podpisu: {0}\n", "RSA-SHA-256"));
                    break;
                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384":
                    this.richTextBoxSignDetails.AppendText(string.Format(" • algorytm podpisu: {0}\n", "RSA-SHA-384"));
                    break;
                case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512":
                    this.richTextBoxSignDetails.AppendText(string.Format(" • algorytm podpisu: {0}\n", "RSA-SHA-512"));
                    break;
                default:
                    this.richTextBoxSignDetails.AppendText(string.Format(" • algorytm podpisu: {0}\n", "nieznany"));
                    break;
            }
            // The verification moment is the claimed signing time when the signature was checked
            // at signing time, and otherwise the time-stamp time. A time equal to
            // DateTime.MinValue prints "Nieokreślony" instead of a date.
            if (signatureInfo.verificationOnSigningTime)
            {
                // ToLocalTime converts the UTC value to the machine's time zone, and "dd MMMM
                // yyyy" spells the month in the current culture. For example, 10:00 UTC shows as
                // 12:00:00 on a machine at UTC+2, with the exact time layout set by the culture.
                this.richTextBoxSignDetails.AppendText(string.Format(" • moment weryfikacji{0} (UTC PL)\n", signatureInfo.signingTimeUtc == DateTime.MinValue ? ": Nieokreślony" : string.Format(" (moment złożenia podpisu): {0} {1}", signatureInfo.signingTimeUtc.ToLocalTime().ToString("dd MMMM yyyy"), signatureInfo.signingTimeUtc.ToLocalTime().ToLongTimeString())));
            }
            else
            {
                this.richTextBoxSignDetails.AppendText(string.Format(" • moment weryfikacji{0} (UTC PL)\n", signatureInfo.timestampDateTimeUtc == DateTime.MinValue ? ": Nieokreślony" : string.Format(" (znacznik czasu): {0} {1}", signatureInfo.timestampDateTimeUtc.ToLocalTime().ToString("dd MMMM yyyy"), signatureInfo.timestampDateTimeUtc.ToLocalTime().ToLongTimeString())));
            }
            this.richTextBoxSignDetails.AppendText(string.Format(" • status weryfikacji: {0}\n", XAdESSignedXml.StatusFriendlyName(signatureInfo.status)));
            // Only a status other than Valid gets a "powód" line. Incomplete takes its reason from
            // the certificate status. The other statuses are tested in the order below, and the
            // first test that matches supplies the reason.
            if (signatureInfo.status == XAdES.SignatureStatus.Incomplete)
            {
                this.richTextBoxSignDetails.AppendText(string.Format("    powód: {0}\n", Certificate.StatusFriendlyName(signatureInfo.x509Status)));
            }
            else if (signatureInfo.status != SignatureStatus.Valid)
            {
                if (signatureInfo.status == SignatureStatus.CryptographyNotValid)
                {
                    this.richTextBoxSignDetails.AppendText("    powód: Podpis złożony z wykorzystaniem skompromitowanego algorytmu\n");
                }
                else if (signatureInfo.status == SignatureStatus.ArchiveNotValid)
                {
                    this.richTextBoxSignDetails.AppendText("    powód: Niepoprawna postać archiwalna podpisu\n");
                }
                else if ((signatureInfo.x509Status == X509CertificateStatus.TimeNotValid) || (signatureInfo.x509Status == X509CertificateStatus.SignatureNotValid) || (signatureInfo.x509Status == X509CertificateStatus.CryptographyNotValid) || (signatureInfo.x509Status == X509CertificateStatus.ChaintCryptographyNotValid))
                {
                    this.richTextBoxSignDetails.AppendText(string.Format("    powód: {0}\n", Certificate.StatusFriendlyName(signatureInfo.x509Status)));
                }
                else
                {
                    this.richTextBoxSignDetails.AppendText("    powód: Naruszona integralność\n");
                }
            }
            this.richTextBoxSignDetails.AppendText("\nCertyfikat podpisującego:\n");
            // The eIDAS object first types the certificate, and that type is then mapped to a
            // trust service type. A service type not among the cases below adds no "rodzaj" line.
            switch (TrustService.GetType(eidas.GetX509CertificateType(certificate)))
            {
                case ServiceType.Qualified:
                    this.richTextBoxSignDetails.AppendText(string.Format(" • rodzaj: {0}\n", "Kwalifikowany"));
                    break;
                case ServiceType.NotQualified:
                case ServiceType.NotQualifiedLocal:
                    this.richTextBoxSignDetails.AppendText(string.Format(" • rodzaj: {0}\n", "Niekwalifikowany"));
                    break;
                case ServiceType.NotRecognized:
                case ServiceType.UnknownStatus:
                    this.richTextBoxSignDetails.AppendText(string.Format(" • rodzaj: {0}\n", "Nieznanego typu"));
                    break;
            }
            this.richTextBoxSignDetails.AppendText(string.Format(" • wystawiony przez: {0}\n", certificate.IssuerSimpleName));
            this.richTextBoxSignDetails.AppendText(string.Format(" • ważny do: {0}\n", certificate.GetExpirationDateTimeString()));
            // With neither a signing time nor a time-stamp time there is no moment to check the
            // certificate against, so its stored status is replaced by this message.
            if ((signatureInfo.signingTimeUtc == DateTime.MinValue) && (signatureInfo.timestampDateTimeUtc == DateTime.MinValue))
            {
                this.richTextBoxSignDetails.AppendText(string.Format(" • status certyfikatu: {0}\n\r", "Nieokreślony moment weryfikacji certyfikatu"));
            }
            else
            {
                this.richTextBoxSignDetails.AppendText(string.Format(" • status certyfikatu: {0}\n\r", Certificate.StatusFriendlyName(signatureInfo.x509Status)));
            }
            this.richTextBoxSignDetails.AppendText("Atrybuty podpisu:\n");
            // The signing-time attribute status chooses the first attribute item. The three error
            // statuses print a reason, and every other status, Valid included, prints the signing
            // time.
            switch (signatureInfo.signingTimeStatus)
            {
                case XAdES.SignatureAttributesStatus.NotExist:
                    this.richTextBoxSignDetails.AppendText("1. Podpisane atrybuty\n");
                    this.richTextBoxSignDetails.AppendText(" • brak \n");
                    break;
                case XAdES.SignatureAttributesStatus.BadStructure:
                    this.richTextBoxSignDetails.AppendText("1. Podpisane atrybuty\n");
                    this.richTextBoxSignDetails.AppendText(" • błędna struktura \n");
                    break;
                case XAdES.SignatureAttributesStatus.BadFormat:
                    this.richTextBoxSignDetails.AppendText("1. Podpisane atrybuty\n");
                    this.richTextBoxSignDetails.AppendText(" • nieobsługiwany format \n");
                    break;
                default:
                    this.richTextBoxSignDetails.AppendText("1. Podpisany atrybut - Moment złożenia podpisu\n");
                    this.richTextBoxSignDetails.AppendText(string.Format(" • moment złożenia podpisu: {0} {1} (UTC PL)\n", signatureInfo.signingTimeUtc.ToLocalTime().ToString("dd MMMM yyyy"), signatureInfo.signingTimeUtc.ToLocalTime().ToLongTimeString()));
                    break;
            }
            // Item 2 is printed every time. Its digest label and the fingerprint computed in the
            // constructor both come from the signing certificate reference.
            this.richTextBoxSignDetails.AppendText("2. Podpisany atrybut - Identyfikator certyfikatu podpisującego\n");
            // Maps the digest URI to a label. SHA-256 and SHA-512 use the xmlenc namespace while
            // SHA-384 uses xmldsig-more, so a URI must match exactly. Anything else prints
            // "Nieznany".
            switch (signatureInfo.signingCertificateHashAlgorithm)
            {
                case "http://www.w3.org/2000/09/xmldsig#sha1":
                    this.richTextBoxSignDetails.AppendText(" • algorytm odcisku palca: SHA-1\n");
                    break;
                case "http://www.w3.org/2001/04/xmlenc#sha256":
                    this.richTextBoxSignDetails.AppendText(" • algorytm odcisku palca: SHA-256\n");
                    break;
                case "http://www.w3.org/2001/04/xmldsig-more#sha384":
                    this.richTextBoxSignDetails.AppendText(" • algorytm odcisku palca: SHA-384\n");
                    break;
                case "http://www.w3.org/2001/04/xmlenc#sha512":
                    this.richTextBoxSignDetails.AppendText(" • algorytm odcisku palca: SHA-512\n");
                    break;
                default:
                    this.richTextBoxSignDetails.AppendText(" • algorytm odcisku palca: Nieznany\n");
                    break;
            }
            this.richTextBoxSignDetails.AppendText(string.Format(" • odcisk palca: {0}\n", hashValue));
            // The unsigned time-stamp attribute uses the same three error statuses as above. Every
            // other status prints the time-stamp details, which need the TSA certificate.
            switch (signatureInfo.timeStampStatus)
            {
                case XAdES.SignatureAttributesStatus.NotExist:
                    this.richTextBoxSignDetails.AppendText("3. Niepodpisane atrybuty\n");
                    this.richTextBoxSignDetails.AppendText(" • brak \n\r");
                    break;
                case XAdES.SignatureAttributesStatus.BadStructure:
                    this.richTextBoxSignDetails.AppendText("3. Niepodpisane atrybuty\n");
                    this.richTextBoxSignDetails.AppendText(" • błędna struktura \n\r");
                    break;
                case XAdES.SignatureAttributesStatus.BadFormat:
                    this.richTextBoxSignDetails.AppendText("3. Niepodpisane atrybuty\n");
                    this.richTextBoxSignDetails.AppendText(" • nieobsługiwany format \n\r");
                    break;
                default:
                    this.richTextBoxSignDetails.AppendText("3. Niepodpisany atrybut - Znacznik czasu\n");
                    if (signatureInfo.x509TSA != null)
                    {
                        Certificate certificateTSA = new Certificate(signatureInfo.x509TSA);
                        this.richTextBoxSignDetails.AppendText(string.Format(" • wystawiony przez: {0}\n", certificateTSA.SubjectSimpleName));
                        switch (TrustService.GetType(eidas.GetX509CertificateType(certificateTSA)))
                        {
                            case ServiceType.Qualified:
                                this.richTextBoxSignDetails.AppendText(string.Format(" • rodzaj: {0}\n", "Kwalifikowany"));
                                break;
                            case ServiceType.NotQualified:
                            case ServiceType.NotQualifiedLocal:
                                this.richTextBoxSignDetails.AppendText(string.Format(" • rodzaj: {0}\n", "Niekwalifikowany"));
                                break;
                            case ServiceType.NotRecognized:
                            case ServiceType.UnknownStatus:
                                this.richTextBoxSignDetails.AppendText(string.Format(" • rodzaj: {0}\n", "Nieznanego typu"));
                                break;
                        }
                        this.richTextBoxSignDetails.AppendText(string.Format(" • znacznik czasu: {0} {1} (UTC PL)\n", signatureInfo.timestampDateTimeUtc.ToLocalTime().ToString("dd MMMM yyyy"), signatureInfo.timestampDateTimeUtc.ToLocalTime().ToLongTimeString()));
                        // "\r" is appended only for Valid, because the Incomplete and NotValid
                        // reason lines below close the block with their own "\n\r". Other statuses
                        // get neither.
                        this.richTextBoxSignDetails.AppendText(string.Format(" • status weryfikacji: {0}\n{1}", XAdESSignedXml.StatusFriendlyName(signatureInfo.timeStampStatus), (signatureInfo.timeStampStatus == XAdES.SignatureAttributesStatus.Valid) ? "\r" : ""));
                        // Only Incomplete and NotValid add a reason. For NotValid, a TSA
                        // certificate that fails on time or signature is named, and any other
                        // cause is shown as broken integrity.
                        switch (signatureInfo.timeStampStatus)
                        {
                            case XAdES.SignatureAttributesStatus.Incomplete:
                                this.richTextBoxSignDetails.AppendText(string.Format("    powód: {0}\n\r", Certificate.StatusFriendlyName(signatureInfo.x509TSAStatus)));
                                break;
                            case XAdES.SignatureAttributesStatus.NotValid:
                                if ((signatureInfo.x509TSAStatus == X509CertificateStatus.TimeNotValid) || (signatureInfo.x509TSAStatus == X509CertificateStatus.SignatureNotValid)) this.richTextBoxSignDetails.AppendText(string.Format("    powód: {0}\n\r", Certificate.StatusFriendlyName(signatureInfo.x509TSAStatus)));
                                else this.richTextBoxSignDetails.AppendText("    powód: Naruszona integralność\n\r");
                                break;
                        }
                    }
                    else
                    {
                        // With no TSA certificate, the time stamp is reported as failed whatever
                        // timeStampStatus says.
                        this.richTextBoxSignDetails.AppendText(string.Format(" • status weryfikacji: {0}\n", "Negatywnie zweryfikowany"));
                        this.richTextBoxSignDetails.AppendText("    powód: Znacznik czasu niepoprawny\n\r");
                    }
                    break;
            }
            this.richTextBoxSignDetails.AppendText("Dane podpisane:\n");
            // references and referenceDigestValues are parallel lists: entry i of one names the
            // data whose digest is entry i of the other. The digest list therefore needs at least
            // as many entries as the name list.
            for (int i = 0; i < references.Count; i++)
            {
                // Each reference is expected to be a string of at least three characters. Its last
                // three characters, upper-cased, are compared with ".SP", so "abc.sp" is shown as
                // the signing-time entry rather than by its name.
                if (((references[i] as string).Substring((references[i] as string).Length - 3)).ToUpper() == ".SP")
                {
                    this.richTextBoxSignDetails.AppendText(string.Format(" • {0}\n", "Moment złożenia podpisu"));
                    this.richTextBoxSignDetails.AppendText(string.Format("    skrót: {0}\n", referenceDigestValues[i].ToString().ToLower().Trim()));
                }
                else if (signatureInfo.countersignature)
                {
                    // In a countersignature, the remaining references are the countersigned
                    // signature, shown with the reference text under the label.
                    this.richTextBoxSignDetails.AppendText(string.Format(" • Kontrasygnowany podpis\n    {0}\n", references[i].ToString()));
                    this.richTextBoxSignDetails.AppendText(string.Format("    skrót: {0}\n", referenceDigestValues[i].ToString().ToLower().Trim()));
                }
                else
                {
                    this.richTextBoxSignDetails.AppendText(string.Format(" • {0}\n", references[i].ToString()));
                    this.richTextBoxSignDetails.AppendText(string.Format("    skrót: {0}\n", referenceDigestValues[i].ToString().ToLower().Trim()));
                }
            }
            // The archive section appears only for XAdES-A signatures. An archive time-stamp time
            // equal to DateTime.MinValue is reported as a failed archive form. Nothing is written
            // after this section.
            if (signatureInfo.isXAdESA)
            {
                this.richTextBoxSignDetails.AppendText("\nPostać archiwalna podpisu:\n");
                if (signatureInfo.archiveTimeStampDateTimeUtc != DateTime.MinValue)
                {
                    // Shown as local time like the other times; unlike them, it has no trailing
                    // newline.
                    this.richTextBoxSignDetails.AppendText(string.Format(" • moment utworzenia: {0} {1}", signatureInfo.archiveTimeStampDateTimeUtc.ToLocalTime().ToString("dd MMMM yyyy"), signatureInfo.archiveTimeStampDateTimeUtc.ToLocalTime().ToLongTimeString()));
                }
                else
                {
                    this.richTextBoxSignDetails.AppendText(string.Format(" • status weryfikacji: {0}\n", "Negatywnie zweryfikowany"));
                    this.richTextBoxSignDetails.AppendText("    powód: postać archiwalna niepoprawna");
                }
            }
        }
    }
}
