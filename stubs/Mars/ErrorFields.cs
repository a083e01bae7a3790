// Stand-in for the maker's framework (MarsFramework.ErrorFields): the status constants this plug-in uses.
namespace MarsFramework
{
    /// <summary>
    /// Each constant is "code|detail|status message"; the detail's {Name} placeholders are filled
    /// from the parameters the caller passes.
    /// </summary>
    public static class ErrorFields
    {
        public const string SUCCESS = "0|The request was processed.|Success";
        public const string NOT_IMPLEMENTED = "100|The provider does not implement this method.|Not Implemented";
        public const string PROCESS_FAILURE = "101|{ExternalServiceCallName} failed with {ErrorCode}: {ErrorDescription}|Process Failure";
        public const string TIMEOUT = "102|The provider did not answer in time.|Timeout";
        public const string SUBSYTEM_EXCEPTION = "104|The provider could not be reached.|Subsystem Exception";
        public const string INVALID_FACEVALUE = "105|The provider rejected the face value.|Invalid Face Value";
        public const string INVALID_TRANSACTIONID = "106|The transaction is unknown or already cancelled.|Invalid Transaction Id";
        public const string UNKNOWN_BRAND = "107|Brand {BrandName} is not configured.|Unknown Brand";
        public const string ORDER_REQUIRED = "108|At least one order is required.|Order Required";
        public const string ORDER_LINEITEM_REQUIRED = "109|Order {OrderIndex} has no line items.|Order Line Item Required";
        public const string MISSING_REQUIRED_FIELD = "110|{RequiredFieldName} is required.|Missing Required Field";
        public const string INVALID_DATA_TYPE = "111|{RequiredFieldName} has the wrong data type.|Invalid Data Type";
        public const string INVALID_EMAIL = "112|{RequiredFieldName} is not a valid email address.|Invalid Email";
        public const string INVALID_DATE = "113|{RequiredFieldName} must be later than today.|Invalid Date";
        public const string INVALID_DATE_FORMAT = "114|{RequiredFieldName} is not a date.|Invalid Date Format";
        public const string INVALID_NUMBER = "115|{RequiredFieldName} must be ten digits.|Invalid Number";
        public const string INVALID_REQUEST = "116|{RequiredFieldName} is not valid.|Invalid Request";
        public const string MIN_ORDERS = "117|{RequiredFieldName} must be at least {MinOrders}.|Minimum Orders";
        public const string MAX_ORDERS_EXCEEDED = "118|{RequiredFieldName} must be at most {MaxOrders}.|Maximum Orders Exceeded";
        public const string FIELD_TOO_LONG = "119|{RequiredFieldName} is longer than {MaximumLength} characters.|Field Too Long";
        public const string FIELD_TOO_SHORT = "120|{RequiredFieldName} is shorter than {MinimumLength} characters.|Field Too Short";
    }
}
