/*
 * Declares a staged entity handler. AddEntity receives no service, so entities built from string
 * dictionaries must be held until InsertAllEntities writes them through the IService it is passed.
 * Update and delete act on existing items, and Clear resets the handler.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync
{
    public interface IEntityOperationHandler<T> where T:BaseCoreModel,new()
    {
        void AddEntity(IDictionary<string, string> entityValues, Action<T> defaultValueSetter);
        EntityOperationResult<IEnumerable<T>> InsertAllEntities(IService<T> service);
        bool UpdateEntity(IService<T> repository, IDictionary<string, string> entityValues, T existingItem);
        bool DeleteEntity(IService<T> repository, T existingItem);
        void Clear();
    }
}
