/*
 * Create form for a rental contract; names match RentalContract, so the map copies each field and
 * leaves Id and Tenant unset.
 */
using Common.Enums;

namespace BLL.DTO.RentalContract;

public class RentalContractCreateDTO
{
    public RentalContractStatus Status { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public decimal RentPrice { get; set; }
    public decimal HGMTFee { get; set; }
    public int FlatId { get; set; }
    public int TenantId { get; set; }
    public int EmployeeId { get; set; }
    public DateTime CreateTime { get; set; }
}
