-- Tables and views of the portal (PostgreSQL). Names follow the EF Core model in src/Core/DAL/EFTModel:
-- table = DbSet property name of EFT_NewEntities, column = property name, all quoted PascalCase.
-- Ids the database assigns are bigserial/serial; amounts numeric(18,2); DateTime is timestamp without time zone.
-- Rows seeded with explicit serial ids must move the sequence on (setval) so later inserts do not collide.

-- Banks and branches --------------------------------------------------------------------------------------------

CREATE TABLE "Banks" (
    "BankCode"          varchar PRIMARY KEY,            -- 3-digit prefix of the bank's routing numbers
    "BankName"          varchar,
    "ShortName"         varchar,
    "SwiftCode"         varchar,
    "DefaultRoutingNo"  varchar
);

CREATE TABLE "Branches" (
    "BranchId"          bigserial PRIMARY KEY,
    "BranchName"        varchar,
    "BranchCode"        varchar,
    "BranchShortName"   varchar,
    "RoutingNumber"     varchar,
    "PrivateBranchCode" varchar,
    "Rowstate"          integer NOT NULL DEFAULT 0,     -- 0 active
    "BranchIdCbs"       varchar,                        -- T24 company id
    "IsDefault"         boolean NOT NULL DEFAULT false, -- head-office branch of its bank
    "BankCode"          varchar REFERENCES "Banks" ("BankCode")
);

-- Routing directory of all banks (no foreign key to Banks: imports may bring branches of banks not yet entered).
CREATE TABLE "OtherBranches" (
    "RoutingNo"         varchar PRIMARY KEY,
    "BranchName"        varchar,
    "BankCodeFK"        varchar,
    "Type"              smallint NOT NULL DEFAULT 0     -- RTGSType, 0 invalid
);

CREATE TABLE "Districts" (
    "Code"              varchar PRIMARY KEY,            -- routing number positions 4-5
    "Name"              varchar
);

-- Accounts ----------------------------------------------------------------------------------------------------

CREATE TABLE "BankAccounts" (
    "Id"                bigserial PRIMARY KEY,
    "BankCode"          varchar,
    "AcType"            varchar,                        -- SettAccType name / Constants.Settlement / Constants.ILF
    "Currency"          varchar,
    "Number"            varchar,
    "Balance"           numeric(18,2) NOT NULL DEFAULT 0
);

CREATE TABLE "BankAccountOthers" (
    "Id"                bigserial PRIMARY KEY,
    "BankCode"          varchar,
    "Currency"          varchar,
    "Number"            varchar,
    "AcType"            integer NOT NULL DEFAULT 0,
    "LastUpdate"        timestamp without time zone NOT NULL DEFAULT localtimestamp
);

CREATE TABLE "BankAccountBalance052" (
    "Id"                bigserial PRIMARY KEY,
    "AccId"             bigint NOT NULL REFERENCES "BankAccounts" ("Id"),
    "DateBalance"       timestamp without time zone NOT NULL,
    "CreationTime"      timestamp without time zone NOT NULL DEFAULT localtimestamp,
    "AmountOPBD"        numeric(18,2),
    "AmountCLBD"        numeric(18,2),
    "CrAmount"          numeric(18,2),
    "DrAmount"          numeric(18,2),
    "CrCount"           integer NOT NULL DEFAULT 0,
    "DrCount"           integer NOT NULL DEFAULT 0
);

CREATE TABLE "BankAccountEntry052" (
    "Id"                bigserial PRIMARY KEY,
    "BalanceId"         bigint NOT NULL REFERENCES "BankAccountBalance052" ("Id") ON DELETE CASCADE,
    "EntryTime"         timestamp without time zone NOT NULL DEFAULT localtimestamp,
    "TransactionId"     varchar,
    "CrDr"              varchar,                        -- CRDT / DBIT
    "Amount"            numeric(18,2) NOT NULL DEFAULT 0,
    "Reference"         varchar
);

CREATE TABLE "AccountWaives" (
    "AccountNo"         varchar PRIMARY KEY,
    "CreationTime"      timestamp without time zone NOT NULL DEFAULT localtimestamp
);

CREATE TABLE "AccountMobiles" (
    "AccountNo"         varchar PRIMARY KEY,
    "MobileNo"          varchar,
    "UpdateTime"        timestamp without time zone NOT NULL DEFAULT localtimestamp
);

-- Users, roles, pages -------------------------------------------------------------------------------------------

