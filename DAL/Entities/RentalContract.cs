/*
 * Contract row linking a flat, by FlatId, to a tenant; it holds dates, rent price, fee and an
 * employee id that has no navigation.
 */
using Common.Enums;

namespace DAL.Entities;

public class RentalContract
{
    public int Id { get; set; }
    public RentalContractStatus Status { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public decimal RentPrice { get; set; }
    public decimal HGMTFee { get; set; }
    public int FlatId { get; set; }
    public int TenantId { get; set; }
    public Tenant? Tenant { get; set; }
    public int EmployeeId { get; set; }
    public DateTime CreateTime { get; set; }
}
