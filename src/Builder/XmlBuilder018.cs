/*
 * Builds a camt.018 request as an XML string. The message has only a business application header,
 * sent from the own bank to the Settings.BangladeshBank entry, with no document body, and it can
 * optionally be signed. The caller supplies the message id and the own SWIFT code.
 */
using System;
using System.Web;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;
using Core.Utilities.Exceptions;
using Core.DAL.Entities;
using Core.i20022.head00100101;
using Core.i20022.camt01800103;

namespace RtgsWeb.Builder
{
    public class XmlBuilder018
    {
        private OutwardTransRepo outRepo = new OutwardTransRepo();

        /// <summary>
        /// The bank lookup uses HttpContext.Current.Application; the application parameter is used
        /// only to fetch the signing certificate.
        /// </summary>
        public static String GenerateXml(String msgId, String ownSwiftCode, HttpApplicationState application)
        {
            BankDetail bb = WebUtilities.GetBankDetailFromAppBankList(HttpContext.Current.Application, Settings.BangladeshBank);
            if (bb == null)
            {
                throw new Exception("Bangladesh Bank Info Not Found");
            }
            FinancialInstitutionIdentification8 bbIdent = new FinancialInstitutionIdentification8() { BICFI = bb.SwiftCode.subStringOurs(8) };
            BranchAndFinancialInstitutionIdentification5 bbFi = new BranchAndFinancialInstitutionIdentification5() { FinInstnId = bbIdent };
            FinancialInstitutionIdentification8 ownIdent = new FinancialInstitutionIdentification8() { BICFI = ownSwiftCode };
            BranchAndFinancialInstitutionIdentification5 ownFi = new BranchAndFinancialInstitutionIdentification5() { FinInstnId = ownIdent };
            BusinessApplicationHeaderV01 header = new BusinessApplicationHeaderV01
            {
                Fr = new Party9Choice { Item = ownFi},
                To = new Party9Choice { Item = bbFi },
                BizMsgIdr = msgId,
                BizSvc = Constants.BizSvc,
                CreDt = DateTime.Now,
                MsgDefIdr = "camt.018.001.03"
            };



            FullMessageBuilder fullMessage = new FullMessageBuilder(header, false);
            // BuildFullMessage receives the id, the looked-up bank's full SWIFT code (not the
            // subStringOurs(8) form used in the header) and the current time. It gets the own
            // certificate when Settings.SignMessage is on and null otherwise.
            String xml = fullMessage.BuildFullMessage(msgId, bb.SwiftCode, DateTime.Now, Settings.SignMessage ? WebUtilities.GetOwnCertificate(application) : null);
            // The builder reports failure through IsError and Message, which are turned into an
            // exception here.
            if(fullMessage.IsError)
                throw new Exception(fullMessage.Message);
            return xml;
        }
    }
}