CREATE TABLE "Roles" (
    "RoleID"            serial PRIMARY KEY,
    "RoleName"          varchar,
    "Description"       varchar                         -- home page, path without the leading slash
);

CREATE TABLE "Pages" (
    "PageID"            serial PRIMARY KEY,
    "PageName"          varchar,
    "PageUrl"           varchar,                        -- path without the leading slash; empty for a heading
    "ParentID"          integer REFERENCES "Pages" ("PageID"),
    "SortOrder"         integer NOT NULL DEFAULT 0
);

CREATE TABLE "RolePages" (
    "RoleID"            integer NOT NULL REFERENCES "Roles" ("RoleID") ON DELETE CASCADE,
    "PageID"            integer NOT NULL REFERENCES "Pages" ("PageID") ON DELETE CASCADE,
    PRIMARY KEY ("RoleID", "PageID")
);

CREATE TABLE "UserEFTs" (
    "UserID"            bigserial PRIMARY KEY,
    "Name"              varchar NOT NULL UNIQUE,        -- login name
    "FullName"          varchar,
    "Code"              varchar,                        -- employee id
    "PhoneNo"           varchar,
    "Password"          bytea,
    "ActivityStatus"    integer NOT NULL DEFAULT 0,     -- 0 active, 2 new, 3 must change password, 4 changed
    "LoginAttempt"      integer,
    "ExpiresOn"         timestamp without time zone NOT NULL,
    "IsDisabled"        boolean NOT NULL DEFAULT false,
    "ModifiedBy"        varchar,                        -- "name:id"
    "ModifiedOn"        timestamp without time zone,
    "BranchID"          bigint NOT NULL REFERENCES "Branches" ("BranchId"),
    "RoleID"            integer NOT NULL REFERENCES "Roles" ("RoleID")
);

CREATE TABLE "UserLimits" (
    "Id"                bigserial PRIMARY KEY,
    "UserID"            bigint NOT NULL REFERENCES "UserEFTs" ("UserID") ON DELETE CASCADE,
    "Currency"          varchar,
    "MakerLimit"        numeric(18,2) NOT NULL DEFAULT 0,
    "CheckerLimit"      numeric(18,2) NOT NULL DEFAULT 0,
    "SendLimit"         numeric(18,2) NOT NULL DEFAULT 0
);

-- Outward items -------------------------------------------------------------------------------------------------

CREATE TABLE "EdrOuts" (
    "EdrOutId"                bigserial PRIMARY KEY,
    "TransactionId"           varchar,
    "ItemType"                integer NOT NULL DEFAULT 0,
    "Status"                  integer NOT NULL DEFAULT 0,
    "LocalInstrument"         integer NOT NULL DEFAULT 0,   -- 0 customer (pacs.008), 1 bank (pacs.009)
    "AdviceNo"                integer NOT NULL DEFAULT 1,
    "Amount"                  numeric(18,2) NOT NULL DEFAULT 0,
    "Currency"                varchar,
    "CategoryPurpose"         varchar,
    "ServiceLevel"            varchar,                      -- priority "0011"/"0030"/"0098"
    "CreationDate"            timestamp without time zone NOT NULL DEFAULT localtimestamp,
    "SettlementDate"          timestamp without time zone NOT NULL DEFAULT localtimestamp,
    "OtherBranch"             varchar,                      -- routing number of the receiving branch
    "OwnBranch"               bigint NOT NULL REFERENCES "Branches" ("BranchId"),
    "ReceiverAccount"         varchar,
    "ReceiverName"            varchar,
    "SenderName"              varchar,
    "SenderAccount"           varchar,
    "MakerName"               varchar,
    "Purpose"                 varchar,
    "InternetBankingId"       varchar,
    "RemittanceInfo"          varchar,
    "InstructionForNextAgent" varchar,
    "SenderEmail"             varchar,
    "ReceiverEmail"           varchar,
    "InstEndToEndId"          varchar,
    "CbsTxIdParking"          varchar                       -- T24 id of the parking transfer
);

CREATE TABLE "EdrOutExtras" (
    "EdrOutId"          bigint PRIMARY KEY REFERENCES "EdrOuts" ("EdrOutId") ON DELETE CASCADE,
    "SenderEmail"       varchar,
    "ReceiverEmail"     varchar,
    "MakerUserId"       bigint
);

