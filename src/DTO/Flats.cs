/*
 * Flat DTOs: a short id view, the full create form mapped onto Flat, and the text row the flat
 * sync reads.
 */
namespace BLL.DTO.Flats;

/// <summary>
/// Only the two ids; MappingProfile maps Flat to it.
/// </summary>
public class FlatDTO
{
    public int Id { get; set; }
    public int InternalId { get; set; }
}

/// <summary>
/// Mirrors Flat's columns by name, so MappingProfile copies it field for field; Id and the
/// navigations stay unset.
/// </summary>
public class FlatCreateDTO
{
    public string? Title { get; set; }
    public string? Description { get; set; }
    public string? City { get; set; }
    public string? Street { get; set; }
    public string? Building { get; set; }
    public string? Apartment { get; set; }
    public string? Postcode { get; set; }
    public int InternalId { get; set; }
    public string? AccountNumber { get; set; }
    public string? AccountNumber2 { get; set; }
    public string? AccountNumber3 { get; set; }
    /// <summary>
    /// Nullable like Flat.Balance, so a new flat may have no balance.
    /// </summary>
    public decimal? Balance { get; set; }
    public decimal Price { get; set; }
    public decimal AdminFees { get; set; }
    public double Size { get; set; }
    public int CountRooms { get; set; }
    public decimal Deposit { get; set; }
    public double Floor { get; set; }
    public bool HasBalcony { get; set; }
    public bool HasTerrace { get; set; }
    public int CountParkingSpots { get; set; }
    public bool PetAllowed { get; set; }
    public DateTime YearBuilt { get; set; }
    /// <summary>
    /// Must name an existing landlord for the flat to save, since the map sets no Landlord
    /// navigation.
    /// </summary>
    public int LandlordId { get; set; }
    public DateTime CreateTime { get; set; }
    public DateTime UpdateTime { get; set; }
}

/// <summary>
/// One row of the flat list that ExportFilesService.SaveFlatsData syncs; values are text as read.
/// </summary>
public class SyncFlatDTO
{
    /// <summary>
    /// An int, unlike the other values here; the example's statement rows give this number as text.
    /// </summary>
    public int InternalId { get; set; }
    public string? Title { get; set; }
    public string? AccountNumber { get; set; }
    public string? Size { get; set; }
    public string? CountRooms { get; set; }
    public string? Deposit { get; set; }
    public string? Floor { get; set; }
    public string? CountParkingSpots { get; set; }
    public string? YearBuilt { get; set; }
    public string? LandlordEmail { get; set; }
    public string? LandlordPhone { get; set; }
    public string? TenantPhone { get; set; }
    /// <summary>
    /// The example passes a day-month-year value here.
    /// </summary>
    public string? ContractEnd { get; set; }
    public string? RentValue { get; set; }
    public string? AdministrationsValue { get; set; }
    public string? AdministrationsAccountNumber { get; set; }
    public string? AdministrationsComment { get; set; }
    public string? UtilsValue { get; set; }
    public string? GasValue { get; set; }
    public string? GasComment { get; set; }
    public string? GarageValue { get; set; }
    public string? GarageComment { get; set; }
    public string? HMGTValue { get; set; }
}
