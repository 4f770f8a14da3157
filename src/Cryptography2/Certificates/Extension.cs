/*
 * Turns the DER bytes of certificate extensions into readable text with Polish labels, and holds
 * certificates in a simple collection. Extension wraps a platform X509Extension, and its Format
 * override picks a decoder by the extension's OID. Each decoder walks RawData itself, either by
 * byte index or through a MemoryStream, and ASNProcessor reads lengths, OIDs, strings, integers
 * and times. Most stream decoders read an element's tag and length and then step back over them,
 * so that ASNProcessor receives the whole tag-length-value. CertificateCollection keeps
 * Certificate objects in an ArrayList and enumerates them through a nested Enumerator over that
 * same list.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Cryptography2.ASN;

namespace Cryptography2.Certificates
{
    /// <summary>
    /// Format gives its own text for six OIDs. Every other OID falls back to the platform formatter
    /// or, if the platform has no name for it, to a hex dump. The Oid property supplies local
    /// display names for the same six OIDs.
    /// </summary>
    public class Extension : X509Extension
    {
        /// <summary>
        /// Reads subjectDirectoryAttributes. Each attribute is expected to be a SEQUENCE with a
        /// one-byte length, holding an OID TLV, then a SET tag and SET length, then the value TLV,
        /// all with short-form lengths. Each recognised OID appends "label=value" after a
        /// separator, and unknown attributes add nothing. A header that does not fit ends the scan,
        /// and the text gathered so far is returned.
        /// </summary>
        private string SubjectDirectoryAttributes(bool multiLine)
        {
            string result = string.Empty;
            // Index 0 is the outer SEQUENCE tag, so the scan starts at its length byte. Bytes
            // other than 0x30 are passed over one at a time until an attribute SEQUENCE tag is
            // met.
            for (int index = 1; index < this.RawData.Length; index++)
            {
                if (this.RawData[index] == 48)
                {
                    // Stops unless the length byte exists and the attribute content, from index +
                    // 2 through index + 1 + length, lies inside RawData.
                    if (index + 1 >= this.RawData.Length || index + 2 + this.RawData[index + 1] > this.RawData.Length)
                    {
                        break;
                    }
                    byte[] attribute = new byte[(int)this.RawData[index + 1]];
                    for (int i = 0; i < attribute.Length; i++)
                    {
                        attribute[i] = this.RawData[index + 2 + i];
                    }
                    // The OID TLV takes 2 + attribute[1] bytes. The SET tag, SET length, value tag
                    // and value length follow it, so this check makes sure the value-length byte
                    // at oidData.Length + 3 exists.
                    if (attribute.Length < 2 || 2 + attribute[1] + 3 >= attribute.Length)
                    {
                        break;
                    }
                    byte[] oidData = new byte[2 + attribute[1]];
                    if (oidData.Length + 2 + 2 + attribute[oidData.Length + 3] > attribute.Length)
                    {
                        break;
                    }
                    // valueData keeps the value's tag and length together with its content,
                    // starting at oidData.Length + 2. The ASNProcessor decoders here are always
                    // handed whole TLVs.
                    byte[] valueData = new byte[2 + attribute[oidData.Length + 3]];
                    for (int i = 0; i < oidData.Length; i++)
                    {
                        oidData[i] = attribute[i];
                    }
                    for (int i = 0; i < valueData.Length; i++)
                    {
                        valueData[i] = attribute[oidData.Length + 2 + i];
                    }
                    // Every entry is written after a separator, and the final Trim removes the
                    // leading one.
                    string separator = multiLine ? "\n" : " ";
                    string oid = ASNProcessor.OidDecode(oidData);
                    if (oid == "2.5.4.12")
                    {
                        result = string.Format("{0}{1}Stanowisko={2}", result, separator, ASNProcessor.Utf8StringDecode(valueData));
                    }
                    if (oid == "1.3.6.1.5.5.7.9.1")
                    {
                        // The month name in "dd MMMM yyyy" comes from the current culture.
                        result = string.Format("{0}{1}Data urodzenia={2}", result, separator, ASNProcessor.GeneralizedTimeDecode(valueData).ToString("dd MMMM yyyy"));
                    }
                    if (oid == "1.3.6.1.5.5.7.9.2")
                    {
                        result = string.Format("{0}{1}Miejsce urodzenia={2}", result, separator, ASNProcessor.Utf8StringDecode(valueData));
                    }
                    if (oid == "1.3.6.1.5.5.7.9.3")
                    {
                        // Only "F", in either case, selects the first label; any other decoded
                        // value selects the second.
                        result = string.Format("{0}{1}Płeć={2}", result, separator, ASNProcessor.Utf8StringDecode(valueData).ToUpper() == "F" ? "Kobieta" : "Mężczyzna");
                    }
                    if (oid == "1.3.6.1.5.5.7.9.4")
                    {
                        result = string.Format("{0}{1}Kraj pochodzenia={2}", result, separator, ASNProcessor.Utf8StringDecode(valueData));
                    }
                    if (oid == "1.3.6.1.5.5.7.9.5")
                    {
                        result = string.Format("{0}{1}Kraj pobytu={2}", result, separator, ASNProcessor.Utf8StringDecode(valueData));
                    }
                    // Moves index to the attribute's last content byte, and the loop increment
                    // then lands on the byte after it. Example: a 0x30 at index 2 with length 20
                    // covers bytes 2–23, so index becomes 23 and the next byte checked is 24.
                    index += attribute.Length + 1;
                }
            }
            return result.Trim();
        }

        private string InvalidityDateExtension()
        {
            // The whole RawData is one GeneralizedTime TLV. The date uses the current culture's
            // month names and long time format.
            DateTime date = ASNProcessor.GeneralizedTimeDecode(this.RawData);
            return string.Format("{0} {1}", date.ToString("dd MMMM yyyy"), date.ToLongTimeString());
        }

        /// <summary>
        /// True when a decoded content length is non-negative and no larger than the bytes left
        /// after the current position. Example: with stream length 50 and position 45, a length of
        /// 6 gives false. CertificatePolicies checks this before sizing a buffer from the length.
        /// </summary>
        private static bool ContentFits(Stream stream, int length)
        {
            return length >= 0 && length <= stream.Length - stream.Position;
        }

        /// <summary>
        /// Walks certificatePolicies as a flat run of tags. On each SEQUENCE tag it steps inside,
        /// and if an OID follows, that OID becomes either a new policy or a user-notice or CPS
        /// qualifier whose text comes next. Policies are numbered [n] and qualifiers [n,m], where m
        /// restarts at 1 with each policy. The walk stops at the first length that does not fit,
        /// keeping the text built so far.
        /// </summary>
        private string CertificatePolicies(bool multiLine)
        {
            string userNoticeOid = "1.3.6.1.5.5.7.2.2";
            MemoryStream stream = new MemoryStream();
            string result = string.Empty;
            int counter = 0;
            int policy = 0;
            stream.Write(this.RawData, 0, this.RawData.Length);
            stream.Position = 0L;
            long lengthSize = 0L;
            int length = 0;
            // The first tag is read before the loop. Every branch leaves tag holding the next byte
            // to inspect.
            byte tag = (byte)stream.ReadByte();
            byte[] buffer = null;
            while (stream.Position < this.RawData.Length)
            {
                if (tag == 48)
                {
                    // The SEQUENCE length is not used to skip anything; reading the next tag steps
                    // into the sequence's content.
                    length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                    tag = (byte)stream.ReadByte();
                    if (tag == 6)
                    {
                        length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                        if (!ContentFits(stream, length))
                        {
                            break;
                        }
                        // The buffer spans the whole OID element: one tag byte, lengthSize length
                        // bytes and length content bytes. Moving back lengthSize + 1 returns to
                        // the tag, so OidDecode gets the full TLV. Example: 06 03 xx xx xx with
                        // lengthSize 1 gives a 5-byte buffer.
                        buffer = new byte[length + lengthSize + 1L];
                        stream.Position = stream.Position - lengthSize - 1L;
                        stream.Read(buffer, 0, buffer.Length);
                        string oid = ASNProcessor.OidDecode(buffer);
                        // Any OID that is not one of the two qualifier OIDs counts as a policy
                        // identifier. It raises the policy number and resets the qualifier number
                        // to 1.
                        if (oid != userNoticeOid && oid != "1.3.6.1.5.5.7.2.1")
                        {
                            policy++;
                            if (multiLine)
                            {
                                // The first policy gets no leading line break or space.
                                result = string.Format("{0}[{1}] Zasady certyfikatu:\n   Identyfikator zasad={2}", result == string.Empty ? result : result + "\n", policy, oid);
                            }
                            else
                            {
                                result = string.Format("{0}[{1}] Zasady certyfikatu: Identyfikator zasad={2}", result == string.Empty ? result : result + " ", policy, oid);
                            }
                            counter = 1;
                        }
                        if (oid == userNoticeOid)
                        {
                            // After the user-notice OID, nested SEQUENCE headers are stepped into
                            // until a non-SEQUENCE element is reached. That element is taken as
                            // the notice text.
                            tag = (byte)stream.ReadByte();
                            length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                            while (tag == 48)
                            {
                                tag = (byte)stream.ReadByte();
                                length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                            }
                            if (!ContentFits(stream, length))
                            {
                                break;
                            }
                            buffer = new byte[length + lengthSize + 1L];
                            stream.Position = stream.Position - lengthSize - 1L;
                            stream.Read(buffer, 0, buffer.Length);
                            if (multiLine)
                            {
                                // Argument {3} is the policy number and {1} the qualifier number.
                                // For example, the first qualifier of the second policy prints as
                                // [2,1].
                                result = string.Format("{0}\n   [{3},{1}] Informacje o kwalifikatorze zasad:\n      Identyfikator kwalifikatora zasad=Powiadomienie użytkownika\n      Kwalifikator:\n      Tekst uwagi={2}", result, counter, ASNProcessor.Utf8StringDecode(buffer), policy);
                            }
                            else
                            {
                                result = string.Format("{0} [{3},{1}] Informacje o kwalifikatorze zasad: Identyfikator kwalifikatora zasad=Powiadomienie użytkownika Kwalifikator: Tekst uwagi={2}", result, counter, ASNProcessor.Utf8StringDecode(buffer), policy);
                            }
                            counter++;
                        }
                        if (oid == "1.3.6.1.5.5.7.2.1")
                        {
                            // After the CPS OID, the next element is read whole and decoded as the
                            // qualifier text.
                            tag = (byte)stream.ReadByte();
                            length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                            if (!ContentFits(stream, length))
                            {
                                break;
                            }
                            buffer = new byte[length + lengthSize + 1L];
                            stream.Position = stream.Position - lengthSize - 1L;
                            stream.Read(buffer, 0, (int)(length + lengthSize + 1L));
                            if (multiLine)
                            {
                                result = string.Format("{0}\n   [{3},{1}] Informacje o kwalifikatorze zasad:\n      Identyfikator kwalifikatora zasad=CPS\n      Kwalifikator:\n         {2}", result, counter, ASNProcessor.Utf8StringDecode(buffer), policy);
                            }
                            else
                            {
                                result = string.Format("{0} [{3},{1}] Informacje o kwalifikatorze zasad: Identyfikator kwalifikatora zasad=CPS Kwalifikator: {2}", result, counter, ASNProcessor.Utf8StringDecode(buffer), policy);
                            }
                            counter++;
                        }
                    }
                }
                else
                {
                    // Any byte that is not a SEQUENCE tag is skipped one at a time.
                    tag = (byte)stream.ReadByte();
                }
            }
            // The result is not trimmed, and it stays empty when no OID follows a SEQUENCE.
            return result;
        }

        /// <summary>
        /// Reads the qualified-certificate statements extension. Each statement is an OID,
        /// optionally followed by data, and each recognised statement fills one text variable.
        /// After the walk, the variables are joined in a fixed order (statement texts, compliance,
        /// certificate type, secure device, retention, role, limit) whatever their order in the
        /// DER. Repeating any other kind overwrites its earlier text, but statement texts
        /// accumulate. Any exception discards everything and yields an empty string.
        /// </summary>
        private string IssuerDeclaration(bool multiLine)
        {
            string separator = multiLine ? "\r\n" : ", ";
            string roleOid = "1.2.616.1.101.3.1.1.2";
            string complianceOid = "0.4.0.1862.1.1";
            string limitValueOid = "0.4.0.1862.1.2";
            string retentionPeriodOid = "0.4.0.1862.1.3";
            string secureDeviceOid = "0.4.0.1862.1.4";
            string statementOid = "0.4.0.1862.1.5";
            string typeOid = "0.4.0.1862.1.6";
            string compliance = string.Empty;
            string role = string.Empty;
            string currency = string.Empty;
            string limit = string.Empty;
            string result = string.Empty;
            string retention = string.Empty;
            string secureDevice = string.Empty;
            string statement = string.Empty;
            string certificateType = string.Empty;
            int amount = 0;
            int exponent = 0;
            int limitValue = 0;
            byte tag = 0;
            int length = 0;
            long lengthSize = 0L;
            long position = 0L;
            string oid = string.Empty;
            MemoryStream stream = new MemoryStream();
            byte[] buffer = null;
            try
            {
                stream.Write(this.RawData, 0, this.RawData.Length);
                stream.Position = 0L;
                tag = (byte)stream.ReadByte();
                // The outer SEQUENCE is stepped into only when the first byte is 0x30.
                if (tag == 48)
                {
                    length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                    tag = (byte)stream.ReadByte();
                }
                while (stream.Position != stream.Length)
                {
                    // position marks where this pass starts. If no branch below moves the stream,
                    // the element at the current tag is skipped further down, so every pass moves
                    // forward.
                    position = stream.Position;
                    while (tag == 48)
                    {
                        length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                        tag = (byte)stream.ReadByte();
                    }
                    // Reads the OID as a whole TLV, then reads the following tag. That tag is
                    // either the start of the statement's data or the next statement's SEQUENCE.
                    if (tag == 6)
                    {
                        length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                        buffer = new byte[length + lengthSize + 1L];
                        stream.Position = stream.Position - lengthSize - 1L;
                        stream.Read(buffer, 0, buffer.Length);
                        oid = ASNProcessor.OidDecode(buffer);
                        tag = (byte)stream.ReadByte();
                    }
                    // oid keeps its value across passes, so the branches below compare against the
                    // most recently read OID.
                    if (oid == roleOid)
                    {
                        length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                        buffer = new byte[length + lengthSize + 1L];
                        stream.Position = stream.Position - lengthSize - 1L;
                        stream.Read(buffer, 0, buffer.Length);
                        // Enumerated values 1 to 4 map to the four role labels, and any other
                        // value leaves role unchanged.
                        switch (ASNProcessor.EnumeratedDecode(buffer))
                        {
                            case 1L:
                                role = "Podmiot występuje jako=W imieniu własnym";
                                break;
                            case 2L:
                                role = "Podmiot występuje jako=Upoważniony przedstawiciel";
                                break;
                            case 3L:
                                role = "Podmiot występuje jako=Członek organu";
                                break;
                            case 4L:
                                role = "Podmiot występuje jako=Organ władzy publicznej";
                                break;
                        }
                        // The next tag is read only while bytes remain, so the outer loop ends
                        // once the last byte has been consumed.
                        if (stream.Position < stream.Length)
                        {
                            tag = (byte)stream.ReadByte();
                        }
                    }
                    if (oid == complianceOid)
                    {
                        // This statement has no data; its presence alone sets the text.
                        compliance = "Oświadczenie wydawcy=Certyfikat jest certyfikatem kwalifikowanym";
                    }
                    if (oid == limitValueOid)
                    {
                        // The limit data is a SEQUENCE of a currency string, an amount integer and
                        // an exponent integer, read in that order. The text is amount ×
                        // 10^exponent with the currency appended directly. Example: EUR, amount 5,
                        // exponent 3 gives "Limit transakcji=5000EUR".
                        while (tag == 48)
                        {
                            length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                            tag = (byte)stream.ReadByte();
                        }
                        length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                        buffer = new byte[length + lengthSize + 1L];
                        stream.Position = stream.Position - lengthSize - 1L;
                        stream.Read(buffer, 0, buffer.Length);
                        currency = ASNProcessor.Utf8StringDecode(buffer);
                        tag = (byte)stream.ReadByte();
                        length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                        buffer = new byte[length + lengthSize + 1L];
                        stream.Position = stream.Position - lengthSize - 1L;
                        stream.Read(buffer, 0, buffer.Length);
                        amount = (int)ASNProcessor.IntegerDecode(buffer);
                        tag = (byte)stream.ReadByte();
                        length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                        buffer = new byte[length + lengthSize + 1L];
                        stream.Position = stream.Position - lengthSize - 1L;
                        stream.Read(buffer, 0, buffer.Length);
                        exponent = (int)ASNProcessor.IntegerDecode(buffer);
                        // Math.Pow returns a double, and casting the product to int drops any
                        // fraction. Example: amount 15 with exponent -1 gives 1.
                        limitValue = (int)(amount * Math.Pow(10d, (double)exponent));
                        limit = string.Format("Limit transakcji={0}{1}", limitValue, currency);
                        if (stream.Position < stream.Length)
                        {
                            tag = (byte)stream.ReadByte();
                        }
                    }
                    if (oid == retentionPeriodOid)
                    {
                        length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                        buffer = new byte[length + lengthSize + 1L];
                        stream.Position = stream.Position - lengthSize - 1L;
                        stream.Read(buffer, 0, buffer.Length);
                        int years = (int)ASNProcessor.IntegerDecode(buffer);
                        string yearsWord = "rok";
                        // Picks the Polish plural form. 1 and smaller keep "rok"; numbers ending
                        // in 2–4, except those ending in 12–14, take "lata"; all others take
                        // "lat". Examples: 3 and 22 give "lata", while 5, 12 and 13 give "lat".
                        if (years > 1)
                        {
                            yearsWord = years % 10 >= 2 && years % 10 <= 4 && (years % 100 < 12 || years % 100 > 14) ? "lata" : "lat";
                        }
                        retention = string.Format("Okres przechowywania danych certyfikatu={0} {1}", years, yearsWord);
                        if (stream.Position < stream.Length)
                        {
                            tag = (byte)stream.ReadByte();
                        }
                    }
                    if (oid == secureDeviceOid)
                    {
                        // Set by the OID's presence alone, with no data read.
                        secureDevice = "Klucz prywatny podmiotu przechowywany jest w bezpiecznym urządzeniu";
                        if (stream.Position < stream.Length)
                        {
                            tag = (byte)stream.ReadByte();
                        }
                    }
                    if (oid == statementOid)
                    {
                        // Each entry holds two strings in sequence. The first string is appended,
                        // with a prefix the first time; the second follows in parentheses with ";
                        // ". Example: two entries give "prefix A (x); B (y); ".
                        while (tag == 48)
                        {
                            length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                            tag = (byte)stream.ReadByte();
                        }
                        length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                        buffer = new byte[length + lengthSize + 1L];
                        stream.Position = stream.Position - lengthSize - 1L;
                        stream.Read(buffer, 0, buffer.Length);
                        statement = statement == string.Empty ? "Treść oświadczenia= " + ASNProcessor.Utf8StringDecode(buffer) : statement + ASNProcessor.Utf8StringDecode(buffer);
                        // The second string's tag is read straight away, so it must directly
                        // follow the first string.
                        tag = (byte)stream.ReadByte();
                        length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                        buffer = new byte[length + lengthSize + 1L];
                        stream.Position = stream.Position - lengthSize - 1L;
                        stream.Read(buffer, 0, buffer.Length);
                        statement = statement + " (" + ASNProcessor.Utf8StringDecode(buffer) + "); ";
                        if (stream.Position < stream.Length)
                        {
                            tag = (byte)stream.ReadByte();
                        }
                    }
                    if (oid == typeOid)
                    {
                        while (tag == 48)
                        {
                            length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                            tag = (byte)stream.ReadByte();
                        }
                        length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                        buffer = new byte[length + lengthSize + 1L];
                        stream.Position = stream.Position - lengthSize - 1L;
                        stream.Read(buffer, 0, buffer.Length);
                        // The certificate type is an OID inside the data. Only the three listed
                        // values set text; any other leaves certificateType empty.
                        switch (ASNProcessor.OidDecode(buffer))
                        {
                            case "0.4.0.1862.1.6.1":
                                certificateType = "Rodzaj certyfikatu=Certyfikat podpisu elektronicznego";
                                break;
                            case "0.4.0.1862.1.6.2":
                                certificateType = "Rodzaj certyfikatu=Certyfikat pieczęci elektronicznej";
                                break;
                            case "0.4.0.1862.1.6.3":
                                certificateType = "Rodzaj certyfikatu=Certyfikat uwierzytelniający stronę internetową";
                                break;
                        }
                        if (stream.Position < stream.Length)
                        {
                            tag = (byte)stream.ReadByte();
                        }
                    }
                    if (stream.Position == position)
                    {
                        // Nothing above read this element (such as the value of a statement of
                        // another kind), so it is skipped.
                        length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                        stream.Position = stream.Position + length;
                        tag = (byte)stream.ReadByte();
                    }
                }
                if (statement != string.Empty)
                {
                    // A separator is inserted only once result already holds text, so the joined
                    // string never starts with one.
                    result = string.Format("{0}{1}{2}", result, result == string.Empty ? string.Empty : separator, statement);
                }
                if (compliance != string.Empty)
                {
                    result = string.Format("{0}{1}{2}", result, result == string.Empty ? string.Empty : separator, compliance);
                }
                if (certificateType != string.Empty)
                {
                    result = string.Format("{0}{1}{2}", result, result == string.Empty ? string.Empty : separator, certificateType);
                }
                if (secureDevice != string.Empty)
                {
                    result = string.Format("{0}{1}{2}", result, result == string.Empty ? string.Empty : separator, secureDevice);
                }
                if (retention != string.Empty)
                {
                    result = string.Format("{0}{1}{2}", result, result == string.Empty ? string.Empty : separator, retention);
                }
                if (role != string.Empty)
                {
                    result = string.Format("{0}{1}{2}", result, result == string.Empty ? string.Empty : separator, role);
                }
                if (limit != string.Empty)
                {
                    result = string.Format("{0}{1}{2}", result, result == string.Empty ? string.Empty : separator, limit);
                }
            }
            catch
            {
                // Any failure, such as a read past the end, replaces all partial output with an
                // empty string.
                result = string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Returns the URI strings found in the full names of a CRL distribution points extension,
        /// in encoded order. It follows each distribution point SEQUENCE into its distributionPoint
        /// [0] (0xA0) and fullName [0] (0xA0) tags, then collects consecutive
        /// uniformResourceIdentifier names (0x86). Other name forms are not collected. Null input
        /// and any exception both yield an empty list, never partial results.
        /// </summary>
        public static ArrayList GetCRLDistributionPoint(byte[] rawData)
        {
            byte tag = 0;
            int length = 0;
            long lengthSize = 0L;
            ArrayList points = new ArrayList();
            MemoryStream stream = new MemoryStream();
            try
            {
                try
                {
                    if (rawData != null)
                    {
                        stream.Write(rawData, 0, rawData.Length);
                        stream.Position = 0L;
                        tag = (byte)stream.ReadByte();
                        while (stream.Position != stream.Length)
                        {
                            // Only the outer SEQUENCE opens the extension; each later 0x30 is
                            // a distribution point, read next.
                            if (tag == 48 && stream.Position == 1)
                            {
                                length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                                tag = (byte)stream.ReadByte();
                            }
                            // Decodes the length of the element whose tag was just read, normally
                            // a distribution point SEQUENCE, and reads the first tag inside it.
                            length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                            tag = (byte)stream.ReadByte();
                            if (tag == 160)
                            {
                                length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                                tag = (byte)stream.ReadByte();
                                if (tag == 160)
                                {
                                    length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                                    tag = (byte)stream.ReadByte();
                                    while (stream.Position != stream.Length && tag == 134)
                                    {
                                        length = ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                                        // Only the URI content is read, without its header.
                                        // Encoding.Default decodes it, so non-ASCII bytes depend
                                        // on the runtime's default encoding.
                                        byte[] buffer = new byte[length];
                                        stream.Read(buffer, 0, buffer.Length);
                                        points.Add(Encoding.Default.GetString(buffer));
                                        // The next tag is read only if bytes remain; otherwise
                                        // both loops end on the position check.
                                        if (stream.Position != stream.Length)
                                        {
                                            tag = (byte)stream.ReadByte();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    points = new ArrayList();
                }
            }
            finally
            {
                // The stream is closed whether or not decoding threw.
                stream.Close();
            }
            return points;
        }

        /// <summary>
        /// Prints each URI as a numbered entry starting at [1]. Trim drops the trailing line break
        /// or space, and an empty list gives an empty string.
        /// </summary>
        private string CRLDistributionPoints(bool multiLine)
        {
            string result = string.Empty;
            ArrayList points = GetCRLDistributionPoint(this.RawData);
            for (int i = 0; i < points.Count; i++)
            {
                result = string.Format(multiLine ? "{0}[{1}] Punkt dystrybucji listy CRL:\n   Nazwa punktu dystrybucji:\n      Pełna nazwa:\n         URL={2}\n" : "{0}[{1}] Punkt dystrybucji listy CRL: Nazwa punktu dystrybucji: Pełna nazwa: URL={2} ", result, i + 1, points[i]);
            }
            return result.Trim();
        }

        /// <summary>
        /// Reads authorityInfoAccess as a list of access descriptions, each a SEQUENCE of an access
        /// method OID and a location name. Headers are read and discarded; the OID and the location
        /// are read as whole TLVs. This relies on each description holding exactly these two
        /// elements. Any exception yields an empty string.
        /// </summary>
        private string AuthorityInformationAccess(bool multiLine)
        {
            MemoryStream stream = new MemoryStream(this.RawData);
            string result = string.Empty;
            int counter = 0;
            long lengthSize = 0L;
            byte[] buffer = null;
            try
            {
                // Skips the outer SEQUENCE tag and its length.
                stream.ReadByte();
                ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                while (stream.Position < stream.Length)
                {
                    // For each description, skips the SEQUENCE tag and length and the OID tag. The
                    // OID length sizes a buffer that also covers the tag and length bytes the
                    // stream then steps back over.
                    stream.ReadByte();
                    ASNProcessor.DataLengthDecode(stream, ref lengthSize);
                    stream.ReadByte();
                    buffer = new byte[ASNProcessor.DataLengthDecode(stream, ref lengthSize) + lengthSize + 1L];
                    stream.Position = stream.Position - lengthSize - 1L;
                    stream.Read(buffer, 0, buffer.Length);
                    string oid = ASNProcessor.OidDecode(buffer);
                    byte tag = (byte)stream.ReadByte();
                    buffer = new byte[ASNProcessor.DataLengthDecode(stream, ref lengthSize) + lengthSize + 1L];
                    stream.Position = stream.Position - lengthSize - 1L;
                    stream.Read(buffer, 0, buffer.Length);
                    // The caIssuers (…48.2) and OCSP (…48.1) methods get their own labels, and any
                    // other OID gets a generic label. The OID itself is always printed in
                    // parentheses.
                    string method = oid == "1.3.6.1.5.5.7.48.2" ? "Wystawca urzędu certyfikacji" : oid == "1.3.6.1.5.5.7.48.1" ? "Protokół stanu certyfikatów online" : "Nieznana metoda dostępu";
                    // Only a URI location (tag 0x86) is shown, decoded from its whole TLV. Any
                    // other name form prints an empty location.
                    string location = tag == 134 ? "URL=" + ASNProcessor.Utf8StringDecode(buffer) : string.Empty;
                    counter++;
                    result = string.Format(multiLine ? "{0}[{1}] Dostęp do informacji o urzędach:\n   Metoda dostępu={2} ({3})\n   Nazwa alternatywna:\n      {4}\n" : "{0}[{1}] Dostęp do informacji o urzędach: Metoda dostępu={2} ({3}), Nazwa alternatywna: {4} ", result, counter, method, oid, location);
                }
            }
            catch
            {
                result = string.Empty;
            }
            return result.Trim();
        }

        /// <summary>
        /// Builds a hex dump of RawData with 8 bytes per row. Each row shows hex pairs, two spaces,
        /// then one character per byte, with the characters separated by spaces. Empty RawData
        /// gives an empty string.
        /// </summary>
        private string Unknown(bool multiLine)
        {
            string result = string.Empty;
            string hex = string.Empty;
            string text = string.Empty;
            for (int i = 0; i < this.RawData.Length; i++)
            {
                hex = string.Format("{0} {1:x2}", hex, this.RawData[i]);
                // Bytes 32 to 124 print as characters. Control bytes and anything from 125 up
                // print as '.'.
                if (this.RawData[i] > 31 && this.RawData[i] < 125)
                {
                    text = string.Format("{0} {1}", text, (char)this.RawData[i]);
                }
                else
                {
                    text = string.Format("{0} {1}", text, ".");
                }
                // (i + 9) % 8 == 0 holds exactly when i % 8 == 7, which closes a row after every
                // 8th byte.
                if ((i + 9) % 8 == 0)
                {
                    // Without multiLine, rows are joined with no separator at all.
                    result = string.Format("{0}{1}  {2}{3}", result, hex.Trim(), text.Trim(), multiLine ? "\r\n" : string.Empty);
                    hex = string.Empty;
                    text = string.Empty;
                }
                else if (i == this.RawData.Length - 1)
                {
                    string padding = string.Empty;
                    // Each dumped byte takes three characters (two hex digits and a space), so
                    // every missing byte adds three spaces to line up the text column. Example: 3
                    // bytes give i = 2 and (2 + 9) % 8 = 3, so 5 × 3 = 15 spaces.
                    for (int j = 0; j < 8 - (i + 9) % 8; j++)
                    {
                        padding = string.Format("{0}{1}", padding, "   ");
                    }
                    result = string.Format("{0}{1}{2}  {3}", result, hex.Trim(), padding, text.Trim());
                }
            }
            return result;
        }

        /// <summary>
        /// Takes the OID, raw data and critical flag of an existing extension, so that its Format
        /// can be replaced.
        /// </summary>
        public Extension(X509Extension extension)
        {
            base.CopyFrom(extension);
        }

        /// <summary>
        /// Dispatches on the OID value to one of the six decoders above. The result is whatever
        /// that decoder returns, including an empty string when it fails.
        /// </summary>
        public override string Format(bool multiLine)
        {
            string result = string.Empty;
            if (base.Oid.Value == "2.5.29.9")
            {
                result = SubjectDirectoryAttributes(multiLine);
            }
            else if (base.Oid.Value == "2.5.29.24")
            {
                result = InvalidityDateExtension();
            }
            else if (base.Oid.Value == "2.5.29.32")
            {
                result = CertificatePolicies(multiLine);
            }
            else if (base.Oid.Value == "1.3.6.1.5.5.7.1.3")
            {
                result = IssuerDeclaration(multiLine);
            }
            else if (base.Oid.Value == "2.5.29.31")
            {
                result = CRLDistributionPoints(multiLine);
            }
            else if (base.Oid.Value == "1.3.6.1.5.5.7.1.1")
            {
                result = AuthorityInformationAccess(multiLine);
            }
            else if (!string.IsNullOrEmpty(base.Oid.FriendlyName))
            {
                // OIDs that have a platform friendly name use the platform's formatting; only
                // nameless OIDs reach the hex dump.
                result = base.Format(multiLine);
            }
            else
            {
                result = Unknown(multiLine);
            }
            return result;
        }

        /// <summary>
        /// Looks up a display name in a flat list of pairs, with each OID at an even position and
        /// its name right after it.
        /// </summary>
        private string OidFriendlyName()
        {
            ArrayList names = new ArrayList();
            names.Add("2.5.29.9");
            names.Add("Atrybuty katalogu podmiotu");
            names.Add("2.5.29.24");
            names.Add("Data zgłoszenia");
            names.Add("2.5.29.32");
            names.Add("Zasady certyfikatu");
            names.Add("1.3.6.1.5.5.7.1.3");
            names.Add("Deklaracja wydawcy");
            names.Add("2.5.29.31");
            names.Add("Punkty dystrybucji listy CRL");
            names.Add("1.3.6.1.5.5.7.1.1");
            names.Add("Dostęp do informacji o urzędach");
            // Used when neither the list nor the platform knows the OID.
            string name = "Nieznane";
            int index = names.IndexOf(base.Oid.Value);
            if (index > -1)
            {
                name = (string)names[index + 1];
            }
            else if (!string.IsNullOrEmpty(base.Oid.FriendlyName))
            {
                name = base.Oid.FriendlyName;
            }
            return name;
        }

        /// <summary>
        /// Hides the base Oid, so only references typed as Extension reach this getter. Each read
        /// writes the looked-up name into the base Oid's FriendlyName before returning that same
        /// object. Code holding an X509Extension reference sees the base Oid directly.
        /// </summary>
        public new Oid Oid
        {
            get
            {
                base.Oid.FriendlyName = OidFriendlyName();
                return base.Oid;
            }
        }
    }

    /// <summary>
    /// Wraps an ArrayList of Certificate objects. Nothing here is synchronized, and SyncRoot gives
    /// callers the collection itself to lock on.
    /// </summary>
    public class CertificateCollection : ICollection, IEnumerable
    {
        /// <summary>
        /// Holds certificates in insertion order. The same list is shared with every enumerator.
        /// </summary>
        private ArrayList certificates;

        public CertificateCollection()
        {
            certificates = new ArrayList();
        }

        public virtual int Add(Certificate certificate)
        {
            // Returns the zero-based position ArrayList.Add assigns.
            return certificates.Add(certificate);
        }

        /// <summary>
        /// The parameter shadows the field, so the field is named through this. Nothing is checked
        /// up front: Array.SetValue throws once index passes the array's end, leaving the earlier
        /// elements already written.
        /// </summary>
        public virtual void CopyTo(Array certificates, int index)
        {
            foreach (Certificate certificate in this.certificates)
            {
                certificates.SetValue(certificate, index);
                index++;
            }
        }

        public virtual IEnumerator GetEnumerator()
        {
            // Each call returns a new enumerator positioned before the first element, over the
            // live list.
            return new CertificateCollection.Enumerator(certificates);
        }

        public virtual bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public virtual object SyncRoot
        {
            get
            {
                return this;
            }
        }

        public virtual int Count
        {
            get
            {
                return certificates.Count;
            }
        }

        /// <summary>
        /// Walks the shared list by cursor. Count is read on every call, so certificates added
        /// during enumeration are seen. The members are implemented explicitly and are reachable
        /// only through IEnumerator.
        /// </summary>
        public class Enumerator : IEnumerator
        {
            private ArrayList certificates;
            private int Cursor;

            public Enumerator(ArrayList certificates)
            {
                this.certificates = certificates;
                // -1 means before the first element.
                Cursor = -1;
            }

            void IEnumerator.Reset()
            {
                Cursor = -1;
            }

            bool IEnumerator.MoveNext()
            {
                // The cursor stops at Count, so MoveNext keeps returning false after the end.
                // Example with 2 items: the cursor goes to 0 (true), 1 (true), then 2 (false), and
                // stays at 2.
                if (Cursor < certificates.Count)
                {
                    Cursor++;
                }
                return !(Cursor == certificates.Count);
            }

            object IEnumerator.Current
            {
                get
                {
                    // Throws before the first MoveNext, after Reset, and once the end has been
                    // passed.
                    if (Cursor < 0 || Cursor == certificates.Count)
                    {
                        throw new InvalidOperationException();
                    }
                    return certificates[Cursor];
                }
            }
        }
    }
}