CREATE TABLE "EdrOutReturns" (
    "Id"                bigserial PRIMARY KEY,
    "EdrOutId"          bigint NOT NULL UNIQUE REFERENCES "EdrOuts" ("EdrOutId") ON DELETE CASCADE,
    "TransactionId"     varchar,
    "ReturnCode"        varchar,
    "ReturnMessage"     varchar,
    "CreationDate"      timestamp without time zone NOT NULL DEFAULT localtimestamp
);

-- Inward items (rows the RTGS adapter leaves) -------------------------------------------------------------------

CREATE TABLE "EdrIns" (
    "EdrInId"           bigserial PRIMARY KEY,
    "TransactionId"     varchar,
    "MessageId"         varchar,
    "InstructionId"     varchar,
    "EndToEndId"        varchar,
    "ItemType"          integer NOT NULL DEFAULT 0,
    "Status"            integer NOT NULL DEFAULT 0,
    "LocalInstrument"   integer NOT NULL DEFAULT 0,         -- 0 customer (pacs.008), 1 bank (pacs.009)
    "Amount"            numeric(18,2) NOT NULL DEFAULT 0,
    "Currency"          varchar,
    "ServiceLevel"      varchar,
    "CategoryPurpose"   varchar,
    "CreationDate"      timestamp without time zone NOT NULL DEFAULT localtimestamp,
    "SettlementDate"    timestamp without time zone NOT NULL DEFAULT localtimestamp,
    "ReceiverAccount"   varchar,
    "ReceiverName"      varchar,
    "SenderAccount"     varchar,
    "SenderName"        varchar,
    "OtherRtNo"         varchar,                            -- routing number of the sending branch
    "OtherBank"         varchar,                            -- code of the sending bank (Banks."BankCode")
    "OwnBranch"         bigint NOT NULL,                    -- receiving own branch (Branches."BranchId")
    "FilenameItem"      varchar,
    "CbsTxId"           varchar                             -- T24 id of the posting
);

-- EdrInId = the received item returned; ReturnEdrInId = the stored return record (an EdrIns row), see EdrInReturn.cs.
CREATE TABLE "EdrInReturns" (
    "EdrInReturnId"     bigserial PRIMARY KEY,
    "EdrInId"           bigint NOT NULL REFERENCES "EdrIns" ("EdrInId"),
    "ReturnEdrInId"     bigint REFERENCES "EdrIns" ("EdrInId"),
    "Status"            integer NOT NULL DEFAULT 0,
    "ReturnCode"        varchar,
    "ReturnMessage"     varchar,
    "MakerName"         varchar,
    "MessageCbs"        varchar,
    "CreationDate"      timestamp without time zone NOT NULL DEFAULT localtimestamp
);

CREATE TABLE "ReturnReasons" (
    "Id"                serial PRIMARY KEY,
    "GroupName"         varchar,                            -- e.g. ExternalReturnReason1Code
    "Code"              varchar,
    "Name"              varchar,
    "Message"           varchar
);

-- Messages, requests --------------------------------------------------------------------------------------------

CREATE TABLE "BranchMessages" (
    "MessageID"         bigserial PRIMARY KEY,
    "BranchId"          bigint NOT NULL DEFAULT 0,
    "BankCode"          varchar,
    "Subject"           varchar,
    "Message"           varchar,
    "CreationDate"      timestamp without time zone NOT NULL DEFAULT localtimestamp
);

CREATE TABLE "RtgsMessages" (
    "Id"                bigserial PRIMARY KEY,
    "TransactionId"     varchar,
    "OtherBank"         varchar,                            -- first four letters of the other bank's BIC
    "Text"              varchar,
    "IsInward"          boolean NOT NULL DEFAULT false,
    "CreationTime"      timestamp without time zone NOT NULL DEFAULT localtimestamp
);

CREATE TABLE "ReqResponses" (
    "Id"                bigserial PRIMARY KEY,
    "MessageId"         varchar,
    "ReqType"           smallint NOT NULL DEFAULT 0,
    "CreationTime"      timestamp without time zone NOT NULL DEFAULT localtimestamp,
    "Response"          varchar,
    "ResponseTime"      timestamp without time zone
);

CREATE TABLE "SmsOuts" (
    "Id"                bigserial PRIMARY KEY,
    "MobileNo"          varchar,
    "Text"              varchar,
    "Status"            integer NOT NULL DEFAULT 0,
    "CreationTime"      timestamp without time zone NOT NULL DEFAULT localtimestamp
);

-- Logs, settings, holidays, counters ----------------------------------------------------------------------------

