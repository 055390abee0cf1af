/*
 * Wraps one row of the KB account table as a serializable record. The constructor registers the 35
 * field names in the same order SJSKBDBF declares its columns. Each property reads its field as a
 * string by name and writes it with SetValue, so every literal must match a registered name.
 * GetTime turns the KBHBRQ text into a DateTime.
 */
using System;
using MISAREN.DBFFile;

namespace MISAREN.DBFFile
{
	#region SJSKBREC（上交上市）
	/// <summary>
	/// 上交上市开户类
	/// </summary>
	[System.Serializable]
	public class SJSKBREC:Record
	{
		#region 构造函数
		public SJSKBREC():base()
		{
			// Names and order mirror the SJSKBDBF column list. When a column changes, keep that
			// list, these calls and the property literals in step.
			AddField("KBKHDH");
			AddField("KBGDDM");
			AddField("KBYWDH");
			AddField("KBGDXM");
			AddField("KBSFZH");
			AddField("KBSFJZ");
			AddField("KBZJLB");
			AddField("KBZZDM");
			AddField("KBZZJZ");
			AddField("KBZHLB");
			AddField("KBGDLB");
			AddField("KBGDXB");
			AddField("KBCSRQ");
			AddField("KBXLDM");
			AddField("KBZYXZ");
			AddField("KBGYSX");
			AddField("KBSSSX");
			AddField("KBZBSX");
			AddField("KBJGLB");
			AddField("KBDBXM");
			AddField("KBDBSF");
			AddField("KBTXDZ");
			AddField("KBYZBM");
			AddField("KBGJDM");
			AddField("KBYDDH");
			AddField("KBDHHM");
			AddField("KBCZHM");
			AddField("KBDZYX");
			AddField("KBBZNR");
			AddField("KBPZSM");
			AddField("KBZYDH");
			AddField("KBYWRQ");
			AddField("KBHBRQ");
			AddField("KBWTXH");
			AddField("KBBYBZ");
		}
		#endregion
		#region 属性
		/// <summary>
		/// 受理日期
		/// </summary>
		public string KBYWRQ
		{
			get 
			{ 
				// Returned as text, although SJSKBDBF declares this column with ConvFunc.DATE.
				return GetValueAsString("KBYWRQ"); 
			}
			set 
			{
				SetValue("KBYWRQ",value);
			}
		}
		/// <summary>
		/// 屏幕书面
		/// </summary>
		public string KBPZSM
		{
			get 
			{ 
				return GetValueAsString("KBPZSM"); 
			}
			set 
			{
				SetValue("KBPZSM",value);
			}
		}
		/// <summary>
		/// 备注内容
		/// </summary>
		public string KBBZNR
		{
			get 
			{ 
				// Backed by a 60-character column in SJSKBDBF; this property does no length check
				// of its own.
				return GetValueAsString("KBBZNR"); 
			}
			set 
			{
				SetValue("KBBZNR",value);
			}
		}
		/// <summary>
		/// 电子邮箱
		/// </summary>
		public string KBDZYX
		{
			get 
			{ 
				// Backed by a 40-character column at position 492 in SJSKBDBF.
				return GetValueAsString("KBDZYX"); 
			}
			set 
			{
				SetValue("KBDZYX",value);
			}
		}
		/// <summary>
		/// 移动电话
		/// </summary>
		public string KBYDDH
		{
			get 
			{ 
				return GetValueAsString("KBYDDH"); 
			}
			set 
			{
				SetValue("KBYDDH",value);
			}
		}
		/// <summary>
		/// 通信地址
		/// </summary>
		public string KBTXDZ
		{
			get 
			{ 
				// Backed by a 108-character column, the second widest in the layout after KBGDXM.
				return GetValueAsString("KBTXDZ"); 
			}
			set 
			{
				SetValue("KBTXDZ",value);
			}
		}
		/// <summary>
		/// 代表省份
		/// </summary>
		public string KBDBSF
		{
			get 
			{ 
				return GetValueAsString("KBDBSF"); 
			}
			set 
			{
				SetValue("KBDBSF",value);
			}
		}
		/// <summary>
		/// 代表姓名
		/// </summary>
		public string KBDBXM
		{
			get 
			{ 
				return GetValueAsString("KBDBXM"); 
			}
			set 
			{
				SetValue("KBDBXM",value);
			}
		}
		/// <summary>
		/// 机构类别
		/// </summary>
		public string KBJGLB
		{
			get 
			{ 
				return GetValueAsString("KBJGLB"); 
			}
			set 
			{
				SetValue("KBJGLB",value);
			}
		}
		/// <summary>
		/// 主板属性
		/// </summary>
		public string KBZBSX
		{
			get 
			{ 
				return GetValueAsString("KBZBSX"); 
			}
			set 
			{
				SetValue("KBZBSX",value);
			}
		}
		/// <summary>
		/// 所属市属
		/// </summary>
		public string KBSSSX
		{
			get 
			{ 
				return GetValueAsString("KBSSSX"); 
			}
			set 
			{
				SetValue("KBSSSX",value);
			}
		}
		/// <summary>
		/// 国有属性
		/// </summary>
		public string KBGYSX
		{
			get 
			{ 
				return GetValueAsString("KBGYSX"); 
			}
			set 
			{
				SetValue("KBGYSX",value);
			}
		}
		/// <summary>
		/// 职业性质
		/// </summary>
		public string KBZYXZ
		{
			get 
			{ 
				return GetValueAsString("KBZYXZ"); 
			}
			set 
			{
				SetValue("KBZYXZ",value);
			}
		}
		/// <summary>
		/// 学历代码
		/// </summary>
		public string KBXLDM
		{
			get 
			{ 
				return GetValueAsString("KBXLDM"); 
			}
			set 
			{
				SetValue("KBXLDM",value);
			}
		}
		/// <summary>
		/// 出生日期
		/// </summary>
		public string KBCSRQ
		{
			get 
			{ 
				// Declared as an 8-wide CHAR column in SJSKBDBF, unlike KBYWRQ and KBHBRQ, which
				// are declared DATE.
				return GetValueAsString("KBCSRQ"); 
			}
			set 
			{
				SetValue("KBCSRQ",value);
			}
		}
		/// <summary>
		/// 股东性别
		/// </summary>
		public string KBGDXB
		{
			get 
			{ 
				return GetValueAsString("KBGDXB"); 
			}
			set 
			{
				SetValue("KBGDXB",value);
			}
		}
		/// <summary>
		/// 股东类别
		/// </summary>
		public string KBGDLB
		{
			get 
			{ 
				return GetValueAsString("KBGDLB"); 
			}
			set 
			{
				SetValue("KBGDLB",value);
			}
		}
		/// <summary>
		/// 证后类别
		/// </summary>
		public string KBZHLB
		{
			get 
			{ 
				return GetValueAsString("KBZHLB"); 
			}
			set 
			{
				SetValue("KBZHLB",value);
			}
		}
		/// <summary>
		/// 证件给出机关
		/// </summary>
		public string KBZZJZ
		{
			get 
			{ 
				return GetValueAsString("KBZZJZ"); 
			}
			set 
			{
				SetValue("KBZZJZ",value);
			}
		}
		/// <summary>
		/// 证件号码
		/// </summary>
		public string KBZZDM
		{
			get 
			{ 
				return GetValueAsString("KBZZDM"); 
			}
			set 
			{
				SetValue("KBZZDM",value);
			}
		}
		/// <summary>
		/// B股户籍
		/// </summary>
		public string KBSFJZ
		{
			get 
			{ 
				return GetValueAsString("KBSFJZ"); 
			}
			set 
			{
				SetValue("KBSFJZ",value);
			}
		}
		/// <summary>
		/// --空(未发送)
		/// </summary>
        public string KBKHDH
		{
			get 
			{ 
				// First column of the layout: 6 characters wide at position 1.
				return GetValueAsString("KBKHDH"); 
			}
			set 
			{
				SetValue("KBKHDH",value);
			}
		}
		/// <summary>
		/// 股东代码
		/// </summary>
		public string KBGDDM
		{
			get 
			{ 
				return GetValueAsString("KBGDDM"); 
			}
			set 
			{
				SetValue("KBGDDM",value);
			}
		}
		/// <summary>
		/// 股东名称
		/// </summary>
		public string KBGDXM
		{
			get 
			{ 
				// Widest column in the layout: 120 characters at position 19.
				return GetValueAsString("KBGDXM"); 
			}
			set 
			{
				SetValue("KBGDXM",value);
			}
		}
		/// <summary>
		/// 身份证号
		/// </summary>
		public string KBSFZH
		{
			get 
			{ 
				return GetValueAsString("KBSFZH"); 
			}
			set 
			{
				SetValue("KBSFZH",value);
			}
		}
		/// <summary>
		/// 业务代号
		/// </summary>
		public string KBYWDH
		{
			get 
			{ 
				return GetValueAsString("KBYWDH"); 
			}
			set 
			{
				SetValue("KBYWDH",value);
			}
		}
		/// <summary>
		/// 邮政编码
		/// </summary>
		public string KBYZBM
		{
			get 
			{ 
				return GetValueAsString("KBYZBM"); 
			}
			set 
			{
				SetValue("KBYZBM",value);
			}
		}
		/// <summary>
		/// 国籍代码
		/// </summary>
		public string KBGJDM
		{
			get 
			{ 
				return GetValueAsString("KBGJDM"); 
			}
			set 
			{
				SetValue("KBGJDM",value);
			}
		}
		/// <summary>
		/// 单位电话
		/// </summary>
		public string KBDHHM
		{
			get 
			{ 
				return GetValueAsString("KBDHHM"); 
			}
			set 
			{
				SetValue("KBDHHM",value);
			}
		}
		/// <summary>
		/// 传真号码
		/// </summary>
		public string KBCZHM
		{
			get 
			{ 
				return GetValueAsString("KBCZHM"); 
			}
			set 
			{
				SetValue("KBCZHM",value);
			}
		}
		/// <summary>
		/// 证件类别
		/// </summary>
		public string KBZJLB
		{
			get 
			{ 
				return GetValueAsString("KBZJLB"); 
			}
			set 
			{
				SetValue("KBZJLB",value);
			}
		}
		/// <summary>
		/// 职业代号
		/// </summary>
		public string KBZYDH
		{
			get 
			{ 
				return GetValueAsString("KBZYDH"); 
			}
			set 
			{
				SetValue("KBZYDH",value);
			}
		}
		/// <summary>
		/// 回报日期
		/// </summary>
		public string KBHBRQ
		{
			get 
			{ 
				// GetTime parses this value, so it must hold eight digits, year then month then
				// day, for GetTime to succeed.
				return GetValueAsString("KBHBRQ"); 
			}
			set 
			{
				SetValue("KBHBRQ",value);
			}
		}
		/// <summary>
		/// 委托序号
		/// </summary>
		public string KBWTXH
		{
			get 
			{ 
				// SJSKBDBF.GetMaxStreamNo trims this value only for its blank check, then parses
				// characters 1 to 7 of the untrimmed text.
				return GetValueAsString("KBWTXH"); 
			}
			set 
			{
				SetValue("KBWTXH",value);
			}
		}
		/// <summary>
		/// 备用标志
		/// </summary>
		public string KBBYBZ
		{
			get 
			{ 
				// Last column of the layout: one character at position 620.
				return GetValueAsString("KBBYBZ"); 
			}
			set 
			{
				SetValue("KBBYBZ",value);
			}
		}
		#endregion

		#region 方法
		public override DateTime GetTime()
		{
			// Slices KBHBRQ into four year digits, two month digits and two day digits. A value
			// shorter than eight characters, with non-digits, or with an impossible month or day
			// throws instead of giving a default date.
			return (new DateTime(Convert.ToInt32(KBHBRQ.Substring(0,4)), 
				Convert.ToInt32(KBHBRQ.Substring(4,2)),
				Convert.ToInt32(KBHBRQ.Substring(6,2))));
		}
		#endregion	
	}
	#endregion
}
