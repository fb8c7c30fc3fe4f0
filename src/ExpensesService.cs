/*
 * Manages expense records for flats through a unit of work and maps them to DTOs with AutoMapper.
 * Repository calls only stage changes, which are saved when Commit or CommitAsync runs. Besides
 * lookups and edits, it copies a flat's latest active charges for a new tenant and builds invoice
 * and payment data. It also runs a paged monthly job that deducts each flat's expenses from its
 * balance and logs each deduction, and gathers data for monthly payment reminders using the same
 * paging.
 */
using AutoMapper;
using BLL.DTO.Expenses;
using BLL.DTO.Flat;
using BLL.DTO.Tenant;
using BLL.Interfaces;
using Common.Enums;
using DAL.Entities;
using DAL.Interfaces;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;
using System.Numerics;
using System.Runtime;

namespace BLL.Services
{
    public class ExpensesService : IExpensesService
    {
        /// <summary>
        /// Shared by every method. Creates, updates and deletes staged through its repositories
        /// persist only at the next Commit or CommitAsync.
        /// </summary>
        private IUnitOfWork _uow;
        private IMapper _mapper;
        private readonly IFlatService _flatService;
        private readonly ILogger<ExpensesService> _logger;
        public ExpensesService(IUnitOfWork uow, IMapper mapper, IFlatService flatService, ILogger<ExpensesService> logger)
        {
            _uow = uow;
            _mapper = mapper;
            _flatService = flatService;
            _logger = logger;
        }

        public async Task<IEnumerable<ExpensesDTO>> GetAll()
        {
            var allExpenses = await _uow.ExpensesRepository.GetAll();
            var allExpensesDTOs = _mapper.Map<IEnumerable<Expenses>, IEnumerable<ExpensesDTO>>(allExpenses);
            return allExpensesDTOs;
        }

        public async Task<ExpensesDTO> GetById(int? id)
        {
            // A null id matches no row, so expenses is null and is handed to the mapper as is.
            var expenses = (await _uow.ExpensesRepository.GetByPredicate(x=>x.Id == id)).FirstOrDefault();
            var expensesDTO = _mapper.Map<Expenses, ExpensesDTO>(expenses);
            return expensesDTO;
        }

        public async Task Delete(int? id)
        {
            // id.Value throws InvalidOperationException when id is null, before anything reaches
            // the repository.
            await _uow.ExpensesRepository.Delete(id.Value);
            _uow.Commit();
        }

		public async Task<IEnumerable<ExpensesDTO>> GetAllByFlatId(int flatId)
		{
            var allExpenses = await _uow.ExpensesRepository.GetByPredicate(x => x.FlatId == flatId);
            var allExpensesDTOs = _mapper.Map<IEnumerable<Expenses>, IEnumerable<ExpensesDTO>>(allExpenses);
            // Newest first, assuming ids grow with insertion: ids 3, 7, 5 come back as 7, 5, 3.
            return allExpensesDTOs.OrderByDescending(x => x.Id);
        }

        public async Task<TenantDTO> GetTenantByExpensesId(int id)
		{
            var expenses = await _uow.ExpensesRepository.GetByPredicate(x => x.Id == id);

            // With no expense of that id, FirstOrDefault yields null and reading FlatId throws
            // NullReferenceException.
            var flat = await _uow.FlatRepository.GetByPredicate(x => x.Id == expenses.FirstOrDefault().FlatId);

            // Takes the tenant of the flat's first Active rental contract. A missing flat or no
            // active contract makes this chain throw.
            var tenant = flat.FirstOrDefault().RentalContracts.FirstOrDefault(x => x.Status == RentalContractStatus.Active).Tenant;
            var tenantDTO = _mapper.Map<Tenant, TenantDTO>(tenant);
            return tenantDTO;
        }

