/*
 * Builds a camt.025 receipt as an XML string that answers one outward EdrBatchOut record that has
 * been sent. GenerateXmlForOut checks the record's type and status, looks up the
 * Settings.BangladeshBank entry and the own bank, and builds a header addressed from the first to
 * the second. The receipt body refers back to the record's TransactionId and carries a fixed
 * status code and description. FullMessageBuilder then serializes header and body together.
 */
using System;
using Core.DAL.EFTModel;
using RtgsWeb.Utilities;
using Core.Utilities.Exceptions;
using Core.DAL.Entities;
using Core.i20022.head00100101;
using Core.Utilities;
using Core.i20022.camt02500103;
using System.Web;

namespace RtgsWeb.Builder
{
    public class XmlBuilderCamt025
    {
        /// <summary>
        /// The item must be an OUT item with status Sent, otherwise it throws before any lookup is
        /// made.
        /// </summary>
        public static String GenerateXmlForOut(EdrBatchOut item, int randomNo)
        {
            if (item.ItemType != (int)ItemType.OUT || item.Status != (int)TransactionStatus.Sent)
            {
                throw new Exception("Item type or status invalid");
            }

            // Both lookups need a live HttpContext. A missing entry throws before any message
            // object is made.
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

            FinancialInstitutionIdentification8 bbIdent = new FinancialInstitutionIdentification8() { BICFI = bbDetail.SwiftCode.subStringOurs(8) };
            BranchAndFinancialInstitutionIdentification5 bbFi = new BranchAndFinancialInstitutionIdentification5() { FinInstnId = bbIdent };
            FinancialInstitutionIdentification8 ownIdent = new FinancialInstitutionIdentification8() { BICFI = ownBankDetail.SwiftCode };
            BranchAndFinancialInstitutionIdentification5 ownFi = new BranchAndFinancialInstitutionIdentification5() { FinInstnId = ownIdent };
            // BizMsgIdr is the SWIFT code, the literal 1025, then randomNo padded with zeros to
            // six digits; for example, randomNo 7 gives the code followed by 1025000007.
            BusinessApplicationHeaderV01 header = new BusinessApplicationHeaderV01
            {
                Fr = new Party9Choice { Item = bbFi },
                To = new Party9Choice { Item = ownFi },
                BizMsgIdr = bbDetail.SwiftCode + "1025" + randomNo.ToString().PadLeft(6,'0'),
                BizSvc = Constants.BizSvc,
                CreDt = DateTime.Now,
                MsgDefIdr = "camt.025.001.03"
            };

            // The receipt's own MsgId uses the literal 1099 instead. With the same randomNo, the
            // header id and the document id therefore differ only in those four characters.
            Document doc = new Document()
            {
                Rct = new ReceiptV03()
                {
                    MsgHdr = new CAMT025MessageHeader2CMA()
                    {
                        MsgId = bbDetail.SwiftCode + "1099" + randomNo.ToString().PadLeft(6, '0'),
                    },
                    RctDtls = new Receipt1[]{
                        new Receipt1()
                        {
                            // TransactionId is the only value from item that reaches the body.
                            OrgnlMsgId = new OriginalMessageAndIssuer1() { MsgId =item.TransactionId },
                            ReqHdlg = new RequestHandling[]{
                                new RequestHandling()
                                {
                                    // The same status code and description are written for every
                                    // record.
                                    StsCd ="ERRC",
                                    Desc = "Error Description"
                                }
                            }
                        }
                    }
                }
            };


            FullMessageBuilder fullMessage = new FullMessageBuilder(doc, header, false);
            String xml = fullMessage.BuildFullMessage();
            return xml;
        }
    }
}
