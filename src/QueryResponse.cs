/*
 * Generic envelope that pairs a status and a list of T results with error text and an error code.
 */
using System;
using System.Collections.Generic;


public class QueryResponse<T>
{
    public string Status { get; set; }
    public List<T> Results { get; set; }
    public string Error { get; set; }
    public Int32 ErrorCode { get; set; }
}
