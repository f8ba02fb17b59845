/*
 * Gives each repository instance its own JdeContext with generic find, add, save and explicit
 * transaction calls; additions stay pending until Save, and Dispose releases the context.
 */
using System;
using Microsoft.EntityFrameworkCore;

namespace Database.Repositories
{
    public class BaseRepository<T> : IDisposable where T : class
    {
        protected JdeContext Context = new JdeContext();

        public T Find(params object[] KeyValues)
        {
            // Looks among tracked entities before querying; key values follow the key's column
            // order, four for TRC_ITEM_AVAILABILITY.
            return Context.Set<T>().Find(KeyValues);
        }

        public void AddEntry(T Entry)
        {
            Context.Set<T>().Add(Entry);
        }

        public void Save()
        {
            Context.SaveChanges();
        }

        public void BeginTransaction()
        {
            Context.Database.BeginTransaction();
        }

        public void CommitTransaction()
        {
            Context.Database.CommitTransaction();
        }

        public void RollbackTransaction()
        {
            // Null-conditional, so a rollback with no open transaction does nothing.
            Context.Database.CurrentTransaction?.Rollback();
        }

        public void Dispose()
        {
            Context.Dispose();
        }
    }
}
