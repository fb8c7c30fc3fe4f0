/*
 * Invoice row with only an id and a print status.
 */
using Common.Enums;

namespace DAL.Entities;

public class Invoice
{
    public int Id { get; set; }
    public InvoiceStatus Status { get; set; }
}
