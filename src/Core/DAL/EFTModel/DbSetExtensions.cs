namespace Core.DAL.EFTModel
{
    using Microsoft.EntityFrameworkCore;

    /// <summary>
    /// The ObjectSet method name the pages use, on EF Core sets.
    /// </summary>
    public static class DbSetExtensions
    {
        public static void AddObject<T>(this DbSet<T> set, T entity) where T : class
        {
            set.Add(entity);
        }
    }
}