        public async Task<ExpensesNotifyDTO> Create(ExpensesCreateDTO item)
        {
            var newItem = _mapper.Map<Expenses>(item);

            // Committed before newItem.Id is read for the returned DTO.
            await _uow.ExpensesRepository.Create(newItem);
            _uow.Commit();

            var flat = (await _uow.FlatRepository.GetFullModels(x => x.Id == item.FlatId)).FirstOrDefault();
            // tenant is null when the flat has no Active contract. The mapper then receives null.
            var tenant = flat?.RentalContracts.FirstOrDefault(x => x.Status == RentalContractStatus.Active)?.Tenant;

            var costs = (await _uow.ExpensesRepository.GetByPredicate(x => x.FlatId == flat.Id && x.Status == ExpensesStatus.Active)).ToList();
            // Month charges are excluded, so the count below covers only the other active charges
            // of the flat, including the one just created.
            costs.RemoveAll(x=>x.Type == ExpensesType.Month);
            // Only when exactly six such charges remain does the result carry the tenant and their
            // total. Value is nullable, so Sum skips nulls: 500, 100, 50, 30, 20 and null give
            // 700. Five or seven charges return only the new id.
            if (costs.Count == 6)
            {
                var expensesNotify = new ExpensesNotifyDTO()
                {
                    expensesId = newItem.Id,
                    Tenant = _mapper.Map<TenantDTO>(tenant),
                    Value = costs.Sum(x => x.Value)
                };
                return expensesNotify;
            }
            var expensesNotifyPenaty = new ExpensesNotifyDTO(){
                expensesId = newItem.Id
            };
            return expensesNotifyPenaty;
        }

        public async Task GenerateNewTenantInvoices(int flatId)
        {
            // A missing flat makes FirstOrDefault return null, and the next line throws.
            var flat = (await _uow.FlatRepository.GetFullModels(x => x.Id == flatId)).FirstOrDefault();
            var costs = flat.Expenses.Where(x=>x.Status == ExpensesStatus.Active);
            // The four helpers only stage their new rows, so Rent, Administrations, Utilities and
            // Gas are all saved by the single Commit below.
            await AddRent(costs, flatId);
            await AddAdministrations(costs, flatId);
            await AddUtilities(costs, flatId);
            await AddGas(costs, flatId);
            _uow.Commit();

        }

        /// <summary>
        /// Returns the flat's active charges of the seven listed types. Active charges of any other
        /// type are left out of invoices and of the reminder sums built from this method.
        /// </summary>
        public async Task<IEnumerable<ExpensesDTO>> GetTenantInvoicr(int flatId)
        {
            var expenses = (await _uow.ExpensesRepository.
                GetByPredicate(x => x.FlatId == flatId && x.Status == ExpensesStatus.Active)).ToList();
            var forInvoice = expenses.Where(x => x.Type == ExpensesType.Rent
                                                || x.Type == ExpensesType.Administrations
                                                || x.Type == ExpensesType.Utilities
                                                || x.Type == ExpensesType.Electricity
                                                || x.Type == ExpensesType.Penaty
                                                || x.Type == ExpensesType.Month
                                                || x.Type == ExpensesType.Gas);
            return _mapper.Map<IEnumerable<ExpensesDTO>>(forInvoice);
        }

        public async Task<ExpensesInvoiceDTO> GetTenantMonthlyPayment(int expensesId,decimal oldSum)
        {
            var expenses = (await _uow.ExpensesRepository.GetByPredicate(x => x.Id == expensesId)).FirstOrDefault();
            var allFlatExpenses = await GetTenantInvoicr(expenses.FlatId);
            // Null when the flat or its Active contract is missing. The null-forgiving operator
            // changes nothing at runtime, and a contract with a null Tenant throws.
            var tenant = (await _uow.FlatRepository.GetFullModels(x => x.Id == expenses.FlatId)).FirstOrDefault()?.RentalContracts.FirstOrDefault(x => x.Status == RentalContractStatus.Active)?.Tenant.Email!;
            // Both payments are computed by the flat service from the same list. The old one also
            // gets the changed charge's type and the caller-supplied oldSum.
            var oldPayment = _flatService.GetOldMonthlyPayment(allFlatExpenses.ToList(), expenses.Type,oldSum);
            var newPayment = _flatService.GetMonthlyPayment(allFlatExpenses.ToList());
            
            var expensesInvoice = new ExpensesInvoiceDTO()
            {
                OldPayment = oldPayment,
                NewPayment = newPayment,
                EmailTenant = tenant,
                Expenses = allFlatExpenses.ToList()
            };
            return expensesInvoice;
        }

        public async Task<decimal?> Update(ExpensesUpdateDTO item)
        {
            // Stays null when no record has item.Id, and then nothing is updated or committed.
            decimal? oldSum = null;

            var oldItem = await _uow.ExpensesRepository.GetByID(item.Id);
            if (oldItem != null)
            {
                // Read before mapping, because Map(item, oldItem) writes the DTO's values into
                // oldItem itself, and the old value would otherwise be lost.
                oldSum = oldItem.Value;
                var updatedItem = _mapper.Map(item, oldItem);
                await _uow.ExpensesRepository.Update(updatedItem);
                _uow.Commit();
            }
            return oldSum;
        }

