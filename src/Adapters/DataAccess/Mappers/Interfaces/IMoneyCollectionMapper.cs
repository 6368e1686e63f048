using System.Collections.Generic;
using System.Data;
using Bralavia.Business.Cage.Domain.Entities.Old;
using Bralavia.Constants.Legacy.Cages;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces
{
  public interface IMoneyCollectionMapper : IBaseMapper
  {

    /// <summary>
    /// Mapea los datos del money collection para generar un NEW_COLLECTION SQL_READ_COLLECTION_DETAILS_NEW_MODE.
    /// </summary>
    bool MapperGetMoneyCollection(IDataReader reader, CageOperationType cageOperationType, out long cashierSessionId, out string terminalIsoCode, out TYPE_NEW_COLLECTION moneyCollection, bool IsFloorDualCurrencyEnabled, bool IsGamingHallModeEnabled);

    /// <summary>
    /// Mapea los datos del money collection SQL_READ_COLLECTION_DETAILS_NEW_MODE.
    /// </summary>
    bool MapperGetMoneyCollectionDetail(IDataReader reader, out TYPE_MONEY_COLLECTION_DETAILS collectionDetails);

    /// <summary>
    /// Mapea los datos del money collection como una lista de details SQL_READ_COLLECTION_DETAILS_NEW_MODE
    /// </summary>
    bool MapperGetMoneyCollectionDetails(IDataReader reader, out List<TYPE_MONEY_COLLECTION_DETAILS> moneyCollectionDetails);

    /// <summary>
    /// Mapea los datos de un money collection del soft count.
    /// </summary>
    bool MapperGetSoftCountMoneyCollection(IDataReader reader, out DataTable MoneyCollection);
    /// <summary>
    /// Mapea los detalles de las recaudaciones a partir de la SP WSP_EditMoneyCollection en mode SQL_READ_COLLECTION_DETAILS_EDITION_MODE.
    /// </summary>
    bool MapperGetCollectedMoneyCollectionDetails(IDataReader reader, out DataTable MoneyCollectionDetail);

    /// <summary>
    /// Mapea los detalles de las recaudaciones a partir de la SP WSP_EditMoneyCollection en mode SQL_READ_THEORICAL_COLLECTION_NEW_MODE.
    /// </summary>
    bool MapperGetExpectedMoneyCollectionDetails(IDataReader reader, out DataTable MoneyCollectionDetail);
  }
}
