/*
 * Combines a money collection record with entities that are already loaded into one InfoDto. The
 * movements, session, user and venue are passed through as given. New MoneyCollection and Terminal
 * objects are built by copying fields from the collection record. Nothing is checked, so a null
 * moneyCollection or terminal throws NullReferenceException out of Map.
 */
using Bralavia.Business.Cage.Domain.Dtos;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.Domain.Entities.Old;
using Bralavia.Business.Cage.UseCases.Mappers.Interface;
using Bralavia.Constants.Currency;
using WELVOLIA.Common;

namespace Bralavia.Business.Cage.UseCases.Mappers
{
  public class InfoMapper : IInfoMapper
  {
    public InfoDto Map(
      TYPE_NEW_COLLECTION moneyCollection,
      CageMovement cageMovement, 
      CashierMovement cashierMovement, 
      Venue venue, 
      CashierSession cashierSession, 
      Terminal terminal,
      User user)
    {
      // Floor, id and name for the Terminal come from the collection record, not from the terminal
      // argument; only CollectionType and TerminalProtocolType are taken from terminal.
      return new InfoDto
      {
        MoneyCollection = new MoneyCollection
        {
          Id = moneyCollection.money_collection_id,
          Notes = moneyCollection.notes,
          InsertionDate = moneyCollection.insertion_date,
          ExtractionDate = moneyCollection.extraction_date,
          InitialMeter = moneyCollection.initial_meter,
          FinalMeter = moneyCollection.final_meter,
          StatusReading = moneyCollection.status_reading_meter,
          CollectionDate = moneyCollection.collection_date
        },
        CageMovement = cageMovement,
        CashierMovement = cashierMovement,
        CashierSession = cashierSession,
        Terminal = new Terminal
        {
          FloorId = moneyCollection.floor_id,
          Id = moneyCollection.terminal_id,
          Name = moneyCollection.terminal_name,
          CollectionType = terminal.CollectionType,
          TerminalProtocolType = terminal.TerminalProtocolType
        },
        User = user,
        Venue = venue
      };
    }

  }
}
