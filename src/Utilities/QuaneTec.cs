/*
 * Fetches one account's details by calling RTGS on a Service1 client with the configured
 * credentials, then maps the returned DataSet into a GetAccResponse. Account fields come by column
 * position from the first ACCTINFO row, and the signature image from the first SIGNATURE row. A
 * missing table, row or DBNull value leaves that field as "N/A", or the image as null. Any
 * exception yields a failure response carrying only the exception message.
 */
namespace RtgsWeb.Utilities
{
    using System;
    using System.Data;
    using Core.DAL.Entities.QuaneTec;

    public class QuaneTec
    {
        public static GetAccResponse GetInfo(string accNo)
        {
            try
            {
                using (WebReferenceNew.Service1 ws = new WebReferenceNew.Service1())
                {
                    DataSet dataSet = ws.RTGS(Settings.B_UserName, Settings.B_Password, accNo);

                    var name = "N/A";
                    var balance = "N/A";
                    var opMode = "N/A";
                    var status = "N/A";
                    var mobile = "N/A";

                    if (dataSet.Tables["ACCTINFO"] != null)
                    {
                        var rows = dataSet.Tables["ACCTINFO"].Rows;
                        if (rows.Count > 0)
                        {
                            // Columns are read by position: 0 name, 1 balance, 2 operating mode, 4
                            // status, 5 mobile; column 3 is skipped. A row with fewer than six
                            // columns throws and ends in the failure response below.
                            if (rows[0][0] != DBNull.Value) name = rows[0][0].ToString();
                            if (rows[0][1] != DBNull.Value) balance = rows[0][1].ToString();
                            if (rows[0][2] != DBNull.Value) opMode = rows[0][2].ToString();
                            if (rows[0][4] != DBNull.Value) status = rows[0][4].ToString();
                            if (rows[0][5] != DBNull.Value) mobile = rows[0][5].ToString();
                        }
                    }

                    byte[] image = null;
                    if (dataSet.Tables["SIGNATURE"] != null)
                    {
                        var imageRows = dataSet.Tables["SIGNATURE"].Rows;
                        if (imageRows.Count > 0 && imageRows[0][2] != DBNull.Value)
                            image = (byte[])imageRows[0][2];
                    }

                    // Success depends on the balance alone. A row with a name but a DBNull balance
                    // still reports Success false, ErrorCode "1" and "Account not found", with the
                    // name filled in.
                    return new GetAccResponse
                    {
                        AccNo = accNo,
                        Name = name,
                        Balance = balance,
                        Success = !balance.Equals("N/A"),
                        ErrorCode = balance.Equals("N/A") ? "1" : "0",
                        ErrorMessage = balance.Equals("N/A") ? "Account not found" : "",
                        Image = image,
                        OpMode = opMode,
                        Status = status,
                        Mobile = mobile
                    };
                }
            }
            catch (Exception ex)
            {
                // AccNo and the account fields are not set on this response.
                return new GetAccResponse()
                {
                    Success = false,
                    ErrorCode = "1",
                    ErrorMessage = ex.Message
                };
            }
        }
    }
}
