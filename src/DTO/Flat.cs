/*
 * Address, tenant email and monthly sum for one monthly reminder.
 */
namespace BLL.DTO.Flat;

public class MonthlyPaymentDataDTO
{
    public string Address { get; set; } = "";
    public string? TenantEmail { get; set; }
    public decimal? MonthlySum { get; set; }
}
