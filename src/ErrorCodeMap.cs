/*
 * Static list of ErrorCodes entries shared by every caller; it is null until assigned, and any
 * code may replace it.
 */
using System.Collections.Generic;
public class ErrorCodeMap
{

    private static List<ErrorCodes> _errCdMappings;

    public static List<ErrorCodes> ErrCdMappings
    {
        get { return ErrorCodeMap._errCdMappings; }
        set { ErrorCodeMap._errCdMappings = value; }
    }
}
