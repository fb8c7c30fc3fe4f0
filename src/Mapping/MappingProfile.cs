/*
 * AutoMapper maps between entities and DTOs, one direction each: entity to DTO for reads, and
 * create or update DTO to entity for writes.
 */
using AutoMapper;
using BLL.DTO.Expenses;
using BLL.DTO.ExportFiles;
using BLL.DTO.Flats;
using BLL.DTO.RentalContract;
using BLL.DTO.Tenant;
using BLL.DTO.Transactions;
using BLL.DTO.Users;
using DAL.Entities;

namespace BLL.Mapping;

/// <summary>
/// Every map the services call; collections map through their element maps.
/// </summary>
public class MappingProfile : Profile
{
    public MappingProfile()
    {
        CreateMap<Expenses, ExpensesDTO>();
        CreateMap<ExpensesCreateDTO, Expenses>();
        // Every ExpensesDTO field, Id included, copies onto the entity, since the update DTO
        // inherits them all.
        CreateMap<ExpensesUpdateDTO, Expenses>();
        CreateMap<Tenant, TenantDTO>();
        CreateMap<Flat, FlatDTO>();
        CreateMap<FlatCreateDTO, Flat>();
        CreateMap<RentalContractCreateDTO, RentalContract>();
        CreateMap<Transaction, TransactionDTO>();
        CreateMap<TransactionCreateDTO, Transaction>();
        CreateMap<ExportFiles, ExportFilesDTO>();
        CreateMap<ExportFiles, ExportFilesFullDTO>();
        CreateMap<ExportFilesCreateDTO, ExportFiles>();
        CreateMap<User, UserDTO>();
        // Password has no matching User member, so it is not copied; PasswordHash and Salt keep
        // their values or their empty defaults.
        CreateMap<UserUpdateDTO, User>();
    }
}
