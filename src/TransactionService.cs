/*
 * Reads, creates, deletes and updates transactions through the unit of work, and uses AutoMapper
 * to map between entities and DTOs. The two update methods also change balances. When a
 * transaction's status moves into or out of Spent, its sum is added to or taken from either the
 * flat's balance or its landlord's balance, as chosen by IsFlatBalance. Each writing method stages
 * its repository changes and then calls Commit once at the end, so the transaction, flat and
 * landlord changes of one call are committed together.
 */
using AutoMapper;
using Common.Enums;
using DAL.Entities;
using DAL.Interfaces;
using BLL.DTO.Transactions;
using BLL.Interfaces;

namespace BLL.Services;

public class TransactionService : ITransactionService
{
    private readonly IUnitOfWork _uow;
    private readonly IMapper _mapper;

    public TransactionService(IUnitOfWork uow, IMapper mapper)
    {
        _uow = uow;
        _mapper = mapper;
    }

    public async Task<IEnumerable<TransactionDTO>> GetAll()
    {
        var allTransactions = await _uow.TransactionRepository.GetAll();

        var allTransactionDTOs = _mapper.Map<IEnumerable<Transaction>, IEnumerable<TransactionDTO>>(allTransactions);
        
        // Sorting happens after mapping, on the DTO Id, so the highest ids come first;
        // GetAllByFlatId applies no ordering.
        return allTransactionDTOs
            .OrderByDescending(x => x.Id);
    }

    public async Task<TransactionDTO> GetById(int? id)
    {
        // id must have a value, because id.Value on a null int? throws InvalidOperationException.
        var transaction = await _uow.TransactionRepository.GetByID(id.Value);
        var transactionDTO =  _mapper.Map<Transaction, TransactionDTO>(transaction);
        return transactionDTO;
    }
    
    public async Task Delete(int? id)
    {
        var transaction = await _uow.TransactionRepository.GetByID(id.Value);

        // A missing id returns quietly without committing, so deleting the same id twice is
        // harmless.
        if (transaction == null) return;

        // Deletes by a predicate on the same id rather than by passing the loaded entity.
        await _uow.TransactionRepository.Delete(x => x.Id == id);
        _uow.Commit();
    }
    
    public async Task<int> Create(TransactionCreateDTO item)
    {
        var transaction = _mapper.Map<TransactionCreateDTO, Transaction>(item);
        await _uow.TransactionRepository.Create( transaction);
        // The commit stores the transaction and fills in its id.
        _uow.Commit();
        return transaction.Id;
    }

    public async Task<IEnumerable<TransactionDTO>> GetAllByFlatId(int flatId)
    {
        // Filters on FlatId, not on the flat's InternalId that the update methods write into
        // InternalFlatId.
        var allTransactions =
            await _uow.TransactionRepository.GetByPredicate(x => x.FlatId == flatId);
        var allTransactionDTOs = _mapper.Map<IEnumerable<Transaction>, IEnumerable<TransactionDTO>>(allTransactions);
        return allTransactionDTOs;
    }

    /// <summary>
    /// Applies the new values and, only when the status becomes Spent, subtracts the sum from the
    /// flat balance or, when IsFlatBalance is false, from the landlord balance.
    /// </summary>
    public async Task Update1(TransactionUpdateDTO item)
    {
        var oldItem = await _uow.TransactionRepository.GetByID(item.Id);
        // The flat is looked up even if the transaction is missing; a missing flat only skips the
        // balance change, and the transaction's fields are still saved.
        var flat = await _uow.FlatRepository.GetByID(item.FlatId);

        if (oldItem == null) return;
        // Captured before Status is overwritten on the next line, after which the old status is no
        // longer available.
        var wasSpent = oldItem.Status == TransactionStatus.Spent;
        oldItem.Status = item.Status;
        oldItem.Description = item.Description;
        oldItem.Sum = item.Sum;
        
        if (flat != null)
        {
            // A transaction that is already Spent had its sum taken off before.
            if (item.Status == TransactionStatus.Spent && !wasSpent)
            {
                oldItem.InternalFlatId = flat.InternalId; 
                oldItem.Flat = flat;
                // IsFlatBalance must have a value here. Example: flat balance 500, Sum 120 and
                // IsFlatBalance true give a flat balance of 380.
                if (item.IsFlatBalance!.Value)
                {
                    flat.Balance -= item.Sum;
                }
                else
                {
                    flat.Landlord.Balance -= item.Sum;
                    await _uow.LandlordRepository.Update(flat.Landlord);
                }
                // The flat is saved in both branches, and the landlord is also saved in the else
                // branch.
                await _uow.FlatRepository.Update(flat);
            }
        }
        
        await _uow.TransactionRepository.Update(oldItem); 
        _uow.Commit();
    }
    
