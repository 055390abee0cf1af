using System;

namespace MISAREN.DBFFile
{

	/// <summary>
	/// Reports file and structure errors with a category. The text passed in is kept in ErrMessage
	/// and is not given to the base class, so Message does not carry it.
	/// </summary>
	public class DBFException:System.Exception
	{
		public enum EXCEPTIONTYPE  
		{
			/// <summary>
			/// OK is 0, the default for the enum, so an exception built without arguments reports
			/// OK and a null ErrMessage.
			/// </summary>
			OK		= 0,
			STRUCT_INVALID,
			FIELD_NOT_FIND,
			FIELDVALUE_INVALID,
			FILE_LOCKED,
			FILE_PERMISSION_ERROR,
			FILE_NOT_OPEN,
			IO_ERROR
		}

		protected string errmessage;
		protected EXCEPTIONTYPE type;
		
		public DBFException()
		{
		}

		public DBFException(EXCEPTIONTYPE type, string message)
		{
			this.type = type;
			this.errmessage = message;
		}
		
		public string ErrMessage{get{return this.errmessage;}}
		public EXCEPTIONTYPE Type{get{return this.type;}}
	}
}
