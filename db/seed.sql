-- Data of a fresh install (PostgreSQL), after db/schema.sql. Made for the EF Core model in src/Core/DAL/EFTModel.
--
-- Sign-in (passwords are stored as SHA-256 of their ASCII bytes, DALUtilities.GetPasswordByteArray):
--   admin     / Admin@1234   role "Admin 170", Head Office of bank 170 (Test Bank Limited, T24)
--   admin055  / Admin@1234   role "Admin 055", Head Office of bank 055 (Sample Bank Limited, QuaneTec)
--   maker170, checker170, sender170 (Head Office 170), branch170 (Motijheel Branch 170)  / Test@1234
--   maker055, checker055, sender055 (Head Office 055), branch055 (Agrabad Branch 055)    / Test@1234
-- All are active (status 0, not first login), unlocked, password expiry one year ahead.
-- CBS (T24) inputer/authorizer passwords: "rtgspass" (AES, DALSettings.CBS_AES_Key/IV, Base64).
-- Certificate settings: CN "RTGS Portal Test", expiry 31/12/2030 (dd/MM/yyyy), as run.sh setup makes it.
-- Routing numbers: bank(3) district(2) branch(3) check digit (weights 3,7,1,3,7,1,3,7; DALUtilities).
-- Both own banks' accounts are in BankAccounts (the code has one list of own accounts); bank 170's come first.

BEGIN;

-- Banks ----------------------------------------------------------------------------------------------------
INSERT INTO "Banks" ("BankCode", "BankName", "ShortName", "SwiftCode", "DefaultRoutingNo") VALUES ('001', 'Bangladesh Bank', 'BB', 'BBHOBDDH', '001260001');
INSERT INTO "Banks" ("BankCode", "BankName", "ShortName", "SwiftCode", "DefaultRoutingNo") VALUES ('170', 'Test Bank Limited', 'TBL', 'TESTBDDH', '170260000');
INSERT INTO "Banks" ("BankCode", "BankName", "ShortName", "SwiftCode", "DefaultRoutingNo") VALUES ('055', 'Sample Bank Limited', 'SBL', 'SMPLBDDH', '055260002');
INSERT INTO "Banks" ("BankCode", "BankName", "ShortName", "SwiftCode", "DefaultRoutingNo") VALUES ('020', 'Alpha Bank Limited', 'ABL', 'ALPHBDDH', '020260008');
INSERT INTO "Banks" ("BankCode", "BankName", "ShortName", "SwiftCode", "DefaultRoutingNo") VALUES ('030', 'Beta Bank Limited', 'BEBL', 'BETABDDH', '030260001');
INSERT INTO "Banks" ("BankCode", "BankName", "ShortName", "SwiftCode", "DefaultRoutingNo") VALUES ('040', 'Gamma Bank Limited', 'GBL', 'GAMMBDDH', '040260004');
-- the other banks that Outward/Sample.aspx picks its sample messages from
INSERT INTO "Banks" ("BankCode", "BankName", "ShortName", "SwiftCode", "DefaultRoutingNo") VALUES ('010', 'Delta Bank Limited', 'DBL', 'DLTABDDH', '010260005');
INSERT INTO "Banks" ("BankCode", "BankName", "ShortName", "SwiftCode", "DefaultRoutingNo") VALUES ('015', 'Epsilon Bank Limited', 'EBL', 'EPSLBDDH', '015260000');
INSERT INTO "Banks" ("BankCode", "BankName", "ShortName", "SwiftCode", "DefaultRoutingNo") VALUES ('025', 'Zeta Bank Limited', 'ZBL', 'ZETABDDH', '025260003');
INSERT INTO "Banks" ("BankCode", "BankName", "ShortName", "SwiftCode", "DefaultRoutingNo") VALUES ('035', 'Eta Bank Limited', 'ETBL', 'ETABBDDH', '035260006');
INSERT INTO "Banks" ("BankCode", "BankName", "ShortName", "SwiftCode", "DefaultRoutingNo") VALUES ('065', 'Theta Bank Limited', 'TBLT', 'THETBDDH', '065260005');

