/*
 * Transaction DTOs: a full copy of the row, a positional create record and the fields an update
 * may change.
 */
using Common.Enums;

namespace BLL.DTO.Transactions;

public class TransactionDTO
{
    public int Id { get; set; }
    public int? InternalFlatId { get; set; }
    public decimal Sum { get; set; }
    public TransactionStatus Status { get; set; }
    public int? FlatId { get; set; }
    public int ExportFilesId { get; set; }
    public string? Name { get; set; }
    public string? Hash { get; set; }
    public DateTime Date { get; set; }
    public string? Description { get; set; }
    public bool? IsFlatBalance { get; set; }
}

/// <summary>
/// Description and IsFlatBalance are not in the record, so the mapped entity leaves them null.
/// </summary>
public record TransactionCreateDTO(int? InternalFlatId, decimal Sum, TransactionStatus Status, int? FlatId,
    int ExportFilesId, string? Name, string Hash, DateTime Date);

/// <summary>
/// FlatId here is a plain int, not nullable as on the entity.
/// </summary>
public class TransactionUpdateDTO
{
    public int Id { get; set; }
    public int FlatId { get; set; }
    public TransactionStatus Status { get; set; }
    public string? Description { get; set; }
    public decimal Sum { get; set; }
    public bool? IsFlatBalance { get; set; }
}
