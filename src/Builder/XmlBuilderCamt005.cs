/*
 * Builds the camt.005 XML message from the own bank to Bangladesh Bank for a transaction request
 * of the given type. GenerateXml finds both banks in the application bank list and throws if
 * either is absent. It then assembles a business application header and hands it, with the request
 * details, to FullMessageBuilder. Builder errors are reported through IsError and turned into
 * exceptions.
 */
using System;
using System.Web;
using System.Xml.Serialization;
using Core.DAL.EFTModel;
using Core.i20022.camt00500105;
using Core.i20022.head00100101;
using Core.Utilities;
using RtgsWeb.Utilities;
using Constants = Core.Utilities.Constants;

namespace RtgsWeb.Builder
{
    public class XmlBuilderCamt005
    {
        /// <summary>
        /// nextSeq feeds the message identifier. The application argument only supplies the signing
        /// certificate, while bank lookups read HttpContext.Current.Application.
        /// </summary>
        public static string GenerateXml(string nextSeq, GetTxReqType reqType, string txId, DateTime settDate, HttpApplicationState application)
        {
            var bgbk = WebUtilities.GetBankDetailFromAppBankList(HttpContext.Current.Application, Settings.BangladeshBank);
            if (bgbk == null)
            {
                throw new Exception("Bangladesh Bank Info Not Found");
            }

            var ownBank = WebUtilities.GetBankDetailFromAppBankList(HttpContext.Current.Application, Settings.GetOwnBankCode());
            if (ownBank == null)
            {
                throw new Exception("Own Bank Info Not Found");
            }            

            // Bangladesh Bank's code goes through subStringOurs(8), while the own bank's SwiftCode
            // is used as stored.
            FinancialInstitutionIdentification8 bgbkBah =
                   new FinancialInstitutionIdentification8
                   {
                       BICFI = bgbk.SwiftCode.subStringOurs(8)
                   };

            BranchAndFinancialInstitutionIdentification5 bgbkFi =
                   new BranchAndFinancialInstitutionIdentification5
                   {
                       FinInstnId = bgbkBah
                   };

            FinancialInstitutionIdentification8 bankBah =
                   new FinancialInstitutionIdentification8
                   {
                       BICFI = ownBank.SwiftCode
                   };

            BranchAndFinancialInstitutionIdentification5 bankBFi =
                   new BranchAndFinancialInstitutionIdentification5
                   {
                       FinInstnId = bankBah
                   };

            // The identifier is the first three routing characters, the current day as ddMMyy,
            // then the sequence left-padded with zeros to seven. Routing 123456789 with sequence
            // 42 gives 123, six date digits and 0000042, sixteen characters in all. The same value
            // goes into the header and into BuildFullMessage.
            string bizMsgIdr = ownBank.RoutingNo.Substring(0, 3) + DateTime.Now.ToString("ddMMyy") + nextSeq.PadLeft(7, '0');
            BusinessApplicationHeaderV01 appHdr =
                  new BusinessApplicationHeaderV01
                  {
                      Fr = new Party9Choice
                      {
                          Item = bankBFi
                      },
                      To = new Party9Choice
                      {
                          Item = bgbkFi
                      },
                      BizMsgIdr = bizMsgIdr,
                      BizSvc = Constants.BizSvc,
                      CreDt = DateTime.Now,
                      MsgDefIdr = "camt.005.001.05"
                  };

            var builder = new FullMessageBuilder(appHdr, false, true);

            // The own certificate is fetched only when Settings.SignMessage is set; otherwise null
            // is passed.
            string xml = builder.BuildFullMessage(
                    reqType,
                    bizMsgIdr,
                    ownBank.SwiftCode,
                    txId,
                    settDate,
                    Settings.SignMessage ? WebUtilities.GetOwnCertificate(application) : null);

            if (builder.IsError)
            {
                throw new Exception(builder.Message);
            }

            return xml;
        }        
    }
}
