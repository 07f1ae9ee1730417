/*
 * The Entity Framework Core context of the portal, with one DbSet per table or view and the model
 * wiring in OnModelCreating. OnConfiguring opens PostgreSQL through Npgsql with the
 * EFT_NewEntities connection string unless options were already configured. OnModelCreating sets
 * the keys that naming conventions would not find, the foreign keys with non-conventional names,
 * and four views. BankAccounts alone has a global query filter, bound to the current request's
 * session bank through OwnBankCode, so each signed-in bank sees only its own rows.
 */
namespace Core.DAL.EFTModel
{
    using System.Configuration;
    using Microsoft.EntityFrameworkCore;

    /// <summary>
    /// The database of the portal (PostgreSQL, db/schema.sql). Table names are the names of the sets below and
    /// column names the property names (EF Core defaults); only keys, relationships and the views are configured.
    /// No lazy loading: repositories Include the navigations their callers read.
    /// </summary>
    public class EFT_NewEntities : DbContext
    {
        public DbSet<UserEFT> UserEFTs { get; set; }
        public DbSet<UserLimit> UserLimits { get; set; }
        public DbSet<UserView> UserViews { get; set; }
        public DbSet<Role> Roles { get; set; }
        public DbSet<RolePage> RolePages { get; set; }
        public DbSet<PageE> Pages { get; set; }
        public DbSet<Bank> Banks { get; set; }
        public DbSet<Branch> Branches { get; set; }
        public DbSet<OtherBranch> OtherBranches { get; set; }
        public DbSet<BranchDetails> BranchDetails { get; set; }
        public DbSet<District> Districts { get; set; }
        public DbSet<BankAccount> BankAccounts { get; set; }
        public DbSet<BankAccountOther> BankAccountOthers { get; set; }
        public DbSet<BankAccountBalance052> BankAccountBalance052 { get; set; }
        public DbSet<BankAccountEntry052> BankAccountEntry052 { get; set; }
        public DbSet<EdrOut> EdrOuts { get; set; }
        public DbSet<EdrOutExtra> EdrOutExtras { get; set; }
        public DbSet<EdrOutReturn> EdrOutReturns { get; set; }
        public DbSet<EdrBatchOut> EdrBatchOuts { get; set; }
        public DbSet<EdrIn> EdrIns { get; set; }
        public DbSet<EdrBatchIn> EdrBatchIns { get; set; }
        public DbSet<EdrInReturn> EdrInReturns { get; set; }
        public DbSet<ReturnReason> ReturnReasons { get; set; }
        public DbSet<BranchMessage> BranchMessages { get; set; }
        public DbSet<RtgsMessage> RtgsMessages { get; set; }
        public DbSet<ReqResponse> ReqResponses { get; set; }
        public DbSet<ActionLog> ActionLogs { get; set; }
        public DbSet<Setting> Settings { get; set; }
        public DbSet<PublicHoliday> Holidays { get; set; }
        public DbSet<FileLog> FileLogs { get; set; }
        public DbSet<Sequence> Sequences { get; set; }
        public DbSet<AccountWaive> AccountWaives { get; set; }
        public DbSet<AccountMobile> AccountMobiles { get; set; }
        public DbSet<SmsOut> SmsOuts { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Options configured before this method runs take precedence; only otherwise is the
            // configuration file read.
            if (!optionsBuilder.IsConfigured)
            {
                // A missing EFT_NewEntities entry makes the indexer return null, so this line
                // throws on first use of the context.
                optionsBuilder.UseNpgsql(ConfigurationManager.ConnectionStrings["EFT_NewEntities"].ConnectionString);
            }
        }

        /// <summary>
        /// The signed-in user's bank (Session bank_rt); null outside a request. Both seeded banks' own accounts are in
        /// BankAccounts, and the pages read that set as their own bank's accounts: the query filter below keeps them so.
        /// </summary>
        public string OwnBankCode => System.Web.HttpContext.Current?.Session?[RtgsWeb.Utilities.Settings.BANK_CODE] as string;

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // EF Core reads OwnBankCode from this context instance each time a query runs, not
            // once when the model is built, so the filter follows the session. Example: a session
            // bank of "225" keeps only rows whose BankCode is "225"; a null or empty code, as
            // outside a web request, keeps every row.
            modelBuilder.Entity<BankAccount>().HasQueryFilter(a => string.IsNullOrEmpty(OwnBankCode) || a.BankCode == OwnBankCode);
            modelBuilder.Entity<UserEFT>().HasKey(a => a.UserID);
            modelBuilder.Entity<UserEFT>().HasOne(a => a.Branch).WithMany().HasForeignKey(a => a.BranchID);
            modelBuilder.Entity<UserEFT>().HasOne(a => a.Role).WithMany().HasForeignKey(a => a.RoleID);
            modelBuilder.Entity<UserEFT>().HasMany(a => a.UserLimits).WithOne().HasForeignKey(a => a.UserID);

