/*
 * Statement file DTOs: a summary, the summary with its transactions, and the fields to create one.
 */
using BLL.DTO.Transactions;

namespace BLL.DTO.ExportFiles;

public class ExportFilesDTO
{
    public int Id { get; set; }
    public string? FileName { get; set; }
    public int CountAll { get; set; }
    public int CountSuccessful { get; set; }
    public string? Hash { get; set; }
}

public class ExportFilesFullDTO : ExportFilesDTO
{
    public List<TransactionDTO> Transactions { get; set; } = new();
}

/// <summary>
/// Has no Id, so the mapped entity's Id stays 0 until the database assigns one.
/// </summary>
public record ExportFilesCreateDTO(string FileName, int CountAll, int CountSuccessful, string Hash);
