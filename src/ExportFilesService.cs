/*
 * Imports bank bills into stored transactions, syncs flats from an external list, and parses flat
 * addresses. Create records an export-file row, then hashes each tenant bill and each landlord
 * bill. It skips any bill whose hash is already stored, and writes the rest as transactions marked
 * found or not found. A found tenant bill adds its sum to the flat's balance; a found landlord
 * bill adds it to the landlord's balance. SaveFlatsData creates each new flat whose landlord
 * matches by email or phone, and adds a contract and six expense rows when a tenant matches by
 * phone; ParseAddress splits the flat title into street, building and apartment.
 */
using AutoMapper;
using BLL.DTO.ExportFiles;
using BLL.DTO.Expenses;
using BLL.DTO.Flats;
using BLL.DTO.RentalContract;
using BLL.DTO.Transactions;
using BLL.Interfaces;
using Common.Enums;
using Common.Security;
using Common.Utils;
using DAL.Entities;
using DAL.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace BLL.Services
{
    /// <summary>
    /// Holds no state of its own beyond the injected services, so each call reads current data
    /// through the unit of work.
    /// </summary>
    public class ExportFilesService : IExportFilesService
    {
        /// <summary>
        /// Shared unit of work: repository changes made through it are persisted only when Commit
        /// is called.
        /// </summary>
        private readonly IUnitOfWork _uow;
        private readonly IMapper _mapper;
        private readonly ITransactionService _transactionService;
        private readonly IFlatService _flatService;
        private readonly IExpensesService _expensesService;
        private readonly IRentalContractService _contractService;
        private readonly ILandlordService _landlordService;
        private readonly ITenantService _tenantService;

        public ExportFilesService(IUnitOfWork uow, IMapper mapper
            , ITransactionService service, IFlatService flatService, IExpensesService expensesService
            , IRentalContractService rentalContractService, ILandlordService landlordService, ITenantService tenantService)
        {
            _uow = uow;
            _mapper = mapper;
            _transactionService = service;
            _flatService = flatService;
            _expensesService = expensesService;
            _contractService = rentalContractService;
            _landlordService = landlordService;
            _tenantService = tenantService;
        }

        /// <summary>
        /// Returns every export-file record mapped to a DTO, ordered so the highest Id comes first.
        /// </summary>
        public async Task<IEnumerable<ExportFilesDTO>> GetAll()
        {
            var allExports = await _uow.ExportFilesRepository.GetAll();
            var allExportsDTOs = _mapper.Map<IEnumerable<ExportFiles>, IEnumerable<ExportFilesDTO>>(allExports);
            return allExportsDTOs.OrderByDescending(x => x.Id);
        }

        /// <summary>
        /// The id must have a value; calling Value on an empty nullable throws
        /// InvalidOperationException before any lookup.
        /// </summary>
        public async Task<ExportFilesDTO> GetById(int? id)
        {
            var export = await _uow.ExportFilesRepository.GetByID(id!.Value);
            var exportDTO = _mapper.Map<ExportFiles, ExportFilesDTO>(export);

            return exportDTO;
        }

        /// <summary>
        /// Removes the export-file record and its transactions only when the record exists; an
        /// unknown id changes nothing.
        /// </summary>
        public async Task Delete(int? id)
        {
            var export = await _uow.ExportFilesRepository.GetByID(id!.Value);

            if (export != null)
            {
                await _uow.ExportFilesRepository.Delete(x => x.Id == id.Value);

                // Transactions are linked to the export file by ExportFilesId, so this removes
                // every transaction that the matching Create call wrote.
                await _uow.TransactionRepository.Delete(x => x.ExportFilesId == id.Value);

                // One commit persists both deletions together.
                _uow.Commit();
            }
        }

        public async Task<ExportFilesFullDTO> GetFullModel(int exportFileId)
        {
            // FirstOrDefault yields null when no row has this id, and that null is what gets
            // passed to the mapper.
            var export = (await _uow.ExportFilesRepository.GetFullModels(x => x.Id == exportFileId)).FirstOrDefault();

            var exportDTO = _mapper.Map<ExportFiles, ExportFilesFullDTO>(export);

            return exportDTO;
        }

        /// <summary>
        /// Returns the new export-file Id; the two bill lists must not be null, since their counts
        /// are read first.
        /// </summary>
        public async Task<int?> Create(
            string hash,
            string fileName,
            IList<(string flatNumber, string name, decimal sum, string accountNumber, string title, DateTime date)> landlordBills,
            IList<(string flatNumber, string name, decimal sum, string accountNumber, string title, DateTime date)> tenantBills)
        {
            // countAll includes bills that are later skipped as duplicates, so it can exceed the
            // number of transactions written.
            int countAll = landlordBills.Count + tenantBills.Count;
            int countSuccessful = 0;

            var newItemDTO = new ExportFilesCreateDTO(fileName, countAll, countSuccessful, hash);
            var newItem = _mapper.Map<ExportFilesCreateDTO, ExportFiles>(newItemDTO);

            // The record is committed before the loops because each transaction below stores
            // newItem.Id as its export-file link.
            await _uow.ExportFilesRepository.Create(newItem);
            _uow.Commit();

            // Existing transactions are loaded once and are not refreshed inside the loops; only
            // hashes stored before this call are checked.
            var allTransactions = await _uow.TransactionRepository.GetAll();
            var allTransactionDTOs = _mapper.Map<IEnumerable<Transaction>, IList<TransactionDTO>>(allTransactions);

            foreach (var tr in tenantBills)
            {
                // A flat number that is not a number matches no flat, so the bill is stored as
                // not found.
                int? flatNumber = int.TryParse(tr.flatNumber, out var number) ? number : null;
                // The hash key is built from flat number, name, sum, date, account number and
                // title. Changing this order or content changes every hash, so earlier imports
                // would no longer be recognised as duplicates.
                string originalStr = tr.flatNumber + tr.name + tr.sum.ToString() + tr.date.ToString() + tr.accountNumber + tr.title;
                string trHash = Hash.CreateSHA256(originalStr);

                bool hasSameTransaction = allTransactionDTOs.Any(x => x.Hash == trHash);
                if (hasSameTransaction) continue;

                var flat = (await _uow.FlatRepository.GetByPredicate(x => x.InternalId == flatNumber)).FirstOrDefault();
                if (flat != null)
                {
                    // Only bills matched to a flat count as successful. Example: 3 tenant and 2
                    // landlord bills, one duplicate and one with an unknown flat, give countAll 5
                    // and countSuccessful 3.
                    ++countSuccessful;
                    var newTransaction = new TransactionCreateDTO(flat.InternalId, tr.sum, TransactionStatus.FlatFound, flat.Id, newItem.Id, tr.name, trHash, tr.date);
                    await _transactionService.Create(newTransaction);

                    // A null balance stays null, so adding a bill never starts tracking a balance
                    // that was not set.
                    flat.Balance = (flat.Balance == null) ? null : (flat.Balance + tr.sum);
                    await _uow.FlatRepository.Update(flat);
                }
                else
                {
                    var newTransaction = new TransactionCreateDTO(null, tr.sum, TransactionStatus.FlatNotFound, null, newItem.Id, tr.name, trHash, tr.date);
                    await _transactionService.Create(newTransaction);
                }
            }

            // Landlord bills go through the same parsing, hashing and duplicate check as tenant
            // bills, but a match credits the landlord of the flat instead of the flat.
            foreach (var tr in landlordBills)
            {
                int? flatNumber = int.TryParse(tr.flatNumber, out var number) ? number : null;
                string originalStr = tr.flatNumber + tr.name + tr.sum.ToString() + tr.date.ToString() + tr.accountNumber + tr.title;
                string trHash = Hash.CreateSHA256(originalStr);

                bool hasSameTransaction = allTransactionDTOs.Any(x => x.Hash == trHash);
                if (hasSameTransaction) continue;

                var flat = (await _uow.FlatRepository.GetByPredicate(x => x.InternalId == flatNumber)).FirstOrDefault();
                if (flat != null)
                {
                    ++countSuccessful;
                    var newTransaction = new TransactionCreateDTO(flat.InternalId, tr.sum, TransactionStatus.FlatFound, flat.Id, newItem.Id, tr.name, trHash, tr.date);
                    await _transactionService.Create(newTransaction);

                    // Same null rule as the flat balance: a landlord with a null balance keeps it
                    // null.
                    flat.Landlord.Balance = (flat.Landlord.Balance == null) ? null : (flat.Landlord.Balance + tr.sum);
                    await _uow.LandlordRepository.Update(flat.Landlord);
                }
                else
                {
                    var newTransaction = new TransactionCreateDTO(null, tr.sum, TransactionStatus.FlatNotFound, null, newItem.Id, tr.name, trHash, tr.date);
                    await _transactionService.Create(newTransaction);
                }
            }

            // The success count is written back only after both loops, and the second commit also
            // persists the created transactions and balance updates.
            newItem.CountSuccessful = countSuccessful;
            await _uow.ExportFilesRepository.Update(newItem);
            _uow.Commit();

            return newItem.Id;
        }

        /// <summary>
        /// Returns the number of flats created; skipped flats are only printed to the console at
        /// the end.
        /// </summary>
        public async Task<int> SaveFlatsData(List<SyncFlatDTO> flats)
        {
            int countSyncFlats = 0;
            int hardCodeValue = 0; // temporarily
            int countSkippedFlats = 0;

            // The existing internal IDs are read once, and each flat created in this loop is
            // added, so a repeated InternalId in the input creates no second flat.
            var allFlatsInternalIds = (await _flatService.GetAll()).Select(x => x.InternalId).ToList();
            // Tenants and landlords are loaded once up front, so matching runs in memory for every
            // input flat.
            var allTenants = (await _uow.TenantRepository.GetAll()).ToList();
            var allLandlords = (await _uow.LandlordRepository.GetAll()).ToList();
            var bugEmails = new List<KeyValuePair<int, string>>();
            foreach (var flat in flats)
            {
                // Check if flat exists
                bool flatExists = allFlatsInternalIds.Any(x => x == flat.InternalId);

                // Format landlord's phone 
                string landlordPhoneCleaned = flat.LandlordPhone != null ? Regex.Replace(flat.LandlordPhone, @"[^\d]", "") : "";
                // All non-digits are removed and the fixed prefix is prepended; with no phone the
                // value is the prefix alone, which matches only a stored phone equal to it.
                string formattedLandlordPhone = $"+48{landlordPhoneCleaned}";

                // Email matching ignores case and surrounding spaces; phone matching ignores all
                // whitespace on both sides, and the first landlord matching either way wins.
                var landlord = allLandlords.FirstOrDefault(x => (x.Email != null && flat.LandlordEmail != null && x.Email.Trim().ToLower() == flat.LandlordEmail.Trim().ToLower()) ||
                                                               (x.PhoneNumber != null && formattedLandlordPhone != null && Regex.Replace(x.PhoneNumber.Trim(), @"\s", "") == Regex.Replace(formattedLandlordPhone.Trim(), @"\s", "")));

                // A flat is created only when its InternalId is new and a landlord was found; any
                // other case goes to the skipped list.
                if (!flatExists && landlord != null)
                {
                    // Parse flat.Title to get Street, Building, and Apartment
                    (string street, string building, string apartment) = ParseAddress(flat.Title);

                    // Create new flat
                    var newFlat = new FlatCreateDTO
                    {
                        Title = flat.Title,
                        Description = null,
                        City = "Warszawa",
                        Street = street,
                        Building = building,
                        Apartment = apartment,
                        Postcode = "00000",
                        InternalId = flat.InternalId,
                        AccountNumber = flat.AccountNumber,
                        AccountNumber2 = "000", // Default value
                        AccountNumber3 = "000", // Default value
                        Balance = 0,
                        Price = hardCodeValue,
                        AdminFees = hardCodeValue,
                        Size = ParserUtils.ParseDoubleOrDefault(flat.Size, 0),
                        CountRooms = ParserUtils.ParseIntOrDefault(flat.CountRooms, 0),
                        Deposit = ParserUtils.ParseDecimalOfDefault(flat.Deposit, 0),
                        Floor = ParserUtils.ParseDoubleOrDefault(flat.Floor, 0),
                        HasBalcony = false,
                        HasTerrace = false,
                        CountParkingSpots = ParserUtils.ParseIntOrDefault(flat.CountParkingSpots, 0),
                        PetAllowed = false,
                        YearBuilt = ParserUtils.ParseDateTimeOrDefault(flat.YearBuilt, DateTime.UtcNow, "yyyy"),
                        LandlordId = landlord.Id,
                        CreateTime = DateTime.UtcNow,
                        UpdateTime = DateTime.UtcNow,
                    };

                    // Create flat and get ID
                    var newFlatId = await _flatService.CreateAndReturnId(newFlat);
                    // The InternalId is recorded right after creation, so a later entry with the
                    // same InternalId is treated as existing and skipped.
                    ++countSyncFlats;
                    allFlatsInternalIds.Add(flat.InternalId);

                    // Format tenant's phone
                    string tenantPhoneCleaned = flat.TenantPhone != null ? Regex.Replace(flat.TenantPhone, @"[^\d]", "") : "";
                    string formattedTenantPhone = $"+48{tenantPhoneCleaned}";
                    // Tenant matching uses the phone only; a stored tenant without one never matches.
                    var tenant = allTenants.FirstOrDefault(x => x.PhoneNumber != null && Regex.Replace(x.PhoneNumber, @"\s", "") == Regex.Replace(formattedTenantPhone, @"\s", ""));
                    // The rental contract and the expenses are created only when a tenant matches.
                    if (tenant != null)
                    {
                        // Create new rental contract
                        var newRentalContract = new RentalContractCreateDTO
                        {
                            Status = RentalContractStatus.Active,
                            StartDate = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc),
                            EndDate = ParserUtils.ParseDateTimeOrDefault(flat.ContractEnd, DateTime.UtcNow, "dd-MM-yyyy"),
                            RentPrice = 0,
                            HGMTFee = 0,
                            FlatId = newFlatId!.Value,
                            TenantId = tenant.Id,
                            EmployeeId = 9, // Specified employee ID
                            CreateTime = DateTime.UtcNow
                        };
                        // newFlatId must have a value here, otherwise Value throws and the
                        // contract and expenses are not created.
                        await _contractService.Create(newRentalContract);
                        // Six expense rows are created, one per expense type; the landlord bill
                        // uses the landlord's account, administration and utility share the
                        // administration account, and the fee row uses the flat's account.
                        await SaveExpenses(ExpensesType.LandlordBill, flat.RentValue, landlord.AccountNumber, newFlatId.Value, null);
                        await SaveExpenses(ExpensesType.Administration, flat.AdministrationsValue, flat.AdministrationsAccountNumber, newFlatId.Value, flat.AdministrationsComment);
                        await SaveExpenses(ExpensesType.Utility, flat.UtilsValue, flat.AdministrationsAccountNumber, newFlatId.Value, null);
                        await SaveExpenses(ExpensesType.Gas, flat.GasValue, "11111111111111111111111111", newFlatId.Value, flat.GasComment);
                        await SaveExpenses(ExpensesType.Parking, flat.GarageValue, "11111111111111111111111111", newFlatId.Value, flat.GarageComment);
                        await SaveExpenses(ExpensesType.Fits, flat.HMGTValue, flat.AccountNumber, newFlatId.Value, null);
                    }
                }
                else
                {
                    // Reached both for flats that already exist and for flats with no matching
                    // landlord; the entry pairs the InternalId with the email and the formatted
                    // phone.
                    ++countSkippedFlats;
                    bugEmails.Add(new KeyValuePair<int, string>(flat.InternalId, (flat.LandlordEmail) + " phone: " + formattedLandlordPhone));
                }
            }

            // Each skipped entry is printed as one console line with its InternalId, email and
            // phone.
            foreach (var bug in bugEmails)
            {
                Console.ForegroundColor = ConsoleColor.Blue;
                Console.WriteLine($"id: {bug.Key}, email: {bug.Value}");
            }

            return countSyncFlats;
        }


        /// <summary>
        /// Builds an active expense dated now for the given flat; the amount is parsed from text
        /// with 0 passed as the fallback.
        /// </summary>
        private async Task SaveExpenses(ExpensesType type, string valueStr, string accountNumber, int flatId, string? comment)
        {
            decimal convertedValue = ParserUtils.ParseDecimalOfDefault(valueStr, 0);
            var newExpenses = new ExpensesCreateDTO(type, ExpensesStatus.Active, DateTime.UtcNow, convertedValue, accountNumber, comment, flatId);
            Console.ForegroundColor= ConsoleColor.Green;
            Console.ResetColor();
            await _expensesService.Create(newExpenses);
        }

        /// <summary>
        /// Example: "Warszawa, Marszałkowska 10/5" gives afterComma "Marszałkowska 10/5", then
        /// street "Marszałkowska", building "10", apartment "5"; "ul. Prosta 7" gives apartment "".
        /// </summary>
        public static (string Street, string Building, string Apartment) ParseAddress(string input)
        {
            // Empty or whitespace-only input returns three empty strings, so callers always get
            // non-null parts.
            if (string.IsNullOrWhiteSpace(input))
                return ("", "", "");

            // 1) Берём часть после последней запятой (если запятая есть)
            //    если запятой нет — берём всю строку целиком
            string afterComma = input.Contains(",")
                ? input.Split(',').Last().Trim()
                : input.Trim();

            // 2) Регулярное выражение, которое выделяет «улицу», «номер дома» и «номер квартиры»
            //
            //    Пояснение частей:
            //      (?<Street>[\p{L}\d\.\s]+?)  — «ленивая» группа для Unicode-букв, цифр, точек и пробелов
            //                                   (так мы не жадничать и не включим номер дома)
            //      \s+(?<House>\d+)            — один или более пробелов, затем обязательно число (номер дома)
            //      (?:\/(?<Flat>\d+))?         — необязательная часть вида «/номер квартиры»
            //                                   (?: ... )? — не захватывающая группа, опциональный «слэш+цифра»
            //      $  — конец строки (чтобы «привязать» парсинг к концу после последней запятой)
            var m = Regex.Match(afterComma, @"(?<Street>[\p{L}\d\.\s]+?)\s+(?<House>\d+)(?:\/(?<Flat>\d+))?$");

            if (m.Success)
            {
                string street = m.Groups["Street"].Value.Trim();
                string house = m.Groups["House"].Value;
                // An unmatched optional Flat group reports Success false, so an address without a
                // slash yields an empty apartment rather than a missing value.
                string flat = m.Groups["Flat"].Success ? m.Groups["Flat"].Value : "";
                return (street, house, flat);
            }
            else
            {
                // На случай, если не нашлось даже улицы/номера (нормального не ожидается)
                // Вернём всю строку, а домик и квартиру оставим пустыми
                return (afterComma, "", "");
            }
        }
    }
}