        private async Task AddRent(IEnumerable<Expenses> costs, int flatId)
        {
            // The most recently created active charge of this type is copied with today's UTC
            // time. If there is none, a zero-value charge with a placeholder account number is
            // created instead.
            var actualRent = costs.Where(x => x.Type == ExpensesType.Rent).MaxBy(x => x.CreateTime);
            var newRentDTO = actualRent != null
                ? new ExpensesCreateDTO(ExpensesType.Rent, ExpensesStatus.Active, DateTime.UtcNow, actualRent.Value, actualRent.AccountNumber, actualRent.FlatId)
                : new ExpensesCreateDTO(ExpensesType.Rent, ExpensesStatus.Active, DateTime.UtcNow, 0, "000", flatId);
            var newRent = _mapper.Map<Expenses>(newRentDTO);
            // Only staged. GenerateNewTenantInvoices commits all four new charges together.
            await _uow.ExpensesRepository.Create(newRent);
        }

        private async Task AddAdministrations(IEnumerable<Expenses> costs, int flatId)
        {
            var actualAdministrations = costs.Where(x => x.Type == ExpensesType.Administrations).MaxBy(x => x.CreateTime);
            // Same pattern as AddRent. The placeholder account number used when no active charge
            // exists is four characters here rather than three.
            var newAdministrationsDTO = actualAdministrations != null
                ? new ExpensesCreateDTO(ExpensesType.Administrations, ExpensesStatus.Active, DateTime.UtcNow, actualAdministrations.Value, actualAdministrations.AccountNumber, actualAdministrations.FlatId)
                : new ExpensesCreateDTO(ExpensesType.Administrations, ExpensesStatus.Active, DateTime.UtcNow, 0, "0000", flatId);
            var newAdministrations = _mapper.Map<Expenses>(newAdministrationsDTO);
            await _uow.ExpensesRepository.Create(newAdministrations);
        }

        private async Task AddUtilities(IEnumerable<Expenses> costs, int flatId)
        {
            var actualUtilities = costs.Where(x => x.Type == ExpensesType.Utilities).MaxBy(x => x.CreateTime);
            // Copies the latest active Utilities charge, or stages a zero-value one, without
            // committing.
            var newUtilitiesDTO = actualUtilities != null
                ? new ExpensesCreateDTO(ExpensesType.Utilities, ExpensesStatus.Active, DateTime.UtcNow, actualUtilities.Value, actualUtilities.AccountNumber, actualUtilities.FlatId)
                : new ExpensesCreateDTO(ExpensesType.Utilities, ExpensesStatus.Active, DateTime.UtcNow, 0, "000", flatId);
            var newUtilities = _mapper.Map<Expenses>(newUtilitiesDTO);
            await _uow.ExpensesRepository.Create(newUtilities);
        }

        private async Task AddGas(IEnumerable<Expenses> costs, int flatId)
        {
            var actualGas = costs.Where(x => x.Type == ExpensesType.Gas).MaxBy(x => x.CreateTime);
            // Copies the latest active Gas charge, or stages a zero-value one, without committing.
            var newGasDTO = actualGas != null
                ? new ExpensesCreateDTO(ExpensesType.Gas, ExpensesStatus.Active, DateTime.UtcNow, actualGas.Value, actualGas.AccountNumber, actualGas.FlatId)
                : new ExpensesCreateDTO(ExpensesType.Gas, ExpensesStatus.Active, DateTime.UtcNow, 0, "000", flatId);
            var newGas = _mapper.Map<Expenses>(newGasDTO);
            await _uow.ExpensesRepository.Create(newGas);
        }

        public async Task MonthlyCharge()
        {
            _logger.LogInformation("Monthly Charge: start work");

            // Pages through flats ten at a time. With 23 flats the pages hold 10, 10 and 3, and
            // the short page ends the loop. With 20 flats a third, empty call returns no flats and
            // ends it.
            int skip = 0;
            List<Flat> flats;
            do
            {
                flats = (await _uow.FlatRepository
                 .GetFlatsForMonthlyPayment(skip, 10)).ToList();
                var hasFlats = flats.Any();

                if (hasFlats)
                {
                    // A batch that still fails after three attempts throws out of this loop, so
                    // later pages are not processed.
                    await ProcessBatchAsync(flats);

                    skip += 10;
                }
            } while (flats.Count == 10);

            _logger.LogInformation("Monthly Charge: endа ещ work");
        }

