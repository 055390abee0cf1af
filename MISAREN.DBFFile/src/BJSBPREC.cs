/*
 * Holds one record of the BJSBPDBF layout as named string values and turns its BPWTRQ text into a
 * DateTime. The constructor registers the field names. Each property passes its own name as the
 * key to GetValueAsString or SetValue, so the key matches a name registered there.
 */
using System;

namespace MISAREN.DBFFile
{
	public class BJSBPREC:Record
	{
		/// <summary>
		/// Reads BPWTRQ as eight digits in year, month, day order: characters 0–3 give the year,
		/// 4–5 the month and 6–7 the day. Text shorter than eight characters makes Substring throw.
		/// Blank or non-digit text makes Convert.ToInt32 throw FormatException. A month or day out
		/// of range makes the DateTime constructor throw.
		/// </summary>
		public override DateTime GetTime()
		{
			return new DateTime(Convert.ToInt32(this.BPWTRQ.Substring(0,4)),Convert.ToInt32(this.BPWTRQ.Substring(4,2)),Convert.ToInt32(this.BPWTRQ.Substring(6,2)));
		}
		public BJSBPREC():base()
		{
			// These are the same fourteen names, in the same order, that BJSBPDBF declares. A
			// field added there needs a name here and a property below.
			this.AddField("BPZJJS");
			this.AddField("BPXWDM");
			this.AddField("BPZQDM");
			this.AddField("BPGDDM");
			this.AddField("BPGFXZ");
			this.AddField("BPWTGS");
			this.AddField("BPYWLB");
			this.AddField("BPDFXW");
			this.AddField("BPDFDM");
			this.AddField("BPDFXZ");
			this.AddField("BPWTXH");
			this.AddField("BPWTRQ");
			this.AddField("BPBYZD");
			this.AddField("BPBYBZ");
		}	
		public string BPZJJS
		{
			get
			{
				return this.GetValueAsString("BPZJJS");
			}
			set
			{
				this.SetValue("BPZJJS",value);
			}
		}
		public string BPXWDM
		{
			get
			{
				return this.GetValueAsString("BPXWDM");
			}
			set
			{
				this.SetValue("BPXWDM",value);
			}
		}
		public string BPZQDM
		{
			get
			{
				return this.GetValueAsString("BPZQDM");
			}
			set
			{
				this.SetValue("BPZQDM",value);
			}
		}
		public string BPGDDM
		{
			get
			{
				return this.GetValueAsString("BPGDDM");
			}
			set
			{
				this.SetValue("BPGDDM",value);
			}
		}
		public string BPGFXZ
		{
			get
			{
				return this.GetValueAsString("BPGFXZ");
			}
			set
			{
				this.SetValue("BPGFXZ",value);
			}
		}
		public string BPWTGS
		{
			get
			{
				return this.GetValueAsString("BPWTGS");
			}
			set
			{
				this.SetValue("BPWTGS",value);
			}
		}
		public string BPYWLB
		{
			get
			{
				return this.GetValueAsString("BPYWLB");
			}
			set
			{
				this.SetValue("BPYWLB",value);
			}
		}
		public string BPDFXW
		{
			get
			{
				return this.GetValueAsString("BPDFXW");
			}
			set
			{
				this.SetValue("BPDFXW",value);
			}
		}
		public string BPDFDM
		{
			get
			{
				return this.GetValueAsString("BPDFDM");
			}
			set
			{
				this.SetValue("BPDFDM",value);
			}
		}
		public string BPDFXZ
		{
			get
			{
				return this.GetValueAsString("BPDFXZ");
			}
			set
			{
				this.SetValue("BPDFXZ",value);
			}
		}
		public string BPWTXH
		{
			get
			{
				return this.GetValueAsString("BPWTXH");
			}
			set
			{
				this.SetValue("BPWTXH",value);
			}
		}
		public string BPWTRQ
		{
			get
			{
				return this.GetValueAsString("BPWTRQ");
			}
			set
			{
				this.SetValue("BPWTRQ",value);
			}
		}
		public string BPBYZD
		{
			get
			{
				return this.GetValueAsString("BPBYZD");
			}
			set
			{
				this.SetValue("BPBYZD",value);
			}
		}
		public string BPBYBZ
		{
			get
			{
				return this.GetValueAsString("BPBYBZ");
			}
			set
			{
				this.SetValue("BPBYBZ",value);
			}
		}
	}

}
