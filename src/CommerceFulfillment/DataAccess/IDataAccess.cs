/*
 * Declares data access for reference types by a numeric id: get, insert, delete, update named
 * properties, and list by filters.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CommerceFulfillment.DataAccess
{
    public interface IDataAccess<T> where T : class
    {
        void Delete(long id);
        T Get(long id);
        T Insert(T newItem);
        Collection<T> List(Dictionary<string, object> filters);
        void Update(T updatedItem, string[] modifiedPropertyNames);
    }
}
