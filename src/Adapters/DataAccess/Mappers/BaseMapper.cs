/*
 * Reads one typed column from a reader's current row, by name or by position; a database NULL or
 * any failure while reading yields default(T).
 */
using System;
using System.Data;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers
{
    public class BaseMapper : Interfaces.IBaseMapper
    {
        public T GetValue<T>(IDataReader reader, string field = null, int index = -1)
        {
            try
            {
                if (index == -1)
                {
                    // The cast is an unbox, so T must match the column's runtime type exactly. For
                    // example, an int column read as long throws, is caught, and gives 0.
                    return (reader.IsDBNull(reader.GetOrdinal(field)) ? default(T) : (T)reader[reader.GetOrdinal(field)]);
                }
                return (reader.IsDBNull(index) ? default(T) : (T)reader[index]);
            }
            catch (Exception)
            {

                return default(T);
            }
        }
    }
}
