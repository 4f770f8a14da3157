using System;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace Cryptography2.RFC3161
{
    /// <summary>PKIStatus of RFC 3161, in its order.</summary>
    public enum PkiStatus : byte
    {
        Granted,
        GrantedWithMods,
        Rejection,
        Waiting,
        RevocationWarning,
        RevocationNotification
    }

    public class TimeStamp
    {
        public class MessageImprint { public string pszObjId; public byte[] hashedMessage; }
        public class TSTInfo { public MessageImprint messageImprint; public DateTime genTime; public long nonce; }
        public class PKIStatusInfo { public PkiStatus status; }
        public class TimeStampResponse { public PKIStatusInfo status; public TSTInfo tstInfo; public SignedCms timeStampToken; public byte[] rawData; }

        public TimeStamp(SignedCms token) { throw new NotImplementedException(); }
        public TimeStamp(byte[] response) { throw new NotImplementedException(); }
        public TimeStamp(string hashOid, byte[] hash, string policy, long nonce, bool certReq) { throw new NotImplementedException(); }
        public static string SHAOidToXmlDSigSHAUrl(string oid) { throw new NotImplementedException(); }
        public X509Certificate2 X509Tsa { get { throw new NotImplementedException(); } }
        public TimeStampResponse Response { get { throw new NotImplementedException(); } }
        public bool SignRequest(X509Certificate2 certificate, string hashOid, RSACryptoServiceProvider provider) { throw new NotImplementedException(); }
        public bool GetResponse(string url, WebProxy proxy) { throw new NotImplementedException(); }
        public bool VerifyResponse() { throw new NotImplementedException(); }
    }
}