-- Own branches (head office = IsDefault) ---------------------------------------------------------------------
INSERT INTO "Branches" ("BranchId", "BranchName", "BranchCode", "BranchShortName", "RoutingNumber", "PrivateBranchCode", "Rowstate", "BranchIdCbs", "IsDefault", "BankCode") VALUES (1, 'Head Office', '000', 'HO', '170260000', '0001', 0, 'BD0010001', true, '170');
INSERT INTO "Branches" ("BranchId", "BranchName", "BranchCode", "BranchShortName", "RoutingNumber", "PrivateBranchCode", "Rowstate", "BranchIdCbs", "IsDefault", "BankCode") VALUES (2, 'Motijheel Branch', '101', 'MTJ', '170261012', '0002', 0, 'BD0010002', false, '170');
INSERT INTO "Branches" ("BranchId", "BranchName", "BranchCode", "BranchShortName", "RoutingNumber", "PrivateBranchCode", "Rowstate", "BranchIdCbs", "IsDefault", "BankCode") VALUES (3, 'Head Office', '000', 'HO', '055260002', '0001', 0, NULL, true, '055');
INSERT INTO "Branches" ("BranchId", "BranchName", "BranchCode", "BranchShortName", "RoutingNumber", "PrivateBranchCode", "Rowstate", "BranchIdCbs", "IsDefault", "BankCode") VALUES (4, 'Agrabad Branch', '201', 'AGR', '055152013', '0002', 0, NULL, false, '055');
SELECT setval(pg_get_serial_sequence('"Branches"', 'BranchId'), (SELECT max("BranchId") FROM "Branches"));

