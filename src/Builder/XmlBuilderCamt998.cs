/*
 * Builds a camt.998 message as an XML string around caller-supplied text, for either direction.
 * GenerateMessage resolves three bank entries and uses incoming to decide which side is sender and
 * which is receiver in the header. It then passes the id, a counterpart SWIFT code, the text and
 * an optional certificate to FullMessageBuilder, which reports failure through IsError.
 */
using System;
using Core.Utilities;
using Core.i20022.head00100101;
using System.Web;
using RtgsWeb.Utilities;
using Core.Utilities.Exceptions;
using Core.DAL.Entities;
using Core.i20022.camt99800102;

namespace RtgsWeb.Builder
{
    public class XmlBuilderCamt998
    {
        public static String GenerateMessage(Boolean incoming, String txid, String recvBankCode, String message, HttpApplicationState application)
        {
            BankDetail bbDetail = WebUtilities.GetBankDetailFromAppBankList(HttpContext.Current.Application, Settings.BangladeshBank);
            if (bbDetail == null)
            {
                throw new Exception("Bangladesh Bank Info Not Found");
            }
            BankDetail ownBankDetail = WebUtilities.GetBankDetailFromAppBankList(HttpContext.Current.Application, Settings.GetOwnBankCode());
            if (ownBankDetail == null)
            {
                throw new Exception("Own Bank Info Not Found");
            }
            // All three entries must exist, including the one for recvBankCode, even though its
            // SWIFT code is used only when incoming is false.
            BankDetail otherDetail = WebUtilities.GetBankDetailFromAppBankList(HttpContext.Current.Application, recvBankCode);
            if(otherDetail == null)
            {
                throw new Exception("Other Bank Info Not Found");
            }

            FinancialInstitutionIdentification8 bbIdent = new FinancialInstitutionIdentification8() { BICFI = bbDetail.SwiftCode.subStringOurs(8) };
            BranchAndFinancialInstitutionIdentification5 bbFi = new BranchAndFinancialInstitutionIdentification5() { FinInstnId = bbIdent };
            FinancialInstitutionIdentification8 ownIdent = new FinancialInstitutionIdentification8() { BICFI = ownBankDetail.SwiftCode };
            BranchAndFinancialInstitutionIdentification5 ownFi = new BranchAndFinancialInstitutionIdentification5() { FinInstnId = ownIdent };

            BusinessApplicationHeaderV01 header;
            // When incoming is true the header runs from the Settings.BangladeshBank entry to the
            // own bank; otherwise the direction is reversed. Both branches use txid as BizMsgIdr
            // and the same MsgDefIdr.
            if (incoming)
            {
                header = new BusinessApplicationHeaderV01
                {
                    Fr = new Party9Choice { Item = bbFi },
                    To = new Party9Choice { Item = ownFi },
                    BizMsgIdr = txid,
                    BizSvc = Constants.BizSvc,
                    CreDt = DateTime.Now,
                    MsgDefIdr = "camt.998.001.02"
                };
            }
            else
            {
                header = new BusinessApplicationHeaderV01
                {
                    Fr = new Party9Choice { Item = ownFi },
                    To = new Party9Choice { Item = bbFi },
                    BizMsgIdr = txid,
                    BizSvc = Constants.BizSvc,
                    CreDt = DateTime.Now,
                    MsgDefIdr = "camt.998.001.02"
                };
            }

            FullMessageBuilder fullMessage = new FullMessageBuilder(header, false);

            // The second argument follows the same flag: the own bank's SWIFT code for incoming
            // messages and the receiving bank's for outgoing ones. The certificate comes from the
            // application parameter only when Settings.SignMessage is set; otherwise null is
            // passed.
            String xml = fullMessage.BuildFullMessage(header.BizMsgIdr, incoming? ownBankDetail.SwiftCode : otherDetail.SwiftCode, message, Settings.SignMessage ? WebUtilities.GetOwnCertificate(application) : null);
            // Any error recorded by the builder surfaces here as an exception carrying its
            // Message.
            if (fullMessage.IsError)
                throw new Exception(fullMessage.Message);
            return xml;
        }
    }
}
