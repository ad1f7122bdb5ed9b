using System;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common
{
    /// <summary>
    /// Create, read, update and delete of one kind of model.
    /// </summary>
    public interface IService<T>
    {
        bool Create(T model, bool trackChanges = true);

        bool CreateAll(IList<T> models, bool trackChanges = true);

        bool Save(T model, bool trackChanges = true);

        bool Delete(T model);

        bool Delete(int id);

        IEnumerable<T> GetAll();

        T GetById(int id);

        T GetByGuid(Guid guid);
    }
}
