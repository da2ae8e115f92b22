/*
 * TRecord is both the stored entity and a TModel, so a request model's values can be copied onto
 * it by property name. Every read and delete goes through GetAsync, which treats records of other
 * applications as missing. SaveAsync uses the same lookup to choose between update and create.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GALREVAN.ProductTraceability.Business.Models;

namespace GALREVAN.ProductTraceability.Business
{
    /// <summary>
    /// What the record services share: each record belongs to one application, is saved from its
    /// model (a new id on create) and is listed a page at a time, the bookmark being the number of
    /// records before the page.
    /// </summary>
    public abstract class RecordService<TModel, TRecord> where TRecord : class, TModel, IApplicationRecord, new()
    {
        protected readonly ProductTraceabilityDbContext _dbContext;

        protected RecordService(ProductTraceabilityDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// This is the primary-key property configured in the context. SaveAsync casts its value to
        /// Guid, so each TRecord needs a single Guid key.
        /// </summary>
        private System.Reflection.PropertyInfo Key => _dbContext.Model.FindEntityType(typeof(TRecord)).FindPrimaryKey().Properties[0].PropertyInfo;

        public async Task<TRecord> GetAsync(Guid applicationId, Guid id)
        {
            var record = await _dbContext.Set<TRecord>().FindAsync(id);
            return record?.ApplicationId == applicationId ? record : null;
        }

        public async Task<TRecord> SaveAsync(Guid applicationId, TModel model, Guid userId)
        {
            // An empty id, an unknown id or an id from another application all lead to creation
            // with a fresh id, so a client cannot choose the id of a new record.
            var record = await GetAsync(applicationId, (Guid)Key.GetValue(model));
            if (record == null)
            {
                record = new TRecord();
                // SetValues copies every model property by name, the key included. The next lines
                // then replace the key along with the owner and creation fields.
                _dbContext.Entry(record).CurrentValues.SetValues(model);
                Key.SetValue(record, Guid.NewGuid());
                record.ApplicationId = applicationId;
                record.CreatedByUserId = userId;
                record.CreatedOnDate = DateTime.UtcNow;
                _dbContext.Add(record);
            }
            else
            {
                // On update every model property overwrites the stored one, so a value the request
                // leaves unset is written as its default.
                _dbContext.Entry(record).CurrentValues.SetValues(model);
            }
            await _dbContext.SaveChangesAsync();
            return record;
        }

        public async Task<TRecord> DeleteAsync(Guid applicationId, Guid id)
        {
            var record = await GetAsync(applicationId, id) ?? throw new ArgumentException("NotFound");
            _dbContext.Remove(record);
            await _dbContext.SaveChangesAsync();
            return record;
        }

        public async Task<bool> CheckCodeIsAvailableAsync(Guid applicationId, string code)
        {
            // The record type must have a Code column. The check covers one application only, so
            // the same code may still exist in another.
            return !await _dbContext.Set<TRecord>().AnyAsync(x => x.ApplicationId == applicationId && EF.Property<string>(x, "Code") == code);
        }

        protected async Task<TList> GetPageAsync<TList>(List<Guid> applicationIds, PageQueryModel query, Expression<Func<TRecord, bool>> filter)
            where TList : PageResponseModel<TRecord>, new()
        {
            // A missing or non-numeric bookmark parses as 0, the first page. A page size under 1
            // becomes 1.
            int.TryParse(query.BookMark, out var skip);
            var pageSize = Math.Max(query.PageSize, 1);
            var records = await _dbContext.Set<TRecord>()
                .Where(x => applicationIds.Contains(x.ApplicationId))
                .Where(filter)
                .OrderByDescending(x => x.CreatedOnDate)
                .Skip(skip)
                .Take(pageSize + 1)
                .ToListAsync();
            // The extra row fetched tells whether more records follow. With skip 20 and page size
            // 10, 11 rows give 10 records and bookmark 30, while 10 or fewer rows give an empty
            // bookmark.
            return new TList
            {
                Data = records.Take(pageSize).ToList(),
                BookMark = records.Count > pageSize ? (skip + pageSize).ToString() : ""
            };
        }
    }
}
