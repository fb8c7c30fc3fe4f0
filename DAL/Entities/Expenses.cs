/*
 * Charge row of one flat: a type, a status, an optional value, an account number and a comment,
 * linked by FlatId.
 */
using Common.Enums;

namespace DAL.Entities;

public class Expenses
{
    public int Id { get; set; }
    public ExpensesType Type { get; set; }
    public ExpensesStatus Status { get; set; }
    public DateTime CreateTime { get; set; }
    public decimal? Value { get; set; }
    public string? AccountNumber { get; set; }
    public string? Comment { get; set; }
    public int FlatId { get; set; }
    public Flat? Flat { get; set; }
}
