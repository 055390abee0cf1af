/*
 * Picks a signing certificate, either from a file path or from two current-user certificate
 * stores, and checks that the current time falls within its validity window. It then extracts a
 * user name, a system code and an expiry date, using a rule that depends on the issuer's common
 * name. It also reports whether the signature algorithm matches CERT_ALG_SM3SM2. Results come back
 * as a CERT_OP_ERROR_TYPE plus out parameters. The chosen certificate is also kept in the static
 * cert field. WindowHandle is read as the owner of the selection dialog, and exceptions are shown
 * in a message box and mapped to OTHER_ERR.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace MISAREN.CA
{
    //用于认证的错误代号
    public enum CERT_OP_ERROR_TYPE
    {
        //操作成功
        OK,
        //未插入数字证书
        KEY_NOT_INSERTED,
        //不能识别的数字证书格式
        KEY_NOT_FORMAT,
        //无效的数字证书
        CERT_ERROR,
        //数字证书过期
        CERT_EXPIRATION,
        //数字证书过已到有效时间范围
        CERT_EXPIRATIONDATE_ERROR,
        //其他错误
        OTHER_ERR
    }
    //用于提取指定的数字证书
    public class EKey
    {
        /// <summary>
        /// Holds no instance state; every method and field used by the lookup is static.
        /// </summary>
        public EKey()
        {
        }

        //取得数字证书
        //参数： UserName:用户名
        //       ExpDate:到期日
        //       signCertPath:证书路径
        //       _thumbprintOfSelectedCert:选取证书指纹
        public static CERT_OP_ERROR_TYPE GetUserInfoFromKey(out string UserName, out string SystemCode, out DateTime ExpDate, out bool doublecert)
        {
            // An empty path makes the overload below search the stores instead of loading a file;
            // the thumbprint it reports is discarded here.
            string path = ""; string _thumbprintOfSelectedCert = "";
            return GetUserInfoFromKey(path, out UserName, out SystemCode, out ExpDate, out _thumbprintOfSelectedCert, out doublecert);
        }

        /// <summary>
        /// Steps run in order: locate the certificate, check the validity window, extract
        /// issuer-specific fields, test the algorithm. The first failing step returns its code; the
        /// thumbprint is filled once a certificate is found, the other outs only on success.
        /// </summary>
        public static CERT_OP_ERROR_TYPE GetUserInfoFromKey(string signCertPath, out string UserName, out string SystemCode,
              out DateTime ExpDate, out string _thumbprintOfSelectedCert, out bool doublecert)
        {
            try
            {
                //变量初始化
                UserName = "";
                SystemCode = "";
                // DateTime.MinValue is what callers see on every non-OK return.
                ExpDate = DateTime.MinValue;
                doublecert = false;
                _thumbprintOfSelectedCert = "";
                // String.Equals is false for a null path, so null falls through to File.Exists,
                // which returns false, giving KEY_NOT_INSERTED.
                if (string.Equals(signCertPath, String.Empty))
                {
                    //找证书
                    cert = FindX509Certificate2();
                }
                else if (System.IO.File.Exists(signCertPath))
                {
                    // Both branches overwrite the shared static cert field, even when the search
                    // yields null.
                    cert = new X509Certificate2(signCertPath);
                }
                else
                {
                    // A path that does not exist is reported the same way as no certificate
                    // present.
                    return CERT_OP_ERROR_TYPE.KEY_NOT_INSERTED;
                }

                if (cert == null)
                {
                    _thumbprintOfSelectedCert = "";
                    return CERT_OP_ERROR_TYPE.KEY_NOT_INSERTED;
                }
                else
                {
                    _thumbprintOfSelectedCert = cert.Thumbprint;
                }
                //检查数字证书的有效期
                if (DateTime.Now > cert.NotAfter)
                {
                    return CERT_OP_ERROR_TYPE.CERT_EXPIRATION;
                }
                // Expiry is tested first, so a certificate yields only one of the two date codes.
                if (DateTime.Now < cert.NotBefore)
                {
                    return CERT_OP_ERROR_TYPE.CERT_EXPIRATIONDATE_ERROR;
                }
                //取ca名
                string ca_name = cert.IssuerName.Name.Substring(cert.IssuerName.Name.IndexOf("CN=") + 3).Split(new char[] { ',' })[0];
                // ca_name is the text after the first "CN=" in the issuer up to the next comma,
                // e.g. "CN=Foo CA, O=Bar" gives "Foo CA"; without any "CN=", IndexOf gives -1 and
                // the text from the third character is used.
                if (ca_name == CA_ISSUERNAME_MISAREN)
                {
                    UserName = cert.SubjectName.Name;
                    // Takes the value after the last "CN=" up to a comma, and the next line drops
                    // everything from the first '@', e.g. "CN=alice@x, O=y" gives "alice".
                    UserName = UserName.Substring(UserName.LastIndexOf("CN=") + 3).Split(new char[] { ',' })[0];
                    UserName = UserName.Split(new char[] { '@' })[0];
                    SystemCode = GetSystemCodeOfCertificate(cert);
                    ExpDate = cert.NotAfter;
                }
                else if (ca_name == CA_ISSUERNAME_SZSE)
                {
                    // A missing extension makes the indexer return null, and the resulting
                    // exception is caught and reported as OTHER_ERR; otherwise the raw bytes are
                    // read as ASCII, skipping the first two characters.
                    X509Extension extension_userdesc = cert.Extensions[CA_EXTENSIONKEY_SZSE];
                    UserName = System.Text.Encoding.ASCII.GetString(extension_userdesc.RawData).Substring(2);
                    SystemCode = CA_SYSTEMCODE_SZSE;
                    ExpDate = cert.NotAfter;
                }
                else if (ca_name.Contains("Operation CA"))
                {
                    // Issuers matched by the substring "Operation CA" use the same CN parsing as
                    // above.
                    UserName = cert.SubjectName.Name;
                    UserName = UserName.Substring(UserName.LastIndexOf("CN=") + 3).Split(new char[] { ',' })[0];
                    // The '@' test decides only whether the suffix is stripped. The "IST" test
                    // runs afterwards on the stripped name, so "bob@IST" becomes "bob" and gets
                    // SC_DCOM.
                    if (UserName.Contains("@"))
                    {
                        UserName = UserName.Split(new char[] { '@' })[0];
                        if (UserName.Contains("IST"))
                        {
                            SystemCode = SC_IST;
                        }
                        else
                        {
                            SystemCode = SC_DCOM;
                        }
                        ExpDate = cert.NotAfter;
                    }
                    else
                    {
                        if (UserName.Contains("IST"))
                        {
                            SystemCode = SC_IST;
                        }
                        else
                        {
                            SystemCode = SC_DCOM;
                        }
                        ExpDate = cert.NotAfter;
                    }
                }
                else
                {
                    // Any other issuer is rejected, although the thumbprint out stays set.
                    return CERT_OP_ERROR_TYPE.CERT_ERROR;
                }

                //判断是否是双证书
                doublecert = SetCurrentDoubleCert(cert);

                return CERT_OP_ERROR_TYPE.OK;
            }
            catch (Exception ex)
            {
                // All outs are reset so a caller never sees partial values with OTHER_ERR.
                MessageBox.Show(ex.Message);
                UserName = "";
                SystemCode = "";
                ExpDate = DateTime.MinValue;
                doublecert = false;
                _thumbprintOfSelectedCert = "";
                return CERT_OP_ERROR_TYPE.OTHER_ERR;
            }
        }

        /// <summary>
        /// Returns true only when the signature algorithm OID equals CERT_ALG_SM3SM2; the SHA1RSA
        /// case and every other OID give false.
        /// </summary>
        static bool SetCurrentDoubleCert(X509Certificate2 cert)
        {
            bool doublecert = false;

            if (cert.SignatureAlgorithm.Value == CERT_ALG_SM3SM2) { doublecert = true; }
            else if (cert.SignatureAlgorithm.Value == CERT_ALG_SHA1RSA) { doublecert = false; }
            else { doublecert = false; }

            return doublecert;
        }

        //查找数字证书
        private static X509Certificate2 FindX509Certificate2()
        {
            // Declared outside the try so the finally block can close them.
            X509Store storeGM = null;
            X509Store storeZBOldCert = null;
            try
            {
                //打开国密证书存储区。
                storeGM = new X509Store("MY", StoreLocation.CurrentUser);
                // OpenExistingOnly throws if the store does not exist, so control goes to the
                // catch and null is returned.
                storeGM.Open(OpenFlags.OpenExistingOnly);


                //中办 证书存储区
                storeZBOldCert = new X509Store("ChinaClear", StoreLocation.CurrentUser);
                storeZBOldCert.Open(OpenFlags.MaxAllowed);
                // Candidates from both stores are pooled here; a certificate present in both is
                // added twice.
                X509Certificate2Collection col = new X509Certificate2Collection();
                //国密 证书选取
                if (storeGM.Certificates.Count > 0)
                {
                    foreach (X509Certificate2 cer in storeGM.Certificates)
                    {
                        // Certificates without a key usage extension are skipped entirely.
                        X509KeyUsageExtension KeyUsageExtension = cer.Extensions["2.5.29.15"] as X509KeyUsageExtension;
                        if (KeyUsageExtension != null)
                        {
                            // The mask keeps only the digital-signature bit, so other usage bits
                            // neither help nor hurt.
                            X509KeyUsageFlags KeyUsageFlags = KeyUsageExtension.KeyUsages & X509KeyUsageFlags.DigitalSignature;

                            if ((cer.HasPrivateKey) && (KeyUsageFlags == X509KeyUsageFlags.DigitalSignature))
                            {
                                col.Add(cer);
                            }
                        }
                    }
                }
                //中办 证书选取
                if (storeZBOldCert.Certificates.Count > 0)
                {
                    foreach (X509Certificate2 cer in storeZBOldCert.Certificates)
                    {
                        X509KeyUsageExtension KeyUsageExtension = cer.Extensions["2.5.29.15"] as X509KeyUsageExtension;
                        if (KeyUsageExtension != null)
                        {
                            X509KeyUsageFlags KeyUsageFlags = KeyUsageExtension.KeyUsages & X509KeyUsageFlags.DigitalSignature;

                            if ((cer.HasPrivateKey) && (KeyUsageFlags == X509KeyUsageFlags.DigitalSignature))
                            {
                                col.Add(cer);
                            }
                        }
                    }
                }

                // No candidate yields null, which the caller reports as KEY_NOT_INSERTED.
                if (col.Count <= 0)
                {
                    return null;
                }

                //如果只有一张证书，直接选取　
                if (col.Count == 1)
                {
                    // A single candidate is returned without showing the dialog.
                    return col[0];
                }

                // Single selection, so the dialog returns at most one certificate.
                X509Certificate2Collection stc = X509Certificate2UI.SelectFromCollection(col, "选择", "请选择需要的数字证书。", X509SelectionFlag.SingleSelection, EKey.WindowHandle);

                if (stc.Count > 0)
                {
                    return stc[0];
                }
                else
                {
                    // Cancelling the dialog also yields null and KEY_NOT_INSERTED.
                    return null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
            finally
            {
                // Runs on every exit, including the returns inside the try.
                storeGM.Close();
                storeZBOldCert.Close();
            }
        }

        /// <summary>
        /// 取得证书中的内容
        /// </summary>
        /// <param name="MyX509Certificate2">Ｘ５０９证书</param>
        /// <returns>证书中的内容</returns>
        private static string GetSystemCodeOfCertificate(X509Certificate2 MyX509Certificate2)
        {
            X509Extension MyX509Extension = MyX509Certificate2.Extensions[CA_EXTENSIONKEY_MISAREN];
            // Returns an empty system code when the extension is absent.
            if (MyX509Extension == null)
                return string.Empty;
            AsnEncodedData MyAsnEncodedData = new AsnEncodedData(MyX509Extension.Oid, MyX509Extension.RawData);
            // The formatted rendering loses its spaces and is upper-cased, e.g. "0a 1b" becomes
            // "0A1B".
            return MyAsnEncodedData.Format(false).Replace(" ", string.Empty).ToUpper();
        }

        #region properties
        //过滤CA类型
        public const string CA_SYSTEMCODE_SZSE = "04080000000000000032";
        /// <summary>
        /// Each issuer constant is compared for exact equality with ca_name.
        /// </summary>
        public const string CA_ISSUERNAME_MISAREN = "Shenzhen Securities Communication Root CA";
        public const string CA_ISSUERNAME_SZSE = "SSECA ROOT";
        /// <summary>
        /// These extension OIDs are read for their respective issuers in GetUserInfoFromKey.
        /// </summary>
        public const string CA_EXTENSIONKEY_MISAREN = "1.3.6.1.4.1.10459.3.1";
        public const string CA_EXTENSIONKEY_SZSE = "1.2.86.100.4.3.1";
        /// <summary>
        /// SC_DCOM and SC_IST are static fields rather than const, so their values can be
        /// reassigned at run time.
        /// </summary>
        public static string SC_DCOM = "04080000000000000008";
        public static string SC_IST = "04080000000000000016";
        /// <summary>
        /// Passed as the owner window of the selection dialog; it is zero until set.
        /// </summary>
        public static IntPtr WindowHandle;
        /// <summary>
        /// Shared by all callers and overwritten by every lookup that gets past the path check.
        /// </summary>
        public static X509Certificate2 cert;
        /// <summary>
        /// Compared against the signature algorithm OID in SetCurrentDoubleCert.
        /// </summary>
        public const string CERT_ALG_SM3SM2 = "1.2.156.10197.1.501";
        public const string CERT_ALG_SHA1RSA = "1.2.840.113549.1.1.5";
        #endregion
    }
}
