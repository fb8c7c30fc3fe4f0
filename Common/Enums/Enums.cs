/*
 * Status and type enums shared by entities and DTOs; EF Core stores them as integers by default,
 * so reordering or inserting members changes what stored rows mean.
 */
namespace Common.Enums;

public enum ExpensesType
{
    Rent,
    Administrations,
    Utilities,
    Electricity,
    Penaty,
    Month,
    Gas,
    LandlordBill,
    Administration,
    Utility,
    Parking,
    Fits
}

public enum ExpensesStatus
{
    Active
}

public enum RentalContractStatus
{
    Active
}

public enum TransactionStatus
{
    FlatFound,
    FlatNotFound,
    Spent,
    Potential,
    Financial,
    Undetermined
}

public enum InvoiceStatus
{
    NotPrinted,
    Printed
}
