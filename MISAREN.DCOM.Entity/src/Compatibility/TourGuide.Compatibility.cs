/*
 * Two record-status enums share the numbers FILLED 0 through ERROR 7, so a cast from one to the
 * other keeps the same stage.
 */
namespace MISAREN.DCOM.Entity.Compatibility
{
    //暂存
    public enum FJYState
    {
        FILLED = 0,
	    CHECKED  = 1,
	    AUTHED  = 2,
	    SENT  = 3,
	    DONE  = 4,
	    CANCLED  = 5,
	    All = 6,
	    ERROR = 7
    }

    //批量回购日志 
    public enum GGTState
    {
        FILLED = 0,
        CHECKED = 1,
        AUTHED = 2,
        SENT = 3,
        DONE = 4,
        CANCLED = 5,
		All = 6,
		ERROR = 7
    }
}
