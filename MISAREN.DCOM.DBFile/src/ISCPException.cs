/*
 * Carries an error category and a message text as a serializable exception. Both are stored under
 * fixed keys so they come back unchanged after deserializing.
 */
using System;
using System.Runtime.Serialization;

namespace MISAREN.DCOM.DBFile
{

	[Serializable]
	public class ISCPException:System.Exception
	{
		/// <summary>
		/// OK is 0 and the others count up to IO_ERROR at 7. Each alias below shares one of these
		/// values, so a switch cannot list both spellings, and ToString on such a value may print
		/// either name.
		/// </summary>
		public enum EXCEPTIONTYPE  
		{
			OK		= 0,
			STRUCT_INVALID,
			FIELD_NOT_FIND,
			FIELDVALUE_INVALID,
			FILE_LOCKED,
			FILE_PERMISSION_ERROR,
			FILE_NOT_OPEN,
			IO_ERROR,
			// The spellings that callers of CheckDBF use for the same results.
			FIELD_NOT_EXIST = FIELD_NOT_FIND,
			FIELD_CONTENT_INVALID = FIELDVALUE_INVALID,
			FIELD_STRUCT_INVALID = STRUCT_INVALID,
			FILE_IO_ERROR = IO_ERROR,
			FILE_OPEN_FAIL = FILE_NOT_OPEN
		}

		protected string errmessage;
		protected EXCEPTIONTYPE type;
		
		public ISCPException()
		{
		}

		/// <summary>
		/// The message is kept only in errmessage and is not passed to System.Exception, so read it
		/// through ErrMessage; Message keeps the default text.
		/// </summary>
		public ISCPException(EXCEPTIONTYPE type, string message)
		{
			this.type = type;
			this.errmessage = message;
		}
		
		// Thrown through .NET Remoting to the terminals, so the category and text travel with it.
		protected ISCPException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			this.type = (EXCEPTIONTYPE)info.GetInt32("type");
			this.errmessage = info.GetString("errmessage");
		}

		/// <summary>
		/// The deserializing constructor reads back the same "type" and "errmessage" keys, so
		/// renaming a key on one side breaks deserializing.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("type", (int)this.type);
			info.AddValue("errmessage", this.errmessage);
		}

		public string ErrMessage{get{return this.errmessage;}}
		public EXCEPTIONTYPE Type{get{return this.type;}}
	}
}
