/*
 * Produces the camt.007 XML message sent from the own bank to Bangladesh Bank for a transaction
 * ID, settlement date and priority. It finds both banks in the application bank list, then builds
 * a header with a sequence-based identifier. FullMessageBuilder then produces the XML, signing it
 * only when Settings.SignMessage is set, and any builder error becomes an exception.
 */
using System;
using System.Web;
using System.Xml.Serialization;
using Core.i20022.camt00700105;
using Core.i20022.head00100101;
using Core.Utilities;
using RtgsWeb.Utilities;
using Constants = Core.Utilities.Constants;

namespace RtgsWeb.Builder
{
    public class XmlBuilderCamt007
    {
        /// <summary>
        /// priority is passed unchanged to BuildFullMessage. The application argument only supplies
        /// the signing certificate.
        /// </summary>
        public static string GenerateXml (string nextSeq, string txId, DateTime settDate, string priority, HttpApplicationState application)
        {
            var bgbk = WebUtilities.GetBankDetailFromAppBankList (HttpContext.Current.Application, Settings.BangladeshBank);
            if (bgbk == null)
            {
                throw new Exception ("Bangladesh Bank Info Not Found");
            }

            var ownBank = WebUtilities.GetBankDetailFromAppBankList (HttpContext.Current.Application, Settings.GetOwnBankCode ());
            if (ownBank == null)
            {
                throw new Exception ("Own Bank Info Not Found");
            }
            
            // Routing 987654321 with sequence 1234 gives 987, six ddMMyy digits, then 0001234.
            // PadLeft never shortens, so a sequence longer than seven characters makes the
            // identifier longer. A routing number shorter than three characters makes Substring
            // throw.
            string bizMsgIdr = ownBank.RoutingNo.Substring(0, 3) + DateTime.Now.ToString ("ddMMyy") + nextSeq.PadLeft (7, '0');

            // To
            FinancialInstitutionIdentification8 toAgt =
                   new FinancialInstitutionIdentification8
                   {
                       BICFI = bgbk.SwiftCode.subStringOurs(8)
                   };

            BranchAndFinancialInstitutionIdentification5 to =
                   new BranchAndFinancialInstitutionIdentification5
                   {
                       FinInstnId = toAgt
                   };

            // Fr
            FinancialInstitutionIdentification8 frAgt =
                   new FinancialInstitutionIdentification8
                   {
                       BICFI = ownBank.SwiftCode
                   };

            BranchAndFinancialInstitutionIdentification5 fr =
                   new BranchAndFinancialInstitutionIdentification5
                   {
                       FinInstnId = frAgt
                   };

            BusinessApplicationHeaderV01 appHdr =
                  new BusinessApplicationHeaderV01
                  {
                      Fr = new Party9Choice
                      {
                          Item = fr
                      },
                      To = new Party9Choice
                      {
                          Item = to
                      },
                      BizMsgIdr = bizMsgIdr,
                      BizSvc = Constants.BizSvc,
                      CreDt = DateTime.Now,
                      MsgDefIdr = "camt.007.001.05"
                  };

            var builder = new FullMessageBuilder (appHdr);
            // The header's To BIC is the shortened code, but BuildFullMessage receives Bangladesh
            // Bank's full SwiftCode.
            string xml = builder.BuildFullMessage (
                    bizMsgIdr,
                    ownBank.SwiftCode,
                    bgbk.SwiftCode,
                    txId,
                    settDate,
                    priority,
                    Settings.SignMessage ? WebUtilities.GetOwnCertificate(application) : null);
            
            // A builder failure surfaces as an exception carrying the builder's message, so
            // callers never receive partial XML from this method.
            if (builder.IsError)
            {
                throw new Exception (builder.Message);
            }

            return xml;
        }
    }
}
