/*
 * Declares builders of SQL text for cage movements, money collections, currencies and stacker
 * collection updates. Every member returns a string. Where a member takes parameters, such as ids,
 * an operation type, a currency or flags, those values shape the text it returns, so two calls
 * with different arguments can yield different SQL.
 */
using System.Collections.Generic;
using Bralavia.Constants.Legacy.Cages;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces
{
  public interface ICageMovementQuery : IBaseQuery
  {
    string GetSqlOperationTypeFromMoneyCollection();

    string GetSqlGetMoneyCollectionID();

    string GetSqlGetCageMovement(bool ShowWithoutCageId);

    string GetSqlGetPartialInfoCageMovementByCageMovementId();

    string GetSqlGetPartialCollectionValue();

    string GetSqlGetCloseCageDetail(CageOperationType OperationType);

    string GetSqlGetMovementStatus();

    string GetSqlReadMovementIdByMoneyCollection();

    string GetSqlReadTheoreticalCollectionNewMode(long CollectionId, long SessionId, bool Promobox);

    string GetSqlReadCollectionDetailsEditionMode(long CollectionId, short OperationType, bool PromoOrAcceptor);

    /// <summary>
    /// UserCage and CageSession both default to false when omitted.
    /// </summary>
    string UpdateMovement(long MoneyCollectionId, global::Bralavia.Constants.Legacy.Cages.CageStatus Status, bool UserCage = false, bool CageSession = false);

    string InsertMovement(long RelatedMovementId);

    string DeleteStackerCollectionDetails();
    
    string UpdateStackerCollectionTicket();

    string InsertStackerCollectionFaceValue();

    string UpdateStackerCollectionMoneyCollection(bool IsCashierCollection, bool IsFillOutMovement, bool IsPromoBoxOrAcceptor);

    /// <summary>
    /// IsoCode defaults to the empty string when omitted.
    /// </summary>
    string GetSqlGetAllowedISOCodeCurrency(string NationalCurrency, string IsoCode = "");

    string GetSqlGetAllowedISOCodeChip(string NationalCurrency);

    string GetSqlGetCurrencyDescription();

    string GetSqlInitCurrencyData(ShowDenominationsMode ShowDenominations, string NationalCurrency, string IsoCode, CageOperationType OperationType);

    /// <summary>
    /// Takes the collection ids as a list, so the SQL text depends on the ids passed in.
    /// </summary>
    string GetSqlGetCageMovementFromMoneyCollectionIds(List<long> CollectionIds, bool CollectionGT);

    string GetSqlUpdateCageMovements(bool CollectionGT);
  }
}
