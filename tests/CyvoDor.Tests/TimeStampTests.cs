/*
 * Exercises RFC 3161 time stamping end to end: a TimeStamp request over a fixed SHA-256 digest is
 * posted to a local TSA, the response is verified, and its raw token is round-tripped through the
 * XAdES signature and archive time stamp properties. One test checks that PKCS7.Verify picks the
 * signer out of a CMS that also carries its CA certificate. RelayOnce stands between one request
 * and the TSA and alters the request bytes on the way, so a test must call it before posting to
 * Relay.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using Cryptography2.RFC3161;
using XAdES;
using Xunit;

namespace CyvoDor.Tests
{
    /// <summary>
    /// RFC 3161 timestamps through TimeStamp as NetCryptoApi.CreateSignature uses it, against the
    /// TSA in stubs/tsa.py (127.0.0.1:8318).
    /// </summary>
    public class TimeStampTests
    {
        public const string Tsa = "http://127.0.0.1:8318/";
        public const string Relay = "http://127.0.0.1:8190/";
        const string Sha256 = "2.16.840.1.101.3.4.2.1";

        static TimeStamp Request(string policy, long nonce)
        {
            // Every request stamps the same digest of the bytes 1, 2, 3, so requests differ only
            // by policy and nonce.
            return new TimeStamp(Sha256, SHA256.Create().ComputeHash(new byte[] { 1, 2, 3 }), policy, nonce, true);
        }

        [Fact]
        public void GrantedTokenVerifiesAndReadsBackFromTheDocument()
        {
            // Clock ticks make the nonce differ from run to run, so the echo check below cannot
            // pass on a stale answer.
            long nonce = DateTime.Now.Ticks;
            TimeStamp timeStamp = Request(String.Empty, nonce);
            Assert.True(timeStamp.GetResponse(Tsa, null));
            Assert.True(timeStamp.VerifyResponse());
            Assert.Equal(PkiStatus.Granted, timeStamp.Response.status.status);
            Assert.Equal(nonce, timeStamp.Response.tstInfo.nonce);
            Assert.Equal(Pki.Certificate("tsa").Thumbprint, timeStamp.X509Tsa.Thumbprint);
            Assert.Equal(DateTimeKind.Utc, timeStamp.Response.tstInfo.genTime.Kind);
            // genTime must be UTC-kind and within one minute of the local clock either way, so the
            // TSA host and the test must agree on the time.
            Assert.InRange(timeStamp.Response.tstInfo.genTime, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));

            // as CreateSignature embeds Response.rawData and VerifySignatureTimeStamp reads it back
            SignatureTimeStampProperty written = new SignatureTimeStampProperty();
            // Only the raw response bytes go into the property; the TimeStamp built from them must
            // reproduce the status, time, imprint and TSA certificate that the asserts below
            // compare with the live response.
            written.AddEncapsulatedTimeStamp(new EncapsulatedTimeStamp(String.Empty, String.Empty, new TimeStamp(timeStamp.Response.rawData)));
            SignatureTimeStampProperty read = new SignatureTimeStampProperty();
            read.LoadXml(written.GetXml());
            TimeStamp token = ((EncapsulatedTimeStamp)read.EncapsulatedTimeStamps[0]).Value;
            Assert.Equal(PkiStatus.Granted, token.Response.status.status);
            Assert.Equal(timeStamp.Response.tstInfo.genTime, token.Response.tstInfo.genTime);
            Assert.Equal(Sha256, token.Response.tstInfo.messageImprint.pszObjId);
            Assert.Equal(timeStamp.Response.tstInfo.messageImprint.hashedMessage, token.Response.tstInfo.messageImprint.hashedMessage);
            Assert.Equal(timeStamp.X509Tsa.Thumbprint, token.X509Tsa.Thumbprint);

            // another time stamp added to a property read from the document
            EncapsulatedTimeStamp stamp = new EncapsulatedTimeStamp(String.Empty, String.Empty, token);
            read.AddEncapsulatedTimeStamp(stamp);
            // One child per stamp: the one loaded from XML plus the one just added, so adding
            // after LoadXml appends rather than replaces.
            Assert.Equal(2, read.GetXml().ChildNodes.Count);
            // The archive property is checked the same way, once built with both string arguments
            // and once with the parameterless constructor before LoadXml.
            ArchiveTimeStampProperty archive = new ArchiveTimeStampProperty("xades", "ds"), archived = new ArchiveTimeStampProperty();
            archive.AddEncapsulatedTimeStamp(stamp);
            archived.LoadXml(archive.GetXml());
            archived.AddEncapsulatedTimeStamp(stamp);
            Assert.Equal(2, archived.GetXml().ChildNodes.Count);
        }

        [Fact]
        public void TheCertificateOfATokenThatCarriesItsChainIsItsSigners()
        {
            X509Certificate2 signer = new X509Certificate2(Pki.Path("signer.pfx"), "test"), x509 = null;
            SignedCms cms = new SignedCms(new ContentInfo(new byte[] { 1, 2, 3 }));
            CmsSigner cmsSigner = new CmsSigner(signer);
            // The CA certificate travels in the CMS too, so Verify sees two certificates and must
            // return the one that signed, compared by thumbprint below.
            cmsSigner.Certificates.Add(Pki.Certificate("ca"));
            cms.ComputeSignature(cmsSigner, true);
            byte[] content = null;
            bool valid = false;
            Assert.True(Cryptography2.PKCS7.PKCS7.Verify(cms, ref content, ref x509, ref valid));
            Assert.Equal(signer.Thumbprint, x509.Thumbprint);
        }

        [Fact]
        public void RequestSignedWithTheAuthorizingCertificateIsGranted()
        {
            Pki.ImportSigner();
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            // The signer is looked up by thumbprint in the current user's personal store after the
            // import; indexing [0] throws if nothing was found.
            X509Certificate2 signer = store.Certificates.Find(X509FindType.FindByThumbprint, Pki.Certificate("signer").Thumbprint, false)[0];
            store.Close();

            TimeStamp timeStamp = Request(String.Empty, 1);
            // The cast throws if the private key is not an RSACryptoServiceProvider.
            Assert.True(timeStamp.SignRequest(signer, "1.3.14.3.2.26", (RSACryptoServiceProvider)signer.PrivateKey));
            Assert.True(timeStamp.GetResponse(Tsa, null));
            Assert.True(timeStamp.VerifyResponse());
            Assert.Equal(PkiStatus.Granted, timeStamp.Response.status.status);
        }

        [Fact]
        public void RefusalIsReadFromTheStatusAndAForeignImprintFailsVerification()
        {
            // a policy the TSA does not serve: a rejection, which VerifyResponse leaves to the status check
            TimeStamp refused = Request("1.2.3.9", 1);
            // GetResponse also returns true for a refusal: an answer with a rejection status does
            // not make it fail.
            Assert.True(refused.GetResponse(Tsa, null));
            Assert.True(refused.VerifyResponse());
            Assert.Equal(PkiStatus.Rejection, refused.Response.status.status);

            // the TSA stamps another hash than the one asked for
            TimeStamp timeStamp = Request(String.Empty, 1);
            // Flips the lowest bit of the fourteenth byte from the end of the encoded request
            // before the TSA receives it.
            RelayOnce(request => { request[request.Length - 14] ^= 1; return request; });
            Assert.True(timeStamp.GetResponse(Relay, null));
            Assert.Equal(PkiStatus.Granted, timeStamp.Response.status.status);
            // Granted status alone is not enough: VerifyResponse returns false for this token.
            Assert.False(timeStamp.VerifyResponse());

            // A URL that answers with a certificate file instead of a time stamp response makes
            // GetResponse return false rather than throw.
            Assert.False(Request(String.Empty, 1).GetResponse("http://127.0.0.1:8180/ca.crt", null));
        }

        /// <summary>
        /// Answers the next request on 127.0.0.1:8190 with the TSA's answer to the request as tamper changes it.
        /// </summary>
        internal static void RelayOnce(Func<byte[], byte[]> tamper)
        {
            // The callback is registered once and closes the listener after answering, so exactly
            // one request is relayed per call.
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(Relay);
            listener.Start();
            listener.BeginGetContext(result =>
            {
                // Runs on a pool thread after RelayOnce has returned; the whole request body is
                // buffered before tamper sees it.
                HttpListenerContext context = listener.EndGetContext(result);
                MemoryStream request = new MemoryStream();
                context.Request.InputStream.CopyTo(request);
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/timestamp-query";
                    byte[] reply = client.UploadData(Tsa, tamper(request.ToArray()));
                    // Setting the length before writing sends the reply with a Content-Length
                    // header instead of chunked encoding.
                    context.Response.ContentLength64 = reply.Length;
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                }
                context.Response.Close();
                listener.Close();
            }, null);
        }
    }
}
