/*
 * Builds, sends and checks RFC 3161 time-stamp exchanges. The request constructor DER-encodes a
 * TimeStampReq into request. SignRequest may wrap it in CMS, GetResponse posts it and decodes the
 * reply into response, and VerifyResponse checks the token against the hash and hashOid kept from
 * the request. The other two constructors fill response directly from a reply or a token and leave
 * hashOid and hash null. Decoding walks DER by hand through Elements and Content, with
 * ASNProcessor reading lengths, integers, OIDs and times.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using Cryptography2.ASN;

namespace Cryptography2.RFC3161
{
    /// <summary>PKIStatus of RFC 3161, in its order.</summary>
    public enum PkiStatus : byte
    {
        /// <summary>
        /// DecodeResponse casts the decoded status INTEGER directly to this enum, so the members
        /// must keep the values 0 to 5 in this order.
        /// </summary>
        Granted,
        GrantedWithMods,
        Rejection,
        Waiting,
        RevocationWarning,
        RevocationNotification
    }

    /// <summary>
    /// Znacznik czasu RFC 3161: żądanie (TimeStampReq), odpowiedź urzędu (TimeStampResp) lub sam token.
    /// </summary>
    public class TimeStamp
    {
        public class MessageImprint { public string pszObjId; public byte[] hashedMessage; }
        public class TSTInfo { public MessageImprint messageImprint; public DateTime genTime; public long nonce; }
        public class PKIStatusInfo { public PkiStatus status; }
        /// <summary>
        /// rawData is set only by DecodeResponse. tstInfo and timeStampToken stay null when a reply
        /// carries no token.
        /// </summary>
        public class TimeStampResponse { public PKIStatusInfo status; public TSTInfo tstInfo; public SignedCms timeStampToken; public byte[] rawData; }

        private string hashOid;
        private byte[] hash;
        private byte[] request;
        private TimeStampResponse response;

        /// <summary>Token znacznika czasu (np. z EncapsulatedTimeStamp); token wydaje się tylko przy statusie Granted.</summary>
        public TimeStamp(SignedCms token)
        {
            // A bare token carries no status, so Granted is assumed, and rawData stays null.
            response = new TimeStampResponse { status = new PKIStatusInfo { status = PkiStatus.Granted }, timeStampToken = token, tstInfo = DecodeTSTInfo(token.ContentInfo.Content) };
        }

        /// <summary>Odpowiedź urzędu (TimeStampResp w DER).</summary>
        public TimeStamp(byte[] response)
        {
            this.response = DecodeResponse(response);
        }

        /// <summary>Żądanie znacznika czasu dla skrótu hash algorytmu hashOid; pusta polityka jest pomijana.</summary>
        public TimeStamp(string hashOid, byte[] hash, string policy, long nonce, bool certReq)
        {
            this.hashOid = hashOid;
            this.hash = hash;
            // Builds the TimeStampReq: version 1, then messageImprint as an AlgorithmIdentifier
            // (the OID with NULL parameters) and an OCTET STRING of the hash, then the optional
            // policy OID, the nonce INTEGER and certReq as BOOLEAN TRUE. Empty arrays add no bytes
            // to the sequence.
            request = Encode(0x30,
                Encode(0x02, new byte[] { 1 }),
                Encode(0x30, Encode(0x30, CryptoConfig.EncodeOID(hashOid), new byte[] { 5, 0 }), Encode(0x04, hash)),
                String.IsNullOrEmpty(policy) ? new byte[0] : CryptoConfig.EncodeOID(policy),
                Encode(0x02, IntegerEncode(nonce)),
                certReq ? new byte[] { 1, 1, 0xFF } : new byte[0]);
        }

        public static string SHAOidToXmlDSigSHAUrl(string oid)
        {
            // Each listed OID is mapped to the XML signature digest URL of the matching SHA
            // algorithm. Any other OID, or null, falls through to null.
            switch (oid)
            {
                case "1.3.14.3.2.26": return SignedXml.XmlDsigSHA1Url;
                case "2.16.840.1.101.3.4.2.1": return "http://www.w3.org/2001/04/xmlenc#sha256";
                case "2.16.840.1.101.3.4.2.2": return "http://www.w3.org/2001/04/xmldsig-more#sha384";
                case "2.16.840.1.101.3.4.2.3": return "http://www.w3.org/2001/04/xmlenc#sha512";
            }
            return null;
        }

        /// <summary>Certyfikat urzędu, którym podpisano token.</summary>
        public X509Certificate2 X509Tsa { get { return response.timeStampToken.SignerInfos[0].Certificate; } }

        public TimeStampResponse Response { get { return response; } }

        /// <summary>Podpisuje żądanie (CMS SignedData z żądaniem w treści) certyfikatem autoryzującym.</summary>
        public bool SignRequest(X509Certificate2 certificate, string hashOid, RSACryptoServiceProvider provider)
        {
            SignedCms cms = null;
            // When signing fails, request keeps its unsigned bytes.
            if (!PKCS7.PKCS7.Sign(certificate, request, hashOid, ref cms, provider))
                return false;
            request = cms.Encode();
            return true;
        }

        /// <summary>Wysyła żądanie metodą POST (application/timestamp-query) i odczytuje odpowiedź.</summary>
        public bool GetResponse(string url, WebProxy proxy)
        {
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.Proxy = proxy;
                webRequest.Method = "POST";
                webRequest.ContentType = "application/timestamp-query";
                // ContentLength must be set before the request stream is opened and the body is
                // written.
                webRequest.ContentLength = request.Length;
                using (Stream stream = webRequest.GetRequestStream())
                    stream.Write(request, 0, request.Length);
                using (WebResponse webResponse = webRequest.GetResponse())
                using (MemoryStream data = new MemoryStream())
                {
                    webResponse.GetResponseStream().CopyTo(data);
                    // response is replaced only after the whole reply decodes. Any network or
                    // decoding exception returns false and keeps the previous response.
                    response = DecodeResponse(data.ToArray());
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sprawdza podpis tokenu certyfikatem, który token niesie, i zgodność skrótu z żądaniem.
        /// Odpowiedź bez tokenu jest poprawna tylko jako odmowa, której status czyta wywołujący.
        /// </summary>
        public bool VerifyResponse()
        {
            if (response.timeStampToken == null)
                return response.status.status > PkiStatus.GrantedWithMods;
            byte[] content = null;
            X509Certificate2 x509 = null;
            bool status = false;
            PKCS7.PKCS7.Verify(response.timeStampToken, ref content, ref x509, ref status);
            // The digests are compared as Base64 strings, so the hash bytes must match exactly,
            // and the OID must match in dotted form.
            return status && response.tstInfo.messageImprint.pszObjId == hashOid && Convert.ToBase64String(response.tstInfo.messageImprint.hashedMessage) == Convert.ToBase64String(hash);
        }

        private static TimeStampResponse DecodeResponse(byte[] data)
        {
            List<byte[]> elements = Elements(data);
            // elements[0] is PKIStatusInfo, whose first element is the status INTEGER. A second
            // element, when present, is the token as a CMS ContentInfo.
            TimeStampResponse response = new TimeStampResponse { rawData = data, status = new PKIStatusInfo { status = (PkiStatus)ASNProcessor.IntegerDecode(Elements(elements[0])[0]) } };
            if (elements.Count > 1)
            {
                response.timeStampToken = new SignedCms();
                response.timeStampToken.Decode(elements[1]);
                response.tstInfo = DecodeTSTInfo(response.timeStampToken.ContentInfo.Content);
            }
            return response;
        }

        // TSTInfo: version, policy, messageImprint, serialNumber, genTime, accuracy?, ordering?, nonce?, ...
        private static TSTInfo DecodeTSTInfo(byte[] data)
        {
            List<byte[]> elements = Elements(data);
            List<byte[]> imprint = Elements(elements[2]);
            // Indices follow the TSTInfo order: 2 is messageImprint and 4 is genTime.
            // GeneralizedTimeDecode returns local time, so ToUniversalTime turns it back into UTC.
            TSTInfo tstInfo = new TSTInfo { genTime = ASNProcessor.GeneralizedTimeDecode(elements[4]).ToUniversalTime() };
            // imprint[0] is the AlgorithmIdentifier, whose first element is the OID. imprint[1] is
            // the OCTET STRING, of which only the digest bytes are kept.
            tstInfo.messageImprint = new MessageImprint { pszObjId = ASNProcessor.OidDecode(Elements(imprint[0])[0]), hashedMessage = Content(imprint[1]) };
            // Among the optional trailing fields, only nonce is a universal INTEGER (tag 0x02), so
            // the tag alone picks it out. nonce stays 0 when it is absent.
            for (int i = 5; i < elements.Count; i++)
                if (elements[i][0] == 0x02)
                    tstInfo.nonce = ASNProcessor.IntegerDecode(elements[i]);
            return tstInfo;
        }

        // Zawartość elementu DER (bez znacznika i długości).
        private static byte[] Content(byte[] element)
        {
            long lengthSize = 0;
            // The stream starts after the one-byte tag, and lengthSize counts the length bytes
            // read, so the content begins at 1 + lengthSize. Example: 04 81 C8 gives length 200
            // and lengthSize 2, so the content starts at index 3.
            int length = ASNProcessor.DataLengthDecode(new MemoryStream(element, 1, element.Length - 1), ref lengthSize);
            byte[] content = new byte[length];
            Array.Copy(element, 1 + lengthSize, content, 0, length);
            return content;
        }

        // Elementy składowe elementu złożonego (SEQUENCE), każdy ze znacznikiem i długością.
        private static List<byte[]> Elements(byte[] element)
        {
            byte[] content = Content(element);
            List<byte[]> elements = new List<byte[]>();
            for (int offset = 0; offset < content.Length; )
            {
                long lengthSize = 0;
                // Each child is copied whole, with its tag and length, so it can be passed back
                // into Content or Elements. Tags are taken as one byte.
                int length = ASNProcessor.DataLengthDecode(new MemoryStream(content, offset + 1, content.Length - offset - 1), ref lengthSize);
                byte[] child = new byte[1 + lengthSize + length];
                Array.Copy(content, offset, child, 0, child.Length);
                elements.Add(child);
                offset += child.Length;
            }
            return elements;
        }

        // Element DER o znaczniku tag, którego zawartością są kolejne tablice.
        private static byte[] Encode(byte tag, params byte[][] contents)
        {
            MemoryStream content = new MemoryStream();
            foreach (byte[] part in contents)
                content.Write(part, 0, part.Length);
            MemoryStream element = new MemoryStream();
            element.WriteByte(tag);
            // Lengths below 128 use the short form. Longer content gets a count byte 0x80|n
            // followed by n big-endian length bytes, so 300 bytes of content give 82 01 2C.
            if (content.Length < 0x80)
                element.WriteByte((byte)content.Length);
            else
            {
                List<byte> length = new List<byte>();
                for (long n = content.Length; n > 0; n >>= 8)
                    length.Insert(0, (byte)n);
                element.WriteByte((byte)(0x80 | length.Count));
                element.Write(length.ToArray(), 0, length.Count);
            }
            content.WriteTo(element);
            return element.ToArray();
        }

        // Liczba całkowita w najkrótszej postaci big-endian (uzupełnienie do dwóch).
        private static byte[] IntegerEncode(long value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            int skip = 0;
            // Drops a leading 00 or FF byte while the next byte keeps the same sign bit, and
            // always leaves at least one byte. Example: 1000 gives 03 E8, 200 gives 00 C8, -1
            // gives FF and 0 gives 00.
            while (skip < 7 && (bytes[skip] == 0 && bytes[skip + 1] < 0x80 || bytes[skip] == 0xFF && bytes[skip + 1] >= 0x80))
                skip++;
            byte[] result = new byte[8 - skip];
            Array.Copy(bytes, skip, result, 0, result.Length);
            return result;
        }
    }
}
