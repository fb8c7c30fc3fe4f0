/*
 * History row: a flat id, a deducted sum, the updated balance and creation time.
 */
namespace DAL.Entities;

public class BalanceDeductionsHistory
{
    public int Id { get; set; }
    public int FlatId { get; set; }
    public decimal Sum { get; set; }
    public decimal UpdatedBalance { get; set; }
    public DateTime CreateTime { get; set; }
}