    public async Task Update(TransactionUpdateDTO item)
    {
        // As in Update1, a missing transaction ends the call. A missing flat skips every balance
        // branch and the IsFlatBalance copy, while Status, Description and Sum are still written
        // below.
        var oldItem = await _uow.TransactionRepository.GetByID(item.Id);
        var flat = await _uow.FlatRepository.GetByID(item.FlatId);

        if (oldItem == null) return;

        // oldItem.Status stays unchanged through all the checks. Each check needs a distinct pair
        // of old and new status, or, for Spent to Spent and Undetermined to Spent, a distinct pair
        // of old and new IsFlatBalance, so at most one branch runs per call.
        if (flat != null)
        {
            // Entering Spent links the transaction to the flat and adds the new sum, to the
            // landlord when item.IsFlatBalance is true and to the flat otherwise. Example:
            // landlord at 0, Sum 200 and flag true give a landlord balance of 200.
            if (oldItem.Status == TransactionStatus.Potential && item.Status == TransactionStatus.Spent)
            {
                oldItem.InternalFlatId = flat.InternalId;
                oldItem.Flat = flat;
                if (item.IsFlatBalance!.Value)
                {
                    flat.Landlord.Balance += item.Sum;
                    await _uow.LandlordRepository.Update(flat.Landlord);
                }
                else
                {
                    flat.Balance += item.Sum;
                    await _uow.FlatRepository.Update(flat);
                }

            }
            
            // Die Transaktion wird von financial oder koaution auf spent gesetzt
            if (oldItem.Status == TransactionStatus.Financial && item.Status == TransactionStatus.Spent)
            {
                // Same booking as the Potential branch above, applied when leaving Financial.
                oldItem.InternalFlatId = flat.InternalId;
                oldItem.Flat = flat;
                if (item.IsFlatBalance!.Value)
                {
                    flat.Landlord.Balance += item.Sum;
                    await _uow.LandlordRepository.Update(flat.Landlord);
                }
                else
                {
                    flat.Balance += item.Sum;
                    await _uow.FlatRepository.Update(flat);
                }
            }
            
            // Die Transaktion wird von spent in potential
            if (oldItem.Status == TransactionStatus.Spent && item.Status == TransactionStatus.Potential)
            {
                // Leaving Spent clears the flat link and takes the booked sum back off the side
                // recorded on the old item.
                oldItem.InternalFlatId = null;
                oldItem.Flat = null;
                // Example: old flag false and old Sum 50 turn a flat balance of 300 into 250,
                // whatever new Sum the item carries.
                if (oldItem.IsFlatBalance!.Value)
                {
                    flat.Landlord.Balance -= oldItem.Sum;
                    await _uow.LandlordRepository.Update(flat.Landlord);
                }
                else
                {
                    flat.Balance -= oldItem.Sum;
                    await _uow.FlatRepository.Update(flat);
                }
            }
    
            // Die Transaktion wird von spent in koaution
            if (oldItem.Status == TransactionStatus.Spent && item.Status == TransactionStatus.Financial)
            {
                // Mirrors the Spent to Potential reversal, so the new status Financial keeps no
                // flat link.
                oldItem.InternalFlatId = null;
                oldItem.Flat = null;
                if (oldItem.IsFlatBalance!.Value)
                {
                    flat.Landlord.Balance -= oldItem.Sum;
                    await _uow.LandlordRepository.Update(flat.Landlord);
                }
                else
                {
                    flat.Balance -= oldItem.Sum;
                    await _uow.FlatRepository.Update(flat);
                }
            }
            
            // Die Transaktion wird im gleichem Status verschoben von dem ön Konto zur Wohnung
            if (oldItem.Status == TransactionStatus.Spent && oldItem.IsFlatBalance!.Value && 
                item.Status == TransactionStatus.Spent && !item.IsFlatBalance!.Value)
            {
                oldItem.InternalFlatId = flat.InternalId;
                oldItem.Flat = flat;
                // Moving 100 from landlord to flat: landlord -100, flat +100, total unchanged. When
                // the sum changes too, the booked sum comes off and the new sum goes on.
                flat.Landlord.Balance -= oldItem.Sum;
                flat.Balance += item.Sum;
                await _uow.LandlordRepository.Update(flat.Landlord);
                await _uow.FlatRepository.Update(flat);
            }
            
            // Die Transaktion wird im gleichem Status verschoben von der Wohnung zum Konto
            if (oldItem.Status == TransactionStatus.Spent && !oldItem.IsFlatBalance!.Value && 
                item.Status == TransactionStatus.Spent && item.IsFlatBalance!.Value)
            {
                // Reverse of the move above: the old sum leaves the flat and the new sum goes to
                // the landlord. Example: old Sum 100 and new Sum 80 give flat -100 and landlord
                // +80.
                oldItem.InternalFlatId = flat.InternalId;
                oldItem.Flat = flat;
                flat.Landlord.Balance += item.Sum;
                flat.Balance -= oldItem.Sum;
                await _uow.LandlordRepository.Update(flat.Landlord);
                await _uow.FlatRepository.Update(flat);
            }
            
            // Die Transaktion wird vom Undetermined zum Landlord geändert
            if (oldItem.Status == TransactionStatus.Undetermined && !oldItem.IsFlatBalance!.Value &&
                item.Status == TransactionStatus.Spent && item.IsFlatBalance!.Value)
            {
                // Same arithmetic as the Spent move from flat to landlord, but triggered from
                // Undetermined with the old flag false.
                oldItem.InternalFlatId = flat.InternalId;
                oldItem.Flat = flat;
                flat.Landlord.Balance += item.Sum;
                flat.Balance -= oldItem.Sum;
                await _uow.LandlordRepository.Update(flat.Landlord);
                await _uow.FlatRepository.Update(flat);
            }
            
            // Die Transaktion wird vom Undetermined zur Wohnung geändert
            if (oldItem.Status == TransactionStatus.Undetermined && oldItem.IsFlatBalance!.Value &&
                item.Status == TransactionStatus.Spent && !item.IsFlatBalance!.Value)
            {
                // Same arithmetic as the Spent move from landlord to flat, triggered from
                // Undetermined with the old flag true.
                oldItem.InternalFlatId = flat.InternalId;
                oldItem.Flat = flat;
                flat.Landlord.Balance -= oldItem.Sum;
                flat.Balance += item.Sum;
                await _uow.LandlordRepository.Update(flat.Landlord);
                await _uow.FlatRepository.Update(flat);
            }
            
            if (oldItem.Status == TransactionStatus.Undetermined && item.Status == TransactionStatus.Financial)
            {
                // Takes oldItem.Sum off the side named by the old flag and unlinks the flat, as
                // when leaving Spent.
                oldItem.InternalFlatId = null; 
                oldItem.Flat = null;
                if (oldItem.IsFlatBalance!.Value)
                {
                    flat.Landlord.Balance -= oldItem.Sum;
                    await _uow.LandlordRepository.Update(flat.Landlord);
                }
                else
                {
                    flat.Balance -= oldItem.Sum;
                    await _uow.FlatRepository.Update(flat);
                }
            }
            

            // Copied after all the checks, because the Spent and Undetermined branches compare the
            // stored flag with the new one.
            oldItem.IsFlatBalance = item.IsFlatBalance;
        }
        
        
        // Status and Sum are assigned last because every transition check above compares against
        // the stored status and takes off the stored sum.
        oldItem.Status = item.Status;
        oldItem.Description = item.Description;
        oldItem.Sum = item.Sum;
        // Saved whether or not a branch ran, so status-only changes such as Potential to Financial
        // touch no balance.
        await _uow.TransactionRepository.Update(oldItem); 
        _uow.Commit();
    }
}
