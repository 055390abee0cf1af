/*
 * RecordState and VoucherState reuse the 0 to 7 stage numbers of GGTState and FJYState;
 * voucherStateSearchChed equals All, 6, and a default VoucherState reads as FILLED.
 */
namespace MISAREN.DCOM.Entity
{
    public enum RecordState//记录的状态
    {
        FILLED = 0,
        CHECKED = 1,
        AUTHED = 2,
        SENT = 3,
        DONE = 4,
        CANCLED = 5,
        All = 6,
        ERROR = 7,

        Verifiable = FILLED,
        Verified = CHECKED,
        Authed = AUTHED
    }

    public enum VoucherState
    {
        FILLED = 0,
        CHECKED = 1,
        AUTHED = 2,
        SENT = 3,
        DONE = 4,
        CANCLED = 5,
        All = 6,
        ERROR = 7,

        voucherStateWaitForCheck = FILLED,
        voucherStateWaitForAuth = CHECKED,
        voucherStateWaitForSend = AUTHED,
        voucherStateSearchChed = All
    }
}
