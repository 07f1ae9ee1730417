/*
 * Drives the bank 055 outward RTGS web pages end to end through a WebSession, then checks the
 * outcome in the database, in the page HTML and in the XML files under OutwardPath. Items are
 * either made through the maker pages or seeded directly with OutwardTransRepo by Item, and are
 * then read back by Load or LoadByReceiver on a fresh EFT_NewEntities context. SignIn prepares a
 * user's branch and limits in the database before the session starts. Error, Value and Row read
 * labels, inputs and grid row prefixes with regular expressions, and Row's prefix is what
 * postbacks use to reach a row's link buttons, checkboxes and priority lists. Several tests move
 * their items to Deleted at the end so that short list pages stay free for later runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using Xunit;

namespace RtgsWeb.Tests
{
    /// <summary>
    /// Outward payments of bank 055: make (customer, NBR, bank-to-bank, ILF return, .xls uploads), check (the plain
    /// Outward/CheckItem.aspx), correct, send (pacs.008/pacs.009 files), follow (status requests, remake routing,
    /// details, routing look-up). Items made here straight in ReadyToSend stand for checked ones.
    /// </summary>
    public class Outward055Tests
    {
        /// <summary>
        /// OutFile searches this directory by file-name prefix and transaction id. It must
        /// therefore be the folder where the application writes outward messages, or every send
        /// assertion fails with "no ... file".
        /// </summary>
        private const string OutwardPath = "/tmp/rtgsweb/outward";
        private const string Customer055 = "0551100000000001"; // in stubs/cbs/accounts.txt
        /// <summary>
        /// This is the receiving routing number used by most forms and seeded items. It is listed
        /// under bank "020" once DropDownListBank is set to "020". RoutingNumberEndsInItsCheckDigit
        /// expects it to pass its check digit, while "020261011", which differs only in the last
        /// digit, fails.
        /// </summary>
        private const string AlphaMotijheel = "020261010";

        /// <summary>Signs in a copy of the seeded user, optionally moved to another branch or with a BDT limit changed and the GBP one removed.</summary>
        private static WebSession SignIn(string seededUser, long? branchId = null, Action<UserLimit> bdtLimit = null)
        {
            // The edits below go to the UserEFTs row whose Name equals the returned user, not to a
            // row named seededUser, and the session signs in as that same name.
            var user = TestData.UserLike(seededUser);
            using (var db = new EFT_NewEntities())
            {
                var copy = db.UserEFTs.First(a => a.Name == user);
                // A null branchId writes the current BranchID back, so the branch only changes
                // when a value is given. For example, passing 4 lets the maker see branch-4 items
                // on Remake.aspx.
                copy.BranchID = branchId ?? copy.BranchID;
                if (bdtLimit != null)
                {
                    // The delegate changes the tracked BDT UserLimit row in place, for example l
                    // => l.CheckerLimit = 700. SaveChanges then writes it. First throws if the
                    // user has no BDT limit row.
                    bdtLimit(db.UserLimits.First(a => a.UserID == copy.UserID && a.Currency == "BDT"));
                    // The GBP limit row is dropped whenever a BDT change is given.
                    // MakerLimitIsPerUserAndCurrency relies on this: with no GBP row the page
                    // reports "Limit: -1 GBP" and refuses even an amount of 1. First throws if no
                    // GBP row exists.
                    db.UserLimits.Remove(db.UserLimits.First(a => a.UserID == copy.UserID && a.Currency == "GBP"));
                }
                // The changes are saved before signing in, so the new session already runs with
                // the changed branch and limits.
                db.SaveChanges();
            }
            // The password depends only on the seeded name. Any name starting with "admin" (such
            // as admin055) gets the admin password, and every other name gets the test one.
            return SignInTests.SignIn(user, seededUser.StartsWith("admin") ? "Admin@1234" : "Test@1234");
        }

        private static string Error(WebSession web)
        {
            // Takes the text of the first element whose id ends in labelError, up to the next '<'.
            // For example, <span id="ctl00_MainContent_labelError">Item Deletion Successful</span>
            // yields "Item Deletion Successful". If there is no such element the result is "". The
            // text is not HTML-decoded, which is why the upload test expects &lt;draft&gt;.
            return Regex.Match(web.Html, "id=\"[^\"]*labelError\"[^>]*>([^<]*)").Groups[1].Value;
        }

        private static string Value(WebSession web, string id)
        {
            // Picks the first input tag whose id ends with id. The id is placed into the pattern
            // unescaped, so it may only contain plain characters such as "tbSenderName".
            var tag = Regex.Match(web.Html, "<input[^>]*id=\"[^\"]*" + id + "\"[^>]*>").Value;
            // The value attribute is HTML-decoded. A missing tag or a missing value attribute both
            // give "".
            return System.Net.WebUtility.HtmlDecode(Regex.Match(tag, "value=\"([^\"]*)\"").Groups[1].Value);
        }

        /// <summary>The naming-container prefix of the grid row whose hidden id is id (to raise its links).</summary>
        private static string Row(WebSession web, long id)
        {
            // The name attribute must come before value in the tag. For
            // name="ctl00$MainContent$gridviewItems$ctl03$hdEdrOutId" value="42" the group is
            // "ctl00$MainContent$gridviewItems$ctl03". The quote after the id keeps item 4 from
            // matching a row whose value is 42.
            var m = Regex.Match(web.Html, "name=\"([^\"]*)\\$hdEdrOutId\"[^>]*value=\"" + id + "\"");
            // This fails with the item id when the grid page currently shown does not hold the
            // row. As a result, every later postback on that row is only attempted for listed
            // items.
            Assert.True(m.Success, "row of item " + id + " not listed");
            return m.Groups[1].Value;
        }

        /// <summary>
        /// Seeds an outward item straight through the repository, skipping the maker and checker
        /// pages. By default it is a ReadyToSend item of branch 3: BDT 150.25 from Customer055 to
        /// AlphaMotijheel. Its unique receiver name lets LoadByReceiver find it. Tests that expect
        /// no change compare the amount with this 150.25 default.
        /// </summary>
        private static EdrOut Item(long branch = 3, int status = (int)OutItemStatus.ReadyToSend, int localInstrument = 0,
            int itemType = 0, string otherBranch = AlphaMotijheel, decimal amount = 150.25m)
        {
            var item = new EdrOut
            {
                Amount = amount, Currency = "BDT", ItemType = itemType, Status = status,
                CategoryPurpose = "001", ServiceLevel = "0030", LocalInstrument = localInstrument, AdviceNo = 1,
                CreationDate = DateTime.Now, SettlementDate = DateTime.Today, OtherBranch = otherBranch, OwnBranch = branch,
                ReceiverAccount = "2001234567", ReceiverName = TestData.Unique("RCV"), SenderAccount = Customer055,
                SenderName = "SHAHIDUL ISLAM", MakerName = "maker055", Purpose = "test",
            };
            // Tests rely on the returned EdrOut for EdrOutId and TransactionId, for example in Row
            // lookups and OutFile names.
            return new OutwardTransRepo().CreateEdrOutward(item, "055");
        }

        private static EdrOut Load(long id)
        {
            // Each call uses a new context, so it sees what the web pages committed since the item
            // was made. First throws if the row no longer exists.
            using (var db = new EFT_NewEntities()) return db.EdrOuts.First(a => a.EdrOutId == id);
        }

        private static EdrOut LoadByReceiver(string receiverName)
        {
            // FirstOrDefault gives null when no row carries the name, and the insert-nothing tests
            // assert exactly that. Names come from TestData.Unique so one run's rows don't match
            // another's.
            using (var db = new EFT_NewEntities()) return db.EdrOuts.FirstOrDefault(a => a.ReceiverName == receiverName);
        }

        private static string OutFile(string transactionId, string prefix = "RTGS_Out_")
        {
            // The pattern is prefix + transactionId + anything + ".xml". SingleOrDefault throws
            // when two files match, so a transaction id may name at most one file per prefix. The
            // admin theory appends "_" to the id so that the id followed by further digits can't
            // also match.
            var file = Directory.GetFiles(OutwardPath, prefix + transactionId + "*.xml").SingleOrDefault();
            Assert.True(file != null, "no " + prefix + " file for " + transactionId);
            // The whole file is returned as text, and callers assert on substrings of the XML.
            return File.ReadAllText(file);
        }

        /// <summary>
        /// Makes a customer transfer through the full maker form. The sender lookup, the bank
        /// postback and the create are each separate round trips on the same session.
        /// </summary>
        [Fact]
        public void CustomerTransferTakesTheSenderFromCoreBankingAndIsCreated()
        {
            var web = SignIn("maker055");
            web.Get("/Outward/EditItem055.aspx");
            // btnGetInfo fills the sender fields from the core banking stub; Customer055 is
            // expected to show a 3000000.00 balance.
            web.Post("btnGetInfo", ("tbSenderAcc", Customer055));
            Assert.Equal("SHAHIDUL ISLAM", Value(web, "tbSenderName"));
            Assert.Equal("3000000.00", Value(web, "tbBalance"));

            var receiver = TestData.Unique("RECEIVER ");
            // The bank must be posted back first so that DropDownListBranch holds the bank's
            // routing numbers before AlphaMotijheel is posted as the branch.
            web.PostBack("DropDownListBank", null, ("DropDownListBank", "020"));
            web.Post("btCreateItem", ("DropDownListBranch", AlphaMotijheel), ("tbAmount", "1500.50"), ("txtPurpose", "Invoice 7"),
                ("tbRcvAccountNum", "2001234567"), ("tbRcvName", receiver), ("ddlPriority", "0011"));

            Assert.Equal("Item Creation Successful.", Error(web));
            var item = LoadByReceiver(receiver);
            // A newly made item waits for a checker: its status is ForChecker, not ReadyToSend.
            Assert.Equal((int)OutItemStatus.ForChecker, item.Status);
            Assert.Equal(("SHAHIDUL ISLAM", Customer055, AlphaMotijheel, 1500.50m, "0011"),
                (item.SenderName, item.SenderAccount, item.OtherBranch, item.Amount, item.ServiceLevel));
            // The generated TransactionId starts with the own bank code "055".
            Assert.StartsWith("055", item.TransactionId);
        }

        /// <summary>
        /// Covers the correction and the deletion of an item sent back for remake, both on
        /// EditItem055.aspx opened with its id.
        /// </summary>
        [Fact]
        public void ItemForRemakeIsCorrectedThenDeleted()
        {
            // Remake is the status that lets EditItem055 open the item for editing.
            // OnlyAnItemForRemakeOpensForCorrection shows that other statuses are refused.
            var item = Item(status: (int)OutItemStatus.Remake);
            var web = SignIn("maker055");
            web.Get("/Outward/EditItem055.aspx?id=" + item.EdrOutId);
            Assert.Equal(item.ReceiverName, Value(web, "tbRcvName"));

            web.PostBack("DropDownListBank", null, ("DropDownListBank", "020"));
            // Only the branch and amount are posted; every other field keeps the value loaded into
            // the form from the item.
            web.Post("btCreateItem", ("DropDownListBranch", AlphaMotijheel), ("tbAmount", "999.99"));
            Assert.Equal("Item Updated Successfully and Sent to Checker.", Error(web));
            // After correction, status 1 and the new amount 999.99 are read back. Load is called
            // twice, each time on a fresh context.
            Assert.Equal((1, 999.99m), (Load(item.EdrOutId).Status, Load(item.EdrOutId).Amount));

            // The item is put back into Remake because the page only offers btnDeleteItem for
            // items in that status.
            new OutwardTransRepo().UpdateEdrOutStatusById(item.EdrOutId, OutItemStatus.Remake);
            web.Get("/Outward/EditItem055.aspx?id=" + item.EdrOutId);
            web.Post("btnDeleteItem");
            Assert.Equal("Item Deletion Successful", Error(web));
            // Deletion only changes the status: Load still finds the row, now marked Deleted.
            Assert.Equal((int)OutItemStatus.Deleted, Load(item.EdrOutId).Status);
        }

        /// <summary>
        /// After a correction is saved, the next btCreateItem on the same form must insert a new
        /// row rather than update the corrected item again.
        /// </summary>
        [Fact]
        public void NewItemMadeAfterACorrectionIsCreated()
        {
            var item = Item(status: (int)OutItemStatus.Remake);
            var web = SignIn("maker055");
            web.Get("/Outward/EditItem055.aspx?id=" + item.EdrOutId);
            web.PostBack("DropDownListBank", null, ("DropDownListBank", "020"));
            web.Post("btCreateItem", ("DropDownListBranch", AlphaMotijheel), ("tbAmount", "999.99"));
            Assert.Equal("Item Updated Successfully and Sent to Checker.", Error(web));

            var receiver = TestData.Unique("RECEIVER ");
            // The sender name is posted directly instead of being fetched with btnGetInfo.
            web.Post("btCreateItem", ("tbAmount", "10"), ("tbSenderAcc", Customer055), ("tbSenderName", "SHAHIDUL ISLAM"),
                ("tbRcvAccountNum", "2001234567"), ("tbRcvName", receiver), ("txtPurpose", "Invoice 8"));
            Assert.Equal("Item Creation Successful.", Error(web));
            // A row with the new receiver and amount 10 exists, which proves the second click
            // created an item.
            Assert.Equal(10m, LoadByReceiver(receiver).Amount);
        }

        /// <summary>
        /// Makes an NBR payment, has the checker send it back, and reopens it from the maker's
        /// Remake list with the customs fields restored.
        /// </summary>
        [Fact]
        public void NbrPaymentKeepsTheFiveCustomsFieldsAndIsReopenedWithThemWhenSentBack()
        {
            // The maker copy works from branch 4 in this test.
            var web = SignIn("maker055", 4);
            web.Get("/Outward/NBRPayment055.aspx");
            web.Post("btnGetInfo", ("tbSenderAcc", Customer055));
            var receiver = TestData.Unique("NBR ");
            web.PostBack("DropDownListBank", null, ("DropDownListBank", "020"));
            // The five customs fields are posted as separate inputs alongside the usual transfer
            // fields.
            web.Post("btCreateItem", ("DropDownListBranch", AlphaMotijheel), ("tbAmount", "2500"), ("txtPurpose", "Customs duty"),
                ("tbRcvAccountNum", "0001234"), ("tbRcvName", receiver), ("tb_CustomsOfficeCode", "101"), ("tb_RegYear", "2026"),
                ("tb_RegNumber", "C12345"), ("tb_DeclarantCode", "D998877"), ("tb_CustomerMobileNumber", "01811000001"));

            Assert.Equal("Item Creation Successful.", Error(web));
            var item = LoadByReceiver(receiver);
            // The fields are stored joined by single spaces in the order office code, year,
            // registration number, declarant and mobile. For example, 101, 2026, C12345, D998877
            // and 01811000001 become "101 2026 C12345 D998877 01811000001", and the category
            // purpose becomes "170".
            Assert.Equal(("170", "101 2026 C12345 D998877 01811000001"), (item.CategoryPurpose, item.RemittanceInfo));

            var checker = SignIn("checker055");
            checker.Get("/Outward/CheckItem.aspx");
            // The checker's LinkButtonRm returns the item to Remake, so it then appears on the
            // maker's Remake page.
            checker.PostBack(Row(checker, item.EdrOutId) + "$LinkButtonRm", null);
            web.Get("/Outward/Remake.aspx");
            // Choosing the row on Remake.aspx redirects to the NBR page, which must split
            // RemittanceInfo back into the five inputs.
            web.PostBack(Row(web, item.EdrOutId) + "$LinkButtonRm", null);
            new OutwardTransRepo().UpdateEdrOutStatusById(item.EdrOutId, OutItemStatus.Deleted); // Remake lists only 10

            // web.Url is the address after the redirect, so the NBR page, not EditItem055, was
            // chosen for this item.
            Assert.EndsWith("/Outward/NBRPayment055.aspx?id=" + item.EdrOutId, web.Url);
            Assert.Equal(("101", "C12345", "01811000001"), (Value(web, "tb_CustomsOfficeCode"), Value(web, "tb_RegNumber"), Value(web, "tb_CustomerMobileNumber")));
        }

        /// <summary>
        /// Like NewItemMadeAfterACorrectionIsCreated, but on the NBR page after correcting an NBR
        /// item.
        /// </summary>
        [Fact]
        public void NewNbrPaymentMadeAfterACorrectionIsCreated()
        {
            var item = Item(status: (int)OutItemStatus.Remake);
            using (var db = new EFT_NewEntities())
            {
                // The seeded item becomes an NBR item by giving it category purpose "170" and a
                // five-part RemittanceInfo, the same shape the NBR page stores.
                var nbr = db.EdrOuts.First(a => a.EdrOutId == item.EdrOutId);
                (nbr.CategoryPurpose, nbr.RemittanceInfo) = ("170", "101 2026 C12345 D998877 01811000001");
                db.SaveChanges();
            }
            var web = SignIn("maker055");
            web.Get("/Outward/NBRPayment055.aspx?id=" + item.EdrOutId);
            web.PostBack("DropDownListBank", null, ("DropDownListBank", "020"));
            web.Post("btCreateItem", ("DropDownListBranch", AlphaMotijheel), ("tbAmount", "999.99"));
            Assert.Equal("Item Updated Successfully and Sent to Checker.", Error(web));

            var receiver = TestData.Unique("NBR ");
            // The second create posts no customs fields and must still insert a fresh row, found
            // by its unique receiver.
            web.Post("btCreateItem", ("tbAmount", "10"), ("tbSenderAcc", Customer055), ("tbSenderName", "SHAHIDUL ISLAM"),
                ("tbRcvAccountNum", "0001234"), ("tbRcvName", receiver), ("txtPurpose", "Customs duty"));
            Assert.Equal("Item Creation Successful.", Error(web));
            Assert.Equal(10m, LoadByReceiver(receiver).Amount);
        }

        /// <summary>
        /// Approves the item on the plain check page as checker055, then sends it from the priority list link of the
        /// send page as sender055; returns the file written.
        /// </summary>
        private static string CheckAndSend(EdrOut item, string sendPage, string link)
        {
            // Every step signs in a fresh session for the role, so the checker and the sender act
            // as separate users.
            var web = SignIn("checker055");
            web.Get("/Outward/CheckItem.aspx");
            // The row's check link approves this one item only. The label echoes its id and the
            // new status.
            web.PostBack(Row(web, item.EdrOutId) + "$LinkButtonCehcked", null);
            Assert.Equal("Item ID - " + item.EdrOutId + ": Status Changed to ReadyToSend", Error(web));
            // Approval stamps today's date as the settlement date.
            Assert.Equal(DateTime.Today, Load(item.EdrOutId).SettlementDate.Date);

            web = SignIn("sender055");
            web.Get(sendPage);
            // The list link chooses which priority queue the page shows, and Row fails if the item
            // is not on it. Callers pair priority 0098 with linkLow and 0011 with linkHigh.
            web.PostBack("ctl00$MainContent$" + link, null);
            web.PostBack(Row(web, item.EdrOutId) + "$LinkButtonSend", null);
            Assert.Equal("ID:" + item.EdrOutId + " Message Sent", Error(web));
            // The returned text is the RTGS_Out_ file named after the item's TransactionId.
            return OutFile(item.TransactionId);
        }

        /// <summary>
        /// Makes a customer item, approves and sends it, then checks that the pacs.008 file carries
        /// what the maker typed.
        /// </summary>
        [Fact]
        public void CustomerItemIsCheckedThenSentWithTheMakersValues()
        {
            var web = SignIn("maker055");
            web.Get("/Outward/EditItem055.aspx");
            web.Post("btnGetInfo", ("tbSenderAcc", Customer055));
            var receiver = TestData.Unique("CHECKED ");
            web.PostBack("DropDownListBank", null, ("DropDownListBank", "020"));
            web.Post("btCreateItem", ("DropDownListBranch", AlphaMotijheel), ("tbAmount", "4321.75"), ("txtPurpose", "Goods"),
                ("tbRcvAccountNum", "2009876543"), ("tbRcvName", receiver), ("ddlPriority", "0098"));

            // The item is looked up by its unique receiver because the make page does not echo the
            // new id.
            var xml = CheckAndSend(LoadByReceiver(receiver), "/Outward/SendItem055.aspx", "linkLow");

            Assert.Contains("<MsgDefIdr>pacs.008.001.04</MsgDefIdr>", xml);
            Assert.Contains(receiver, xml);
            // The amount is matched between '>' and '<' so it must be an element's whole text,
            // exactly 4321.75.
            Assert.Contains(">4321.75<", xml);
            Assert.Contains("2009876543", xml);
        }

        /// <summary>
        /// Makes a bank-to-bank item, approves it and sends it from the bank send page as a
        /// pacs.009 message.
        /// </summary>
        [Fact]
        public void BankItemIsCheckedThenSentAsPacs009()
        {
            var web = SignIn("maker055");
            web.Get("/Outward/EditItemInst055.aspx");
            web.PostBack("DropDownListBank", null, ("DropDownListBank", "020"));
            var purpose = TestData.Unique("Checked ");
            // The unique purpose is the only field that tells this bank item apart, so the row is
            // found by Purpose.
            web.Post("btCreateItem", ("tbAmount", "888.25"), ("tbPurpose", purpose), ("ddlPriority", "0011"));
            string xml;
            // This context only finds the item; CheckAndSend reads its own fresh rows.
            using (var db = new EFT_NewEntities())
                xml = CheckAndSend(db.EdrOuts.First(a => a.Purpose == purpose), "/Outward/SendItemFiInst055.aspx", "linkHigh");

            Assert.Contains("<MsgDefIdr>pacs.009.001.04</MsgDefIdr>", xml);
            Assert.Contains(">888.25<", xml);
        }

        /// <summary>
        /// The checker's BDT limit is set to 700. An item of exactly 700 stays within it, while
        /// 700.01 exceeds it by the smallest step.
        /// </summary>
        [Fact]
        public void ItemOverTheCheckersLimitIsNotListedNorApproved()
        {
            var within = Item(status: (int)OutItemStatus.ForChecker, amount: 700);
            var above = Item(status: (int)OutItemStatus.ForChecker, amount: 700.01m);
            var web = SignIn("checker055", bdtLimit: l => l.CheckerLimit = 700);
            web.Get("/Outward/CheckItem.aspx");

            // An item over the limit is kept off the check list entirely.
            Assert.False(web.Lists(above.EdrOutId));
            // btnCheckAll approves only the rows whose chkRow is posted as "on"; here that is the
            // one within the limit.
            web.Post("btnCheckAll", (Row(web, within.EdrOutId) + "$chkRow", "on"));
            // The count of 1 confirms the bulk action ignored the item over the limit.
            Assert.Equal("Item Count - 1: Status Changed to ReadyToSend", Error(web));
            Assert.Equal(((int)OutItemStatus.ReadyToSend, (int)OutItemStatus.ForChecker), (Load(within.EdrOutId).Status, Load(above.EdrOutId).Status));
        }

        /// <summary>
        /// The branch-3 item must be on bank 055's normal queue and off bank 170's, and the
        /// branch-1 item must be off 055's.
        /// </summary>
        [Fact]
        public void EachBanksSendQueueHoldsNoneOfTheOtherBanksItems()
        {
            var own = Item(branch: 3);
            var other = Item(branch: 1);
            var web = SignIn("sender055");
            web.Get("/Outward/SendItem055.aspx");
            web.PostBack("ctl00$MainContent$linkNormal", null);
            // The 170 sender is signed in without SignIn's database edits and without a password
            // argument.
            var sender170 = SignInTests.SignIn(TestData.UserLike("sender170"));
            sender170.Get("/Outward/SendItem170.aspx");
            sender170.PostBack("ctl00$MainContent$linkNormal", null);

            Assert.True(web.Lists(own.EdrOutId));
            Assert.False(web.Lists(other.EdrOutId));
            Assert.False(sender170.Lists(own.EdrOutId));
            new OutwardTransRepo().UpdateEdrOutStatusById(other.EdrOutId, OutItemStatus.Deleted); // SendItem170 lists only 10
        }

        /// <summary>
        /// The bank form fills the receiver from the selected bank, and the sender becomes the
        /// bank's own settlement account.
        /// </summary>
        [Fact]
        public void BankTransferGoesFromTheOwnSettlementAccountToTheOtherBanks()
        {
            var web = SignIn("maker055");
            web.Get("/Outward/EditItemInst055.aspx");
            web.PostBack("DropDownListBank", null, ("DropDownListBank", "020"));
            // Selecting bank 020 fills its settlement account and a routing number into read-back
            // inputs before anything is posted.
            Assert.Equal(("020100000001", "020152019"), (Value(web, "tbRcvAccountNum"), Value(web, "tbOtherRt")));

            var purpose = TestData.Unique("Interbank ");
            web.Post("btCreateItem", ("tbAmount", "777.25"), ("tbPurpose", purpose));

            Assert.Equal("Item Creation Successful.", Error(web));
            using (var db = new EFT_NewEntities())
            {
                var item = db.EdrOuts.First(a => a.Purpose == purpose);
                // LocalInstrument 1 marks a bank-to-bank item.
                // RemakeOpensTheEditPageOfTheItemsKind maps the same value to
                // EditItemInst055.aspx.
                Assert.Equal(("055100000001", "020100000001", 1), (item.SenderAccount, item.ReceiverAccount, item.LocalInstrument));
            }
        }

        /// <summary>
        /// The page was opened while the item was in Remake, so both save and delete must recheck
        /// the status when posted rather than trust the form.
        /// </summary>
        [Fact]
        public void BankItemCorrectedElsewhereSinceItWasOpenedIsNeitherOverwrittenNorDeleted()
        {
            var item = Item(status: (int)OutItemStatus.Remake, localInstrument: 1);
            var web = SignIn("maker055");
            web.Get("/Outward/EditItemInst055.aspx?id=" + item.EdrOutId);
            new OutwardTransRepo().UpdateEdrOutStatusById(item.EdrOutId, OutItemStatus.ForChecker); // by another maker meanwhile

            // The posted amount would change 150.25 to 999.99 if the save were allowed.
            web.Post("btCreateItem", ("tbAmount", "999.99"));
            Assert.Equal("Item status should be 'Remake'", Error(web));
            web.Post("btnDeleteItem");
            Assert.Equal("Item Deletion Failed:: Item status should be 'Remake'", Error(web));
            // Status and amount are unchanged: ForChecker as set meanwhile and the seeded 150.25.
            Assert.Equal(((int)OutItemStatus.ForChecker, 150.25m), (Load(item.EdrOutId).Status, Load(item.EdrOutId).Amount));
        }

        /// <summary>
        /// Makes an ILF liquidity return, whose form prefills both the sender and the receiver
        /// account.
        /// </summary>
        [Fact]
        public void LiquidityReturnGoesFromTheSettlementToTheIlfAccount()
        {
            var web = SignIn("maker055");
            web.Get("/Outward/LiquidityReturn.aspx");
            Assert.Equal(("055100000001", "055200000001"), (Value(web, "tbSenderAcc"), Value(web, "tbRcvAccountNum")));

            // The amount is random within 1000.01 to 1999.98 so the new row can be found by
            // amount. For example, Next returning 12345 gives 1000 + 123.45 = 1123.45.
            var amount = 1000 + new Random().Next(1, 99999) / 100m;
            web.Post("btCreateItem", ("tbAmount", amount.ToString()));

            Assert.Equal("Item Creation Successful.", Error(web));
            using (var db = new EFT_NewEntities())
            {
                // Newest first, so if an earlier run left an ILF return with the same amount, this
                // run's row is the one checked.
                var item = db.EdrOuts.OrderByDescending(a => a.EdrOutId).First(a => a.Amount == amount && a.ItemType == (int)OutItemType.ILFReturn);
                // The receiving routing number and service level are fixed for liquidity returns,
                // whatever the form posts.
                Assert.Equal(("055200000001", "001260001", "0011"), (item.ReceiverAccount, item.OtherBranch, item.ServiceLevel));
            }
        }

        /// <summary>
        /// An ILF return that is Deleted must not be editable through LiquidityReturn.aspx, either
        /// when opened or when saved.
        /// </summary>
        [Fact]
        public void LiquidityReturnOpenedForAnItemNotForRemakeLeavesItUnchanged()
        {
            var item = Item(status: (int)OutItemStatus.Deleted, itemType: (int)OutItemType.ILFReturn);
            var web = SignIn("maker055");
            web.Get("/Outward/LiquidityReturn.aspx?id=" + item.EdrOutId);
            // The refusal is already shown when the page is opened, before any post.
            Assert.Equal("Item status should be 'Remake'", Error(web));

            web.Post("btCreateItem", ("tbAmount", "999.99"));
            Assert.Equal("Item status should be 'Remake'", Error(web));
            // The seeded Deleted status and 150.25 amount are unchanged.
            Assert.Equal(((int)OutItemStatus.Deleted, 150.25m), (Load(item.EdrOutId).Status, Load(item.EdrOutId).Amount));
        }

        /// <summary>
        /// A one-to-many sheet has a sender header row, a sender row, an item header row and then
        /// one row per receiver. Parse and insert are separate posts.
        /// </summary>
        [Fact]
        public void OneToManyUploadInsertsAnItemPerReceiver()
        {
            var r1 = TestData.Unique("ONE ");
            var r2 = TestData.Unique("TWO ");
            var xls = TestData.Xls(new object[] { "Sender Name", "Sender Account", "Currency", "Priority" },
                new object[] { "SHAHIDUL ISLAM", Customer055, "BDT", "30" },
                new object[] { "RT", "Amount", "Account", "Name", "Purpose" },
                new object[] { "020261010", "120.50", "2001", r1, "Salary" },
                new object[] { "30260001", "80", "2002", r2, "Salary" });
            var web = SignIn("maker055");
            web.Get("/Outward/OneToMany.aspx");
            // Parsing only lists the rows on the page; nothing is stored until BtInsertItems.
            web.Upload("btParseXlsFile", "FileUploadExcel", TestData.Unique("otm") + ".xls", xls);
            // Error(web) is used as the failure message so a parse error shows in the test output.
            Assert.True(web.Has(r1) && web.Has(r2), Error(web));

            web.Post("BtInsertItems");

            Assert.Equal("Items Inserted Seccessfully.", Error(web));
            // The sheet's priority "30" is stored as service level "0030", padded to four digits.
            // Every row takes the sheet's single sender.
            Assert.Equal(("030260001", Customer055, "0030"), (LoadByReceiver(r2).OtherBranch, LoadByReceiver(r2).SenderAccount, LoadByReceiver(r2).ServiceLevel));
            Assert.Equal(120.50m, LoadByReceiver(r1).Amount);
        }

        /// <summary>
        /// A batch sheet has one header row and one full item per row, inserted in the Batched
        /// status.
        /// </summary>
        [Fact]
        public void BatchUploadInsertsTheRowsAsBatchedItems()
        {
            var r1 = TestData.Unique("BATCH ");
            // The priority "11" is expected back as "0011", padded like the one-to-many sheet.
            var xls = TestData.Xls(new object[] { "SenderAcc", "SenderName", "RT", "Amount", "Currency", "ReceiverAcc", "ReceiverName", "Priority", "Purpose" },
                new object[] { Customer055, "SHAHIDUL ISLAM", "020261010", "321.75", "BDT", "3001", r1, "11", "Rent" });
            var web = SignIn("maker055");
            web.Get("/Outward/EditItemBatch.aspx");
            web.Upload("btParseXlsFile", "FileUploadExcel", TestData.Unique("batch") + ".xls", xls);
            Assert.True(web.Has(r1), Error(web));

            web.Post("BtInsertItems");

            var item = LoadByReceiver(r1);
            Assert.Equal((321.75m, (int)TransactionStatus.Batched, "0011"), (item.Amount, item.Status, item.ServiceLevel));
        }

        /// <summary>A one-to-many sheet of one receiver.</summary>
        private static byte[] OneToManyXls(string routingNo, string receiver)
        {
            // Builds a one-to-many sheet with a single row of amount 10, so tests can vary only
            // the routing number and the receiver.
            return TestData.Xls(new object[] { "Sender Name", "Sender Account", "Currency", "Priority" },
                new object[] { "SHAHIDUL ISLAM", Customer055, "BDT", "30" },
                new object[] { "RT", "Amount", "Account", "Name", "Purpose" },
                new object[] { routingNo, "10", "2001", receiver, "Salary" });
        }

        /// <summary>
        /// Insertion needs a settlement date; an empty tbsettDate posted with BtInsertItems stops
        /// the whole upload.
        /// </summary>
        [Fact]
        public void OneToManyUploadWithoutASettlementDateInsertsNothing()
        {
            var receiver = TestData.Unique("NODATE ");
            var web = SignIn("maker055");
            web.Get("/Outward/OneToMany.aspx");
            web.Upload("btParseXlsFile", "FileUploadExcel", TestData.Unique("otm") + ".xls", OneToManyXls(AlphaMotijheel, receiver));

            web.Post("BtInsertItems", ("tbsettDate", ""));

            Assert.Equal("Settlement Date Error.", Error(web));
            Assert.Null(LoadByReceiver(receiver));
        }

        /// <summary>
        /// Two parses in one session: the first is valid, and the second fails its check digit.
        /// Inserting afterwards finds no items, so the failed parse discarded the earlier rows
        /// instead of keeping them.
        /// </summary>
        [Fact]
        public void FailedUploadDropsTheItemsOfTheUploadBefore()
        {
            var receiver = TestData.Unique("EARLIER ");
            var web = SignIn("maker055");
            web.Get("/Outward/OneToMany.aspx");
            web.Upload("btParseXlsFile", "FileUploadExcel", TestData.Unique("otm") + ".xls", OneToManyXls(AlphaMotijheel, receiver));
            web.Upload("btParseXlsFile", "FileUploadExcel", TestData.Unique("otm") + ".xls", OneToManyXls("020261011", "OTHER"));

            web.Post("BtInsertItems");

            Assert.Equal("No Items", Error(web));
            Assert.Null(LoadByReceiver(receiver));
        }

        /// <summary>
        /// The batch page applies the same settlement-date rule as the one-to-many page.
        /// </summary>
        [Fact]
        public void BatchUploadWithoutASettlementDateInsertsNothing()
        {
            var receiver = TestData.Unique("NODATE ");
            var xls = TestData.Xls(new object[] { "SenderAcc", "SenderName", "RT", "Amount", "Currency", "ReceiverAcc", "ReceiverName", "Priority", "Purpose" },
                new object[] { Customer055, "SHAHIDUL ISLAM", "020261010", "10", "BDT", "3001", receiver, "11", "Rent" });
            var web = SignIn("maker055");
            web.Get("/Outward/EditItemBatch.aspx");
            web.Upload("btParseXlsFile", "FileUploadExcel", TestData.Unique("batch") + ".xls", xls);

            web.Post("BtInsertItems", ("tbsettDate", ""));

            Assert.Equal("Settlement Date Error.", Error(web));
            Assert.Null(LoadByReceiver(receiver));
        }

        /// <summary>
        /// Sends one seeded item with its priority changed on the send page, then checks the signed
        /// pacs.008 it produces.
        /// </summary>
        [Fact]
        public void SentCustomerItemIsWrittenAsSignedPacs008AtTheChosenPriority()
        {
            var item = Item();
            var web = SignIn("sender055");
            web.Get("/Outward/SendItem055.aspx");
            web.PostBack("ctl00$MainContent$linkNormal", null);
            var row = Row(web, item.EdrOutId);

            // The row's ddPriority is posted together with its send link. The chosen 0011 replaces
            // the seeded 0030 both in ServiceLevel and in the file's SvcLvl.
            web.PostBack(row + "$LinkButtonSend", null, (row + "$ddPriority", "0011"));

            Assert.Equal("ID:" + item.EdrOutId + " Message Sent", Error(web));
            Assert.Equal(((int)OutItemStatus.Sent, "0011"), (Load(item.EdrOutId).Status, Load(item.EdrOutId).ServiceLevel));
            var xml = OutFile(item.TransactionId);
            Assert.Contains("<MsgDefIdr>pacs.008.001.04</MsgDefIdr>", xml);
            Assert.Contains("<Signature", xml);
            Assert.Contains("<SvcLvl><Prtry>0011</Prtry></SvcLvl>", xml);
            // The debtor agent account is the own settlement account, the same one the bank form
            // uses as sender.
            Assert.Contains("<DbtrAgtAcct><Id><Othr><Id>055100000001</Id>", xml);
        }

        /// <summary>
        /// Two ticked items for the same receiving bank are sent together in one file.
        /// </summary>
        [Fact]
        public void TickedItemsForOneBankGoAsOneMessage()
        {
            var a = Item();
            var b = Item();
            var web = SignIn("sender055");
            web.Get("/Outward/SendItem055.aspx");
            web.PostBack("ctl00$MainContent$linkNormal", null);

            web.Post("btnSendMultiple", (Row(web, a.EdrOutId) + "$chkRow", "on"), (Row(web, b.EdrOutId) + "$chkRow", "on"));

            Assert.Contains("Item Count:2 :Message Sent", Error(web));
            Assert.Equal((2, 2), (Load(a.EdrOutId).Status, Load(b.EdrOutId).Status));
            // The file is found by content because it is named after only one of the items. Single
            // throws unless exactly one file holds b's id.
            var xml = File.ReadAllText(Directory.GetFiles(OutwardPath, "RTGS_Out_*.xml").Single(f => File.ReadAllText(f).Contains(b.TransactionId)));
            // NbOfTxs is 2, and the same file holds a's transaction id as well.
            Assert.Contains("<NbOfTxs>2</NbOfTxs>", xml);
            Assert.Contains(a.TransactionId, xml);
        }

        /// <summary>
        /// Three rows are ticked. b leaves the queue between listing and posting, and c's own
        /// priority must still reach its file.
        /// </summary>
        [Fact]
        public void TickedItemTakenOffTheQueueMeanwhileIsNotSentAndTheOthersKeepTheirPriority()
        {
            var a = Item();
            var b = Item();
            var c = Item();
            var web = SignIn("sender055");
            web.Get("/Outward/SendItem055.aspx");
            web.PostBack("ctl00$MainContent$linkNormal", null);
            // Row prefixes are read before b's status changes, because the post reuses the page as
            // it was rendered with all three rows.
            var (ra, rb, rc) = (Row(web, a.EdrOutId), Row(web, b.EdrOutId), Row(web, c.EdrOutId));
            // Each ticked row posts its own ddPriority value: b with 0011 and c with 0098.
            new OutwardTransRepo().UpdateEdrOutStatusById(b.EdrOutId, OutItemStatus.Remake); // sent back meanwhile

            web.Post("btnSendMultiple", (ra + "$chkRow", "on"), (rb + "$chkRow", "on"), (rb + "$ddPriority", "0011"),
                (rc + "$chkRow", "on"), (rc + "$ddPriority", "0098"));

            // b stays in Remake, so sending skipped it instead of overwriting its status.
            Assert.Equal((int)OutItemStatus.Remake, Load(b.EdrOutId).Status);
            var xml = File.ReadAllText(Directory.GetFiles(OutwardPath, "RTGS_Out_*.xml").Single(f => File.ReadAllText(f).Contains(c.TransactionId)));
            // c's file must carry 0098, not the 0011 posted for b's row.
            Assert.Contains("<SvcLvl><Prtry>0098</Prtry></SvcLvl>", xml);
        }

        [Fact]
        public void ItemWhoseMessageCannotBeBuiltStaysReadyToSend()
        {
            var item = Item(otherBranch: "010260005"); // bank 010 has no settlement account in the seed
            var web = SignIn("sender055");
            web.Get("/Outward/SendItem055.aspx");
            web.PostBack("ctl00$MainContent$linkNormal", null);

            web.PostBack(Row(web, item.EdrOutId) + "$LinkButtonSend", null);

            // The page reports the failure to build the message instead of a send.
            Assert.Contains("Settlement Acc of Recv Bank Not Found", Error(web));
            // A failed build leaves the item ReadyToSend, so it can be sent later.
            Assert.Equal((int)OutItemStatus.ReadyToSend, Load(item.EdrOutId).Status);
            // The item is moved to Deleted so that it leaves the normal queue for later tests.
            new OutwardTransRepo().UpdateEdrOutStatusById(item.EdrOutId, OutItemStatus.Deleted);
        }

        [Fact]
        public void QueuedItemIsReturnedForRemakeOrDeleted()
        {
            var remade = Item();
            var deleted = Item();
            var web = SignIn("sender055");
            web.Get("/Outward/SendItem055.aspx");
            web.PostBack("ctl00$MainContent$linkNormal", null);

            // LinkButtonRm on the send page returns an item to Remake.
            web.PostBack(Row(web, remade.EdrOutId) + "$LinkButtonRm", null);
            Assert.Equal((int)OutItemStatus.Remake, Load(remade.EdrOutId).Status);
            web.PostBack(Row(web, deleted.EdrOutId) + "$LinkButtonDelete", null);
            // Unlike the maker's delete, which marks the row Deleted, deletion from the send queue
            // removes the row. Any is used because Load would throw on the missing row.
            using (var db = new EFT_NewEntities()) Assert.False(db.EdrOuts.Any(x => x.EdrOutId == deleted.EdrOutId));
        }

        [Fact]
        public void SentBankTransferIsWrittenAsPacs009()
        {
            // The receiving routing number is the one the bank form fills for bank 020, with
            // LocalInstrument 1 marking a bank item.
            var item = Item(localInstrument: 1, otherBranch: "020152019");
            var web = SignIn("sender055");
            // SendItemFiInst055.aspx lists the bank items that the customer send page does not.
            web.Get("/Outward/SendItemFiInst055.aspx");
            web.PostBack("ctl00$MainContent$linkNormal", null);

            web.PostBack(Row(web, item.EdrOutId) + "$LinkButtonSend", null);

            Assert.Equal("ID:" + item.EdrOutId + " Message Sent", Error(web));
            Assert.Equal((int)OutItemStatus.Sent, Load(item.EdrOutId).Status);
            var xml = OutFile(item.TransactionId);
            Assert.Contains("<MsgDefIdr>pacs.009.001.04</MsgDefIdr>", xml);
            Assert.Contains("<Signature", xml);
        }

        /// <summary>
        /// Opening the bank send page must still render the BDT balance label when one currency has
        /// no settlement debtor account.
        /// </summary>
        [Fact]
        public void BankSendPageOpensWithoutASettlementAccountInOneCurrency()
        {
            var web = SignIn("sender055");
            using (var db = new EFT_NewEntities())
            {
                // Every JPY account of the settlement debtor type is retyped for the duration of
                // the page load.
                var jpy = db.BankAccounts.Where(a => a.Currency == "JPY" && a.AcType == SettAccType.SettDebtorAc.ToString()).ToList();
                jpy.ForEach(a => a.AcType = "none");
                db.SaveChanges();
                // finally restores the JPY accounts even if Get throws, so later tests see the
                // seeded accounts.
                try
                {
                    web.Get("/Outward/SendItemFiInst055.aspx");
                }
                finally
                {
                    jpy.ForEach(a => a.AcType = SettAccType.SettDebtorAc.ToString());
                    db.SaveChanges();
                }
            }

            // The BDT label must still show a formatted amount, such as "3,000,000.00 BDT",
            // matched as digits, commas and points.
            Assert.Matches("LabelBdt\"[^>]*>[\\d,.]+ BDT<", web.Html);
        }

        /// <summary>
        /// Each admin button writes a request file for a ticked Sent item under its own prefix.
        /// Only the status request has label text after the id; the other two cases check just
        /// "ID:n : ".
        /// </summary>
        [Theory]
        [InlineData("btnGetStatus", "RTGS_Get_Tx_Req_", "Get Tx Request Generated")]
        [InlineData("btnCancelAll", "RTGS_Cancel_Tx_Req_", "")]
        [InlineData("btnChangePriority", "RTGS_Change_Pty_Tx_Req_", "")]
        public void AdminRequestsForASentItemAreWrittenAsCamtFiles(string button, string prefix, string message)
        {
            var item = Item(status: (int)OutItemStatus.Sent);
            var web = SignIn("admin055");
            web.Get("/Outward/ItemStatus055.aspx");
            // linkSent shows the Sent items, which is where the seeded item appears.
            web.PostBack("ctl00$MainContent$linkSent", null);

            web.Post(button, (Row(web, item.EdrOutId) + "$chkRow", "on"));

            Assert.Contains("ID:" + item.EdrOutId + " : " + message, Error(web));
            // The trailing "_" ties the file to this exact TransactionId, and the file must
            // mention the id.
            Assert.Contains(item.TransactionId, OutFile(item.TransactionId + "_", prefix));
        }

        /// <summary>
        /// A branch user sees its own branch's items of the requested status. The link shows a
        /// count in brackets, for example "For Checker (5)".
        /// </summary>
        [Fact]
        public void BranchStatusListsTheBranchItemsOfAStatus()
        {
            var item = Item(branch: 4, status: (int)OutItemStatus.ForChecker);
            var web = SignIn("branch055");
            web.Get("/Outward/ItemStatusBranch.aspx?type=0&status=" + (int)OutItemStatus.ForChecker);

            Assert.True(web.Has(item.TransactionId));
            Assert.Matches("linkForChecker\"[^>]*>[^<]*\\(\\d+\\)", web.Html);
        }

        /// <summary>
        /// Opened with no type or status, the branch status page links straight to the bank's own
        /// send page.
        /// </summary>
        [Fact]
        public void BranchStatusLinksToTheBanksSendPageOnTheFirstVisit()
        {
            var web = SignIn("branch055");

            web.Get("/Outward/ItemStatusBranch.aspx");

            Assert.Matches("linkSendOutward\"[^>]*href=\"/Outward/SendItem055.aspx\"", web.Html);
        }

        /// <summary>
        /// Remake.aspx chooses the edit page from the item's kind: LocalInstrument 1 opens
        /// EditItemInst055, item type 2 opens LiquidityReturn, and otherwise EditItem055 opens.
        /// </summary>
        [Theory]
        [InlineData(0, 0, "/Outward/EditItem055.aspx?id=")]
        [InlineData(1, 0, "/Outward/EditItemInst055.aspx?id=")]
        [InlineData(0, 2, "/Outward/LiquidityReturn.aspx?id=")]
        public void RemakeOpensTheEditPageOfTheItemsKind(int localInstrument, int itemType, string page)
        {
            // Items and maker are both in branch 4, the branch whose items this maker's Remake
            // list shows.
            var item = Item(branch: 4, status: (int)OutItemStatus.Remake, localInstrument: localInstrument, itemType: itemType);
            var web = SignIn("maker055", 4);
            web.Get("/Outward/Remake.aspx");

            web.PostBack(Row(web, item.EdrOutId) + "$LinkButtonRm", null);
            new OutwardTransRepo().UpdateEdrOutStatusById(item.EdrOutId, OutItemStatus.Deleted); // Remake lists only 10

            Assert.EndsWith(page + item.EdrOutId, web.Url);
        }

        /// <summary>
        /// Returned items are Completed items of ItemType.Return. They open the edit page for their
        /// kind with "&amp;action=new" added.
        /// </summary>
        [Theory]
        [InlineData(0, "/Outward/EditItem055.aspx?id=")]
        [InlineData(1, "/Outward/EditItemInst055.aspx?id=")]
        public void ReturnedItemOpensTheEditPageOfItsKind(int localInstrument, string page)
        {
            var item = Item(branch: 4, status: (int)OutItemStatus.Completed, localInstrument: localInstrument, itemType: (int)ItemType.Return);
            var web = SignIn("maker055", 4); // the maker lists returned items and corrects them
            web.Get("/Outward/InwardReturn.aspx");
            // The grid is paged from page 2 upward until the item is listed. The Assert stops the
            // loop when there is no next page link left.
            for (var n = 2; !web.Lists(item.EdrOutId); n++)
            {
                Assert.True(web.Has("Page$" + n), "returned item not listed");
                web.PostBack("gridviewItems", "Page$" + n);
            }

            // The redirect carries the id and action=new, and web.Url is checked against it.
            web.PostBack(Row(web, item.EdrOutId) + "$LinkButtonRm", null);

            Assert.EndsWith(page + item.EdrOutId + "&action=new", web.Url);
        }

        [Fact]
        public void ItemDetailsShowTheTraceNumberAndAccounts()
        {
            var item = Item();
            // A new session with no sign-in opens the details page.
            var web = new WebSession();
            web.Get("/Outward/ItemDetails.aspx?edrId=" + item.EdrOutId);

            Assert.True(web.Has(item.TransactionId) && web.Has(item.ReceiverName) && web.Has(Customer055));
        }

        [Fact]
        public void RoutingLookUpListsTheBranchesAndShowsTheDistrict()
        {
            // The routing look-up is also opened without signing in.
            var web = new WebSession();
            web.Get("/Outward/GetRoutingNo.aspx");
            web.PostBack("DropDownListBank", null, ("DropDownListBank", "020"));
            // After selecting bank 020, AlphaMotijheel must be one of the branch options.
            Assert.True(web.Has("value=\"" + AlphaMotijheel + "\""));

            web.PostBack("DropDownListBranch", null, ("DropDownListBranch", AlphaMotijheel));

            // The negative look-ahead accepts any word text in labelDist except "Not Found".
            Assert.Matches("labelDist\"[^>]*>(?!Not Found)\\w+", web.Html);
        }
    
        /// <summary>
        /// The maker limit is 1000 BDT with the GBP row removed. 1000.01 BDT is refused, exactly
        /// 1000 is made, and GBP reports -1 and refuses even 1.
        /// </summary>
        [Theory]
        [InlineData("BDT", "1000.01", "Make Limit Exceeded! Limit: 1000.00 BDT")]
        [InlineData("GBP", "1", "Make Limit Exceeded! Limit: -1 GBP")]
        [InlineData("BDT", "1000", "Item Creation Successful.")]
        public void MakerLimitIsPerUserAndCurrency(string currency, string amount, string message)
        {
            var web = SignIn("maker055", bdtLimit: l => l.MakerLimit = 1000);
            web.Get("/Outward/EditItemInst055.aspx");
            // The currency is posted back before the bank, so the form holds the chosen currency
            // when the item is created.
            web.PostBack("ddlCurrency", null, ("ddlCurrency", currency));
            web.PostBack("DropDownListBank", null, ("DropDownListBank", "020"));

            web.Post("btCreateItem", ("tbAmount", amount), ("tbPurpose", "limit"));

            Assert.Equal(message, Error(web));
        }

        /// <summary>
        /// With a send limit of 500, an item of 500 is listed and sent, while 500.01 is hidden.
        /// </summary>
        [Fact]
        public void SenderSeesAndSendsOnlyItemsWithinTheSendLimit()
        {
            var within = Item(amount: 500);
            var above = Item(amount: 500.01m);
            var web = SignIn("sender055", bdtLimit: l => l.SendLimit = 500);
            web.Get("/Outward/SendItem055.aspx");
            web.PostBack("ctl00$MainContent$linkNormal", null);

            Assert.False(web.Lists(above.EdrOutId));
            web.PostBack(Row(web, within.EdrOutId) + "$LinkButtonSend", null);
            Assert.Equal("ID:" + within.EdrOutId + " Message Sent", Error(web));
        }

        /// <summary>
        /// The send click rechecks the status: an item that left ReadyToSend after listing is
        /// refused, and no RTGS_Out_ file is written.
        /// </summary>
        [Fact]
        public void OnlyAReadyToSendItemIsSent()
        {
            var item = Item();
            var web = SignIn("sender055");
            web.Get("/Outward/SendItem055.aspx");
            web.PostBack("ctl00$MainContent$linkNormal", null);
            var row = Row(web, item.EdrOutId);
            new OutwardTransRepo().UpdateEdrOutStatusById(item.EdrOutId, OutItemStatus.Sent); // sent meanwhile by another sender

            web.PostBack(row + "$LinkButtonSend", null);

            Assert.Equal("ID:" + item.EdrOutId + " Not a 'ReadyToSend' Item", Error(web));
            Assert.Empty(Directory.GetFiles(OutwardPath, "RTGS_Out_" + item.TransactionId + "*"));
        }

        /// <summary>
        /// Opening EditItem055 with the id of a ReadyToSend or Sent item shows the refusal and no
        /// delete button.
        /// </summary>
        [Theory]
        [InlineData((int)OutItemStatus.ReadyToSend, "Item status should be 'Remake'")]
        [InlineData((int)OutItemStatus.Sent, "Item status should be 'Remake'")]
        public void OnlyAnItemForRemakeOpensForCorrection(int status, string message)
        {
            var item = Item(status: status);
            var web = SignIn("maker055");
            web.Get("/Outward/EditItem055.aspx?id=" + item.EdrOutId);

            Assert.Equal(message, Error(web));
            Assert.DoesNotContain("btnDeleteItem", web.Html);
        }

        /// <summary>
        /// Only nine-digit numbers pass. An eight-digit number or one containing a letter fails,
        /// and "020261011" fails because only its last digit differs from a valid number.
        /// </summary>
        [Theory]
        [InlineData("020261010", true)]
        [InlineData("055152013", true)]
        [InlineData("020261011", false)]
        [InlineData("02026101", false)]
        [InlineData("02026101A", false)]
        public void RoutingNumberEndsInItsCheckDigit(string routingNo, bool valid)
        {
            Assert.Equal(valid, routingNo.VerifyCheckDigit());
        }

        [Fact]
        public void UploadWithAWrongCheckDigitIsRefusedAndInsertsNothing()
        {
            var receiver = TestData.Unique("BAD ");
            var web = SignIn("maker055");
            web.Get("/Outward/OneToMany.aspx");
            // The file name holds angle brackets so the test can see how the label shows it.
            web.Upload("btParseXlsFile", "FileUploadExcel", "Salaries <draft>.xls", OneToManyXls("020261011", receiver));

            Assert.StartsWith("File name: Salaries &lt;draft&gt;.xls. ", Error(web)); // the file name shows as text
            Assert.Contains("Check Digit Mismatch", Error(web));
            // The refused parse left nothing to insert, so no row with the receiver exists.
            web.Post("BtInsertItems");
            Assert.Equal("No Items", Error(web));
            Assert.Null(LoadByReceiver(receiver));
        }
    }
}
