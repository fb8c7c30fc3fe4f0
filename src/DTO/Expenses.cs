/*
 * Charge DTOs: a plain copy of the charge row, its create and update forms, and shapes for
 * notifying a tenant and for a tenant invoice.
 */
using BLL.DTO.Tenant;
using Common.Enums;

namespace BLL.DTO.Expenses;

public class ExpensesDTO
{
    public int Id { get; set; }
    public ExpensesType Type { get; set; }
    public ExpensesStatus Status { get; set; }
    public DateTime CreateTime { get; set; }
    public decimal? Value { get; set; }
    public string? AccountNumber { get; set; }
    public string? Comment { get; set; }
    public int FlatId { get; set; }
}

/// <summary>
/// The id and the new fields of a charge.
/// </summary>
public class ExpensesUpdateDTO : ExpensesDTO
{
}

/// <summary>
/// Positional record mapped onto a new Expenses row; Id is not part of it.
/// </summary>
public record ExpensesCreateDTO(ExpensesType Type, ExpensesStatus Status, DateTime CreateTime, decimal? Value,
    string? AccountNumber, string? Comment, int FlatId)
{
    /// <summary>
    /// Shorter form without a comment; it passes null for Comment to the primary constructor.
    /// </summary>
    public ExpensesCreateDTO(ExpensesType type, ExpensesStatus status, DateTime createTime, decimal? value,
        string? accountNumber, int flatId) : this(type, status, createTime, value, accountNumber, null, flatId)
    {
    }
}

public class ExpensesNotifyDTO
{
    public int expensesId { get; set; }
    public TenantDTO? Tenant { get; set; }
    public decimal? Value { get; set; }
}

public class ExpensesInvoiceDTO
{
    public decimal? OldPayment { get; set; }
    public decimal? NewPayment { get; set; }
    public string? EmailTenant { get; set; }
    /// <summary>
    /// Starts empty so callers can add charges without a null check.
    /// </summary>
    public List<ExpensesDTO> Expenses { get; set; } = new();
}
