/*
 * Builds a pacs.002 payment status report as an XML string for one EdrBatchOut record. GenerateXml
 * looks up two bank entries in the application-wide bank list and turns their SWIFT codes into the
 * From and To parties of a business application header. It then fills a status report document
 * that points back at the record's transaction and hands header and document to FullMessageBuilder
 * to serialize. The caller supplies the group and transaction statuses and the number used in the
 * message id. No state is kept between calls.
 */
using System;
using Core.DAL.EFTModel;
using RtgsWeb.Utilities;
using Core.DAL.Entities;
using Core.i20022.head00100101;
using Core.Utilities;
using Core.i20022.pacs00200105;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using Excel;

namespace RtgsWeb.Builder
{
    public class XmlBuilder002
    {
        public static String GenerateXml(EdrBatchOut item, int randomNo, TransactionGroupStatus3Code status, TransactionIndividualStatus3Code statusTx)
        {
            // Both lookups read HttpContext.Current, so the method works only inside an ASP.NET
            // request. A missing entry throws before any message object is built.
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

            // Only the Settings.BangladeshBank entry's code is passed through subStringOurs(8);
            // the own bank's SWIFT code is used exactly as stored.
            FinancialInstitutionIdentification8 bbIdent = new FinancialInstitutionIdentification8() { BICFI = bbDetail.SwiftCode.subStringOurs(8) };
            BranchAndFinancialInstitutionIdentification5 bbFi = new BranchAndFinancialInstitutionIdentification5() { FinInstnId = bbIdent };
            FinancialInstitutionIdentification8 ownIdent = new FinancialInstitutionIdentification8() { BICFI = ownBankDetail.SwiftCode };
            BranchAndFinancialInstitutionIdentification5 ownFi = new BranchAndFinancialInstitutionIdentification5() { FinInstnId = ownIdent };
            // The header names the Settings.BangladeshBank entry as sender and the own bank as
            // receiver.
            BusinessApplicationHeaderV01 header = new BusinessApplicationHeaderV01
            {
                Fr = new Party9Choice { Item = bbFi },
                To = new Party9Choice { Item = ownFi },
                BizMsgIdr = bbDetail.SwiftCode + "1002" + randomNo.ToString().PadLeft(6, '0'),
                BizSvc = Constants.BizSvc,
                CreDt = DateTime.Now,
                MsgDefIdr = "pacs.002.001.05"
            };
            Document doc = new Document();
            // MsgId repeats the header's BizMsgIdr: the SWIFT code, the literal 1002, then
            // randomNo left-padded with zeros to six digits. For example, randomNo 42 gives the
            // code followed by 1002000042, and a value longer than six digits is not cut.
            // DateTime.Now is read separately for the header and the group header, so the two
            // times can differ slightly. OrgnlMsgNmId is the name of the MessageDefinition member
            // for item.LocalInstrument, with underscores changed to dots. The Specified flags must
            // be true for the serializer to write the optional date and status elements.
            doc.FIToFIPmtStsRpt = new FIToFIPaymentStatusReportV05()
            {
                GrpHdr = new GroupHeader53()
                {
                    MsgId = bbDetail.SwiftCode + "1002" + randomNo.ToString().PadLeft(6, '0'),
                    CreDtTm = DateTime.Now,
                },
                OrgnlGrpInfAndSts = new OriginalGroupHeader1()
                {
                    OrgnlMsgId = item.TransactionId,
                    OrgnlCreDtTm = item.CreationDate,
                    OrgnlCreDtTmSpecified = true,
                    OrgnlMsgNmId = ((MessageDefinition)item.LocalInstrument).ToString().Replace('_', '.'),
                    GrpSts = status,
                    GrpStsSpecified = true,
                    StsRsnInf = new StatusReasonInformation9[]{
                        new StatusReasonInformation9(){
                            // The group level and the transaction level both carry the same fixed
                            // reason code and text, whatever statuses are passed in.
                            Rsn = new StatusReason6Choice()
                            {
                                Item = "CODE",
                                ItemElementName = ItemChoiceType4.Cd
                            },
                            AddtlInf = new String[]{
                                "Additional Information"
                            }
                        }
                    }
                },
                TxInfAndSts = new PaymentTransaction43[] { 
                    new PaymentTransaction43(){
                        // InstEndToEndId fills both the end-to-end id and the instruction id.
                        // TransactionId fills both the original transaction id here and the
                        // original message id above.
                        OrgnlEndToEndId = item.InstEndToEndId,
                        OrgnlInstrId = item.InstEndToEndId,
                        OrgnlTxId = item.TransactionId,
                        TxSts = statusTx,
                        TxStsSpecified = true,
                        StsRsnInf = new StatusReasonInformation9[]{
                            new StatusReasonInformation9(){
                                Rsn = new StatusReason6Choice()
                                {
                                    Item = "CODE",
                                    ItemElementName = ItemChoiceType4.Cd
                                },
                                AddtlInf = new String[]{
                                    "Additional Information"
                                }
                            }
                        }
                    } 
                }
            };

            // Document and header are serialized together in one call, and the resulting string is
            // returned unchanged.
            FullMessageBuilder fullMessage = new FullMessageBuilder(doc, header, false);
            String xml = fullMessage.BuildFullMessage();
            return xml;
        }
    }
}
