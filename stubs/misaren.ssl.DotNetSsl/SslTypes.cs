// Stand-in for the vendor SSL library misaren.ssl.DotNetSsl, which cannot be had.
// Only the two types that WanMCommProxy holds in fields (the certificate and the private key
// read from an EKey) are given. Nothing reads them: the WanM stand-in runs plain TCP.
namespace misaren.ssl.DotNetSsl
{
    /// <summary>
    /// A certificate as the SSL library holds it.
    /// </summary>
    public class X509Certificate
    {
    }

    /// <summary>
    /// A private key as the SSL library holds it.
    /// </summary>
    public class EVP_PKEY
    {
    }
}
