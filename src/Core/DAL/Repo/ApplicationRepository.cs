namespace Core.DAL.Repo
{
    using System.Collections.Generic;
    using System.Linq;
    using Core.DAL.EFTModel;

    /// <summary>
    /// Lookups cached in Application: return reasons and districts.
    /// </summary>
    public class ApplicationRepository : RepositoryBase
    {
        public List<ReturnReason> GetReturnReasonsByGroupList(string group)
        {
            Begin();
            return DB.ReturnReasons.Where(a => a.GroupName == group).OrderBy(a => a.Code).ToList();
        }

        /// <summary>District names keyed by the 2-digit district code of routing numbers.</summary>
        public Dictionary<string, string> GetDistrictList()
        {
            Begin();
            return DB.Districts.ToList().ToDictionary(a => a.Code, a => a.Name);
        }
    }
}
