/*
 * Returns, as JSON, the transactions of one account between two dates. Page_Load runs
 * ParseRequest, which checks fields, parses both dates and verifies the API credentials. It then
 * runs SearchTransaction, which gathers outward and return items from the outward repository and
 * inward and Dd items from the inward repository, adds bank names, and passes the list to
 * SendResponse. Any exception becomes an error response with its message, and both repositories
 * share one DB instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Core.DAL.Entities;
using Core.DAL.Repo;
using Core.Utilities;
using Newtonsoft.Json;
using RtgsWeb.Utilities;

namespace RtgsWeb.Api
{
    public partial class TxByAcc : Page
    {
        private readonly OutwardTransRepo outRepo =
            new OutwardTransRepo();
        private readonly LogRepository logRepo;
        private readonly InwardTransRepo inRepo;

        protected TxByAcc ()
        {
            // inRepo and logRepo get outRepo's DB reference, so every query on this page uses the
            // same database object.
            logRepo = new LogRepository {DB = outRepo.DB};
            inRepo = new InwardTransRepo {DB = outRepo.DB};
        }


        protected void Page_Load (object sender, EventArgs e)
        {
            try
            {
                var reqData = ParseRequest(Request);
                ValidateData(reqData);
                var txs = SearchTransaction(reqData);
                SendResponse(new TxByAccResp
                {
                    ErrorCode = (int)ApiSuccessCode.Success,
                    ErrorMessage = "OK",
                    Transactions = txs
                });
            }
            catch (Exception ex)
            {
                // The error response fills only ErrorCode and ErrorMessage and leaves Transactions
                // unset.
                SendResponse(new TxByAccResp
                {
                    ErrorCode = (int)ApiSuccessCode.Error,
                    ErrorMessage = ex.Message
                });
            }
        }

        /// <summary>
        /// Concatenates four queries in a fixed order (outward, return, inward, then Dd) with no
        /// sorting, so results are grouped by type rather than by date. For the outward and return
        /// items the counterparty fields come from the receiver. For the inward and Dd items they
        /// come from the sender. Each entry's Type keeps the raw ItemType so callers can tell the
        /// groups apart.
        /// </summary>
        private List<TxData> SearchTransaction (TxByAccReqData input)
        {
            List<TxData> txs = outRepo.GetOutwardItemsByAccAndDate(
                    (int)ItemType.Outward,
                    input.DateFrom,
                    input.DateTo,
                    input.Account).Select(a=>
              new TxData
              {
                  Amount = a.Amount,
                  Currency = a.Currency,
                  Type = a.ItemType,
                  BankCode = a.OtherBankCode,
                  RecvSendAcc = a.ReceiverAccount,
                  RecvSendName = a.ReceiverName,
                  Date = a.SettlementDate
              }).ToList();

            txs.AddRange (outRepo.GetOutwardItemsByAccAndDate(
                    (int)ItemType.Return,
                    input.DateFrom,
                    input.DateTo,
                    input.Account).Select(a =>
                   new TxData
                   {
                       Amount = a.Amount,
                       Currency = a.Currency,
                       Type = a.ItemType,
                       BankCode = a.OtherBankCode,
                       RecvSendAcc = a.ReceiverAccount,
                       RecvSendName = a.ReceiverName,
                       Date = a.SettlementDate
                   }).ToList());

            txs.AddRange (inRepo.GetInwardItemsByAccAndDate(
                    (int)ItemType.Inward,
                    input.DateFrom,
                    input.DateTo,
                    input.Account).Select(a =>
               new TxData
               {
                   Amount = a.Amount,
                   Currency = a.Currency,
                   Type = a.ItemType,
                   BankCode = a.OtherBankCode,
                   RecvSendAcc = a.SenderAccount,
                   RecvSendName = a.SenderName,
                   Date = a.SettlementDate
               }).ToList ());

            txs.AddRange(inRepo.GetInwardItemsByAccAndDate(
                    (int)ItemType.Dd,
                    input.DateFrom,
                    input.DateTo,
                    input.Account).Select(a =>
               new TxData
               {
                   Amount = a.Amount,
                   Currency = a.Currency,
                   Type = a.ItemType,
                   BankCode = a.OtherBankCode,
                   RecvSendAcc = a.SenderAccount,
                   RecvSendName = a.SenderName,
                   Date = a.SettlementDate
               }).ToList());


            // Bank names come from the application-wide bank_details dictionary keyed by bank
            // code. A null code, or one missing from the dictionary, leaves BankName unset.
            var banks = (Dictionary<string, BankDetail>)Application["bank_details"];
            foreach (var tx in txs)
            {
                BankDetail bank;
                if (tx.BankCode != null && banks.TryGetValue(tx.BankCode, out bank))
                    tx.BankName = bank.ShortName;
            }

            return txs;
        }

        private void SendResponse<T> (T response)
        {
            Response.Write (JsonConvert.SerializeObject (response));
        }

        /// <summary>
        /// Checks that every field is present, parses the dates, checks that the credentials are
        /// present, then compares them. The first failure stops the request.
        /// </summary>
        private TxByAccReqData ParseRequest (HttpRequest request)
        {
            if (string.IsNullOrWhiteSpace (request.Form["Account"]))
                throw new Exception ("Parameter Missing: Account");

            if (string.IsNullOrWhiteSpace (request.Form["DateFrom"]))
                throw new Exception ("Parameter Missing: DateFrom");

            if (string.IsNullOrWhiteSpace (request.Form["DateTo"]))
                throw new Exception ("Parameter Missing: DateTo");

            DateTime dtFrom;
            try
            {
                // The date must be exactly eight digits in year, month, day order. Any other form,
                // including separators or extra spaces, ends in the format message.
                dtFrom = DateTime.ParseExact (request.Form["DateFrom"], "yyyyMMdd",
                                              CultureInfo.InvariantCulture);
            }
            catch
            {
                throw new Exception ("Invalid Format: DateFrom. Format: yyyymmdd");
            }

            DateTime dtTo;
            try
            {
                dtTo = DateTime.ParseExact (request.Form["DateTo"], "yyyyMMdd",
                                            CultureInfo.InvariantCulture);
            }
            catch
            {
                throw new Exception ("Invalid Format: DateTo. Format: yyyymmdd");
            }

            if (string.IsNullOrWhiteSpace (request.Form["ApiUserName"]))
                throw new Exception ("Parameter Missing: ApiUserName");

            if (string.IsNullOrWhiteSpace (request.Form["Password"]))
                throw new Exception ("Parameter Missing: Password");

            var reqData = new TxByAccReqData
            {
                Account = request.Form["Account"],
                DateFrom = dtFrom,
                DateTo = dtTo,
                Password = request.Form["Password"],
                ApiUserName = request.Form["ApiUserName"]
            };

            // This uses the same exact, case-sensitive comparison against Settings.ApiName and
            // Settings.ApiPass as the outward API.
            if (!reqData.ApiUserName.Equals(Settings.ApiName)
                || !reqData.Password.Equals(Settings.ApiPass))
                throw new Exception ("Invalid UserName or Password");            

            return reqData;
        }

        public void ValidateData (TxByAccReqData input)
        {
            
        }
    }
}