CREATE TABLE "ActionLogs" (
    "Id"                bigserial PRIMARY KEY,
    "Details"           varchar,
    "ActionType"        integer NOT NULL DEFAULT 0,
    "UserName"          varchar,
    "ActionTime"        timestamp without time zone NOT NULL DEFAULT localtimestamp
);

CREATE TABLE "Settings" (
    "Key"               varchar PRIMARY KEY,
    "Value"             varchar
);

CREATE TABLE "Holidays" (
    "HolidayDate"       timestamp without time zone PRIMARY KEY,
    "Description"       varchar
);

CREATE TABLE "FileLogs" (
    "Id"                bigserial PRIMARY KEY,
    "FileName"          varchar,
    "FileType"          integer NOT NULL DEFAULT 0,
    "CreationTime"      timestamp without time zone NOT NULL DEFAULT localtimestamp
);

CREATE TABLE "Sequences" (
    "Name"              varchar PRIMARY KEY,
    "Value"             bigint NOT NULL DEFAULT 0
);

-- Views (read only in the model) --------------------------------------------------------------------------------

CREATE VIEW "UserView" AS
SELECT u."UserID", u."Name", u."FullName", u."Code", u."PhoneNo", u."ActivityStatus", u."LoginAttempt",
       u."ExpiresOn", u."IsDisabled", u."ModifiedBy", u."BranchID", b."BranchName", u."RoleID", r."RoleName"
FROM "UserEFTs" u
LEFT JOIN "Branches" b ON b."BranchId" = u."BranchID"
LEFT JOIN "Roles" r ON r."RoleID" = u."RoleID";

CREATE VIEW "BranchDetails" AS
SELECT o."RoutingNo", o."BranchName", o."BankCodeFK" AS "BankCode", o."Type",
       coalesce(o."BranchName", '') || ':' || o."RoutingNo" AS "Details"
FROM "OtherBranches" o;

-- Outward items with the own branch (BranchId = OwnBranch) and the receiving bank/branch (from OtherBranch).
-- Nothing sets InstEndToEndId when an item is made: the transaction id stands in for it (pacs.008/.009 InstrId and
-- the mandatory EndToEndId).
CREATE VIEW "EdrBatchOut" AS
SELECT e."EdrOutId", e."TransactionId", e."ItemType", e."Status", e."LocalInstrument", e."Amount", e."Currency",
       e."CategoryPurpose", e."ServiceLevel", e."CreationDate", e."SettlementDate",
       e."OwnBranch" AS "BranchId", b."RoutingNumber", b."BankCode", b."BranchName",
       substr(e."OtherBranch", 1, 3) AS "OtherBankCode", ob."BankName" AS "OtherBankName",
       ob."SwiftCode" AS "OtherBankSwiftCode", e."OtherBranch" AS "OtherRoutingNo", obr."BranchName" AS "OtherBranchName",
       e."ReceiverAccount", e."ReceiverName", e."SenderAccount", e."SenderName", e."Purpose", e."RemittanceInfo",
       e."InstructionForNextAgent", coalesce(e."InstEndToEndId", e."TransactionId") AS "InstEndToEndId", e."MakerName",
       e."CbsTxIdParking"
FROM "EdrOuts" e
LEFT JOIN "Branches" b ON b."BranchId" = e."OwnBranch"
LEFT JOIN "Banks" ob ON ob."BankCode" = substr(e."OtherBranch", 1, 3)
LEFT JOIN "OtherBranches" obr ON obr."RoutingNo" = e."OtherBranch";

-- Inward items with the own branch (BranchId = OwnBranch) and the sending bank.
CREATE VIEW "EdrBatchIn" AS
SELECT e."EdrInId", e."TransactionId", e."ItemType", e."Status", e."LocalInstrument", e."Amount", e."Currency",
       e."ServiceLevel", e."CategoryPurpose", e."CreationDate", e."SettlementDate",
       e."OwnBranch" AS "BranchId", b."BankCode", b."BranchName", b."RoutingNumber",
       coalesce(e."OtherBank", substr(e."OtherRtNo", 1, 3)) AS "OtherBankCode", sb."BankName" AS "OtherBankName",
       e."OtherRtNo", e."ReceiverAccount", e."ReceiverName", e."SenderAccount", e."SenderName",
       e."FilenameItem", e."CbsTxId"
FROM "EdrIns" e
LEFT JOIN "Branches" b ON b."BranchId" = e."OwnBranch"
LEFT JOIN "Banks" sb ON sb."BankCode" = coalesce(e."OtherBank", substr(e."OtherRtNo", 1, 3));
