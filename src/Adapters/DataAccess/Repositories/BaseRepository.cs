/*
 * Reads one typed value from the current reader row by column name or by ordinal, returning
 * default(T) for a database null and for any failure.
 */
using System;
using System.Data;
using Bralavia.Business.Cage.UseCases.Interfaces;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Repositories
{
    public class BaseRepository : IBaseRepository
    {
        public T GetValue<T>(IDataReader Reader, String Field = null, Int32 Index = -1)
        {
            try
            {
                if (Index == -1)
                {
                    return (Reader.IsDBNull(Reader.GetOrdinal(Field)) ? default(T) : (T)Reader[Reader.GetOrdinal(Field)]);

                }

                // Unboxing needs an exact type match, so an Int32 column read as long returns 0.
                return (Reader.IsDBNull(Index) ? default(T) : (T)Reader[Index]);
            }
            catch (Exception)
            {

                return default(T);
            }
        }
    }
}
