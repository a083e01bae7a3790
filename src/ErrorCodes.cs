/*
 * Each entry groups several TalbelorErrorCodes under one MarsStatusCode and MarsStatusMessage.
 */
using System;
using System.Collections.Generic;

public class ErrorCodes
{
    public List<String> TalbelorErrorCodes { get; set; }
    public String MarsStatusCode { get; set; }
    public String MarsStatusMessage { get; set; }
}
