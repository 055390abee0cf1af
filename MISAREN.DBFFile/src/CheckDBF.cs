/*
 * Checks a DBF file record by record and reports the first failure as an exception type plus a
 * message, instead of letting the exception escape. DoCheck creates a private CheckDBF for the
 * path and opens it against the structure string. It then reads records by index until GetRecord
 * returns null. For each record it checks the format of every date and numeric field. If a field
 * name is given, it also checks that the field exists and holds one of the allowed values. A
 * DBFException raised during the scan becomes the return value and RetMessage, and the file is
 * closed in the finally block.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace MISAREN.DBFFile
{
    public class CheckDBF : DBF
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public enum CHECKRES
        {
            /// <summary>
            /// 成功
            /// </summary>
            OK = 0,

            /// <summary>
            /// 指定字段并不存在（或者类型长度不合法）
            /// </summary>
            FIELD_NOT_FIND = 1,

            /// <summary>
            /// 字段存在，但是并不含有指定的取值
            /// </summary>
            VALUE_NOT_FIND = 2,

            /// <summary>
            /// 文件结构与约定的结构不一致
            /// </summary>
            STRUCT_INVALID = 3,

            /// <summary>
            /// DBF文件出现异常
            /// </summary>
            DBF_EXCEPTION = 4
        }

        /// <summary>
        /// Private, so outside code reaches this class only through the static DoCheck.
        /// </summary>
        private CheckDBF(string dbfpath)
            : base(dbfpath)
        {
        }

        /// <summary>
        /// Call static function DoCheck to ensure that all records contained the DBF file meets following standard: 
        /// 1. date and numeric fields of all records hold valid values; 
        /// 2. all records must contained specified field; 
        /// 3. the value of the field of all records must be one of the given values
        /// </summary>
        /// <param name="dbfpath">path of DBF to be checked</param>
        /// <param name="FieldBeCheck">checked out field in DBF(ignore empty string)</param>
        /// <param name="ValueBeCheck">allowed values of the field(ignore when FieldBeCheck is empty)</param>
        /// <param name="StructStr">Structure string of DBF to be checked(no check on empty string)</param>
        /// <param name="RetMessage">error message of the failed check</param>
        /// <returns>the exception type of the failed check, or OK</returns>
        public static DBFException.EXCEPTIONTYPE DoCheck(string dbfpath, string FieldBeCheck, string[] ValueBeCheck, string StructStr, ref string RetMessage)
        {
            CheckDBF a = new CheckDBF(dbfpath);
            DBFException.EXCEPTIONTYPE cc = DBFException.EXCEPTIONTYPE.OK;
            RetMessage = "";

            // An empty structure string ends the check at once with OK and an empty message,
            // before Open is ever called.
            if (StructStr == "") return cc;

            try
            {
                a.Open(StructStr);

                // Zero-based record index passed to GetRecord; the messages below show it plus
                // one.
                int recno = 0;

                ArrayList arrFldInf = a.GetFldInf();

                while (true)
                {
                    // A null record marks the end of the file and is the only normal way out of
                    // the loop.
                    Record pRec = a.GetRecord(recno);
                    if (pRec == null) break;

                    //判断表结构是否合法
                    foreach (DBFFile.FieldInfo tt in arrFldInf)
                    {
                        // Character fields are accepted as they are; only D and N types are
                        // checked, and any other type falls through with no check.
                        if (tt.Type == Convert.ToByte('C'))
                        {
                        }
                        else if (tt.Type == Convert.ToByte('D'))
                        {
                            string val = Encoding.Default.GetString(pRec.GetValue(tt.Name)).Trim();
                            // After trimming, a date must be blank or exactly eight characters, so
                            // a seven-character value fails here before any parsing.
                            if (val.Length != 0 && val.Length != 8)
                            {
                                string tmp = string.Format("记录{0}中字段{1}的值{2}不合法，请使用<yyyymmdd>格式", recno + 1, tt.Name, val);
                                throw new DBFException(DBFException.EXCEPTIONTYPE.FIELDVALUE_INVALID, tmp);
                            }
                            // A blank date is allowed; continue moves on to the next field of the
                            // same record, not to the next record.
                            if (val.Length == 0) continue;
                            try
                            {
                                // An eight-character value must also be a real calendar date in
                                // yyyyMMdd layout; a month of 13, for example, makes ParseExact
                                // throw, and that is reported with the same message.
                                DateTime.ParseExact(val, "yyyyMMdd", null);
                            }
                            catch (Exception)
                            {
                                string tmp = string.Format("记录{0}中字段{1}的值{2}不合法，请使用<yyyymmdd>格式", recno + 1, tt.Name, val);
                                throw new DBFException(DBFException.EXCEPTIONTYPE.FIELDVALUE_INVALID, tmp);
                            }
                        }
                        else if (tt.Type == Convert.ToByte('N'))
                        {
                            string val = Encoding.Default.GetString(pRec.GetValue(tt.Name)).Trim();
                            if (val.Length == 0) continue;
                            // The trimmed value must be at least DecLen + 1 characters long; with
                            // DecLen 2, a one-character value such as "5" is rejected here.
                            if (val.Length < (tt.DecLen + 1))
                            {
                                string tmp = string.Format("记录{0}中字段{1}的值{2}不合法，请注意小数点位数", recno + 1, tt.Name, val);
                                throw new DBFException(DBFException.EXCEPTIONTYPE.FIELDVALUE_INVALID, tmp);
                            }

                            //判断是否全为空格
                            Regex r1 = new Regex("^ {" + val.Length.ToString() + "}$");
                            if (r1.IsMatch(val))
                            {
                                continue;
                            }

                            if (tt.DecLen > 0)
                            {
                                // Requires digits, a point and exactly DecLen decimals, with an
                                // optional leading minus; with DecLen 2, "-12.50" passes while
                                // "12.5" and "12" fail.
                                Regex r = new Regex(@"^ *-?[0-9]+\.[0-9]{" + tt.DecLen + "}$");
                                if (!r.IsMatch(val))
                                {
                                    string tmp = string.Format("记录{0}中字段{1}的值{2}不合法", recno + 1, tt.Name, val, tt.DecLen);
                                    throw new DBFException(DBFException.EXCEPTIONTYPE.FIELDVALUE_INVALID, tmp);
                                }
                            }
                            else
                            {
                                // With no decimals allowed, only an optionally signed run of
                                // digits passes: "-7" passes and "7.0" fails.
                                Regex r = new Regex(@"^ *-?[0-9]+$");
                                if (!r.IsMatch(val))
                                {
                                    string tmp = string.Format("记录{0}中字段{1}的值{2}不合法", recno + 1, tt.Name, val, 0);
                                    throw new DBFException(DBFException.EXCEPTIONTYPE.FIELDVALUE_INVALID, tmp);
                                }
                            }
                        }
                    }

                    // The counter is advanced before the value check, so the record number in the
                    // message below is one-based like the format messages above.
                    recno++;

                    // An empty field name turns this check off; otherwise ValueBeCheck must be a
                    // non-null array, since its Length is read for every record.
                    if (FieldBeCheck != "")
                    {
                        if (!pRec.HasField(FieldBeCheck))
                        {
                            string msg = string.Format("字段{0}不存在，或者该字段的类型或长度不合法", FieldBeCheck);
                            throw new DBFException(DBFException.EXCEPTIONTYPE.FIELD_NOT_FIND, msg);
                        }

                        // The converted string is compared with == against each allowed value:
                        // exact and case-sensitive, with no trimming done here.
                        string str = ConvFunc.GetString(pRec.GetValue(FieldBeCheck));

                        bool b = false;
                        for (int i = 0; i < ValueBeCheck.Length; i++)
                        {
                            if (str == ValueBeCheck[i])
                            {
                                b = true;
                                break;
                            }
                        }

                        if (!b)
                        {
                            string msg = string.Format("记录{2}中字段'{1}'的值'{0}'不合法", str, FieldBeCheck, recno);
                            throw new DBFException(DBFException.EXCEPTIONTYPE.FIELDVALUE_INVALID, msg);
                        }
                    }
                }
            }
            catch (DBFException ex)
            {
                // Only DBFException is turned into a result; any other exception propagates after
                // the finally block has closed the file.
                cc = ex.Type;
                RetMessage = ex.ErrMessage;
            }
            finally
            {
                a.Close();
            }

            return cc;
        }
    }
}
