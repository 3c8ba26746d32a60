/*
 * A generic create, read, update and delete contract over IEntity types, with lookup by integer id
 * and an IQueryable.
 */
using System.Linq;
using System.Collections.Generic;

namespace EldaTia.App.Core.Interfaces
{
    public interface IRepository<T> where T : IEntity
	{
		void InsertEntity(T entity);

		void UpdateEntity(T entity);

		void DeleteEntity(T entity);

		T FindById(int id);

		IEnumerable<T> GetList(T entity);

		IQueryable<T> Query();
	}
}
