/*
 * Checks a DBF file against a structure string and returns the first problem it finds as an error
 * type plus a message. It opens the file with that structure and reads records one by one until
 * GetRecord returns null, calling the optional heartbeat delegate once per record. For each
 * record, every non-character field is checked: date fields must be blank or parse as yyyyMMdd,
 * and numeric fields must be blank or match a digit pattern with exactly the declared number of
 * decimals. If a field name is given, that field's value must also equal one of the allowed
 * strings. Any ISCPException stops the scan and becomes the return value, and the file is closed
 * in every case.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using MISAREN.DCOM.Entity;

namespace MISAREN.DCOM.DBFile
{
	/// <summary>
	/// CheckDBF 检查某个dbf文件和文件格式StructStr是否一致,也检查具体内容的数据合法性,
	/// 主要用在遵从集中交易系统规定的接口文件, 如果你需要检查非集中交易系统规定的
	/// 接口文件,可能需要修改这个类来满足自己的需求
	/// </summary>
	public class CheckDBF : DBF
    {
        public enum CHECKRES
        {
            OK,
            FIELD_NOT_FIND,
            VALUE_NOT_FIND,
            STRUCT_INVALID,
            DBF_EXCEPTION
        }

        /// <summary>
        /// Private, so instances exist only inside DoCheckWithRefreshHeartTime, which also closes
        /// them.
        /// </summary>
        private CheckDBF(string dbfpath)
            : base(dbfpath)
        {
        }

		/// <summary>
		/// 检查dbf文件是否符合集中交易系统数据接口规范 
		/// </summary>
		/// <param name="dbfpath">dbf文件完整路径</param>
		/// <param name="FieldBeCheck">某字段取值范围检查使用的域名字,如果不需要取值范围检查,该值为<code>null</code></param>
		/// <param name="ValueBeCheck">该字段对应的取值范围字符串数组</param>
		/// <param name="StructStr">格式定义字符串,格式见DBF中Open函数的描述</param>
		/// <param name="RetMessage">如果返回值不为EXCEPTIONTYPE.OK,该参数返回错误消息</param>
		public static ISCPException.EXCEPTIONTYPE DoCheck(string dbfpath , 
			string FieldBeCheck , 
			string[] ValueBeCheck , 
			string StructStr ,
			ref string RetMessage)
		{
			// Passes a null delegate, so no heartbeat call is made while records are checked.
			return DoCheckWithRefreshHeartTime(dbfpath, FieldBeCheck, ValueBeCheck, StructStr, ref RetMessage, null, null);
		}

		/// <summary>
		/// 同DoCheck，逐条检查记录时以用户名调用心跳委托，使IST终端在长时间检查中保持在线
		/// </summary>
		public static ISCPException.EXCEPTIONTYPE DoCheckWithRefreshHeartTime(string dbfpath , 
			string FieldBeCheck , 
			string[] ValueBeCheck , 
			string StructStr ,
			ref string RetMessage,
			DelegateRefreshHeartBeatTimeBy RefreshHeartBeatTimeBy,
			string UserName)
		{
			CheckDBF cdbf = new CheckDBF(dbfpath);
			ISCPException.EXCEPTIONTYPE ret = ISCPException.EXCEPTIONTYPE.OK;
			// Cleared first so that an OK result always comes back with an empty message.
			RetMessage = "";

			// An empty structure string returns OK before Open, so no record is read.
			if(StructStr =="")
				//不进行格式检查,认为ok
				return ret;

			try
			{
				// Only ISCPException is caught below; any other exception type reaches the caller,
				// after the finally block has closed the file.
				cdbf.Open(StructStr);

				//检查结构的正确性
				int i = 0;
				// The field list is read once and reused for every record.
				ArrayList FieldInfs = cdbf.GetFldInf();
				while(true)
				{
					// i is the zero-based record index; a null record marks the end of the file
					// and ends the loop.
					Record rec = cdbf.GetRecord(i);
					if(rec == null)
						break;
					if(RefreshHeartBeatTimeBy != null)
						RefreshHeartBeatTimeBy(UserName);

					//检查数据的合法性
					foreach(FieldInfo fld in FieldInfs)
					{
						// Character fields get no content check. Other values are decoded with
						// Encoding.Default and trimmed, so padding spaces do not count toward the
						// lengths tested below.
						if(fld.Type != Convert.ToByte('C'))//非文本文件,
						{
							string value = System.Text.Encoding.Default.GetString(rec.GetValue(fld.Name)).Trim();

							if(fld.Type == Convert.ToByte('D'))
							{
								// A blank date is allowed; otherwise the length must be exactly 8,
								// so a 7-character value fails here before any parsing.
								if(value.Length!=0 && value.Length !=8)
								{
									string s = string.Format("记录{0}中字段{1}的值{2}不合法，请使用<yyyymmdd>格式"          , (i+1) , fld.Name , value);
									throw new ISCPException(ISCPException.EXCEPTIONTYPE.FIELDVALUE_INVALID , s);
								}
								// This continue moves to the next field of the same record, not to
								// the next record.
								if(value.Length ==0)
									continue;
								try
								{
									// ParseExact also rejects 8 digits that form no real date,
									// such as a month part of 13; its exception becomes
									// FIELDVALUE_INVALID.
									System.DateTime dt = System.DateTime.ParseExact(value, "yyyyMMdd", null);
								}
								catch(Exception e)
								{
									string s = string.Format("记录{0}中字段{1}的值{2}不合法，请使用<yyyymmdd>格式"          , (i+1) , fld.Name , value);
									throw new ISCPException(ISCPException.EXCEPTIONTYPE.FIELDVALUE_INVALID , s);
								}
							}

							if(fld.Type == Convert.ToByte('N'))
							{
								// A blank numeric value is accepted.
								if(value.Length == 0)
									continue;

								//以下代码检查内容是否合法
								if(value.Length < fld.DecLen+1)
								{
									string s = string.Format("记录{0}中字段{1}的值{2}不合法，请注意小数点位数"          , (i+1) , fld.Name , value);
									throw new ISCPException(ISCPException.EXCEPTIONTYPE.FIELDVALUE_INVALID , s);
								}
								Regex r = new Regex("^ {"+value.Length +"}$");
								if(!r.IsMatch(value))
								{
									//然后检查剩余格式
									if(fld.DecLen>0)
									{
										// With DecLen 2, "-12.34" passes, while "12.3" and "12"
										// fail because exactly two decimals are required.
										Regex rr= new Regex("^ *-?[0-9]+\\.[0-9]{"+fld.DecLen+"}$");
										if(!rr.IsMatch(value))
										{
											string s = string.Format("记录{0}中字段{1}的值{2}不合法"          , (i+1) , fld.Name , value , fld.DecLen);
											throw new ISCPException(ISCPException.EXCEPTIONTYPE.FIELDVALUE_INVALID , s);
										}
									}
									else
									{
										// With DecLen 0, only an optional minus sign followed by
										// digits passes, so "12.0" fails.
										Regex rr= new Regex("^ *-?[0-9]+$");
										if(!rr.IsMatch(value))
										{
											string s = string.Format("记录{0}中字段{1}的值{2}不合法"          , (i+1) , fld.Name , value , fld.DecLen);
											throw new ISCPException(ISCPException.EXCEPTIONTYPE.FIELDVALUE_INVALID , s);
										}									
									}
								}
							}
						}
					}//foreach
					// i is advanced before the range check, so the message at the range check
					// shows the one-based record number.
					i ++;

					// When a field name is given, ValueBeCheck must not be null, because its
					// Length is read for every record.
					if(!string.IsNullOrEmpty(FieldBeCheck))
					{
						//找该字段
						if(rec.HasField(FieldBeCheck) == false)
						{
							string s = string.Format("字段{0}不存在，或者该字段的类型或长度不合法" , FieldBeCheck);
							
							//未找到
							throw new ISCPException(ISCPException.EXCEPTIONTYPE.FIELD_NOT_FIND , s);
						}

						//进行取值范围检查
						string value = ConvFunc.GetString(rec.GetValue(FieldBeCheck));
						bool bBreak =false;
						// Linear scan using exact string equality; the first match ends the scan.
						for(int j= 0 ; j < ValueBeCheck.Length ; j ++)
						{
							if(value == ValueBeCheck[j])
							{
								bBreak = true;
								break;
							}
						}

						if(bBreak == false)
						{
							string s = string.Format("记录{2}中字段'{1}'的值'{0}'不合法" , value , FieldBeCheck , i);
							//不合法
							throw new ISCPException(ISCPException.EXCEPTIONTYPE.FIELDVALUE_INVALID , s);
						}	
					}//if
				}//while
			}
			catch(ISCPException e)
			{
				// The first failure ends the whole check; later records are not examined.
				ret = e.Type;
				RetMessage = e.ErrMessage;
			}
			finally
			{
				cdbf.Close();
			}

			return ret;
		}
	}
}
