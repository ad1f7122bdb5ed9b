/*
 * Generic data-service base that maps core models to repository entities and back with the shared
 * object mapper, and forwards create, save, delete and query calls to one repository. Writes map
 * the model to an entity, hand it to the repository and copy the generated Id back into the model.
 * Repository failures in Create, CreateAll and Save become a false result, while a null argument
 * still throws. GetAll and GetByGuid reset the repository query before adding paging or a filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Honeywell.CpOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    public abstract class BaseService<TCoreModel, TEntityModel> : IService<TCoreModel>
        where TCoreModel : Model.BaseCoreModel
        where TEntityModel : BaseEntity, new()
    {
        protected IRepository<TEntityModel> Repository;

        protected Expression<Func<TEntityModel, string>> OrderByExpression = null;
        /// <summary>
        /// Default chunk size for SplitList, so one batch stays at or below 900 entries.
        /// </summary>
        protected const int MAX_PARAMS_COUNT = 900;

        protected BaseService(IRepository<TEntityModel> repository)
        {
            this.Repository = repository;
        }

        public virtual bool Create(TCoreModel model, bool trackChanges = true)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            TEntityModel entity = ObjectMapper.GetInstance().Map<TEntityModel, TCoreModel>(model);

            try
            {
                var operationResult = Repository.Insert(entity, trackChanges);
                // Copying the Id back lets callers use the generated key; a model whose Id setter
                // throws NotImplementedException is left unchanged and the insert still counts.
                try
                {
                    model.Id = entity.Id;
                }
                catch (NotImplementedException)
                {
                }
                // Success means the repository reported exactly 1 as its result; any other value
                // or any exception gives false.
                return operationResult.OperationResult == 1;
            }
            catch
            {
                return false;
            }

        }

        public virtual bool CreateAll(IList<TCoreModel> models, bool trackChanges = true)
        {
            if (models == null)
            {
                throw new ArgumentNullException("models");
            }

            List<TEntityModel> entities =
                models.Select(model => ObjectMapper.GetInstance().Map<TEntityModel, TCoreModel>(model)).ToList();

            try
            {
                InsertionOperationResult operationResult = Repository.InsertAll(entities, trackChanges);
                try
                {
                    // Relies on InsertAll keeping entities in the same order as models, so index i
                    // pairs each entity with the model it came from.
                    for (int i = 0; i < entities.Count(); i++)
                    {
                        models[i].Id = entities[i].Id;
                    }
                }
                catch (NotImplementedException)
                {
                }
                return operationResult.OperationResult == 1;
            }
            catch (Exception ex)
            {
                Logger.Error("DatabaseRepository",
                    () =>
                       $"BaseService<{typeof(TCoreModel).Name}>.Save failed at {TimeProvider.GetCurrentTime()} with {ex.ToString()}: ");
                return false;
            }
        }

        public virtual bool Delete(TCoreModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            else
            {
                // Deletion goes by Id alone, so only the model's Id matters here.
                return this.Delete(model.Id);
            }
        }

        public virtual bool Delete(int id)
        {
            return Repository.Delete(id) == DatabaseOperationResult.Success;
        }

        public virtual IEnumerable<TCoreModel> GetAll()
        {
            return this.GetAll(0, int.MaxValue);
        }

        public virtual IEnumerable<TCoreModel> GetAll(int pageNum, int pageSize)
        {
            this.Repository.NewQuery();
            // Page numbers start at 0: pageNum 2 with pageSize 50 skips 100 rows and takes 50.
            // GetAll() passes 0 and int.MaxValue to take every row.
            var items = this.Repository.Skip(pageSize * pageNum).Take(pageSize);
            if (OrderByExpression != null)
            {
                items.OrderBy(OrderByExpression);
            }
            return ObjectMapper.GetInstance().Map<TCoreModel, TEntityModel>(items);
        }

        public virtual TCoreModel GetByGuid(Guid guid)
        {
            string guidStr = guid.ToString();
            this.Repository.NewQuery();
            // Compares GUID text case-insensitively by lowering both sides; no match gives a null
            // entity, which is then passed to the mapper.
            TEntityModel resultedObject = (this.Repository.Where(x => x.Guid.ToLower().Equals(guidStr.ToLower()))).FirstOrDefault();
            return ObjectMapper.GetInstance().Map<TCoreModel, TEntityModel>(resultedObject);
        }

        public virtual TCoreModel GetById(int id)
        {
            return ObjectMapper.GetInstance().Map<TCoreModel, TEntityModel>(this.Repository.Get(id));
        }

        public virtual bool Save(TCoreModel model, bool trackChanges = true)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            TEntityModel entity = ObjectMapper.GetInstance().Map<TEntityModel, TCoreModel>(model);

            try
            {
                // An entity the repository already knows is updated, otherwise it is inserted;
                // with trackChanges the stored original is passed as the second argument,
                // otherwise the new entity is passed twice.
                var originalEntity = GetOriginalEntity(entity);
                if (originalEntity == null)
                {
                    return (Repository.Insert(entity, trackChanges).OperationResult == 1);
                }
                else
                {
                    return Repository.Update(entity, trackChanges ? originalEntity : entity) == DatabaseOperationResult.Success;
                }

            }

            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Virtual hook so derived services can change how Save decides between insert and update.
        /// </summary>
        protected virtual TEntityModel GetOriginalEntity(TEntityModel entity)
        {
            return Repository.GetOriginalEntity(entity);
        }

        protected List<List<T>> SplitList<T>(List<T> source, int size = MAX_PARAMS_COUNT)
        {
            var result = new List<List<T>>();

            // A null or empty source yields a one-element list holding that same source, so
            // callers get one chunk rather than none.
            if (source == null || source.Count == 0)
            {
                result.Add(source);
                return result;
            }

            // Example: 2,000 items with size 900 produce chunks of 900, 900 and 200, the last
            // taking whatever remains.
            for (int i = 0; i < source.Count; i += size)
            {
                result.Add(source.GetRange(i, Math.Min(size, source.Count - i)));
            }

            return result;
        }
    }
}