        private async Task ProcessBatchAsync(List<Flat> flats)
        {
            int retryCount = 0;
            var stagedFlatIds = new HashSet<int>();

            // Each attempt re-runs the whole batch. A failed commit leaves the earlier attempt's
            // changes staged, so a flat staged before is skipped, as is one whose deduction the
            // history check below finds committed. The batch is retried at most three times, one
            // second apart, and the third failure is rethrown to the caller.
            while (retryCount < 3)
            {
                try
                {
                    // Read at the start of each attempt, in UTC, so the month check follows the
                    // clock at retry time.
                    var currentMonth = DateTime.UtcNow.Month;
                    var currentYear = DateTime.UtcNow.Year;

                    foreach (var flat in flats)
                    {
                        // Looks for a deduction already logged for this flat in the current UTC
                        // month and year. This keeps a flat from being charged twice in a month.
                        var hasDeductionThisMonth = await _uow.BalanceDeductionsHistoryRepository.AnyAsync(d =>
                            d.FlatId == flat.Id &&
                            d.CreateTime.Month == currentMonth &&
                            d.CreateTime.Year == currentYear);

                        // The history check runs first. HashSet.Add returns false for an id staged
                        // by an earlier attempt of this batch, and that flat is skipped.
                        if (hasDeductionThisMonth || !stagedFlatIds.Add(flat.Id))
                        {
                            continue;
                        }

                        // Adds up every expense loaded with the flat, counting null values as
                        // zero: 500, null and 120 give 620.
                        var monthlyPayment = flat.Expenses.Sum(e => e.Value.GetValueOrDefault());

                        // Balance is nullable. 1000 minus 620 leaves 380, but a null balance stays
                        // null, and the history row then records 0 as UpdatedBalance.
                        flat.Balance -= monthlyPayment;
                        await _uow.FlatRepository.Update(flat);
                        var deductionHistory = new BalanceDeductionsHistory()
                        {
                            Sum = monthlyPayment,
                            UpdatedBalance = flat.Balance.GetValueOrDefault(),
                            CreateTime = DateTime.UtcNow,
                            FlatId = flat.Id
                        };

                        _logger.LogInformation("balance updated successfully. Id: {Flat.Id}, sum: {MonthlyPayment}", flat.Id, monthlyPayment);
                        await _uow.BalanceDeductionsHistoryRepository.Create(deductionHistory);
                    }
                    // A single commit saves every flat update and history row of the batch
                    // together.
                    await _uow.CommitAsync();
                    break;
                }
                catch (Exception ex)
                {
                    retryCount++;
                    _logger.LogError("Fatal error. Attempt {RetryCount} out of {MaxRetries}. Error description: {ErrorMessage}",
                        retryCount, 3, ex.Message);
                    // The third failure is rethrown unchanged. Earlier failures wait one second
                    // before the batch runs again.
                    if (retryCount == 3)
                    {
                        throw;
                    }
                    await Task.Delay(1000);
                }
            }
        }

        public async Task<List<MonthlyPaymentDataDTO>> GetDataMonthlyReminders()
        {
            int skip = 0;
            var data = new List<MonthlyPaymentDataDTO>();
            List<Flat> flats;
            do
            {
                // Same paging as MonthlyCharge: pages of ten, stopping after the first page with
                // fewer than ten flats.
                flats = (await _uow.FlatRepository
                 .GetFlatsForMonthlyPayment(skip, 10)).ToList();
                var hasFlats = flats.Any();

                if (hasFlats)
                {
                    // Appends to the shared list, so data accumulates across all pages.
                    await CalculateMonthlyPayments(flats, data);

                    skip += 10;
                }
            } while (flats.Count == 10);
            return data;
        }

        private async Task CalculateMonthlyPayments(List<Flat> flats, List<MonthlyPaymentDataDTO> data)
        {
            foreach (var flat in flats)
            {
                // Flats without an Active rental contract, or whose contract has no tenant, get no
                // reminder.
                var tenant = flat.RentalContracts.FirstOrDefault(x => x.Status == RentalContractStatus.Active)?.Tenant;

                if (tenant == null)
                {
                    continue;
                }

                // Runs a separate query per flat, so MonthlySum covers only active charges of the
                // seven invoice types, not every expense loaded with the flat.
                var activeExpenses = await GetTenantInvoicr(flat.Id);
                var emailData = new MonthlyPaymentDataDTO
                {
                    Address = $"{flat.Street} {flat.Building}/{flat.Apartment}",
                    TenantEmail = tenant?.Email,
                    MonthlySum = activeExpenses.Sum(x => x.Value),
                };

                data.Add(emailData);
            }
        }
    }
}