-- Routing directory of all banks (Type: 1 local, 2 forex, 3 misc) ----------------------------------------
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('001260001', 'Head Office', '001', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('001151000', 'Chattogram Office', '001', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('170260000', 'Head Office', '170', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('170269001', 'Foreign Exchange Branch', '170', 2);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('170269904', 'Treasury Division', '170', 3);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('170261012', 'Motijheel Branch', '170', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('170152011', 'Agrabad Branch', '170', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('170913014', 'Zindabazar Branch', '170', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('055260002', 'Head Office', '055', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('055269003', 'Foreign Exchange Branch', '055', 2);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('055269906', 'Treasury Division', '055', 3);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('055261014', 'Motijheel Branch', '055', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('055152013', 'Agrabad Branch', '055', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('055913016', 'Zindabazar Branch', '055', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('020260008', 'Head Office', '020', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('020269009', 'Foreign Exchange Branch', '020', 2);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('020269902', 'Treasury Division', '020', 3);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('020261010', 'Motijheel Branch', '020', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('020152019', 'Agrabad Branch', '020', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('020913012', 'Zindabazar Branch', '020', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('030260001', 'Head Office', '030', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('030269002', 'Foreign Exchange Branch', '030', 2);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('030269905', 'Treasury Division', '030', 3);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('030261013', 'Motijheel Branch', '030', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('030152012', 'Agrabad Branch', '030', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('030913015', 'Zindabazar Branch', '030', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('040260004', 'Head Office', '040', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('040269005', 'Foreign Exchange Branch', '040', 2);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('040269908', 'Treasury Division', '040', 3);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('040261016', 'Motijheel Branch', '040', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('040152015', 'Agrabad Branch', '040', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('040913018', 'Zindabazar Branch', '040', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('010260005', 'Head Office', '010', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('015260000', 'Head Office', '015', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('025260003', 'Head Office', '025', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('035260006', 'Head Office', '035', 1);
INSERT INTO "OtherBranches" ("RoutingNo", "BranchName", "BankCodeFK", "Type") VALUES ('065260005', 'Head Office', '065', 1);

-- Districts (routing number positions 4-5) -----------------------------------------------------------------
INSERT INTO "Districts" ("Code", "Name") VALUES ('26', 'Dhaka');
INSERT INTO "Districts" ("Code", "Name") VALUES ('15', 'Chattogram');
INSERT INTO "Districts" ("Code", "Name") VALUES ('91', 'Sylhet');
INSERT INTO "Districts" ("Code", "Name") VALUES ('81', 'Rajshahi');
INSERT INTO "Districts" ("Code", "Name") VALUES ('47', 'Khulna');
INSERT INTO "Districts" ("Code", "Name") VALUES ('06', 'Barishal');
INSERT INTO "Districts" ("Code", "Name") VALUES ('33', 'Gazipur');
INSERT INTO "Districts" ("Code", "Name") VALUES ('67', 'Narayanganj');

-- Own accounts at the central bank: settlement ("S") and ILF ("ILF") per currency ------------------------
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('170', 'S', 'BDT', '170100000001', 5000000000);
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('170', 'S', 'USD', '170100000002', 10000000);
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('170', 'S', 'EUR', '170100000003', 10000000);
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('170', 'S', 'JPY', '170100000004', 5000000000);
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('170', 'S', 'GBP', '170100000005', 10000000);
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('170', 'ILF', 'BDT', '170200000001', 0);
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('170', 'ILF', 'USD', '170200000002', 0);
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('170', 'ILF', 'EUR', '170200000003', 0);
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('170', 'ILF', 'JPY', '170200000004', 0);
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('170', 'ILF', 'GBP', '170200000005', 0);
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('055', 'S', 'BDT', '055100000001', 5000000000);
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('055', 'S', 'USD', '055100000002', 10000000);
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('055', 'S', 'EUR', '055100000003', 10000000);
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('055', 'S', 'JPY', '055100000004', 5000000000);
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('055', 'S', 'GBP', '055100000005', 10000000);
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('055', 'ILF', 'BDT', '055200000001', 0);
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('055', 'ILF', 'USD', '055200000002', 0);
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('055', 'ILF', 'EUR', '055200000003', 0);
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('055', 'ILF', 'JPY', '055200000004', 0);
INSERT INTO "BankAccounts" ("BankCode", "AcType", "Currency", "Number", "Balance") VALUES ('055', 'ILF', 'GBP', '055200000005', 0);

-- Settlement accounts of the other banks (each own bank is an other bank to the other one) -----------------
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('170', 'BDT', '170100000001', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('170', 'USD', '170100000002', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('170', 'EUR', '170100000003', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('170', 'JPY', '170100000004', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('170', 'GBP', '170100000005', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('055', 'BDT', '055100000001', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('055', 'USD', '055100000002', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('055', 'EUR', '055100000003', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('055', 'JPY', '055100000004', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('055', 'GBP', '055100000005', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('020', 'BDT', '020100000001', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('020', 'USD', '020100000002', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('020', 'EUR', '020100000003', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('020', 'JPY', '020100000004', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('020', 'GBP', '020100000005', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('030', 'BDT', '030100000001', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('030', 'USD', '030100000002', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('030', 'EUR', '030100000003', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('030', 'JPY', '030100000004', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('030', 'GBP', '030100000005', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('040', 'BDT', '040100000001', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('040', 'USD', '040100000002', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('040', 'EUR', '040100000003', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('040', 'JPY', '040100000004', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('040', 'GBP', '040100000005', 0, localtimestamp);
-- Bangladesh Bank's own accounts: the receiver of NBR (customs) payments and of items to its branches
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('001', 'BDT', '001100000001', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('001', 'USD', '001100000002', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('001', 'EUR', '001100000003', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('001', 'JPY', '001100000004', 0, localtimestamp);
INSERT INTO "BankAccountOthers" ("BankCode", "Currency", "Number", "AcType", "LastUpdate") VALUES ('001', 'GBP', '001100000005', 0, localtimestamp);

-- Pages: headings (no PageUrl) and their pages; PageUrl = the page file, case as on disk -------------------
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (1, 'Home', '', NULL, 1);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (2, 'Dashboard', 'About.aspx', 1, 1);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (3, 'Branch Dashboard', 'BranchHome.aspx', 1, 2);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (4, 'Outward', '', NULL, 2);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (5, 'Customer Transfer (170)', 'Outward/EditItem170.aspx', 4, 1);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (6, 'Customer Transfer (055)', 'Outward/EditItem055.aspx', 4, 2);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (7, 'Bank Transfer (170)', 'Outward/EditItemInst170.aspx', 4, 3);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (8, 'Bank Transfer (055)', 'Outward/EditItemInst055.aspx', 4, 4);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (9, 'NBR Payment (170)', 'Outward/NBRPayment170.aspx', 4, 5);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (10, 'NBR Payment (055)', 'Outward/NBRPayment055.aspx', 4, 6);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (11, 'NBR Payment Bulk (170)', 'Outward/NBRPaymentBulk170.aspx', 4, 7);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (12, 'One To Many (170)', 'Outward/OneToMany170.aspx', 4, 8);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (13, 'One To Many', 'Outward/OneToMany.aspx', 4, 9);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (14, 'Batch Upload', 'Outward/EditItemBatch.aspx', 4, 10);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (15, 'ILF Return', 'Outward/LiquidityReturn.aspx', 4, 11);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (16, 'Remake', 'Outward/Remake.aspx', 4, 12);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (17, 'Check Outward (170)', 'Outward/CheckItem170.aspx', 4, 13);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (18, 'Send Outward (170)', 'Outward/SendItem170.aspx', 4, 14);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (19, 'Send Outward (055)', 'Outward/SendItem055.aspx', 4, 15);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (20, 'Send Bank Transfer (055)', 'Outward/SendItemFiInst055.aspx', 4, 16);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (21, 'Send By FTP', 'Outward/SendByFtp.aspx', 4, 17);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (22, 'Returned Outward Items', 'Outward/InwardReturn.aspx', 4, 18);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (23, 'Outward Status (170)', 'Outward/ItemStatus170.aspx', 4, 19);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (24, 'Outward Status (055)', 'Outward/ItemStatus055.aspx', 4, 20);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (25, 'Outward Status (Branch)', 'Outward/ItemStatusBranch.aspx', 4, 21);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (26, 'Item Details', 'Outward/ItemDetails.aspx', 4, 22);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (27, 'Routing Numbers', 'Outward/GetRoutingNo.aspx', 4, 23);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (28, 'Outward API', 'Outward/OutwardAPI.aspx', 4, 24);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (29, 'Sample', 'Outward/Sample.aspx', 4, 25);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (30, 'Inward', '', NULL, 3);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (31, 'Inward Maker (170)', 'Inward/MakeItem170.aspx', 30, 1);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (32, 'Inward Maker (055)', 'Inward/MakeItem055.aspx', 30, 2);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (33, 'Inward Maker Process', 'Inward/MakeItemProcess.aspx', 30, 3);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (34, 'Inward Checker (170)', 'Inward/CheckItem170.aspx', 30, 4);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (35, 'Inward Checker', 'Inward/CheckItem.aspx', 30, 5);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (36, 'Inward Checker Process', 'Inward/CheckItemProcess.aspx', 30, 6);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (37, 'Send Inward Return', 'Inward/SendReturn.aspx', 30, 7);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (38, 'Repair Inward', 'Inward/RepairIn.aspx', 30, 8);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (39, 'Inward Status (170)', 'Inward/ItemStatus170.aspx', 30, 9);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (40, 'Inward Status (055)', 'Inward/ItemStatus055.aspx', 30, 10);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (41, 'Inward Status (Branch)', 'Inward/ItemStatusBranch.aspx', 30, 11);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (42, 'ILF Status', 'Inward/IlfStatus.aspx', 30, 12);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (43, 'Message', '', NULL, 4);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (44, 'Branch Messages', 'Message/ViewMessage.aspx', 43, 1);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (45, 'Create Branch Message', 'Message/CreateMessage.aspx', 43, 2);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (46, 'Bank Messages', 'Message/MessageBank.aspx', 43, 3);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (47, 'Business Day', 'Message/BusinessDay.aspx', 43, 4);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (48, 'Settlement Report', 'Message/SettlementReport.aspx', 43, 5);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (49, 'Report', '', NULL, 5);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (50, 'Outward Report', 'Report/ReportOutward.aspx', 49, 1);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (51, 'Inward Report', 'Report/ReportInward.aspx', 49, 2);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (52, 'Admin', '', NULL, 6);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (53, 'Users', 'Admin/User.aspx', 52, 1);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (54, 'Approve Users', 'Admin/UserApprove.aspx', 52, 2);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (55, 'Locked Users', 'Admin/UserLockedManag.aspx', 52, 3);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (56, 'Roles', 'Admin/RoleManagement.aspx', 52, 4);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (57, 'Branches', 'Admin/BranchManagement.aspx', 52, 5);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (58, 'Other Banks', 'Admin/OtherBranchesMgmt.aspx', 52, 6);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (59, 'Holidays', 'Admin/Holiday.aspx', 52, 7);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (60, 'Settings', 'Admin/RtgsSettings.aspx', 52, 8);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (61, 'CBS Settings', 'Admin/CBSSetting.aspx', 52, 9);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (62, 'Certificate', 'Admin/CertManager.aspx', 52, 10);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (63, 'Action Log', 'Admin/ActionLogPage.aspx', 52, 11);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (64, 'Charge Waive', 'Admin/AccountWaive.aspx', 52, 12);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (65, 'Search', 'Admin/Search.aspx', 52, 13);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (66, 'Service Test', 'Admin/ServiceTest.aspx', 52, 14);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (67, 'Account', '', NULL, 7);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (68, 'Change Password', 'ChPass.aspx', 67, 1);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (69, 'Logout', 'Logout.aspx', 67, 2);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (70, 'Login', 'Login.aspx', 67, 3);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (71, 'Start', 'Default.aspx', 67, 4);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (72, 'Unauthorized', 'UnAuthorized.aspx', 67, 5);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (73, 'Other', '', NULL, 8);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (74, 'Help', 'Help/Help.aspx', 73, 1);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (75, 'Outward API (IB)', 'Api/OutwardApiIB.aspx', 73, 2);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (76, 'Transactions By Account API', 'Api/TxByAcc.aspx', 73, 3);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (77, 'Sign Test', 'Test/Sign.aspx', 73, 4);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (78, 'EFT Login', 'EFT_Proj/Account/Login.aspx', 73, 5);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (79, 'EFT Register', 'EFT_Proj/Account/Register.aspx', 73, 6);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (80, 'EFT Change Password', 'EFT_Proj/Account/ChangePassword.aspx', 73, 7);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (81, 'EFT Change Password Success', 'EFT_Proj/Account/ChangePasswordSuccess.aspx', 73, 8);
INSERT INTO "Pages" ("PageID", "PageName", "PageUrl", "ParentID", "SortOrder") VALUES (82, 'Check Outward', 'Outward/CheckItem.aspx', 4, 13);
SELECT setval(pg_get_serial_sequence('"Pages"', 'PageID'), (SELECT max("PageID") FROM "Pages"));

-- Roles (Description = home page) and their pages --------------------------------------------------------------
INSERT INTO "Roles" ("RoleID", "RoleName", "Description") VALUES (1, 'Admin 170', 'About.aspx');
INSERT INTO "Roles" ("RoleID", "RoleName", "Description") VALUES (2, 'Maker 170', 'BranchHome.aspx');
INSERT INTO "Roles" ("RoleID", "RoleName", "Description") VALUES (3, 'Checker 170', 'About.aspx');
INSERT INTO "Roles" ("RoleID", "RoleName", "Description") VALUES (4, 'Sender 170', 'About.aspx');
INSERT INTO "Roles" ("RoleID", "RoleName", "Description") VALUES (5, 'Branch 170', 'BranchHome.aspx');
INSERT INTO "Roles" ("RoleID", "RoleName", "Description") VALUES (6, 'Admin 055', 'About.aspx');
INSERT INTO "Roles" ("RoleID", "RoleName", "Description") VALUES (7, 'Maker 055', 'BranchHome.aspx');
INSERT INTO "Roles" ("RoleID", "RoleName", "Description") VALUES (8, 'Checker 055', 'About.aspx');
INSERT INTO "Roles" ("RoleID", "RoleName", "Description") VALUES (9, 'Sender 055', 'About.aspx');
INSERT INTO "Roles" ("RoleID", "RoleName", "Description") VALUES (10, 'Branch 055', 'BranchHome.aspx');
SELECT setval(pg_get_serial_sequence('"Roles"', 'RoleID'), (SELECT max("RoleID") FROM "Roles"));
INSERT INTO "RolePages" ("RoleID", "PageID") SELECT 1, p FROM unnest(ARRAY[2, 3, 5, 7, 9, 11, 12, 13, 14, 15, 16, 17, 82, 18, 21, 22, 23, 25, 26, 27, 28, 29, 31, 33, 34, 35, 36, 37, 38, 39, 41, 42, 44, 45, 46, 47, 48, 50, 51, 53, 54, 55, 56, 57, 58, 59, 60, 61, 62, 63, 64, 65, 66, 68, 69, 74, 75, 76, 77]) AS p;  -- Admin 170
INSERT INTO "RolePages" ("RoleID", "PageID") SELECT 2, p FROM unnest(ARRAY[3, 5, 7, 9, 11, 12, 14, 15, 16, 22, 25, 26, 27, 31, 33, 41, 44, 50, 51, 68, 69, 74]) AS p;  -- Maker 170
INSERT INTO "RolePages" ("RoleID", "PageID") SELECT 3, p FROM unnest(ARRAY[2, 17, 82, 23, 26, 34, 36, 38, 39, 44, 50, 51, 68, 69, 74]) AS p;  -- Checker 170
INSERT INTO "RolePages" ("RoleID", "PageID") SELECT 4, p FROM unnest(ARRAY[2, 18, 21, 22, 23, 26, 37, 39, 42, 44, 46, 47, 48, 50, 51, 68, 69, 74]) AS p;  -- Sender 170
INSERT INTO "RolePages" ("RoleID", "PageID") SELECT 5, p FROM unnest(ARRAY[3, 25, 26, 41, 44, 50, 51, 68, 69, 74]) AS p;  -- Branch 170
INSERT INTO "RolePages" ("RoleID", "PageID") SELECT 6, p FROM unnest(ARRAY[2, 3, 6, 8, 10, 13, 14, 15, 16, 82, 19, 20, 21, 22, 24, 25, 26, 27, 28, 29, 32, 33, 35, 36, 37, 38, 40, 41, 42, 44, 45, 46, 47, 48, 50, 51, 53, 54, 55, 56, 57, 58, 59, 60, 61, 62, 63, 64, 65, 66, 68, 69, 74, 75, 76, 77]) AS p;  -- Admin 055
INSERT INTO "RolePages" ("RoleID", "PageID") SELECT 7, p FROM unnest(ARRAY[3, 6, 8, 10, 13, 14, 15, 16, 22, 25, 26, 27, 32, 33, 41, 44, 50, 51, 68, 69, 74]) AS p;  -- Maker 055
INSERT INTO "RolePages" ("RoleID", "PageID") SELECT 8, p FROM unnest(ARRAY[2, 82, 24, 26, 35, 36, 38, 40, 44, 50, 51, 68, 69, 74]) AS p;  -- Checker 055
INSERT INTO "RolePages" ("RoleID", "PageID") SELECT 9, p FROM unnest(ARRAY[2, 19, 20, 21, 22, 24, 26, 37, 40, 42, 44, 46, 47, 48, 50, 51, 68, 69, 74]) AS p;  -- Sender 055
INSERT INTO "RolePages" ("RoleID", "PageID") SELECT 10, p FROM unnest(ARRAY[3, 25, 26, 41, 44, 50, 51, 68, 69, 74]) AS p;  -- Branch 055

-- Users and their limits per currency --------------------------------------------------------------------------
INSERT INTO "UserEFTs" ("UserID", "Name", "FullName", "Code", "PhoneNo", "Password", "ActivityStatus", "LoginAttempt", "ExpiresOn", "IsDisabled", "ModifiedBy", "ModifiedOn", "BranchID", "RoleID") VALUES (1, 'admin', 'Admin 170', 'E17001', '01711000001', decode('bc78e58d55cde1346e68f8e5fe588dedf62fa457aa646a500a53347faff6ee24', 'hex'), 0, 0, localtimestamp + interval '365 days', false, NULL, localtimestamp, 1, 1);
INSERT INTO "UserEFTs" ("UserID", "Name", "FullName", "Code", "PhoneNo", "Password", "ActivityStatus", "LoginAttempt", "ExpiresOn", "IsDisabled", "ModifiedBy", "ModifiedOn", "BranchID", "RoleID") VALUES (2, 'maker170', 'Maker 170', 'E17002', '01711000002', decode('849f1575ccfbf3a4d6cf00e6c5641b7fd4da2ed3e212c2d79ba9161a5a432ff0', 'hex'), 0, 0, localtimestamp + interval '365 days', false, NULL, localtimestamp, 1, 2);
INSERT INTO "UserEFTs" ("UserID", "Name", "FullName", "Code", "PhoneNo", "Password", "ActivityStatus", "LoginAttempt", "ExpiresOn", "IsDisabled", "ModifiedBy", "ModifiedOn", "BranchID", "RoleID") VALUES (3, 'checker170', 'Checker 170', 'E17003', '01711000003', decode('849f1575ccfbf3a4d6cf00e6c5641b7fd4da2ed3e212c2d79ba9161a5a432ff0', 'hex'), 0, 0, localtimestamp + interval '365 days', false, NULL, localtimestamp, 1, 3);
INSERT INTO "UserEFTs" ("UserID", "Name", "FullName", "Code", "PhoneNo", "Password", "ActivityStatus", "LoginAttempt", "ExpiresOn", "IsDisabled", "ModifiedBy", "ModifiedOn", "BranchID", "RoleID") VALUES (4, 'sender170', 'Sender 170', 'E17004', '01711000004', decode('849f1575ccfbf3a4d6cf00e6c5641b7fd4da2ed3e212c2d79ba9161a5a432ff0', 'hex'), 0, 0, localtimestamp + interval '365 days', false, NULL, localtimestamp, 1, 4);
INSERT INTO "UserEFTs" ("UserID", "Name", "FullName", "Code", "PhoneNo", "Password", "ActivityStatus", "LoginAttempt", "ExpiresOn", "IsDisabled", "ModifiedBy", "ModifiedOn", "BranchID", "RoleID") VALUES (5, 'branch170', 'Branch 170', 'E17005', '01711000005', decode('849f1575ccfbf3a4d6cf00e6c5641b7fd4da2ed3e212c2d79ba9161a5a432ff0', 'hex'), 0, 0, localtimestamp + interval '365 days', false, NULL, localtimestamp, 2, 5);
INSERT INTO "UserEFTs" ("UserID", "Name", "FullName", "Code", "PhoneNo", "Password", "ActivityStatus", "LoginAttempt", "ExpiresOn", "IsDisabled", "ModifiedBy", "ModifiedOn", "BranchID", "RoleID") VALUES (6, 'admin055', 'Admin 055', 'E05506', '01711000006', decode('bc78e58d55cde1346e68f8e5fe588dedf62fa457aa646a500a53347faff6ee24', 'hex'), 0, 0, localtimestamp + interval '365 days', false, NULL, localtimestamp, 3, 6);
INSERT INTO "UserEFTs" ("UserID", "Name", "FullName", "Code", "PhoneNo", "Password", "ActivityStatus", "LoginAttempt", "ExpiresOn", "IsDisabled", "ModifiedBy", "ModifiedOn", "BranchID", "RoleID") VALUES (7, 'maker055', 'Maker 055', 'E05507', '01711000007', decode('849f1575ccfbf3a4d6cf00e6c5641b7fd4da2ed3e212c2d79ba9161a5a432ff0', 'hex'), 0, 0, localtimestamp + interval '365 days', false, NULL, localtimestamp, 3, 7);
INSERT INTO "UserEFTs" ("UserID", "Name", "FullName", "Code", "PhoneNo", "Password", "ActivityStatus", "LoginAttempt", "ExpiresOn", "IsDisabled", "ModifiedBy", "ModifiedOn", "BranchID", "RoleID") VALUES (8, 'checker055', 'Checker 055', 'E05508', '01711000008', decode('849f1575ccfbf3a4d6cf00e6c5641b7fd4da2ed3e212c2d79ba9161a5a432ff0', 'hex'), 0, 0, localtimestamp + interval '365 days', false, NULL, localtimestamp, 3, 8);
INSERT INTO "UserEFTs" ("UserID", "Name", "FullName", "Code", "PhoneNo", "Password", "ActivityStatus", "LoginAttempt", "ExpiresOn", "IsDisabled", "ModifiedBy", "ModifiedOn", "BranchID", "RoleID") VALUES (9, 'sender055', 'Sender 055', 'E05509', '01711000009', decode('849f1575ccfbf3a4d6cf00e6c5641b7fd4da2ed3e212c2d79ba9161a5a432ff0', 'hex'), 0, 0, localtimestamp + interval '365 days', false, NULL, localtimestamp, 3, 9);
INSERT INTO "UserEFTs" ("UserID", "Name", "FullName", "Code", "PhoneNo", "Password", "ActivityStatus", "LoginAttempt", "ExpiresOn", "IsDisabled", "ModifiedBy", "ModifiedOn", "BranchID", "RoleID") VALUES (10, 'branch055', 'Branch 055', 'E05510', '017110000010', decode('849f1575ccfbf3a4d6cf00e6c5641b7fd4da2ed3e212c2d79ba9161a5a432ff0', 'hex'), 0, 0, localtimestamp + interval '365 days', false, NULL, localtimestamp, 4, 10);
SELECT setval(pg_get_serial_sequence('"UserEFTs"', 'UserID'), (SELECT max("UserID") FROM "UserEFTs"));
INSERT INTO "UserLimits" ("UserID", "Currency", "MakerLimit", "CheckerLimit", "SendLimit")
SELECT u."UserID", l.c, l.v, l.v, l.v FROM "UserEFTs" u CROSS JOIN (VALUES ('BDT', 100000000::numeric), ('USD', 1000000::numeric), ('EUR', 1000000::numeric), ('JPY', 100000000::numeric), ('GBP', 1000000::numeric)) AS l(c, v);

-- Return reasons (Name and Message are "CODE : text", as the returns store and the builders read) -----------
INSERT INTO "ReturnReasons" ("GroupName", "Code", "Name", "Message") VALUES ('ExternalReturnReason1Code', 'AC01', 'AC01 : IncorrectAccountNumber', 'AC01 : IncorrectAccountNumber');
INSERT INTO "ReturnReasons" ("GroupName", "Code", "Name", "Message") VALUES ('ExternalReturnReason1Code', 'AC03', 'AC03 : InvalidCreditorAccountNumber', 'AC03 : InvalidCreditorAccountNumber');
INSERT INTO "ReturnReasons" ("GroupName", "Code", "Name", "Message") VALUES ('ExternalReturnReason1Code', 'AC04', 'AC04 : ClosedAccountNumber', 'AC04 : ClosedAccountNumber');
INSERT INTO "ReturnReasons" ("GroupName", "Code", "Name", "Message") VALUES ('ExternalReturnReason1Code', 'AC06', 'AC06 : BlockedAccount', 'AC06 : BlockedAccount');
INSERT INTO "ReturnReasons" ("GroupName", "Code", "Name", "Message") VALUES ('ExternalReturnReason1Code', 'AG01', 'AG01 : TransactionForbidden', 'AG01 : TransactionForbidden');
INSERT INTO "ReturnReasons" ("GroupName", "Code", "Name", "Message") VALUES ('ExternalReturnReason1Code', 'AM04', 'AM04 : InsufficientFunds', 'AM04 : InsufficientFunds');
INSERT INTO "ReturnReasons" ("GroupName", "Code", "Name", "Message") VALUES ('ExternalReturnReason1Code', 'AM05', 'AM05 : Duplication', 'AM05 : Duplication');
INSERT INTO "ReturnReasons" ("GroupName", "Code", "Name", "Message") VALUES ('ExternalReturnReason1Code', 'BE01', 'BE01 : InconsistentWithEndCustomer', 'BE01 : InconsistentWithEndCustomer');
INSERT INTO "ReturnReasons" ("GroupName", "Code", "Name", "Message") VALUES ('ExternalReturnReason1Code', 'DUPL', 'DUPL : DuplicatePayment', 'DUPL : DuplicatePayment');
INSERT INTO "ReturnReasons" ("GroupName", "Code", "Name", "Message") VALUES ('ExternalReturnReason1Code', 'FOCR', 'FOCR : FollowingCancellationRequest', 'FOCR : FollowingCancellationRequest');
INSERT INTO "ReturnReasons" ("GroupName", "Code", "Name", "Message") VALUES ('ExternalReturnReason1Code', 'MS03', 'MS03 : NotSpecifiedReasonAgentGenerated', 'MS03 : NotSpecifiedReasonAgentGenerated');
INSERT INTO "ReturnReasons" ("GroupName", "Code", "Name", "Message") VALUES ('ExternalReturnReason1Code', 'NARR', 'NARR : Narrative', 'NARR : Narrative');
INSERT INTO "ReturnReasons" ("GroupName", "Code", "Name", "Message") VALUES ('ExternalReturnReason1Code', 'RC01', 'RC01 : BankIdentifierIncorrect', 'RC01 : BankIdentifierIncorrect');
INSERT INTO "ReturnReasons" ("GroupName", "Code", "Name", "Message") VALUES ('ExternalReturnReason1Code', 'RR04', 'RR04 : RegulatoryReason', 'RR04 : RegulatoryReason');

-- Settings ---------------------------------------------------------------------------------------------------
INSERT INTO "Settings" ("Key", "Value") VALUES ('Stop', '0');  -- 1 = sign-in stopped, showing Message
INSERT INTO "Settings" ("Key", "Value") VALUES ('Message', 'The portal is closed for maintenance.');
INSERT INTO "Settings" ("Key", "Value") VALUES ('EnableNotice', '0');  -- 1 = the login page shows Notice
INSERT INTO "Settings" ("Key", "Value") VALUES ('Notice', 'Welcome to the RTGS portal.');
INSERT INTO "Settings" ("Key", "Value") VALUES ('PasswordExpiry', '90');  -- days (30-90)
INSERT INTO "Settings" ("Key", "Value") VALUES ('PasswordMinLength', '8');
INSERT INTO "Settings" ("Key", "Value") VALUES ('PasswordSpecialChar', 'Yes');  -- Yes / No
INSERT INTO "Settings" ("Key", "Value") VALUES ('BalanceEnquiryInterval', '5');
INSERT INTO "Settings" ("Key", "Value") VALUES ('StartTimeTx', '0.00');  -- h.mm, window of TimeBasedAccess (all day)
INSERT INTO "Settings" ("Key", "Value") VALUES ('EndTimeTx', '23.59');
INSERT INTO "Settings" ("Key", "Value") VALUES ('StopOutward', 'No');  -- Yes stops outward work
INSERT INTO "Settings" ("Key", "Value") VALUES ('BranchOutRetTime', '23:59');  -- HH:mm, end of the inward maker/return work of the day
INSERT INTO "Settings" ("Key", "Value") VALUES ('IsFridayOpen', 'false');  -- weekly holidays (used when CheckHoliday is on)
INSERT INTO "Settings" ("Key", "Value") VALUES ('IsSaturdayOpen', 'false');
INSERT INTO "Settings" ("Key", "Value") VALUES ('CertificateCn', 'RTGS Portal Test');
INSERT INTO "Settings" ("Key", "Value") VALUES ('CertificateExpiry', '31/12/2030');  -- run.sh setup makes the certificate to match
INSERT INTO "Settings" ("Key", "Value") VALUES ('CBS_Inputer_Pass', 'mIBpWSHb2obOV8H6lXqIFw==');
INSERT INTO "Settings" ("Key", "Value") VALUES ('CBS_Authorizer_Pass', 'mIBpWSHb2obOV8H6lXqIFw==');

COMMIT;
