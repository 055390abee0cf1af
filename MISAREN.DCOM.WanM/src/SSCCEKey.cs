using System.Windows.Forms;
using misaren.ssl.DotNetSsl;

namespace MISAREN.DCOM.WanM
{
    /// <summary>
    /// Reads the signing certificate and its private key (and, for a double certificate, the
    /// encryption certificate) from the USB EKey, for the SSL settings of the connection to ISCP.
    /// This build has no EKey device interface, so no key is ever present: the outs stay null and
    /// the answer is FAIL, which WanMCommProxy passes on as the result of the connection.
    /// </summary>
    public class SSCCEKey
    {
        public static CONNECTION_RESULT GetValidCertKeyFromEkeyGM(out X509Certificate _signCert, out EVP_PKEY _privateKey, out X509Certificate _encCert, string _thumbprint, bool _doubleCert, Form _owner)
        {
            _encCert = null;
            return GetValidCertKeyFromEkey(out _signCert, out _privateKey, _thumbprint, _owner);
        }

        public static CONNECTION_RESULT GetValidCertKeyFromEkey(out X509Certificate _signCert, out EVP_PKEY _privateKey, string _thumbprint, Form _owner)
        {
            _signCert = null;
            _privateKey = null;
            WanMCommProxy.GetInstance().Logger.PublishMsg(MISAREN.Log.LogLevel.ERROR, true, "未检测到EKey，无法读取数字指纹为[" + _thumbprint + "]的证书");
            return CONNECTION_RESULT.FAIL;
        }
    }
}
