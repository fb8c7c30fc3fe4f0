/*
 * Bank transaction from an imported statement file, linked by ExportFilesId; FlatId and Flat are
 * nullable, so a transaction can be stored without a flat.
 */
using Common.Enums;

namespace DAL.Entities;

public class Transaction
{
    public int Id { get; set; }
    public int? InternalFlatId { get; set; }
    public decimal Sum { get; set; }
    public TransactionStatus Status { get; set; }
    public int? FlatId { get; set; }
    public Flat? Flat { get; set; }
    public int ExportFilesId { get; set; }
    public string? Name { get; set; }
    public string? Hash { get; set; }
    public DateTime Date { get; set; }
    public string? Description { get; set; }
    public bool? IsFlatBalance { get; set; }
}
