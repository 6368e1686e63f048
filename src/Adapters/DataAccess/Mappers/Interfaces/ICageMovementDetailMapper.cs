/*
 * Declares the mapper that turns the rows of a data reader into a list of cage movement details
 * and reports success as a boolean.
 */
using System.Collections.Generic;
using System.Data;
using Bralavia.Business.Cage.Domain.Entities;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces
{
    public interface ICageMovementDetailMapper : IBaseMapper
    {
        /// <summary>
        /// Obtiene la lista de CageMovementDetail sql GetCageMovementDetailsFromCageMovement
        /// </summary>
        bool GetCageMovementDetailsFromCageMovement(IDataReader reader, out List<CageMovementDetail> cageMovementsDetail);
    }
}