            modelBuilder.Entity<Role>().HasKey(a => a.RoleID);
            // Composite key: a page can be granted to a role only once, and adding the same pair
            // twice fails on save.
            modelBuilder.Entity<RolePage>().HasKey(a => new { a.RoleID, a.PageID });
            modelBuilder.Entity<PageE>().HasKey(a => a.PageID);
            // Self-reference: a page's children are the pages whose ParentID equals its PageID.
            modelBuilder.Entity<PageE>().HasMany(a => a.PageE1).WithOne().HasForeignKey(a => a.ParentID);

            modelBuilder.Entity<Bank>().HasKey(a => a.BankCode);
            modelBuilder.Entity<Branch>().HasOne(a => a.Bank).WithMany().HasForeignKey(a => a.BankCode);
            modelBuilder.Entity<OtherBranch>().HasKey(a => a.RoutingNo);
            modelBuilder.Entity<OtherBranch>().HasOne(a => a.Bank).WithMany().HasForeignKey(a => a.BankCodeFK);
            modelBuilder.Entity<District>().HasKey(a => a.Code);
            modelBuilder.Entity<BankAccountOther>().HasOne(a => a.Bank).WithMany().HasForeignKey(a => a.BankCode);

            modelBuilder.Entity<EdrOut>().HasOne(a => a.Branch).WithMany().HasForeignKey(a => a.OwnBranch);
            // One-to-one with the foreign key on EdrOutReturn, so EF Core gives EdrOutId a unique
            // index and an outward item has at most one return.
            modelBuilder.Entity<EdrOut>().HasOne(a => a.EdrOutReturn).WithOne().HasForeignKey<EdrOutReturn>(a => a.EdrOutId);
            modelBuilder.Entity<EdrOutExtra>().HasKey(a => a.EdrOutId);
            // The key is the owning EdrOut's id and the caller must set it; without
            // ValueGeneratedNever, EF Core would treat a long key as generated by the database.
            modelBuilder.Entity<EdrOutExtra>().Property(a => a.EdrOutId).ValueGeneratedNever();

            modelBuilder.Entity<EdrIn>().HasOne(a => a.Branch).WithMany().HasForeignKey(a => a.OwnBranch);
            // OtherBank holds the sending bank's code and joins to Bank.BankCode.
            modelBuilder.Entity<EdrIn>().HasOne(a => a.Bank).WithMany().HasForeignKey(a => a.OtherBank);
            modelBuilder.Entity<EdrInReturn>().HasOne(a => a.EdrIn).WithMany().HasForeignKey(a => a.EdrInId);
            // Two relationships to one entity need separate foreign keys: EdrInId for the returned
            // item, and the nullable ReturnEdrInId for its stored copy, which may be absent.
            modelBuilder.Entity<EdrInReturn>().HasOne(a => a.EdrIn1).WithMany().HasForeignKey(a => a.ReturnEdrInId);

            modelBuilder.Entity<BranchMessage>().HasKey(a => a.MessageID);
            // Natural keys from here on: one setting per Key, one holiday per date, one counter
            // per Name, and one waiver or mobile number per account.
            modelBuilder.Entity<Setting>().HasKey(a => a.Key);
            modelBuilder.Entity<PublicHoliday>().HasKey(a => a.HolidayDate);
            modelBuilder.Entity<Sequence>().HasKey(a => a.Name);
            modelBuilder.Entity<AccountWaive>().HasKey(a => a.AccountNo);
            modelBuilder.Entity<AccountMobile>().HasKey(a => a.AccountNo);

            // Views (db/schema.sql), read only.
            modelBuilder.Entity<UserView>().HasKey(a => a.UserID);
            // ToView maps the entity to an existing view, so migrations create no table for it;
            // the key lets EF Core identify and track its rows.
            modelBuilder.Entity<UserView>().ToView("UserView");
            modelBuilder.Entity<BranchDetails>().HasKey(a => a.RoutingNo);
            modelBuilder.Entity<BranchDetails>().ToView("BranchDetails");
            modelBuilder.Entity<EdrBatchOut>().HasKey(a => a.EdrOutId);
            modelBuilder.Entity<EdrBatchOut>().ToView("EdrBatchOut");
            modelBuilder.Entity<EdrBatchIn>().HasKey(a => a.EdrInId);
            modelBuilder.Entity<EdrBatchIn>().ToView("EdrBatchIn");
        }

        /// <summary>
        /// Only adds to the change tracker; the row is written on SaveChanges.
        /// </summary>
        public void AddToOtherBranches(OtherBranch otherBranch)
        {
            OtherBranches.Add(otherBranch);
        }

        public void AddToBankAccountOthers(BankAccountOther bankAccountOther)
        {
            BankAccountOthers.Add(bankAccountOther);
        }
    }
}
