/*
 * Imported statement file with row counts, a hash and the transactions read from it.
 */
namespace DAL.Entities;

public class ExportFiles
{
    public int Id { get; set; }
    public string? FileName { get; set; }
    public int CountAll { get; set; }
    public int CountSuccessful { get; set; }
    public string? Hash { get; set; }
    public List<Transaction> Transactions { get; set; } = new();
}
